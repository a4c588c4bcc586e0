/*
 * Tests checking and importing packages. Verify runs VerifySBZip as the current account and
 * returns the single error text, null when the package passes; Importer builds a JTableExport from
 * the info read out of a package. The facts check each verification fault, that ImportData
 * restores a unit's rows and attachments, that ImportDataByZipFile with clearing also removes rows
 * the package lacks, the import of validation tips, and how the code zip inside a package is
 * found.
 */
using System;
using System.IO;
using System.Linq;
using Beldevo.Year_2020_Rep.Configuration;
using Beldevo.Year_2020_Rep.DataAccess;
using Beldevo.Year_2020_Rep.DataTransService;
using Xunit;

namespace DataTransService.Tests
{
    public class ReceiveTests
    {
        private static string Verify(params string[] zips)
        {
            return ZipFileModel.VerifySBZip(zips, UserContext.Instance.Account.DQDM).Single().ErrorInfo;
        }

        private static JTableExport Importer(string zip)
        {
            return new JTableExport(false, false, ZipFileModel.GetDataTransferInfoFromFile(zip));
        }

        [Fact]
        public void VerifySBZipPassesAGoodPackageAndNamesEachFault()
        {
            TestData.Reset("13");
            string school = TestData.Export("1301020001");
            string city = TestData.Export("1301");
            // Exporting once with the year set to 2019 gives a package whose year differs; the
            // year is set back before checking.
            UserContext.Instance.SetCurrentYear(2019);
            string lastYear = TestData.Export("1301");
            UserContext.Instance.SetCurrentYear(2020);
            string changed = Path.Combine(TestData.NewFolder(), Path.GetFileName(city));
            // Appending one zero byte keeps the file name, and so the MD5 in it, while the content
            // changes.
            File.WriteAllBytes(changed, File.ReadAllBytes(city).Concat(new byte[] { 0 }).ToArray());

            // Verification runs as the province account 13, which covers both the city and the
            // school.
            Program.SetAccount("13");
            Assert.Null(Verify(city));
            Assert.Null(Verify(school));
            // CheckZip leaves the inner data.zip under ziptemp1/ziptemp in the application folder.
            Importer(city).CheckZip(city);
            Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "ziptemp1", "ziptemp", "data.zip")));
            Assert.Equal("对不起，数据包年份与当前年份不一致", Verify(lastYear));
            Assert.Equal("您选择数据包被篡改，无法接收，请重新上报数据包！", Verify(changed));
            // A region package and a school package cannot be verified together in one batch.
            Assert.Equal("对不起，本版本暂不支持同时批量接收管理部门和学校上报的数据包，需要分开执行批量接收", Verify(city, school));
            // The city package carries region code version 3, so a local version of 4 or of 2 each
            // gives a mismatch message naming both numbers.
            DbHelper.ExecuteNonQuery("UPDATE regioninfo SET Ver = 4 WHERE DQDM = '1301'");
            Assert.Equal("请更新版本低的代码（接收文件中地区代码版本3低于本地地区代码版本4）", Verify(city));
            DbHelper.ExecuteNonQuery("UPDATE regioninfo SET Ver = 2 WHERE DQDM = '1301'");
            Assert.Equal("请更新版本低的代码（接收文件中地区代码版本3高于本地地区代码版本2）", Verify(city));
            Program.SetAccount("1302");
            Assert.Equal("对不起，您只能接收所辖区域的数据包", Verify(city));
            // Moving 1301020002 into 130102 puts it in the exporter's region, yet a package from
            // 1301020001 is still refused as another unit's.
            DbHelper.ExecuteNonQuery("UPDATE schoolinfo SET DQDM = '130102' WHERE XXDM = '1301020002'");
            Program.SetAccount("1301020002");
            Assert.Equal("不是本单位数据包，无法接收数据包！", Verify(school));
        }

        [Fact]
        public void ImportDataReplacesTheUnitsRowsThroughTempdb()
        {
            TestData.Reset("13");
            string city = TestData.Export("1301");
            string j3j4j5 = TestData.Export("1301", "J3J4J5");
            UserContext.Instance.SetCurrentYear(2019);
            string lastYear = TestData.Export("1301");
            UserContext.Instance.SetCurrentYear(2020);
            // Clears or zeroes the target tables so each assertion shows data that came from the
            // package.
            DbHelper.ExecuteNonQuery("DELETE FROM j1 WHERE dqdm LIKE '1301%'; UPDATE j3 SET c1 = 0; DELETE FROM j5; DELETE FROM fxbg; DELETE FROM fxblastyear");

            Importer(city).ImportData(city, false, 0, "rep2020");

            Assert.Equal(1, TestData.Count("SELECT COUNT(*) FROM j1 WHERE dwdm = '1301020001' AND c1 = 10"));
            Assert.Equal(2, TestData.Count("SELECT c1 FROM j3 WHERE dwdm = '1301'"));
            // The city import restores 1301's rows but adds no j5 row for 13.
            Assert.Equal(0, TestData.Count("SELECT COUNT(*) FROM j5 WHERE dwdm = '13'"));
            Assert.Equal(1, TestData.Count("SELECT COUNT(*) FROM transregionalschool"));
            // The report attachment comes back as its six bytes, the text report.
            Assert.Equal(6, TestData.Count("SELECT LENGTH(FileContent) FROM fxbg WHERE DQDM = '1301'"));
            DbHelper.ExecuteNonQuery("DELETE FROM fxblastyear; UPDATE j3 SET c1 = 0");
            // Importing last year's package fills fxblastyear with 1301's value, 10.
            Importer(lastYear).ImportData(lastYear, false, 0, "rep2020");
            Assert.Equal(10, TestData.Count("SELECT c1 FROM fxblastyear WHERE dwdm = '1301'"));
            DbHelper.ExecuteNonQuery("UPDATE j3 SET c1 = 0; DELETE FROM j5");
            // The J3J4J5 package alone restores j3 and j5 for 1301.
            Importer(j3j4j5).ImportData(j3j4j5, false, 0, "rep2020");
            Assert.Equal(2, TestData.Count("SELECT c1 FROM j3 WHERE dwdm = '1301'"));
            Assert.Equal(7, TestData.Count("SELECT c1 FROM j5 WHERE dwdm = '1301'"));
        }

        [Fact]
        public void ImportDataByZipFileWithClearDataReplacesAllRowsUnderTheUnit()
        {
            TestData.Reset("13");
            string city = TestData.Export("1301");
            string j3j4j5 = TestData.Export("1301", "J3J4J5");
            // Adds a school row and a county row that the package lacks; the clearing import must
            // remove them.
            DbHelper.ExecuteNonQuery("INSERT INTO j1 (dqdm, dwdm, c1) VALUES ('130102', '1301029999', 1); INSERT INTO j5 (dqdm, dwdm, c1) VALUES ('130102', '130102', 1)");

            Importer(city).ImportDataByZipFile(city, true, 0, "rep2020");

            Assert.Equal(0, TestData.Count("SELECT COUNT(*) FROM j1 WHERE dwdm = '1301029999'"));
            Assert.Equal(1, TestData.Count("SELECT COUNT(*) FROM j1 WHERE dwdm = '1301020001'"));
            Assert.Equal(1, TestData.Count("SELECT COUNT(*) FROM transregionalschool"));
            Assert.Equal(3, TestData.Count("SELECT JGS FROM regioninfo WHERE DQDM = '13'"));
            Assert.Equal(2, TestData.Count("SELECT COUNT(*) FROM fxbvalidtiporiginal"));
            // The j5 row is added again to show the J3J4J5 import also clears under 1301, so the
            // sum stays 7.
            DbHelper.ExecuteNonQuery("INSERT INTO j5 (dqdm, dwdm, c1) VALUES ('130102', '130102', 1)");
            Importer(j3j4j5).ImportDataByZipFile(j3j4j5, true, 0, "rep2020");
            Assert.Equal(7, TestData.Count("SELECT SUM(c1) FROM j5 WHERE dqdm LIKE '1301%'"));
            Assert.Equal(2, TestData.Count("SELECT SUM(c1) FROM j3 WHERE dqdm LIKE '1301%'"));
        }

        [Fact]
        public void FXBJYExportImportDataImportsTheTipsAndCopiesThem()
        {
            TestData.Reset("13");
            string city = TestData.Export("1301");
            DbHelper.ExecuteNonQuery("DELETE FROM fxbvalidtip");

            new FXBJYExport(ZipFileModel.GetDataTransferInfoFromFile(city)).ImportData(city, false, 0, "rep2020");

            Assert.Equal(3, TestData.Count("SELECT COUNT(*) FROM fxbvalidtip"));
            Assert.Equal(2, TestData.Count("SELECT COUNT(*) FROM fxbvalidtiporiginal"));
        }

        [Fact]
        public void GetCodeFileNameFindsThePackagesCodeZip()
        {
            TestData.Reset("13");
            string city = TestData.Export("1301");
            DataTransferInfo info = ZipFileModel.GetDataTransferInfoFromFile(city);

            // Both exporters return the same path of the code zip inside the package, ending in
            // ziptemp/DQDM_<code>_<name>_V<version>_<year>.zip.
            Assert.EndsWith("/ziptemp/DQDM_1301_石家庄市_V3_2020.zip", new JTableExport(false, false, info).GetCodeFileName(city));
            Assert.EndsWith("/ziptemp/DQDM_1301_石家庄市_V3_2020.zip", new FXBJYExport(info).GetCodeFileName(city));
        }
    }
}
