using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Validation
{
    /// <summary>
    /// 会计记账凭证的领域验证器接口: the save and post checks of IDomainValidator that its domain service calls.
    /// </summary>
    public interface IAccountCredenceBillDomainValidator : IDomainValidator
    {
    }
}
