/*
 * Reads and writes the per-EID chart settings of a statistics dashboard: which of five stat panels
 * show and in what order, plus one settings row for each panel kind (wholesale, clientsale, ar,
 * stockgoz, cashbank). Each database method resolves a new context from IocInstance, runs
 * parameterized statements and disposes the context, so calls share no state. GetStatViewConfig
 * falls back to the EID 0 template rows, adds any panels still missing and keeps only those the
 * current user's LimitSetting permissions allow; GetAutoShow checks the same five permissions.
 * Update methods match rows by the eid inside the passed config, while insert methods always write
 * SessionManager.EID. The Yaxis list builders use no database and depend only on LimitSetting and
 * UserConfigSetting.Gridtype.
 */
using Galbenia;
using Galbenia.Web.Script;

using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;

using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.ManageDataCenter.ChartConfig
{
    /// <summary>
    /// Has no fields, so one instance can serve any EID; methods that insert rows or fill in
    /// missing panels read SessionManager.EID themselves rather than taking it from the caller.
    /// </summary>
    public class ChartConfigService
    {

        /// <summary>
        /// Builds the panel list in three steps: load rows for eid or the template, append the
        /// known panels that are absent, then drop panels the user lacks permission for.
        /// </summary>
        public List<StatViewConfig> GetStatViewConfig(int eid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = "select * from Report_Stat_Config_View where eid = @eid order by statindex asc ";
                var parameters = new SqlDbParameters();
                parameters.Add("@eid", eid);
                // The SQL orders rows by statindex, so the appended panels below end up after the
                // stored ones.
                var result = dbContext.Query<StatViewConfig>(strSql, parameters).ToList();

                // An EID with no rows of its own gets the template rows, which keep EID 0 and are
                // returned without being saved.
                if (result == null || result.Count == 0)
                {
                    result = GetDefaultStatViewConfig();
                }

                // New panels are numbered on from the current count: with 3 rows lacking "ar" and
                // "cashbank", "ar" gets statindex 3 and "cashbank" gets 4.
                int index = result.Count;

                if (!result.Exists((item) => { return item.statname == "wholesale"; }))
                {
                    // Appended entries take SessionManager.EID rather than the eid argument, start
                    // visible and configurable, and exist only in the returned list; nothing here
                    // writes them to the database.
                    result.Add(new StatViewConfig
                    {
                        statname = "wholesale",
                        statdisplayname = "整体销售状况分析",
                        eid = SessionManager.EID,
                        statindex = index,
                        statvisible = 1,
                        allowconfig = 1
                    });
                    // Incremented only when a panel is actually added, so the appended indexes
                    // stay consecutive with no gaps.
                    index++;
                }

                if (!result.Exists((item) => { return item.statname == "clientsale"; }))
                {
                    result.Add(new StatViewConfig
                    {
                        statname = "clientsale",
                        statdisplayname = "客户销售分析",
                        eid = SessionManager.EID,
                        statindex = index,
                        statvisible = 1,
                        allowconfig = 1
                    });
                    index++;
                }

                if (!result.Exists((item) => { return item.statname == "ar"; }))
                {
                    result.Add(new StatViewConfig
                    {
                        statname = "ar",
                        statdisplayname = "应收账款分析",
                        eid = SessionManager.EID,
                        statindex = index,
                        statvisible = 1,
                        allowconfig = 1
                    });
                    index++;
                }

                if (!result.Exists((item) => { return item.statname == "stockgoz"; }))
                {
                    result.Add(new StatViewConfig
                    {
                        statname = "stockgoz",
                        statdisplayname = "库存资金占用分析",
                        eid = SessionManager.EID,
                        statindex = index,
                        statvisible = 1,
                        allowconfig = 1
                    });
                    index++;
                }

                if (!result.Exists((item) => { return item.statname == "cashbank"; }))
                {
                    result.Add(new StatViewConfig
                    {
                        statname = "cashbank",
                        statdisplayname = "现金、银行收支分析",
                        eid = SessionManager.EID,
                        statindex = index,
                        statvisible = 1,
                        allowconfig = 1
                    });
                    index++;
                }

                // Each panel name is tied to one permission flag; a name outside the five is
                // always dropped, and a user with none of the five permissions gets an empty list.
                // Indexes are not renumbered after filtering, so removing "clientsale" from 0,1,2
                // leaves 0,2.
                result = result.Where((item) =>
                {

                    if ((item.statname == "wholesale" && LimitSetting.LIMIT_GOODS_SALE_STAT_SEARCH == true) ||
                    (item.statname == "clientsale" && LimitSetting.LIMIT_CLIENT_SALE_STAT_SEARCH == true) ||
                    (item.statname == "ar" && LimitSetting.LIMIT_BTYPE_RECONCILIATION_SEARCH == true) ||
                    (item.statname == "stockgoz" && LimitSetting.LIMIT_GOODS_SEARCH == true) ||
                    (item.statname == "cashbank" && LimitSetting.LIMIT_ACCOUNT_CASHBANK_DAIRY_REPORT_SEARCH == true))
                    {
                        return true;
                    }

                    return false;
                }).ToList();


                return result;
            }
        }

        /// <summary>
        /// Removes every panel row for eid, after which GetStatViewConfig serves the EID 0 template
        /// again.
        /// </summary>
        public void DeleteUserStatViewConfig(int eid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var strSql = "delete from Report_Stat_Config_View where eid = @eid";
                var parameters = new SqlDbParameters();
                parameters.Add("@eid", eid);
                dbContext.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// Changes only the order and visibility of one panel, found by config.eid and statname.
        /// Returns the affected row count, which is 0 when that panel has no stored row yet.
        /// </summary>
        public int UpdateStatViewConfig(StatViewConfig config)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = "update Report_Stat_Config_View set statindex=@statindex,statvisible=@statvisible where EID=@EID and statname=@statname";
                var parameters = new SqlDbParameters();
                parameters.Add("@eid", config.eid);
                parameters.Add("@statname", config.statname);
                parameters.Add("@statindex", config.statindex);
                parameters.Add("@statvisible", config.statvisible);
                return dbContext.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// Writes SessionManager.EID whatever config.eid holds; allowconfig is not part of the
        /// statement, so it is left to the table's default.
        /// </summary>
        public int InsertStatViewConfig(StatViewConfig config)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"INSERT INTO Report_Stat_Config_View(statindex,statname,statdisplayname,statvisible,EID) values (@statindex,@statname,@statdisplayname,@statvisible,@EID)";

                var parameters = new SqlDbParameters();
                parameters.Add("@eid", SessionManager.EID);
                parameters.Add("@statindex", config.statindex);
                parameters.Add("@statvisible", config.statvisible);
                parameters.Add("@statname", config.statname);
                parameters.Add("@statdisplayname", config.statdisplayname);
                parameters.Add("@statvisible", config.statvisible);
                return dbContext.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// Returns the first matching row, or the type's default when eid has no client-sale
        /// settings yet.
        /// </summary>
        public ClientSaleConfig GetClientSaleConfig(int eid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = "select * from Report_Stat_Config_ClientSale where eid = @eid";
                var parameters = new SqlDbParameters();
                parameters.Add("@eid", eid);
                return dbContext.QueryFirstOrDefault<ClientSaleConfig>(strSql, parameters);
            }
        }

        /// <summary>
        /// Overwrites every client-sale chart setting for config.eid, including the date range, and
        /// returns the affected row count.
        /// </summary>
        public int UpdateClientSaleConfig(ClientSaleConfig config)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"update Report_Stat_Config_ClientSale set searchtime=@searchtime,yaxis=@yaxis,charttype=@charttype,chartwidth=@chartwidth,topnum=@topnum,startdate=@startdate,enddate=@enddate where EID=@EID";

                var parameters = new SqlDbParameters();
                parameters.Add("@eid", config.eid);
                parameters.Add("@searchtime", config.searchtime);
                parameters.Add("@yaxis", config.yaxis);
                parameters.Add("@charttype", config.charttype);
                parameters.Add("@chartwidth", config.chartwidth);
                parameters.Add("@topnum", config.topnum);
                // A null or empty date is stored as an empty string; any other value must parse
                // with DateTime.Parse, which throws FormatException otherwise. It is then
                // rewritten as four-digit year, two-digit month and day, dropping any time part.
                parameters.Add("@startdate", string.IsNullOrEmpty(config.startdate) ? "" : DateTime.Parse(config.startdate).ToString("yyyy-MM-dd"));
                parameters.Add("@enddate", string.IsNullOrEmpty(config.enddate) ? "" : DateTime.Parse(config.enddate).ToString("yyyy-MM-dd"));
                return dbContext.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// Same columns and date handling as the update, but the row always belongs to
        /// SessionManager.EID.
        /// </summary>
        public int InsertClientSaleConfig(ClientSaleConfig config)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"INSERT INTO Report_Stat_Config_ClientSale(searchtime,yaxis,charttype,chartwidth,topnum,EID,startdate,enddate) values (@searchtime,@yaxis,@charttype,@chartwidth,@topnum,@EID,@startdate,@enddate)";

                var parameters = new SqlDbParameters();
                parameters.Add("@eid", SessionManager.EID);
                parameters.Add("@searchtime", config.searchtime);
                parameters.Add("@yaxis", config.yaxis);
                parameters.Add("@charttype", config.charttype);
                parameters.Add("@chartwidth", config.chartwidth);
                parameters.Add("@topnum", config.topnum);
                parameters.Add("@startdate", string.IsNullOrEmpty(config.startdate) ? "" : DateTime.Parse(config.startdate).ToString("yyyy-MM-dd"));
                parameters.Add("@enddate", string.IsNullOrEmpty(config.enddate) ? "" : DateTime.Parse(config.enddate).ToString("yyyy-MM-dd"));
                return dbContext.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// Lists the y-axis choices for the client-sale chart. Quantity is always offered; amount
        /// options need the sale-price permission, and which extra amounts appear depends on
        /// Gridtype.
        /// </summary>
        public List<Yaxis> GetClientSaleYaxisSource()
        {
            List<Yaxis> yaxisSource = new List<Yaxis>();
            yaxisSource.Add(new Yaxis { DataText = "数量", DataValue = "qty" });
            if (LimitSetting.LIMIT_CHECKSALEPRICE)
            {
                yaxisSource.Add(new Yaxis { DataText = "金额", DataValue = "total" });
                // Gridtype 2 adds the discounted amount, 1 adds the tax-inclusive amount, and 4
                // adds both; any other value offers only the plain amount. Since Gridtype holds
                // one value, at most one of these branches runs.
                if (UserConfigSetting.Gridtype == 2)
                {
                    yaxisSource.Add(new Yaxis { DataText = "折后金额", DataValue = "discounttotal" });
                }
                if (UserConfigSetting.Gridtype == 1)
                {
                    yaxisSource.Add(new Yaxis { DataText = "含税金额", DataValue = "taxtotal" });
                }
                if (UserConfigSetting.Gridtype == 4)
                {
                    yaxisSource.Add(new Yaxis { DataText = "折后金额", DataValue = "discounttotal" });
                    yaxisSource.Add(new Yaxis { DataText = "含税金额", DataValue = "taxtotal" });
                }
                // Profit is nested inside the sale-price check, so it needs both permissions. For
                // example, Gridtype 4 with both permissions yields five entries: qty, total,
                // discounttotal, taxtotal, profits.
                if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    yaxisSource.Add(new Yaxis { DataText = "毛利", DataValue = "profits" });
                }
            }
            return yaxisSource;
        }

        /// <summary>
        /// Lists the y-axis choices for the wholesale chart, where config.totaltype selects exactly
        /// one amount field instead of Gridtype. config must be non-null whenever the sale-price
        /// permission is on, because totaltype is read there.
        /// </summary>
        public List<Yaxis> GetWholeSaleYaxisSource(WholeSaleConfig config)
        {
            List<Yaxis> yaxisSource = new List<Yaxis>();
            yaxisSource.Add(new Yaxis { DataText = "数量", DataValue = "qty" });
            if (LimitSetting.LIMIT_CHECKSALEPRICE)
            {
                // A totaltype matching none of the three values adds no amount entry, so with both
                // permissions "taxtotal" yields qty, taxtotal, profits, clients, bills.
                if (config.totaltype == "total")
                {
                    yaxisSource.Add(new Yaxis { DataText = "金额", DataValue = "total" });
                }
                if (config.totaltype == "discounttotal")
                {
                    yaxisSource.Add(new Yaxis { DataText = "折后金额", DataValue = "discounttotal" });
                }
                if (config.totaltype == "taxtotal")
                {
                    yaxisSource.Add(new Yaxis { DataText = "含税金额", DataValue = "taxtotal" });
                }
                if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    yaxisSource.Add(new Yaxis { DataText = "毛利", DataValue = "profits" });
                }
            }
            // Client count and bill count are added last with no permission check, so every user
            // has at least three choices.
            yaxisSource.Add(new Yaxis { DataText = "销售客户数", DataValue = "clients" });
            yaxisSource.Add(new Yaxis { DataText = "销售客单数", DataValue = "bills" });
            return yaxisSource;
        }

        /// <summary>
        /// The stock chart's amount option depends on the cost-price permission, not the sale-price
        /// one used by the sales charts.
        /// </summary>
        public List<Yaxis> GetStockGOZYaxisSource()
        {
            List<Yaxis> yaxisSource = new List<Yaxis>();
            yaxisSource.Add(new Yaxis { DataText = "数量", DataValue = "qty" });
            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                yaxisSource.Add(new Yaxis { DataText = "金额", DataValue = "total" });
            }
            return yaxisSource;
        }

        /// <summary>
        /// Lists the amount types that feed WholeSaleConfig.totaltype, based only on Gridtype and
        /// with no permission check. The plain total always comes first; Gridtype 4 gives three
        /// entries, 2 or 1 give two, and any other value gives one.
        /// </summary>
        public List<Yaxis> GetTotalTypeList()
        {
            List<Yaxis> result = new List<Yaxis>();
            result.Add(new Yaxis
            {
                DataText = "销售金额",
                DataValue = "total"
            });
            if (UserConfigSetting.Gridtype == 4)
            {
                result.Add(new Yaxis
                {
                    DataText = "销售折后金额",
                    DataValue = "discounttotal"
                });
                result.Add(new Yaxis
                {
                    DataText = "销售含税金额",
                    DataValue = "taxtotal"
                });
            }
            else if (UserConfigSetting.Gridtype == 2)
            {
                result.Add(new Yaxis
                {
                    DataText = "销售折后金额",
                    DataValue = "discounttotal"
                });
            }
            else if (UserConfigSetting.Gridtype == 1)
            {
                result.Add(new Yaxis
                {
                    DataText = "销售含税金额",
                    DataValue = "taxtotal"
                });
            }
            return result;
        }

        /// <summary>
        /// Returns the first matching row, or the type's default when eid has no wholesale settings
        /// yet.
        /// </summary>
        public WholeSaleConfig GetWholeSaleConfig(int eid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = "select * from Report_Stat_Config_WholeSale where eid = @eid";
                var parameters = new SqlDbParameters();
                parameters.Add("@eid", eid);
                return dbContext.QueryFirstOrDefault<WholeSaleConfig>(strSql, parameters);
            }
        }

        /// <summary>
        /// Updates only the search time, y-axis, chart type and width for config.eid; totaltype is
        /// not in the statement and keeps its stored value.
        /// </summary>
        public int UpdateWholeSaleConfig(WholeSaleConfig config)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"update Report_Stat_Config_WholeSale set searchtime=@searchtime,yaxis=@yaxis,charttype=@charttype,chartwidth=@chartwidth where EID=@EID";

                var parameters = new SqlDbParameters();
                parameters.Add("@eid", config.eid);
                parameters.Add("@searchtime", config.searchtime);
                parameters.Add("@yaxis", config.yaxis);
                parameters.Add("@charttype", config.charttype);
                parameters.Add("@chartwidth", config.chartwidth);
                return dbContext.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// Writes the same four settings for SessionManager.EID and ignores config.eid.
        /// </summary>
        public int InsertWholeSaleConfig(WholeSaleConfig config)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"INSERT INTO Report_Stat_Config_WholeSale(searchtime,yaxis,charttype,chartwidth,EID) values (@searchtime,@yaxis,@charttype,@chartwidth,@EID)";

                var parameters = new SqlDbParameters();
                parameters.Add("@eid", SessionManager.EID);
                parameters.Add("@searchtime", config.searchtime);
                parameters.Add("@yaxis", config.yaxis);
                parameters.Add("@charttype", config.charttype);
                parameters.Add("@chartwidth", config.chartwidth);
                return dbContext.Execute(strSql, parameters);
            }
        }


        /// <summary>
        /// Returns the first matching row, or the type's default when eid has no AR settings yet.
        /// </summary>
        public ARConfig GetARConfig(int eid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = "select * from Report_Stat_Config_AR where eid = @eid";
                var parameters = new SqlDbParameters();
                parameters.Add("@eid", eid);
                return dbContext.QueryFirstOrDefault<ARConfig>(strSql, parameters);
            }
        }

        /// <summary>
        /// Like the wholesale update, plus topnum, matched by config.eid.
        /// </summary>
        public int UpdateARConfig(ARConfig config)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"update Report_Stat_Config_AR set searchtime=@searchtime,yaxis=@yaxis,charttype=@charttype,chartwidth=@chartwidth,topnum=@topnum where EID=@EID";

                var parameters = new SqlDbParameters();
                parameters.Add("@eid", config.eid);
                parameters.Add("@searchtime", config.searchtime);
                parameters.Add("@yaxis", config.yaxis);
                parameters.Add("@charttype", config.charttype);
                parameters.Add("@chartwidth", config.chartwidth);
                parameters.Add("@topnum", config.topnum);

                return dbContext.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// Inserts the AR settings, including topnum, under SessionManager.EID.
        /// </summary>
        public int InsertARConfig(ARConfig config)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"INSERT INTO Report_Stat_Config_AR(searchtime,yaxis,charttype,chartwidth,topnum,EID) values (@searchtime,@yaxis,@charttype,@chartwidth,@topnum,@EID)";

                var parameters = new SqlDbParameters();
                parameters.Add("@eid", SessionManager.EID);
                parameters.Add("@searchtime", config.searchtime);
                parameters.Add("@yaxis", config.yaxis);
                parameters.Add("@charttype", config.charttype);
                parameters.Add("@chartwidth", config.chartwidth);
                parameters.Add("@topnum", config.topnum);
                return dbContext.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// Returns the first matching row, or the type's default when eid has no stock settings
        /// yet.
        /// </summary>
        public StockGOZConfig GetStockGOZConfig(int eid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = "select * from Report_Stat_Config_StockGOZ where eid = @eid";
                var parameters = new SqlDbParameters();
                parameters.Add("@eid", eid);
                return dbContext.QueryFirstOrDefault<StockGOZConfig>(strSql, parameters);
            }
        }

        /// <summary>
        /// The stock chart also stores an x-axis choice besides the y-axis and topnum, matched by
        /// config.eid.
        /// </summary>
        public int UpdateStockGOZConfig(StockGOZConfig config)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"update Report_Stat_Config_StockGOZ set searchtime=@searchtime,yaxis=@yaxis,xaxis=@xaxis,charttype=@charttype,chartwidth=@chartwidth,topnum=@topnum where EID=@EID";

                var parameters = new SqlDbParameters();
                parameters.Add("@eid", config.eid);
                parameters.Add("@searchtime", config.searchtime);
                parameters.Add("@yaxis", config.yaxis);
                parameters.Add("@xaxis", config.xaxis);
                parameters.Add("@charttype", config.charttype);
                parameters.Add("@chartwidth", config.chartwidth);
                parameters.Add("@topnum", config.topnum);

                return dbContext.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// Inserts the stock settings, including xaxis and topnum, under SessionManager.EID.
        /// </summary>
        public int InsertStockGOZConfig(StockGOZConfig config)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"INSERT INTO Report_Stat_Config_StockGOZ(searchtime,yaxis,xaxis,charttype,chartwidth,topnum,EID) values (@searchtime,@yaxis,@xaxis,@charttype,@chartwidth,@topnum,@EID)";

                var parameters = new SqlDbParameters();
                parameters.Add("@eid", SessionManager.EID);
                parameters.Add("@searchtime", config.searchtime);
                parameters.Add("@yaxis", config.yaxis);
                parameters.Add("@xaxis", config.xaxis);
                parameters.Add("@charttype", config.charttype);
                parameters.Add("@chartwidth", config.chartwidth);
                parameters.Add("@topnum", config.topnum);
                return dbContext.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// Returns the first matching row, or the type's default when eid has no cash-bank settings
        /// yet.
        /// </summary>
        public CashBankConfig GetCashBankConfig(int eid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = "select * from Report_Stat_Config_CashBank where eid = @eid";
                var parameters = new SqlDbParameters();
                parameters.Add("@eid", eid);
                return dbContext.QueryFirstOrDefault<CashBankConfig>(strSql, parameters);
            }
        }

        /// <summary>
        /// The cash-bank chart stores no axis or topnum; only search time, chart type and width
        /// change, matched by config.eid.
        /// </summary>
        public int UpdateCashBankConfig(CashBankConfig config)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"update Report_Stat_Config_CashBank set searchtime=@searchtime,charttype=@charttype,chartwidth=@chartwidth where EID=@EID";

                var parameters = new SqlDbParameters();
                parameters.Add("@eid", config.eid);
                parameters.Add("@searchtime", config.searchtime);
                parameters.Add("@charttype", config.charttype);
                parameters.Add("@chartwidth", config.chartwidth);

                return dbContext.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// Inserts the three cash-bank settings under SessionManager.EID.
        /// </summary>
        public int InsertCashBankConfig(CashBankConfig config)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"INSERT INTO Report_Stat_Config_CashBank(searchtime,charttype,chartwidth,EID) values (@searchtime,@charttype,@chartwidth,@EID)";

                var parameters = new SqlDbParameters();
                parameters.Add("@eid", SessionManager.EID);
                parameters.Add("@searchtime", config.searchtime);
                parameters.Add("@charttype", config.charttype);
                parameters.Add("@chartwidth", config.chartwidth);
                return dbContext.Execute(strSql, parameters);
            }
        }

        /// <summary>
        /// Rows stored under EID 0 act as the shared template ordered by statindex;
        /// GetStatViewConfig falls back to them when an EID has none of its own.
        /// </summary>
        public List<StatViewConfig> GetDefaultStatViewConfig()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = "select * from report_stat_config_view where eid = 0 order by statindex asc ";
                return dbContext.Query<StatViewConfig>(strSql).ToList();
            }
        }

        public void RefreshAutoShow(int autoshow)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@eid", SessionManager.EID);
                var strSql = "delete from report_stat_config where eid = @eid";
                dbContext.Execute(strSql, parameters);

                strSql = "insert into report_stat_config(autoshow,eid) values (@autoshow, @eid) ";
                parameters.Add("@autoshow", autoshow);
                dbContext.Execute(strSql, parameters);

            }
        }

        /// <summary>
        /// Returns 1 or 0. A user without any of the five panel permissions always gets 0;
        /// otherwise the stored flag for SessionManager.EID decides, and with no stored row admins
        /// get 1 and others 0.
        /// </summary>
        public int GetAutoShow(int eid)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Same five permission flags that filter panels in GetStatViewConfig: if every
                // panel would be hidden, auto-show is off whatever is stored.
                if (!LimitSetting.LIMIT_GOODS_SALE_STAT_SEARCH && !LimitSetting.LIMIT_CLIENT_SALE_STAT_SEARCH && !LimitSetting.LIMIT_BTYPE_RECONCILIATION_SEARCH && !LimitSetting.LIMIT_GOODS_SEARCH && !LimitSetting.LIMIT_ACCOUNT_CASHBANK_DAIRY_REPORT_SEARCH)
                {
                    return 0;
                }

                var parameters = new SqlDbParameters();
                parameters.Add("@eid", SessionManager.EID);
                var strSql = "select autoshow from report_stat_config where eid = @eid";
                var result = dbContext.Select(strSql, parameters);
                if (result.Count > 0)
                {
                    // Only the first row is read, and the column is converted to bool before being
                    // mapped to 1 or 0.
                    return result[0].GetValue<bool>("autoshow") ? 1 : 0;
                }
                else
                    return SessionManager.IsAdmin ? 1 : 0;
            }
        }

    }
}
