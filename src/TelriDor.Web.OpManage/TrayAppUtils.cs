using System;
using System.IO;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.OpManage
{
    /// <summary>
    /// The checks the operations management runs on names, files and folders before an account set
    /// is created or a password changed; each answers true where the validators report an error,
    /// except PathExists, DirectoryExists and IsWebHostSep.
    /// </summary>
    public static class TrayAppUtils
    {
        private const string IllegalChars = @"!@#$%^&*()+=~`<>[]{}|;:',.。，、；‘【】《》？：“~！@#￥%……&*（）——?+";

        /// <summary>
        /// The name holds a character that may not stand in a name
        /// </summary>
        public static bool DCheckInputName(string name)
        {
            return name.Any(c => IllegalChars.IndexOf(c) > -1);
        }

        /// <summary>
        /// Every character of the text is the same one (000000, 111111)
        /// </summary>
        public static bool DCheckRepetite(string text)
        {
            return !string.IsNullOrEmpty(text) && text.All(c => c == text[0]);
        }

        /// <summary>
        /// The backup file is no single-dotted .bak name, or its folder holds an illegal character
        /// </summary>
        public static bool DCheckInput(string datFileName, string datFilePath)
        {
            string[] parts = Path.GetFileName(datFileName ?? "").Split('.');
            bool isBak = parts.Length == 2 && parts[1].ToLower() == "bak";
            return !isBak || (datFilePath ?? "").Any(c => @"!@#$%^&*()+=~`<>[]{}|;',。，、；‘【】《》？：“~！@#￥%……&*（）——?+".IndexOf(c) > -1);
        }

        /// <summary>
        /// The folder of a file, without a closing separator ("" when there is none)
        /// </summary>
        public static string Getdirectory(string sPath)
        {
            try
            {
                return string.IsNullOrEmpty(sPath) ? "" : Path.GetDirectoryName(sPath) ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// The backup file is over 30G (too large to restore from the platform)
        /// </summary>
        public static bool IsOverLength(string filepath)
        {
            var file = new System.IO.FileInfo(filepath);
            return file.Exists && file.Length > 30L * 1024 * 1024 * 1024;
        }

        /// <summary>
        /// The database name begins with a digit
        /// </summary>
        public static bool IsNumber(string databaseName)
        {
            return databaseName.Trim().Length > 0 && char.IsDigit(databaseName[0]);
        }

        /// <summary>
        /// The server already holds a database of that name
        /// </summary>
        public static bool ExistDataBase(string dbname)
        {
            var dbparam = new SqlDbParameters();
            dbparam.Add("@dbname", dbname ?? "");
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.QueryFirstOrDefault<int>(" use master  select COUNT(0) from  sysdatabases  where [name]=@dbname", dbparam) > 0;
            }
        }

        /// <summary>
        /// The web server and the database server are one machine (the web server's own files are
        /// the ones SQL Server reads and writes)
        /// </summary>
        public static bool IsWebHostSep()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return Environment.GetEnvironmentVariable("ComputerName") == Convert.ToString(dbContext.ExecuteScalar<string>("select  SERVERPROPERTY('MachineName')"));
            }
        }

        /// <summary>
        /// The file exists (an empty name counts as existing)
        /// </summary>
        public static bool PathExists(string datFileName)
        {
            return datFileName.Trim() == "" || File.Exists(datFileName);
        }

        /// <summary>
        /// The folder exists
        /// </summary>
        public static bool DirectoryExists(string datFileName)
        {
            return datFileName.Trim() != "" && Directory.Exists(datFileName);
        }
    }
}
