/*
 * Backs a logged-in workbench page. Initialize fills the page context with permission flags, a
 * product-mode switch, an ERP-user check and a sales data source. The web methods read and change
 * the operator's shortcut menus in Sys_WorkShop_Config_Op, nearly all keyed by SessionManager.EID.
 * getCommonDataSource merges stored-procedure rows with plug-in menu rows for custom entries, and
 * the add method returns its result. Other web methods return alarm counts, operating figures
 * masked by price rights, and limit flags. SaleDoneDataSource pivots a stored-procedure result
 * into a seven-day table, and ExpandColumns can only list that table's columns once Query has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Galbenia.CalbeLix.Extensioins.Menus;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using GalbeniaPage= Galbenia.Web.Script.Page;


namespace TelriDor.Web.CoreModules.UI.Workbench
{
    [NeedLogin]
    public class WorkbenchPage : GalbeniaPage
    {
        public override void Initialize()
        {
            base.Initialize();
            // Computed once because it drives both the MRP alarm flag and the bottom caption.
            bool isPorduct = this.isProdcut();
            // Runs a database query during page setup. Its exceptions are rethrown, so a failed
            // lookup fails Initialize.
            this.Context["iserpuser"] = CheckUserIsERPUser();
            this.Context["ShowMRPAlarm"] =isPorduct;
            // In product mode the caption counts completed acceptances over the last 7 days;
            // otherwise it counts sales orders closed over the same span.
            this.Context["WorkbenchBottomCaption"] = isPorduct ? "最近7日完工验收数量" : "最近7日销售成单数量";
            this.Context["isExport"] = LimitSetting.LIMIT_BUSINESSPROCESS_LASTSEVENDAY_EXPORT;
            this.Context["BusinessProcess"] = LimitSetting.LIMIT_BUSINESSPROCESS_LASTSEVENDAY_SEARCH;
            this.Context["BusinessProcessSum"] = LimitSetting.LIMIT_BUSINESSPROCESS_SUM_SEARCH;
            // Only the provider is created here, with an empty parameter object. Its Query runs
            // later, when the pager asks for data.
            this.Context["PagerDataSource"] = new SaleDoneDataSource(new SaleDoneDataSourceParam());
        }

        private bool isProdcut()
        {
            // Product mode holds only for the exact strings "1" and "999". Any other value,
            // including null, gives false.
            return SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";
        }

        /// <summary>
        /// Returns the operator's shortcut list in the order the stored procedure gives. Ordinary
        /// entries pass through unchanged. Custom entries are rebuilt from plug-in menu rows, or
        /// dropped if no plug-in row matches.
        /// </summary>
        [WebMethod]
        public List<WorkBenchModel> getCommonDataSource()
        {
            List<WorkBenchModel> list = new List<WorkBenchModel>();
            List<WorkBenchModel> reList = new List<WorkBenchModel>();
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters paramter = new SqlDbParameters();
                    paramter.Add("@eid", SessionManager.EID);
                    //获取工作台节点Id
                    list = context.Query<WorkBenchModel>("Web_QueryWorkBench", paramter, commandType: CommandType.StoredProcedure).ToList();
                    // The plug-in table is built once per call, before the loop, and not once per
                    // shortcut.
                    DataTable dataTable = LoadPlugMenu(500);
                    foreach (var item in list)
                    {
                        // Ids starting with 900 or 810 are custom nodes that the stored procedure
                        // cannot describe fully. Every other id is kept as returned.
                        if (!item.MenuId.StartsWith("900") && !item.MenuId.StartsWith("810"))   //自定义节点不查，可获取menuid:900xxx,810xxx
                        {
                            reList.Add(item);
                            continue;
                        }

                        // Only 900 and 810 ids reach this point, since all others continued above.
                        if (item.MenuId.StartsWith("900") || item.MenuId.StartsWith("810"))
                        {
                            // With no plug-in rows, custom entries are skipped and left out of the
                            // result.
                            if (dataTable.Rows.Count>0)
                            {
                                // Only the first matching plug-in row is used. Caption, URL and
                                // open type come from the plug-in, while the icon and MenuId keep
                                // the stored values. The cast to int throws if OpenType is not a
                                // boxed int, and the catch below handles it.
                                DataRow[] rows = dataTable.Select(string.Format("MenuID={0}", item.MenuId));
                                if (rows.Length>=1)
                                {
                                    reList.Add(new WorkBenchModel
                                        {
                                            Caption = rows[0]["Caption"].ToString(),
                                            WebURL = rows[0]["WebUrl"].ToString(),
                                            Icon= item.Icon,
                                            OpenType = (int)rows[0]["OpenType"],
                                            MenuId= item.MenuId
                                        });
                                }
                            }
                            continue;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Any failure, including bad plug-in data, is replaced by this generic message.
                // The partly built list is discarded.
                BillHandleResultException.ThrowError("获取数据源失败！");
                
            }
            return reList;
        }

        /// <summary>
        /// Chains the plug-ins. Each registered IPlugInMenus receives the table the previous one
        /// returned, so each can add to it. The result depends on the order ResolveAll yields, and
        /// the chain starts from an empty table.
        /// </summary>
        private DataTable LoadPlugMenu(int rootID)
        {
            DataTable dt = new DataTable();
            try
            {
                IHashObject user = UserConfigSetting.Setting;
                if (this.IocResolver.IsRegistered<IPlugInMenus>())
                {
                    foreach (IPlugInMenus p in this.IocResolver.ResolveAll<IPlugInMenus>())
                    {
                        dt = p.GetData(dt, rootID, user);
                    }
                }
                return dt;
            }
            catch (Exception e)
            {
                // After logging, the method returns whatever table the last successful plug-in
                // produced, so a failure part-way keeps the earlier rows.
                LoggerExtension.Error(this.IocResolver.Resolve<ILogger>(), "插件加载菜单时出现异常", e);
                return dt;
            }
           
        }

        [WebMethod]
        public void UpdateWorkbenchDaoHang(int value)
        {
            // The statement filters only on ConfigName, so it updates every Sys_Userconfig row
            // with that name.
            string sql = "update Sys_Userconfig set Value = @value where ConfigName = 'useworkbenchdaohang'";
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters paramter = new SqlDbParameters();
                    paramter.Add("@value", value);
                    context.Execute(sql, paramter);
                }
                // Runs only after the write succeeds, so the next read of
                // UserConfigSetting.Setting reloads the new value.
                UserConfigSetting.InvalidateCache();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Adds shortcuts for the given menus and then returns the refreshed, merged list from
        /// getCommonDataSource. It returns null when the 24-entry cap would be exceeded.
        /// </summary>
        [WebMethod]
        public List<WorkBenchModel> getCommonDataByID(List<WorkBenchModel> model)
        {
            List<WorkBenchModel> list = new List<WorkBenchModel>();

            try
            {
                int[] ids = new int[model.Count];
                int i = 0;
                foreach (var item in model)
                {
                    // int.Parse throws on a non-numeric MenuId. The catch turns that into the
                    // generic add failure before anything is saved.
                    ids[i] = int.Parse(item.MenuId);
                    i++;
                }

                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters paramter = new SqlDbParameters();
                    paramter.Add("@menuids", ids);
                    paramter.Add("@eid", SessionManager.EID);
                    var rowcount = context.ExecuteSingle<int>(0, "select count(1) from Sys_WorkShop_Config_Op where eid=@eid", paramter, commandType: CommandType.Text);
                    // Existing rows plus new ones may total at most 24. For example, 20 stored
                    // plus 4 new passes, while 20 plus 5 returns null and saves nothing.
                    if ((rowcount + model.Count) > 24)//不能超过24
                    {
                        return null;
                    }
                    // UpdateCommonConfig opens its own database context to do the writes.
                    if(!UpdateCommonConfig(model))
                    {
                        BillHandleResultException.ThrowError("添加常用菜单失败！");
                    }
                }
            }
            catch 
            {
                 BillHandleResultException.ThrowError("添加常用菜单失败！");
            }

            return getCommonDataSource();
        }

        /// <summary>
        /// Returns true only if a row matching both showid and the current EID was deleted. It
        /// returns false when no such row exists.
        /// </summary>
        [WebMethod]
        public bool DeleteCommonConfig(int showid)
        {
            bool success = false;
            try
            {
                string sql = "delete FROM Sys_WorkShop_Config_Op where showid=@showid and eid=@eid";
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters paramter = new SqlDbParameters();
                    paramter.Add("@showid", showid);
                    paramter.Add("@eid", SessionManager.EID);
                    success=context.Execute(sql, paramter)>0;
                }
            }
            catch 
            {
                BillHandleResultException.ThrowError("删除常用菜单失败！");
            }

            return success;
        }


        /// <summary>
        /// Saves each model through Gp_SaveWorkShopConfig, using MenuId as showid. A null or empty
        /// list returns true without touching the database.
        /// </summary>
        public bool UpdateCommonConfig(List<WorkBenchModel> model)
        {
            if (model == null||model.Count == 0)
            {
                return true;
            }
            bool success = true;
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    foreach (var item in model)
                    {
                        SqlDbParameters paramters = new SqlDbParameters();
                        paramters.Add("@showid", item.MenuId);
                        paramters.Add("@eid", SessionManager.EID);
                        paramters.Add("@IconID", item.IconID);
                        // Execute is the left operand, so it runs for every item even after an
                        // earlier failure. The result is true only if every call affected at least
                        // one row.
                        success =context.Execute("Gp_SaveWorkShopConfig", paramters, commandType: System.Data.CommandType.StoredProcedure)>0&&success;
                    }

                }
            }
            catch 
            {
                BillHandleResultException.ThrowError("添加常用菜单失败！");
            }
            return success;
        }


        /// <summary>
        /// Rewrites showorder from the client's list order. The final element is a placeholder and
        /// is skipped. With 4 elements, the first three get orders 1, 2 and 3. An empty list runs
        /// no updates and returns true.
        /// </summary>
        [WebMethod]
        public bool UpdateConfigOrders(List<IHashObject> model)
        {
            bool success = true;
            string sql = "update [Sys_WorkShop_Config_Op] set showorder=@order where  eid= @eid and showid=@showid";
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    //倒数第一个是占位的
                    for (int j = 0; j < model.Count - 1; j++)
                    {
                        SqlDbParameters paramters = new SqlDbParameters();
                        paramters.Add("@order", j + 1);
                        paramters.Add("@showid", model[j]["id"]);
                        paramters.Add("@eid", SessionManager.EID);
                        success = context.Execute(sql, paramters)>0&&success;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return success;
        }


        /// <summary>
        /// Builds a fixed root with eleven TOP10 report captions as children, in the order listed.
        /// </summary>
        private static ITreeNode GetTree()
        {
            TreeNodeData node = new TreeNodeData("root", "");
            node.AddChild("商品销售TOP10");
            node.AddChild("客户销售TOP10");
            node.AddChild("职员销售TOP10");
            node.AddChild("仓库销售TOP10");
            node.AddChild("地区销售TOP10");
            node.AddChild("业务员销售TOP10");
            node.AddChild("应收TOP10");
            node.AddChild("超期应收TOP10");
            node.AddChild("往来预警TOP10");
            node.AddChild("库存上限TOP10");
            node.AddChild("库存下限TOP10");
            return node;
        }


        /// <summary>
        /// Passes the style string and the current session to GetSkinFile and returns its result.
        /// </summary>
        public string OperateStyle(string p_StyleStr)
        {
            return GetSkinFile(p_StyleStr, this.Session);
        }

        /// <summary>
        /// Synchronized table of loaded assemblies keyed by file name. Lookups outside the lock are
        /// therefore safe to race with writers.
        /// </summary>
        private static readonly Hashtable assemblyCache = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// A cached assembly's time is the fixed base date plus Build days plus Revision×2 seconds.
        /// For example, Build 5000 and Revision 100 give base + 5000 days + 200 seconds. An
        /// uncached assembly uses the same formula when Build ≥ 3210, and otherwise uses its file's
        /// last write time.
        /// </summary>
        internal static DateTime GetAssemblyModifiedTime(String filename)
        {
            var modTime = new DateTime(2000, 1, 1, 0, 0, 0);
            var asm = (Assembly)assemblyCache[filename];

            if (asm == null)
            {
                // The second lookup inside the lock repeats the check, in case another thread
                // stored the file meanwhile.
                lock (assemblyCache)
                {
                    asm = (Assembly)assemblyCache[filename];
                    if (asm == null)
                    {
                        asm = Assembly.LoadFile(filename);
                    }

                    var asmName = asm.GetName();
                    // CodeBase is a URI, so it is converted to a local path before reading the
                    // file time.
                    var lwt = System.IO.File.GetLastWriteTime(new Uri(asmName.CodeBase).LocalPath);
                    // Rebuilding the DateTime drops sub-second precision, so the file time
                    // compares at whole seconds.
                    var lastWriteTime = new DateTime(lwt.Year, lwt.Month, lwt.Day, lwt.Hour, lwt.Minute, lwt.Second);
                    modTime = asmName.Version.Build >= 3210 ? modTime.AddDays(asmName.Version.Build).AddSeconds(asmName.Version.Revision * 2) : lastWriteTime;
                }
            }
            else
            {
                var asmName = asm.GetName();
                modTime = modTime.AddDays(asmName.Version.Build).AddSeconds(asmName.Version.Revision * 2);
            }

            return modTime;
        }


        /// <summary>
        /// Maps each reportname to its alarmcount for the operator. If a name repeats, the later
        /// row overwrites the earlier one, and an empty result gives an empty object.
        /// </summary>
        [WebMethod]
        public IHashObject GetArarmInfo()
        {
            IHashObject item = new HashObject();
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters paramter = new SqlDbParameters();
                paramter.Add("@OperatorId", SessionManager.EID);
                DataTable dt = context.QueryDataTable("Web_QueryAlarmBook", paramter, null, null, CommandType.StoredProcedure);
                if (dt.Rows.Count>0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        item[dt.Rows[i]["reportname"].ToString()] = dt.Rows[i]["alarmcount"];
                    }
                }
            }
            return item;
        }


        /// <summary>
        /// Maps each name to its count. The &amp;&amp; pairs bind before ||, so today's sales total
        /// is masked only without sale-price rights and today's purchase total only without
        /// cost-price rights.
        /// </summary>
        [WebMethod]
        public IHashObject GetOperatingData()
        {
            IHashObject item = new HashObject();
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters paramter = new SqlDbParameters();
                paramter.Add("@OperatorId", SessionManager.EID);
                DataTable dt = context.QueryDataTable("Web_QueryOperatingData", paramter, null, null, CommandType.StoredProcedure, true);
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        string name = dt.Rows[i]["name"].ToString();
                        if (name == "todaysalemoney" && LimitSetting.LIMIT_CHECKSALEPRICE == false
                            || name == "todaybuymoney" && LimitSetting.LIMIT_CHECKCOSTPRICE == false)
                        {
                            item[name] = "******";
                        }
                        else
                        {
                            item[name] = dt.Rows[i]["count"];
                        }
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// The client reads these flags by these exact keys, so renaming a key breaks its lookup.
        /// </summary>
        [WebMethod]
        public IHashObject GetAlarmLimit()
        {
            HashObject item = new HashObject();
            item["STOCKALERM_UP"] = LimitSetting.LIMIT_STOCKALERM_UP_SEARCH;
            item["STOCKALERM_DOWN"] = LimitSetting.LIMIT_STOCKALERM_DOWN_SEARCH;
            item["SALE_ORDER_ALERM"] = LimitSetting.LIMIT_SALE_ORDER_ALERM_SEARCH;
            item["BUY_ORDER_ALERM"] = LimitSetting.LIMIT_BUY_ORDER_ALERM_SEARCH;
            item["INTERCOURSE_EARLYWARNING"] = LimitSetting.LIMIT_ArApWarinning_BILL;
            item["OWN_PENDING_AUDIT_LIST"] = LimitSetting.LIMIT_OWN_PENDING_AUDIT_LIST_SEARCH;
            item["LIMIT_MRPOPERATION_BILL"] = LimitSetting.LIMIT_MRPOPERATION_BILL;
            item["LIMIT_PTYPE_NEAR_VALIDDATE_SEARCH"] = LimitSetting.LIMIT_PTYPE_NEAR_VALIDDATE_SEARCH;
            item["LIMIT_OUTDATE_GATHERING_SEARCH"] = LimitSetting.LIMIT_OUTDATE_GATHERING_SEARCH;
            item["LIMIT_OUTDATE_PAY_SEARCH"] = LimitSetting.LIMIT_OUTDATE_PAY_SEARCH;
            return item;
        }


        /// <summary>
        /// True only when isErp for the current EID equals 1. Any other value gives false.
        /// </summary>
        private bool CheckUserIsERPUser()
        {
            bool isErpUser = false;
            try
            {
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    string sql = "SELECT isErp FROM dbo.Sys_Loginuser WHERE EID=@eid";
                    SqlDbParameters paramter = new SqlDbParameters();
                    paramter.Add("@eid", SessionManager.EID);
                    isErpUser = context.ExecuteSingle<int>(0, sql, paramter, commandType: CommandType.Text) == 1;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return isErpUser;
        }
    }

    /// <summary>
    /// Its Query result is also kept in dt so that ExpandColumns can publish the pivoted column
    /// names.
    /// </summary>
    [Serializable]
    public class SaleDoneDataSource : MemoryDataProviderBase<SaleDoneDataSourceParam>, IPagerDataColumnExpands
    {
        /// <summary>
        /// Starts empty rather than null. Until Query runs, ExpandColumns adds the customitem entry
        /// with no columns.
        /// </summary>
        private DataTable dt = new DataTable();
        public SaleDoneDataSource(SaleDoneDataSourceParam param) : base(ConnectionUtils.GetSessionConnectionString, param, false)
        {
        }

        /// <summary>
        /// Runs Web_QuerySaleDoneData for the session operator, pivots the result, and stores it in
        /// dt before returning it.
        /// </summary>
        protected override DataTable Query()
        {

            DataTable reuslt = new DataTable();
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters paramter = new SqlDbParameters();
                paramter.Add("@OperatorID", SessionManager.EID);
                reuslt = context.QueryDataTable("Web_QuerySaleDoneData", paramter, null, null, CommandType.StoredProcedure);
            }

            dt = ConvertTable(reuslt);

            return dt;
        }

        /// <summary>
        /// The source has one row per date string in its first column, with one column per measure.
        /// The output has one row per measure: its name goes under "日期", followed by seven date
        /// columns from six days ago through today.
        /// </summary>
        private DataTable ConvertTable(DataTable reuslt)
        {
            DataTable resultTable = new DataTable();
            //1、构建表头
            resultTable.Columns.Add("日期");
            for (int k = 6; k >= 0; k--)
            {
                // Headers use yyyy-MM-dd, which must match the source's first-column text exactly,
                // or Find misses and the cell falls back to zero.
                resultTable.Columns.Add(DateTime.Now.AddDays(-1 * k).ToString("yyyy-MM-dd"));
            }

            // The key lets Rows.Find look up a row by date string. Duplicate dates in the source
            // make this assignment throw.
            reuslt.PrimaryKey = new DataColumn[] { reuslt.Columns[0] };

            for (int r = 1; r < reuslt.Columns.Count; r++)
            {
                //2、构建内容行
                DataRow row = resultTable.NewRow();

                row["日期"] = reuslt.Columns[r].ColumnName;
                string columnName = reuslt.Columns[r].ColumnName;
                for (int s = 1; s < resultTable.Columns.Count; s++)
                {
                    // Sales amount and average sale price cells show ****** without sale-price
                    // rights, and no lookup is done for them.
                    if (columnName == "销售金额" || columnName == "平均销售单价")
                    {
                        if (LimitSetting.LIMIT_CHECKSALEPRICE == false)
                        {
                            row[resultTable.Columns[s].ColumnName] = "******";
                            continue;
                        }
                    }
                    DataRow erowData = reuslt.Rows.Find(resultTable.Columns[s].ColumnName);
                    // A date with no source row gets 0, or "0(0)" for measures whose name contains
                    // %.
                    if (erowData == null)
                    {
                        if (columnName.IndexOf("%") > -1)
                        {
                            row[resultTable.Columns[s].ColumnName] = "0(0)";
                        }
                        else
                        {
                            row[resultTable.Columns[s].ColumnName] = 0;
                        }
                        continue;
                    }

                    string valString = erowData[columnName].ToString();
                    // "12.50(3)" splits into "12.50", "3" and "", and becomes "12.5(3)". Both
                    // parts must parse as doubles in the current culture.
                    if (valString.IndexOf("(")>-1)
                    {
                        string[] val = valString.Split('(', ')');
                        row[resultTable.Columns[s].ColumnName] = string.Format( "{0}({1})",double.Parse(val[0]), double.Parse(val[1]));
                    }
                    else
                    {
                        // An empty or DBNull cell becomes an empty string, which double.Parse
                        // rejects with a FormatException.
                        row[resultTable.Columns[s].ColumnName] =double.Parse( valString);
                    }

                }


                resultTable.Rows.Add(row);
            }
            return resultTable;
        }

        /// <summary>
        /// Empty body: the parameter type has no members, and Query takes the operator from the
        /// session.
        /// </summary>
        public override void SetQueryParams(SaleDoneDataSourceParam argument)
        {
        }


        /// <summary>
        /// Adds a customitem entry, then fills every entry named customitem with dt's column names
        /// as both captions and data fields. Any customitem entries already in the list get the
        /// columns too.
        /// </summary>
        public void ExpandColumns(ColumnExpandInfoList list)
        {
            list.Add(new ColumnExpandInfo()
            {
                Name = "customitem",
            });

            if (dt == null)
            {
                return;
            }
            foreach (var item in list)
            {
                if (item.Name == "customitem")
                {
                    foreach (DataColumn column in dt.Columns)
                    {
                        item.Captions.Add(column.ColumnName);
                        item.DataFields.Add(column.ColumnName);
                    }
                    continue;
                }
            }
        }

    }

    /// <summary>
    /// An empty, serializable parameter type that satisfies MemoryDataProviderBase's generic
    /// argument.
    /// </summary>
    [Serializable]
    public class SaleDoneDataSourceParam
    {
    }
}
