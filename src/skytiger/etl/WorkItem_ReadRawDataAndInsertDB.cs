/*
 * Imports one source area by reading its Excel workbook row by row and inserting each accepted row
 * into dbo.CSDetail. The constructor obtains a DB accessor from the Spring context and prepares
 * one parameterized insert. Perform dispatches on the source type, and Perform_SHARP_CS builds a
 * string-typed schema from configuration and passes onReadFromExcelFile to the reader. That
 * callback filters and normalizes each row, then executes the prepared insert through the shared
 * accessor. The two counters are reset per run and reported together with CPU time when Perform
 * ends.
 */
namespace vs.com.dalbero.pdss.skytiger.etl
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Diagnostics;
    using System.IO;
    using BlackHen.Threading;
    using vs.com.dalbero.easbg.easbu.dci.ped.util;
    using vs.com.dalbero.easbg.easbu.dci.ped.itf;
    using vs.com.dalbero.gdsbg.easbu.dci.ped.itf;
    using vs.com.dalbero.pdss.skytiger.etl.util;
    using vs.com.dalbero.pdss.fesat.etl.itf;
    using Spring.Context.Support;
    using System.Data;

    internal class WorkItem_ReadRawDataAndInsertDB : WorkItem
    {
		private bool m_IsDataForFixing;
        private IDCIDBAccess m_idcidba;
        private string m_sDBName;
        private string m_sSourceName;
        private string m_sSourceAreaName;
        private RAW_DATA_SOURCE_TYPE m_esst;
        private int m_TotalReadCou;
        private int m_TotalInsertCou;
        private DataTable m_dtSchema;

        public WorkItem_ReadRawDataAndInsertDB(RAW_DATA_SOURCE_TYPE esst, string sSourceAreaName, bool IsDataForFixing)
        {   
            m_esst = esst;
            m_IsDataForFixing = IsDataForFixing;
            m_sDBName = DDSHelper.DBName;
            string sSrcName = Enum.GetName(typeof(RAW_DATA_SOURCE_TYPE), esst);
            m_sSourceAreaName = sSourceAreaName;
            // With DB name X, source SHARP_CS and area A this gives "X_SHARP_CS_A", which also
            // names the input workbook.
            m_sSourceName = String.Format("{0}_{1}_{2}", m_sDBName, sSrcName, m_sSourceAreaName);

            //init for DB Result insert
            var ctx = ContextRegistry.GetContext();
            var DBConnInfo = DDSHelper.IDCIConfiguration.DBConnInfoMap["Default"] as DCIDBConnInfo;
            m_idcidba = ctx.GetObject("IDCIDBAccess", new Object[] { DBConnInfo }) as IDCIDBAccess;
            // Parameters are registered once here and reused for every row; each name must match a
            // :name placeholder in the insert text below.
            m_idcidba.clearParameters();
            m_idcidba.addParameter("单据编号", DbType.String, DBNull.Value);
            m_idcidba.addParameter("客户姓名", DbType.String, DBNull.Value);
            m_idcidba.addParameter("客户电话", DbType.String, DBNull.Value);
            m_idcidba.addParameter("客户地址", DbType.String, DBNull.Value);
            m_idcidba.addParameter("购买商店", DbType.String, DBNull.Value);
            m_idcidba.addParameter("购买日期", DbType.DateTime, DBNull.Value);
            m_idcidba.addParameter("产品类别", DbType.String, DBNull.Value);
            m_idcidba.addParameter("产品型号", DbType.String, DBNull.Value);
            m_idcidba.addParameter("网点代码", DbType.String, DBNull.Value);
            m_idcidba.addParameter("网点地址", DbType.String, DBNull.Value);
            m_idcidba.addParameter("预约日期", DbType.DateTime, DBNull.Value);
            // The statement is prepared once; each row afterwards only sets parameter values and
            // executes.
            m_idcidba.prepareExecution(@"
insert into dbo.CSDetail(单据编号,客户姓名,客户电话,客户地址,购买商店,购买日期,产品类别,产品型号,网点代码,网点地址,预约日期) 
    values(:单据编号,:客户姓名,:客户电话,:客户地址,:购买商店,:购买日期,:产品类别,:产品型号,:网点代码,:网点地址,:预约日期);
", null);
        }

        public override void Perform()
        {
            Console.WriteLine("WorkItem_ReadRawDataAndInsertDB\\Perform(): started: source = {0}", m_sSourceName);
            DDSHelper.Log(DCILogLevel.DEBUG, String.Format("WorkItem_ReadRawDataAndInsertDB\\Perform(): started: source = {0}", m_sSourceName));

            // TotalProcessorTime is CPU time for the whole process, so work items running at the
            // same time also add to the reported cost.
            TimeSpan tp1 = Process.GetCurrentProcess().TotalProcessorTime;
            switch( m_esst )
            {
                case RAW_DATA_SOURCE_TYPE.SHARP_CS :
                {
                    Perform_SHARP_CS();
                }
                break;
            }

            TimeSpan tp2 = Process.GetCurrentProcess().TotalProcessorTime;
            double f = tp2.Subtract(tp1).TotalMilliseconds;
            // The placeholders are not in argument order: {2} is the seconds value and {3} is the
            // insert count.
            Console.WriteLine("WorkItem_ReadRawDataAndInsertDB\\Perform(): source {0} is updated to MGSB: read-num = {1}, insert-num = {3}, time-cost = {2}(sec)", m_sSourceName, m_TotalReadCou, f / 1000.0, m_TotalInsertCou );
            DDSHelper.Log(DCILogLevel.DEBUG, String.Format("WorkItem_ReadRawDataAndInsertDB\\Perform(): source {0} is updated to MGSB: read-num = {1}, insert-num = {3}, time-cost = {2}(sec)", m_sSourceName, m_TotalReadCou, f / 1000.0, m_TotalInsertCou) );
        }

        private void Perform_SHARP_CS()
        {
            // Every column is typed string; the reader fills only columns whose header names match
            // a column here.
            m_dtSchema = new DataTable(m_sSourceAreaName);
            // The comma-separated list must include every column that onReadFromExcelFile indexes,
            // otherwise the DataRow indexer throws for each row.
            var szFN = DDSHelper.IDCIConfiguration.GlobalParamMap["sharpcs.field_name_list"].ToString().Split(',');
            foreach (var sFN in szFN)
                m_dtSchema.Columns.Add(new DataColumn(sFN, typeof(string)));
            m_dtSchema.Columns.Add(new DataColumn("_type", typeof(string)));

            m_TotalReadCou = 0;
            m_TotalInsertCou = 0;
            // RawDataMediaType always returns "file", so only the Excel branch runs.
            if( DDSHelper.RawDataMediaType == "db")
            {
                //[Trial] 2014/5/2:暂时不需要從 DB 中導入数据
            }
            else
            {
                IFESAT_ETL_Reader rdr = new ExcelReader();
                // For source name X_SHARP_CS_A this is ./data/input/X_SHARP_CS_A.xlsx.
                string sFileName = String.Format("./data/input/{0}.xlsx", m_sSourceName);
                // The chosen string is passed as one sheet name and compared against each whole
                // sheet name; an empty value reads every sheet.
                string sSheetNameList = m_IsDataForFixing ? DDSHelper.SheetNamesForFixing : DDSHelper.SheetNamesToImport;
                try
                {
                    string sInputDir = Path.GetFullPath("./data/input/");
                    string sFullPath = Path.GetFullPath(sFileName);
                    // An area name containing ..\ can resolve outside ./data/input/; such a path
                    // is logged and nothing is read.
                    if (!sFullPath.StartsWith(sInputDir, StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine("\nERR: file is outside the input folder: filename = {0}", sFileName);
                        DDSHelper.Log(DCILogLevel.ERROR,
                            string.Format("ERR: file is outside the input folder: filename = {0}", sFileName));
                        return;
                    }
                    // Row 1 is the header row, so data starts at row 2.
                    rdr.read(sFileName, sSheetNameList, 1, m_dtSchema, onReadFromExcelFile);
                }
                catch (Exception exp)
                {
                    // This reaches only failures outside per-row processing, such as opening the
                    // file; the reader catches and logs callback errors itself.
                    Console.WriteLine("\nEXP: {2}: filename = {0}\n{1}", 
                        sFileName, exp.StackTrace, exp.Message);
                    DDSHelper.Log(DCILogLevel.ERROR, 
                        string.Format("EXP: {1}: filename = {0}", sFileName, exp.Message));
                }
            }
        }

        /// <summary>
        /// Called once per data row with the same reused DataRow. The read counter includes rows
        /// rejected below.
        /// </summary>
        private void onReadFromExcelFile( DataRow dr )
        {
            m_TotalReadCou++;

            // Rows over any of these length limits are dropped silently: they are counted as read
            // but not inserted.
            if( dr["产品类别"].ToString().Length <= 16 &&
                dr["客户姓名"].ToString().Length <= 16 &&
                dr["购买商店"].ToString().Length <= 24 &&
                dr["客户电话"].ToString().Length <= 32 )
            {
            }
            else
            {
                return;
            }

            // Empty strings are turned into DBNull so that the insert stores NULL rather than an
            // empty string.
            if( String.IsNullOrEmpty(dr["单据编号"].ToString()) )
                dr["单据编号"] = DBNull.Value;
            if( String.IsNullOrEmpty(dr["客户姓名"].ToString()) )
                dr["客户姓名"] = DBNull.Value;
            if( String.IsNullOrEmpty(dr["客户电话"].ToString()) )
                dr["客户电话"] = DBNull.Value;
            if( String.IsNullOrEmpty(dr["客户地址"].ToString()) )
                dr["客户地址"] = DBNull.Value;
            if (String.IsNullOrEmpty(dr["购买商店"].ToString()))
                dr["购买商店"] = DBNull.Value;

            // A date text such as "year/month/day time" keeps the part before the first space, has
            // its slashes turned into dashes, and must then match yyyy-M-d exactly. A failed parse
            // throws, the reader logs it, and the row is not inserted.
            var szDT = dr["购买日期"].ToString();
            if( String.IsNullOrEmpty(szDT) ||
                szDT == "NULL" )
            {
                dr["购买日期"] = DBNull.Value;
            }
            else
            {
                int idx = szDT.IndexOf(' ');
                if (idx != -1) szDT = szDT.Substring(0, idx);
                if (szDT.IndexOf('/') != -1) szDT = szDT.Replace('/', '-');
                // In the format, M and d accept one or two digits, so both 5 and 05 parse.
                dr["购买日期"] = DateTime.ParseExact(szDT, "yyyy-M-d", System.Globalization.CultureInfo.CurrentCulture);
            }

            if (String.IsNullOrEmpty(dr["产品类别"].ToString()))
                dr["产品类别"] = DBNull.Value;
            if (String.IsNullOrEmpty(dr["产品型号"].ToString()))
                dr["产品型号"] = DBNull.Value;
            if (String.IsNullOrEmpty(dr["网点代码"].ToString()))
                dr["网点代码"] = DBNull.Value;
            if (String.IsNullOrEmpty(dr["网点地址"].ToString()))
                dr["网点地址"] = DBNull.Value;

            var szDT2 = dr["预约日期"].ToString();
            if (String.IsNullOrEmpty(szDT2) ||
                szDT2 == "NULL")
            {
                dr["预约日期"] = DBNull.Value;
            }
            else
            {
                int idx = szDT2.IndexOf(' ');
                if (idx != -1) szDT2 = szDT2.Substring(0, idx);
                if (szDT2.IndexOf('/') != -1) szDT2 = szDT2.Replace('/', '-');
                dr["预约日期"] = DateTime.ParseExact(szDT2, "yyyy-M-d", System.Globalization.CultureInfo.CurrentCulture);
            }

            // The values are copied from the row into the shared parameters, and executeUpdate
            // runs one insert per accepted row.
            m_idcidba.getParameter("单据编号").Value = dr["单据编号"];
            m_idcidba.getParameter("客户姓名").Value = dr["客户姓名"];
            m_idcidba.getParameter("客户电话").Value = dr["客户电话"];
            m_idcidba.getParameter("客户地址").Value = dr["客户地址"];
            m_idcidba.getParameter("购买商店").Value = dr["购买商店"];
            m_idcidba.getParameter("购买日期").Value = dr["购买日期"];
            m_idcidba.getParameter("产品类别").Value = dr["产品类别"];
            m_idcidba.getParameter("产品型号").Value = dr["产品型号"];
            m_idcidba.getParameter("网点代码").Value = dr["网点代码"];
            m_idcidba.getParameter("网点地址").Value = dr["网点地址"];
            m_idcidba.getParameter("预约日期").Value = dr["预约日期"];
            m_idcidba.executeUpdate(null, null);

            // Counted only after executeUpdate returns, so a failing insert throws before this
            // line and is not counted.
            m_TotalInsertCou++;
        }
    }
}
