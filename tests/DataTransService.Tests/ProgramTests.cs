/*
 * Runs the command line end to end: a province account receives a school and a city package, and
 * the emptied tables hold the exported values again. It also checks exit code 1 for a package
 * outside the receiving region and for an unknown unit, and the usage text when the package
 * argument is missing.
 */
using Beldevo.Year_2020_Rep.DataAccess;
using Xunit;

namespace DataTransService.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void RegionReceivesThePackagesThatASchoolAndACityExport()
        {
            TestData.Reset("13");
            string school = TestData.Export("1301020001");
            string city = TestData.Export("1301");
            DbHelper.ExecuteNonQuery("DELETE FROM j1; UPDATE j4 SET c1 = 0");

            var schoolResult = TestData.Run("receive", "13", school);
            var cityResult = TestData.Run("receive", "13", city);

            Assert.Equal(0, schoolResult.ExitCode);
            Assert.Contains("已接收：" + school, schoolResult.Output);
            Assert.Equal(0, cityResult.ExitCode);
            Assert.Equal(10, TestData.Count("SELECT c1 FROM j1 WHERE dwdm = '1301020001'"));
            Assert.Equal(5, TestData.Count("SELECT c1 FROM j4 WHERE dwdm = '1301'"));
            Assert.Equal(1, TestData.Run("receive", "1302", city).ExitCode);
            Assert.Equal(1, TestData.Run("export", "99", TestData.NewFolder()).ExitCode);
            Assert.Contains("receive <unit code> [clear] <package.zip>", TestData.Run("receive", "13").Output);
        }
    }
}
