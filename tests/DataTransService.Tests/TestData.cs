using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Beldevo.Year_2020_Rep.DataAccess;
using Beldevo.Year_2020_Rep.DataTransService;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

// Archive keeps its temp folders in static fields, and the tests share one database.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataTransService.Tests
{
    /// <summary>
    /// The data set beside the schema, the program's start, and reading packages back.
    /// </summary>
    public static class TestData
    {
        /// <summary>
        /// Loads db/data.sql afresh and sets the account of the unit code as the program does.
        /// </summary>
        public static void Reset(string account)
        {
            DbHelper.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.sql")));
            Program.SetAccount(account);
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dtstests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Runs Program.Main; returns its exit code and what it printed.
        /// </summary>
        public static (int ExitCode, string Output) Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Environment.ExitCode = 0;
            Console.SetOut(output);
            try
            {
                typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            int exitCode = Environment.ExitCode;
            Environment.ExitCode = 0;
            return (exitCode, output.ToString());
        }

        /// <summary>
        /// Exports the unit's package through the program into a new folder; returns its path.
        /// </summary>
        public static string Export(params string[] args)
        {
            string folder = NewFolder();
            var result = Run(new[] { "export", args[0], folder }.Concat(args.Skip(1)).ToArray());
            Assert.Equal(0, result.ExitCode);
            return Directory.GetFiles(folder).Single();
        }

        /// <summary>
        /// The entries of a package, or of a zip inside it, with their text.
        /// </summary>
        public static Dictionary<string, string> Entries(string zip, string inner = null, string password = null)
        {
            using (ZipFile file = new ZipFile(zip))
            {
                if (inner == null)
                {
                    return Read(file);
                }
                MemoryStream stream = new MemoryStream();
                file.GetInputStream(file.GetEntry(inner)).CopyTo(stream);
                using (ZipFile innerFile = new ZipFile(stream) { Password = password })
                {
                    return Read(innerFile);
                }
            }
        }

        public static Dictionary<string, string> Data(string zip)
        {
            return Entries(zip, "ziptemp/data.zip", EncryptModel.key);
        }

        private static Dictionary<string, string> Read(ZipFile file)
        {
            return file.Cast<ZipEntry>().ToDictionary(e => e.Name, e => new StreamReader(file.GetInputStream(e)).ReadToEnd());
        }

        public static long Count(string sql)
        {
            return Convert.ToInt64(DbHelper.ExecuteScalar(sql));
        }
    }
}
