/*
 * Three enums classify accounts and databases: the detailed user kind, the region-or-school
 * account kind, and which of two databases is meant.
 */
namespace Beldevo.Year_2020_Rep.Model.Enums
{
    /// <summary>
    /// 用户的详细类型
    /// </summary>
    public enum UserTypeDetailEnum
    {
        Region,
        School,
        SchoolAdmin,
        SchoolUserLocalIn,
        SchoolUserLocalOut
    }

    /// <summary>
    /// 账号类型
    /// </summary>
    public enum UserTypeEnum
    {
        RegionUser,
        SchoolUser
    }

    /// <summary>
    /// 数据库选项
    /// </summary>
    public enum DataBaseOptions
    {
        ReportDataBase,
        AdminDataBase
    }
}
