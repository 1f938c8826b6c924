/*
 * Sets up the free-item sales line report page and supplies its rows. The controller's constructor
 * resolves IPublicAppService and loads the column-visibility rights for the current EID.
 * Initialize then fills the page Context with default dates, permission and grid flags, and a
 * PtypeItemSaleLineDataProvider built from the page parameters. That provider turns the parameter
 * object plus session values into stored-procedure arguments, runs Web_QueryPtypeItemSaleBuyLine,
 * and names the columns to be summed in the summary row.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Sale.PtypeItemSale
{
    public class PtypeItemSaleLine : ReportBaseController<PtypeItemSaleLinePageParams>
    {
        public override void Initialize()
        {
            // Base setup runs before the report-specific Context entries below are written.
            base.Initialize();
            this.Context["stype"] = UserConfigSetting.IfSType;
            this.Context["combinationproduct"] = UserConfigSetting.CombinAtionProduct;
            this.Context["startdate"] = UserConfigSetting.MothFirstDay;
            this.Context["enddate"] = UserConfigSetting.NowDate;
            // The provider keeps this pageParams instance as its query parameters; Query is
            // protected, so it runs from the base provider and not from here.
            this.Context["DataSource"] = new PtypeItemSaleLineDataProvider(this.pageParams);
            this.Context["isPrint"] = LimitSetting.LIMIT_FREEITEM_SALE_SEARCH_PRINT;
            this.Context["isExport"] = LimitSetting.LIMIT_FREEITEM_SALE_SEARCH_EXPORT;
            // True only for grid types 1 and 4; for example Gridtype 2 or 3 yields false.
            this.Context["taxgridtype"] = (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4) ? true : false;
            this.Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_FREEITEM_SALE_SEARCH",
                PageTitle = "商品自由项销售线性表"
            };
        }

        public IPublicAppService PublicAppService { get; }
        public PtypeItemSaleLine() : base()
        {
            PublicAppService = Resolve<IPublicAppService>();
            // Rights are read under the "buyReport" key for the logged-in EID and stored in
            // DtColumns at construction, which always precedes Initialize.
            this.DtColumns = PublicAppService.GetReportGridVisibleControlRight("buyReport", SessionManager.EID);
        }
    }

    [Serializable]
    public class PtypeItemSaleLineDataProvider
        : MemoryDataProviderBase<PtypeItemSaleLinePageParams>
    {
        protected override System.Data.DataTable Query()
        {
            // Arguments are added by name: @SIDS comes from the session's UserInfoSetting.SID,
            // @OperatorID from SessionManager.EID, @QueryType is the literal "sale", and the rest
            // are copied from queryParams.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@startdate", this.queryParams.StartDate);
            parameters.Add("@enddate", this.queryParams.EndDate);
            parameters.Add("@SIDS", UserInfoSetting.SID);
            parameters.Add("@KIDS", this.queryParams.Kid);
            parameters.Add("@PIDS", this.queryParams.Pid);
            parameters.Add("@BIDS", this.queryParams.Bid);
            parameters.Add("@DealBIDS", this.queryParams.DealBid);
            parameters.Add("@EIDS", this.queryParams.Eid);
            parameters.Add("@DIDS", this.queryParams.Did);
            parameters.Add("@BrandIDs", this.queryParams.BrandID);
            parameters.Add("@billType", this.queryParams.BillType);
            parameters.Add("@UserCode", this.queryParams.UserCode);
            parameters.Add("@FullName", this.queryParams.FullName);
            parameters.Add("@itemname", this.queryParams.ItemName);
            parameters.Add("@QueryType", "sale");
            parameters.Add("@itemid", this.queryParams.ItemId);
            parameters.Add("@unitvalue", this.queryParams.UnitValue);
            parameters.Add("@pcid", this.queryParams.PcID);
            // Each call creates its own context, and the using block disposes it after the
            // DataTable has been returned.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return dbContext.QueryDataTable(
                    "Web_QueryPtypeItemSaleBuyLine",
                    parameters);
            }
        }

        /// <summary>
        /// Registers the result columns qty, total, taxtotal and floatqty as summary items.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("total");
            items.Add("taxtotal");
            items.Add("floatqty");
        }

        public PtypeItemSaleLineDataProvider(PtypeItemSaleLinePageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        /// <summary>
        /// Replaces the stored parameter object by reference, so the next Query reads the new
        /// values.
        /// </summary>
        public override void SetQueryParams(PtypeItemSaleLinePageParams argument)
        {
            this.queryParams = argument;
        }
    }

    [Serializable]
    public class PtypeItemSaleLinePageParams : PageBaseParams
    {
        public string Sid { get; set; }

        public string Kid { get; set; }

        public string Pid { get; set; }

        public string Bid { get; set; }

        public string DealBid { get; set; }

        public string Eid { get; set; }

        public string Did { get; set; }
        
        public string BillType { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string ItemName { get; set; }

        public string BrandID { get; set; } = "";
        //查询的类型sale：销售线性  buy：采购线性
        public string QueryType { get; set; }

        public string ItemId { get; set; }

        public int UnitValue { get; set; }

        public string PcID { get; set; }
    }
}
