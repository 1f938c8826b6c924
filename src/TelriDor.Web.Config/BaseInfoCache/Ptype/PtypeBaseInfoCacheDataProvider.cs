/*
 * Runs the ptype stored procedures on one connection string: all rows for the constructor's
 * account value and image root, or the first row for one numeric id.
 */
using TelriDor.DbConnection;
using System;
using System.Linq;

namespace TelriDor.Web.Config.BaseInfoCache.Ptype
{
   public class PtypeBaseInfoCacheDataProvider : TelriDor.Web.Config.BaseInfoCache.IBaseInfoCacheDataProvider
   {
       protected readonly string connectionString;
       protected readonly string accountId;
       protected readonly string goodsimg;

       public PtypeBaseInfoCacheDataProvider(string connectionString, string accountId, string goodsimg)
           : base()
       {
           this.connectionString = connectionString;
           this.accountId = accountId;
           this.goodsimg = goodsimg;
       }
       public object CacheAllBaseInfo()
       {
           using (var context = new DbContext(connectionString))
           {
               SqlDbParameters parameters = new SqlDbParameters();
               parameters.Add("@AccountID", accountId);
               parameters.Add("@RootUrl", goodsimg);
               return context.Select("GP_Cache_PtypeBaseInfo", parameters);
           }
       }

       public object CacheBaseInfo(string key)
       {
           SqlDbParameters parameters = new SqlDbParameters();
           // A non-numeric key makes Convert.ToInt32 throw before the query.
           parameters.Add("@PID", Convert.ToInt32(key));
           // The account is read from the session at call time, so the stored accountId field only
           // affects the full list.
           parameters.Add("@AccountID", SessionManager.AccountId());
           parameters.Add("@RootUrl", goodsimg);
           using (var context = new DbContext(connectionString))
           {
               // Callers treat a null result as no matching row.
               return context.SelectFirstRow("GP_Cache_PtypeBaseInfoById", parameters);
           }
       }
    }
}
