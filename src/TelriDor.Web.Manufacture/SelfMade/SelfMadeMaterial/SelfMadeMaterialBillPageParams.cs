/*
 * Page parameters for the self-made material bill, adding one flag to the shared bill parameters.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeMaterial
{
    public class SelfMadeMaterialBillPageParams : BillPageBaseParams
    {
        public bool IsSelfMadeTaskGenBill { get; set; }
    }
}
