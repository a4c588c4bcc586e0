namespace Beldevo.Year_2020_Rep.DataTransService
{
    /// <summary>
    /// 代码包信息
    /// </summary>
    public class CodeInfo
    {
        /// <summary>
        /// 上报单位的地区代码
        /// </summary>
        public string RootDQDM { get; set; }
        /// <summary>
        /// 学校的数量
        /// </summary>
        public int SchoolCount { get; set; }
        /// <summary>
        /// 地区的数量
        /// </summary>
        public int RegionCount { get; set; }
        /// <summary>
        /// 压缩包属于哪个年度的数据
        /// </summary>
        public string Year { get; set; }
    }
}
