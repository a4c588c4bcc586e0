/*
 * Database access for the data layer. Each helper opens its own connection from the rep2020
 * connection string, runs one command with the given parameters and closes the connection on
 * return. Query returns a DataTable, which ToXElement can turn into XML.
 */
using System.Configuration;
using System.Data;
using System.Linq;
using System.Xml.Linq;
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
            // Parses the connection string on every call and returns its Database part, which
            // DalFxbg and DALsjcs use to qualify table names.
            get { return new MySqlConnectionStringBuilder(ConnectionString).Database; }
        }

        /// <summary>
        /// 打开连接；数据包把空值写成 ''，所以连接使用非严格的 sql_mode
        /// </summary>
        public static MySqlConnection Open()
        {
            MySqlConnection conn = new MySqlConnection(ConnectionString);
            conn.Open();
            // Clearing sql_mode affects only this session, so every user of Open gets the
            // non-strict mode. This includes RunSqlLines, which keeps one connection across many
            // statements.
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
                // With no parameters given, parms is an empty array, so plain SQL works too.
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

        /// <summary>
        /// 表转为 XML：每行一个 row 元素，每列一个子元素
        /// </summary>
        public static XElement ToXElement(DataTable dt, string name)
        {
            return new XElement(name, dt.Rows.Cast<DataRow>().Select(row =>
                new XElement("row", dt.Columns.Cast<DataColumn>().Select(column => new XElement(column.ColumnName, row[column])))));
        }
    }
}
