/*
 * Query parameters for the consumption-adjustment page; NType is 1 unless passed explicitly.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.VipModules.UI.Billings.VipConsumeAdjustBill
{
    public class VipConsumeAdjustBillPageParams : BillPageBaseParams
    {
        public int NId { get; set; }
        public string View { get; set; }
        public int NType { get; set; } = 1;
    }
}
