/*
 * Shows the versions of the application's own assemblies next to the version data stored in the
 * database, for a diagnostic page. DllSourceLoad scans the application base folder for matching
 * assemblies and builds one string-typed row per file, whether or not its metadata could be read.
 * ShowDllVersion puts that data source into the page Context together with build constants and
 * values read from the sys_sysdata table. The database values are read through the connection
 * string held in the current session, so without an HTTP context or a session the database fields
 * end up empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Config;
using TelriDor.Versions;
using System.Reflection.Metadata;
using TelriDor.DbConnection;

namespace TelriDor.Web.Debugs
{
    /// <summary>
    /// Data source for the assembly grid; it takes no parameters and rebuilds its rows from disk on
    /// every DoQuery call.
    /// </summary>
    public class DllSourceLoad : DbPagerDataSource
    {
        public DllSourceLoad()
        {

        }

        /// <summary>
        /// All three columns are strings, so the version and the time are stored as formatted text
        /// rather than as typed values.
        /// </summary>
        private DataTable createDataTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("dllname", typeof(string));
            dt.Columns.Add("dllversion", typeof(string));
            dt.Columns.Add("lastwritetime", typeof(string));
            return dt;
        }

        protected override DataTable DoQuery()
        {
            DataTable dt = createDataTable();
            string folderPath = AppContext.BaseDirectory;

            // Every file matched by the first pattern is also matched by the second, so the same
            // path can be gathered twice before deduplication.
            string[] dllPatterns = new[] { "telridor.web.dll", "telridor.*.dll", "jalvitec.*.dll" };
            var dllPaths = new List<string>();

            foreach (var pattern in dllPatterns)
            {
                // Only the top folder is searched, so assemblies in subfolders are not listed.
                var files = Directory.GetFiles(folderPath, pattern, SearchOption.TopDirectoryOnly);
                dllPaths = dllPaths.Concat(files).ToList();
            }

            // 去重（防止同一个文件被重复匹配）
            dllPaths = dllPaths.Distinct().ToList();

            // With no matches the table still has its three columns but no rows.
            if (dllPaths.Count() <= 0) return dt;

            foreach (var dllPath in dllPaths)
            {
                try
                {
                    var fileInfo = new System.IO.FileInfo(dllPath);
                    // Reads the assembly identity from metadata without loading the assembly; a
                    // native or corrupt file throws here and is handled by the catch branch.
                    var assemblyName = AssemblyName.GetAssemblyName(dllPath);

                    var displayName = fileInfo.Name;
                    // A missing version falls back to a fixed placeholder text.
                    var version = assemblyName.Version?.ToString() ?? "未知版本";
                    // Uses the local last-write time in a sortable, 24-hour text format.
                    var lastWriteTime = fileInfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");

                    DataRow dr = dt.NewRow();
                    dr["dllname"] = displayName;
                    dr["dllversion"] = version;
                    dr["lastwritetime"] = lastWriteTime;

                    dt.Rows.Add(dr);
                }
                catch (Exception ex)
                {
                    // A file that cannot be read still gets a row: the exception message goes into
                    // the version column and a fixed failure text into the time column, so each
                    // matched file appears exactly once.
                    var displayName = Path.GetFileName(dllPath);

                    DataRow dr = dt.NewRow();
                    dr["dllname"] = displayName;
                    dr["dllversion"] = ex.Message;
                    dr["lastwritetime"] = "读取失败";

                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }
    }

    /// <summary>
    /// Diagnostic page whose Initialize fills Context keys with assembly, build and database
    /// version data.
    /// </summary>
    public class ShowDllVersion : Page
    {
        public ShowDllVersion() : base() { }

        public override void Initialize()
        {
            base.Initialize();
            // Only the data source object is stored here; its rows are produced when the pager
            // base calls DoQuery.
            Context["DataDllSource"] = new DllSourceLoad();

            //dll版本及编译时间
            Context["dll_verion"] = string.Format("V{0}({1})", TelriDorConditional.ProductVersion, TelriDorConditional.ReleaseTime);
            // These values describe the running binaries, whatever database the session uses.
            Context["dll_buildtime"] = BuildVersion.BuildTime;
            Context["dll_packageversion"] = BuildVersion.PackageVersion;
            // IsOEM is compared as text: only the exact value "OEM" gives the yes marker, and
            // anything else gives the no marker.
            Context["dll_oem"] = BuildVersion.IsOEM == "OEM" ? "是" : "否";

            //DB版本
            IHashObject configInfoForDBDataVersion = this.GetSysDataInfo();
            // Keys are looked up in lower case because GetSysDataInfo trims and lowercases every
            // subname; a key missing from the table yields an empty string.
            string sqlVersion = configInfoForDBDataVersion.GetValue<string>("version", string.Empty);
            string buildtime = configInfoForDBDataVersion.GetValue<string>("lastscript", string.Empty);
            string packageVersion = configInfoForDBDataVersion.GetValue<string>("mversion", string.Empty);
            string releasedate = configInfoForDBDataVersion.GetValue<string>("releasedate", string.Empty);
            string oem = configInfoForDBDataVersion.GetValue<string>("madeno", string.Empty);

            // The version field stays empty when the stored version is blank, so a release date is
            // never shown on its own; otherwise version 5.2 with release date R becomes "V5.2(R)".
            Context["db_verion"] = sqlVersion.IsNotNullOrWhiteSpace() ? string.Format("V{0}({1})", sqlVersion, releasedate) : string.Empty;
            Context["db_buildtime"] = buildtime;
            Context["db_packageversion"] = packageVersion;
            Context["db_oem"] = oem;
        }

        /// <summary>
        /// 取得系统数据
        /// </summary>
        /// <returns>系统数据</returns>
        public IHashObject GetSysDataInfo()
        {
            // An empty and a null connection string both lead to an empty result, so no query runs
            // without a session connection.
            string connectionString = this.UserConnectionString();
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return new HashObject();
            }
            // The context comes from the container-resolved factory and is disposed once the rows
            // have been copied into the result.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().CreateDbContext(connectionString))
            {
                IHashObject result = new HashObject();
                IHashObjectList data = context.Select($@"select subno,subname,subvalue,subcomment from sys_sysdata");
                foreach (IHashObject item in data)
                {
                    // Trimming and lowercasing make the keys independent of stored case and
                    // padding; when two rows normalise to the same name, the later row overwrites
                    // the earlier one, and each value is stored as returned, without conversion.
                    result[item["subname"].ToString().Trim().ToLower()] = item["subvalue"];
                }
                return result;
            }
        }
        /// <summary>
        /// Returns the connection string stored in the session under the log-config session key:
        /// empty without an HTTP context, null without a session, and the empty default when the
        /// key is absent.
        /// </summary>
        private string UserConnectionString()
        {
            if (Galbenia.Web.HttpContextHelper.Current == null)
            {
                return string.Empty;
            }

            var session = Galbenia.Web.HttpContextHelper.Current.Session;
            if (session == null)
            {
                return null;
            }
            return session.GetValue<string>(AppConfig.Current.LogConfig.ConnectionStringSessionVar, string.Empty);
        }
    }
}
