/*
 * Holds only the bill id that FixedSaleBillDomainService echoes back on success.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.FixedSaleBill.Domain
{
    public class FixedSaleBillEntity
    {
        public long BillNumberId { get; set; }  
    }
}
