/*
 * Page parameter type for the subcontract plan bill page, adding nothing to BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractPlan
{
    public class SubcontractPlanBillPageParams:BillPageBaseParams
    {
    }
}
