// The tests share dbo.CSDetail and the console, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace vs.com.dalbero.pdss.skytiger.etl.tests
{
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using Xunit;

    /// <summary>
    /// Each test writes workbooks named DDS_SHARP_CS_&lt;area&gt;.xlsx under ./data/input, loads
    /// those areas by name and checks dbo.CSDetail only for its own key prefix. Because the table
    /// is emptied only once, this keeps the tests from seeing each other's rows.
    /// </summary>
    public class ImportTests
    {
        [Fact]
        public void LoadsTheRowsOfEachAreaWithTheirHeaderAliasesMapped()
        {
            // North's headers are other names for the table's columns, such as 服务单编号 for 单据编号; 备注
            // has no column, and the asserted rows have eleven values without it.
            Import.writeSheet("./data/input/DDS_SHARP_CS_North.xlsx", "Import",
                new[] { "服务单编号", "客户名称", "电话-4", "联系地址", "购机商店", "购买日期", "产品线", "机型", "机构代码", "维修网点", "预约日期", "备注" },
                new[] { "N-1", "王一", "0211", "北路1号", "一店", "2014/5/2 0:00:00", "空调", "AY-1", "B01", "北网点", "2014/6/1 0:00:00", "x" },
                new[] { "N-2", "王二", "0212", "北路2号", "二店", "2014/5/3 0:00:00", "冰箱", "SJ-2", "B02", "北网点", "2014/6/2 0:00:00", "y" });
            // South names the same columns with a second set of aliases and leaves out 备注.
            Import.writeSheet("./data/input/DDS_SHARP_CS_South.xlsx", "Import",
                new[] { "服务单编号", "客户姓名", "电话", "地址", "购买商店", "购买日期", "产品类别", "产品型号", "网点代码", "服务网点", "预约日期" },
                new[] { "S-1", "李一", "0311", "南路1号", "三店", "2014/5/4 0:00:00", "电视", "LC-3", "C01", "南网点", "2014/6/3 0:00:00" });

            Import.load("North,South", 0);

            var dt = Import.select("select * from dbo.CSDetail where 单据编号 in ('N-1','N-2','S-1') order by 单据编号");
            // Sorting by key puts N-1, N-2 and S-1 in that order, so Rows[0] is N-1 and Rows[2] is
            // S-1.
            Assert.Equal(new[] { "N-1", "N-2", "S-1" }, dt.Rows.Cast<DataRow>().Select(dr => (string)dr["单据编号"]));
            // The dates were written as text such as "2014/5/2 0:00:00" and come back as DateTime
            // values.
            Assert.Equal(new object[] { "N-1", "王一", "0211", "北路1号", "一店", new DateTime(2014, 5, 2), "空调", "AY-1", "B01", "北网点", new DateTime(2014, 6, 1) },
                dt.Rows[0].ItemArray);
            Assert.Equal(new object[] { "S-1", "李一", "0311", "南路1号", "三店", new DateTime(2014, 5, 4), "电视", "LC-3", "C01", "南网点", new DateTime(2014, 6, 3) },
                dt.Rows[2].ItemArray);
        }
    

        [Fact]
        public void TrimsAndNullsValuesAndSkipsRowsOverTheLimitsOrWithAnotherDateShape()
        {
            // These strings sit exactly at the lengths the kept row R-2 puts in each column: 16
            // for the customer name and the product category, 24 for the shop and 32 for the
            // phone. Rows R-3 to R-6 each go one character past one of them.
            string s16 = new string('类', 16), s24 = new string('店', 24), s32 = new string('9', 32);
            // R-1 checks trimming and nulls: surrounding spaces are removed, and both an empty
            // cell and the text "NULL" end up as DBNull, even in a date column.
            Import.writeSheet("./data/input/DDS_SHARP_CS_Rules.xlsx", "Import",
                new[] { "单据编号", "客户姓名", "客户电话", "客户地址", "购买商店", "购买日期", "产品类别", "产品型号", "网点代码", "网点地址", "预约日期" },
                new[] { " R-1 ", " 张三 ", "0211", null, null, "2014/5/2 0:00:00", null, " AY-1 ", null, null, "NULL" },
                new[] { "R-2", s16, s32, null, s24, "NULL", s16, null, null, null, null },
                new[] { "R-3", "x", null, null, null, null, s16 + "x", null, null, null, null },
                new[] { "R-4", s16 + "x", null, null, null, null, null, null, null, null, null },
                new[] { "R-5", "x", null, null, s24 + "x", null, null, null, null, null, null },
                new[] { "R-6", "x", s32 + "9", null, null, null, null, null, null, null, null },
                new[] { "R-7", "x", null, null, null, "02-05-2014", null, null, null, null, null },
                new[] { "R-8", "x", null, null, null, null, null, null, null, null, "2014/6/1" });

            // R-1, R-2 and R-8 are kept. R-3 to R-6 each exceed one limit, R-7 has a date in
            // another shape, and R-8 has a date with no time part.
            string sOut = Import.load("Rules", 0);

            var dt = Import.select("select * from dbo.CSDetail where 单据编号 like 'R-%' order by 单据编号");
            Assert.Equal(new[] { "R-1", "R-2", "R-8" }, dt.Rows.Cast<DataRow>().Select(dr => (string)dr["单据编号"]));
            Assert.Equal(new object[] { "R-1", "张三", "0211", DBNull.Value, DBNull.Value, new DateTime(2014, 5, 2), DBNull.Value, "AY-1", DBNull.Value, DBNull.Value, DBNull.Value },
                dt.Rows[0].ItemArray);
            Assert.Equal(new object[] { "R-2", s16, s32, DBNull.Value, s24, DBNull.Value, s16, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value },
                dt.Rows[1].ItemArray);
            // Only 预约日期 is checked for R-8, to show that "2014/6/1" without a time part is still
            // read as a date.
            Assert.Equal(new DateTime(2014, 6, 1), dt.Rows[2]["预约日期"]);
            // Rows over a limit are passed over without an error; only the row with "02-05-2014" fails.
            Assert.Contains("read-num = 8, insert-num = 3,", sOut);
            // Assert.Single fails if no line, or more than one line, carries the error mark.
            Assert.Single(sOut.Split('\n'), sLine => sLine.Contains("[ERROR] EXP:"));
            // index = 6 matches R-7 when data rows are counted from 0 with R-1 as 0.
            Assert.Contains("DDS_SHARP_CS_Rules.xlsx, index = 6", sOut);
        }

        [Fact]
        public void TheFlagChoosesTheImportOrTheFixingSheet()
        {
            string sFileName = "./data/input/DDS_SHARP_CS_Flag.xlsx";
            // Both sheets end up in one workbook, because the second writeSheet opens the saved
            // file and adds the Fixing sheet to it.
            Import.writeSheet(sFileName, "Import", new[] { "单据编号" }, new[] { "F-Import" });
            Import.writeSheet(sFileName, "Fixing", new[] { "单据编号" }, new[] { "F-Fixing" });

            // With flag 0 only the Import sheet is read. With flag 1 the Fixing sheet adds
            // F-Fixing, and F-Import is still there from the first load.
            Import.load("Flag", 0);
            Assert.Equal(new[] { "F-Import" }, Import.keys("F-"));
            Import.load("Flag", 1);
            Assert.Equal(new[] { "F-Fixing", "F-Import" }, Import.keys("F-"));
        }

        [Fact]
        public void RefusesAPathOutsideTheInputFolderAndGoesOnPastAMissingWorkbookOrABlankSheet()
        {
            // This folder exists so that ./data/input/DDS_SHARP_CS_x/../../Outside.xlsx can pass
            // through it and resolve to ./data/Outside.xlsx, which lies outside the input folder.
            Directory.CreateDirectory("./data/input/DDS_SHARP_CS_x");
            Import.writeSheet("./data/Outside.xlsx", "Import", new[] { "单据编号" }, new[] { "E-Outside" });
            // No rows are passed, so the sheet is saved with nothing in it.
            Import.writeSheet("./data/input/DDS_SHARP_CS_Blank.xlsx", "Import");
            Import.writeSheet("./data/input/DDS_SHARP_CS_Other.xlsx", "Import", new[] { "单据编号" }, new[] { "E-Other" });

            // Each area name is placed between the prefix and .xlsx as it is, so the first one
            // climbs out of the input folder, and Missing has no workbook at all.
            string sOut = Import.load("x/../../Outside,Missing,Blank,Other", 0);

            // Only E-Other is loaded, which shows that the outside workbook is refused and the
            // load still goes on to the later areas.
            Assert.Equal(new[] { "E-Other" }, Import.keys("E-"));
            Assert.Contains("ERR: file is outside the input folder: filename = ./data/input/DDS_SHARP_CS_x/../../Outside.xlsx", sOut);
            Assert.Contains("source DDS_SHARP_CS_x/../../Outside is updated to MGSB: read-num = 0,", sOut);
            // A missing workbook still closes its area with an end line, with nothing read or
            // inserted.
            Assert.Contains("source DDS_SHARP_CS_Missing is updated to MGSB: read-num = 0, insert-num = 0,", sOut);
            // A blank sheet has no rows to read, and that is no error.
            Assert.DoesNotContain("filename = ./data/input/DDS_SHARP_CS_Blank.xlsx", sOut);
        }
    }
}
