/*
 * Builds the summary list of allotted goods on passage. The provider and the parameter type come
 * before the controller that uses them. The provider calls Web_AllotOnPassageList with filters and
 * page, and reads a column count and three totals from output parameters into sumData. Its
 * constructor does not set IsFirstSkipQuery, so that option keeps the base default.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Models;
using Galbenia.Web.Script;
using System.Data;
using DbType = System.Data.DbType;
using JalviTec.ORM;
using TelriDor.Web.Config;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using Galbenia.Web;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Stocks.AllotOnPassage.AllotOnPassageList
{
    /// <summary>
    /// 调拨在途商品查询
    /// </summary>
    [Serializable]
    public class AllotOnPassageListDataProvider : SpDataProviderBase<AllotOnPassageListPageParam>
    {
        public AllotOnPassageListDataProvider(AllotOnPassageListPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString,argument, true)
        {}
        public override void SetQueryParams(AllotOnPassageListPageParam argument)
        {
            // Replaces queryParams by reference with the new argument.
            this.queryParams = argument;
        }
        /// <summary>
        /// Converts the zero-based first row into a one-based page. For example, first=100 and
        /// count=50 give ceiling(101/50) = 3, and count 0 leaves page 1.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            decimal pageNo = 1; ;
            if (count != 0)
                pageNo = Math.Ceiling((decimal)(first + 1) / count);

            SqlDbParameters sdp = new SqlDbParameters();
            sdp.Add("@OperatorID", SessionManager.EID);
            sdp.Add("@Parid", queryParams.ParID.AsEmptyIfNull());
            sdp.Add("@Pid", queryParams.PID);
            sdp.Add("@KInID", queryParams.KINID.AsEmptyIfNull());
            sdp.Add("@KOutID", queryParams.KOUTID.AsEmptyIfNull());
            sdp.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            sdp.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            sdp.Add("@SID",queryParams.SID);
            sdp.Add("@PageNo", pageNo);
            sdp.Add("@PageSize", count);
            sdp.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            // The count and totals come back through these output parameters, with precision 28
            // and scale 8 for the decimals.
            sdp.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);
            sdp.Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sdp.Add("@sum_costtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sdp.Add("@sum_floatqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            // The empty table created here is replaced by the query result.
            DataTable dataTable = new DataTable();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dataTable = db.QueryDataTable("Web_AllotOnPassageList", sdp, null, null, CommandType.StoredProcedure);
            }

            SetItemCount(sdp.Get<int>("@StockColumnCount"));
            // Cleared on every query, so an empty page leaves sumData with no entries and no
            // footer totals.
            sumData.Clear();
            if (dataTable.Rows.Count > 0)
            {
                sumData.Add("qty", sdp.Get<decimal>("sum_qty"));
                sumData.Add("costtotal", sdp.Get<decimal>("sum_costtotal"));
                sumData.Add("floatqty", sdp.Get<decimal>("sum_floatqty"));
            }
            return dataTable;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Adds the three totals only when Query stored them.
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("costtotal", sumData["costtotal"]);
                items.Add("floatqty", sumData["floatqty"]);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // Returns the totals from the last Query, with the count taken from "intRowCount"
            // (default 0).
            itemCount = rowCount.GetValue("intRowCount", 0);
            return sumData;
        }
    }

    [Serializable]
    public class AllotOnPassageListPageParam : PageBaseParams
    {
        public int PID { get; set; }

        public string PCID { get; set; }

        public string ParID { get; set; }

        public string BrandID { get; set; }

        public string KINID { get; set; }

        public string KOUTID { get; set; }

        public int SID { get; set; }

        public int ColumnPageIndex { get; set; }

        /// <summary>
        /// ColumnPageSize starts at 50 unless the caller sets it.
        /// </summary>
        public int ColumnPageSize { get; set; } = 50;
    }

    /// <summary>
    /// 调拨在途商品查询
    /// </summary>
    public class AllotOnPassageList : ReportBaseController<AllotOnPassageListPageParam>
    { 
        /// <summary>
        /// Runs base initialization, then exposes the permission flags, a provider bound to
        /// pageParams, and the double-unit setting.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context["allowPrint"] = LimitSetting.LIMIT_ALLOTBILL_GOODSONROUTE_PRINT;
            Context["allowExport"] = LimitSetting.LIMIT_ALLOTBILL_GOODSONROUTE_EXPORT;

            Context["DataSource"] = new AllotOnPassageListDataProvider(pageParams);
            Context["IfUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
        }
        public override ReportPageInfo GetPageInfo()
        {
            // This page also gives a PageID, using the query permission key.
            return new ReportPageInfo() { PageID = "LIMIT_ALLOTBILL_GOODSONROUTE_QUERY", PageTitle = "调拨在途商品查询" };
        }
    }
}
