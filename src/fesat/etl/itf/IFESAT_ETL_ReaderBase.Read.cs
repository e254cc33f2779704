/*
 * Declares five overridable read entry points that differ only in their parameters: a file, a
 * sheet and a start row, then optionally a schema table, optionally a time field with a search
 * range, and a callback that takes a DataRow. Each base body throws NotSupportedException without
 * looking at its arguments. A caller therefore gets a table only from a subclass that overrides
 * the exact overload it calls.
 */
namespace vs.com.dalbero.pdss.fesat.etl.itf
{
    using System;
    using System.Data;

    /// <summary>
    /// The read methods of IFESAT_ETL_Reader. A reader overrides the ones that it supports; the
    /// others refuse the call.
    /// </summary>
    public partial class IFESAT_ETL_ReaderBase
    {
        public virtual DataTable read(string sFilename,
            string sSheetName, int StartRowNo,
            string sTimeFieldName, DateTime dtSearchStart, DateTime dtSearchEnd,
            Action<DataRow> actdr)
        {
            throw new NotSupportedException();
        }

        public virtual DataTable read(string sFilename,
            string sSheetName, int StartRowNo,
            DataTable dtSchema,
            string sTimeFieldName, DateTime dtSearchStart, DateTime dtSearchEnd, Action<DataRow> actdr)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// read2 and read3 take the same parameters as the second read overload, so only the method
        /// name tells a subclass which of them the caller chose.
        /// </summary>
        public virtual DataTable read2(string sFilename,
            string sSheetName, int StartRowNo,
            DataTable dtSchema,
            string sTimeFieldName, DateTime dtSearchStart, DateTime dtSearchEnd, Action<DataRow> actdr)
        {
            throw new NotSupportedException();
        }

        public virtual DataTable read3(string sFilename,
            string sSheetName, int StartRowNo,
            DataTable dtSchema,
            string sTimeFieldName, DateTime dtSearchStart, DateTime dtSearchEnd, Action<DataRow> actdr)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This is the only overload that has no time field and no search range.
        /// </summary>
        public virtual DataTable read(string sFilename,
            string sSheetName, int StartRowNo,
            DataTable dtSchema,
            Action<DataRow> actdr)
        {
            throw new NotSupportedException();
        }
    }
}
