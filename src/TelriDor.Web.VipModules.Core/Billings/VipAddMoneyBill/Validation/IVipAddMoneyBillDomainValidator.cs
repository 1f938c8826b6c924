/*
 * The validator contract for single top-up bills adds a parameterless VipValidation to
 * IDomainValidator.
 */
using TelriDor.Web.VipModules.Core.Common.Validation;

namespace TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill.Validation
{
    /// <summary>
    /// 储值卡充值验证器
    /// </summary>
    public interface IVipAddMoneyBillDomainValidator : IDomainValidator
    {
        void VipValidation();
    }
}
