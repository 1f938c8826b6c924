/*
 * Sets up the subcontract finished-goods cost summary tree page. Initialize first runs the base
 * setup, then fills the page context with a default date range, a display switch, permission keys
 * and a SubcontractCostsTreeDataProvider built from pageParams. The config id and the page info
 * both use the same search permission key.
 */
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractCosts.Tree
{
    /// <summary>
    /// 委外产成品成本汇总树形表
    /// </summary>
    public class SubcontractCostsTree : ReportBaseController<SubcontractCostsTreePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startdate"] = UserConfigSetting.MothFirstDay;//改为本月第一天
            Context["enddate"] = UserConfigSetting.NowDate;

            Context["showStype"] = UserConfigSetting.IfSType;
            Context["SearchButton"] = LimitSetting.LIMIT_SUBCONTRACTGOODSCOSTLIST_SEARCH;
            Context["PrintButton"] = LimitSetting.LIMIT_SUBCONTRACTGOODSCOSTLIST_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_SUBCONTRACTGOODSCOSTLIST_EXPORT;
            Context["showDetail"] = LimitSetting.LIMIT_SUBCONTRACTRECEIVEDETAIL_SEARCH;

            Context["costssource"] = new SubcontractCostsTreeDataProvider(pageParams);

        }
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var cId = base.InitConfigId(entity);
            // The base result is replaced here, so the returned id is always
            // LIMIT_SUBCONTRACTGOODSCOSTLIST_SEARCH_0, whatever the entity holds; the base call
            // still runs.
            cId = "LIMIT_SUBCONTRACTGOODSCOSTLIST_SEARCH";
            return string.Format("{0}_0", cId);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SUBCONTRACTGOODSCOSTLIST_SEARCH",
                PageTitle = "委外产成品成本汇总树形表"
            };
        }
    }
}
