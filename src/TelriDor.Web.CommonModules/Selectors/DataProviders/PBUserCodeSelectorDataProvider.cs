/*
 * Fetches multi-code product rows for a column selector by calling Web_QueryColumnPtypeMultiCode
 * with the session operator id and the selector's bill, stock and filter values. SetQueryParams
 * has an empty body, so Query always uses the parameter object that was passed to the constructor.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.PageParam;
using System;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class PBUserCodeSelectorDataProvider : MemoryDataProviderBase<TelriDor.Web.CommonModules.PageParam.PBUserCodeColumnSelectorPageParam>
    {
        public PBUserCodeSelectorDataProvider(TelriDor.Web.CommonModules.PageParam.PBUserCodeColumnSelectorPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override System.Data.DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@BID", this.queryParams.DealBId);
            parameters.Add("@BFullName", this.queryParams.BFullName);
            parameters.Add("@PID", this.queryParams.PID);
            parameters.Add("@Filter", this.queryParams.Filter);
            parameters.Add("@BillType", this.queryParams.BillType);
            parameters.Add("@KID", this.queryParams.KID);
            // An Int32 output parameter is registered with 0 as its starting value, and Query
            // returns only the table.
            parameters.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            DataTable dataTable = null;
            // The context is disposed before the method returns, so the filled table is the only
            // result that leaves it.
            using (var db = DbContextFactory.Create())
            {
                dataTable = db.QueryDataTable("Web_QueryColumnPtypeMultiCode", parameters);
            }
            return dataTable;
        }

        public override void SetQueryParams(TelriDor.Web.CommonModules.PageParam.PBUserCodeColumnSelectorPageParam queryParams)
        {
        }
    }
}
