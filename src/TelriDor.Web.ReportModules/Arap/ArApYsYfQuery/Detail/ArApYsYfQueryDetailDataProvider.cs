/*
 * Fetches the detail rows of the advance receipts and payments query by calling the stored
 * procedure Web_QueryYsYfCxDetail and returning its whole result as one DataTable. SetQueryParams
 * copies incoming filter values into the held queryParams, and Query reads them later to build the
 * procedure parameters, so new filters only take effect after SetQueryParams has run. The operator
 * id sent to the procedure is read from SessionManager.EID at query time, not from the parameter
 * object.
 */
using Galbenia;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Arap.ArApYsYfQuery.Detail
{
    [System.Serializable]
    public class ArApYsYfQueryDetailDataProvider : MemoryDataProviderBase<ArApYsYfQueryDetailPageParam>
    {
        /// <summary>
        /// Hands ConnectionUtils.GetSessionConnectionString and the given parameters to the base
        /// class. The constructor adds no state of its own.
        /// </summary>
        public ArApYsYfQueryDetailDataProvider(ArApYsYfQueryDetailPageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@ENDDate", queryParams.EndDate);
            parameters.Add("@sid", queryParams.Sid.AsEmptyIfNull());
            parameters.Add("@did", queryParams.Did.AsEmptyIfNull());
            parameters.Add("@bid", queryParams.BId.AsEmptyIfNull());
            parameters.Add("@cid", queryParams.Cid.AsEmptyIfNull());
            parameters.Add("@eid", queryParams.Eid.AsEmptyIfNull());
            // The session's EID is sent, so the OperatorId held in queryParams has no effect on
            // this query.
            parameters.Add("@OperatorID", SessionManager.EID);
            // When ShowRedWord is null, 1 is sent.
            parameters.Add("@showRedWord", queryParams.ShowRedWord == null ?1: queryParams.ShowRedWord);
          
            // @nType and @DtypeIsVisible are fixed at 1 and 0 for every detail query.
            parameters.Add("@nType", 1);
            parameters.Add("@DtypeIsVisible", 0);

             
            DataTable dataTable = new DataTable();
            // The context is disposed at the end of the using block, before the filled DataTable
            // is returned.
            using (var db = DbContextFactory.Create())
            {
                // Loads the whole result into memory. Paging is left to the in-memory base
                // provider.
                dataTable = db.QueryDataTable("Web_QueryYsYfCxDetail", parameters,commandType: CommandType.StoredProcedure);
            }
            return dataTable;
        }
        /// <summary>
        /// Unit, OperatorId, Includepre and Option are copied here, but Query never sends them.
        /// </summary>
        public override void SetQueryParams(ArApYsYfQueryDetailPageParam argument)
        {
            // Every field is overwritten, so a null in argument clears that filter instead of
            // keeping the earlier value.
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Sid = argument.Sid;

            queryParams.Did = argument.Did;
            queryParams.Unit = argument.Unit;
            queryParams.BId = argument.BId;
            queryParams.OperatorId=argument.OperatorId;
            queryParams.Includepre = argument.Includepre;

            queryParams.Option=argument.Option;
            queryParams.Eid = argument.Eid;
            queryParams.Cid = argument.Cid;
            queryParams.ShowRedWord = argument.ShowRedWord;
        }
    }
}
