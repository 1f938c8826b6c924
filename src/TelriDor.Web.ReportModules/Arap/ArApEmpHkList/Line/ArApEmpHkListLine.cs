/*
 * Sets up a report page. After base.Initialize, it publishes the date range from the page
 * parameters, the foreign-currency flag, and the print and export permission flags. The rows come
 * from an ArApEmpHkListLineDataProvider built from the same parameters, under the
 * EmpHkFxLineDataSource key. GetPageInfo only sets the title.
 */
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Line
{
    public class ArApEmpHkListLine : ReportBaseController<ArApEmpHkListLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["IsForeignCurrency"] = TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency;
            Context["isPrint"] = LimitSetting.LIMIT_BANKMONEY_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_BANKMONEY_EXPORT;
            Context["EmpHkFxLineDataSource"] = new ArApEmpHkListLineDataProvider(pageParams);

        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {

                PageTitle = "职员回款分析线形表"

            };
        }
    }
}
