using Ac.Model.Enum.Bill;
using System;

namespace Ac.Model.Accounting
{
    /// <summary>
    /// 单据转凭证-导入数据源头Dto
    /// </summary>
    [Serializable]
    public class BusinessBillVoucherImportHeadDto
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 是否已生成凭证
        /// </summary>
        public bool IsImportVoucher { get; set; }

        /// <summary>
        /// 凭证主表编号
        /// </summary>
        public long VoucherId { get; set; }

        /// <summary>
        /// 凭证编号
        /// </summary>
        public int VoucherNo { get; set; }

        /// <summary>
        /// 凭证类型
        /// </summary>
        public BillVoucherType VoucherType { get; set; }

        /// <summary>
        /// 凭证编号
        /// </summary>
        public int VoucherNoStr { get; set; }

        /// <summary>
        /// 业务日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 业务编号
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 客户编号
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 客户编码+名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 交易客户编号
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 交易客户编码+名称
        /// </summary>
        public string DealFullName { get; set; }

        /// <summary>
        /// 经办人编号
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 经办人编码+名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 仓库编号
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 仓库编码+名称
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 仓库编号
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 仓库编码+名称
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 部门编号
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门编码+名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 结算方式编号
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 付款方式编号
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal NDiscountMoney { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 委外加工商
        /// </summary>
        public int BSubcontractingId { get; set; }

        /// <summary>
        /// 客户编码+委外加工商
        /// </summary>
        public string BSubcontractingFullName { get; set; }

        /// <summary>
        /// 调出客户编号
        /// </summary>
        public int OutBids { get; set; }

        /// <summary>
        /// 转出客户编码+名称
        /// </summary>
        public string BOutFullName { get; set; }

        /// <summary>
        /// 调入客户编号
        /// </summary>
        public int InBids { get; set; }

        /// <summary>
        /// 调入客户编码+名称
        /// </summary>
        public string BInFullName { get; set; }

        /// <summary>
        /// 客户类型
        /// </summary>
        public int ChargeoffType { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal ChargeoffTotal { get; set; }

        /// <summary>
        /// 收支往来科目编号数组
        /// </summary>
        public int Kid { get; set; }

        /// <summary>
        /// 收支往来科目编码+名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 生产车间
        /// </summary>
        public int InWorkshopId { get; set; }

        /// <summary>
        /// 客户编码+加工商
        /// </summary>
        public string InWorkshopFullName { get; set; }

        /// <summary>
        /// 收支客户
        /// </summary>
        public int BusinessId { get; set; }

        /// <summary>
        /// BusinessCategory has no doc comment; in VoucherBusinessBillListDto the same field is the
        /// code plus name.
        /// </summary>
        public string BusinessCategory { get; set; }
    }
}
