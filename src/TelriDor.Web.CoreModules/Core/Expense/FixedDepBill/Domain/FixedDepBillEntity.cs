/*
 * Carries the bill's numeric id, which the domain service returns after a commit.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.FixedDepBill.Domain
{
    /// <summary>
    /// 部门固定费用单对应的领域实体
    /// </summary>
    public class FixedDepBillEntity
    {
        public long BillNumberId { get; set; }
    }
}
