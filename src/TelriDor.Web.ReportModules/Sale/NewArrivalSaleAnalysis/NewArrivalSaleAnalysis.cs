/*
 * Sets up the new-arrival sale analysis report page: after the base initialization it stores in
 * Context the currency mode, a data provider built from the page parameters, a default date range
 * from the month's first day to the current date, and the export and print permission flags.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Sale.NewArrivalSaleAnalysis;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Sale.NewArrivalSaleAnalysis
{
    /// <summary>
    /// 新品销售分析
    /// </summary>
    public class NewArrivalSaleAnalysis : ReportBaseController<NewArrivalSaleAnalysisPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            Context["DataSource"] = new NewArrivalSaleAnalysisDataProvider(pageParams);
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            // Both permission flags are read once, at initialization, from LimitSetting entries
            // specific to this report.
            Context["isExport"] = LimitSetting.LIMIT_SALES_NEWARRIVALSALE_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SALES_NEWARRIVALSALE_PRINT;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageID = "LIMIT_SALES_NEWARRIVALSALE_QUREY", PageTitle = "新品销售分析" };
        }
    }
}
