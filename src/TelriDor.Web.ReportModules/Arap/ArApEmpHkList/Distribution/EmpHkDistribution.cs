/*
 * Builds a report page. After base.Initialize, it copies the date range and the skzy filter from
 * the page parameters into the view context and adds print, export and foreign-currency flags. It
 * then gives the view an EmpHkDistributionDataProvider built from the same parameters under the
 * EmpHkFxFbDetailDataSource key. GetPageInfo only supplies the title.
 */
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Distribution
{
    public class EmpHkDistribution : ReportBaseController<EmpHkDistributionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["skzy"] = pageParams.EFullName;
            Context["isPrint"] = LimitSetting.LIMIT_BANKMONEY_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_BANKMONEY_EXPORT;
            Context["IsForeignCurrency"] = TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency;
            Context["EmpHkFxFbDetailDataSource"] = new EmpHkDistributionDataProvider(pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {

                PageTitle = "职员回款分布"

            };
        }
    }
}
