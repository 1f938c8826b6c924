using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Validation
{
    /// <summary>
    /// 转账单的领域验证器：保存与过账前的校验
    /// </summary>
    public interface IMoveMoneyBillDomainValidator : IDomainValidator
    {
    }
}
