/*
 * Packs a folder tree into a zip archive, unpacks a whole archive, or extracts one file by name,
 * all through SharpZipLib with a password. Zip and GetFile fit together: entry names keep the
 * packed folder as their first segment, and GetFile recreates that relative path under the target
 * file's directory.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Beldevo.Year_2020_Rep.Common
{
    /// <summary>
    /// zip 压缩与解压（SharpZipLib）
    /// </summary>
    public class ZipHelper
    {
        /// <summary>
        /// 压缩目录，目录本身作为包内的第一级（如 ziptemp/...）
        /// </summary>
        public static void Zip(string folder, string zipFile, string password = null)
        {
            // root is the folder's parent, so entry names begin with the folder's own name. For
            // example, folder C:\data\ziptemp\ gives root C:\data and entry ziptemp/a.xml. TrimEnd
            // is needed because GetDirectoryName of a path that ends in a separator returns that
            // same folder.
            string root = Path.GetDirectoryName(Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar));
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(zipFile)))
            {
                zip.Password = password;
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    // Zip entry names use forward slashes, so Windows separators are converted.
                    string name = Path.GetRelativePath(root, file).Replace('\\', '/');
                    zip.PutNextEntry(new ZipEntry(name) { DateTime = File.GetLastWriteTime(file) });
                    using (FileStream fs = File.OpenRead(file))
                    {
                        fs.CopyTo(zip);
                    }
                }
            }
        }

        /// <summary>
        /// 解压到目录，失败返回 false
        /// </summary>
        public static bool UnZip(string zipFile, string folder, string password)
        {
            try
            {
                // Any exception, such as a wrong password or a damaged archive, is logged and
                // returned as false instead of thrown.
                new FastZip { Password = password }.ExtractZip(zipFile, folder, null);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.GetLogHelper().Writelog(LogType.Error, "解压文件时出错：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 取出包内与 filePath 同名的文件，按包内路径放到 filePath 所在目录下
        /// </summary>
        public static void GetFile(string zipFile, string filePath, string password)
        {
            string fileName = Path.GetFileName(filePath);
            using (ZipFile zip = new ZipFile(zipFile))
            {
                zip.Password = password;
                foreach (ZipEntry entry in zip)
                {
                    // Matches on file name alone, whatever the entry's folder inside the archive.
                    // Only the first match is written before the method returns. If nothing
                    // matches, nothing is written and no error is raised.
                    if (entry.IsFile && Path.GetFileName(entry.Name) == fileName)
                    {
                        string target = Path.Combine(Path.GetDirectoryName(filePath), entry.Name);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        using (Stream input = zip.GetInputStream(entry))
                        using (FileStream output = File.Create(target))
                        {
                            input.CopyTo(output);
                        }
                        return;
                    }
                }
            }
        }
    }
}
