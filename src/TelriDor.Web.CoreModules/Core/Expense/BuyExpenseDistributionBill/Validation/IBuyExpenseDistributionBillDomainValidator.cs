using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Validation
{
    /// <summary>
    /// 进货费用分配单的领域验证器接口: the save and post checks of IDomainValidator that its domain service calls.
    /// </summary>
    public interface IBuyExpenseDistributionBillDomainValidator : IDomainValidator
    {
    }
}
