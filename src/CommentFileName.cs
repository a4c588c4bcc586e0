/*
 * Holds the fixed names of files written into packages, the .xml and .sql extensions used for
 * exported tables, and the key passed for the inner data archive.
 */
namespace Beldevo.Year_2020_Rep.DataTransService
{
    public class CommentFileName
    {
        public static string RegionInfoFileName = "RegionInfo.xml";
        public static string ModelSchoolInfoFileName = "ModelSchoolInfo.xml";
        public static string XmlExtend = ".xml";
        public static string SqlExtend = ".sql";
        public static string DataTransferInfo = "DataTransferInfo.xml";
    }

    /// <summary>
    /// 打包上的加密文件
    /// </summary>
    public class EncryptModel
    {
        public const string key = "ENCRYPTION_KEY_PLACEHOLDER";
    }
}
