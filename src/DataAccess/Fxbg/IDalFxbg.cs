using System.Collections.Generic;
using Beldevo.Year_2020_Rep.Model._2015;

namespace Beldevo.Year_2020_Rep.DataAccess.Fxbg
{
    /// <summary>
    /// 分析报告附件（表 fxbg）
    /// </summary>
    public interface IDalFxbg
    {
        string DBDataName { get; set; }
        bool Exists(string dqdm);
        void Delete(string dqdm);
        void Add(ModelfxbgInfo model);
        /// <summary>
        /// dqdm 下的附件，dqdm 为 null 时全部
        /// </summary>
        List<ModelfxbgInfo> SelectDQDM(string dqdm);
        ModelfxbgInfo GetModel(string dqdm);
    }
}
