/*
 * Loads the CentChange line report in one stored procedure call. Query passes the session's EID
 * and each filter in queryParams to web_CentChangeLine and returns the table. AddSummaryItems
 * registers qty and total and does not call the base.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using JalviTec.ORM;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.VIP.CentChange
{
    [Serializable]
    public class CentChangeLineDataProvider : MemoryDataProviderBase<CentChangeLinePageParam>
    {
        public CentChangeLineDataProvider(CentChangeLinePageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            this.IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(CentChangeLinePageParam argument)
        {
            // Keeps the caller's object itself instead of copying it, so later changes to argument
            // are seen by Query.
            this.queryParams = argument;
        }

        protected override System.Data.DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();

            // Parameter names match those in CentChangeDetailDataProvider; only the procedure name
            // differs.
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@startdate", this.queryParams.startdate);
            parameters.Add("@enddate", this.queryParams.enddate);
            parameters.Add("@chvDID", this.queryParams.chvDID);
            parameters.Add("@chvEID", this.queryParams.chvEID);
            parameters.Add("@chvBID", this.queryParams.chvBID);
            parameters.Add("@chvKID", this.queryParams.chvKID);
            parameters.Add("@chvPID", this.queryParams.chvPID);
            parameters.Add("@chvPCID", this.queryParams.chvPCID);
            parameters.Add("@chvBrandID", this.queryParams.chvBrandID);
            parameters.Add("@chvSID", this.queryParams.chvSID);
            // The context is disposed once the table has been returned.
            using (IDbContext context = this.DbContextFactory.Create())
            {
                return context.QueryDataTable("web_CentChangeLine", parameters, commandType: System.Data.CommandType.StoredProcedure);
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("total");
        }
    }
}
