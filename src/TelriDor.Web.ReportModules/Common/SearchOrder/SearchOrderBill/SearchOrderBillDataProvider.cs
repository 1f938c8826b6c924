/*
 * Loads order search rows by passing the page's filters to the stored procedure
 * Web_SearchOrderBill and returning the resulting table. SetQueryParams replaces the stored
 * parameters and rewrites their date strings to yyyy-MM-dd, and Query reads those parameters when
 * it runs. The operator id comes from the session and the SIDs filter from UserInfoSetting.SID,
 * not from the page. AddSummaryItems names the columns to total, and reportName picks the export
 * title from the bill type.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Models;
using JalviTec.ORM;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Common.SearchOrder.SearchOrderBill
{
    [Serializable]
    public class SearchOrderBillDataProvider : ReportMemoryDataSource<SearchOrderBillPageParam>
    {
        /// <summary>
        /// The third base argument comes from the page's IsSkipFirstSearch flag; the detail
        /// provider passes true at this position.
        /// </summary>
        public SearchOrderBillDataProvider(SearchOrderBillPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }

        protected override DataTable Query()
        {
            SqlDbParameters dbparms = new SqlDbParameters();
            dbparms.Add("@OperatorID", SessionManager.EID);
            dbparms.Add("@BillType", queryParams.BillType);
            // Null or empty text filters are sent as empty strings, so every one of these
            // parameters carries a value. AuditStatus below goes through AsEmptyIfNull instead.
            dbparms.Add("@BillDateEnd", queryParams.BillDateEnd.IsNullOrEmpty() ? "" : queryParams.BillDateEnd);
            dbparms.Add("@BillDateStart", queryParams.BillDateStart.IsNullOrEmpty() ? "" : queryParams.BillDateStart);
            dbparms.Add("@BillCode", queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode);
            // This store filter is taken from the user's settings, so a page cannot widen it
            // through its parameters.
            dbparms.Add("@SIDs", UserInfoSetting.SID);
            dbparms.Add("@BIDs", queryParams.BIDs.IsNullOrEmpty() ? "" : queryParams.BIDs);
            dbparms.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            dbparms.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            dbparms.Add("@KIDs", queryParams.KIDs.IsNullOrEmpty() ? "" : queryParams.KIDs);
            dbparms.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            dbparms.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);
            dbparms.Add("@ARID", queryParams.ARID.IsNullOrEmpty() ? "" : queryParams.ARID);
            dbparms.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            dbparms.Add("@Goodsnumber", queryParams.Goodsnumber.IsNullOrEmpty() ? "" : queryParams.Goodsnumber);
            dbparms.Add("@OrderState", queryParams.OrderState);
            dbparms.Add("@BillQcState", queryParams.BillQcState);
            dbparms.Add("@PqSendState", queryParams.PqSendState);
            dbparms.Add("@AuditStatus", queryParams.AuditStatus.AsEmptyIfNull());
            dbparms.Add("@Comment", queryParams.Comment.IsNullOrEmpty() ? "" : queryParams.Comment);
            dbparms.Add("@Explain", queryParams.Explain.IsNullOrEmpty() ? "" : queryParams.Explain);
            dbparms.Add("@Remark", queryParams.Remark.IsNullOrEmpty() ? "" : queryParams.Remark);
            dbparms.Add("@cid", queryParams.cid);
            dbparms.Add("@diyconditon", queryParams.DiyConditon);
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
	            return db.QueryDataTable("Web_SearchOrderBill", dbparms, null);
            }
        }

        public override void SetQueryParams(SearchOrderBillPageParam argument)
        {
            // A null argument leaves the previous parameters in place.
            if (argument == null) return;
            queryParams = argument;
            // The page's parameter object is kept and changed in place. A value with a time part
            // is cut to its day in yyyy-MM-dd form. A string that Convert.ToDateTime cannot parse
            // makes it throw, so the parameters are not updated.
            if (!string.IsNullOrEmpty(queryParams.BillDateStart))
                queryParams.BillDateStart= Convert.ToDateTime(queryParams.BillDateStart).ToString("yyyy-MM-dd");
            if (!string.IsNullOrEmpty(queryParams.BillDateEnd))
                queryParams.BillDateEnd= Convert.ToDateTime(queryParams.BillDateEnd).ToString("yyyy-MM-dd");
            if (!string.IsNullOrEmpty(queryParams.ReachDateStart))
                queryParams.ReachDateStart= Convert.ToDateTime(queryParams.ReachDateStart).ToString("yyyy-MM-dd");
            if (!string.IsNullOrEmpty(queryParams.ReachDateEnd))
                queryParams.ReachDateEnd= Convert.ToDateTime(queryParams.ReachDateEnd).ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// These columns are totalled in the grid. Unlike the detail provider, this list has no
        /// dynamic fee columns.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("totalqty");
            items.Add("reachqty");
            items.Add("backqty");
            items.Add("totalmoney");
            items.Add("reachtotal");
            items.Add("backtotal");
            items.Add("deposit");
            items.Add("ndeposit");
            items.Add("ntotalinmoney");
            items.Add("npreferencemoney");
            items.Add("ntotalfee");
            base.AddSummaryItems(items, true, false,
                UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            var reportName = "采购订单查询";
            // Only the sale order bill type gets the sale order title. Every other bill type falls
            // back to the purchase order title.
            if (queryParams.BillType == (int)TelriDor.Web.Models.BillType.SALEORDER_VCHTYPE)
                reportName = "销售订单查询";
           
            return reportName;
        }
        
    }
}
