/*
 * Gives static access to configuration values and the log for the whole ETL. Both fields must be
 * assigned, as EntryPoint does, before any property or Log is used, otherwise these members throw
 * NullReferenceException.
 */
namespace vs.com.dalbero.pdss.skytiger.etl.util
{
    using vs.com.dalbero.easbg.easbu.dci.ped.itf;
    using vs.com.dalbero.easbg.easbu.dci.ped.util;
    using vs.com.dalbero.gdsbg.easbu.dci.ped.itf;
    using vs.com.dalbero.gdsbg.easbu.dci.ped.helper;
    using Spring.Context;
    using Spring.Context.Support;
    using vs.com.dalbero.easbg.easbu.dci.ped.db;

    class DDSHelper
    {
        public static IDCIConfiguration IDCIConfiguration;
        public static IDCILog IDCILog;

        public static string SheetNamesToImport
        {
            get
            {
                // The value is used as a single sheet name, compared against whole sheet names by
                // the reader.
                return IDCIConfiguration.GlobalParamMap["sharpcs.sheet_names.import"].ToString();
            }
        }
        //===========================================================================
        public static string SheetNamesForFixing
        {
            get
            {
                return IDCIConfiguration.GlobalParamMap["sharpcs.sheet_names.fixing"].ToString();
            }
        }
        //===========================================================================
        public static string RawDataMediaType
        {
            get
            {
                // A fixed value, so callers comparing against "db" never take that branch.
                return "file";
            }
        }
        //=========================================================================== 
        public static string DBName
        {
            get {
                return IDCIConfiguration.GlobalParamMap["db.name"].ToString();
            }
        }
        public static bool IsDebug
        {
            get {
                // True only for the exact string "1"; "true" or " 1" gives false.
                return IDCIConfiguration.GlobalParamMap["IsDebug"].ToString() == "1" ? true : false;
            }
        }

        //===========================================================================
        public static void Log(DCILogLevel LogLevel, string sMsg, object oValue = null)
        {
            // The level is passed to the log as its integer value.
            IDCILog.write((int)LogLevel, sMsg, oValue);
        }
    }
}
