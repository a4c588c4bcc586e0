/*
 * Exports sjcs data for one school or for a tree of region codes into an archive, and imports such
 * archives back into a database. AddFile chooses the school or region path from CurrentUserType
 * and adds one dataset file per code through ArchiveSvc. The two import methods unzip a package
 * and read its DataTransferInfo. They then set TablesFxbLastyear, DBDataName and DBDataYear on the
 * shared IDALsjcs instance, and load each top-level folder's SQL files either through a temporary
 * database or directly into the target. Progress text goes out through OnRunning.
 */
using Beldevo.Year_2020_Rep.Configuration;
using Beldevo.Year_2020_Rep.DataAccess;
using Beldevo.Year_2020_Rep.DataAccess.Region;
using Beldevo.Year_2020_Rep.DataAccess.sjcs;
using Beldevo.Year_2020_Rep.Model;
using Beldevo.Year_2020_Rep.Model.Commen;
using Beldevo.Year_2020_Rep.Model.Enums;
using Beldevo.Year_2020_Rep.Unity;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace Beldevo.Year_2020_Rep.DataTransService
{
    /// <summary>
    /// 向下级地区导出数据的地区对象类
    /// </summary>
    public class JTableExport : ExportBase
    {
        /// <summary>
        /// Receives import progress text; ShowMsg does nothing while this is null.
        /// </summary>
        public Action<string> OnRunning;
        /// <summary>
        /// Serves as the lower bound for the region query and as the threshold that switches
        /// SaveDQDMData to exact matching; this class never reassigns it.
        /// </summary>
        int EndLevNumber = 1;
        /// <summary>
        /// Resolved once per exporter; the import methods set properties on it before calling it,
        /// so those settings persist across calls on the same object.
        /// </summary>
        IDALsjcs IDALsjcs = DALResolver.Instance.Resolve<IDALsjcs>();
        /// <summary>
        /// 实例化
        /// </summary>
        public JTableExport(bool j3j4j5Only, bool zichanOnly, DataTransferInfo cad)
            : base(cad)
        {
            OnlyJ3J4J5 = j3j4j5Only;
            OnlyZiChan = zichanOnly;
        }
        /// <summary>
        /// 添加文件
        /// </summary>
        public override bool AddFile()
        {
            bool success = true;

            switch (CurrentUserType)
            {
                case UserTypeDetailEnum.School:
                case UserTypeDetailEnum.SchoolAdmin:
                    Loger.DebugFormat("获取学校数据{0} {1}", CurrentUserType, XXDM);
                    List<DataTable> list = IDALsjcs.GetSchoolData(CurrentUserType, XXDM, OnlyZiChan);
                    // XXDM goes through EscapeSql before it is placed in the dwdm filter passed
                    // along with the data.
                    string strWhere = String.Format(" dwdm='{0}'", EscapeSql(XXDM));
                    success = ArchiveSvc.AddDataSetFile(list, XXDM, strWhere);
                    break;
                default:
                    Loger.DebugFormat("获取地区数据{0} {1}", CurrentUserType, DQDM);
                    IDALRegion IDALRegion = DALResolver.Instance.Resolve<IDALRegion>();
                    ModelRegionInfo region = IDALRegion.Select(DQDM, false, "regioninfo","");
                    // Takes the larger of EndLevNumber and the region's own level; for example,
                    // levelNum 0 gives 1, while levelNum 3 stays 3.
                    int level = EndLevNumber;
                    if (region.levelNum > level)
                    {
                        level = region.levelNum;
                    }

                    DataTable dt = IDALRegion.SelectAllList(DQDM, region.levelNum, level);
                    // When the query returns no rows, the region's own code and level are exported
                    // in their place.
                    if (dt.Rows.Count == 0)
                    {
                        SaveDQDMData(IDALsjcs, region.DQDM, region.levelNum);
                    }
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        string dqdm = dt.Rows[i]["DQDM"].ToString();
                        int levelNum = dt.Achieve<int>(i, "levelNum");
                        //2019年因65下没有6553不再统计，但编办为了查询方便仍旧统一在6553下录入
                        if (DQDM != "65" || dqdm != "6553" || CommenTableName.Is65has6553)
                        {
                            // Only the combination of DQDM "65" with row code "6553" is skipped,
                            // and only while CommenTableName.Is65has6553 is false.
                            SaveDQDMData(IDALsjcs, dqdm, levelNum);
                        }
                    }
                    break;
            }
            // Only the school branch can return false; the region branch returns true whatever
            // SaveDQDMData does.
            return success;


        }
        /// <summary>
        /// Builds the dqdm filter for one code, fetches the matching tables with the OnlyJ3J4J5 and
        /// OnlyZiChan filters applied, and adds them to the archive under that code. Codes for
        /// which CommentConfig.IsMunicipalities is true always use a prefix match.
        /// </summary>
        private void SaveDQDMData(IDALsjcs IDALsjcs, string dqdm, int level)
        {
            List<DataTable> list;
            string DQDMWhere;
            if (CommentConfig.IsMunicipalities(dqdm))
            {
                DQDMWhere = string.Format("dqdm LIKE '{0}%' ", EscapeSql(dqdm));
            }
            else if (EndLevNumber > level)
            {
                // Reached only when level is below EndLevNumber. It matches the code and its
                // nine-character zero-padded form exactly, so "65" gives dqdm = '65' or dqdm =
                // '650000000'. A code of nine or more characters gets no padding, so both sides of
                // the condition are equal.
                int dqdm_length = dqdm.Length;
                int more = 9 - dqdm_length;
                StringBuilder sb = new StringBuilder();
                sb.Append(dqdm);
                for (int i = 0; i < more; i++)
                {

                    sb.Append("0");
                }
                DQDMWhere = string.Format("dqdm = '{0}' or dqdm = '{1}' ", EscapeSql(dqdm), EscapeSql(sb.ToString()));
            }
            else
            {
                // Uses a prefix match, so "6501" selects every dqdm that starts with 6501.
                DQDMWhere = string.Format("dqdm LIKE '{0}%' ", EscapeSql(dqdm));
            }
            list = IDALsjcs.GetDataByDQDM(DQDMWhere, OnlyJ3J4J5, OnlyZiChan);
            ArchiveSvc.AddDataSetFile(list, dqdm, DQDMWhere);
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value stays inside one quoted SQL literal; for
            // example, O'K becomes O''K. A null passes through, and String.Format then renders it
            // as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将指定的压缩包的数据导入数据库-------数据转换引擎新路径导入数据
        /// 先导入临时库，布局器写sql转换到正式库
        /// </summary>
        public void ImportData(string zipName, bool clearData, int userType, string dBDataName)
        {
            ShowMsg("正在进行解压数据！");
            string unZipFolder = ArchiveSvc.UnZip(zipName, dBDataName);
            unZipFolder = Path.Combine(unZipFolder, "ziptemp");
            // The metadata is read from the package rather than from this exporter's fields, so
            // cad.IsSchoolUser, cad.Isj3j4j5 and cad.IsZiChan describe the sender.
            DataTransferInfo cad = ZipFileModel.GetDataTransferInfoFromFile(zipName);
            ShowMsg("正在进行创建临时数据库！");
            // Convert.ToInt32 turns a null Year into 0, which normally lands in the empty-list
            // case, and throws FormatException for non-numeric text.
            int dbDataYear = Convert.ToInt32(cad.Year);
            if (dbDataYear == UserContext.Instance.CurrentYear && !cad.IsSchoolUser)
            {
                IDALsjcs.TablesFxbLastyear = CommenTableName.fxbLastyear;
            }
            else if (dbDataYear >= 2016 && !cad.IsSchoolUser)
            {
                // A non-current year from 2016 on reads a comma-separated list from the setting
                // named after that year. For example, key "2018fxbLastyear" with value "a,b" gives
                // [a, b]. The key must exist, or Split throws NullReferenceException.
                IDALsjcs.TablesFxbLastyear = ConfigurationManager.AppSettings[string.Format("{0}fxbLastyear", dbDataYear)].Split(',').ToList();
            }
            else
            {
                IDALsjcs.TablesFxbLastyear = new List<string>();
            }
            // Both properties must be set before CreateTempDatabaseOrClearData and the SQL runs
            // that follow.
            IDALsjcs.DBDataName =dBDataName;
            IDALsjcs.DBDataYear = dbDataYear;
            IDALsjcs.CreateTempDatabaseOrClearData(userType);
            string[] countyFolderList = Directory.GetDirectories(unZipFolder);
            foreach (string urlString in countyFolderList)
            {
                string dqdmmc = "";
                // Finds the start of the last path segment after trailing backslashes are trimmed,
                // so C:\t\ziptemp\6501 gives 6501. A path without any backslash gives 0, and an
                // empty message is still sent.
                int index = urlString.Trim(new char[] { '\\' }).LastIndexOf('\\') + 1;
                if (index > 0 && index < urlString.Length)
                {
                  dqdmmc = string.Format("正在导入地区代码为:{0} 数据到临时库中！", urlString.Substring(index));
                }
                ShowMsg(dqdmmc);
                // A folder whose path contains "fxbjy" holds one subfolder per school, and each
                // subfolder is run on its own; any other folder is run directly.
                if (urlString.Contains("fxbjy"))
                {
                    string[] schoolFolderList = Directory.GetDirectories(urlString);
                    foreach (string schoolUrlString in schoolFolderList)
                    {
                        IDALsjcs.RunSqlFile(schoolUrlString, null);
                    }
                }
                else
                {
                    IDALsjcs.RunSqlFile(urlString, null);
                }
            }

            // Skipped for the admin database; otherwise it is applied to CommenTableName.TempDb
            // before the copy into the target.
            if (UserContext.Instance.DataBaseOption!=DataBaseOptions.AdminDataBase)
            {
                IDALsjcs.DeleteTransRegionalSchoolXxdmEmpty(CommenTableName.TempDb, CommenTableName.transregionalschool);
            }

            ShowMsg("正在进行临时库数据导入正式库！");
            // j3j4j5 packages from non-school senders take their own copy path; all others go
            // through InsertDbFromTempDb with the IsZiChan flag.
            if (cad.Isj3j4j5 == "1" && !cad.IsSchoolUser)
            {
                IDALsjcs.Insertj3j4j5DbFromTempDb(clearData, userType, cad.IsSchoolUser, cad.XXDM, cad.DQDM);
            }
            else
            {
                IDALsjcs.InsertDbFromTempDb(clearData, userType, cad.IsSchoolUser, cad.XXDM, cad.DQDM, cad.IsZiChan == "1");
            }
        }

        /// <summary>
        /// Unzips through UnZipCodeFile and returns the first file in ziptemp, in
        /// Directory.GetFiles order, whose name starts with DQDM_ or DWDM_; it returns an empty
        /// string when none matches.
        /// </summary>
        public string GetCodeFileName(string zipName)
        {
            ShowMsg("正在进行解压数据！");
            string filename = "";
            string unZipFolder = ArchiveSvc.UnZipCodeFile(zipName);
            unZipFolder = Path.Combine(unZipFolder, "ziptemp");
            string[] files = Directory.GetFiles(unZipFolder);
            foreach (string item in files)
            {
                FileInfo fileInfo = new FileInfo(item);
                string name = fileInfo.Name;
                if (name.StartsWith("DQDM_") || name.StartsWith("DWDM_"))
                {
                    filename = item;
                    break;
                }
            }
            return filename;
        }

        private void ShowMsg(string msg)
        {
            if (OnRunning != null)
            {
                OnRunning(msg);
            }
        }

        /// <summary>
        /// 从指定的zip包解出数据文件，直接导入业务数据库，
        /// 允许部分数据导入，并具有覆盖功能
        /// </summary>
        /// <param name="zipName">指定的zip包</param>
        public void ImportDataByZipFile(string zipName, bool clearData, int userType, string dBDataName)
        {
            ShowMsg("正在进行解压数据！");
            string unZipFolder = ArchiveSvc.UnZip(zipName, dBDataName);
            unZipFolder = Path.Combine(unZipFolder, "ziptemp");
            DataTransferInfo cad = ZipFileModel.GetDataTransferInfoFromFile(zipName);
            int dbDataYear = Convert.ToInt32(cad.Year);
            if (dbDataYear == UserContext.Instance.CurrentYear && !cad.IsSchoolUser)
            {
                IDALsjcs.TablesFxbLastyear = CommenTableName.fxbLastyear;
            }
            else if (dbDataYear >= 2016 && !cad.IsSchoolUser)
            {
                IDALsjcs.TablesFxbLastyear = ConfigurationManager.AppSettings[string.Format("{0}fxbLastyear", dbDataYear)].Split(',').ToList();
            }
            else
            {
                IDALsjcs.TablesFxbLastyear = new List<string>();
            }
            IDALsjcs.DBDataName = dBDataName;
            IDALsjcs.DBDataYear = dbDataYear;
            // The table list is fetched before the branch. The clearData branch drops j5 from it,
            // and after both branches the list decides whether FillFxbvalidtiporiginal runs.
            List<string> list = IDALsjcs.GetInsertTableNames(userType, cad.IsSchoolUser, cad.IsZiChan == "1", cad.Isj3j4j5 == "1");
            
            string[] countyFolderList = Directory.GetDirectories(unZipFolder);
            // With clearData, existing data is cleared and the SQL files run directly against the
            // target through ExecuteSqlFile; without it, data goes through the temporary database
            // as in ImportData.
            if (clearData)
            {
                ShowMsg("正在清理接收单位已有数据！");
                IDALsjcs.ClearBeforeInsert(clearData, userType, cad.IsSchoolUser, cad.XXDM, cad.DQDM, cad.IsZiChan == "1", cad.Isj3j4j5 == "1");

                if (cad.Isj3j4j5 == "1" && !cad.IsSchoolUser)
                {
                    // j5 gets its own temporary table and is removed from the list, so
                    // ExecuteSqlFile does not load it directly. Instead, RunSqlFile loads it per
                    // non-school folder, and Insertj5DbFromTempDb copies it in afterwards.
                    IDALsjcs.CreateTempTable(CommenTableName.j5);
                    list.Remove(CommenTableName.j5);
                }
                foreach (string urlString in countyFolderList)
                {
                    string dqdmmc = "";
                    int index = urlString.Trim(new char[] { '\\' }).LastIndexOf('\\') + 1;
                    if (index > 0 && index < urlString.Length)
                    {
                        dqdmmc = string.Format("正在导入地区代码为:{0} 数据！",  urlString.Substring(index));
                    }
                    ShowMsg(dqdmmc);
                    if (urlString.Contains("fxbjy"))
                    {
                        string[] schoolFolderList = Directory.GetDirectories(urlString);
                        foreach (string schoolUrlString in schoolFolderList)
                        {
                            // School subfolders get only ExecuteSqlFile, so no j5 rows are loaded
                            // from them.
                            IDALsjcs.ExecuteSqlFile(schoolUrlString, list);
                        }
                    }
                    else
                    {
                        IDALsjcs.ExecuteSqlFile(urlString, list);
                        if (cad.Isj3j4j5 == "1" && !cad.IsSchoolUser)
                        {
                            IDALsjcs.RunSqlFile(urlString, CommenTableName.j5);
                        }
                    }
                }
                if (cad.Isj3j4j5 == "1" && !cad.IsSchoolUser)
                {
                    IDALsjcs.Insertj5DbFromTempDb(clearData, userType, cad.IsSchoolUser, cad.XXDM, cad.DQDM);
                }
            }
            else
            {
                ShowMsg("正在进行创建临时数据库！");
                IDALsjcs.CreateTempDatabaseOrClearData(userType);
                foreach (string urlString in countyFolderList)
                {
                    string dqdmmc = "";
                    int index = urlString.Trim(new char[] { '\\' }).LastIndexOf('\\') + 1;
                    if (index > 0 && index < urlString.Length)
                    {
                        dqdmmc = string.Format("正在导入地区代码为:{0} 数据到临时库中！",  urlString.Substring(index));
                    }
                    ShowMsg(dqdmmc);
                    if (urlString.Contains("fxbjy"))
                    {
                        string[] schoolFolderList = Directory.GetDirectories(urlString);
                        foreach (string schoolUrlString in schoolFolderList)
                        {
                            IDALsjcs.RunSqlFile(schoolUrlString, null);
                        }
                    }
                    else
                    {
                        IDALsjcs.RunSqlFile(urlString, null);
                    }

                }
                ShowMsg("正在进行临时库数据导入正式库！");
                if (cad.Isj3j4j5 == "1" && !cad.IsSchoolUser)
                {
                    IDALsjcs.Insertj3j4j5DbFromTempDb(clearData, userType, cad.IsSchoolUser, cad.XXDM, cad.DQDM);
                }
                else
                {
                    IDALsjcs.InsertDbFromTempDb(clearData, userType, cad.IsSchoolUser, cad.XXDM, cad.DQDM, cad.IsZiChan == "1");
                }
            }
            // Both branches finish here; the empty-XXDM cleanup now targets dBDataName rather than
            // the temporary database.
            IDALsjcs.UpdateJGS(null, dBDataName);
            IDALsjcs.DeleteTransRegionalSchoolXxdmEmpty(dBDataName, CommenTableName.transregionalschool);

            if (list.Contains("fxbvalidtip"))
            {
                IDALsjcs.FillFxbvalidtiporiginal(cad.DQDM);
            }


        }
    }
}
