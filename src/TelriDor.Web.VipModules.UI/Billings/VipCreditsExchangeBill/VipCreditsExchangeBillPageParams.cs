/*
 * Uses the shared bill page parameters unchanged, under its own type.
 */
using TelriDor.Web.Core.Pages;

using TelriDor.Web.Models;


namespace TelriDor.Web.VipModules.UI.Billings.VipCreditsExchangeBill
{
    public class VipCreditsExchangeBillPageParams : BillPageBaseParams
    {

    }
}
