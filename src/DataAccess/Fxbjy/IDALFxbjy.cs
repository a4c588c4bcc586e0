/*
 * Contract for reading validation tips and prefix-filtered table rows as DataTables.
 */
using System.Data;

namespace Beldevo.Year_2020_Rep.DataAccess.Fxbjy
{
    /// <summary>
    /// 分析表校验提示
    /// </summary>
    public interface IDALFxbjy
    {
        DataTable GetDataTableForExport();
        DataTable SelectDataByTableName(string tableName, string dqdm);
    }
}
