/*
 * Supplies the rows for the 生产送检明细表 detail report. SetQueryParams stores the page's filter object
 * and normalises its dates to yyyy-MM-dd. Query turns the stored object into parameters for the
 * Web_SearchSelfMadePQDetail stored procedure and returns the result as a DataTable.
 * AddSummaryItems lists the quantity columns to total, paired as quantity and float quantity.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using System;
using System.Data;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadePQSendBill.SearchSelfMadePQSendBillDetail
{
    /// <summary>
    /// IsSkipFirstSearch defaults to true on the page param, so by the existing comment the grid
    /// stays empty until the user searches.
    /// </summary>
    [Serializable]
    public class SelfMadePQSendBillDetailQueryDataProvider : ReportMemoryDataSource<SelfMadePQSendBillDetailPageParam>
    {
        // 初始化时没数据，单击“查询”按钮才查询数据
        public SelfMadePQSendBillDetailQueryDataProvider(SelfMadePQSendBillDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {

        }

        /// <summary>
        /// Each call opens a new database context and the using block disposes it; the in-memory
        /// DataTable it returns stays readable afterwards.
        /// </summary>
        protected override DataTable Query()
        {
            var spParams = new SqlDbParameters();
            // The operator comes from the session EID, not from the page's OperatorID.
            spParams.Add("@OperatorID", SessionManager.EID);//操作员
            spParams.Add("@BillType", queryParams.BillType);//单据类型
            // End and start dates are added in this order; null or empty text filters are sent as
            // empty strings rather than null.
            spParams.Add("@BillDateEnd", queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
            spParams.Add("@BillDateStart", queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
            spParams.Add("@BillCode", queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode);
            spParams.Add("@OrderBillCode", queryParams.OrderBillCode.IsNullOrEmpty() ? "" : queryParams.OrderBillCode);//订单号查询
            spParams.Add("@TaskBillCode", queryParams.TaskBillCode.IsNullOrEmpty() ? "" : queryParams.TaskBillCode);//计划任务单号
            // The supplier filter is taken from UserInfoSetting.SID, so the page's SIDs property
            // is not sent.
            spParams.Add("@SIDs", UserInfoSetting.SID);//供应商
            spParams.Add("@WIDs", queryParams.WIDs.IsNullOrEmpty() ? "" : queryParams.WIDs);//仓库
            spParams.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);//部门
            spParams.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);//操作员
            spParams.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);//商品
            spParams.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);//品牌
            // OrderState has no empty-string substitution, so a null value is passed as it stands.
            spParams.Add("@OrderState", queryParams.OrderState);
            spParams.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);
            spParams.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            spParams.Add("@Comment", queryParams.Comment.IsNullOrEmpty() ? "" : queryParams.Comment);//备注
            spParams.Add("@Explain", queryParams.Explain.IsNullOrEmpty() ? "" : queryParams.Explain);
            spParams.Add("@Remarks", queryParams.Remarks.IsNullOrEmpty() ? "" : queryParams.Remarks);
            // AuditState is an int that the page param sets to -1 by default; it is sent without
            // conversion.
            spParams.Add("@AuditState", queryParams.AuditState);
            spParams.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);//自定义条件

            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                DataTable dtTable = dbcontext.QueryDataTable("Web_SearchSelfMadePQDetail", spParams, null, null, System.Data.CommandType.StoredProcedure, true);
                return dtTable;
            }
        }

        /// <summary>
        /// A null argument leaves the current filters in place. Otherwise each non-empty date is
        /// parsed by Convert.ToDateTime and keeps only its date part, so input with a time of day
        /// loses the time. Unparseable text throws a FormatException before any query runs.
        /// </summary>
        public override void SetQueryParams(SelfMadePQSendBillDetailPageParam argument)
        {
            if (argument == null) return;
            queryParams = argument;
            if (!string.IsNullOrEmpty(queryParams.StartDate))
            {
                queryParams.StartDate = Convert.ToDateTime(queryParams.StartDate).ToString("yyyy-MM-dd");
            }
            if (!string.IsNullOrEmpty(queryParams.EndDate))
            {
                queryParams.EndDate = Convert.ToDateTime(queryParams.EndDate).ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// The second flag passed to the base overload is true here but false in the send bill
        /// query provider. IsUseDefineTextSum decides whether user-defined text columns are summed.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("floatqty");
            items.Add("qcqty");
            items.Add("qcfloatqty");
            items.Add("pqconcessionqty");
            items.Add("pqconcessionfloatqty");
            items.Add("pqrejectqty");
            items.Add("pqrejectfloatqty");
            items.Add("cgqty");
            items.Add("cgfloatqty");
            items.Add("rbjsqty");
            items.Add("rbjsfloatqty");
            items.Add("trashreachqty");
            items.Add("trashreachfloatqty");
            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// This name matches the PageTitle that SelfMadePQSendBillDetail returns for the same
        /// report.
        /// </summary>
        public override string reportName()
        {
            return "生产送检明细表";
        }
    }
}
