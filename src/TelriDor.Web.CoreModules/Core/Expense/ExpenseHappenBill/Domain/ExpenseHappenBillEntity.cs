/*
 * Carries the bill's numeric id, which the domain service copies into its result.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseHappenBill.Domain
{
    /// <summary>
    /// 支用费用单对应的领域实体
    /// </summary>
    public class ExpenseHappenBillEntity
    {
        public long BillNumberId { get; set; }
    }
}
