/*
 * Exports packages through the program for school, city, county and province accounts and opens
 * them to check names, entries and contents. A package is a zip holding a version file,
 * DataTransferInfo.xml, a password-protected data.zip and a password-protected code zip of region
 * and school info. The facts cover the file name pattern and its MD5, merged schools in an
 * unlisted region, per-region folders and attachments, replacing the stored report, region-limited
 * tips, and J3J4J5 and ZC packages that carry only those tables.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Beldevo.Year_2020_Rep.Configuration;
using Beldevo.Year_2020_Rep.DataAccess;
using Beldevo.Year_2020_Rep.DataTransService;
using Xunit;

namespace DataTransService.Tests
{
    public class ExportTests
    {
        [Fact]
        public void SchoolPackageHoldsTheSchoolsDataAndCodes()
        {
            TestData.Reset("1301020001");

            string zip = TestData.Export("1301020001");

            // The name holds region code, school code, school name, code version, state, year, a
            // 12-digit field and an upper-case hex MD5.
            Match name = Regex.Match(Path.GetFileName(zip), @"^130102_1301020001_长安一中_5_未校验_2020_\d{12}_([0-9A-F]{32})\.zip$");
            Assert.True(name.Success, zip);
            // The hash in the name must equal the MD5 of the whole zip's bytes, which is how the
            // receiver spots a changed file.
            Assert.Equal(name.Groups[1].Value, System.Convert.ToHexString(MD5.HashData(File.ReadAllBytes(zip))));
            var entries = TestData.Entries(zip);
            Assert.Equal("2020.1.0", entries["ziptemp/defaultpath_version.ini"]);
            Assert.Contains("<XXDM>1301020001</XXDM>", entries["ziptemp/DataTransferInfo.xml"]);
            var data = TestData.Data(zip);
            Assert.Equal("insert  into  {0}j1 ( dqdm,dwdm,c1,c2) values ('130102','1301020001',10,'a');", data["ziptemp/1301020001/j1.sql"].Trim());
            Assert.Contains("ziptemp/1301020001/j1.xml", data.Keys);
            Assert.Contains("<XXMC>长安一中</XXMC>", data["ziptemp/ModelSchoolInfo.xml"]);
            var code = TestData.Entries(zip, entries.Keys.Single(e => e.StartsWith("ziptemp/DQDM_130102_长安区_V5_2020")), "ZIP_PASSWORD_PLACEHOLDER");
            Assert.Contains("<XXDM>1301020002</XXDM>", code["ziptemp1/schoolinfo0.xml"]);
            Assert.Contains("<DQDM>130203</DQDM>", code["ziptemp1/regioninfo.xml"]);
            Assert.Contains("<SchoolCount>2</SchoolCount>", code["ziptemp1/codeinfo.xml"]);
            Assert.Contains("ziptemp1/FeiTongJi/regioninfo.xml", code.Keys);
            Assert.Contains(entries.Keys, e => e.StartsWith("ziptemp/DWDM_130102_长安区_长安区_1301020001_长安一中_V5_2020"));
            // Exporting deletes its temp folder once the package is written.
            Assert.False(Directory.Exists(Archive.ZipTempFolder));
            // With AccountSchoolInfo cleared, a new DataTransferInfo still reports XXDM
            // 1301020001.
            UserContext.Instance.AccountSchoolInfo = null;
            Assert.Equal("1301020001", new DataTransferInfo().XXDM);
        }

        [Fact]
        public void MergedSchoolsInARegionThatIsNotListedStillExport()
        {
            TestData.Reset("1301020001");
            // Two schools merged into 1301020001 through ZXXDM sit in region 130299, which is not
            // a listed region, and the second must still reach the code zip.
            DbHelper.ExecuteNonQuery("INSERT INTO schoolinfo (XXDM, XXMC, DQDM, XXLBDM, ZXXLB, ZXXDM, Ver) VALUES ('1302990001', 'a', '130299', '311', 0, '1301020001', 5), ('1302990002', 'b', '130299', '311', 0, '1301020001', 5)");

            string zip = TestData.Export("1301020001");

            var code = TestData.Entries(zip, TestData.Entries(zip).Keys.Single(e => e.StartsWith("ziptemp/DQDM_")), "ZIP_PASSWORD_PLACEHOLDER");
            Assert.Contains("<XXDM>1302990002</XXDM>", code["ziptemp1/schoolinfo0.xml"]);
        }

        [Fact]
        public void RegionPackagesHoldAFolderPerRegionTipsAttachmentsAndClassifications()
        {
            TestData.Reset("13");

            string province = TestData.Export("13");
            string city = TestData.Export("1301");
            string county = TestData.Export("130102");

            var data = TestData.Data(province);
            // A province package has a j3 folder per region: the province itself and its two
            // cities.
            Assert.Equal(new[] { "13", "1301", "1302" }, data.Keys.Where(k => k.EndsWith("/j3.sql")).Select(k => k.Split('/')[1]).OrderBy(k => k));
            Assert.Contains("('130000000','130000000',8)", data["ziptemp/13/j5.sql"]);
            Assert.Contains("('130102','1301020001',10,'a')", data["ziptemp/1301/j1.sql"]);
            Assert.Contains("tip 1302", data["ziptemp/fxbjy/fxbjysql/fxbvalidtip.sql"]);
            // The stored report attachment is written as <region>_<name>_FXBG.<extension> with its
            // stored bytes.
            Assert.Equal("report", data["ziptemp/1301_report_FXBG.doc"]);
            Assert.Contains("<DQMC>河北省</DQMC>", data["ziptemp/RegionInfo.xml"]);
            Assert.Contains("ziptemp/1301/j1.sql", TestData.Data(city).Keys);
            // A county package holds only the j1 and transregionalschool scripts in its own
            // folder.
            Assert.Equal(new[] { "ziptemp/130102/j1.sql", "ziptemp/130102/transregionalschool.sql" }, TestData.Data(county).Keys.Where(k => k.StartsWith("ziptemp/130102/") && k.EndsWith(".sql")).OrderBy(k => k));
            var entries = TestData.Entries(city);
            var code = TestData.Entries(city, entries.Keys.Single(e => e.StartsWith("ziptemp/DQDM_1301_")), "ZIP_PASSWORD_PLACEHOLDER");
            Assert.Contains("<FLMC>城区</FLMC>", code["ziptemp1/regionclassificationinfo.xml"]);
            Assert.Contains("<XXDM>1301020001</XXDM>", code["ziptemp1/schoolclassificationinfo.xml"]);
        }

        [Fact]
        public void NewReportFileReplacesTheStoredOneAndTipsAreLimitedToTheRegion()
        {
            TestData.Reset("1301");
            string report = Path.Combine(TestData.NewFolder(), "new.doc");
            File.WriteAllText(report, "new report");

            // An extra report file argument puts that file in the package in place of the stored
            // attachment.
            var data = TestData.Data(TestData.Export("1301", report));

            Assert.Equal("new report", data["ziptemp/1301_new_FXBG.doc"]);
            Assert.DoesNotContain("ziptemp/1301_report_FXBG.doc", data.Keys);

            // FXBJYExport is run on its own for 1301, so the tips script can be read from the temp
            // folder before DeleteFolder removes it.
            FXBJYExport tips = new FXBJYExport(DataTransferInfo.GetDataTransferInfo("0", "0", "0", null, ArchiveHelpser.GetModelRegionInfo("1301"), TestData.NewFolder()));
            Assert.True(tips.AddFileByDQDM());
            string sql = File.ReadAllText(Directory.GetFiles(Archive.ZipTempFolder, "fxbvalidtip.sql", SearchOption.AllDirectories).Single());
            Assert.Contains("tip 130102", sql);
            Assert.DoesNotContain("tip 1302", sql);
            Assert.True(tips.DeleteFolder());
            Assert.False(Directory.Exists(Archive.ZipTempFolder));
        }

        [Fact]
        public void J3J4J5AndZCPackagesHoldThoseTablesAlone()
        {
            TestData.Reset("1301");

            // An extra J3J4J5 or ZC argument selects a package with only those tables, and the
            // kind appears in the file name after the state.
            string j3j4j5 = TestData.Export("1301", "J3J4J5");
            string regionZC = TestData.Export("1301", "ZC");
            string schoolZC = TestData.Export("1301020001", "ZC");

            Assert.Matches(@"^1301_石家庄市_3_未校验_J3J4J5_2020_", Path.GetFileName(j3j4j5));
            Assert.Equal(new[] { "ziptemp/1301/j3.sql", "ziptemp/1301/j4.sql", "ziptemp/1301/j5.sql" }, TestData.Data(j3j4j5).Keys.Where(k => k.EndsWith(".sql")).OrderBy(k => k));
            Assert.Matches(@"^1301_石家庄市_3_未校验_ZC_2020_", Path.GetFileName(regionZC));
            Assert.Equal(new[] { "ziptemp/1301/zc1.sql" }, TestData.Data(regionZC).Keys.Where(k => k.EndsWith(".sql")));
            Assert.Matches(@"^130102_1301020001_长安一中_5_未校验_ZC_2020_", Path.GetFileName(schoolZC));
            // The school ZC script keeps the decimal value 100.5 as written.
            Assert.Contains("100.5", TestData.Data(schoolZC)["ziptemp/1301020001/zc1.sql"]);
        }
    }
}
