/*
 * Reads appSettings on every access, with no caching. A missing or malformed value makes int.Parse
 * or bool.Parse throw.
 */
using System.Configuration;

namespace Beldevo.Year_2020_Rep.Model
{
    /// <summary>
    /// 公共配置
    /// </summary>
    public class CommentConfig
    {
        /// <summary>
        /// 每个数据包 xml 文件的最多记录数
        /// </summary>
        public static int MaxXmlCount
        {
            get { return int.Parse(ConfigurationManager.AppSettings["MaxXmlCount"]); }
        }

        /// <summary>
        /// 接收时是否校验代码版本
        /// </summary>
        public static bool CheckVer
        {
            get { return bool.Parse(ConfigurationManager.AppSettings["CheckVer"]); }
        }

        /// <summary>
        /// 是否直辖市
        /// </summary>
        public static bool IsMunicipalities(string dqdm)
        {
            // Exact string comparison against the four listed codes, so a longer code such as
            // "1101" gives false.
            return dqdm == "11" || dqdm == "12" || dqdm == "31" || dqdm == "50";
        }
    }
}
