/*
 * Sets up the settlement-unit payment detail report page. Initialize runs the base setup, then
 * puts into Context the page's date range, the foreign-currency setting, the bill type list, the
 * print and export limit settings and a data provider. GetLoadUrl lets the page ask, for a bill
 * type, which URL opens that bill.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.ReportModules.Arap.APPaymentList.Detail
{
    public class PaymentListDetail: ReportBaseController<PaymentListDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["startdate"] = this.pageParams.StartDate;
            this.Context["enddate"] = this.pageParams.EndDate;
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            this.Context["billTypes"] = BillTypesHelper.GetBillTypeList();
            this.Context["isprint"] = LimitSetting.LIMIT_BTYPEBANKPAYMONEY_PRINT;
            this.Context["isexport"] = LimitSetting.LIMIT_BTYPEBANKPAYMONEY_EXPORT;

            // The provider gets this same pageParams object, so the grid queries with the criteria
            // the page was opened with.
            this.Context["DwHkFxDetailDataSource"] = new PaymentListDetailDataProvider(this.pageParams);
        }

        /// <summary>
        /// 获取单据加载路径
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        public override ReportPageInfo GetPageInfo()
        {

            return new ReportPageInfo { PageID = "LIMIT_BILLCHECKE_ARAP_SEARCH", PageTitle = "结算单位付款明细" };
        }
    }
}
