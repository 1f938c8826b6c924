/*
 * In-memory data source for the combination product set query. Query calls
 * Web_QueryCombinationProductSet with the current operator and four text filters. SetQueryParams
 * refreshes the filters and the operator id before the next query.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Combination.DataSources
{
    using Galbenia.Web.Script;
    using TelriDor.DbConnection;
    using TelriDor.Web.BasicConfigModules.Base.Combination.PageRefrences;
    using TelriDor.Web.Core.DataProviderQuery;
    using System;
    using System.Data;
    using JalviTec.ORM;

    [Serializable]
    public class CombinationProductQueryDataSource : MemoryDataProviderBase<CombinationProductQueryPageParams>
    {
        public CombinationProductQueryDataSource(CombinationProductQueryPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            // The operator id is taken from the session at construction, so the first Query
            // already runs for the logged-in operator.
            queryParams.OperatorId = SessionManager.EID;
        }


        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", this.queryParams.OperatorId);
            parameters.Add("@UserCode", this.queryParams.UserCode.AsEmptyIfNull());
            parameters.Add("@FullName", this.queryParams.FullName.AsEmptyIfNull());
            parameters.Add("@Standard", this.queryParams.Standard.AsEmptyIfNull());
            // The Commente property supplies the @Comment parameter.
            parameters.Add("@Comment", this.queryParams.Commente.AsEmptyIfNull());
            using (var db = this.DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_QueryCombinationProductSet", parameters, commandType: CommandType.StoredProcedure, buffered: true);
            }
        }

        public override void SetQueryParams(CombinationProductQueryPageParams argument)
        {
            // A null argument leaves the earlier filters and operator id unchanged.
            if (argument == null)
            {
                return;
            }
            // The operator id is read from the session again rather than from the argument, so any
            // OperatorId the argument carries is ignored.
            this.queryParams.OperatorId = SessionManager.EID;
            this.queryParams.UserCode = argument.UserCode;
            this.queryParams.FullName = argument.FullName;
            this.queryParams.Standard = argument.Standard;
            this.queryParams.Commente = argument.Commente;
        }
    }
}
