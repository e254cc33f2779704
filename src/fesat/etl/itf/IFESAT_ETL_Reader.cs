/*
 * Declares the reader contract for loading spreadsheet rows into a DataTable, with overloads for a
 * time-window filter and a schema, and a ParamInputFilterMap property. Every read variant hands
 * each produced row to the actdr callback.
 */
namespace vs.com.dalbero.pdss.fesat.etl.itf
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    interface IFESAT_ETL_Reader
    {
        Dictionary<string, string> ParamInputFilterMap          { get; set; }

        DataTable read(string sFilename, 
            string sSheetName, int StartRowNo, 
            string sTimeFieldName, DateTime dtSearchStart, DateTime dtSearchEnd, 
            Action<DataRow> actdr);     // 成功后预设调用

        DataTable read(string sFilename, 
            string sSheetName, int StartRowNo, 
            DataTable dtSchema, 
            string sTimeFieldName, DateTime dtSearchStart, DateTime dtSearchEnd, Action<DataRow> actdr);
        DataTable read2(string sFilename,
            string sSheetName, int StartRowNo, 
            DataTable dtSchema, 
            string sTimeFieldName, DateTime dtSearchStart, DateTime dtSearchEnd, Action<DataRow> actdr);
        DataTable read3(string sFilename,
            string sSheetName, int StartRowNo, 
            DataTable dtSchema, 
            string sTimeFieldName, DateTime dtSearchStart, DateTime dtSearchEnd, Action<DataRow> actdr);

        /// <summary>
        /// This schema-only overload is the one ExcelReader overrides and
        /// WorkItem_ReadRawDataAndInsertDB calls; it takes no time-field filter.
        /// </summary>
        DataTable read(string sFilename,
            string sSheetName, int StartRowNo,
            DataTable dtSchema, 
            Action<DataRow> actdr);     // 成功后预设调用

    }
}
