/*
 * Static helpers for data-transfer exports. Each call resolves its DAL interface from DALResolver,
 * and the helpers look up schools and regions, run data checks and write an export folder's XML
 * files. ExportCode gathers the schools and regions in a user's scope and writes them into
 * fullPath: schools in chunks, then region, non-statistical region and code summary files, plus
 * classification files for non-school users. The other methods return what one DAL call gives.
 * GetModelRegionInfoList and GetModelModelSchoolInfo also turn the DataTables they get into model
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Beldevo.Year_2020_Rep.Common;
using Beldevo.Year_2020_Rep.DataAccess;
using Beldevo.Year_2020_Rep.DataAccess.School;
using Beldevo.Year_2020_Rep.DataAccess.Region;
using Beldevo.Year_2020_Rep.Model;
using Beldevo.Year_2020_Rep.Unity;
using System.Linq;
using Beldevo.Year_2020_Rep.DataAccess.sjcs;
using Beldevo.Year_2020_Rep.DataAccess.Jblrzt;

namespace Beldevo.Year_2020_Rep.DataTransService
{
    public static class ArchiveHelpser
    {
        /// <summary>
        /// Deletes dir recursively with all its contents. Returns true when dir is absent or was
        /// deleted, and false when deletion throws, after logging the exception message.
        /// </summary>
        public static bool ClearFolder(this string dir,bool delRoot=true)
        {
            var b = true;
            if (Directory.Exists(dir))
            {
                try
                {
                    Directory.Delete(dir,true);
                }
                catch (Exception ex)
                {
                    b = false;
                    LogHelper.GetLogHelper().Writelog(LogType.Error, "清理文件时出错："+ex.Message);
                }
            }
            return b;
        }

        /// <summary>
        /// 导出code.zip
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="dti"></param>
        public static void ExportCode(string fullPath, DataTransferInfo dti)
        {
            List<ModelSchoolInfo> AllSchool = new List<ModelSchoolInfo>();
            List<ModelRegionInfo> AllRegion = new List<ModelRegionInfo>();
            List<ModelRegionInfo> AllFxbRegion = new List<ModelRegionInfo>();
            var schoolDal = DALResolver.Instance.Resolve<IDALSchool>();
            var regionDal = DALResolver.Instance.Resolve<IDALRegion>();
            // A school user exports its own school, the regions under its possibly shortened
            // region code and, for ZXXLB 1, the merged schools. Any other user exports every
            // school and region found under dti.DQDM.
            if (dti.IsSchoolUser)
            {
                //学校用户
                ModelSchoolInfo currentSchool = schoolDal.SelectDetail(dti.XXDM);
                AllSchool.Add(currentSchool);

                string dqdm = dti.DQDM;
                // A code longer than six characters that does not end in 00000 is cut to its first
                // six. For example, 123456789 becomes 123456, while 123400000 stays whole.
                if (!dqdm.EndsWith("00000")&&dqdm.Length>6)
                {
                    dqdm = dqdm.Substring(0, 6);
                }
                List<ModelRegionInfo> AllRegionInfos = regionDal.SelectAllByDQDM(dqdm);
                AllRegion.AddRange(AllRegionInfos);
                // The region row itself is fetched from the regionfeitongji source only when the
                // list under dqdm lacks it, and a null result adds nothing.
                if (!AllRegionInfos.Exists(item=>item.DQDM==dqdm))
                {
                    ModelRegionInfo dqInfos = regionDal.Select(dqdm, false, "regionfeitongji", "");
                    if (dqInfos !=null)
                    {
                        AllRegion.Add(dqInfos);
                    }
                }


                // When ZXXLB is 1, merged schools are exported too, and any region they sit in
                // that is not yet listed is fetched and added when found.
                if (currentSchool.ZXXLB == 1)
                {
                    var schoolInfoListTemps = schoolDal.SelectAllMergedSchoolDetailByXXDM(currentSchool.XXDM);
                    AllSchool.AddRange(schoolInfoListTemps);

                    foreach (var item in schoolInfoListTemps)
                    {
                        // The search runs against AllRegion as it grows, so a region added for one
                        // merged school stops repeat lookups for later schools in the same region.
                        var regionInfoTemps = AllRegion.Where(a => a.DQDM == item.DQDM);
                        if (regionInfoTemps == null || regionInfoTemps.Count()==0)
                        {
                            var reg= regionDal.Select(item.DQDM);
                            if (reg != null) AllRegion.Add(reg);
                        }
                    }
                }
            }
            else
            {
                AllRegion = regionDal.SelectAllByDQDM(dti.DQDM);
                AllSchool = schoolDal.SelectAllDetailByDQDM(dti.DQDM);
            }
            //获取非同级导出范围
            AllFxbRegion = regionDal.SelectAllFeiTongJiByDQDM(dti.DQDM);

            //学校全量导出容量较大，每次只导出1万条数据
            const int eachTimeCount = 10000;
            // Schools are written 10000 per file, each named by its starting index. For example,
            // 25000 schools give schoolinfo0.xml (10000), schoolinfo10000.xml (10000) and
            // schoolinfo20000.xml (5000), and with no schools no school file is written.
            for (int i = 0; i < AllSchool.Count; i+=eachTimeCount)
            {
                List<ModelSchoolInfo> temp=new List<ModelSchoolInfo>();
                for (int j = i; j < AllSchool.Count && j < i + eachTimeCount; j++)
                {
                    temp.Add(AllSchool[j]);
                }

                var fileName = Path.Combine(fullPath, string.Format("schoolinfo{0}.xml", i));
                XmlSerializerHelper.SaveToXml(fileName, temp, "schools");
            }
            
            //地区全量导出
            {
                var fileName = Path.Combine(fullPath, "regioninfo.xml");
                XmlSerializerHelper.SaveToXml(fileName, AllRegion, "regions");
            }

            {
                var fileName = Path.Combine(fullPath, "FeiTongJi", "regioninfo.xml");
                XmlSerializerHelper.SaveToXml(fileName, AllFxbRegion, "regions");
            }

           

            // The counts cover only AllSchool and AllRegion, not the FeiTongJi regions. RootDQDM
            // is dti.DQDM even when a school user's code was shortened above.
            var code = new CodeInfo
            {
                Year = dti.Year,
                RootDQDM = dti.DQDM,
                SchoolCount = AllSchool.Count,
                RegionCount = AllRegion.Count
            };
            {
                var path = Path.Combine(fullPath, "codeinfo.xml");
                string str = XmlSerializerHelper.ObjectToXml(code);
                File.WriteAllText(path,str);
            }

            //学校分类信息  注：该数据为单库上的所有数据
            if (dti.IsSchoolUser == false)
            {
                // Each classification file is written only when its DAL call returns a non-null
                // result.
                var regcityfenlei = regionDal.SelectAllRegionclassificationinfo();
                if (regcityfenlei != null)
                {
                    var fileName = Path.Combine(fullPath, "regionclassificationinfo.xml");
                    regcityfenlei.Save(fileName);
                }

                var schfenlei = schoolDal.SelectAllSchoolclassificationinfo();
                if (schfenlei != null)
                {
                    var fileName = Path.Combine(fullPath, "schoolclassificationinfo.xml");
                    schfenlei.Save(fileName);
                }
            }
        }
        /// <summary>
        /// 获取当前学校信息的实体
        /// </summary>
        /// <param name="XXDM"></param>
        /// <returns></returns>
        public static ModelSchoolInfo GetModelSchoolInfo(string XXDM)
        {
            var schoolDal = DALResolver.Instance.Resolve<IDALSchool>();
            ModelSchoolInfo schoolInfo = schoolDal.SelectDetail(XXDM);
            return schoolInfo;
        }

        /// <summary>
        /// 获取地区信息的实体
        /// </summary>
        /// <param name="DQDM"></param>
        /// <returns></returns>
        public static ModelRegionInfo GetModelRegionInfo(string DQDM)
        {
            var regionDal = DALResolver.Instance.Resolve<IDALRegion>();
            ModelRegionInfo parentRegion = regionDal.Select(DQDM);
            return parentRegion;
        }

        public static List<ModelRegionInfo> GetModelRegionInfoList(string DQDM)
        {
            
            var regionDal = DALResolver.Instance.Resolve<IDALRegion>();
            ModelRegionInfo parentRegion = regionDal.Select(DQDM);
            // Reads levelNum from the region, so DQDM must resolve to a region. Child rows are
            // selected with both level bounds set to levelNum + 1, so a level-1 region lists its
            // level-2 regions.
            var dt = regionDal.SelectAllList(DQDM, parentRegion.levelNum + 1, parentRegion.levelNum + 1);
            #region 当前地区只显示下级
            var disRegion = Model.ModelRegionInfo.DataTableToList(dt);
            // For a code that CommentConfig treats as a municipality, the list is replaced by
            // regions two levels down. Otherwise a level-0 region also gets the region whose code
            // is DQDM followed by seven zeros, appended when that lookup finds it.
            if (Model.CommentConfig.IsMunicipalities(DQDM))
            {
                dt = regionDal.SelectAllList(DQDM, parentRegion.levelNum + 2, parentRegion.levelNum + 2);
                disRegion = Model.ModelRegionInfo.DataTableToList(dt);
            }
            else if (parentRegion.levelNum == 0)
            {
                var DQDM_Temp = DQDM + "0000000";
                ModelRegionInfo parentRegion_Temp = regionDal.Select(DQDM_Temp);
                if (parentRegion_Temp != null)
                {
                    //特殊情况,省直辖
                    //将自身地区信息赋值，展示在表格。
                    disRegion.Add(parentRegion_Temp);
                }
            }
            #endregion
            return disRegion;
        }


        //获取学校信息
        public static List<ModelSchoolInfo> GetModelModelSchoolInfo(string DQDM)
        {
            var schoolDal = DALResolver.Instance.Resolve<IDALSchool>();
            // A null DQDM becomes empty, and each single quote is doubled before the value goes
            // into the dqdm='...' filter, so a'b becomes a''b. A null table leaves the returned
            // list empty.
            string strWhere = string.Format("dqdm='{0}'", (DQDM ?? string.Empty).Replace("'", "''"));
            var dt = schoolDal.SelectSchoolByWhere(strWhere);
            List<ModelSchoolInfo> model = new List<ModelSchoolInfo>();
            if(dt !=null)
            model =ModelSchoolInfo.DataTableToList(dt);
            return model;
        }

        //检测学校有没有完整的数据
        public static bool SchoolHasAllData(string XXDM)
        {
            // This check and the three after it pass their argument straight to the resolved DAL
            // and return its boolean unchanged.
            var sjcsDal = DALResolver.Instance.Resolve<IDALsjcs>();
           bool r= sjcsDal.SchoolHasAllData(XXDM);
            return r;
        }

        //检测区域有没有完整的数据
        public static bool RegionHasAllData(string DQDM)
        {
            var sjcsDal = DALResolver.Instance.Resolve<IDALsjcs>();
            bool r = sjcsDal.RegionHasAllData(DQDM);
            return r;
        }
        //检测是否有自定义校验
        public static bool J3j4j5HasAllData(string DQDM)
        {
            var J3j4j5Dal = DALResolver.Instance.Resolve<IDALsjcs>();
            bool r = J3j4j5Dal.J3j4j5HasAllData(DQDM);
            return r;
        }
        //检测分学表是否有上年数
        public static bool FxbLastyearHasData()
        {
            var fxbDal = DALResolver.Instance.Resolve<IDALsjcs>();
            bool r = fxbDal.FxbLastyearHasData();
            return r;
        }

        //检测自定义校验是否有修改
        public static int GetModelJbluztInfosByZDYschoolnodataCount(string pDqdm)
        {
            IDALJblrzt dalJblrzt = DALResolver.Instance.Resolve<IDALJblrzt>();
            // Returns the DAL's count for pDqdm as is.
            int r = dalJblrzt.GetModelJbluztInfosByZDYschoolnodataCount(pDqdm);
            return r;
        }

    }
}
