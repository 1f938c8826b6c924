
/*
 * Holds the bill number identifier that the allocation service returns.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseAllocateBill.Domain
{
    public class ExpenseAllocateBillEntity
    {
        public long BillNumberId { get; set; }
    }
}
