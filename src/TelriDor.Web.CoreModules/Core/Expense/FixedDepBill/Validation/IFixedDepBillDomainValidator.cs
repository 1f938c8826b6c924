using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Expense.FixedDepBill.Validation
{
    /// <summary>
    /// 部门固定费用单的领域验证器接口: the save and post checks of IDomainValidator that its domain service calls.
    /// </summary>
    public interface IFixedDepBillDomainValidator : IDomainValidator
    {
    }
}
