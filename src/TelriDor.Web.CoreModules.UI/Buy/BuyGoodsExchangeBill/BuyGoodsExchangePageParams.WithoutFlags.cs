/*
 * Page parameters for this bill, adding nothing to BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyGoodsExchangeBill
{
    public class BuyGoodsExchangePageParams : BillPageBaseParams
    {
    }
}
