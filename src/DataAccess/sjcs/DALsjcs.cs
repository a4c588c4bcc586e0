/*
 * Moves reported data between the main database named by DBDataName and the staging schema tempdb.
 * Export reads whole tables for one school by dwdm, or for a region condition. Import works in
 * order. First, CreateTempDatabaseOrClearData or CreateTempTable rebuilds empty staging tables
 * shaped like the main ones. Next, RunSqlFile loads .sql files into them. Then an Insert method
 * optionally clears the unit's old rows and copies the staged rows across, replacing every dwdm
 * found in staging. The HasData methods count rows to check that required data is present.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Beldevo.Year_2020_Rep.Model.Commen;
using Beldevo.Year_2020_Rep.Model.Enums;
using MySqlConnector;

namespace Beldevo.Year_2020_Rep.DataAccess.sjcs
{
    /// <summary>
    /// 上报数据的导出、导入与检查（MariaDB）。导入先进临时库 tempdb，再转入 DBDataName。
    /// </summary>
    public class DALsjcs : IDALsjcs
    {
        private const string Fxbvalidtip = "fxbvalidtip";
        /// <summary>
        /// RegionTables is the school set plus the j3/j4/j5 set. These arrays decide which tables
        /// each export, clear and import touches.
        /// </summary>
        private static readonly string[] SchoolTables = { "j1", CommenTableName.transregionalschool };
        private static readonly string[] ZiChanTables = { "zc1" };
        private static readonly string[] J3J4J5Tables = { "j3", "j4", CommenTableName.j5 };
        private static readonly string[] RegionTables = { "j1", CommenTableName.transregionalschool, "j3", "j4", CommenTableName.j5 };

        /// <summary>
        /// Extra tables appended to the region import list. Export reads
        /// CommenTableName.fxbLastyear instead of this list.
        /// </summary>
        public List<string> TablesFxbLastyear { get; set; } = new List<string>();
        public string DBDataName { get; set; } = DbHelper.DataBaseName;
        public int DBDataYear { get; set; }

        public List<DataTable> GetSchoolData(UserTypeDetailEnum type, string xxdm, bool onlyZiChan)
        {
            return (onlyZiChan ? ZiChanTables : SchoolTables).Select(t => SelectTable(t, "dwdm = @xxdm", new MySqlParameter("@xxdm", xxdm))).ToList();
        }

        public List<DataTable> GetDataByDQDM(string where, bool onlyJ3J4J5, bool onlyZiChan)
        {
            // onlyJ3J4J5 takes priority over onlyZiChan. where is placed verbatim after WHERE with
            // no parameters, so it must be a complete condition.
            IEnumerable<string> tables = onlyJ3J4J5 ? J3J4J5Tables : onlyZiChan ? ZiChanTables : RegionTables.Concat(CommenTableName.fxbLastyear);
            return tables.Select(t => SelectTable(t, where)).ToList();
        }

        public List<string> GetInsertTableNames(int userType, bool isSchoolUser, bool isZiChan, bool isj3j4j5)
        {
            // The first true flag, checked in the order isZiChan, isSchoolUser, isj3j4j5, decides
            // the list. For example, a school user with isZiChan gets only zc1.
            if (isZiChan)
            {
                return ZiChanTables.ToList();
            }
            if (isSchoolUser)
            {
                return SchoolTables.ToList();
            }
            if (isj3j4j5)
            {
                return J3J4J5Tables.ToList();
            }
            // Region default: the five region tables, then TablesFxbLastyear, then fxbvalidtip.
            return RegionTables.Concat(TablesFxbLastyear).Concat(new[] { Fxbvalidtip }).ToList();
        }

        public void CreateTempDatabaseOrClearData(int userType)
        {
            // Joins the school, ZiChan and full region lists. Distinct removes the repeated j1 and
            // transregionalschool, so each staging table is rebuilt once.
            foreach (string table in SchoolTables.Concat(ZiChanTables).Concat(GetInsertTableNames(userType, false, false, false)).Distinct())
            {
                CreateTempTable(table);
            }
        }

        public void CreateTempTable(string tableName)
        {
            // Runs three statements in one command: create tempdb if needed, drop the staging
            // table, and recreate it empty with the main table's definition. Any earlier staging
            // rows are lost.
            DbHelper.ExecuteNonQuery(string.Format("CREATE DATABASE IF NOT EXISTS {0}; DROP TABLE IF EXISTS {0}.{1}; CREATE TABLE {0}.{1} LIKE {2}.{1}",
                CommenTableName.TempDb, tableName, DBDataName));
        }

        public void RunSqlFile(string folder, string tableName)
        {
            // A null tableName runs every .sql file in the folder; otherwise only the file named
            // after that table runs. Each {0} becomes "tempdb.".
            RunSqlLines(folder, tableName == null ? null : new List<string> { tableName }, CommenTableName.TempDb + ".");
        }

        public void ExecuteSqlFile(string folder, List<string> tableNames)
        {
            RunSqlLines(folder, tableNames, DBDataName + ".");
        }

        public void ClearBeforeInsert(bool clearData, int userType, bool isSchoolUser, string xxdm, string dqdm, bool isZiChan, bool isj3j4j5)
        {
            if (clearData)
            {
                Clear(GetInsertTableNames(userType, isSchoolUser, isZiChan, isj3j4j5), isSchoolUser, xxdm, dqdm);
            }
        }

        public void InsertDbFromTempDb(bool clearData, int userType, bool isSchoolUser, string xxdm, string dqdm, bool isZiChan)
        {
            // Clearing runs before the move. Without clearData, units missing from staging keep
            // their rows, while units present in staging are still replaced.
            ClearBeforeInsert(clearData, userType, isSchoolUser, xxdm, dqdm, isZiChan, false);
            MoveFromTempDb(GetInsertTableNames(userType, isSchoolUser, isZiChan, false));
        }

        public void Insertj3j4j5DbFromTempDb(bool clearData, int userType, bool isSchoolUser, string xxdm, string dqdm)
        {
            ClearBeforeInsert(clearData, userType, isSchoolUser, xxdm, dqdm, false, true);
            MoveFromTempDb(GetInsertTableNames(userType, isSchoolUser, false, true));
        }

        public void Insertj5DbFromTempDb(bool clearData, int userType, bool isSchoolUser, string xxdm, string dqdm)
        {
            string[] tables = { CommenTableName.j5 };
            if (clearData)
            {
                Clear(tables, isSchoolUser, xxdm, dqdm);
            }
            MoveFromTempDb(tables);
        }

        public void DeleteTransRegionalSchoolXxdmEmpty(string dbName, string tableName)
        {
            DbHelper.ExecuteNonQuery(string.Format("DELETE FROM {0}.{1} WHERE xxdm IS NULL OR xxdm = ''", dbName, tableName));
        }

        public void UpdateJGS(string dqdm, string dbName)
        {
            // Sets each region's JGS to the number of schools whose DQDM starts with that region's
            // code, so a parent counts all schools beneath it. For example, region 41 with two
            // schools under 4101 and one under 4102 gets 3. A null dqdm updates every region.
            DbHelper.ExecuteNonQuery(string.Format("UPDATE {0}.regioninfo r SET JGS = (SELECT COUNT(*) FROM {0}.schoolinfo s WHERE s.DQDM LIKE CONCAT(r.DQDM, '%')) WHERE @dqdm IS NULL OR r.DQDM LIKE CONCAT(@dqdm, '%')", dbName),
                new MySqlParameter("@dqdm", dqdm));
        }

        public void FillFxbvalidtiporiginal(string dqdm)
        {
            // The column list comes from fxbvalidtip minus RecordID and id, so those two are not
            // copied. Old copies under dqdm are deleted first, so a repeated call replaces the
            // copies instead of duplicating them.
            string columns = GetColumns(DBDataName, Fxbvalidtip);
            DbHelper.ExecuteNonQuery(string.Format("DELETE FROM {0}.fxbvalidtiporiginal WHERE dqdm LIKE CONCAT(@dqdm, '%'); INSERT INTO {0}.fxbvalidtiporiginal ({1}) SELECT {1} FROM {0}.fxbvalidtip WHERE dqdm LIKE CONCAT(@dqdm, '%')", DBDataName, columns),
                new MySqlParameter("@dqdm", dqdm));
        }

        public bool SchoolHasAllData(string xxdm)
        {
            return Count("SELECT COUNT(*) FROM j1 WHERE dwdm = @dm", xxdm) > 0;
        }

        public bool RegionHasAllData(string dqdm)
        {
            // True when no school under the code lacks a j1 row. A region with no schools also
            // gives true.
            return Count("SELECT COUNT(*) FROM schoolinfo s WHERE s.DQDM LIKE CONCAT(@dm, '%') AND NOT EXISTS (SELECT 1 FROM j1 WHERE j1.dwdm = s.XXDM)", dqdm) == 0;
        }

        public bool J3j4j5HasAllData(string dqdm)
        {
            // j3, j4 and j5 each need a row with exactly this dqdm. All stops at the first table
            // that has none.
            return J3J4J5Tables.All(t => Count("SELECT COUNT(*) FROM " + t + " WHERE dqdm = @dm", dqdm) > 0);
        }

        public bool FxbLastyearHasData()
        {
            return CommenTableName.fxbLastyear.All(t => Count("SELECT COUNT(*) FROM " + t, null) > 0);
        }

        private static int Count(string sql, string dm)
        {
            return Convert.ToInt32(DbHelper.ExecuteScalar(sql, new MySqlParameter("@dm", dm)));
        }

        private static DataTable SelectTable(string tableName, string where, params MySqlParameter[] parms)
        {
            DataTable dt = DbHelper.Query(string.Format("SELECT * FROM {0} WHERE {1}", tableName, where), parms);
            dt.TableName = tableName;
            return dt;
        }

        /// <summary>
        /// 删除本单位的数据：学校按 dwdm，地区按 dqdm 前缀
        /// </summary>
        private void Clear(IEnumerable<string> tables, bool isSchoolUser, string xxdm, string dqdm)
        {
            // School users match dwdm exactly, and regions match by dqdm prefix. For example, dqdm
            // 41 deletes rows of 41, 4101 and so on from every listed table.
            string where = isSchoolUser ? "dwdm = @dm" : "dqdm LIKE CONCAT(@dm, '%')";
            foreach (string table in tables)
            {
                DbHelper.ExecuteNonQuery(string.Format("DELETE FROM {0}.{1} WHERE {2}", DBDataName, table, where), new MySqlParameter("@dm", isSchoolUser ? xxdm : dqdm));
            }
        }

        /// <summary>
        /// 临时库中出现的单位，其数据由临时库的数据替换
        /// </summary>
        private void MoveFromTempDb(IEnumerable<string> tables)
        {
            foreach (string table in tables)
            {
                string columns = GetColumns(CommenTableName.TempDb, table);
                // Deleting every dwdm present in staging first means a unit's rows are replaced as
                // a whole rather than merged, and other units are left alone. Columns come from
                // the staging table without RecordID and id.
                DbHelper.ExecuteNonQuery(string.Format("DELETE FROM {0}.{1} WHERE dwdm IN (SELECT dwdm FROM {2}.{1}); INSERT INTO {0}.{1} ({3}) SELECT {3} FROM {2}.{1}",
                    DBDataName, table, CommenTableName.TempDb, columns));
            }
        }

        /// <summary>
        /// 表中除 RecordID、id 外的列
        /// </summary>
        private static string GetColumns(string dbName, string tableName)
        {
            DataTable dt = DbHelper.Query("SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = @db AND TABLE_NAME = @table AND COLUMN_NAME NOT IN ('RecordID', 'id') ORDER BY ORDINAL_POSITION",
                new MySqlParameter("@db", dbName), new MySqlParameter("@table", tableName));
            return string.Join(", ", dt.Rows.Cast<DataRow>().Select(row => row[0].ToString()));
        }

        /// <summary>
        /// 逐行执行目录中的 .sql 文件（tableNames 为 null 时全部），行中的 {0} 为数据库前缀
        /// </summary>
        private static void RunSqlLines(string folder, List<string> tableNames, string prefix)
        {
            // One connection serves all lines, so the session sql_mode set by Open applies to each
            // statement. Every non-blank line must be one complete statement.
            using (MySqlConnection conn = DbHelper.Open())
            {
                foreach (string file in Directory.GetFiles(folder, "*.sql"))
                {
                    if (tableNames != null && !tableNames.Contains(Path.GetFileNameWithoutExtension(file)))
                    {
                        continue;
                    }
                    foreach (string line in File.ReadLines(file).Where(l => !string.IsNullOrWhiteSpace(l)))
                    {
                        using (MySqlCommand cmd = new MySqlCommand(line.Replace("{0}", prefix), conn))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }
    }
}
