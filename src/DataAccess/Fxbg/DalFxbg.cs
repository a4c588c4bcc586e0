/*
 * Stores analysis-report attachments in the fxbg table of the database named by DBDataName, keyed
 * by region code DQDM. Exists, Delete and GetModel match the exact code, while SelectDQDM matches
 * by prefix. Reads map each row to a ModelfxbgInfo with the file bytes loaded in full.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Beldevo.Year_2020_Rep.Model._2015;
using MySqlConnector;

namespace Beldevo.Year_2020_Rep.DataAccess.Fxbg
{
    /// <summary>
    /// 分析报告附件（MariaDB 表 fxbg）
    /// </summary>
    public class DalFxbg : IDalFxbg
    {
        /// <summary>
        /// Defaults to the configured database name. Setting it points every query of this instance
        /// at another schema on the same server.
        /// </summary>
        public string DBDataName { get; set; } = DbHelper.DataBaseName;

        public bool Exists(string dqdm)
        {
            return Convert.ToInt32(DbHelper.ExecuteScalar("SELECT COUNT(*) FROM " + DBDataName + ".fxbg WHERE DQDM = @dqdm", new MySqlParameter("@dqdm", dqdm))) > 0;
        }

        public void Delete(string dqdm)
        {
            DbHelper.ExecuteNonQuery("DELETE FROM " + DBDataName + ".fxbg WHERE DQDM = @dqdm", new MySqlParameter("@dqdm", dqdm));
        }

        public void Add(ModelfxbgInfo model)
        {
            DbHelper.ExecuteNonQuery("INSERT INTO " + DBDataName + ".fxbg (DQDM, FileName, FileFormat, FileSize, InputTime, FileContent) VALUES (@dqdm, @fileName, @fileFormat, @fileSize, @inputTime, @fileContent)",
                new MySqlParameter("@dqdm", model.DQDM), new MySqlParameter("@fileName", model.FileName), new MySqlParameter("@fileFormat", model.FileFormat),
                new MySqlParameter("@fileSize", model.FileSize), new MySqlParameter("@inputTime", model.InputTime), new MySqlParameter("@fileContent", model.FileContent));
        }

        public List<ModelfxbgInfo> SelectDQDM(string dqdm)
        {
            // When dqdm is null the first test is true, so every row is returned. Otherwise DQDM
            // must start with dqdm; for example, "41" matches both "41" and "4101".
            return Select("@dqdm IS NULL OR DQDM LIKE CONCAT(@dqdm, '%')", dqdm);
        }

        public ModelfxbgInfo GetModel(string dqdm)
        {
            // Returns null when no row has exactly this code.
            return Select("DQDM = @dqdm", dqdm).FirstOrDefault();
        }

        private List<ModelfxbgInfo> Select(string where, string dqdm)
        {
            DataTable dt = DbHelper.Query("SELECT * FROM " + DBDataName + ".fxbg WHERE " + where + " ORDER BY DQDM", new MySqlParameter("@dqdm", dqdm));
            // FileSize, InputTime and FileContent must not be NULL, because Convert.ToInt32,
            // Convert.ToDateTime and the byte[] cast all fail on DBNull.
            return dt.Rows.Cast<DataRow>().Select(row => new ModelfxbgInfo
            {
                DQDM = row["DQDM"].ToString(),
                FileName = row["FileName"].ToString(),
                FileFormat = row["FileFormat"].ToString(),
                FileSize = Convert.ToInt32(row["FileSize"]),
                InputTime = Convert.ToDateTime(row["InputTime"]),
                FileContent = (byte[])row["FileContent"]
            }).ToList();
        }
    }
}
