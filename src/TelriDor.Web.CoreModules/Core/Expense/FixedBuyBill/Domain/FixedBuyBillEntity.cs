/*
 * Carries the bill's numeric id, which the domain service echoes in its result.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.FixedBuyBill.Domain
{
    /// <summary>
    /// 固定费用单对应的领域实体
    /// </summary>
    public class FixedBuyBillEntity
    {
        public long BillNumberId { get; set; }
    }
}
