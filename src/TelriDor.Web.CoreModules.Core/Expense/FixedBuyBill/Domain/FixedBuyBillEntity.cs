/*
 * Holds only the bill id that FixedBuyBillDomainService echoes back on success.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.FixedBuyBill.Domain
{
    public class FixedBuyBillEntity
    {
        public long BillNumberId { get; set; }  
    }
}
