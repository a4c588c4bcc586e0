/*
 * Counts jblrzt rows whose dqdm starts with the given code and whose zdyzt is 0. An empty code
 * matches every row.
 */
using System;
using MySqlConnector;

namespace Beldevo.Year_2020_Rep.DataAccess.Jblrzt
{
    /// <summary>
    /// 基表录入状态（MariaDB）
    /// </summary>
    public class DALJblrzt : IDALJblrzt
    {
        public int GetModelJbluztInfosByZDYschoolnodataCount(string dqdm)
        {
            return Convert.ToInt32(DbHelper.ExecuteScalar("SELECT COUNT(*) FROM jblrzt WHERE dqdm LIKE CONCAT(@dqdm, '%') AND zdyzt = 0", new MySqlParameter("@dqdm", dqdm)));
        }
    }
}
