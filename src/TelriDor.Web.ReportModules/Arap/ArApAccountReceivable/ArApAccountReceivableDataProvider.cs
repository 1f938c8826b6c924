/*
 * Runs the Gp_ArApAccount stored procedure with the receivable page's filters and returns its rows
 * as a DataTable to the MemoryDataProviderBase it derives from. The constructor hands the base the
 * session connection string source, the shared parameter object and true. SetQueryParams copies a
 * new argument's filters field by field onto the held queryParams. Query reads those fields when
 * it builds the procedure parameters, so the procedure receives whatever was set last before Query
 * runs.
 */
using System; 
using System.Data;
using System.Web;
using System.Web.SessionState;

using TelriDor; 
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.Models;

using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable
{
    [Serializable]
    public class ArApAccountReceivableDataProvider : MemoryDataProviderBase<ArApAccountReceivablePageParam>
    {
        public ArApAccountReceivableDataProvider(ArApAccountReceivablePageParam queryParams):base(ConnectionUtils.GetSessionConnectionString,queryParams,true)
        {
        }

        protected override DataTable Query()
        { 
            SqlDbParameters param = new SqlDbParameters(); 
            param.Add("@StartDate", queryParams.StartDate);
            param.Add("@ENDDate", queryParams.EndDate);
            // String id filters are wrapped in AsEmptyIfNull, while Option and Unit, which are
            // nullable ints, and the Includepre flag are added unwrapped.
            param.Add("@sid", queryParams.Sid.AsEmptyIfNull());
            param.Add("@did", queryParams.Did.AsEmptyIfNull());
            param.Add("@bid", queryParams.BId.AsEmptyIfNull());
            param.Add("@cid", queryParams.Cid.AsEmptyIfNull());
            param.Add("@eid", queryParams.Eid.AsEmptyIfNull());
            // The operator comes from the session here, not from queryParams.OperatorId, so the
            // OperatorId that SetQueryParams copies has no effect on this call.
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@ParID", queryParams.ParID.AsEmptyIfNull());
            param.Add("@IncludePre", queryParams.Includepre);
            param.Add("@nType", 1);
            param.Add("@option", queryParams.Option);
            param.Add("@DtypeIsVisible", 0);
            param.Add("@unit", queryParams.Unit);

            DataTable dt = new DataTable();
            using (IDbContext dbContext = DbContextFactory.Create())
            {
                // The context is disposed when the using block ends, after the table has been
                // filled; dt keeps the returned table, which replaces the empty one created above.
                dt = dbContext.QueryDataTable("Gp_ArApAccount", param, commandType: CommandType.StoredProcedure);
            }
            
            return dt;
        }

        public override void SetQueryParams(ArApAccountReceivablePageParam argument)
        {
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
            queryParams.ParID = argument.ParID.AsEmptyIfNull();
        }
    }


}
