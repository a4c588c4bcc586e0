/*
 * Small static helpers for directory and file creation, file writing, MD5 hashing and the
 * user-type choice. None of them holds state, so each can be called on its own.
 */
using System.IO;
using System.Security.Cryptography;
using Beldevo.Year_2020_Rep.Model.Enums;

namespace Beldevo.Year_2020_Rep.Common
{
    /// <summary>
    /// 目录与文件的创建
    /// </summary>
    public class SecurePath
    {
        public static void SecureCreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public static FileInfo SecureFileInfo(string file)
        {
            return new FileInfo(file);
        }
    }

    public class FileHelper
    {
        public static void SetTxtFileContent(string path, string text)
        {
            File.WriteAllText(path, text);
        }
    }

    public class MD5Helper
    {
        /// <summary>
        /// 文件的 MD5（十六进制）
        /// </summary>
        public static string getMD5Hash(string file)
        {
            using (FileStream fs = File.OpenRead(file))
            {
                // Hashes the whole file. ToHexString gives uppercase hex, which is 32 characters
                // for the 16-byte MD5 digest.
                return System.Convert.ToHexString(MD5.HashData(fs));
            }
        }
    }

    public class ReporterHelper
    {
        /// <summary>
        /// 有学校类别代码的是学校，否则是地区
        /// </summary>
        public static UserTypeDetailEnum GetUserTypeDetail(string XXLBDM, string DQDM)
        {
            // A null or empty XXLBDM gives Region. Any other value, even a single space, gives
            // School.
            return string.IsNullOrEmpty(XXLBDM) ? UserTypeDetailEnum.Region : UserTypeDetailEnum.School;
        }
    }
}
