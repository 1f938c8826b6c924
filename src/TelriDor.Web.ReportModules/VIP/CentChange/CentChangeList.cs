/*
 * Prepares the CentChange query page. Initialize runs the base setup, fills default dates, then
 * stores a CentChangeListDataProvider and the export and print settings in Context. GetPageInfo
 * supplies the page ID and title.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.VIP.CentChange
{
    /// <summary>
    /// 积分兑换查询
    /// </summary>
    [NeedLogin]
    public class CentChangeList : ReportBaseController<CentChangeListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            BindData();
            this.Context["CentChangeList"] = new CentChangeListDataProvider(this.pageParams);
            this.Context["isExport"] = LimitSetting.LIMIT_JFDHCX_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_JFDHCX_PRINT;
        }
        private void BindData()
        {
            // Unlike the detail page, these dates come from user configuration settings, not from
            // the request's parameters.
            this.Context["startdate"] = UserConfigSetting.MothFirstDay;
            this.Context["enddate"] = UserConfigSetting.NowDate;
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_QP_JFDHCX",
                PageTitle = "积分兑换查询"
            };
        }
    }
}
