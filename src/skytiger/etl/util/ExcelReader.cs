/*
 * Reads an xlsx workbook with EPPlus. It walks the matching sheets, maps header cells (after
 * renaming known aliases) to schema column indexes, then fills one reused DataRow per data row and
 * passes it to the callback. A callback exception is logged for that row and reading continues.
 * Results reach the caller only through the callback.
 */
namespace vs.com.dalbero.pdss.skytiger.etl.util
{
    using System;
    using System.Data;
    using System.IO;
    using vs.com.dalbero.gdsbg.easbu.dci.ped.helper;
    using vs.com.dalbero.gdsbg.easbu.dci.ped.itf;
    using vs.com.dalbero.pdss.fesat.etl.itf;
    using vs.com.dalbero.pdss.skytiger.etl.util;
    using OfficeOpenXml;

    public class ExcelReader : IFESAT_ETL_ReaderBase
    {
        public override DataTable read(string sFilename,
            string sSheetName, int StartRowNo,
            DataTable dtSchema,
            Action<DataRow> actdr)     // 成功后预设调用
        {
            // The file is opened read-only; open and package errors propagate to the caller.
            using (FileStream stream = new FileStream(sFilename, FileMode.Open, FileAccess.Read))
            {
                using (ExcelPackage xlPackage = new ExcelPackage(stream))
                {
                    foreach (var oSheet in xlPackage.Workbook.Worksheets)
                    {
                        // The whole name is compared, so a value like "A,B" matches only a sheet
                        // literally named "A,B".
                        if (!String.IsNullOrEmpty(sSheetName) && sSheetName != oSheet.Name)
                            continue;

                        // Dimension is null on an empty sheet, which has no rows to read.
                        if (oSheet.Dimension == null)
                            continue;
                        // FN_Max and RN_Max are the last used column and row, both 1-based.
                        int FN_Max = oSheet.Dimension.End.Column;
                        int RN_Max = oSheet.Dimension.End.Row;

                        // -1 marks a sheet column that has no schema column and is skipped.
                        int[] FieldMapIndex = new int[FN_Max];
                        for (int i = 0; i < FN_Max; i++)
                            FieldMapIndex[i] = -1;
                        String[] FNList = new String[FN_Max];
                        for (int i = 0; i < FN_Max; i++)
                        {
                            //标题行
                            var cv = oSheet.Cells[StartRowNo, 1 + i].Value;
                            // An empty header cell leaves that column unmapped.
                            if (cv == null)
                            {
                                FNList[i] = "";
                                continue;
                            }

                            //取到栏位名称
                            var szFN = cv.ToString();
                            // Known alias headers are renamed to schema names; any other header,
                            // including one already equal to a schema name, is used as-is.
                            if (szFN == "服务单编号")
                                szFN = "单据编号";
                            else if (szFN == "客户名称")
                                szFN = "客户姓名";
                            else if (szFN == "电话" || szFN == "电话-4" )
                                szFN = "客户电话";
                            else if (szFN == "地址" || szFN == "联系地址")
                                szFN = "客户地址";
                            else if (szFN == "购机商店")
                                szFN = "购买商店";
                            else if (szFN == "购买日期")
                                szFN = "购买日期";
                            else if (szFN == "产品线")
                                szFN = "产品类别";
                            else if (szFN == "机型")
                                szFN = "产品型号";
                            else if (szFN == "机构代码")
                                szFN = "网点代码";
                            else if (szFN == "服务网点" || szFN == "维修网点")
                                szFN = "网点地址";

                            FNList[i] = szFN;
                            // IndexOf returns -1 for names not in the schema. If two headers map
                            // to the same column, for example 电话 and 电话-4, the one further right
                            // wins for each row.
                            FieldMapIndex[i] = dtSchema.Columns.IndexOf(szFN);
                        }

                        // A single row is reused for every data row and never added to the table.
                        // Callbacks must not keep it, and unmapped columns keep whatever the
                        // previous callback wrote.
                        var dr = dtSchema.NewRow();
                        // With StartRowNo 1 and RN_Max 10, ri runs from 0 to 8 and reads sheet
                        // rows 2 to 10.
                        for (int ri = 0; StartRowNo + 1 + ri <= RN_Max; ri++)
                        {
                            for (int i = 0; i < FN_Max; i++)
                            {
                                if (FieldMapIndex[i] == -1)
                                    continue;

                                var o = oSheet.Cells[StartRowNo + 1 + ri, 1 + i];
                                // A null cell becomes ""; any other value is converted to string
                                // and trimmed.
                                dr[FieldMapIndex[i]] = o.Value == null ? "" : o.Value.ToString().Trim();
                            }

                            try
                            {
                                // A callback failure is logged with ri, the zero-based offset from
                                // the first data row, and the loop moves on to the next row.
                                if (actdr != null) actdr(dr);
                            }
                            catch (Exception exp)
                            {
                                Console.WriteLine("\nEXP: {3}: index = {0}\n{1}\n{2}",
                                    ri, JsonHelper.getInstance().Serialize(dr), exp.StackTrace, exp.Message);
                                DDSHelper.Log(DCILogLevel.ERROR,
                                    string.Format("EXP: {2}: filename = {0}, index = {1}", sFilename, ri, exp.Message));
                            }
                        }
                    }
                }
            }   //using (FileStream stream = new FileStream(

            // Always null, since rows are delivered only through actdr.
            return null;
        }

    }
}
