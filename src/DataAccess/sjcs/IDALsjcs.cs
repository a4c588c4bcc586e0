/*
 * Contract for exporting, staging, importing and checking reported data. Import works in sequence:
 * create the staging tables, load the .sql files, then insert from staging, optionally clearing
 * the unit's old rows first.
 */
using System.Collections.Generic;
using System.Data;
using Beldevo.Year_2020_Rep.Model.Enums;

namespace Beldevo.Year_2020_Rep.DataAccess.sjcs
{
    /// <summary>
    /// 上报数据的导出、导入与检查
    /// </summary>
    public interface IDALsjcs
    {
        List<string> TablesFxbLastyear { get; set; }
        string DBDataName { get; set; }
        int DBDataYear { get; set; }

        List<DataTable> GetSchoolData(UserTypeDetailEnum type, string xxdm, bool onlyZiChan);
        List<DataTable> GetDataByDQDM(string where, bool onlyJ3J4J5, bool onlyZiChan);
        List<string> GetInsertTableNames(int userType, bool isSchoolUser, bool isZiChan, bool isj3j4j5);
        /// <summary>
        /// Rebuilds every staging table that any import may need.
        /// </summary>
        void CreateTempDatabaseOrClearData(int userType);
        void CreateTempTable(string tableName);
        void RunSqlFile(string folder, string tableName);
        void ExecuteSqlFile(string folder, List<string> tableNames);
        void ClearBeforeInsert(bool clearData, int userType, bool isSchoolUser, string xxdm, string dqdm, bool isZiChan, bool isj3j4j5);
        /// <summary>
        /// Optionally clears the unit's rows, then replaces each staged unit's rows in the main
        /// tables.
        /// </summary>
        void InsertDbFromTempDb(bool clearData, int userType, bool isSchoolUser, string xxdm, string dqdm, bool isZiChan);
        void Insertj3j4j5DbFromTempDb(bool clearData, int userType, bool isSchoolUser, string xxdm, string dqdm);
        void Insertj5DbFromTempDb(bool clearData, int userType, bool isSchoolUser, string xxdm, string dqdm);
        void DeleteTransRegionalSchoolXxdmEmpty(string dbName, string tableName);
        void UpdateJGS(string dqdm, string dbName);
        void FillFxbvalidtiporiginal(string dqdm);
        /// <summary>
        /// Each of these checks counts rows and returns true when the required data exists.
        /// </summary>
        bool SchoolHasAllData(string xxdm);
        bool RegionHasAllData(string dqdm);
        bool J3j4j5HasAllData(string dqdm);
        bool FxbLastyearHasData();
    }
}
