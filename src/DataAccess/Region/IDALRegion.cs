/*
 * Contract for region lookups by code: a name, one record, all records under a code, records
 * within a level range, and classification data as XML.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Beldevo.Year_2020_Rep.Model;

namespace Beldevo.Year_2020_Rep.DataAccess.Region
{
    /// <summary>
    /// 地区信息
    /// </summary>
    public interface IDALRegion
    {
        string SelectDQMC(string dqdm, string tableName);
        ModelRegionInfo Select(string dqdm);
        /// <summary>
        /// tableName selects which region table is read.
        /// </summary>
        ModelRegionInfo Select(string dqdm, bool isAll, string tableName, string strWhere);
        List<ModelRegionInfo> SelectAllByDQDM(string dqdm);
        List<ModelRegionInfo> SelectAllFeiTongJiByDQDM(string dqdm);
        /// <summary>
        /// dqdm 下级别在 fromLevel 到 toLevel 之间的地区（DQDM, DQMC, levelNum, Ver）
        /// </summary>
        DataTable SelectAllList(string dqdm, int fromLevel, int toLevel);
        XElement SelectAllRegionclassificationinfo();
    }
}
