/*
 * Holds the logged-in account's region code and name, unit code, and whether it is a region or
 * school account.
 */
using Beldevo.Year_2020_Rep.Model.Enums;

namespace Beldevo.Year_2020_Rep.Model
{
    /// <summary>
    /// 当前登录的账号
    /// </summary>
    public class ModelAccountInfo
    {
        public string DQDM { get; set; }
        public string DQMC { get; set; }
        /// <summary>
        /// 单位代码：学校代码或地区代码
        /// </summary>
        public string DWDM { get; set; }
        public UserTypeEnum Type { get; set; }
    }
}
