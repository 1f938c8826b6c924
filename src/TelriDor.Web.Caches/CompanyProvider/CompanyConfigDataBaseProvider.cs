/*
 * Reads one company's key-value settings from the master database table FMD_CompanyConfig,
 * selected by the CompanyID of the caller's user context, and returns them as a single hash of
 * config values.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Runtime.Session;
using TelriDor.Web.Models;
using System;
using System.Linq;

namespace TelriDor.Web.Caches.CompanyProvider
{
    public class CompanyConfigDataBaseProvider : DataBaseProvider
    {
        public CompanyConfigDataBaseProvider(IDbContextFactory factory)
            : base(factory)
        {
        }
        /// <summary>
        /// Reads the company's settings from the master database; a company with no rows yields
        /// null.
        /// </summary>
        protected override object GetData(IUserContext tenantIdInfo)
        {
            IHashObject result = new HashObject();
            using (var db = dbFactory.CreateFxMaster())
            {
                var dbParameter = new SqlDbParameters();
                dbParameter.Add("@CompanyID", tenantIdInfo.CompanyID);
                // The company id is bound as a parameter; every column is selected, though only
                // configkey and configvalue are read.
                var dataSource = db.Select($@"select * from FMD_CompanyConfig where companyID=@CompanyID;", dbParameter);
                // A null result from Select is handled the same as an empty one.
                if (dataSource == null || dataSource.Count == 0) return null;

                if (dataSource.Count <= 0) return null;

                dataSource.ToList().ForEach(item =>
                {
                    // Keys are trimmed and keep their case; blank keys are dropped.
                    string configkey = item["configkey"].ToString().Trim();
                    if (!configkey.IsNullOrWhiteSpace())
                    {
                        // Two rows whose keys match after trimming leave only the later row's
                        // value.
                        result[configkey] = item["configvalue"];
                    }
                });
                return result;
            }



        }
    }
}
