/*
 * Supplies bank account-type rows to a memory-backed selector. Query fetches the whole result in
 * one stored procedure call, with no page arguments, for the account id, Sid, type, filter and
 * session EID.
 */
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    using Galbenia.Web.Script;
    using Dapper;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.CommonModules.PageParam.Selectors;
    using TelriDor.Web.Core.DataProviderQuery;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using JalviTec.ORM;

    [Serializable]
    public class BankATypeSelectorDataProvider : MemoryDataProviderBase<BankATypeSelecotrPageParam>
    {
        /// <summary>
        /// Passes the session connection string source, the page parameters and a true flag to the
        /// base.
        /// </summary>
        public BankATypeSelectorDataProvider(BankATypeSelecotrPageParam pageParam) : base(DbConnection.ConnectionUtils.GetSessionConnectionString, pageParam, true)
        {
        }
        protected override DataTable Query()
        {
			var p = new SqlDbParameters();
            p.Add("@Bid", queryParams.AccountId);
            p.Add("@SID", queryParams.Sid);
            p.Add("@Type", queryParams.Type);
            p.Add("@Search", queryParams.Filter.AsEmptyIfNull());
            p.Add("@OperatorID", SessionManager.EID);

            using (var db = DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_QueryTe_BankAType", p);
            }
        }

        /// <summary>
        /// Only Filter is refreshed on a new search. AccountId, Sid and Type stay as they were
        /// given to the constructor.
        /// </summary>
        public override void SetQueryParams(BankATypeSelecotrPageParam queryParams)
        {
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }
    }
}
