/*
 * Two in-memory data sources for plugin management build DataTables without a database query. The
 * first lists the installed non-system plugins and flags those enabled for the current account.
 * The second scans the plugin folder for config files and lists only plugins not among the
 * installed non-system ones. SetQueryParams in both just stores the argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galbenia.Web;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Plugin;
using System.Data;
using System.Data.Common;

namespace TelriDor.Web.ReportModules.PlugIn
{
    [Serializable]
    public class DiyModuleManageDataSource : MemoryDataProviderBase<DiyModuleManageDataParams>
    {
        public DiyModuleManageDataSource(DiyModuleManageDataParams pageParams) : base(ConnectionUtils.GetSessionConnectionString, pageParams)
        {

        }

        public override void SetQueryParams(DiyModuleManageDataParams argParams)
        {
            this.queryParams = argParams;
        }

        protected override System.Data.DataTable Query()
        {
            // Columns are added by name only, so they are string columns, and accountenable holds
            // the text 1 or 0.
            string[] columns = new string[] { "modulename", "routing", "maindllname", "zippath", "accountenable" };
            DataTable table = new DataTable();
            foreach (string item in columns)
            {
                table.Columns.Add(item);
            }

            List<PlugInConfig> plugInConfigs = PlugInManager.GetPlugins().Where(a => !a.IsSys).ToList();
            foreach (PlugInConfig item in plugInConfigs)
            {
                DataRow row = table.NewRow();
                row["modulename"] = item.ModuleName;
                row["routing"] = item.Routing;
                row["maindllname"] = item.MainDllName;
                row["zippath"] = item.ZipPath;
                // A plugin with no account list counts as disabled; otherwise the value is 1 only
                // when the session's account ID is in the list.
                row["accountenable"] = (item.AcountIds ?? new int[0]).Any(a => a == SessionManager.AccountId()) ? 1 : 0;
                table.Rows.Add(row);
            }
            return table;
        }
    }
    [Serializable]
    public class DiyModuleManageDataSource2 : MemoryDataProviderBase<DiyModuleManageDataParams>
    {
        public DiyModuleManageDataSource2(DiyModuleManageDataParams pageParams) : base(ConnectionUtils.GetSessionConnectionString, pageParams)
        {

        }

        public override void SetQueryParams(DiyModuleManageDataParams argParams)
        {
            this.queryParams = argParams;
        }

        protected override System.Data.DataTable Query()
        {

            string[] columns = new string[] { "modulename", "routing", "maindllname", "zippath" };
            DataTable table = new DataTable();
            foreach (string item in columns)
            {
                table.Columns.Add(item);
            }
            string path = Path.Combine(HttpContextHelper.ContentRootPath, PlugInManager.PlugInPath);
            // If the plugin folder is missing or holds no config files, the table is returned with
            // its columns and no rows.
            if (Directory.Exists(path))
            {
                string[] ff = Directory.GetFiles(path, PlugInManager.PlugInConfigFile, SearchOption.AllDirectories);
                if (ff.Length > 0)
                {
                    // Identifiers of the installed non-system plugins, used to skip config files
                    // that are already installed.
                    List<string> plugCfg = PlugInManager.GetPlugins().Where(a => !a.IsSys).Select(a => a.PluginSole).ToList();
                    foreach (string item in ff)
                    {
                        string json = File.ReadAllText(item);
                        // Empty files are skipped, and so is a config whose trimmed identifier
                        // matches an installed one.
                        if (!String.IsNullOrEmpty(json))
                        {
                            PlugInConfig configData = json.ToObject<PlugInConfig>();

                            if (!plugCfg.Any(a => a.Trim().ToLowerEquals(configData.PluginSole.Trim().ToLower())))
                            {
                                DataRow row = table.NewRow();
                                row["modulename"] = configData.ModuleName;
                                row["routing"] = configData.Routing;
                                row["maindllname"] = configData.MainDllName;
                                // The folder holding the config file, expressed relative to the
                                // content root.
                                row["zippath"] = GetRelativePath(HttpContextHelper.ContentRootPath, Path.GetDirectoryName(item));
                                table.Rows.Add(row);
                            }
                        }
                    }
                }

            }

            return table;
        }

        /// <summary>
        /// Turns toPath into a path relative to fromPath through Uri.MakeRelativeUri; both must be
        /// non-empty, or an ArgumentNullException is thrown.
        /// </summary>
        private string GetRelativePath(string fromPath, string toPath)
        {
            if (string.IsNullOrEmpty(fromPath))
            {
                throw new ArgumentNullException("fromPath");
            }

            if (string.IsNullOrEmpty(toPath))
            {
                throw new ArgumentNullException("toPath");
            }

            // The trailing separator marks fromPath as a folder. Without it, MakeRelativeUri would
            // treat its last segment as a file, and the result would repeat that folder name.
            Uri fromUri = new Uri(Path.GetFullPath(fromPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar);
            Uri toUri = new Uri(Path.GetFullPath(toPath));

            if (fromUri.Scheme != toUri.Scheme)
            {
                // 路径协议不同，无法计算相对路径
                return toPath;
            }

            Uri relativeUri = fromUri.MakeRelativeUri(toUri);
            // Unescaping turns URI escapes such as %20 back into spaces. Example: from C:\app to
            // C:\app\plugins\a gives plugins/a, which the file branch below turns into plugins\a
            // on Windows.
            string relativePath = Uri.UnescapeDataString(relativeUri.ToString());

            if (toUri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase))
            {
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }
    }
}
