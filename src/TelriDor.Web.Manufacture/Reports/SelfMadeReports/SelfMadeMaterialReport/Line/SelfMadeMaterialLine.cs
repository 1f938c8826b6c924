/*
 * Sets the initial values for the production material line report page, which takes its filters
 * from SelfMadeMaterialLinePageParams. It fills the page context with the default date range,
 * display flags and print/export permission keys, and it supplies the page id and title.
 */
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeMaterialReport.Line
{
    using TelriDor.DbConnection;
    using TelriDor.Web.BasicConfigModules;
    using TelriDor.Web.BaseModules;
    using TelriDor.Web.CoreModules.Application;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Pages;

    public class SelfMadeMaterialLine : ReportBaseController<SelfMadeMaterialLinePageParams>
    {
        /// <summary>
        /// Calls base.Initialize first so the base setup runs before these context entries are
        /// added.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The default range runs from UserConfigSetting.MothFirstDay to the current date.
            this.Context["startdate"] = UserConfigSetting.MothFirstDay;
            this.Context["enddate"] = UserConfigSetting.NowDate;
            this.Context["showStype"] = UserConfigSetting.IfSType;
            this.Context["ReportSettingsDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // Print and export use the same permission constants as the list page.
            this.Context["PrintButton"] = LimitSetting.LIMIT_SELFMADEMATERIALLIST_PRINT;
            this.Context["ExportButton"] = LimitSetting.LIMIT_SELFMADEMATERIALLIST_EXPORT;
        }

        public override ReportPageInfo GetPageInfo()
        {
            // The page id and title are fixed strings.
            return new ReportPageInfo() { PageID = "NOT", PageTitle = "生产领料汇总线性表" };
        }
    }
}
