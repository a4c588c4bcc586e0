/*
 * Carries one analysis-report attachment for a region: file name, format, size, input time and the
 * raw file bytes.
 */
using System;

namespace Beldevo.Year_2020_Rep.Model._2015
{
    /// <summary>
    /// 分析报告附件
    /// </summary>
    public class ModelfxbgInfo
    {
        public string DQDM { get; set; }
        public string FileName { get; set; }
        public string FileFormat { get; set; }
        public int FileSize { get; set; }
        public DateTime InputTime { get; set; }
        public byte[] FileContent { get; set; }
    }
}
