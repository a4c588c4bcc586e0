/*
 * Tests the region and school lookup helpers against the shared test data, reloaded for province
 * account 13. They check the has-data probes, the count of units lacking custom-table data, which
 * regions are listed below a given one, and that a school lookup matches a region code exactly.
 */
using System.Linq;
using Beldevo.Year_2020_Rep.DataAccess;
using Beldevo.Year_2020_Rep.DataTransService;
using Xunit;

namespace DataTransService.Tests
{
    public class ArchiveHelpserTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this reload runs before every fact and
        /// the delete in the first fact does not carry over.
        /// </summary>
        public ArchiveHelpserTests()
        {
            TestData.Reset("13");
        }

        [Fact]
        public void HasAllDataChecksTellDataFromItsLack()
        {
            Assert.True(ArchiveHelpser.SchoolHasAllData("1301020001"));
            Assert.False(ArchiveHelpser.SchoolHasAllData("1101050001"));
            Assert.True(ArchiveHelpser.RegionHasAllData("13"));
            Assert.False(ArchiveHelpser.RegionHasAllData("11"));
            Assert.True(ArchiveHelpser.J3j4j5HasAllData("1301"));
            Assert.False(ArchiveHelpser.J3j4j5HasAllData("1302"));
            Assert.True(ArchiveHelpser.FxbLastyearHasData());
            // Emptying fxblastyear turns the last-year probe from true to false.
            DbHelper.ExecuteNonQuery("DELETE FROM fxblastyear");
            Assert.False(ArchiveHelpser.FxbLastyearHasData());
        }

        [Fact]
        public void CountsUnitsWithoutCustomTableData()
        {
            Assert.Equal(2, ArchiveHelpser.GetModelJbluztInfosByZDYschoolnodataCount("13"));
            Assert.Equal(1, ArchiveHelpser.GetModelJbluztInfosByZDYschoolnodataCount("130203"));
        }

        [Fact]
        public void RegionListShowsTheLevelBelowOrTwoBelowForAMunicipality()
        {
            Assert.Equal(new[] { "1301", "1302", "130000000" }, ArchiveHelpser.GetModelRegionInfoList("13").Select(r => r.DQDM));
            // For 11 the list skips a level and returns the county 110105, as the fact's name says
            // happens for a municipality.
            Assert.Equal(new[] { "110105" }, ArchiveHelpser.GetModelRegionInfoList("11").Select(r => r.DQDM));
            Assert.Equal(new[] { "130102" }, ArchiveHelpser.GetModelRegionInfoList("1301").Select(r => r.DQDM));
        }

        [Fact]
        public void SchoolListHoldsTheSchoolsOfExactlyThatRegion()
        {
            Assert.Equal(new[] { "1301020002", "1302030001" }, ArchiveHelpser.GetModelModelSchoolInfo("130203").Select(s => s.XXDM).OrderBy(x => x));
            Assert.Empty(ArchiveHelpser.GetModelModelSchoolInfo("13"));
            // A code containing quotes matches no school instead of widening the query.
            Assert.Empty(ArchiveHelpser.GetModelModelSchoolInfo("13' OR '1'='1"));
            Assert.Equal("路北小学", ArchiveHelpser.GetModelSchoolInfo("1302030001").XXMC);
            Assert.Equal(2, ArchiveHelpser.GetModelRegionInfo("130102").levelNum);
        }
    }
}
