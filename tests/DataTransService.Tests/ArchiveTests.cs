/*
 * Tests the package writer and the package checker. The first fact passes three tables to
 * AddDataSetFile and checks the temp folder: the XML is split when rows exceed
 * CommentConfig.MaxXmlCount, the insert script is batched, and an empty table gets no files. The
 * second checks that a non-zip file with a well-formed name is rejected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Beldevo.Year_2020_Rep.DataTransService;
using Beldevo.Year_2020_Rep.Model;
using Xunit;

namespace DataTransService.Tests
{
    public class ArchiveTests
    {
        [Fact]
        public void AddDataSetFileWritesXmlAndInsertLinesAndSplitsLargeTables()
        {
            DataTable big = new DataTable("big");
            big.Columns.Add("RecordID", typeof(int));
            big.Columns.Add("ID", typeof(int));
            big.Columns.Add("name", typeof(string));
            big.Columns.Add("n", typeof(int));
            big.Columns.Add("flag", typeof(bool));
            big.Columns.Add("day", typeof(DateTime));
            // The apostrophe, null and bool in this row check rendering in the script: the quote
            // becomes a space, null becomes '' and true becomes 1.
            big.Rows.Add(1, 1, "O'Neil", null, true, new DateTime(2020, 9, 1));
            // One row plus MaxXmlCount more gives max+1 rows, one past the limit, which is
            // expected to yield two XML files named with max and max+1.
            for (int i = 1; i <= CommentConfig.MaxXmlCount; i++)
            {
                big.Rows.Add(i + 1, i + 1, "b", i, false, new DateTime(2020, 9, 2));
            }
            DataTable small = new DataTable("small");
            small.Columns.Add("v", typeof(string));
            small.Rows.Add("x");
            DataTable empty = new DataTable("empty");
            empty.Columns.Add("v", typeof(string));
            string folder = Path.Combine(Archive.ZipTempFolder, "archivetest");

            new Archive().AddDataSetFile(new List<DataTable> { big, small, empty }, "archivetest", null);

            string[] files = Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f).ToArray();
            int max = CommentConfig.MaxXmlCount;
            Assert.Equal(new[] { "big." + max + ".xml", "big." + (max + 1) + ".xml", "big.sql", "small.sql", "small.xml" }, files);
            string[] lines = File.ReadAllLines(Path.Combine(folder, "big.sql"));
            // Each insert line holds up to 100 rows, so max+1 rows give ceil((max+1)/100) lines;
            // with a max of 1000, 1001 rows would give 11 lines.
            Assert.Equal((max + 1 + 99) / 100, lines.Length);
            // RecordID and ID are left out of the column list, and {0} is kept literally in the
            // script text.
            Assert.StartsWith("insert  into  {0}big ( name,n,flag,day) values ('O Neil','',1,'2020-09-01'),('b',1,0,'2020-09-02'),", lines[0]);
            Assert.Equal("insert  into  {0}small ( v) values ('x');", File.ReadAllText(Path.Combine(folder, "small.sql")).Trim());
            Assert.Contains("<name>b</name>", File.ReadAllText(Path.Combine(folder, "big." + (max + 1) + ".xml")));
            // Removes the temp folder so later tests start without it.
            Directory.Delete(Archive.ZipTempFolder, true);
        }

        [Fact]
        public void VerifySBZipRejectsAFileThatIsNoPackage()
        {
            TestData.Reset("13");
            string file = Path.Combine(TestData.NewFolder(), "13_a_1_未校验_2020_1_x.zip");
            File.WriteAllText(file, "no zip");

            DataTransferInfo info = ZipFileModel.VerifySBZip(new[] { file }, "13").Single();

            Assert.Equal("数据包文件名称解析失败，所选数据包无效", info.ErrorInfo);
        }
    }
}
