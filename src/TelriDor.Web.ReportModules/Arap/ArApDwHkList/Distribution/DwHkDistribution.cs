/*
 * Sets up the distribution report page. Initialize copies the dates and BFullName from pageParams
 * into Context, together with the currency flag and the print and export limits. It then adds a
 * DwHkDistributionDataProvider built from pageParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Distribution
{
    public class DwHkDistribution : ReportBaseController<DwHkDistributionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["bfullname"] = pageParams.BFullName;
            Context["isprint"] = Config.LimitSetting.LIMIT_BTYPEBANKMONEY_PRINT;
            Context["isexport"] = Config.LimitSetting.LIMIT_BTYPEBANKMONEY_EXPORT;

            Context["IsForeignCurrency"] = Config.UserConfigSetting.IsForeignCurrency;
                       
            Context["DwHkFxFbDataSource"] = new DwHkDistributionDataProvider(this.pageParams);
        }


        /// <summary>
        /// Only PageTitle is set here; PageID keeps the default of ReportPageInfo.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "结算单位回款分布"
            };
        }
    }
}
