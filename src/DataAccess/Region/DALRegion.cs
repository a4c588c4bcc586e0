/*
 * Reads region records. Most lookups select the four columns in Columns and convert rows through
 * ModelRegionInfo.DataTableToList. Single lookups match DQDM exactly. List lookups match every
 * code that starts with the given one, ordered by DQDM, so a code returns itself and all codes
 * under it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Beldevo.Year_2020_Rep.Model;
using MySqlConnector;

namespace Beldevo.Year_2020_Rep.DataAccess.Region
{
    /// <summary>
    /// 地区信息（MariaDB）
    /// </summary>
    public class DALRegion : IDALRegion
    {
        private const string Columns = "DQDM, DQMC, levelNum, Ver";

        public string SelectDQMC(string dqdm, string tableName)
        {
            // The table name is lower-cased before it goes into the SQL, so callers may pass it in
            // any case.
            object dqmc = DbHelper.ExecuteScalar(string.Format("SELECT DQMC FROM {0} WHERE DQDM = @dqdm", tableName.ToLower()), new MySqlParameter("@dqdm", dqdm));
            // A missing row (null) and a NULL column (DBNull) both give null.
            return dqmc == null || dqmc == DBNull.Value ? null : dqmc.ToString();
        }

        public ModelRegionInfo Select(string dqdm)
        {
            return Select(dqdm, false, "regioninfo", "");
        }

        public ModelRegionInfo Select(string dqdm, bool isAll, string tableName, string strWhere)
        {
            DataTable dt = DbHelper.Query(string.Format("SELECT {0} FROM {1} WHERE DQDM = @dqdm", Columns, tableName.ToLower()), new MySqlParameter("@dqdm", dqdm));
            return ModelRegionInfo.DataTableToList(dt).FirstOrDefault();
        }

        public List<ModelRegionInfo> SelectAllByDQDM(string dqdm)
        {
            return ModelRegionInfo.DataTableToList(SelectUnder("regioninfo", dqdm));
        }

        public List<ModelRegionInfo> SelectAllFeiTongJiByDQDM(string dqdm)
        {
            return ModelRegionInfo.DataTableToList(SelectUnder("regionfeitongji", dqdm));
        }

        public DataTable SelectAllList(string dqdm, int fromLevel, int toLevel)
        {
            // Both level bounds are inclusive. For example, fromLevel 2 and toLevel 3 keep levels
            // 2 and 3 under the prefix.
            return DbHelper.Query("SELECT " + Columns + " FROM regioninfo WHERE DQDM LIKE CONCAT(@dqdm, '%') AND levelNum BETWEEN @fromLevel AND @toLevel ORDER BY DQDM",
                new MySqlParameter("@dqdm", dqdm), new MySqlParameter("@fromLevel", fromLevel), new MySqlParameter("@toLevel", toLevel));
        }

        public XElement SelectAllRegionclassificationinfo()
        {
            // Each classification row becomes a row element under regionclassificationinfo, with
            // DQDM, FLDM and FLMC children.
            return DbHelper.ToXElement(DbHelper.Query("SELECT DQDM, FLDM, FLMC FROM regionclassificationinfo"), "regionclassificationinfo");
        }

        private static DataTable SelectUnder(string tableName, string dqdm)
        {
            return DbHelper.Query(string.Format("SELECT {0} FROM {1} WHERE DQDM LIKE CONCAT(@dqdm, '%') ORDER BY DQDM", Columns, tableName), new MySqlParameter("@dqdm", dqdm));
        }
    }
}
