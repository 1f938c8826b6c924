/*
 * Page parameters for the subcontract loss bill page; they add nothing to BillPageBaseParams, and
 * the validator reads the inherited Ini and BillNumberId.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractLoss
{
    public class SubcontractLossBillPageParams : BillPageBaseParams
    {
    }
}
