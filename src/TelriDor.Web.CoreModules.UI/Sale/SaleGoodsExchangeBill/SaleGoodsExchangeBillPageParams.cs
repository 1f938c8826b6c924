/*
 * Parameter type for the goods exchange bill page; the limit validator casts page parameters to
 * it.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Sale.SaleGoodsExchangeBill
{
    public class SaleGoodsExchangeBillPageParams : BillPageBaseParams
    {
        public SaleGoodsExchangeBillPageParams() : base()
        {

        }
        
    }
}
