/*
 * Checks report packages before they are received and builds package file names. A package's
 * description is read from the DataTransferInfo.xml inside it, and its expected MD5 from the last
 * underscore-separated part of its file name. The single-package check runs a chain of tests where
 * the first one that fails supplies the only error message; the batch check first rejects batches
 * whose file names split differently, then checks each package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldevo.Year_2020_Rep.Common;
using Beldevo.Year_2020_Rep.DataAccess;
using Beldevo.Year_2020_Rep.DataAccess.Region;
using Beldevo.Year_2020_Rep.DataAccess.School;
using Beldevo.Year_2020_Rep.Model;
using System.IO;
using Beldevo.Year_2020_Rep.Configuration;
using Beldevo.Year_2020_Rep.Unity;
using Beldevo.Year_2020_Rep.Model.Enums;

namespace Beldevo.Year_2020_Rep.DataTransService
{
    /// <summary>
    /// 检查压缩文件中是否合法
    /// </summary>
    public class ZipFileModel
    {
        /// <summary>
        /// 检查zip的合法性
        /// </summary>
        /// <param name="zip"></param>
        /// <returns></returns>
        private static DataTransferInfo VerifySBZip(string zip, string dqdm)
        {
            string strErrorInfo = null;

            DataTransferInfo currentDataTransferInfo = new DataTransferInfo();

            //1.解析压缩包信息
            DataTransferInfo zipModel = GetDataTransferInfoFromFile(zip);
            // A package whose description cannot be read is replaced by an empty model carrying
            // only its path and marked not selectable.
            if (zipModel == null || zipModel.DQDM == null)
            {
                zipModel = new DataTransferInfo();
                zipModel.ZipPath = zip;
                zipModel.IsCanSelected = false;
                strErrorInfo = "数据包文件名称解析失败，所选数据包无效";
            }
            //2 检查年度
            else if (zipModel.Year != UserContext.Instance.CurrentYear.ToString())//检查年度
            {
                // A year later than the current one and any other mismatch get different messages;
                // the parsed model is kept.
                strErrorInfo = Convert.ToInt32(zipModel.Year) > UserContext.Instance.CurrentYear ? "无法接收大于当前年份的数据包" : "对不起，数据包年份与当前年份不一致";
            }

            else if (zipModel.MD5 != MD5Helper.getMD5Hash(zip)) //校验MD5
            {
                // The MD5 taken from the name must equal the hash of the file's content; renaming
                // leaves the content hash unchanged, so only a changed file or a changed hash part
                // fails here.
                zipModel = new DataTransferInfo();
                zipModel.ZipPath = zip;
                zipModel.IsCanSelected = false;
                strErrorInfo = "您选择数据包被篡改，无法接收，请重新上报数据包！";
            }


            //3学校用户接收学校数据包
            else if (zipModel.DQDM.StartsWith(currentDataTransferInfo.DQDM, StringComparison.CurrentCultureIgnoreCase) &&
                zipModel.IsSchoolUser && UserContext.Instance.Account.Type == UserTypeEnum.SchoolUser &&
                zipModel.XXDM.ToUpper() != UserContext.Instance.Account.DWDM.ToUpper())
            {
                // A school account may receive a school package in this branch only when its
                // school code matches the account's unit code, compared case-insensitively.
                strErrorInfo = string.Format("不是本单位数据包，无法接收数据包！");
            }
            else if (zipModel.DQDM.StartsWith(currentDataTransferInfo.DQDM, StringComparison.CurrentCultureIgnoreCase)
                && zipModel.IsSchoolUser)
            {
                // Other school packages within the region prefix pass when their school code
                // version matches.
                strErrorInfo = CheckSchoolVer(zipModel);
            }
            //=====本地的学校用户可以接收层级的学校数据包
            else if (currentDataTransferInfo.CurrentUserType == UserTypeDetailEnum.SchoolUserLocalIn && zipModel.IsSchoolUser)
            {
                strErrorInfo = CheckSchoolVer(zipModel);
            }
            //=====层级的学校用户可以接收本地的学校数据包
            else if (!zipModel.DQDM.StartsWith(currentDataTransferInfo.DQDM, StringComparison.CurrentCultureIgnoreCase)
                && currentDataTransferInfo.CurrentUserType != UserTypeDetailEnum.SchoolUserLocalIn)
            {
                // Packages outside the region prefix are rejected unless the user type is
                // SchoolUserLocalIn.
                strErrorInfo = "对不起，您只能接收所辖区域的数据包";
            }
            //4地区检查
            else
            {
                // Everything left, such as region packages within the prefix, ends at the region
                // version check.
                strErrorInfo = CheckRegionVer(zipModel);
            }
            zipModel.ErrorInfo = strErrorInfo;
            return zipModel;
        }

        /// <summary>
        /// 判断地区的版本是否匹配
        /// </summary>
        /// <param name="zipModel"></param>
        /// <returns></returns>
        private static string CheckRegionVer(DataTransferInfo zipModel)
        {
            // With CommentConfig.CheckVer off no version is compared.
            if (!CommentConfig.CheckVer)
            {
                return null;
            }
            string temp_err = null;
            //地区版本校验
            IDALRegion regionInfoDb = DALResolver.Instance.Resolve<IDALRegion>();
            //获取本地的地区信息
            ModelRegionInfo modelRegion = regionInfoDb.Select(zipModel.DQDM, false, "regioninfo", "");
            //没找到服务器端地区版本
            if (modelRegion == null)
                temp_err = string.Format("地区代码为{0}不属于当前单位：", zipModel.DQDM);
            else
            {
                long zipDqVer = -1;
                // The package's region code version must equal the local one exactly; a missing or
                // non-numeric value becomes -1 and is reported as absent. Example: package version
                // 5 against local 6 gives the "lower than" message.
                if (!long.TryParse(zipModel.DQDMVer, out zipDqVer)) zipDqVer = -1;
                if (zipDqVer == -1)
                    temp_err = "接收文件中找不到地区代码版本";
                else if (zipDqVer > modelRegion.Ver)
                    temp_err = string.Format("请更新版本低的代码（接收文件中地区代码版本{0}高于本地地区代码版本{1}）", zipModel.DQDMVer, modelRegion.Ver);
                else if (zipDqVer < modelRegion.Ver)
                    temp_err = string.Format("请更新版本低的代码（接收文件中地区代码版本{0}低于本地地区代码版本{1}）", zipModel.DQDMVer, modelRegion.Ver);

            }
            return temp_err;

        }

        /// <summary>
        /// 判断学校的版本是否匹配
        /// </summary>
        /// <param name="zipModel"></param>
        /// <returns></returns>
        private static string CheckSchoolVer(DataTransferInfo zipModel)
        {
            // Applies the same rules as CheckRegionVer to the school code version, with the school
            // looked up by its school code.
            if (!CommentConfig.CheckVer)
            {
                return null;
            }
            string temp_err = null;
            IDALSchool schoolInfoDb = DALResolver.Instance.Resolve<IDALSchool>();

            ModelSchoolInfo modelSchool = schoolInfoDb.SelectDetail(zipModel.XXDM, false);

            //没有找到服务器端学校版本

            if (modelSchool == null)
                temp_err = string.Format("找不到学校信息，无法接收数据包！");
            else
            {
                long zipXxVer = -1;
                if (!long.TryParse(zipModel.XXDMVer, out zipXxVer)) zipXxVer = -1;
                if (zipXxVer == -1)
                    temp_err = "接收文件中找不到该学校代码版本";
                else if (zipXxVer > modelSchool.Ver)
                    temp_err = string.Format("请更新版本低的代码（接收文件中学校代码版本{0}高于本地学校代码版本{1}）", zipModel.XXDMVer, modelSchool.Ver);
                else if (zipXxVer < modelSchool.Ver)
                    temp_err = string.Format("请更新版本低的代码（接收文件中学校代码版本{0}低于本地学校代码版本{1}）", zipModel.XXDMVer, modelSchool.Ver);
               
            }
            return temp_err;
            }

        /// <summary>
        /// 通过文件名称追加年度和年度+前缀结合
        /// </summary>
        /// <param name="zid"></param>
        /// <returns></returns>
        public static string AppendZipName(DataTransferInfo zid)
        {
            // A null argument yields a default model.
            DataTransferInfo di = new DataTransferInfo();
            if (zid != null)
            {
                di = zid;
            }

            // Returns a base name without extension ending in a yyyyMMddHHmm timestamp. Schools
            // get DQDM_XXDM_XXMC_XXDMVer_label_year_time, regions
            // DQDM_DQMC_DQDMVer_label_year_time; the label is 未校验 when Validate is "0", otherwise
            // 已校验, followed by _ZC, or for regions _J3J4J5, which wins over _ZC.
            if (di.IsSchoolUser || di.CurrentUserType == UserTypeDetailEnum.SchoolUserLocalOut)
            {
                return string.Format("{0}_{1}_{2}_{3}_{5}_{4}_" + DateTime.Now.ToString("yyyyMMddHHmm"), di.DQDM, di.XXDM, di.XXMC, di.XXDMVer, UserContext.Instance.CurrentYear, (di.Validate=="0"?"未校验":"已校验") + (di.IsZiChan == "1" ? "_ZC" : ""));
            }
            else
            {
                return string.Format("{0}_{1}_{2}_{4}_{3}_" + DateTime.Now.ToString("yyyyMMddHHmm"), di.DQDM, di.DQMC, di.DQDMVer, UserContext.Instance.CurrentYear, (di.Validate == "0" ? "未校验" : "已校验") + (di.Isj3j4j5 == "1" ? "_J3J4J5" : (di.IsZiChan == "1" ? "_ZC" : "")));
            }
        }

        /// <summary>
        /// 把xml文件描述转化为DataTransferInfo对象
        /// </summary>
        /// <returns></returns>
        public static DataTransferInfo GetDataTransferInfoFromFile(string zip)
        {
            try
            {
                //1.获取info.xml信息

                //安装包所在目录
                string baseDir = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ziptemp");
                // The info file is always staged under the application base directory's ziptemp,
                // not the configured scratch folder.
                if (!Directory.Exists(baseDir))
                {
                    Directory.CreateDirectory(baseDir);
                }


                string infopath = Path.Combine(baseDir, CommentFileName.DataTransferInfo);
                ZipHelper.GetFile(zip, infopath, EncryptModel.key);
                // The file is then looked for at baseDir/ziptemp/DataTransferInfo.xml; if nothing
                // is there, null is returned.
                infopath = Path.Combine(baseDir, "ziptemp", CommentFileName.DataTransferInfo);

                if (File.Exists(infopath))
                {
                    string content = File.ReadAllText(infopath);
                    DataTransferInfo di = XmlSerializerHelper.XmlToObject<DataTransferInfo>(content, null);

                    string zipname = Path.GetFileNameWithoutExtension(zip);
                    string[] dqxx = zipname.Split('_');
                    // For out_<hash>.zip the last part is the hash, so a package name must keep
                    // that suffix to pass the MD5 check.
                    di.MD5 = dqxx[dqxx.Length - 1];
                    di.ZipPath = zip;
                    return di;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and also give null, which VerifySBZip reports as an unreadable
                // package.
                LogHelper.GetLogHelper().Writelog(LogType.Error, ex.Message);
            }
            return null;
        }

        /// <summary>
        /// 检查多个选择的压缩文件的合法性
        /// </summary>
        /// <param name="zips"></param>
        /// <param name="dqdm"></param>
        /// <returns></returns>
        public static List<DataTransferInfo> VerifySBZip(string[] zips, string dqdm)
        {
            List<DataTransferInfo> list = new List<DataTransferInfo>();
            DataTransferInfo currentDataTransferInfo = new DataTransferInfo();

            //批量接收多个数据包
            var v = zips.Select(t => t.Split('_').Length).Distinct();
            if (v.Count() > 1)
            {
                currentDataTransferInfo.ErrorInfo = "对不起，本版本暂不支持同时批量接收管理部门和学校上报的数据包，需要分开执行批量接收";
                list.Add(currentDataTransferInfo);
                return list;
            }

            // Otherwise there is one result per package in input order; an empty array gives an
            // empty list.
            foreach (string s in zips)
            {
                DataTransferInfo zipModel = VerifySBZip(s, dqdm);
                list.Add(zipModel);
            }
            return list;
        }
    }
}
