/*
 * Sets up the distribution detail page. Unlike the other report pages here, it copies the start
 * and end dates from pageParams instead of from configuration defaults. It builds an
 * EmpHkDistributionDetailDataProvider from the same pageParams. GetLoadUrl exposes
 * SelectorUtilsService.GetLoadUrl as a web method.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Distribution
{
    public class EmpHkDistributionDetail : ReportBaseController<EmpHkDistributionDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["EmpHkFxFbMxDetailDataSource"] = new EmpHkDistributionDetailDataProvider(pageParams);
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "职员回款分布明细"
            };
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
