/*
 * Reads school records from schoolinfo through a shared SELECT prefix, so every list has the same
 * six columns and is converted by ModelSchoolInfo.DataTableToList. Classification data is read on
 * its own and returned as XML.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Beldevo.Year_2020_Rep.Model;
using MySqlConnector;

namespace Beldevo.Year_2020_Rep.DataAccess.School
{
    /// <summary>
    /// 学校信息（MariaDB）
    /// </summary>
    public class DALSchool : IDALSchool
    {
        /// <summary>
        /// The prefix ends in WHERE, so callers must always append a condition. Select adds ORDER
        /// BY XXDM; SelectSchoolByWhere does not.
        /// </summary>
        private const string SelectColumns = "SELECT XXDM, XXMC, DQDM, XXLBDM, ZXXLB, Ver FROM schoolinfo WHERE ";

        public ModelSchoolInfo SelectDetail(string xxdm, bool isAll = false)
        {
            return Select("XXDM = @dm", xxdm).FirstOrDefault();
        }

        public List<ModelSchoolInfo> SelectAllMergedSchoolDetailByXXDM(string xxdm)
        {
            return Select("ZXXDM = @dm", xxdm);
        }

        public List<ModelSchoolInfo> SelectAllDetailByDQDM(string dqdm)
        {
            // Prefix match, returning every school whose region code starts with dqdm.
            return Select("DQDM LIKE CONCAT(@dm, '%')", dqdm);
        }

        public XElement SelectAllSchoolclassificationinfo()
        {
            return DbHelper.ToXElement(DbHelper.Query("SELECT XXDM, FLDM, FLMC FROM schoolclassificationinfo"), "schoolclassificationinfo");
        }

        public DataTable SelectSchoolByWhere(string strWhere)
        {
            return DbHelper.Query(SelectColumns + strWhere);
        }

        private static List<ModelSchoolInfo> Select(string where, string dm)
        {
            return ModelSchoolInfo.DataTableToList(DbHelper.Query(SelectColumns + where + " ORDER BY XXDM", new MySqlParameter("@dm", dm)));
        }
    }
}
