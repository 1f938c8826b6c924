/*
 * Loads the lines of one requirement plan bill through the stored procedure Web_LoadRequestBill,
 * keyed by BillNumberId. The query runs only when a bill id is set. SetQueryParams replaces the
 * bill id, IsIncludeCompleted, OrderBillType and BillType on the stored parameters, and later
 * Query calls read those values. The report name and type match the other requirement pagers,
 * while GetType returns 2.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 需求计划详情
    /// </summary>
    [Serializable]
    public class RequestDetailPagerDataSourceProvider : ReportMemoryDataSource<TelriDor.Web.CommonModules.PageParam.Selectors.LoadRequestDetailQueryParams>
    {
        public RequestDetailPagerDataSourceProvider(LoadRequestDetailQueryParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {}

        protected override System.Data.DataTable Query()
        {
            System.Data.DataTable ret = new System.Data.DataTable();
            // Without a bill id, an empty table with no columns is returned and no database call
            // is made.
            if (queryParams.BillNumberId.IsNullOrEmpty())
                return ret;

            SqlDbParameters dp = new SqlDbParameters();
            dp.Add("@intBillNumberID", queryParams.BillNumberId);
            dp.Add("@pID", queryParams.PID.AsEmptyIfNull());
            dp.Add("@chvOperatorID", SessionManager.EID);
            // BillType is one of the few fields SetQueryParams updates, so a change of bill type
            // reaches @sourceBillType.
            dp.Add("@sourceBillType", queryParams.BillType);
            dp.Add("@RequestDate", queryParams.RequestDate);
            dp.Add("@PlanState", queryParams.PlanState);
            dp.Add("@AskState", queryParams.AskState);
            //ACC-28878,“处理人”查询条件
            dp.Add("@DealBID", queryParams.DealBID);
            //增加两个字段查询
            dp.Add("@SuggestOrderDate", queryParams.SuggestOrderDate);
            dp.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());

            // The connection is disposed before the table is returned.
            using (var cn = base.DbContextFactory.Create())
            {
                ret = cn.QueryDataTable("Web_LoadRequestBill", dp, null, null, System.Data.CommandType.StoredProcedure, true);
            }
            return ret;
        }

        public override void SetQueryParams(LoadRequestDetailQueryParams queryParams)
        {
            // PID, RequestDate, PlanState, AskState, DealBID, SuggestOrderDate and Remarks are not
            // copied here. They keep the values given to the constructor.
            base.queryParams.BillNumberId = queryParams.BillNumberId;            
            base.queryParams.IsIncludeCompleted = queryParams.IsIncludeCompleted;
            base.queryParams.OrderBillType = queryParams.OrderBillType;
            base.queryParams.BillType = queryParams.BillType;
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
            // Returns 2, where the two list pagers sharing report "204" return 1.
            return 2;
        }

    }
}
