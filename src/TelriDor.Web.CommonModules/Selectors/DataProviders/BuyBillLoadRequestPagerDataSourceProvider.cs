/*
 * Builds the data table behind a report pager of requirement plans drawn from order details, by
 * calling the stored procedure Web_BuyBillLoadRequestIndex. The constructor hands the session
 * connection string and the query parameters to ReportMemoryDataSource. SetQueryParams overwrites
 * some fields on that stored parameter object, and Query reads the object, so the filters changed
 * there reach the next Query call. reportName, GetReportType and GetType return fixed values to
 * the base class.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 根据订单明细查需求提供
    /// </summary>
    [Serializable]
    public class BuyBillLoadRequestPagerDataSourceProvider : ReportMemoryDataSource<TelriDor.Web.CommonModules.PageParam.Selectors.BuyBillLoadRequestQueryParams>
    {
        public BuyBillLoadRequestPagerDataSourceProvider(BuyBillLoadRequestQueryParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {}

        protected override System.Data.DataTable Query()
        {
            SqlDbParameters dp = new SqlDbParameters();
            // The operator id comes from the session, not from the query parameters, so it cannot
            // be changed through SetQueryParams.
            dp.Add("@OperatorId", SessionManager.EID);
            dp.Add("@SourceBillType", queryParams.BillType);
            dp.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            dp.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            dp.Add("@SID", queryParams.SID);
            // @EID is the employee filter chosen by the caller, separate from the session EID sent
            // as @OperatorId.
            dp.Add("@EID", queryParams.EID.AsEmptyIfNull());
            dp.Add("@DID", queryParams.DID.AsEmptyIfNull());
            dp.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            dp.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            dp.Add("@Comment", queryParams.Comment.AsEmptyIfNull());       
            // The audit flag is always sent as 0.
            dp.Add("@IfAudit", 0);
            dp.Add("@CheckEID", queryParams.CheckEID.AsEmptyIfNull());
            dp.Add("@OrderState", queryParams.OrderState.AsEmptyIfNull());
            // For CGJHD bills the complete state is forced to "0" whatever the caller set. Any
            // other bill type sends the caller's CompleteState, or an empty string when it is
            // null.
            dp.Add("@CompleteState",
            queryParams.BillType == BillType.CGJHD ? "0" : queryParams.CompleteState.AsEmptyIfNull()
            );
            dp.Add("@PID", queryParams.PID.AsEmptyIfNull());
            //为ACC-3433 编辑态查看订单明细的卖家需求计划查询报错 修改
            dp.Add("@RequestDate", queryParams.RequestDate);
            dp.Add("@PlanState", queryParams.PlanState);
            dp.Add("@DealBID", queryParams.DealBID);
            //增加两个字段查询
            dp.Add("@SuggestOrderDate", queryParams.SuggestOrderDate);
            dp.Add("@remarks", queryParams.Remarks.AsEmptyIfNull());
            // A null or empty custom condition is sent as an empty string, and any other value is
            // sent unchanged.
            dp.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            System.Data.DataTable dt = null;
            // A new connection is opened for each query and disposed by the using block before the
            // table is returned.
            using (var cn = base.DbContextFactory.Create())
            {
                dt = cn.QueryDataTable("Web_BuyBillLoadRequestIndex", dp, null, null, System.Data.CommandType.StoredProcedure, true);
            }
            return dt;
        }

        /// <summary>
        /// Only the date range, party, code, text, suggested order date, remarks and custom
        /// condition filters are copied; PID and the states keep their earlier values.
        /// </summary>
        public override void SetQueryParams(BuyBillLoadRequestQueryParams queryParams)
        {
            // Values are copied onto the existing parameter object rather than replacing it.
            // Fields not assigned here, such as BillType, RequestDate and DealBID, keep the values
            // given to the constructor.
            base.queryParams.StartDate = queryParams.StartDate;
            base.queryParams.EndDate = queryParams.EndDate;
            base.queryParams.SID = queryParams.SID;
            base.queryParams.DID = queryParams.DID;
            base.queryParams.BillCode = queryParams.BillCode;
            base.queryParams.OrderBillType = queryParams.OrderBillType;
            base.queryParams.EID = queryParams.EID;
            base.queryParams.Explain = queryParams.Explain;
            base.queryParams.Comment = queryParams.Comment;
            base.queryParams.CheckEID = queryParams.CheckEID;
            base.queryParams.SuggestOrderDate = queryParams.SuggestOrderDate;
            base.queryParams.Remarks = queryParams.Remarks;
            base.queryParams.DiyConditon = queryParams.DiyConditon;
        }

        public override string reportName()
        {
            return "204";
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }
    }
}
