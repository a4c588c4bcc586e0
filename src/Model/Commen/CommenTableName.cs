/*
 * Shared table and schema names used to build SQL. fxbLastyear and Is65has6553 are static fields
 * rather than constants, so any code can change them for the whole process.
 */
using System.Collections.Generic;

namespace Beldevo.Year_2020_Rep.Model.Commen
{
    /// <summary>
    /// 公共表名
    /// </summary>
    public class CommenTableName
    {
        public const string j5 = "j5";
        public const string transregionalschool = "transregionalschool";
        public const string TempDb = "tempdb";
        /// <summary>
        /// 分析表上年数表
        /// </summary>
        public static List<string> fxbLastyear = new List<string> { "fxblastyear" };
        /// <summary>
        /// 65 下是否仍统计 6553
        /// </summary>
        public static bool Is65has6553 = false;
    }
}
