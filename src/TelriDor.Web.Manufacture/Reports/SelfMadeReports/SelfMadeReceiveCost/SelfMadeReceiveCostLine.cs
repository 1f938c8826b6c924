/*
 * Sets up the page for the linear view of the finished-goods cost summary. It puts the search,
 * print, export and detail permission flags into the page context. It also creates a
 * SelfMadeReceiveCostLineDataProvider from the page params.
 */
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeReceiveCost
{
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Pages;
    using Galbenia.Web.Script.UI;

    public class SelfMadeReceiveCostLine : ReportBaseController<SelfMadeReceiveCostLinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["SearchButton"] = LimitSetting.LIMIT_SELFMADERECEIVEGOODSCOSTLIST_SEARCH;
            Context["PrintButton"] = LimitSetting.LIMIT_SELFMADERECEIVEGOODSCOSTLIST_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_SELFMADERECEIVEGOODSCOSTLIST_EXPORT;
            Context["showDetail"] = LimitSetting.LIMIT_SELFMADERECEIVEDETAIL_SEARCH;
            Context["costssource"] = new SelfMadeReceiveCostLineDataProvider(pageParams);
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var pageID = base.InitConfigId(entity);

            // The base config ID is replaced by a fixed one. The method therefore always returns
            // "LIMIT_SELFMADERECEIVEGOODSCOSTLIST_SEARCH_LINE_0", matching the PageID given in
            // GetPageInfo.
            pageID = "LIMIT_SELFMADERECEIVEGOODSCOSTLIST_SEARCH_LINE";


            return string.Format("{0}_0", pageID);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SELFMADERECEIVEGOODSCOSTLIST_SEARCH_LINE",
                PageTitle = "完工产品成本汇总线性表"
            };
        }
    }
}
