namespace Beldevo.Year_2020_Rep.DataAccess.Jblrzt
{
    /// <summary>
    /// 基表录入状态
    /// </summary>
    public interface IDALJblrzt
    {
        /// <summary>
        /// dqdm 下自定义表没有数据（zdyzt 为 0）的单位数
        /// </summary>
        int GetModelJbluztInfosByZDYschoolnodataCount(string dqdm);
    }
}
