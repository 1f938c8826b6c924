/*
 * Page parameters for the subcontract fee bill, which adds nothing to the base bill parameters.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractFee
{
    public class SubcontractFeeBillPageParams: BillPageBaseParams
    {
    }
}
