/*
 * Region entity with a mapper that turns a data table of region rows into a list of entities, one
 * per row, in table order.
 */
using System.Collections.Generic;
using System.Data;

namespace Beldevo.Year_2020_Rep.Model
{
    /// <summary>
    /// 地区信息
    /// </summary>
    public class ModelRegionInfo
    {
        public string DQDM { get; set; }
        public string DQMC { get; set; }
        /// <summary>
        /// 地区级别：0 省，1 市，2 县，3 县以下
        /// </summary>
        public int levelNum { get; set; }
        public long Ver { get; set; }

        /// <summary>
        /// 地区表（DQDM, DQMC, levelNum, Ver）转为实体列表
        /// </summary>
        public static List<ModelRegionInfo> DataTableToList(DataTable dt)
        {
            // An empty table gives an empty list, not null.
            List<ModelRegionInfo> list = new List<ModelRegionInfo>();
            foreach (DataRow row in dt.Rows)
            {
                // A DBNull text column becomes an empty string, but a DBNull levelNum or Ver makes
                // Convert throw and stops the whole mapping.
                list.Add(new ModelRegionInfo
                {
                    DQDM = row["DQDM"].ToString(),
                    DQMC = row["DQMC"].ToString(),
                    levelNum = System.Convert.ToInt32(row["levelNum"]),
                    Ver = System.Convert.ToInt64(row["Ver"])
                });
            }
            return list;
        }
    }
}
