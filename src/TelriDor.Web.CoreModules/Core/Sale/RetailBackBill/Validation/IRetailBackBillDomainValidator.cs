/*
 * Adds a parameterless VIP card check to IDomainValidator for retail back bills.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Validation
{
    public interface IRetailBackBillDomainValidator : IDomainValidator
    {
        /// <summary>
        /// VIP卡验证（1、验证VIP卡有效性、合法性；2、验证VIP卡预付款是否足够支付）
        /// </summary>
        void VipValidation();
    }
}
