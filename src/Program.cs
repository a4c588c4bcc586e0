/*
 * Command-line entry that picks an account by unit code in place of a login, then either exports
 * the unit's package or receives subordinate packages. Export runs a list of exporters that all
 * add files, and only the first exporter deletes the folder beforehand and zips it afterwards.
 * Receive verifies every package and imports each valid one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Beldevo.Year_2020_Rep.Configuration;
using Beldevo.Year_2020_Rep.DataAccess;
using Beldevo.Year_2020_Rep.Model;
using Beldevo.Year_2020_Rep.Model.Enums;
using log4net;
using log4net.Config;

namespace Beldevo.Year_2020_Rep.DataTransService
{
    class Program
    {
        /// <summary>
        /// 导出本单位的数据包，或接收下级的数据包；账号由命令行的单位代码选定（代替登录）
        /// </summary>
        static void Main(string[] args)
        {
            XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()));
            // "clear" only matters for receive, where it shifts the package list by one: receive
            // 110000 clear a.zip b.zip reads packages from the fourth argument, receive 110000
            // a.zip from the third. With clear at least one package must follow.
            bool clear = args.Length > 2 && args[2] == "clear";
            if (args.Length < 3 || (args[0] != "export" && args[0] != "receive") || (args[0] == "receive" && clear && args.Length < 4))
            {
                Console.WriteLine("DataTransService export <unit code> <output folder> [J3J4J5|ZC] [analysis report file]");
                Console.WriteLine("DataTransService receive <unit code> [clear] <package.zip>...");
                // A nonzero exit code signals bad usage, an unknown unit code or, during receive,
                // a rejected package.
                Environment.ExitCode = 1;
            }
            else if (!SetAccount(args[1]))
            {
                Console.WriteLine("找不到单位代码：" + args[1]);
                Environment.ExitCode = 1;
            }
            else if (args[0] == "export")
            {
                Export(args[2], args.Skip(3).ToList());
            }
            else
            {
                Receive(args.Skip(clear ? 3 : 2).ToArray(), clear);
            }
        }

        /// <summary>
        /// 单位代码在学校表中是学校账号，否则在地区表中是地区账号
        /// </summary>
        internal static bool SetAccount(string code)
        {
            // A code found in the school table is a school account whose region is the school's
            // DQDM; otherwise the code itself is looked up as a region. No region means failure,
            // and the context is left unchanged.
            ModelSchoolInfo school = ArchiveHelpser.GetModelSchoolInfo(code);
            ModelRegionInfo region = ArchiveHelpser.GetModelRegionInfo(school != null ? school.DQDM : code);
            if (region == null)
            {
                return false;
            }
            UserContext.Instance.Account = new ModelAccountInfo { DQDM = region.DQDM, DQMC = region.DQMC, DWDM = code, Type = school != null ? UserTypeEnum.SchoolUser : UserTypeEnum.RegionUser };
            UserContext.Instance.AccountSchoolInfo = school;
            return true;
        }

        private static void Export(string zipPath, List<string> options)
        {
            // List.Remove both reports and removes the flag, so any option left at index 0 is
            // taken as the analysis report file.
            bool j3j4j5 = options.Remove("J3J4J5");
            bool zichan = options.Remove("ZC");
            ModelSchoolInfo school = UserContext.Instance.AccountSchoolInfo;
            ModelRegionInfo region = ArchiveHelpser.GetModelRegionInfo(UserContext.Instance.Account.DQDM);
            DataTransferInfo info = DataTransferInfo.GetDataTransferInfo("0", j3j4j5 ? "1" : "0", zichan ? "1" : "0", school, region, zipPath);
            // The JTableExport must stay first, because DeleteFolder and Zip are called on it
            // alone. Regions exporting neither J3J4J5 nor ZC data also include the FXBJY and FXBG
            // exports.
            List<ExportBase> exporters = new List<ExportBase> { new JTableExport(j3j4j5, zichan, info) };
            if (school != null)
            {
                exporters.Add(new SchoolInfoExport(info));
            }
            else
            {
                exporters.Add(new RegionInfoExport(info));
                if (!j3j4j5 && !zichan)
                {
                    exporters.Add(new FXBJYExport(info));
                    exporters.Add(new FXBGExport(info));
                }
            }
            exporters[0].DeleteFolder();
            foreach (ExportBase exporter in exporters)
            {
                exporter.OnExporting = Console.WriteLine;
                // FXBGExport receives the report file only when one was given; otherwise it runs
                // its default AddFile.
                if (exporter is FXBGExport && options.Count > 0)
                {
                    ((FXBGExport)exporter).AddFile(options[0], info.DQDM);
                }
                else
                {
                    exporter.AddFile();
                }
            }
            Console.WriteLine(exporters[0].Zip());
        }

        private static void Receive(string[] zips, bool clear)
        {
            // A package with an error is reported and skipped, so the others are still imported.
            foreach (DataTransferInfo info in ZipFileModel.VerifySBZip(zips, UserContext.Instance.Account.DQDM))
            {
                if (!string.IsNullOrEmpty(info.ErrorInfo))
                {
                    Console.WriteLine("{0}：{1}", info.ZipPath, info.ErrorInfo);
                    Environment.ExitCode = 1;
                    continue;
                }
                JTableExport import = new JTableExport(false, false, info) { OnRunning = Console.WriteLine };
                import.ImportDataByZipFile(info.ZipPath, clear, (int)UserContext.Instance.Account.Type, DbHelper.DataBaseName);
                Console.WriteLine("已接收：" + info.ZipPath);
            }
        }
    }
}
