/*
 * Sets up the line report page: Initialize puts the requested start and end dates, the print and
 * export limit flags and the DoubleUnit setting into the page Context, together with a
 * PackAndDismantLineDataProvider built from the same page params, while GetPageInfo supplies only
 * the title.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;


namespace TelriDor.Web.ReportModules.Stocks.PackAndDismant.Line
{
	public class PackAndDismantLine:ReportBaseController<PackAndDismantLinePageParam>
	{
 		public override void Initialize()
        {
             base.Initialize();
            this.Context["startDate"] = base.pageParams.StartDate;
            this.Context["endDate"] = base.pageParams.EndDate;
            
            this.Context["isPrint"] =TelriDor.Web.Config.LimitSetting.LIMIT_QP_PACKAGESTAT_PRINT;
            this.Context["isExport"] =TelriDor.Web.Config.LimitSetting.LIMIT_QP_PACKAGESTAT_EXPORT;
            this.Context["DataSource"] = new PackAndDismantLineDataProvider(pageParams);
            this.Context["doubleunit"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "组装拆卸统计线性表"
            };
        }
    }
}
