/*
 * Sets up the free-item sales detail report page. Initialize copies the date range and the two
 * names from the incoming page parameters into Context, attaches a PtypeItemSaleDetailDataProvider
 * built from those parameters, and sets permission and grid flags. GetLoadUrl lets the page ask
 * the server for the load URL of a bill type.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Sale.PtypeItemSaleDetail
{
    public class PtypeItemSaleDetail : ReportBaseController<PtypeItemSaleDetailPagaParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["startdate"] = this.pageParams.StartDate;
            this.Context["enddate"] = this.pageParams.EndDate;
            this.Context["pfullname"] = this.pageParams.PFullName;
            this.Context["kfullname"] = this.pageParams.KFullName;
            this.Context["DataSource"] = new PtypeItemSaleDetailDataProvider(this.pageParams);
            this.Context["isPrint"] = LimitSetting.LIMIT_FREEITEM_SALE_SEARCH_PRINT;
            this.Context["isExport"] = LimitSetting.LIMIT_FREEITEM_SALE_SEARCH_EXPORT;
            this.Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            // Grid type 4 turns on both this flag and showDiscount below; grid type 1 sets only
            // this one, and grid type 2 sets only showDiscount.
            this.Context["taxgridtype"] = (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4) ? true : false;
            //启动了二维表，表格列设置折扣率列可见
            this.Context["showDiscount"] = (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4) ? true : false;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "商品自由项销售明细表"
            };
        }

        public IPublicAppService PublicAppService { get; }
        public PtypeItemSaleDetail() : base()
        {
            PublicAppService = Resolve<IPublicAppService>();
            this.DtColumns = PublicAppService.GetReportGridVisibleControlRight("buyReport", SessionManager.EID);
        }

        /// <summary>
        /// Delegates entirely to SelectorUtilsService.GetLoadUrl for the given bill type.
        /// </summary>
        [WebMethod]
        public CommonModules.Selectors.BillLoadUrl GetLoadUrl(int billtype)
        {
            return CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
