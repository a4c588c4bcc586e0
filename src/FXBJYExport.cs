/*
 * Exports and imports the fxbvalidtip table of analysis-table validation tips. Both export methods
 * hand a non-empty table to ArchiveSvc.AddFXBJYDataSetFile under fxbjy\fxbjysql. ImportData unzips
 * a package and runs its SQL folders against a named database, and GetCodeFileName finds the code
 * file in an unzipped package. Progress text goes to the optional OnRunning callback through
 * ShowMsg.
 */
using System.IO;
using Beldevo.Year_2020_Rep.DataAccess;
using System.Collections.Generic;
using Beldevo.Year_2020_Rep.DataAccess.Fxbjy;
using Beldevo.Year_2020_Rep.DataAccess.sjcs;
using Beldevo.Year_2020_Rep.Model._2015;
using Beldevo.Year_2020_Rep.Unity;
using System.Data;

namespace Beldevo.Year_2020_Rep.DataTransService
{
    public class FXBJYExport : ExportBase
    {
        public System.Action<string> OnRunning;
        /// <summary>
        /// Resolved once per instance and shared by both export methods.
        /// </summary>
        IDALFxbjy IDALFxbjy = DALResolver.Instance.Resolve<IDALFxbjy>();


        public FXBJYExport(DataTransferInfo cad)
            : base(cad)
        { }
        public override bool AddFile()
        {
            bool flage = true;
            Loger.DebugFormat("正在导出分析表校验数据!");
            DataTable dt = IDALFxbjy.GetDataTableForExport();
            // A null or empty table writes nothing and still reports success, and a table without
            // a name is stored as fxbvalidtip.
            if (dt != null && dt.Rows.Count > 0)
            {
                List<DataTable> dts = new List<DataTable>();
                if (string.IsNullOrEmpty(dt.TableName))
                {
                    dt.TableName = "fxbvalidtip";
                }
                dts.Add(dt);
                flage = ArchiveSvc.AddFXBJYDataSetFile(dts, @"fxbjy\fxbjysql");
            }
            return flage;
        }

        public bool AddFileByDQDM()
        {
            bool flage = true;
            Loger.DebugFormat("正在导出分析表校验数据!");
            // Unlike AddFile, rows are selected for this instance's DQDM, and the table name is
            // always forced to fxbvalidtip.
            DataTable dt = IDALFxbjy.SelectDataByTableName("fxbvalidtip", DQDM);
            if (dt != null && dt.Rows.Count > 0)
            {
                List<DataTable> dts = new List<DataTable>();
                dt.TableName = "fxbvalidtip";
                dts.Add(dt);
                flage = ArchiveSvc.AddFXBJYDataSetFile(dts, @"fxbjy\fxbjysql");
            }
            return flage;
        }

        /// <summary>
        /// Imports only the package's analysis-table validation tips into dBDataName and copies
        /// them to fxbvalidtiporiginal.
        /// </summary>
        public void ImportData(string zipName, bool clearData, int userType, string dBDataName)
        {
            ShowMsg("正在进行解压数据！");
            string fxbjyFolder = Path.Combine(ArchiveSvc.UnZip(zipName, dBDataName), "ziptemp", "fxbjy");
            IDALsjcs dalSjcs = DALResolver.Instance.Resolve<IDALsjcs>();
            // The database name is set before any SQL file runs, so every step below works on
            // dBDataName.
            dalSjcs.DBDataName = dBDataName;
            ShowMsg("正在导入分析表校验数据！");
            if (Directory.Exists(fxbjyFolder))
            {
                // Each subfolder of ziptemp\fxbjy is run limited to fxbvalidtip. If the folder is
                // absent nothing is executed, but the copy step below still runs for DQDM.
                foreach (string folder in Directory.GetDirectories(fxbjyFolder))
                {
                    dalSjcs.ExecuteSqlFile(folder, new List<string> { "fxbvalidtip" });
                }
            }
            dalSjcs.FillFxbvalidtiporiginal(DQDM);
        }

        public string GetCodeFileName(string zipName)
        {
            ShowMsg("正在进行解压数据！");
            string cadname = "";
            string unZippath = ArchiveSvc.UnZipCodeFile(zipName);
            unZippath = Path.Combine(unZippath, @"ziptemp");
            // Returns the full path of the first file in ziptemp whose name starts with DQDM_ or
            // DWDM_, or an empty string when none matches. Among several matches, the one chosen
            // follows the order Directory.GetFiles returns.
            var listfile = Directory.GetFiles(unZippath);
            foreach (var item in listfile)
            {
                FileInfo fi = new FileInfo(item);
                string checkFileName = fi.Name;
                if (checkFileName.StartsWith("DQDM_") || checkFileName.StartsWith("DWDM_"))
                {
                    cadname = item;
                    break;
                }
            }
            return cadname;
        }

        private void ShowMsg(string msg)
        {
            if (OnRunning != null)
            {
                OnRunning(msg);
            }
        }
    }
}
