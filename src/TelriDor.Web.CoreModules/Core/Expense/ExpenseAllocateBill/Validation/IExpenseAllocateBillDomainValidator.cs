using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseAllocateBill.Validation
{
    /// <summary>
    /// 费用分摊单的领域验证器接口: the save and post checks of IDomainValidator that its domain service calls.
    /// </summary>
    public interface IExpenseAllocateBillDomainValidator : IDomainValidator
    {
    }
}
