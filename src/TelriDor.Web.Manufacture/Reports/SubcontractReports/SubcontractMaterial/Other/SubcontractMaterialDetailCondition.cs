/*
 * Supplies the date-condition page of the subcontract material detail report. It copies the start
 * and end dates from the page parameters into the context keys sDate and eDate.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Other
{
    public class SubcontractMaterialDetailCondition : ReportBaseController<SubcontractMaterialDetailConditionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["sDate"] = this.pageParams.StartDate;
            this.Context["eDate"] = this.pageParams.EndDate;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }
    }
}
