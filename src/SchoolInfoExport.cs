/*
 * Writes the current school's record, looked up by XXDM, as an object file in the zip temp folder,
 * then saves the transfer info XML and returns the object write's result.
 */
using System.IO;
using Beldevo.Year_2020_Rep.Model;

namespace Beldevo.Year_2020_Rep.DataTransService
{
    public class SchoolInfoExport : ExportBase
    {

        public SchoolInfoExport(DataTransferInfo cad)
            : base(cad)
        { }
        public override bool AddFile()
        {
            string file = Path.Combine(Archive.ZipTempFolder, CommentFileName.ModelSchoolInfoFileName);
            ModelSchoolInfo schoolInfo = ArchiveHelpser.GetModelSchoolInfo(XXDM);
            bool b= ArchiveSvc.AddObjectFile(schoolInfo, file);
            SaveDataTransferInfoXml();
            return b;
        }
    }
}
