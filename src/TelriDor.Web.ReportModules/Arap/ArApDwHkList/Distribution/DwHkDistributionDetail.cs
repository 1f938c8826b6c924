/*
 * Sets up the distribution detail page. Initialize puts the dates, currency flag and print and
 * export limits into Context, along with a DwHkDistributionDetailDataProvider built from
 * pageParams. GetLoadUrl is exposed as a web method.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Distribution
{
    public class DwHkDistributionDetail : ReportBaseController<DwHkDistributionDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["IsForeignCurrency"] = Config.UserConfigSetting.IsForeignCurrency;
            Context["isprint"] = Config.LimitSetting.LIMIT_BTYPEBANKMONEY_PRINT;
            Context["isexport"] = Config.LimitSetting.LIMIT_BTYPEBANKMONEY_EXPORT;

         
            Context["DwHkFxFbDetailDataSource"] = new DwHkDistributionDetailDataProvider(this.pageParams);
        }

        /// <summary>
        /// Forwards the bill type to SelectorUtilsService.GetLoadUrl and returns its BillLoadUrl as
        /// is.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// Sets only the title; PageID stays at its default.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "结算单位回款分布明细"
            };
        }
    }
}
