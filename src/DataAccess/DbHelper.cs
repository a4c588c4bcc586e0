using System.Configuration;
using System.Data;
using MySqlConnector;

namespace Beldevo.Year_2020_Rep.DataAccess
{
    /// <summary>
    /// MariaDB 连接与执行，连接字符串取自 App.config 的 rep2020
    /// </summary>
    public class DbHelper
    {
        public static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["rep2020"].ConnectionString; }
        }

        /// <summary>
        /// 配置的数据库名
        /// </summary>
        public static string DataBaseName
        {
            get { return new MySqlConnectionStringBuilder(ConnectionString).Database; }
        }

        /// <summary>
        /// 打开连接；数据包把空值写成 ''，所以连接使用非严格的 sql_mode
        /// </summary>
        public static MySqlConnection Open()
        {
            MySqlConnection conn = new MySqlConnection(ConnectionString);
            conn.Open();
            using (MySqlCommand cmd = new MySqlCommand("SET SESSION sql_mode = ''", conn))
            {
                cmd.ExecuteNonQuery();
            }
            return conn;
        }

        public static int ExecuteNonQuery(string sql, params MySqlParameter[] parms)
        {
            using (MySqlConnection conn = Open())
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parms);
                return cmd.ExecuteNonQuery();
            }
        }

        public static object ExecuteScalar(string sql, params MySqlParameter[] parms)
        {
            using (MySqlConnection conn = Open())
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parms);
                return cmd.ExecuteScalar();
            }
        }

        public static DataTable Query(string sql, params MySqlParameter[] parms)
        {
            using (MySqlConnection conn = Open())
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
            {
                cmd.Parameters.AddRange(parms);
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                return dt;
            }
        }
    }
}
