/*
 * Writes stored analysis-report attachments into the archive's zip temp folder, each named with
 * its region code and an _FXBG suffix before the extension. The parameterless AddFile exports
 * every attachment found for DQDM. The two-argument form can also take a file on disk that
 * replaces the current region's stored attachment.
 */
using System.IO;
using Beldevo.Year_2020_Rep.DataAccess;
using Beldevo.Year_2020_Rep.DataAccess.Fxbg;
using Beldevo.Year_2020_Rep.Model._2015;

namespace Beldevo.Year_2020_Rep.DataTransService
{
    public class FXBGExport : ExportBase
    {
        public const string FileParten = "_FXBG";
        public FXBGExport(DataTransferInfo cad)
            : base(cad)
        { }

        /// <summary>
        /// 添加本地区及下级地区已存的分析报告附件
        /// </summary>
        public override bool AddFile()
        {
            AddFile(null, DQDM);
            return true;
        }

        public void AddFile(string fileFullPath,string dqdm=null)
        {
            var fxbgDal = DALResolver.Instance.Resolve<IDalFxbg>();
            var all=fxbgDal.SelectDQDM(dqdm);

            // File.Exists returns false for null or a missing path, so without a real file every
            // stored attachment is written and the method returns before the copy step.
            bool usePatchFile = File.Exists(fileFullPath);

            foreach (ModelfxbgInfo info in all)
            {
                if (!usePatchFile || DQDM != info.DQDM)
                {
                    var file = fxbgDal.GetModel(info.DQDM);

                    // A name with no dot gets _FXBG at its end.
                    string tempPath = Path.Combine(Archive.ZipTempFolder, string.Format("{0}_{1}", info.DQDM,
                                                                               file.FileName.Insert(
                                                                                   file.FileName.LastIndexOf(@".") < 0 ? file.FileName.Length : file.FileName.LastIndexOf(@"."),
                                                                                   FileParten)));
                    using (FileStream fs = new FileStream(tempPath, FileMode.Create))
                    {
                        fs.Write(file.FileContent, 0, file.FileContent.Length);
                    }
                }
            }

            if(!File.Exists(fileFullPath))
            { return; }
            //拷贝文件
            string code_path = Archive.ZipTempFolder;
            string fileName = Path.GetFileName(fileFullPath);
            string fileName_New =DQDM+"_"+ fileName.Insert(fileName.LastIndexOf(@".") < 0 ? fileName.Length : fileName.LastIndexOf(@"."), FileParten);
            string old_path = Path.Combine(code_path, fileName_New);
            // File.Copy without the overwrite flag throws if a file of that name already exists in
            // the temp folder.
            File.Copy(fileFullPath, old_path);
        }
    }
}
