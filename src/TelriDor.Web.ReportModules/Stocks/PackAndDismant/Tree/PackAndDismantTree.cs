/*
 * Sets up the tree report page. Unlike the line and detail pages, the start and end dates placed
 * in Context come from configuration (MothFirstDay and NowDate), not from the page params. Brand
 * visibility, print and export limit flags, DoubleUnit and a PackAndDismantTreeDataProvider built
 * from the page params are added too, and GetPageInfo also sets a PageID.
 */
namespace TelriDor.Web.ReportModules.Stocks.PackAndDismant.Tree
{
	public class PackAndDismantTree:TelriDor.Web.Core.Pages.ReportBaseController<PackAndDismantTreePageParam>
	{
 		public override void Initialize()
        {
             base.Initialize();
            this.Context["startDate"] = TelriDor.Web.Config.UserConfigSetting.MothFirstDay;
            this.Context["endDate"] = TelriDor.Web.Config.UserConfigSetting.NowDate;
            this.Context["IsShowBrand"] = TelriDor.Web.Config.UserConfigSetting.UserPtypeBrand;
            this.Context["isPrint"] =TelriDor.Web.Config.LimitSetting.LIMIT_QP_PACKAGESTAT_PRINT;
            this.Context["isExport"] =TelriDor.Web.Config.LimitSetting.LIMIT_QP_PACKAGESTAT_EXPORT;
            this.Context["DataSource"] = new PackAndDismantTreeDataProvider(pageParams);
            this.Context["doubleunit"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
        }
        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new TelriDor.Web.Core.Pages.ReportPageInfo
            {
                PageID = "LIMIT_QP_PACKAGESTAT",
                PageTitle = "组装拆卸统计树形表"
            };
        }
    }
}
