/*
 * Validation contract for sale bills that extends IDomainValidator with pre-post, audit, header,
 * detail, VIP, promotion and virtual stock checks. The audit, header and detail checks receive a
 * SaleBill_LoadBillOutputEntity. ProcessAuditValidation also takes two flags. The remaining checks
 * take no arguments and work on state the validator already holds.
 */
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Validation
{
    public interface ISaleBillDomainValidator : IDomainValidator
    {
        /// <summary>
        /// 审核【过账】前验证
        /// </summary>
        void BeforeProcessAuditValidation();
        /// <summary>
        /// 主档/关键资料修改后过账 ``CruxDataModify''
        /// 基本验证（编辑审核）
        /// </summary>
        void ProcessAuditValidation(SaleBill_LoadBillOutputEntity outDateBill, bool IsCruxDataModify,bool IsPreSaveCheck);

        /// <summary>
        /// 单据表头验证
        /// </summary>
        void ValidPassAuditBillIndex(SaleBill_LoadBillOutputEntity outDateBill);

        /// <summary>
        /// 单据明细表验证
        /// </summary>
        void ValidPassAuditBillDetails(SaleBill_LoadBillOutputEntity outDateBill);

        /// <summary>
        /// VIP卡验证（1、验证VIP卡有效性、合法性；2、验证VIP卡预付款是否足够支付）
        /// </summary>
        void VipValidation();

        /// <summary>
        /// 促销结果筛选
        /// </summary>
        void DoPromoCheckFilter();

        /// <summary>
        /// A second parameterless virtual stock check beside ValidateVirtualStock; the interface
        /// leaves it to callers to decide which one to invoke.
        /// </summary>
        void ValidateVirtualStockAfterSave();

        /// <summary>
        /// 保存前校验虚拟库存
        /// </summary>
        void ValidateVirtualStock();
    }
}
