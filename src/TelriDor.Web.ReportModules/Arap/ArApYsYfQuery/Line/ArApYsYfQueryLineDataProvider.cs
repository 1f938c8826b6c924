/*
 * Fetches the line-form rows of the advance receipts and payments query from stored procedure
 * Web_QueryYsYfCxLine into one in-memory DataTable. SetQueryParams copies the filter values into
 * the held queryParams, and Query reads them to build the procedure parameters, so new filters
 * apply only after SetQueryParams has run. Compared with the detail provider, this query also
 * sends IncludePre, FullName, UserCode, IsShowAll and option, and it sends no ShowRedWord. The
 * operator id comes from the current session each time Query runs.
 */
using Galbenia;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Arap.ArApYsYfQuery.Line
{
    [System.Serializable]
    public class ArApYsYfQueryLineDataProvider : MemoryDataProviderBase<ArApYsYfQueryLinePageParam>
    {
        public ArApYsYfQueryLineDataProvider(ArApYsYfQueryLinePageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // The start and end dates go to the procedure without AsEmptyIfNull, unlike the id
            // filters below.
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@ENDDate", queryParams.EndDate);
            parameters.Add("@sid", queryParams.Sid.AsEmptyIfNull());
            parameters.Add("@did", queryParams.Did.AsEmptyIfNull());
            parameters.Add("@bid", queryParams.BId.AsEmptyIfNull());
            parameters.Add("@cid", queryParams.Cid.AsEmptyIfNull());
            parameters.Add("@eid", queryParams.Eid.AsEmptyIfNull());
            parameters.Add("@OperatorID", SessionManager.EID);
            // Includepre and Option are nullable ints that are passed on as they are, with no
            // default applied, unlike IsShowAll below.
            parameters.Add("@IncludePre", queryParams.Includepre);
            parameters.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
            parameters.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            // When IsShowAll is null, true is sent, so all rows are shown.
            parameters.Add("@IsShowAll", queryParams.IsShowAll == null ? true : queryParams.IsShowAll);
            // @nType 1 and @DtypeIsVisible 0 are fixed values that are sent on every line query.
            parameters.Add("@nType", 1);
            parameters.Add("@option",queryParams.Option);
            parameters.Add("@DtypeIsVisible", 0);
            DataTable dataTable = new DataTable();
            // The context is disposed at the end of the using block, before the filled DataTable
            // is returned.
            using (var db = DbContextFactory.Create())
            {
                dataTable = db.QueryDataTable("Web_QueryYsYfCxLine", parameters,commandType: CommandType.StoredProcedure);
            }
            return dataTable;
        }
        /// <summary>
        /// Unit and OperatorId are copied here, but Query never sends them.
        /// </summary>
        public override void SetQueryParams(ArApYsYfQueryLinePageParam argument)
        {
            // Every field is overwritten, so a null in argument clears that filter instead of
            // keeping the value from an earlier call.
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Sid = argument.Sid;

            queryParams.Did = argument.Did;
            queryParams.Unit = argument.Unit;
            queryParams.BId = argument.BId;
            queryParams.OperatorId = argument.OperatorId;
            queryParams.Includepre = argument.Includepre;

            queryParams.Option = argument.Option;
            queryParams.Eid = argument.Eid;
            queryParams.Cid = argument.Cid;
            queryParams.FullName = argument.FullName;
            queryParams.UserCode = argument.UserCode;
            queryParams.IsShowAll = argument.IsShowAll;

        }
    }
}
