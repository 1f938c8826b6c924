/*
 * Sets up the page for the table view of the finished-goods cost summary. It prefills the date
 * range and puts the permission flags into the page context. It then builds a
 * SelfMadeReceiveCostListDataProvider from the page params.
 */
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeReceiveCost
{
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Pages;
    using Galbenia.Web.Script.UI;

    public class SelfMadeReceiveCostList : ReportBaseController<SelfMadeReceiveCostListPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The default range runs from the first day of the current month to today, as given by
            // the user config.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["SearchButton"] = LimitSetting.LIMIT_SELFMADERECEIVEGOODSCOSTLIST_SEARCH;
            Context["PrintButton"] = LimitSetting.LIMIT_SELFMADERECEIVEGOODSCOSTLIST_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_SELFMADERECEIVEGOODSCOSTLIST_EXPORT;
            Context["showDetail"] = LimitSetting.LIMIT_SELFMADERECEIVEDETAIL_SEARCH;
            Context["costssource"] = new SelfMadeReceiveCostListDataProvider(pageParams);
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var pageID = base.InitConfigId(entity);

            // The base config ID is discarded, so the result is always
            // "LIMIT_SELFMADERECEIVEGOODSCOSTLIST_SEARCH_0", matching the PageID given in
            // GetPageInfo.
            pageID = "LIMIT_SELFMADERECEIVEGOODSCOSTLIST_SEARCH";


            return string.Format("{0}_0", pageID);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SELFMADERECEIVEGOODSCOSTLIST_SEARCH",
                PageTitle = "完工产品成本汇总表"
            };
        }
    }
}
