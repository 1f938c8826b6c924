/*
 * Builds a tenant's user configuration map over one connection. The main query unions the
 * Sys_Userconfig rows with print settings from dbo.F_Combine_PrintConfig for codes 1 to 6 and with
 * the system currency's id and full name. Each row lands under its lower-cased name. Helpers then
 * add the account start date, the frozen date, the account types as JSON and a fixed ifstype flag.
 * Any exception in GetData, including one rethrown by a helper, is logged and makes the whole
 * result null.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Runtime.Session;
using TelriDor.Web.Models;
using System;
using System.Linq;
using VersionManager = TelriDor.Web.Caches.ClientCaches.UserClientCacheVersionManager;

namespace TelriDor.Web.Caches.UserConfig
{
    public class UserConfigDataBaseProvider : DataBaseProvider
    {

        /// <summary>
        /// The column aliases configname and value are what GetData reads. The two currency rows
        /// come from the currency marked Sysrow=1, with TOP 1 each.
        /// </summary>
        private const string SQL = @"SELECT lower( ConfigName) as configname,Value FROM Sys_Userconfig
                            UNION ALL
                            SELECT 'addstate' AS configname,dbo.F_Combine_PrintConfig(1) AS value
                            UNION ALL
                            SELECT 'savestate' AS configname,dbo.F_Combine_PrintConfig(2) AS value
                            UNION ALL
                            SELECT 'passstate' AS configname,dbo.F_Combine_PrintConfig(3) AS value
                            UNION ALL
                            SELECT 'savealert' AS configname,dbo.F_Combine_PrintConfig(4) AS value
                            UNION ALL
                            SELECT 'passalert' AS configname,dbo.F_Combine_PrintConfig(5) AS value
                            UNION ALL
                            SELECT 'printnum' AS configname,dbo.F_Combine_PrintConfig(6) AS value
                            UNION ALL
                            SELECT TOP 1 'syscid' AS configname,CAST(cid AS NVARCHAR(10))  AS value FROM ac_currency where Sysrow=1
                            UNION ALL
                            SELECT TOP 1 'syscfullname' AS configname,fullname  AS value FROM ac_currency where Sysrow=1";
        public UserConfigDataBaseProvider(IDbContextFactory factory)
            : base(factory)
        {

        }

        protected override object GetData(IUserContext tenantIdInfo)
        {

            try
            {
                HashObject setting = new HashObject();
                IHashObjectList hashObjListData = new HashObjectList();
                using (var db = dbFactory.CreateString(tenantIdInfo.DBName))
                {
                    Logger.LogWithCache($@"数据库连接,{tenantIdInfo.DBName}");
                    var allData = db.Select(SQL);
                    // A null result counts as no rows, so only the helper values are returned.
                    if (allData == null)
                    {
                        allData = new HashObjectList();
                    }
                    hashObjListData = allData;
                    if (hashObjListData.Count > 0)
                    {
                        hashObjListData.ToList().ForEach(item =>
                        {
                            // Lower-cased again in code, so unioned rows and helper keys share one
                            // case.
                            setting[item.GetValue("configname", string.Empty).ToLower()] = item["value"];
                        });
                    }
                    // Helpers run after the rows, so their keys replace any query row of the same
                    // name.
                    AppendSysstartdate(db, setting);
                    AppendFrozendate(db, setting);
                    AppendAccountType(db, setting);
                    AppendIfSType(setting);
                }
                return setting;
            }
            catch (Exception ex)
            {
                Logger.Error($"缓存读取失败，原因如下：{ex}");
                return null;
            }
        }

        /// <summary>
        /// Always false, whatever the database holds.
        /// </summary>
        private void AppendIfSType(IHashObject setting)
        {
            setting["ifstype"] = false;
        }

        /// <summary>
        /// Uses the earliest month-process start date formatted by FormatCN, or today when there is
        /// none. Errors are logged and rethrown, so GetData returns null.
        /// </summary>
        private void AppendSysstartdate(IDbContext db, IHashObject setting)
        {
            try
            {
                db.Open();
                //账套启用日期
                DateTime? startdate = db.QueryFirstOrDefault<DateTime?>(@"SELECT  TOP 1  MIN(startDate) as startdate FROM Sys_MonthProc");
                if (!startdate.HasValue)
                {
                    setting["sysstartdate"] = DateTime.Today.FormatCN();
                    return;
                }
                setting["sysstartdate"] = (startdate ?? DateTime.Today).FormatCN();
            }
            catch (Exception ex)
            {
                Logger.Error("AppendSysstartdate ERROR:", ex);
                throw ex;
            }
        }

        /// <summary>
        /// With no frozen business row, the key holds an empty string rather than a date. Errors
        /// are logged and rethrown to GetData.
        /// </summary>
        private void AppendFrozendate(IDbContext db, IHashObject setting)
        {
            try
            {
                db.Open();
                DateTime? frozendate = db.QueryFirstOrDefault<DateTime?>(@"select TOP 1  frozendate from Sys_FrozenBusiness");
                if (!frozendate.HasValue)
                {
                    setting["frozendate"] = "";
                    return;
                }
                setting["frozendate"] = (frozendate ?? DateTime.Today).FormatCN();
            }
            catch (Exception ex)
            {
                Logger.Error("AppendFrozendate ERROR:", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Stores the Code and Name rows of Sys_AccountType as a JSON string, using an empty list
        /// when the query gives null. Exceptions go straight to GetData's handler.
        /// </summary>
        private void AppendAccountType(IDbContext db, IHashObject setting)
        {
            db.Open();
            var allData = db.Select("select Code,Name from Sys_AccountType");
            if (allData == null)
            {
                allData = new HashObjectList();
            }
            var hashObjList = allData;
            setting["accounttype"] = hashObjList.ToJsonString();
        }
    }
}
