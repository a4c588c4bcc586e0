/*
 * Reads one cell by row index and column name and converts it to T through Convert.ChangeType.
 */
using System;
using System.Data;

namespace Beldevo.Year_2020_Rep.Unity
{
    public static class DataTableExtensions
    {
        /// <summary>
        /// 取表中某行某列的值
        /// </summary>
        public static T Achieve<T>(this DataTable dt, int row, string column)
        {
            return (T)Convert.ChangeType(dt.Rows[row][column], typeof(T));
        }
    }
}
