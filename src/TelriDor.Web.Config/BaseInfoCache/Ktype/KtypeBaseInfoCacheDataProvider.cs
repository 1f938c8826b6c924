/*
 * Reads ktype rows from one connection string: every row with no parameters, or the first row for
 * a numeric id.
 */
using TelriDor.DbConnection;
using System;

namespace TelriDor.Web.Config.BaseInfoCache.Ktype
{
    public class KtypeBaseInfoCacheDataProvider : IBaseInfoCacheDataProvider
    {
        protected readonly string connectionString;

        public KtypeBaseInfoCacheDataProvider(string connectionString)
            : base()
        {
            this.connectionString = connectionString;
        }

        public object CacheAllBaseInfo()
        {
            using (var context = new DbContext(connectionString))
            {
                return context.Select("GP_Cache_KtypeBaseInfo");
            }
        }

        public object CacheBaseInfo(string key)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // Convert.ToInt32 throws FormatException on a non-numeric key; unlike the other
            // providers, no account or image root is sent.
            parameters.Add("@KID", Convert.ToInt32(key));

            using (var context = new DbContext(connectionString))
            {
                return context.SelectFirstRow("GP_Cache_KtypeBaseInfoById", parameters);
            }
        }
    }
}
