/*
 * Holds process-wide settings and the signed-in account in one shared instance. Version and
 * database option are read once from appSettings when the instance is built, and the working year
 * can change later. Account must be set before SetCurrentYear is called for a school user's own
 * school record to be loaded.
 */
using System;
using System.Configuration;
using Beldevo.Year_2020_Rep.DataAccess;
using Beldevo.Year_2020_Rep.DataAccess.School;
using Beldevo.Year_2020_Rep.Model;
using Beldevo.Year_2020_Rep.Model.Enums;

namespace Beldevo.Year_2020_Rep.Configuration
{
    /// <summary>
    /// 当前进程的用户上下文
    /// </summary>
    public class UserContext
    {
        public static readonly UserContext Instance = new UserContext();

        public int CurrentYear { get; private set; }
        public ModelAccountInfo Account { get; set; }
        public ModelSchoolInfo AccountSchoolInfo { get; set; }
        public string Version { get; private set; }
        public DataBaseOptions DataBaseOption { get; private set; }

        private UserContext()
        {
            CurrentYear = 2020;
            Version = ConfigurationManager.AppSettings["Version"];
            // Enum.Parse throws if the DataBaseOption setting is missing or matches no
            // DataBaseOptions member, so a bad config fails the first time Instance is used.
            DataBaseOption = (DataBaseOptions)Enum.Parse(typeof(DataBaseOptions), ConfigurationManager.AppSettings["DataBaseOption"]);
        }

        /// <summary>
        /// 设置当前年度，学校账号同时载入本校信息
        /// </summary>
        public void SetCurrentYear(int year)
        {
            CurrentYear = year;
            if (Account != null && Account.Type == UserTypeEnum.SchoolUser)
            {
                AccountSchoolInfo = DALResolver.Instance.Resolve<IDALSchool>().SelectDetail(Account.DWDM);
            }
        }
    }
}
