/*
 * School entity with a mapper that builds one entity per row of a school data table, in table
 * order, parsing ZXXLB and Ver as numbers.
 */
using System.Collections.Generic;
using System.Data;

namespace Beldevo.Year_2020_Rep.Model
{
    /// <summary>
    /// 学校信息
    /// </summary>
    public class ModelSchoolInfo
    {
        public string XXDM { get; set; }
        public string XXMC { get; set; }
        public string DQDM { get; set; }
        /// <summary>
        /// 学校类别代码
        /// </summary>
        public string XXLBDM { get; set; }
        /// <summary>
        /// 1 表示有并入的学校
        /// </summary>
        public int ZXXLB { get; set; }
        public long Ver { get; set; }

        /// <summary>
        /// 学校表（XXDM, XXMC, DQDM, XXLBDM, ZXXLB, Ver）转为实体列表
        /// </summary>
        public static List<ModelSchoolInfo> DataTableToList(DataTable dt)
        {
            // An empty table yields an empty list rather than null.
            List<ModelSchoolInfo> list = new List<ModelSchoolInfo>();
            foreach (DataRow row in dt.Rows)
            {
                // DBNull in a text column yields an empty string, while DBNull or non-numeric text
                // in ZXXLB or Ver makes Convert throw, so no list is returned.
                list.Add(new ModelSchoolInfo
                {
                    XXDM = row["XXDM"].ToString(),
                    XXMC = row["XXMC"].ToString(),
                    DQDM = row["DQDM"].ToString(),
                    XXLBDM = row["XXLBDM"].ToString(),
                    ZXXLB = System.Convert.ToInt32(row["ZXXLB"]),
                    Ver = System.Convert.ToInt64(row["Ver"])
                });
            }
            return list;
        }
    }
}
