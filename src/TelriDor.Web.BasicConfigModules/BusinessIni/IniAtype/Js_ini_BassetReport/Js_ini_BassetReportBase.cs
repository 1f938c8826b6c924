/*
 * Shows the opening balance-sheet report for the current user's SID. Initialize fixes the query
 * parameters (HideZero off, Level 1) before building the grid's data provider and exposing print
 * and export permissions. GetPageInfo ties the page to the LIMIT_INI_ACCOUNT page id.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.DataValidate;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniAtype.Js_ini_BassetReport
{
    public class Js_ini_BassetReportBase : ReportBaseController<Js_ini_BassetReportBasePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            pageParams.SID = UserInfoSetting.SID.ToString();
            pageParams.HideZero = false;
            pageParams.Level = 1;

            this.Context["list"] = new Js_ini_BassetReportBaseDataProvider(pageParams);

            Context["isPrint"] = LimitSetting.LIMIT_INI_ACCOUNT_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_INI_ACCOUNT_EXPORT;
        }

        public override ReportPageInfo GetPageInfo()
        {
            ReportPageInfo reportPage = new ReportPageInfo();
            reportPage.PageID = "LIMIT_INI_ACCOUNT";
            reportPage.PageTitle = "期初资产负债表";
            return reportPage;
        }
    }
}
