using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyPQSendBill.Validation
{
    /// <summary>
    /// 采购送检单的领域验证器：保存与审核前的校验
    /// </summary>
    public interface IBuyPQSendBillDomainValidator : IDomainValidator
    {
    }
}
