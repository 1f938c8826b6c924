/*
 * Extends IDomainValidator for sale bills with four audit checks; three of them take a
 * SaleBill_LoadBillOutputEntity, which is why the SaleBill domain namespace is imported. It also
 * adds VIP, promotion-filter and post-save virtual-stock checks, all parameterless.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Validation
{
    /// <summary>
    /// 验证器接口
    /// </summary>
    public interface ISaleBillDomainValidator : IDomainValidator
    {
        void BeforeProcessAuditValidation();

        void ProcessAuditValidation(SaleBill_LoadBillOutputEntity outDateBill);

        void ValidPassAuditBillIndex(SaleBill_LoadBillOutputEntity outDateBill);

        void ValidPassAuditBillDetails(SaleBill_LoadBillOutputEntity outDateBill);

        void VipValidation();

        void DoPromoCheckFilter();

        /// <summary>
        /// 保存后可用库存校验
        /// </summary>
        void ValidateVirtualStockAfterSave();
  }
}
