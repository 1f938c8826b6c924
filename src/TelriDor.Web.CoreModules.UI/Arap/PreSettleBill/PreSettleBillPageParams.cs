/*
 * Reuses the base bill page parameters unchanged and adds no members.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Arap.PreSettleBill
{
    public class PreSettleBillPageParams : BillPageBaseParams
    {

    }
}
