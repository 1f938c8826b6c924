/*
 * Supplies the rows for the 生产送检单查询 report. SetQueryParams stores the page's filter object in
 * queryParams and rewrites its dates as yyyy-MM-dd. Query reads that object, sends one parameter
 * per filter to the WEB_SelfMadeSendBillReport stored procedure and returns the result as a
 * DataTable. AddSummaryItems names the quantity columns the report totals.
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

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadePQSendBill.SearchSelfMadePQSendBill
{
    /// <summary>
    /// The base constructor receives IsSkipFirstSearch, which defaults to true on the page param,
    /// so by the existing comment no rows load until the user runs a search.
    /// </summary>
    [Serializable]
    public class SelfMadePQSendBillQueryDataProvider : ReportMemoryDataSource<SelfMadePQSendListPageParam>
    {
        // 初始化时没数据，单击“查询”按钮才查询数据
        public SelfMadePQSendBillQueryDataProvider(SelfMadePQSendListPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {

        }

        /// <summary>
        /// Opens a database context for this one call and disposes it through the using block; the
        /// returned DataTable is an in-memory ADO.NET table, so it can still be read after
        /// disposal.
        /// </summary>
        protected override DataTable Query()
        {
            var spParams = new SqlDbParameters();
            // A null or empty text filter is sent as an empty string, so none of these parameters
            // reaches the procedure as null.
            spParams.Add("@datBeginDate", queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
            spParams.Add("@datEndDate", queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
            // The supplier filter comes from the logged-in user's UserInfoSetting.SID, so a SIDs
            // value set on the page has no effect on this query.
            spParams.Add("@SIDs", UserInfoSetting.SID);//供应商
            spParams.Add("@WIDs", queryParams.WIDs.IsNullOrEmpty() ? "" : queryParams.WIDs);//仓库
            spParams.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);//部门
            spParams.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);//操作员
            spParams.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);//商品
            spParams.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);//品牌
            spParams.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);//批次
            spParams.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);//商品类型
            spParams.Add("@Comment", queryParams.Comment.IsNullOrEmpty() ? "" : queryParams.Comment);//备注
            spParams.Add("@Explain", queryParams.Explain.IsNullOrEmpty() ? "" : queryParams.Explain);//摘要
            spParams.Add("@OrderBillCode", queryParams.OrderBillCode.IsNullOrEmpty() ? "" : queryParams.OrderBillCode);//订单号查询
            spParams.Add("@BillCode", queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode); //单据号                                                                                
            spParams.Add("@QCBillCode", queryParams.QCBillCode.IsNullOrEmpty() ? "" : queryParams.QCBillCode);//生产质检单号
            spParams.Add("@TaskBillCode", queryParams.TaskBillCode.IsNullOrEmpty() ? "" : queryParams.TaskBillCode);//计划任务单号
            spParams.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);//自定义条件

            // AuditState and QCType skip the empty-string substitution; QCType is an int and
            // arrives as 0 if the page never sets it.
            spParams.Add("@AuditState", queryParams.AuditState);
            spParams.Add("@QCType", queryParams.QCType);
            spParams.Add("@intOPID", SessionManager.EID);

            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                DataTable dtTable = dbcontext.QueryDataTable("WEB_SelfMadeSendBillReport", spParams, null, null, System.Data.CommandType.StoredProcedure, true);
                return dtTable;
            }
        }

        /// <summary>
        /// A null argument is ignored and the previous filters stay. Otherwise the whole filter
        /// object is replaced, and each non-empty date keeps only its date part, so a value with a
        /// time of day loses the time. Text that Convert.ToDateTime cannot parse throws a
        /// FormatException here, before any query runs.
        /// </summary>
        public override void SetQueryParams(SelfMadePQSendListPageParam argument)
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
        /// Registers the quantity and float-quantity columns to total, then hands off to the base
        /// overload; IsUseDefineTextSum decides whether user-defined text columns are summed as
        /// well.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("qcqty");
            items.Add("reachqty");
            items.Add("pqrejectqty");
            items.Add("floatqty");
            items.Add("qcfloatqty");
            items.Add("reachfloatqty");
            items.Add("pqrejectfloatqty");
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "生产送检单查询";
        }
    }
}
