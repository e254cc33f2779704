/*
 * Builds the shared state once, in the static constructor: console output goes to a synchronized
 * in-memory writer, the application is started, ./data is rebuilt empty with its input folder, and
 * dbo.CSDetail is emptied. After that, tests write workbooks, call load, and query the table over
 * the Default connection string. load triggers the import and then polls the captured output for
 * the end lines.
 */
namespace vs.com.dalbero.pdss.skytiger.etl.tests
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using Npgsql;
    using OfficeOpenXml;
    using vs.com.dalbero.easbg.easbu.dci.wse;
    using vs.com.dalbero.pdss.skytiger.etl.sharp.wse;
    using Xunit;

    /// <summary>
    /// What the tests share: the application as the host's start-up code starts it, workbooks
    /// written under ./data/input, a load through the web service facade that waits for the end
    /// line that each area's work item writes to the console, and the rows of dbo.CSDetail.
    /// </summary>
    internal static class Import
    {
        private static readonly StringWriter s_swOut = new StringWriter();
        /// <summary>
        /// Work items write from their own threads, so console writes go through this synchronized
        /// wrapper, and output() locks on it before reading the buffer.
        /// </summary>
        private static readonly TextWriter s_twOut = TextWriter.Synchronized(s_swOut);

        public static readonly HttpListenerWrapper Host = new HttpListenerWrapper();

        static Import()
        {
            // This is set before startApp so that the lines that init() and start() write are
            // captured too.
            Console.SetOut(s_twOut);
            Host.startApp();
            // Deleting ./data first means a run never sees workbooks left over from an earlier
            // run.
            if (Directory.Exists("./data"))
                Directory.Delete("./data", true);
            Directory.CreateDirectory("./data/input");
            using (var conn = connect())
                new NpgsqlCommand("delete from dbo.CSDetail", conn).ExecuteNonQuery();
        }

        //===========================================================================
        public static void writeSheet(string sFileName, string sSheetName, params string[][] szRow)
        {
            // ExcelPackage opens the file if it already exists, so a second call on the same file
            // adds another sheet to that workbook; a call with no rows saves an empty sheet.
            using (var xlPackage = new ExcelPackage(new FileInfo(sFileName)))
            {
                var oSheet = xlPackage.Workbook.Worksheets.Add(sSheetName);
                // EPPlus counts rows and columns from 1, hence ri + 1 and i + 1; a null string
                // leaves its cell empty.
                for (int ri = 0; ri < szRow.Length; ri++)
                    for (int i = 0; i < szRow[ri].Length; i++)
                        oSheet.Cells[ri + 1, i + 1].Value = szRow[ri][i];
                xlPackage.Save();
            }
        }

        //===========================================================================
        public static string load(string sSourceAreaNameList, int IsDataForFixing)
        {
            // Start marks where this load's output begins, so end lines left by earlier loads
            // can't satisfy the wait below.
            int Start = output().Length;
            // The facade must accept the request with 1; the areas are loaded afterwards, which is
            // why the loop below waits for their end lines.
            Assert.Equal(1, new ASMX_ISkyTiger_SHARP_CSImport().executeWorkItem_loadRawData("test", sSourceAreaNameList, IsDataForFixing));

            var sw = Stopwatch.StartNew();
            while (true)
            {
                string sOut = output().Substring(Start);
                // For example, "North,South" needs both "source DDS_SHARP_CS_North is updated" and
                // "source DDS_SHARP_CS_South is updated" in the new output; the text returned is
                // everything from Start on.
                if (Array.TrueForAll(sSourceAreaNameList.Split(','),
                    sArea => sOut.Contains("source DDS_SHARP_CS_" + sArea + " is updated")))
                    return sOut;
                // The timeout carries the output gathered so far as its message, so a failing test
                // shows how far the load got.
                if (sw.Elapsed.TotalSeconds > 60)
                    throw new TimeoutException(sOut);
                Thread.Sleep(100);
            }
        }

        public static string output()
        {
            lock (s_twOut)
            {
                return s_swOut.ToString();
            }
        }

        //===========================================================================
        public static DataTable select(string sSQL)
        {
            using (var conn = connect())
            {
                var dt = new DataTable();
                new NpgsqlDataAdapter(sSQL, conn).Fill(dt);
                return dt;
            }
        }

        public static string[] keys(string sPrefix)
        {
            // Returns the keys that start with sPrefix in ascending order; for example, keys("F-")
            // after both loads of the flag test gives F-Fixing, then F-Import.
            var dt = select(String.Format("select 单据编号 from dbo.CSDetail where 单据编号 like '{0}%' order by 单据编号", sPrefix));
            return Array.ConvertAll(dt.Select(), dr => (string)dr[0]);
        }

        private static NpgsqlConnection connect()
        {
            // The connection is returned already open, and the caller disposes of it.
            var conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["Default"].ConnectionString);
            conn.Open();
            return conn;
        }
    }
}
