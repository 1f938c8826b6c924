/*
 * Sets up the loss and overflow summary report page (LIMIT_LOSTOVERFLOW_GATHER_SEARCH), which
 * requires login. Initialize puts into the context a ReportLossSumSelDataProvider built from the
 * page parameters, the export and print permissions, and the user's double-unit setting for the
 * page to use.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System.Web;

namespace TelriDor.Web.ReportModules.Stocks.ReportLossSumSel
{
    [Galbenia.Web.Script.NeedLogin]
    public class ReportLossSumSel : ReportBaseController<ReportLossSumSelPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["LoseOverFlowSearchDataSource"] = new ReportLossSumSelDataProvider(pageParams);
            Context["isExport"] = LimitSetting.LIMIT_LOSTOVERFLOW_GATHER_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_LOSTOVERFLOW_GATHER_PRINT;
            Context["IsDoubleUnit"] = UserConfigSetting.DoubleUnit;
        }

        #region 报表查询基本设置，重载基类方法
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_LOSTOVERFLOW_GATHER_SEARCH",
                PageTitle = "报损报溢汇总查询"
            };
        }
        #endregion
    }
}
