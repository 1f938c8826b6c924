/*
 * Sets up the detail report page. Initialize copies the date range from pageParams into Context
 * along with the currency flag, the bill type list and the print and export limits. It also adds
 * an ArApDwHkListDetailDataProvider built from the same pageParams. The page also exposes
 * GetLoadUrl as a web method.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Detail
{
    public class ArApDwHkListDetail : ReportBaseController<ArApDwHkListDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["IsForeignCurrency"] = Config.UserConfigSetting.IsForeignCurrency;
            Context["billTypes"] = BillTypesHelper.GetBillTypeList();
            Context["isprint"] = LimitSetting.LIMIT_BTYPEBANKMONEY_PRINT;
            Context["isexport"] = LimitSetting.LIMIT_BTYPEBANKMONEY_EXPORT;


            Context["DwHkFxDetailDataSource"] = new ArApDwHkListDetailDataProvider(this.pageParams);
        }

        /// <summary>
        /// Exposed to the client as a web method; it hands the bill type straight to
        /// SelectorUtilsService and returns its result unchanged.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_BILLCHECKE_ARAP_SEARCH",
                PageTitle = "结算单位回款明细"
            };
        }
    }
}
