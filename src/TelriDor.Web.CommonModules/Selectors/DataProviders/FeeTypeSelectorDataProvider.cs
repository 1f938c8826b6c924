/*
 * Looks up fee types for a selector through stored procedures, using the filter and draft flag
 * held in the page parameters. QueryExactly tries for a single exact match on the filter and hands
 * back a table only when exactly one row comes back, while Query runs the general search. Between
 * calls, SetQueryParams refreshes just the filter and the skip flag.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using System.Data.SqlClient;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class FeeTypeSelectorDataProvider : MemoryDataProviderBase<FeeTypeSelectorPageParams>
    {
        public FeeTypeSelectorDataProvider(FeeTypeSelectorPageParams queryParams) :
            base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// Returns null when the skip flag is set or the filter is null or empty. With a filter, it
        /// returns the result only if that result holds exactly one row, so zero or several matches
        /// also give null.
        /// </summary>
        protected override DataTable QueryExactly()
        {
            if (queryParams.IsSkipExactQuery)
            {
                return null;
            }
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@OperatorId", SessionManager.EID);
                parameters.Add("@Flag", 37);
                parameters.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                using (var context = this.DbContextFactory.Create())
                {
                    var dt = context.QueryDataTable("GP_ExactMatchInfoQuery", parameters,
                        commandType: CommandType.StoredProcedure);
                    if (dt.Rows.Count == 1)
                    {
                        return dt;
                    }
                }
            }

            return null;
        }
        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@Serch", queryParams.Filter.AsEmptyIfNull());
            parameters.Add("@Draft", queryParams.Draft);
            // This output parameter is seeded with 0, and its value is not read back here.
            parameters.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);

            using (var instance = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return instance.QueryDataTable("Web_QueryFeeType", parameters, commandType: CommandType.StoredProcedure);
            }

        }
       
        /// <summary>
        /// Draft is not copied, so it keeps the value given to the constructor.
        /// </summary>
        public override void SetQueryParams(FeeTypeSelectorPageParams queryParams)
        {
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.IsSkipExactQuery = queryParams.IsSkipExactQuery;
        }


    }

}
