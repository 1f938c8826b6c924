/*
 * Declares one validation call taking two flags; unlike its siblings, it does not extend
 * IDomainValidator.
 */
namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCBill.Validation
{
    /// <summary>
    /// 采购质检单的领域验证器：保存前的校验
    /// </summary>
    public interface IBuyQCBillDomainValidator
    {
        void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck);
    }
}
