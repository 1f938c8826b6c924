/*
 * Runs the Web_QueryForeignCurrencyDetail stored procedure with the foreign currency page's
 * filters and returns the rows to its MemoryDataProviderBase. Filters move the same way as in the
 * receivable provider: SetQueryParams copies them onto the held queryParams, and Query reads them.
 * Not every copied field reaches the procedure: Unit and List are copied but not sent, and @List
 * is always 1.
 */
using System; 
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Collections.Generic;

using TelriDor; 
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.Models;

using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable
{
    [Serializable]
    public class ForeignCurrencyDetailDataProvider : MemoryDataProviderBase<ForeignCurrencyDetailPageParam>
    {
        public ForeignCurrencyDetailDataProvider(ForeignCurrencyDetailPageParam queryParams):base(ConnectionUtils.GetSessionConnectionString,queryParams,true)
        {
            // The constructor also sets IsFirstSkipQuery to false, which the receivable provider
            // does not set.
            IsFirstSkipQuery = false;
        }

        protected override DataTable Query()
        { 
            SqlDbParameters param = new SqlDbParameters(); 
            param.Add("@StartDate", queryParams.StartDate);
            param.Add("@ENDDate", queryParams.EndDate);
            param.Add("@sid", queryParams.Sid.AsEmptyIfNull());
            param.Add("@did", queryParams.Did.AsEmptyIfNull());
            param.Add("@bid", queryParams.BId.AsEmptyIfNull());
            param.Add("@cid", queryParams.Cid.AsEmptyIfNull());
            param.Add("@eid", queryParams.Eid.AsEmptyIfNull());
            // The operator is read from the session, so queryParams.OperatorId does not reach the
            // procedure.
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@IncludePre", queryParams.Includepre);
            param.Add("@nType", 1);
            param.Add("@option", queryParams.Option);
            param.Add("@DtypeIsVisible", 0);
            // Fixed at 1 regardless of queryParams.List; @nType and @DtypeIsVisible are fixed the
            // same way.
            param.Add("@List", 1);
            DataTable dt = new DataTable();
            using (IDbContext dbContext = DbContextFactory.Create())
            {
                dt = dbContext.QueryDataTable("Web_QueryForeignCurrencyDetail", param, commandType: CommandType.StoredProcedure);
            }
            return dt;
        }

        public override void SetQueryParams(ForeignCurrencyDetailPageParam argument)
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
            // UserCode and FullName are not copied, so they keep whatever values the held object
            // already had.
            queryParams.List = argument.List;
        }
    }


}
