/*
 * Shared base for exporters that package data into a zip. Each instance copies the package fields
 * from a DataTransferInfo, owns one Archive, and relays the archive's progress messages through
 * OnExporting. Subclasses implement AddFile to place data files through ArchiveSvc.
 * SaveDataTransferInfoXml writes the metadata file into Archive.ZipTempFolder, Zip names and
 * writes the package from this object, and DeleteFolder empties that temporary folder.
 */
using Beldevo.Year_2020_Rep.Model.Commen;
using Beldevo.Year_2020_Rep.Unity;
using log4net;
using System;
using System.IO;
using System.Linq;

namespace Beldevo.Year_2020_Rep.DataTransService
{
    public abstract class ExportBase : DataTransferInfo
    {
        public ILog Loger = LogManager.GetLogger("ExportBase");
        /// <summary>
        /// Both filters are set to false in the constructor; subclasses overwrite them after base
        /// construction finishes.
        /// </summary>
        public bool OnlyJ3J4J5;
        public bool OnlyZiChan;
        protected readonly Archive ArchiveSvc;
        public Action<string> OnExporting;

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="cad">导入数据对象基类</param>
        public ExportBase(DataTransferInfo cad)
            : base(cad)
        {

            Loger.Debug(cad);
            OnlyJ3J4J5 = false;
            OnlyZiChan = false;
            ArchiveSvc = new Archive();
            // Archive messages reach callers only if OnExporting has a subscriber at the moment
            // the archive raises them.
            ArchiveSvc.OnExporting += ArchiveSvc_OnExporting;
        }

        void ArchiveSvc_OnExporting(string obj)
        {
            if (OnExporting != null)
            {
                this.OnExporting(obj);
            }
        }

        /// <summary>
        /// 添加文件
        /// </summary>
        public abstract bool AddFile();
        /// <summary>
        /// 删除缓存文件
        /// </summary>
        public bool DeleteFolder()
        {
            bool isClear = ArchiveHelpser.ClearFolder(Archive.ZipTempFolder, true);
            return isClear;
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        public string Zip()
        {
            string zipoutFullFileName = GetZipFullFileName();
            return ArchiveSvc.ZipAll(zipoutFullFileName, this);
        }
        /// <summary>
        /// 检查压缩包
        /// </summary>
        public void CheckZip(string zipoutFullFileName)
        {
            ArchiveSvc.CheckZip(zipoutFullFileName);
        }
        /// <summary>
        /// 获取压缩文件全路径
        /// </summary>
        private string GetZipFullFileName()
        {
            // Any file in ZipPath whose name starts with the computed name is deleted first. For
            // example, name "A" removes "A.zip" and also "AB.zip". The ".zip" extension is then
            // appended only if missing, compared without regard to case.
            string zipName = ZipFileModel.AppendZipName(this);
            if (!Directory.Exists(ZipPath))
            {
                Directory.CreateDirectory(ZipPath);
            }
            var lst = Directory.GetFiles(ZipPath).Where(t =>
            {
                return Path.GetFileName(t).StartsWith(zipName);
            }).ToList();
            lst.ForEach(File.Delete);

            zipName = zipName.EndsWith(".zip", StringComparison.CurrentCultureIgnoreCase) ? zipName : zipName + ".zip";
            string zipoutFullFileName = Path.Combine(ZipPath, zipName);
            return zipoutFullFileName;
        }
        /// <summary>
        /// 保存信息文件
        /// </summary>
        public void SaveDataTransferInfoXml()
        {
            string DataTransferInfoXmlFile = Path.Combine(Archive.ZipTempFolder, CommentFileName.DataTransferInfo);
            // Serializes through the copy constructor, so only the copied package fields go into
            // the XML, typed as DataTransferInfo; an existing file of the same name is
            // overwritten.
            DataTransferInfo infor = new DataTransferInfo(this);
            string result = XmlSerializerHelper.ObjectToXml(infor);
            File.WriteAllText(DataTransferInfoXmlFile, result);

        }
    }
}
