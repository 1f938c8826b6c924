/*
 * Backs a dashboard of precomputed statistics. Initialize fills the page Context with five data
 * sets (wholesale, client sale, StockGOZ, AR, cash/bank), the auto-show flag and two display
 * flags, each scoped to the session's EID. Ajax web methods let the client read chart settings,
 * change a single setting, rebuild one or all sets through StatPreData and get fresh rows back,
 * and query client sales for any date range. Each per-column update writes one column of a
 * Report_Stat_Config_* row keyed by EID. When nothing is updated, it falls back to inserting a new
 * config object holding just that setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System.Data;
using TelriDor.DbConnection;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core;
using TelriDor.Web.CoreModules.UI.ManageDataCenter.ChartConfig;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.StatPreData;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.ManageDataCenter
{
    public class ManageDataCenter : TelriDor.Web.Core.Pages.ParamsPagerController
    {
        /// <summary>
        /// The five readers run one after another, each on its own database context. An exception
        /// in any of them propagates before the later Context keys are set.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["WholeSaleData"] = GetWholeSaleData();
            Context["ClientSaleData"] = GetClientSaleData();
            Context["StockGOZData"] = GetStockGOZData();
            Context["ARData"] = GetARData();
            Context["CashBankData"] = GetCashBankData();
            ChartConfigService config = new ChartConfigService();
            // autoshow is true only when the stored value is exactly 1; any other number,
            // including 0, gives false.
            Context["autoshow"] = config.GetAutoShow(SessionManager.EID) == 1;

            // Both flags read the showfull parameter, and showsingle also needs a non-empty chart
            // parameter. Example: showfull=1 with no chart gives showfull true and showsingle
            // false; showfull=0 with chart set gives both false.
            Context["showfull"] = pageParams.GetValue<string>("showfull") == "1";
            Context["showsingle"] = pageParams.GetValue<string>("showfull") == "1"&&!string.IsNullOrEmpty(pageParams.GetValue<string>("chart"));
        }

        

        [WebMethod]
        public IHashObject GetItems()
        {
            return null;
        }

        public IHashObjectList GetWholeSaleData()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@operateid", SessionManager.EID);
                string sql = @"select * from Report_Stat_Pre_WholeSale where eid=@operateid";
                return dbContext.Select(sql, paras);
            }
        }

        public IHashObjectList GetClientSaleData()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@operateid", SessionManager.EID);
                // The inner join drops sale rows whose dealbid has no matching Bas_BType row, even
                // when every business type is allowed.
                string sql = @"select * from Report_Stat_Pre_ClientSale r inner join Bas_BType b on r.dealbid = b.BID where r.eid=@operateid ";

                // /* 只统计客户 */
                if (UserConfigSetting.BtypeAll == false)
                {
                    // Appended after the WHERE clause, so it begins with "and". The surrounding
                    // spaces keep it from running into the preceding text.
                    sql += " and b.IsClient = 1 ";
                }
                return dbContext.Select(sql, paras);
            }

        }


        public IHashObjectList GetStockGOZData()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                
                var paras = new SqlDbParameters();
                paras.Add("@operateid", SessionManager.EID);
                string sql = @"select s.* from Report_Stat_Pre_StockGOZ s ";
                sql += " where eid=@operateid ";

                return dbContext.Select(sql, paras);
            }
        }


        public IHashObjectList GetARData()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                //新版本数据初始化;
                string initstr = @"IF NOT EXISTS(SELECT TOP 1 1 FROM SysColumns WHERE ID=OBJECT_ID(N'dbo.Report_Stat_Pre_AR',N'U') AND Name='EID')
                            BEGIN
	                            ALTER TABLE dbo.Report_Stat_Pre_AR 
	                            ADD EID INT NOT NULL DEFAULT (0) 	
                            END";
                // This schema check runs on every call, before the read. It adds EID, with default
                // 0, to Report_Stat_Pre_AR when the column is absent, so the eid filter below has
                // a column to bind to. Rows stored before the column existed get EID 0 and so
                // appear only for EID 0. The scalar result is ignored.
                dbContext.ExecuteScalar<int>(initstr);


                var paras = new SqlDbParameters();
                paras.Add("@operateid", SessionManager.EID);
                string sql = @"select s.* from Report_Stat_Pre_AR s ";
                sql += " where  eid = @operateid ";
                return dbContext.Select(sql, paras);
            }
        }

        public IHashObjectList GetCashBankData()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@operateid", SessionManager.EID);
                string sql = @"select * from Report_Stat_Pre_CashBank where eid=@operateid";
                return dbContext.Select(sql, paras);
            }
        }

        /// <summary>
        /// Turns a client-supplied column name into a bracketed SQL Server identifier, doubling
        /// each ] so it stays part of the name; null becomes []. Example: a]b becomes [a]]b].
        /// </summary>
        private static string QuoteColumn(string column)
        {
            return "[" + (column ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Upserts a single setting. The UPDATE touches only the current EID's row. If it reports
        /// zero rows, a new ClientSaleConfig is built with just eid and the named property set,
        /// then inserted. A column equal to eid after trimming, in any letter case, is ignored, so
        /// the key column is never rewritten.
        /// </summary>
        [WebMethod]
        public void UpdateClientSaleConfig(string column, string value)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                if (string.Equals((column ?? "").Trim(), "eid", StringComparison.OrdinalIgnoreCase))
                    return;
                string sql = @"update Report_Stat_Config_ClientSale set " + QuoteColumn(column) + " = @value where eid=@eid";
                var paras = new SqlDbParameters();
                // A null value is written as an empty string on the update path. The insert path
                // below hands value to SetPropertyValue as received.
                paras.Add("@value", value ?? "");
                paras.Add("@eid", SessionManager.EID);
                if (dbContext.Execute(sql, paras) <= 0)
                {
                    var clientSaleConfig = new ClientSaleConfig();
                    clientSaleConfig.eid = SessionManager.EID;
                    clientSaleConfig.SetPropertyValue(column, value);
                    var service = new ChartConfigService();
                    service.InsertClientSaleConfig(clientSaleConfig);
                }
            }
        }

        /// <summary>
        /// Same upsert as UpdateClientSaleConfig against Report_Stat_Config_WholeSale, with one
        /// extra step on the insert path for the total column.
        /// </summary>
        [WebMethod]
        public void UpdateWholeSaleConfig(string column, string value)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                if (string.Equals((column ?? "").Trim(), "eid", StringComparison.OrdinalIgnoreCase))
                    return;
                string sql = @"update Report_Stat_Config_WholeSale set " + QuoteColumn(column) + " = @value where eid=@eid";
                var paras = new SqlDbParameters();
                paras.Add("@value", value ?? "");
                paras.Add("@eid", SessionManager.EID);
                if (dbContext.Execute(sql, paras) <= 0)
                {
                    var config = new WholeSaleConfig();
                    config.eid = SessionManager.EID;
                    config.SetPropertyValue(column, value);

                    //涉及到y轴，改变一并改变
                    if (column == "total")
                    {
                        List<string> yaxis = config.yaxis.Split(',').AsList();
                        int index = yaxis.FindIndex(item => { return item.Contains("total"); });
                        if (index >= 0)
                            yaxis[index] = value;
                        config.yaxis = string.Join(",", yaxis);
                    }
                    var service = new ChartConfigService();
                    service.InsertWholeSaleConfig(config);
                }
            }
        } 

        /// <summary>
        /// Same update-then-insert pattern against Report_Stat_Config_AR, inserting an ARConfig
        /// when no row was updated.
        /// </summary>
        [WebMethod]
        public void UpdateARConfig(string column, string value)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                if (string.Equals((column ?? "").Trim(), "eid", StringComparison.OrdinalIgnoreCase))
                    return;
                string sql = @"update Report_Stat_Config_AR set " + QuoteColumn(column) + " = @value where eid=@eid";
                var paras = new SqlDbParameters();
                paras.Add("@value", value ?? "");
                paras.Add("@eid", SessionManager.EID);
                if (dbContext.Execute(sql, paras) <= 0)
                {
                    var config = new ARConfig();
                    config.eid = SessionManager.EID;
                    config.SetPropertyValue(column, value);
                    var service = new ChartConfigService();
                    service.InsertARConfig(config);
                }
            }
        }

        /// <summary>
        /// Same update-then-insert pattern against Report_Stat_Config_StockGOZ, inserting a
        /// StockGOZConfig when no row was updated.
        /// </summary>
        [WebMethod]
        public void UpdateStockGOZConfig(string column, string value)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                if (string.Equals((column ?? "").Trim(), "eid", StringComparison.OrdinalIgnoreCase))
                    return;
                string sql = @"update Report_Stat_Config_StockGOZ set " + QuoteColumn(column) + " = @value where eid=@eid";
                var paras = new SqlDbParameters();
                paras.Add("@value", value ?? "");
                paras.Add("@eid", SessionManager.EID);
                if (dbContext.Execute(sql, paras) <= 0)
                {
                    var config = new StockGOZConfig();
                    config.eid = SessionManager.EID;
                    config.SetPropertyValue(column, value);
                    var service = new ChartConfigService();
                    service.InsertStockGOZConfig(config);
                }
            }
        }

        /// <summary>
        /// Same update-then-insert pattern against Report_Stat_Config_CashBank, inserting a
        /// CashBankConfig when no row was updated.
        /// </summary>
        [WebMethod]
        public void UpdateCashBankConfig(string column, string value)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                if (string.Equals((column ?? "").Trim(), "eid", StringComparison.OrdinalIgnoreCase))
                    return;
                string sql = @"update Report_Stat_Config_CashBank set " + QuoteColumn(column) + " = @value where eid=@eid";
                var paras = new SqlDbParameters();
                paras.Add("@value", value ?? "");
                paras.Add("@eid", SessionManager.EID);
                if (dbContext.Execute(sql, paras) <= 0)
                {
                    var config = new CashBankConfig();
                    config.eid = SessionManager.EID;
                    config.SetPropertyValue(column, value);
                    var service = new ChartConfigService();
                    service.InsertCashBankConfig(config);
                }
            }
        }


        /// <summary>
        /// Each Get*Config method returns the stored settings for the session EID straight from
        /// ChartConfigService. Unlike the ChartConfig pages, none of them substitutes a default
        /// object when the service returns null.
        /// </summary>
        [WebMethod]
        [NeedSyncProxy]
        public ClientSaleConfig GetClientSaleConfig()
        {
            var service = new ChartConfigService();
            return service.GetClientSaleConfig(SessionManager.EID);
        }

        [WebMethod]
        [NeedSyncProxy]
        public WholeSaleConfig GetWholeSaleConfig()
        {
            var service = new ChartConfigService();
            return service.GetWholeSaleConfig(SessionManager.EID);
        }

        [WebMethod]
        [NeedSyncProxy]
        public ARConfig GetARConfig()
        {
            var service = new ChartConfigService();
            return service.GetARConfig(SessionManager.EID);
        }

        [WebMethod]
        [NeedSyncProxy]
        public StockGOZConfig GetStockGOZConfig()
        {
            var service = new ChartConfigService();
            return service.GetStockGOZConfig(SessionManager.EID);
        }

        [WebMethod]
        [NeedSyncProxy]
        public CashBankConfig GetCashBankConfig()
        {
            var service = new ChartConfigService();
            return service.GetCashBankConfig(SessionManager.EID);
        }

        /// <summary>
        /// Reads view settings for the session EID.
        /// </summary>
        [WebMethod]
        public List<StatViewConfig> GetStatViewConfig()
        {
            var service = new ChartConfigService();
            return service.GetStatViewConfig(SessionManager.EID);
        }

        /// <summary>
        /// Hands the list to ChartViewConfig as received and returns its result; no EID is set on
        /// the entries here.
        /// </summary>
        [WebMethod]
        public int SaveViewConfig(List<StatViewConfig> configlist)
        {
            var service = new ChartViewConfig();
            return service.SaveConfig(configlist);
        }

        /// <summary>
        /// Rebuilds all five precomputed sets, in a fixed order, through StatPreData on the user
        /// connection string. The two sale builders get an empty y argument. No data is returned,
        /// so reloading is left to the caller.
        /// </summary>
        [WebMethod]
        public void RedoPreDataAll()
        {
            var service = new StatPreData(SessionManager.UserConnectionString);
            service.WholeSaleDataPre("", SessionManager.EID);
            service.ClientSaleDataPre("", SessionManager.EID);
            service.ARDataPre(SessionManager.EID);
            service.StockGOZDataPre(SessionManager.EID);
            service.CashBankDataPre(SessionManager.EID);
        }

        /// <summary>
        /// Each single rebuild first runs its builder on SessionManager.UserConnectionString. It
        /// then re-reads through the factory context, so the response carries the rebuilt rows in
        /// one round trip. y goes to the builder unchanged.
        /// </summary>
        [WebMethod]
        public IHashObjectList RedoPreDataWholeSale(string y)
        {
            var service = new StatPreData(SessionManager.UserConnectionString);
            service.WholeSaleDataPre(y, SessionManager.EID);
            return GetWholeSaleData();
        }

        [WebMethod]
        public IHashObjectList RedoPreDataClientSale(string y)
        {
            var service = new StatPreData(SessionManager.UserConnectionString);
            service.ClientSaleDataPre(y, SessionManager.EID);
            return GetClientSaleData();
        }

        [WebMethod]
        public IHashObjectList RedoPreDataAR()
        {
            var service = new StatPreData(SessionManager.UserConnectionString);
            service.ARDataPre(SessionManager.EID);
            return GetARData();
        }

        [WebMethod]
        public IHashObjectList RedoPreDataStockGOZ()
        {
            var service = new StatPreData(SessionManager.UserConnectionString);
            service.StockGOZDataPre(SessionManager.EID);
            return GetStockGOZData();
        }

        [WebMethod]
        public IHashObjectList RedoPreDataCashBank()
        {
            var service = new StatPreData(SessionManager.UserConnectionString);
            service.CashBankDataPre(SessionManager.EID);
            return GetCashBankData();
        }

        /// <summary>
        /// Passes the flag without an EID. Initialize, by contrast, reads it per EID and treats
        /// only 1 as on.
        /// </summary>
        [WebMethod]
        public void ChangeAutoShow(int autoshow)
        {
           
            var service = new ChartConfigService();
            service.RefreshAutoShow(autoshow);
            
        }

        /// <summary>
        /// Queries StatPreData directly instead of the precomputed table. Yaxis and both date
        /// strings are passed through unparsed, and no EID is supplied here.
        /// </summary>
        [WebMethod]
        public IHashObjectList GetClientSaleAnyTime(string Yaxis,string startdate,string enddate)
        {
            var  service = new StatPreData(SessionManager.UserConnectionString);
            return service.GetClientSaleAnyTime(Yaxis,startdate,enddate);
 
        }


         
    }
}
