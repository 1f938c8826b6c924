/*
 * Holds only the bill id that FixedDepBillDomainService returns on success.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.FixedDepBill.Domain
{
    public class FixedDepBillEntity
    {
        public long BillNumberId { get; set; }  
    }
}
