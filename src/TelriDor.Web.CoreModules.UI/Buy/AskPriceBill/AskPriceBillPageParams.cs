/*
 * Query parameters for the ask-price bill page, adding nothing to BillPageBaseParams.
 */
using System.Web;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Buy.AskPriceBill
{
    public class AskPriceBillPageParams : BillPageBaseParams
    {
    }
}
