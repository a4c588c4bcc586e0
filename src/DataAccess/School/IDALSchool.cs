/*
 * Contract for school lookups: one school by code, schools merged into a code, schools under a
 * region code, classification data as XML, and rows for a condition the caller supplies.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using Beldevo.Year_2020_Rep.Model;

namespace Beldevo.Year_2020_Rep.DataAccess.School
{
    /// <summary>
    /// 学校信息
    /// </summary>
    public interface IDALSchool
    {
        ModelSchoolInfo SelectDetail(string xxdm, bool isAll = false);
        /// <summary>
        /// 并入 xxdm 的学校
        /// </summary>
        List<ModelSchoolInfo> SelectAllMergedSchoolDetailByXXDM(string xxdm);
        List<ModelSchoolInfo> SelectAllDetailByDQDM(string dqdm);
        XElement SelectAllSchoolclassificationinfo();
        DataTable SelectSchoolByWhere(string strWhere);
    }
}
