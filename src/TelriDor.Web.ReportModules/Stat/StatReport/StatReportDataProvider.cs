/*
 * In-memory provider that runs QP_QueryStatReport with the date range and the SID, DID and KID
 * filters from the page parameters.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.Stat.StatReport
{
    [Serializable]
    public class StatReportDataProvider : MemoryDataProviderBase<StatReportPageParam>
    {
        public StatReportDataProvider(StatReportPageParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param)
        {
        }

        /// <summary>
        /// Keeps the argument reference itself, so later changes to that object also change the
        /// next query.
        /// </summary>
        public override void SetQueryParams(StatReportPageParam argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // The operator id is read from the session at query time, not taken from the
                // parameter object.
                param
                      .Add("@OperatorId", SessionManager.EID)
                      .Add("@StartDate", queryParams.StartDate)
                      .Add("@EndDate", queryParams.EndDate)
                      .Add("@SID", queryParams.SID.AsEmptyIfNull())
                      .Add("@DID", queryParams.DID.AsEmptyIfNull())
                      .Add("@KID", queryParams.KID.AsEmptyIfNull());
                DataTable _Data = ctx.QueryDataTable("QP_QueryStatReport", param, null, null, CommandType.StoredProcedure);

                return _Data;
            }
        }
    }
}
