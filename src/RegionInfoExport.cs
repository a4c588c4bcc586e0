/*
 * Exports one region's info record into an archive. AddFile writes the ModelRegionInfo for DQDM
 * into the temporary folder, followed by the DataTransferInfo XML. The return value reflects only
 * the region info file.
 */
using Beldevo.Year_2020_Rep.Model;
using System.IO;

namespace Beldevo.Year_2020_Rep.DataTransService
{
    /// <summary>
    /// 导出地区信息到指定格式的文件类
    /// </summary>
    public class RegionInfoExport : ExportBase
    {
        /// <summary>
        /// 实例化
        /// </summary>
        public RegionInfoExport(DataTransferInfo cad)
            : base(cad)
        {

        }
        /// <summary>
        /// 添加文件
        /// </summary>
        public override bool AddFile()
        {
            string RegionInfoFile = Path.Combine(Archive.ZipTempFolder, CommentFileName.RegionInfoFileName);
            ModelRegionInfo info = ArchiveHelpser.GetModelRegionInfo(DQDM);
            bool success = ArchiveSvc.AddObjectFile(info, RegionInfoFile);
            SaveDataTransferInfoXml();
            return success;
        }
    }
}
