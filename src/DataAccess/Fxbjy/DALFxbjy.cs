/*
 * Reads the validation-tip table for export, and reads the rows of any named table whose dqdm
 * starts with the given code. Both queries run against the connection's default database.
 */
using System.Data;
using MySqlConnector;

namespace Beldevo.Year_2020_Rep.DataAccess.Fxbjy
{
    /// <summary>
    /// 分析表校验提示（MariaDB）
    /// </summary>
    public class DALFxbjy : IDALFxbjy
    {
        public DataTable GetDataTableForExport()
        {
            return DbHelper.Query("SELECT * FROM fxbvalidtip");
        }

        public DataTable SelectDataByTableName(string tableName, string dqdm)
        {
            return DbHelper.Query("SELECT * FROM " + tableName + " WHERE dqdm LIKE CONCAT(@dqdm, '%')", new MySqlParameter("@dqdm", dqdm));
        }
    }
}
