/*
 * Carries the bill's numeric id, read back by the domain service.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.FixedSaleBill.Domain
{
    /// <summary>
    /// 购销固定费用单对应的领域实体
    /// </summary>
    public class FixedSaleBillEntity
    {
        public long BillNumberId { get; set; }
    }
}
