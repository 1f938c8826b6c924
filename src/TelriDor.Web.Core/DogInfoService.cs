/*
 * Reads configuration and usage figures from two databases. System configuration and the active
 * account count come from the context made by CreateFxMaster; Sys_SysData entries and login-user
 * counts come from the context made by Create. Each public method opens its own context, runs one
 * query and disposes it before returning. Results come back as a hash keyed by lower-cased,
 * trimmed names taken from the rows, and a later row overwrites an earlier one under the same key.
 */
using Galbenia.Dependency;
using Galbenia.Logging;
using Galbenia.Web;
using Galbenia.Web.ApplicationConfig;
using Galbenia.Web.Caches;
using Galbenia.Web.Extensions;
using Galbenia.Web.Script;
using Galbenia.Web.Utils;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks;
using Microsoft.SqlServer.Server;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace TelriDor.Web.Core
{
    /// <summary>
    /// 查狗
    /// </summary>
    public class DogInfoService : IDogInfoService, ITransientDependency
    {
        private readonly IDbContextFactory factory;
        /// <summary>
        /// 查狗实现
        /// </summary>
        public DogInfoService(IDbContextFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// 获取当前账套的账号数
        /// </summary>
        public int GetAccountCount()
        {
            using (var fxDB = factory.CreateFxMaster())
            {
                // Passing "accountnumber" adds the count query; the value arrives as text and is
                // read back as an int, e.g. "12" gives 12.
                var result = GetFxMaseterConfig(fxDB, "accountnumber");
                var count = result.GetValue<int>("accountnumber");
                return count;
            }
        }

        /// <summary>
        /// 获取账套配置信息
        /// </summary>
        public IHashObject GetFxMaseterConfig(params string[] getKey)
        {
            using (var fxDB = factory.CreateFxMaster())
            {
                return GetFxMaseterConfig(fxDB, getKey);
            }
        }

        /// <summary>
        /// 获取账套配置信息
        /// </summary>
        private IHashObject GetFxMaseterConfig(IDbContext fxMasterDB, params string[] getKey)
        {
            StringBuilder strSql = new StringBuilder();
            // The ProductType row is selected whatever keys are asked for, so every non-empty
            // result carries producttype.
            strSql.AppendLine("SELECT 'producttype' as configkey, configvalue   FROM dbo.fmd_sysConfig where ConfigKey='ProductType'");
            //获取当前账号数
            if (Array.IndexOf(getKey, "accountnumber") >= 0)
            {
                // UNION ALL needs matching column types, so the count is cast to VARCHAR(20) to
                // line up with configvalue.
                strSql.AppendLine(@"UNION ALL
                                    SELECT 'accountnumber' as configkey, CAST(COUNT(1) as VARCHAR(20)) as configvalue FROM dbo.FMD_AccountList WHERE Actived = 1 AND Display = 1 AND ISDeleted = 0");
            }

            var rows = fxMasterDB.Select(strSql.ToString());
            // No rows gives a fresh empty hash rather than null.
            if (rows == null || rows.Count <= 0)
            {
                return new HashObject();
            }
            IHashObject keyValue = new HashObject();
            rows.ToList().ForEach(action =>
            {
                // Rows with a blank configkey are dropped, and values are kept as strings, e.g.
                // {producttype: <value>, accountnumber: "12"}.
                var key = action.GetValue<string>("configkey", "").Trim().ToLower();
                if (!string.IsNullOrWhiteSpace(key))
                {
                    keyValue[key] = action.GetValue<string>("configvalue", "");
                }
            });
            return keyValue;
        }

        /// <summary>
        /// 获取Sys_SysData 加密狗信息
        /// </summary>
        public IHashObject GetSysData()
        {
            string sql = @"SELECT subname,subvalue,subcomment 
                           FROM dbo.Sys_SysData WHERE SubName IN('ProductType','Validate','OPCounter','AccountNum','ZCFlag','DogNo','OffLine','SysValid','ZCDate','WriteDate','Company','AreaName')";

            IHashObjectList sysDataRows = new HashObjectList();
            using (IDbContext accountDb = this.factory.Create())
            {
                // A null result is replaced with an empty list, so the loop below then yields an
                // empty hash.
                sysDataRows = accountDb.Select(sql) ?? new HashObjectList();

            }

            IHashObject row = new HashObject();
            sysDataRows.ToList().ForEach(rows =>
            {
                var subName = rows.GetValue<string>("subname", "").ToLower().Trim();
                if (!string.IsNullOrWhiteSpace(subName))
                {
                    // For sysvalid the subcomment column is kept instead of subvalue; every other
                    // name listed in the query maps to its subvalue.
                    if (subName.ToLower().Trim().Equals("sysvalid"))
                    {
                        row["sysvalid"] = rows.GetValue<string>("subcomment");
                    }
                    else
                    {
                        row[subName] = rows.GetValue<string>("subvalue");
                    }
                }
            });
            return row;


        }

        /// <summary>
        /// 获得Sys_SysData 中加密狗所有信息
        /// </summary>
        public IHashObject GetAllSysData()
        {
            string sql = @"SELECT subname,subvalue,subcomment FROM dbo.Sys_SysData";
            IHashObjectList rows = new HashObjectList();
            using (IDbContext accountDb = this.factory.Create())
            {
                rows = accountDb.Select(sql) ?? new HashObjectList();
            }
            IHashObject keyValue = new HashObject();

            rows.ToList().ForEach(action => {

                // Same sysvalid rule as GetSysData, applied to every row of Sys_SysData rather
                // than a fixed list of names.
                var sysValid = new[] { "sysvalid" };

                var key = action.GetValue<string>("subname", "").ToString().Trim().ToLower();
                if (!string.IsNullOrWhiteSpace(key) && Array.IndexOf(sysValid, key) >= 0)
                {
                    keyValue[key] = action.GetValue<string>("subcomment", "");
                }
                else
                {
                    keyValue[key] = action.GetValue<string>("subvalue", "");
                }

            });

            return keyValue;
        }

        /// <summary>
        /// 获取所有用户数
        /// </summary>
        public IHashObject GetUserCount()
        {

            // The private overload takes an open context, so the query runs on whatever context
            // the caller already holds.
            using (var accountDB = factory.Create())
            {
               return GetUserCount(accountDB);
            }
           
        }

        /// <summary>
        /// 获取所有用户数
        /// </summary>
        private IHashObject GetUserCount(IDbContext accountDB)
        {


            // Two counts come back in one round trip: erp counts non-system users with isErp = 1,
            // and wltapp counts every user with isApp = 1, so one user can count in both.
            var sql = $@" SELECT 'erp' as userkey,COUNT(1) AS rcount FROM dbo.Sys_Loginuser WHERE IsSys=0 AND isErp=1
                            UNION ALL
                            SELECT 'wltapp' as userkey, COUNT(1) AS rcount FROM dbo.Sys_Loginuser WHERE  isApp = 1";
            IHashObject keyValue = new HashObject();
            accountDB.Select(sql).ToList().ForEach(item =>
               {
                   var userKey = item.GetValue<string>("userkey", "").ToString().Trim().ToLower();
                   // Counts are stored as int here, unlike the string values of the other methods.
                   keyValue[userKey] = item.GetValue<int>("rcount", 0);
               });

            return keyValue;


        }

        /// <summary>
        /// 【暂时无用】获取加密方式
        /// </summary>
        public IHashObject GetLocalhostDogInfo()
        {

            // Returns an empty hash without touching either database.
            return new HashObject();
        }
    }
}
