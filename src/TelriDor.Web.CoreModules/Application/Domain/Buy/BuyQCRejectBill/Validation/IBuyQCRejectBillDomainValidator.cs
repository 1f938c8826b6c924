using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCRejectBill.Validation
{
    /// <summary>
    /// 采购验退单的领域验证器：保存与审核前的校验
    /// </summary>
    public interface IBuyQCRejectBillDomainValidator : IDomainValidator
    {
    }
}
