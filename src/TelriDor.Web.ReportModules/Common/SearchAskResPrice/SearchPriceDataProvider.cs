/*
 * Supplies in-memory report data for inquiry and quotation bill searches. SearchPriceDataProvider
 * lists bills through the Web_SearchPriceBill stored procedure, and SearchPriceOrderDataProvider
 * lists one bill's ordering detail through Web_SeachPriceOrderbill. SetQueryParams replaces the
 * stored parameters and, for the bill list, rewrites the dates; Query then builds the procedure
 * arguments from those parameters. BillType 184 switches both titles to quotation wording and adds
 * a fee total to the list summary.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Common.SearchAskResPrice
{
    [Serializable]
    public class SearchPriceDataProvider : ReportMemoryDataSource<SearchPriceDataParam>
    {
        /// <summary>
        /// Passes queryParams.IsSkipFirstSearch as the base's third argument, where the detail
        /// provider passes a fixed true.
        /// </summary>
        public SearchPriceDataProvider(SearchPriceDataParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch) { }

        #region QueryDataTable
        protected override DataTable Query()
        {
            // Optional text filters become empty strings when null or empty, so the procedure
            // receives '' instead of NULL, while BillType, DealBids, cid, BrandIds and ARType are
            // passed as they are. OperatorID comes from the session and SIDs from the user
            // settings, not from the query parameters.
            var conditionParams = new SqlDbParameters
            {
                {"@OperatorID",SessionManager.EID },
                {"@BillType",queryParams.BillType },
                {"@BillDateEnd", queryParams.BillDateEnd.IsNullOrEmpty() ? "" : queryParams.BillDateEnd },
                {"@BillDateStart", queryParams.BillDateStart.IsNullOrEmpty() ? "" : queryParams.BillDateStart },
                {"@BillCode", queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode },
                {"@SIDs", UserInfoSetting.SID},
                {"@BIDs", queryParams.BIDs.IsNullOrEmpty() ? "" : queryParams.BIDs},
                {"@DealBids",queryParams.DealBids },

                {"@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs},
                {"@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs},
                {"@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs},
                {"@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs},

                {"@Goodsnumber", queryParams.Goodsnumber.IsNullOrEmpty() ? "" : queryParams.Goodsnumber},
                {"@OrderState",queryParams.BillState},
                {"@AuditStatus", queryParams.AuditStatus.AsEmptyIfNull()},
                {"@Comment", queryParams.Comment.IsNullOrEmpty() ? "":queryParams.Comment},
                {"@Explain", queryParams.Explain.IsNullOrEmpty() ? "":queryParams.Explain},
                {"@Remark", queryParams.Remark.IsNullOrEmpty() ? "":queryParams.Remark},
                {"@cid", queryParams.cid},
                {"@brandids", queryParams.BrandIds},
                {"@artype", queryParams.ARType}
            };

            // The context is created for this query and disposed once the DataTable has been
            // returned.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                return db.QueryDataTable("Web_SearchPriceBill", conditionParams, commandType: CommandType.StoredProcedure);
        }
        #endregion

        #region SetQueryParams
        public override void SetQueryParams(SearchPriceDataParam argument)
        {
            // A null argument leaves the current parameters untouched.
            if (argument == null)
                return;

            queryParams = argument;

            // A date string that Convert.ToDateTime can parse is rewritten as yyyy-MM-dd; a string
            // it cannot parse throws a FormatException.
            if (!string.IsNullOrEmpty(queryParams.BillDateStart))
            {
                queryParams.BillDateStart = Convert.ToDateTime(queryParams.BillDateStart).ToString("yyyy-MM-dd");
            }

            if (!string.IsNullOrEmpty(queryParams.BillDateEnd))
            {
                queryParams.BillDateEnd = Convert.ToDateTime(queryParams.BillDateEnd).ToString("yyyy-MM-dd");
            }
        }
        #endregion

        #region AddSummaryItems
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("orderqty");
            items.Add("reachqty");
            items.Add("backqty");
            items.Add("printcount");
            items.Add("npreferencemoney");
            // ntotalfee is summed only for quotations, where BillType is 184.
            if (queryParams.BillType == 184)
            {
                items.Add("ntotalfee");
            }
            // The base call runs after the columns are added; the list passes true, false where
            // the detail provider passes false, true, and both follow the user's
            // IsUseDefineTextSum setting.
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }
        #endregion

        #region 重写父类，获得报表名称
        public override string reportName()
        {
            // The title defaults to the inquiry search; only BillType 184 gives the quotation
            // title.
            var titlename = "询价单查询";
            if (queryParams.BillType == 184)
            {
                titlename = "报价单查询";
            }
            return titlename;
        }
        #endregion

    }

    #region SearchPriceOrderDataProvider
    [Serializable]
    public class SearchPriceOrderDataProvider : ReportMemoryDataSource<SearchPriceDetailParam>
    {
        public SearchPriceOrderDataProvider(SearchPriceDetailParam param) : base(ConnectionUtils.GetSessionConnectionString, param, true) { }

        protected override DataTable Query()
        {
            // Only the bill type and the bill number id reach the procedure, and this provider
            // does no date handling.
            var conditionParams = new SqlDbParameters
            {
                {"@BillType",queryParams.BillType },
                {"@BillNumberID", queryParams.BillNumberId }
            };

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                return db.QueryDataTable("Web_SeachPriceOrderbill", conditionParams, commandType: CommandType.StoredProcedure);
        }

        #region SetQueryParams
        public override void SetQueryParams(SearchPriceDetailParam argument)
        {
            if (argument == null)
                return;

            // Unlike the bill list, the argument is stored without any rewriting.
            queryParams = argument;
        }
        #endregion

        #region AddSummaryItems
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Quantity, amount and tax columns, and their n-prefixed counterparts, are summed over
            // the detail rows.
            items.Add("qty");
            items.Add("floatqty");
            items.Add("total");
            items.Add("discounttotal");
            items.Add("taxmoney");
            items.Add("taxtotal");
            items.Add("backqty");
            items.Add("ntotal");
            items.Add("ndiscounttotal");
            items.Add("ntaxmoney");
            items.Add("ntaxtotal");
            items.Add("reachqty");
            base.AddSummaryItems(items, false, true, UserConfigSetting.IsUseDefineTextSum);
        }
        #endregion

        #region 重写父类，获得报表名称
        public override string reportName()
        {
            var titlename = "询价单查询-订购明细";
            // BillType 184 gives the quotation detail title; every other value keeps the inquiry
            // title.
            if (queryParams.BillType == 184)
            {
                titlename = "报价单查询-订货明细";
            }
            return titlename;
        }
        #endregion


    }

    #endregion

    #region SearchPricePageParam
    public class SearchPricePageParam
    {

    }
    #endregion
}
