/*
 * Page parameters for the fee-sharing bill page, adding nothing to BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeShareFee
{
    public class SelfMadeShareFeeBillPageParams : BillPageBaseParams
    {
    }
}
