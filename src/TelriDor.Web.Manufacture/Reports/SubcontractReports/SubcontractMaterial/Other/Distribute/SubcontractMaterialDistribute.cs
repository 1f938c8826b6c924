/*
 * Controller for the distribution report, which requires a login. It places a distribution data
 * provider built from the page parameters in the view context, together with the export and print
 * permissions of the subcontract material list.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Other.Distribute
{
    [NeedLogin]
    public class SubcontractMaterialDistribute : ReportBaseController<SubcontractMaterialDistributePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["StockDistributeDataSource"] = new SubcontractMaterialDistributeDataProvider(pageParams);
            this.Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTMATERIALLIST_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTMATERIALLIST_PRINT;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }
    }
}
