// The tests share dbo.CSDetail and the console, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace vs.com.dalbero.pdss.skytiger.etl.tests
{
    using System;
    using System.Data;
    using System.Linq;
    using Xunit;

    public class ImportTests
    {
        [Fact]
        public void LoadsTheRowsOfEachAreaWithTheirHeaderAliasesMapped()
        {
            Import.writeSheet("./data/input/DDS_SHARP_CS_North.xlsx", "Import",
                new[] { "服务单编号", "客户名称", "电话-4", "联系地址", "购机商店", "购买日期", "产品线", "机型", "机构代码", "维修网点", "预约日期", "备注" },
                new[] { "N-1", "王一", "0211", "北路1号", "一店", "2014/5/2 0:00:00", "空调", "AY-1", "B01", "北网点", "2014/6/1 0:00:00", "x" },
                new[] { "N-2", "王二", "0212", "北路2号", "二店", "2014/5/3 0:00:00", "冰箱", "SJ-2", "B02", "北网点", "2014/6/2 0:00:00", "y" });
            Import.writeSheet("./data/input/DDS_SHARP_CS_South.xlsx", "Import",
                new[] { "服务单编号", "客户姓名", "电话", "地址", "购买商店", "购买日期", "产品类别", "产品型号", "网点代码", "服务网点", "预约日期" },
                new[] { "S-1", "李一", "0311", "南路1号", "三店", "2014/5/4 0:00:00", "电视", "LC-3", "C01", "南网点", "2014/6/3 0:00:00" });

            Import.load("North,South", 0);

            var dt = Import.select("select * from dbo.CSDetail where 单据编号 in ('N-1','N-2','S-1') order by 单据编号");
            Assert.Equal(new[] { "N-1", "N-2", "S-1" }, dt.Rows.Cast<DataRow>().Select(dr => (string)dr["单据编号"]));
            Assert.Equal(new object[] { "N-1", "王一", "0211", "北路1号", "一店", new DateTime(2014, 5, 2), "空调", "AY-1", "B01", "北网点", new DateTime(2014, 6, 1) },
                dt.Rows[0].ItemArray);
            Assert.Equal(new object[] { "S-1", "李一", "0311", "南路1号", "三店", new DateTime(2014, 5, 4), "电视", "LC-3", "C01", "南网点", new DateTime(2014, 6, 3) },
                dt.Rows[2].ItemArray);
        }
    }
}
