/*
 * Builds and unpacks the report packages exchanged between units, using two scratch folders,
 * ziptemp and ziptemp1. Callers first fill ziptemp through AddDataSetFile, AddFXBJYDataSetFile or
 * AddObjectFile, and each table becomes XML files plus a SQL insert script. ZipAll then zips that
 * folder into an inner data.zip, adds an exported code table in a second layer, and zips
 * everything into the output file, whose name gains the file's MD5 hash. UnZip and CheckZip
 * reverse this, and MoveFXBG stores extracted analysis report files in the database. Every
 * instance works in the same two static folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Beldevo.Year_2020_Rep.Model;
using System.Data;
using System.IO;
using Beldevo.Year_2020_Rep.Configuration;
using Beldevo.Year_2020_Rep.Unity;
using Beldevo.Year_2020_Rep.DataAccess;
using Beldevo.Year_2020_Rep.DataAccess.Region;
using Beldevo.Year_2020_Rep.Common;
using System.Configuration;
using Beldevo.Year_2020_Rep.DataAccess.Fxbg;
using Beldevo.Year_2020_Rep.Model._2015;

namespace Beldevo.Year_2020_Rep.DataTransService
{
    /// <summary>
    /// 打包上报数据
    /// </summary>
    public class Archive
    {
        /// <summary>
        /// Scratch folder where exported files collect. It sits under the
        /// DataTransTempSaveDirectory setting when that setting is non-empty, otherwise under the
        /// application base directory, and it is evaluated once when the class is first used.
        /// </summary>
        private static string _ZipTempFolder = string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get("DataTransTempSaveDirectory")) ?
                                                 Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ziptemp") :
                                                 Path.Combine(ConfigurationManager.AppSettings.Get("DataTransTempSaveDirectory"), "ziptemp");
        /// <summary>
        /// Second scratch folder, located the same way, used to build the outer package layer and
        /// to extract packages; CheckZipTemp1Path wipes and recreates it before each use.
        /// </summary>
        private static string _ZipTemp1Folder = string.IsNullOrEmpty(ConfigurationManager.AppSettings.Get("DataTransTempSaveDirectory")) ?
                                                Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ziptemp1"):
                                                Path.Combine(ConfigurationManager.AppSettings.Get("DataTransTempSaveDirectory"), "ziptemp1");
        /// <summary>
        /// Folder for analysis report files; unlike the two scratch folders it always sits under
        /// the application base directory.
        /// </summary>
        private static string _FXBGFolder = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "FXBG");

        public static string ZipTempFolder
        {
            get { return _ZipTempFolder; }
        }
        /// <summary>
        /// Creates ziptemp and FXBG if missing; ziptemp1 is not created here but reset on demand by
        /// the methods that use it.
        /// </summary>
        public Archive()
        {
            CheckPath(_ZipTempFolder);
            CheckPath(_FXBGFolder);
        }

        private void CheckPath(string path)
        {
            if (!System.IO.Directory.Exists(path))
            {
                SecurePath.SecureCreateDirectory(path);
            }
        }

        /// <summary>
        /// 添加obj对象到Filename 文件
        /// </summary>
        /// <param name="Filename"></param>
        /// <param name="obj"></param>
        public bool AddObjectFile(object obj, string Filename)
        {
            bool isSuccess = true;
            // The target's folder is created before writing, and the serialized XML overwrites any
            // existing file. The result is always true, so failures surface only as exceptions.
            string dir = new FileInfo(Filename).DirectoryName;
            CheckPath(dir);
            string xml = XmlSerializerHelper.ObjectToXml(obj);
            File.WriteAllText(Filename, xml);
            return isSuccess;
        }

        /// <summary>
        /// 添加数据集合到压缩包里面
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="path"></param>
        public bool AddDataSetFile(List<DataTable> ds, string path, string deletfilter)
        {
            // Notices go through OnExporting only when a handler is attached; this first notice
            // reports the subfolder name, which the message text treats as a region code.
            if (this.OnExporting != null)
            {
               string notice = string.Format("正在处理地区代码为:{0} 数据！", path);
                this.OnExporting(notice);
            }

            string FullPath = "";
            // An empty path writes straight into ziptemp; otherwise the tables go into a subfolder
            // of that name, e.g. ziptemp/110000.
            if (string.IsNullOrEmpty(path))
            {
                FullPath = _ZipTempFolder;
            }
            else
            {
                FullPath = Path.Combine(_ZipTempFolder, path);
            }

 

            CheckPath(FullPath);
            foreach (DataTable item in ds)
            {

                // Empty tables produce no files and are disposed at once.
                if (item.Rows.Count == 0)
                {
                    if (item != null) item.Dispose();
                    continue;
                }
                if (this.OnExporting != null)
                 {
                    string notice = string.Format("正在处理地区代码为:{0} {1}数据！", path,item.TableName);
                    this.OnExporting(notice);
                }
                // Each table yields its XML files and a matching SQL script. On failure the error
                // is logged and rethrown, so the remaining tables are not written, while the
                // finally block still disposes the current one.
                try
                {
                    WriteXml(FullPath, item);

                    WriteSql(item, FullPath);

                }
                catch (Exception ex)
                {
                    LogHelper.GetLogHelper().Writelog(LogType.Error, ex.Message);
                    throw;
                }
                finally
                {
                    if (item != null) item.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// 添加FXBJY数据集合到压缩包里面
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="path"></param>
        public bool AddFXBJYDataSetFile(List<DataTable> ds, string path)
        {
            // Same folder choice and per-table handling as AddDataSetFile, but no OnExporting
            // notices are raised.
            string FullPath = "";
            if (string.IsNullOrEmpty(path))
            {
                FullPath = _ZipTempFolder;
            }
            else
            {
                FullPath = Path.Combine(_ZipTempFolder, path);
            }

            CheckPath(FullPath);
            foreach (DataTable item in ds)
            {

                if (item.Rows.Count == 0)
                {
                    if (item != null) item.Dispose();
                    continue;
                }
                try
                {
                    WriteXml(FullPath, item);

                    WriteSql(item, FullPath);

                }
                catch (Exception ex)
                {
                    LogHelper.GetLogHelper().Writelog(LogType.Error, ex.Message);
                    throw;
                }
                finally
                {
                    if (item != null) item.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// Splits large tables across several XML files of at most CommentConfig.MaxXmlCount rows
        /// each, all written without schema.
        /// </summary>
        private void WriteXml(string FullPath, DataTable dt)
        {
            int interval = CommentConfig.MaxXmlCount;
            //如果记录较少，直接导出
            if (dt.Rows.Count < interval)
            {
                // Below the limit the whole table goes to one file named after the table, e.g.
                // T.xml.
                string xmlfilename = Path.Combine(FullPath, dt.TableName + CommentFileName.XmlExtend);
                dt.WriteXml(xmlfilename, XmlWriteMode.IgnoreSchema);
            }
            else
            {
                // Each chunk file is named after the row index where it ends. With a limit of 1000
                // and 2500 rows the loop writes T.1000.xml, T.2000.xml and T.2500.xml; a table of
                // exactly 1000 rows also takes this path and yields only T.1000.xml.
                int i = 0;
                while (i < dt.Rows.Count)
                {
                    // Clone copies only the column structure, so each chunk starts empty and
                    // receives its rows through ImportRow.
                    DataTable item = dt.Clone();
                    //取interval条插入临时表
                    int j = i;
                    for (; j < i + interval && j < dt.Rows.Count; j++)
                    {
                        item.ImportRow(dt.Rows[j]);
                    }
                    string xmlfilename = Path.Combine(FullPath, dt.TableName + "." + j.ToString() + CommentFileName.XmlExtend);
                    item.WriteXml(xmlfilename, XmlWriteMode.IgnoreSchema);
                    i += interval;
                }
            }
        }

         /// <summary>
         /// Writes the table as a script of multi-row insert statements, one statement per 100
         /// rows, into T.sql next to the XML files.
         /// </summary>
         private void WriteSql(DataTable item, string fullPath)
        {
            if (item.Rows.Count == 0) return;
            string fileName = Path.Combine(fullPath, item.TableName + CommentFileName.SqlExtend);
            const int interval = 100;
            StringBuilder sb = new StringBuilder();
            GetColumnSql(item, sb);
            // The column header is built once and reused at the start of every statement.
            string columnHead = sb.ToString();
            FileInfo fi = SecurePath.SecureFileInfo(fileName);
            using (StreamWriter sw = fi.CreateText())
            {
                int i = 0;
                // With 250 rows the loop emits three statements holding 100, 100 and 50 rows.
                while (i < item.Rows.Count)
                {
                    sb.Clear();
                    sb.Append(columnHead);
                    sb.Append(") values (");
                    for (int j = i; j < i + interval && j < item.Rows.Count; j++)
                    {
                        GetRowSql(item, sb, j);
                        sb.Append("),(");
                    }
                    // Every row is followed by "),(", so cutting two characters after the last row
                    // leaves the closing ")" before the ";". Example line: insert  into  {0}T (
                    // A,B) values (1,'x'),(2,'y');
                    sb.Length -= 2;
                    sb.Append(";");
                    sw.WriteLine(sb.ToString());
                    i += interval;
                }
            }
        }

        private void GetColumnSql(DataTable item, StringBuilder sb)
        {
            // The format puts a literal "{0}" directly before the table name, giving "insert  into
            // {0}T".
            sb.AppendFormat("insert  into  {1}{0}", item.TableName, "{0}");
            sb.Append(" ( ");
            for (int j = 0; j < item.Columns.Count; j++)
            {
                // The RecordID column and any column named id, in any case, are left out, matching
                // the columns skipped in GetRowSql.
                if (item.Columns[j].ColumnName == "RecordID" || item.Columns[j].ColumnName.Equals("id", StringComparison.CurrentCultureIgnoreCase))
                    continue;
                sb.Append(item.Columns[j].ColumnName);
                sb.Append(",");
            }
            // Drops the trailing comma; for columns RecordID, A and B the header is "insert  into
            // {0}T ( A,B", and WriteSql appends ") values (".
            sb.Length -= 1;
        }


        //跳过RecordID和id列，空值输出为''
        private void GetRowSql(DataTable item, StringBuilder sb, int j)
        {

            // Values are emitted in column order with the same two columns skipped as in
            // GetColumnSql, so each value lines up with the header.
            for (int i = 0; i < item.Columns.Count; i++)
            {
                if (item.Columns[i].ColumnName == "RecordID" || item.Columns[i].ColumnName.Equals("id", StringComparison.CurrentCultureIgnoreCase))
                    continue;
                object value = item.Rows[j][i];

                if (value != null && value != DBNull.Value)
                {
                    string dataType = item.Columns[i].DataType.ToString();
                    // Listed numeric types are written bare via ToString; types not listed here,
                    // such as Single or Guid, fall to the default branch and are quoted.
                    switch (dataType)
                    {
                        case "System.Int16":
                        case "System.Int32":
                        case "System.Int64":
                        case "System.Double":
                        case "System.Decimal":
                        case "System.UInt16":
                        case "System.UInt32":
                        case "System.UInt64":
                        case "System.Byte":
                        case "System.SByte":
                            sb.AppendFormat("{0},", value.ToString());
                            break;
                        case "System.Boolean":
                            // Booleans become 1 or 0.
                            if ((bool)value)
                                sb.Append("1,");
                            else
                                sb.Append("0,");
                            break;
                        case "System.DateTime":
                            DateTime dt = DateTime.Now;
                            // TryParse leaves DateTime.MinValue when parsing fails, so the check
                            // below replaces unparseable values with the current date; only the
                            // date part is written, as yyyy-MM-dd in quotes.
                            DateTime.TryParse(value.ToString(), out dt);
                            if (dt <= DateTime.MinValue) dt = DateTime.Now;
                            sb.AppendFormat("'{0}',", dt.ToString("yyyy-MM-dd"));
                            break;
                        default:
                            // Non-date columns named tbrq, commontime or tbriqi, in any case, are
                            // converted to dates the same way.
                            if (string.Equals(item.Columns[i].ColumnName, "tbrq", StringComparison.CurrentCultureIgnoreCase) ||
                                string.Equals(item.Columns[i].ColumnName, "commontime", StringComparison.CurrentCultureIgnoreCase)
                                || string.Equals(item.Columns[i].ColumnName, "tbriqi", StringComparison.CurrentCultureIgnoreCase)
                                )
                            {
                                dt = DateTime.Now;
                                DateTime.TryParse(value.ToString(), out dt);
                                if (dt <= DateTime.MinValue) dt = DateTime.Now;
                                sb.AppendFormat("'{0}',", dt.ToString("yyyy-MM-dd"));
                            }
                            else
                            {
                                // Other values are quoted, with each CRLF pair and each single
                                // quote replaced by a space so the quoting stays intact.
                                sb.AppendFormat("'{0}',", value.ToString().Replace("\r\n", " ").Replace("'", " "));
                            }
                            break;
                    }
                }
                else
                {
                    // Null and DBNull become an empty quoted string rather than NULL.
                    sb.Append("'',");
                }
            }
            // Removes the comma after the last value.
            sb.Length -= 1;
        }


        /// <summary>
        /// 打包添加好的对象
        /// </summary>
        /// <param name="zipoutFullFilename"></param>
        /// <param name="dti"></param>
        /// <returns></returns>
        public string ZipAll(string zipoutFullFilename, DataTransferInfo dti)
        {
            //1.压缩temp目录
            try
            {
                // Step 1 resets ziptemp1 and zips the whole of ziptemp into ziptemp1/data.zip,
                // passing EncryptModel.key.
                CheckZipTemp1Path();
                string dataFullPath = Path.Combine(_ZipTemp1Folder, "data.zip");
                string tempdataFullPath = Path.Combine(_ZipTempFolder, "data.zip");
                ZipHelper.Zip(_ZipTempFolder, dataFullPath, EncryptModel.key);
                //2.清空temp目录
                string[] dirs = Directory.GetDirectories(_ZipTempFolder);
                // Step 2 empties ziptemp except files ending in DataTransferInfo.xml, which stay
                // at the top of the package beside data.zip;
                // ZipFileModel.GetDataTransferInfoFromFile later reads that file back.
                foreach (var dir in dirs)
                {
                    Directory.Delete(dir, true);
                }
                string[] files = Directory.GetFiles(_ZipTempFolder);
                foreach (var file in files)
                {
                    if (!file.EndsWith(CommentFileName.DataTransferInfo))
                    {
                        File.Delete(file);
                    }
                }
                //3.将压缩文件移动到ziptemp目录下
                File.Move(dataFullPath, tempdataFullPath);

                //4.压缩默认目录
                CheckZipTemp1Path();
                // ziptemp1 was reset again after the move; an empty FeiTongJi folder is created in
                // it before the code table export writes into ziptemp1.
                string packageFullPath = Path.Combine(_ZipTemp1Folder, "FeiTongJi");
                ClearPath(packageFullPath);
                //4.1 导出代码表
                ArchiveHelpser.ExportCode(_ZipTemp1Folder, dti);

                //5.1.开始输出到所有的目录中
                string toFullname = string.Format("DQDM_{0}_{1}_V{2}_{3}.zip", dti.DQDM, dti.DQMC, dti.Ver, UserContext.Instance.CurrentYear);
                // The code layer is zipped into ziptemp under the name
                // DQDM_{code}_{name}_V{ver}_{year}.zip, built from the transfer info and the
                // current year.
                toFullname = Path.Combine(_ZipTempFolder, toFullname);
                ZipHelper.Zip(_ZipTemp1Folder, toFullname, "ZIP_PASSWORD_PLACEHOLDER");

                // School users get a second copy named with a province-level code: a region code
                // not ending in 00000 and longer than six characters is cut to its first six, e.g.
                // 123456789 becomes 123456, and its name is looked up in RegionInfo, then in
                // regionfeitongji if that returns nothing.
                if (dti.IsSchoolUser == true)
                {
                    string shenDM = dti.DQDM;
                    string shenMC = dti.DQMC;
                    if (!dti.DQDM.EndsWith("00000") && shenDM.Length > 6)
                    {
                        shenDM = shenDM.Substring(0, 6);
                        var regioninfo = DALResolver.Instance.Resolve<IDALRegion>();
                        shenMC = regioninfo.SelectDQMC(shenDM, "RegionInfo");
                        if (string.IsNullOrEmpty(shenMC))
                        {
                            shenMC = regioninfo.SelectDQMC(shenDM, "regionfeitongji");
                        }
                    }
                    // The format indexes are out of order; the name reads
                    // DWDM_{shenDM}_{shenMC}_{DQMC}_{XXDM}_{XXMC}_V{Ver}_{year}.zip.
                    var originalFileName = string.Format("DWDM_{0}_{6}_{5}_{1}_{2}_V{3}_{4}.zip", shenDM, dti.XXDM, dti.XXMC, dti.Ver, UserContext.Instance.CurrentYear, dti.DQMC, shenMC);
                    string originalFilePath = Path.Combine(_ZipTempFolder, originalFileName);
                    File.Copy(toFullname, originalFilePath);
                }
                //5.4将数据打包到ziptemp目录下
                string versionpath = Path.Combine(_ZipTempFolder, "defaultpath_version.ini");
                // Records the current version in defaultpath_version.ini, then zips ziptemp into
                // the requested output file without a key.
                FileHelper.SetTxtFileContent(versionpath, UserContext.Instance.Version.Trim());
                ZipHelper.Zip(_ZipTempFolder, zipoutFullFilename);
                string MD5 = MD5Helper.getMD5Hash(zipoutFullFilename);

                // The MD5 hash is inserted before the last dot, so out.zip becomes out_<hash>.zip;
                // ZipFileModel takes the part after the last underscore as the expected hash. The
                // output name needs a dot, otherwise Insert throws and the failure branch runs.
                string temp = zipoutFullFilename.Insert(zipoutFullFilename.LastIndexOf("."), "_" + MD5);
                File.Move(zipoutFullFilename, temp);
                zipoutFullFilename = temp;
            }
            catch (Exception ex)
            {
                // On any failure the output file is deleted (errors from that are ignored),
                // ziptemp is cleared, the message is logged and the exception rethrown.
                try
                {
                    if (File.Exists(zipoutFullFilename))
                    {
                        File.Delete(zipoutFullFilename);
                    }
                }
                catch (Exception)
                {
                }
                ArchiveHelpser.ClearFolder(_ZipTempFolder, true);
                LogHelper.GetLogHelper().Writelog(LogType.Oplog, "上报打包时出错：" + ex.Message);
                throw ex;
            }
            //6.将ziptemp目录全部清除
            ArchiveHelpser.ClearFolder(_ZipTempFolder, true);
            // On success ziptemp has also been cleared, and the renamed path is returned.
            return zipoutFullFilename;
        }

        /// <summary>
        /// Wipes ziptemp1 and recreates it empty.
        /// </summary>
        private static void CheckZipTemp1Path()
        {
            string dir = _ZipTemp1Folder;
            ClearPath(dir);
        }

        /// <summary>
        /// Deletes the folder with all its contents and recreates it, so anything previously in it
        /// is lost.
        /// </summary>
        private static void ClearPath(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// 解压Zip文件中的代码到ZipTemp1Folder
        /// </summary>
        /// <param name="zipFullPath"></param>
        /// <returns>ZipTemp1Folder</returns>
        public string UnZipCodeFile(string zipFullPath)
        {
            // Extracts the package without a key into a freshly emptied ziptemp1 and returns that
            // folder.
            CheckZipTemp1Path();
            ZipHelper.UnZip(zipFullPath, _ZipTemp1Folder, null);
            return _ZipTemp1Folder;
        }

        /// <summary>
        /// 解压zipFullPath到temp
        /// 返回temp，失败返回null
        /// </summary>
        /// <returns></returns>
        public string UnZip(string zipFullPath, string dBDataName)
        {
            //1.解压文件
            CheckZipTemp1Path();
            // The outer package is extracted without a key, and the inner archive is expected at
            // ziptemp/data.zip inside the extracted tree.
            string zipTemplate = Path.Combine(_ZipTemp1Folder, "ziptemp", "data.zip");
            ZipHelper.UnZip(zipFullPath, _ZipTemp1Folder, null);

            //2.将其解压到temp目录下
            string dir = _ZipTempFolder;
            // ziptemp is cleared before the inner archive is extracted into it with
            // EncryptModel.key; if that extraction reports failure the method returns null,
            // otherwise every extracted file is checked for analysis reports.
            ArchiveHelpser.ClearFolder(dir, true);
            if (ZipHelper.UnZip(zipTemplate, dir, EncryptModel.key))
            {
                var files = Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories);

                MoveFXBG(files, dBDataName);
            }
            else
            {
                return null;
            }
            return dir;
        }

        /// <summary>
        /// Stores each file whose path contains _FXBG, in any case, in the database named by
        /// dBDataName. Names hold the region code, the report name and the marker:
        /// 110000_report_FXBG.pdf gives DQDM 110000, FileName report.pdf and FileFormat .pdf.
        /// </summary>
        public void MoveFXBG(string[] files, string dBDataName)
        {
            var fxbgfiles = files.Where(t => t.IndexOf("_FXBG", StringComparison.CurrentCultureIgnoreCase) != -1);
            // Returns without touching the data layer when there are no such files.
            if (fxbgfiles.Count() == 0)
                return;
            var fxbg = DALResolver.Instance.Resolve<IDalFxbg>();
            var dalRegion = DALResolver.Instance.Resolve<IDALRegion>();
            fxbg.DBDataName = dBDataName;
            foreach (var item in fxbgfiles)
            {
                var fileInfo = new FileInfo(item);
                ModelfxbgInfo model = new ModelfxbgInfo();
                model.DQDM = fileInfo.Name.Split('_')[0];
                model.FileFormat = fileInfo.Extension;
                model.FileSize = (int)fileInfo.Length;
                model.InputTime = DateTime.Now;
                model.FileName = fileInfo.Name.Replace(model.DQDM + "_", "").Replace("_FXBG", "");
                model.FileContent = File.ReadAllBytes(item);
                try
                {
                    // Each region code keeps one report: an existing record is deleted before the
                    // new one is added, and failures are logged and rethrown.
                    if (fxbg.Exists(model.DQDM)) fxbg.Delete(model.DQDM);
                    fxbg.Add(model);
                }
                catch (Exception ex)
                {
                    LogHelper.GetLogHelper().Writelog(LogType.Error, ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Raised with progress notices by AddDataSetFile; may have no handler.
        /// </summary>
        public event Action<string> OnExporting;

        /// <summary>
        /// 校验压缩包并解压到temp1目录
        /// </summary>
        /// <param name="zipoutFullFileName"></param>
        internal void CheckZip(string zipoutFullFileName)
        {
            // The package must pass ZipFileModel.VerifySBZip for the current account's region; an
            // empty result or an error on the first entry throws, and only then is the package
            // extracted without a key into a freshly emptied ziptemp1.
            string[] zips = new string[] { zipoutFullFileName };
            LogHelper.GetLogHelper().Writelog(LogType.Oplog, "List<DataTransferInfo> DataTransferInfoList = ZipFileModel.VerifySBZip(zips, Beldevo.Year_2020_Rep.Configuration.UserContext.Instance.Account.DQDM);");
            List<DataTransferInfo> DataTransferInfoList = ZipFileModel.VerifySBZip(zips, UserContext.Instance.Account.DQDM);
            if (DataTransferInfoList.Count == 0)
            {
                throw new Exception("检查压缩的数据包出现错误：获取列表为零错误。");
            }
            if (!string.IsNullOrEmpty(DataTransferInfoList[0].ErrorInfo))
            {
                throw new Exception("检查压缩的数据包出现错误" + DataTransferInfoList[0].ErrorInfo);
            }
            CheckZipTemp1Path();
            LogHelper.GetLogHelper().Writelog(LogType.Oplog, "ZipHelper.UnZip(zipoutFullFileName, _ZipTemp1Folder, null);");
            ZipHelper.UnZip(zipoutFullFileName, _ZipTemp1Folder, null);
        }
    }
}
