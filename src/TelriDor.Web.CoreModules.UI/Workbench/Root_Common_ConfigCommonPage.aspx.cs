/*
 * Serves the workbench's menu-shortcut page through two web methods. getBills returns the leaf
 * menus under one module, and getMenuName returns the list of top-level modules. For most modules,
 * getBills filters the Web_QueryMenu result with a DataTable expression built from getMenuSQL,
 * then GetMenus walks parentid links recursively through TryGetRowItems to collect the leaves. For
 * modules 900 and 810 it uses plugin menus from LoadPlugMenu instead, with icons taken from
 * Sys_WorkShop_Config_Op. The settings ProdcutClassify, UseWLT, IsUseApp, UseVipManage and
 * MenuConfig change which menus appear.
 */
using System;
using System.Text;
using System.Data;
using Galbenia.Dependency;
using Galbenia.CalbeLix.Extensioins.Menus;
using Galbenia.Web.Script;
using Galbenia.Web.Common;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Linq;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Workbench
{
    /// <summary>
    /// Page for browsing menu shortcuts per module, including menus supplied by plugins.
    /// </summary>
    public class ConfigCommonPage : Page
    {
      
        public override void Initialize()
        {
            base.Initialize();

        }
        private string getMenuSQL()
        {
            // This is a DataTable expression rather than SQL. Converting menuid to a string lets
            // the LIKE prefix filters below work, e.g. menu 59001x matches '59001%'.
            return " CONVERT(menuid, System.String) ";
        }


        /// <summary>
        /// 获取模块快捷栏
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable getBills(int type)
        {
            DataTable dt = new DataTable();
            DataTable temp = new DataTable();
            // queryStr is a DataTable.Select filter applied later to the stored procedure result;
            // the plugin branch for 900 and 810 never uses it.
            string queryStr = "";
            //加工产品与普通产品 根据参数控制
            if (TelriDor.Web.Config.SysDataSetting.ProdcutClassify == "0")
            {
                //普通产品只需要生产和组装
                if (type == 590)
                    queryStr = " (" + getMenuSQL() + " like '59001%' or " + getMenuSQL() + " like '59002%')";
                else if (type == 620 && CompanyConfigSettings.UseWLT)
                    queryStr = getMenuSQL() + " like '620%'";
                else
                    queryStr = getMenuSQL() + string.Format(" like '{0}%'", type);
            }
            else
            {
                // With classification not "0", module 590 also includes the 59004 branch. The 620
                // case with UseWLT yields the same '620%' prefix that the default branch would
                // give.
                if (type == 590)
                    queryStr = " (" + getMenuSQL() + " like '59001%' or " + getMenuSQL() + " like '59002%' or " + getMenuSQL() + " like '59004%')";
                else if (type == 620 && CompanyConfigSettings.UseWLT)
                    queryStr = getMenuSQL() + " like '620%'";
                else
                    queryStr = getMenuSQL() + string.Format(" like '{0}%'", type);
            }

            //扩展菜单
            if (type == 900 || type == 810)
            {
                // Plugin menus are always loaded from root 500, and the requested type only
                // filters them by prefix further down. When there are no plugin rows, the call
                // ends with null.
                temp = LoadPlugMenu(500);
                if (temp.Rows.Count == 0)
                    return null;
                foreach (DataColumn dc in temp.Columns)
                {
                    // Column names are lowercased so the "menuid"/"isparent" lookups below match
                    // whatever casing the plugins return.
                    dc.ColumnName = dc.ColumnName.ToLower();
                }
                // The icon column is added after the lowercase pass, and Clone copies this schema
                // with icon included, so rlt can take the rows imported below.
                temp.Columns.Add("icon");
                DataTable rlt = temp.Clone();
                //查询快捷方式
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Icons are configured per enterprise and keyed by ShowID, which is matched
                    // against a menu's menuid.
                    var param = new SqlDbParameters();
                    param.Add("@EID", SessionManager.EID);
                    dt = db.QueryDataTable("SELECT s.ShowID,i.Icon FROM Sys_WorkShop_Config_Op s LEFT JOIN Sys_Icon i on s.IconID=i.IconID where s.eid=@eid",
                    param, commandType: System.Data.CommandType.Text, retainConnectionOpenAfterCommand: true);
                }


                foreach (DataRow dr in temp.Rows)
                {
                    // Only leaf rows are kept. A missing isparent column, or a value that cannot
                    // be converted, reads as 0, so such rows count as leaves.
                    if (this.getColumnValue<int>(dr, "isparent", 0) <= 0)
                    {
                        // If no icon row matches, or the matching row's Icon is empty, the
                        // fallback icon name is used instead.
                        DataRow[] drs = dt.Select($"ShowID={dr["menuid"]}");
                        if (drs.Length > 0 && drs[0]["Icon"].ToString() != "")
                            dr["icon"] = drs[0]["Icon"].ToString();
                        else
                            dr["icon"] = "ts-tongyong-2-caise";
                        // This is a prefix match on the text form of menuid. For example, type 900
                        // keeps menuid 90012 but not 81003.
                        if (dr["menuid"].ToString().StartsWith(type.ToString()))
                            rlt.ImportRow(dr);
                    }
                }

                return rlt;
            }

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@EID", SessionManager.EID);
                param.Add("@UseWLT", CompanyConfigSettings.UseWLT ? 1 : 0);
                // The stored procedure returns the enterprise's whole menu set, and filtering by
                // module happens in memory below.
                dt = db.QueryDataTable("Web_QueryMenu", param, commandType: System.Data.CommandType.StoredProcedure, retainConnectionOpenAfterCommand: true);
            }

            // Returns null rather than an empty table when there are no menus, and callers must
            // handle that.
            if (dt.Rows.Count == 0)
                return null;

            DataTable table = dt.Clone();
            DataTable rltTable = dt.Clone();
            // Example: for type 590 with ProdcutClassify "0", only rows whose menuid text starts
            // with 59001 or 59002 are kept. GetMenus then starts from parentid 590, so children of
            // 590 with other prefixes are already gone and are never reached.
            var foundRows = dt.Select(queryStr);
            foreach (DataRow row in foundRows)
            {
                table.ImportRow(row);
            }
            // table holds the filtered rows, and rltTable starts empty with the same schema.
            // GetMenus fills rltTable with leaves, depth first and in tabord order.
            GetMenus(table, type, rltTable);
            return rltTable;
        }

        /// <summary>
        /// 创建父节点（该菜单下的任一子菜单ID）对应的子节点列表
        /// </summary>
        /// <param name="menuID">父节点ID</param>
        /// <param name="table">获取菜单的菜单数据源</param>
        /// <param name="rows">创建的子菜单列表</param>
        /// <returns></returns>
        private int TryGetRowItems(DataTable table, int menuID, out DataRow[] rows)
        {
            if (table == null || table.Rows.Count <= 0)
            {
                rows = null;
                return 0;
            }
            var cWhere = $"parentid={menuID}";
            // Children come back sorted by tabord, and that order decides the output order in
            // GetMenus.
            var foundRows = table.Select(cWhere, "tabord");
            if (foundRows == null || foundRows.Count() <= 0)
            {
                rows = null;
                return 0;
            }
            rows = foundRows;
            return foundRows.Count();
        }
        /// <summary>
        /// Returns defaultValue when the column is missing or the value cannot be converted,
        /// including DBNull.
        /// </summary>
        private T getColumnValue<T>(DataRow row, string columnName, T defaultValue = default(T))
        {
            try
            {
                if (!row.Table.Columns.Contains(columnName))
                    return defaultValue;

                // When T is int, Convert.ChangeType throws for DBNull or for text such as "abc",
                // and the catch turns that into defaultValue.
                return (T)Convert.ChangeType(row[columnName], typeof(T));
            }
            catch
            {
                return defaultValue;
            }

        }
        /// <summary>
        /// 创建父节点（该菜单下的任一子菜单ID）菜单
        /// </summary>
        /// <param name="table">数据源</param>
        /// <param name="menuID">父菜单ID（父菜单下的任意一个子菜单，递归时为要解析的父菜单ID）</param>
        /// <param name="list">创建的菜单（为空时将加载所有的最级菜单的子菜单【第一次创建时为空】）</param>
        private void GetMenus(DataTable table, int menuID, DataTable list)
        {
            if (table == null)
                return;
            DataRow[] rows = null;

            // Recursion ends when a menu has no children left in the filtered table.
            if (TryGetRowItems(table, menuID, out rows) <= 0)
                return;
            foreach (var dr in rows)
            {
                var isParent = getColumnValue<int>(dr, "isparent", 0);
                var curMenuID = getColumnValue<int>(dr, "menuid", 0);
                if (isParent > 0)//目前的菜单的子菜单，在继续往下查是否有子菜单，递归枚举
                {
                    // The out argument reuses rows here, but foreach has already captured the
                    // original array, so the iteration is unaffected.
                    if (TryGetRowItems(table, curMenuID, out rows) > 0)
                    {
                        // A parent whose children were all filtered out adds nothing, and the
                        // parent row is never added itself. Because the walk is depth-first, a
                        // nested parent's leaves land in list before that parent's later siblings.
                        GetMenus(table, curMenuID, list);
                    }
                }
                else//说明是最级的菜单项，保存
                {
                    list.ImportRow(dr);
                }
            }
        }
        /// <summary>
        /// 获取模块名称
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataRow[] getMenuName()
        {
            DataTable dt = new DataTable();
            DataTable temp = new DataTable();
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (TelriDor.Web.Config.SysDataSetting.ProdcutClassify == "0")
            {
                // Each condition appends an AND clause that hides one module id. Menu 650 is
                // hidden in every case.
                builder.Append(" and m.menuid <>531");
            }
            if (!CompanyConfigSettings.UseWLT)
            {
                builder.Append(" and  m.menuid <>620 ");
            }
            if (!TelriDor.Web.Config.UserConfigSetting.IsUseApp)
            {
                builder.Append(" and  m.menuid <>640 ");
            }
            if (!TelriDor.Web.Config.UserConfigSetting.UseVipManage)
            {
                builder.Append(" and  m.menuid <>570 ");
            }
            builder.Append(" and  m.menuid <>650 ");
            // Only top-level parent menus are selected. The same clause text from builder is
            // spliced into both SQL variants.
            var sql = string.Format(@"select caption,m.menuid,leveal,Tabord from sys_menu m where  isparent=1 and leveal=1  {0}",
                                             builder.ToString());

            // With MenuConfig on, modules are limited to Sys_Menu_Config whenever that table has
            // any row. An empty table falls back to all modules.
            if (SysDataSetting.MenuConfig)
            {

                sql = $@"
IF EXISTS(SELECT TOP 1 MenuID FROM Sys_Menu_Config)
BEGIN
    select caption,m.menuid,leveal,Tabord from sys_menu m 
    inner join Sys_Menu_Config mc on mc.menuid=m.menuid where  isparent=1 and leveal=1 {builder.ToString()}
END
ELSE BEGIN
    select caption,m.menuid,leveal,Tabord from sys_menu m where  isparent=1 and leveal=1 {builder.ToString()}
END
";
            }
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The query passes no parameters because the clause text is built only from fixed
                // ids chosen by configuration flags.
                dt = db.QueryDataTable(
                    sql,
                    null,
                    commandType: System.Data.CommandType.Text, retainConnectionOpenAfterCommand: false);

                //添加插件菜单
                temp = LoadPlugMenu(500);
                // Plugin rows are merged only if they carry a leveal column, because the final
                // Select filters on it.
                if (temp.Rows.Count > 0 && temp.Columns.Contains("leveal"))
                {
                    // Only top-level plugin entries are merged, so plugin submenus stay out of the
                    // module list.
                    var drs = temp.Select("leveal=1");
                    for (int i = 0; i < drs.Length; i++)
                    {
                        var cdr = drs[i];
                        dt.ImportRow(cdr);
                    }
                }
                // The result combines database and plugin modules sorted by Tabord. The leveal
                // filter here repeats the SQL condition for database rows.
                return dt.Select("leveal=1", "Tabord");
            }
        }
        /// <summary>
        /// 从插件中加载菜单
        /// </summary>
        private DataTable LoadPlugMenu(int rootID)
        {
            var retData = new DataTable();
            try
            {
                // The setting is read once and passed to every plugin.
                var userConfig = UserConfigSetting.Setting;

                // With no IPlugInMenus registered, the result is an empty table with no columns.
                if (this.IocResolver.IsRegistered<IPlugInMenus>())
                {
                    foreach (var plugItem in this.IocResolver.ResolveAll<IPlugInMenus>())
                    {
                        // Each plugin receives the table built so far and returns the table to
                        // continue with, so all plugins add to one result in the order they are
                        // resolved.
                        retData = plugItem.GetData(retData, rootID, userConfig);
                    }
                }
                return retData;
            }
            catch (Exception ex)
            {
                // Any exception, whether from resolving or from a plugin, is logged. The table
                // built before the failure is then returned, so a failing plugin gives partial or
                // empty menus rather than an error to the caller.
                this.IocResolver.Resolve<ILogger>().Error("插件加载菜单时出现异常", ex);
                return retData;
            }
        }
    }

}
