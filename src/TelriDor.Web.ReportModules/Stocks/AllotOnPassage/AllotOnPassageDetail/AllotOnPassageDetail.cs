/*
 * Builds the detail report of goods allotted between stores and still on passage. Initialize fills
 * the page context with print and export permission flags, a showNum flag, a paged data provider
 * and an opening quantity and amount for the filters. The same pageParams object feeds the
 * controller's own queries and the provider. The provider's Query calls a stored procedure that
 * returns page rows plus a totals row, and stores the totals in sumData. AddSummaryItems and DoSum
 * read sumData later, so totals exist only after a query has run and returned rows.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Data;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Stocks.AllotOnPassage.AllotOnPassageDetail
{
    /// <summary>
    /// 调拨在途商品查询明细表
    /// </summary>
    public class AllotOnPassageDetail : ReportBaseController<AllotOnPassageDetailPageParam>
    {
        /// <summary>
        /// Base initialization runs first, and every step after it reads pageParams.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // showNum is true when the selected goods entry has sonnum "0" and also when no entry
            // is found, because CheckBaseIsParent returns false in both cases.
            bool isBaseBigHave = this.CheckBaseIsParent();
            Context["showNum"] = !isBaseBigHave;
            //是否允许打印导出
            Context["allowPrint"] = LimitSetting.LIMIT_ALLOTBILL_GOODSONROUTE_PRINT;
            Context["allowExport"] = LimitSetting.LIMIT_ALLOTBILL_GOODSONROUTE_EXPORT;

            // The provider keeps a reference to the same pageParams instance the controller holds.
            Context["DataSource"] = new AllotOnPassageDetailDataProvider(this.pageParams);

            // When the procedure returns no rows, GetPreDateQtyOrTotal yields 0 for both values.
            // Each value then goes through ToQty or ToTotal and is formatted with the matching
            // configured digit type.
            IDictionary<string, object> obj = GetPreDateQtyOrTotal(pageParams);
            decimal iniqty = Convert.ToDecimal(obj["dcQty"]).ToQty();
            decimal initotal = Convert.ToDecimal(obj["dcTotal"]).ToTotal();
            this.Context["iniqty"] = DigitConfigSetting.FormaDigit(iniqty, DigitType.Qty);
            this.Context["initotal"] = DigitConfigSetting.FormaDigit(initotal, DigitType.Total);
            this.Context["IfUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageTitle = "调拨在途商品查询明细表" };
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Exposed as a web method; it only hands the bill type to SelectorUtilsService.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [WebMethod]
        public IHashObject GetPreDateQtyOrTotal(AllotOnPassageDetailPageParam pageParams)
        {
            decimal qty = 0, total = 0;
            IHashObject obj = new HashObject();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                sdp.Add("@OperatorID", SessionManager.EID);
                sdp.Add("@StartDate", pageParams.StartDate);
                sdp.Add("@PID", pageParams.PID);
                // A KINID of "0" is sent as an empty string, so "0" and "" reach the procedure the
                // same way. Any other value, including null, passes through unchanged.
                sdp.Add("@KID", (pageParams.KINID == "0" ? "" : pageParams.KINID));
                sdp.Add("@EID", pageParams.EID.AsEmptyIfNull());
                sdp.Add("@SID", pageParams.SID);
                // These two flags are fixed at 1 and 0 for this call; the page parameters do not
                // control them.
                sdp.Add("@IsShowAllot", 1);
                sdp.Add("@IsShowStock", 0);
                //执行查询
                foreach (DataRow dr in db.QueryDataTable("Gp_GetPreDateQtyOrTotal", sdp, null, null, CommandType.StoredProcedure).Rows)
                {
                    // If several rows come back, the last row's values win. With no rows, both
                    // values stay 0.
                    qty = Convert.ToDecimal(dr["qty"]); ;
                    total = Convert.ToDecimal(dr["total"]);
                }
                obj["dcQty"] = qty;
                obj["dcTotal"] = total;
            }
            return obj;
        }

        /// <summary>
        /// Reads sonnum for pageParams.PID from bas_ptype. It returns true only when a row exists
        /// and its text is not "0". For example, sonnum 3 gives true, and Initialize then sets
        /// showNum to false.
        /// </summary>
        private bool CheckBaseIsParent()
        {
            bool result = false;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                sdp.Add("@pid", pageParams.PID);
                //执行查询
                DataTable dtb = db.QueryDataTable("select top 1 sonnum from bas_ptype where pid=@pid", sdp, null, null, CommandType.Text);
                if (dtb != null && dtb.Rows.Count > 0)
                {
                    if (dtb.Rows[0]["sonnum"].ToString() != "0")
                    {
                        result = true;
                    }
                }

            }
            return result;
        }
    }

    /// <summary>
    /// 调拨在途商品明细表
    /// </summary>
    [Serializable]
    public class AllotOnPassageDetailDataProvider : ReportSpDataSource<AllotOnPassageDetailPageParam>
    {
        public AllotOnPassageDetailDataProvider(AllotOnPassageDetailPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            // Turns off the base option to skip the first query.
            IsFirstSkipQuery = false;
        }
        public override void SetQueryParams(AllotOnPassageDetailPageParam argument)
        {
            // Replaces queryParams by reference and copies no fields.
            this.queryParams = argument;
        }
        /// <summary>
        /// Converts the zero-based first row into a one-based page. For example, first=40 and
        /// count=20 give ceiling(41/20) = 3. With count 0 the page stays 1 and PageSize 0 is sent.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            decimal pageNo = 1; ;
            if (count != 0)
                pageNo = Math.Ceiling((decimal)(first + 1) / count);

            SqlDbParameters sdp = new SqlDbParameters();
            sdp.Add("@OperatorID", SessionManager.EID);
            sdp.Add("@Parid", queryParams.ParID);
            sdp.Add("@PID", queryParams.PID);
            sdp.Add("@KInID", queryParams.KINID);
            sdp.Add("@KOutID", queryParams.KOUTID);
            sdp.Add("@PCID", queryParams.PCID);
            sdp.Add("@BrandID", queryParams.BrandID);
            sdp.Add("@SID", queryParams.SID);

            sdp.Add("@EID", queryParams.EID.AsEmptyIfNull());
            // An empty start date becomes "1900-01-01". An empty end date becomes today's short
            // date string in the server's current culture.
            sdp.Add("@StartData", string.IsNullOrEmpty(queryParams.StartDate) == true ? "1900-01-01" : queryParams.StartDate);
            sdp.Add("@EndData", string.IsNullOrEmpty(queryParams.EndDate) == true ? DateTime.Now.ToShortDateString() : queryParams.EndDate);

            sdp.Add("@EntryCode", queryParams.EntryCode.AsEmptyIfNull());
            sdp.Add("@Standard", queryParams.Standard.AsEmptyIfNull());
            sdp.Add("@Type", queryParams.Type.AsEmptyIfNull());
            sdp.Add("@ProducingArea", queryParams.ProducingArea.AsEmptyIfNull());

            sdp.Add("@PageNo", pageNo);
            sdp.Add("@PageSize", count);
            sdp.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());

            DataTable[] dts = null;

            using (var db = DbContextFactory.Create())
            {
                // The procedure must return two tables: page rows first, then a totals table. The
                // second table's first row is read below without checks.
                dts = db.ExecuteProcedureEx("Web_AllotOnPassageDetail", sdp, null, null, CommandType.StoredProcedure);
            }
            DataTable dt = dts[0];
            DataTable dt1 = dts[1];
            // The item count comes from StockColumnCount even when the page itself is empty.
            SetItemCount(Convert.ToInt32(dt1.Rows[0]["StockColumnCount"]));

            // Totals are rebuilt only when the page has rows. For an empty page, sumData keeps
            // whatever an earlier query stored.
            if (dt.Rows.Count > 0)
            {
                sumData.Clear();
                sumData.Add("qty", dt1.Rows[0]["sum_qty"]);
                sumData.Add("ReceiveQty", dt1.Rows[0]["sum_ReceiveQty"]);
                sumData.Add("OnPassageQty", dt1.Rows[0]["sum_OnPassageQty"]);
                sumData.Add("FloatQty", dt1.Rows[0]["sum_FloatQty"]);

                // The base adds further totals from the same totals table, using the flags true,
                // true and the user's IsUseDefineTextSum setting.
                base.SumDataAdd(this.sumData, dt1, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            return dt;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Adds the four quantity totals, then lets the base add the rest with the same flags
            // used in Query. If sumData is empty, nothing is added.
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("ReceiveQty", sumData["ReceiveQty"]);
                items.Add("OnPassageQty", sumData["OnPassageQty"]);
                items.Add("FloatQty", sumData["FloatQty"]);

                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The count comes from rowCount's "intRowCount", defaulting to 0. The totals are
            // whatever the last Query left in sumData.
            itemCount = rowCount.GetValue("intRowCount", 0);
            return sumData;
        }

        public override string reportName()
        {
            return "调拨在途商品明细表";
        }
    }

    /// <summary>
    /// Filter values for both the controller and the provider. KINID "0" is treated specially only
    /// by the opening-balance query, and StartDate and EndDate are passed as strings.
    /// </summary>
    [Serializable]
    public class AllotOnPassageDetailPageParam : PageBaseParams
    {
        public int PID { get; set; }

        public string EID { get; set; }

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

        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
}
