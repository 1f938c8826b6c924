/*
 * Empty entity type for price response bills; it declares no data members.
 */
namespace TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain
{
    public class PriceResponseBillEntity
    {
       
    }
}
