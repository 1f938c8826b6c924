/*
 * The validator contract for batch top-up bills extends IDomainValidator with a check that takes a
 * vipid.
 */
using TelriDor.Web.VipModules.Core.Common.Validation;

namespace TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Validation
{
    /// <summary>
    /// 储值卡批量充值验证器
    /// </summary>
    public interface IVipAddMoneyBatchBillDomainValidator : IDomainValidator
    {
        void VipValidation(int vipid);
    }
}
