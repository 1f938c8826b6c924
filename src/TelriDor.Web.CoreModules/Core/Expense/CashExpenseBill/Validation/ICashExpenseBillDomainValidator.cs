using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Validation
{
    /// <summary>
    /// 现金费用单的领域验证器接口: the save and post checks of IDomainValidator that its domain service calls.
    /// </summary>
    public interface ICashExpenseBillDomainValidator : IDomainValidator
    {
    }
}
