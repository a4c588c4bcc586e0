/*
 * Holds the metadata that travels with an import or export package, plus the selection state a
 * list view binds to. The parameterless constructor fills DQDM, DQMC, XXDM, XXMC and
 * CurrentUserType from the UserContext account. The copy constructor copies only the package
 * fields and reads no UserContext. GetDataTransferInfo starts from the parameterless constructor
 * and then overwrites those values from the region and school records it is given. CurrentUserType
 * drives IsSchoolUser, which in turn picks the value Ver returns, and only IsSelected and
 * IsCanSelected raise PropertyChanged.
 */
using Beldevo.Year_2020_Rep.Common;
using Beldevo.Year_2020_Rep.Configuration;
using Beldevo.Year_2020_Rep.Model;
using Beldevo.Year_2020_Rep.Model.Enums;
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;

namespace Beldevo.Year_2020_Rep.DataTransService
{
    /// <summary>
    /// 地区导入导出的数据对象基类
    /// </summary>
    public class DataTransferInfo : INotifyPropertyChanged
    {
        #region 属性
        /// <summary>
        /// ExportBase treats this as the output directory and creates it if absent; ZipShortName
        /// shows its last path segment.
        /// </summary>
        public string ZipPath;
        public string DQDM { get; set; }

        /// <summary>
        /// GetDataTransferInfo sets this from the region record's Ver, while the parameterless
        /// constructor leaves it null.
        /// </summary>
        public string DQDMVer { get; set; }

        public string XXDM { get; set; }

        public string XXDMVer { get; set; }

        public string FSB { get; set; }

        public string DQMC { get; set; }

        public string XXMC { get; set; }

        public string Year { get; set; }

        public string MD5 { get; set; }
        public string Validate { get; set; }
        public bool IsCreated { get; set; }

        public string SoftwareType { get; set; }
        public string SoftwareVer { get; set; }

        public string IsFormal { get; set; }
        public bool IsFromJiaoYuBu { get; set; }

        public string AccountName { get; set; }
        /// <summary>
        /// Returns XXDMVer for School and SchoolAdmin users and DQDMVer for all others; the initial
        /// "0" is always replaced, so a null version field yields null.
        /// </summary>
        public string Ver
        {
            get
            {
                string ver = "0";
                if (IsSchoolUser)
                {
                    ver = XXDMVer;
                }
                else
                {
                    ver = DQDMVer;

                }
                return ver;
            }
        }
        public string ErrorInfo { get; set; }
        public string Isj3j4j5 { get; set; }
        public string IsZiChan { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// This is a public field rather than a property, so changing it raises no notification;
        /// IsSchoolUser and Ver are both derived from it.
        /// </summary>
        public UserTypeDetailEnum CurrentUserType;

        /// <summary>
        /// True only for School and SchoolAdmin; the constructors, Ver and the importer's branches
        /// all key off this value.
        /// </summary>
        public bool IsSchoolUser
        {
            get
            {
                return CurrentUserType == UserTypeDetailEnum.School || CurrentUserType == UserTypeDetailEnum.SchoolAdmin;
            }
        }
        #endregion

        #region 界面属性
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        public bool IsCanSelected
        {
            get
            {
                return _isCanSelected;
            }
            set
            {
                _isCanSelected = value;
                this.RaisePropertyChanged("IsCanSelected");
            }
        }

        /// <summary>
        /// Returns null while ZipPath is null, because Path.GetFileName returns null for a null
        /// argument.
        /// </summary>
        public string ZipShortName
        {
            get
            {
                return Path.GetFileName(ZipPath);
            }
        }
        #endregion
        #region 界面绑定更新数据
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the handler into a local first, so a subscriber removed between the null check
        /// and the call cannot turn the call into a null invocation.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler eh = this.PropertyChanged;
            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        /// <summary>
        /// New items start unselected but selectable.
        /// </summary>
        bool _isSelected = false;
        bool _isCanSelected = true;

        /// <summary>
        /// When no account is logged in, every field keeps its default value.
        /// </summary>
        public DataTransferInfo()
        {
            if (UserContext.Instance.Account != null)
            {
                DQDM = UserContext.Instance.Account.DQDM;
                DQMC = UserContext.Instance.Account.DQMC;
                // For a school account whose school info is not yet loaded, SetCurrentYear is
                // called before AccountSchoolInfo is read below.
                if (UserContext.Instance.Account.Type == UserTypeEnum.SchoolUser)
                {
                    if (UserContext.Instance.AccountSchoolInfo == null)
                    {
                        UserContext.Instance.SetCurrentYear(2020);
                    }
                }

                string XXLBDM = UserContext.Instance.AccountSchoolInfo != null ? UserContext.Instance.AccountSchoolInfo.XXLBDM.ToString() : "";
                // XXLBDM is empty when AccountSchoolInfo is null; the resulting user type decides
                // whether XXDM comes from the school info or stays null.
                CurrentUserType = ReporterHelper.GetUserTypeDetail(XXLBDM, DQDM);
                XXDM = CurrentUserType == UserTypeDetailEnum.School || CurrentUserType == UserTypeDetailEnum.SchoolAdmin ? UserContext.Instance.AccountSchoolInfo.XXDM : null;
                // XXMC is taken only when XXDM is non-empty, so an empty XXDM leaves XXMC null.
                XXMC = String.IsNullOrEmpty(XXDM) ? null : UserContext.Instance.AccountSchoolInfo.XXMC;
            }
        }
        /// <summary>
        /// Does not chain to the parameterless constructor, so UserContext is never consulted here.
        /// FSB, MD5, IsCreated, AccountName, ErrorInfo, Index and the selection flags keep their
        /// defaults, and a null cad gives an all-default object. ExportBase and
        /// SaveDataTransferInfoXml use this constructor to carry only the package fields.
        /// </summary>
        public DataTransferInfo(DataTransferInfo cad)
        {
            if (cad != null)
            {
                ZipPath = cad.ZipPath;
                Validate = cad.Validate;
                Isj3j4j5 = cad.Isj3j4j5;
                IsZiChan = cad.IsZiChan;

                CurrentUserType = cad.CurrentUserType;
                DQDM = cad.DQDM;
                DQMC = cad.DQMC;
                XXDM = cad.XXDM;
                XXMC = cad.XXMC;
                XXDMVer = cad.XXDMVer;
                DQDMVer = cad.DQDMVer;
                SoftwareVer = cad.SoftwareVer;
                IsFormal = cad.IsFormal;
                SoftwareType = cad.SoftwareType;
                Year = cad.Year;
                IsFromJiaoYuBu = cad.IsFromJiaoYuBu;
            }

        }
        /// <summary>
        /// 一次性生成所有数据对象
        /// </summary>
        public static DataTransferInfo GetDataTransferInfo(string validate, string j3j4j5, string zichan, ModelSchoolInfo AccountSchoolInfo, ModelRegionInfo AccountRegionInfo, string CunChuLuJing_Data)
        {
            // The parameterless constructor runs first and fills fields from the logged-in
            // account; the lines below overwrite DQDM, DQMC, XXDM, XXMC and CurrentUserType from
            // the supplied records. AccountRegionInfo must be non-null because it is dereferenced
            // immediately.
            DataTransferInfo transferInfo = new DataTransferInfo() { Isj3j4j5 = j3j4j5, IsZiChan = zichan, Validate = validate, ZipPath = CunChuLuJing_Data };
            transferInfo.DQDM = AccountRegionInfo.DQDM;
            transferInfo.DQMC = AccountRegionInfo.DQMC;
            transferInfo.DQDMVer = AccountRegionInfo.Ver.ToString();

            string XXLBDM = "";
            if (AccountSchoolInfo != null)
            {
                XXLBDM = AccountSchoolInfo.XXLBDM.ToString();
                if (String.IsNullOrEmpty(XXLBDM))
                {

                    Console.WriteLine();
                }
                transferInfo.XXDM = AccountSchoolInfo.XXDM;
                transferInfo.XXMC = AccountSchoolInfo.XXMC;
                transferInfo.XXDMVer = AccountSchoolInfo.Ver.ToString();
            }
            else
            {
                // Without school info, XXDM and XXMC become empty strings rather than null, and
                // XXDMVer stays null.
                transferInfo.XXDM = "";
                transferInfo.XXMC = "";
            }
            // Recomputed from the supplied records, so it can differ from the type the constructor
            // derived from the logged-in account.
            transferInfo.CurrentUserType = ReporterHelper.GetUserTypeDetail(XXLBDM, transferInfo.DQDM);
            if (UserContext.Instance != null)
            {
                transferInfo.SoftwareVer = UserContext.Instance.Version;
                transferInfo.SoftwareType = UserContext.Instance.DataBaseOption.ToString();
                transferInfo.Year = UserContext.Instance.CurrentYear.ToString();
            }
            // Only a Year equal to the LatestYear setting takes IsFormal from configuration; any
            // other Year, including a null one left when UserContext is null, is marked "true".
            transferInfo.IsFormal = transferInfo.Year == ConfigurationManager.AppSettings["LatestYear"] ? ConfigurationManager.AppSettings["IsFormal"] : "true";
            // IsFromJiaoYuBu stays false unless the logged-in account's DQDM is exactly "00".
            if (UserContext.Instance != null && UserContext.Instance.Account != null && UserContext.Instance.Account.DQDM == "00")
            {
                transferInfo.IsFromJiaoYuBu = true;
            }
            return transferInfo;
        }
    }
}
