/*
 * Builds the linear report of allotted goods on passage. The controller puts permission flags, a
 * paged provider, the show-path flag and the double-unit setting into the page context. The
 * provider calls Web_AllotOnPassageLine with the filters and page. It reads the column count and
 * three totals back through output parameters, not through a second result table. AddSummaryItems
 * and DoSum read the totals that Query stored in sumData.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Models;
using Galbenia.Web.Script;
using System.Data;
using DbType = System.Data.DbType;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using Galbenia.Web;
using TelriDor.Web.FrameWorks;


namespace TelriDor.Web.ReportModules.Stocks.AllotOnPassage.AllotOnPassageLine
{
    /// <summary>
    /// 调拨在途商品查询线性表
    /// </summary>
    public class AllotOnPassageLine : ReportBaseController<AllotOnPassageLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["allowPrint"] = LimitSetting.LIMIT_ALLOTBILL_GOODSONROUTE_PRINT;
            Context["allowExport"] = LimitSetting.LIMIT_ALLOTBILL_GOODSONROUTE_EXPORT;

            this.Context["DataSource"] = new AllotOnPassageLineDataProvider(this.pageParams);
            // showpath comes straight from IsShowPath. The provider's SetQueryParams does not copy
            // this field.
            this.Context["showpath"] = this.pageParams.IsShowPath;
            this.Context["IfUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageTitle = "调拨在途商品查询线性表" };
        }
    }

    [Serializable]
    public class AllotOnPassageLineDataProvider : SpDataProviderBase<AllotOnPassageLinePageParam>
    {
        public AllotOnPassageLineDataProvider(AllotOnPassageLinePageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            IsFirstSkipQuery = false;
        }
        /// <summary>
        /// Copies eleven filter fields into the existing queryParams object. Fields it does not
        /// list, such as IsShowPath and OrderBy, keep their earlier values on that object.
        /// </summary>
        public override void SetQueryParams(AllotOnPassageLinePageParam argument)
        {
            this.queryParams.PID = argument.PID;
            this.queryParams.ParID = argument.ParID;
            this.queryParams.PCID = argument.PCID;
            this.queryParams.BrandID = argument.BrandID;
            this.queryParams.KINID = argument.KINID;
            this.queryParams.KOUTID = argument.KOUTID;
            this.queryParams.SID = argument.SID;
            this.queryParams.EntryCode = argument.EntryCode;
            this.queryParams.Standard = argument.Standard;
            this.queryParams.Type = argument.Type;
            this.queryParams.ProducingArea = argument.ProducingArea;
        }
        /// <summary>
        /// Same page arithmetic as the detail report. For example, first=0 and count=25 give page
        /// 1, and first=25 gives page 2.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            decimal pageNo = 1; ;
            if (count != 0)
                pageNo = Math.Ceiling((decimal)(first + 1) / count);

            SqlDbParameters sdp = new SqlDbParameters();
            sdp.Add("@OperatorID", SessionManager.EID);
            // String filters go through AsEmptyIfNull before binding; the int PID and SID are sent
            // as they are.
            sdp.Add("@Parid", queryParams.ParID.AsEmptyIfNull());
            sdp.Add("@Pid", queryParams.PID);
            sdp.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            sdp.Add("@KInID", queryParams.KINID.AsEmptyIfNull());
            sdp.Add("@KOutID", queryParams.KOUTID.AsEmptyIfNull());
            sdp.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            sdp.Add("@SID", queryParams.SID);
            sdp.Add("@EntryCode", queryParams.EntryCode.AsEmptyIfNull());
            sdp.Add("@Standard", queryParams.Standard.AsEmptyIfNull());
            sdp.Add("@Type", queryParams.Type.AsEmptyIfNull());
            sdp.Add("@ProducingArea", queryParams.ProducingArea.AsEmptyIfNull());
            sdp.Add("@PageNo", pageNo);
            sdp.Add("@PageSize", count);
            sdp.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            // Output parameters the procedure fills: a column count and three decimal totals with
            // precision 28 and scale 8. They are read back from sdp after the call.
            sdp.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);
            sdp.Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sdp.Add("@sum_costtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            sdp.Add("@sum_floatqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            DataTable dataTable = null;

            using (var db = DbContextFactory.Create())
            {
                dataTable = db.QueryDataTable("Web_AllotOnPassageLine", sdp, null, null, CommandType.StoredProcedure);
            }

            // The item count is set from the output parameter whether or not rows came back.
            SetItemCount(sdp.Get<int>("@StockColumnCount"));
            // sumData is cleared on every query. An empty page therefore leaves no totals, and
            // AddSummaryItems adds nothing.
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
            // Adds only the three totals Query stored. This provider does not call a base summary
            // method.
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("costtotal", sumData["costtotal"]);
                items.Add("floatqty", sumData["floatqty"]);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // Returns the sumData filled by the last Query, with the count taken from
            // "intRowCount" (default 0).
            itemCount = rowCount.GetValue("intRowCount", 0);
            return sumData;
        }
    }

    [Serializable]
    public class AllotOnPassageLinePageParam : PageBaseParams
    {
        public int PID { get; set; }

        public string PCID { get; set; }

        public string ParID { get; set; }

        public string BrandID { get; set; }

        public string KINID { get; set; }

        public string KOUTID { get; set; }

        public int SID { get; set; }

        public string EntryCode { get; set; }

        public string Standard { get; set; }

        public string Type { get; set; }

        public string ProducingArea { get; set; }

        /// <summary>
        /// Read only by the controller to set showpath.
        /// </summary>
        public bool IsShowPath { get; set; }

    }
}
