/*
 * Runs the btype stored procedures against one connection string: either the full list for the
 * account value and image root given at construction, or the first row for a single numeric id.
 */
using TelriDor.DbConnection;
using System;

namespace TelriDor.Web.Config.BaseInfoCache.Btype
{
    public class BtypeBaseInfoCacheDataProvider : IBaseInfoCacheDataProvider
    {
        protected readonly string connectionString;
        protected readonly string accountId;
        protected readonly string goodsimg;

        public BtypeBaseInfoCacheDataProvider(string connectionString, string accountId, string goodsimg)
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
                return context.Select("GP_Cache_BtypeBaseInfo", parameters);
            }
        }

        public object CacheBaseInfo(string key)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // The key is parsed with Convert.ToInt32, so a non-numeric key throws FormatException
            // before any query runs.
            parameters.Add("@BID", Convert.ToInt32(key));
            // The account comes from the current session, not from the constructor value, so
            // single-row reads follow the logged-in account.
            parameters.Add("@AccountID", SessionManager.AccountId());
            parameters.Add("@RootUrl", goodsimg);

            using (var context = new DbContext(connectionString))
            {
                return context.SelectFirstRow("GP_Cache_BtypeBaseInfoById", parameters);
            }
        }
    }
}
