using System;

namespace Ac.Model.Accounting
{
    /// <summary>
    /// （往来、销售、成本）结转-业务单据集合
    /// </summary>
    [Serializable]
    public class VoucherBusinessBillListDto
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberId { get; set; }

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
        /// 经办人编号
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 经办人编码+名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门编号
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门编码+名称
        /// </summary>
        public string DFullName { get; set; }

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
        /// 数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 总金额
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
        /// 委外核算客户
        /// </summary>
        public int BSubcontractingSettlementId { get; set; }

        /// <summary>
        /// 客户编码+名称+委外核算客户
        /// </summary>
        public string BSubcontractingSettlementFullName { get; set; }

        /// <summary>
        /// 加工商
        /// </summary>
        public string WorkshopId { get; set; }

        /// <summary>
        /// 客户编码+b.Subcontracting
        /// </summary>
        public string WorkshopFullName { get; set; }

        /// <summary>
        /// 收支客户
        /// </summary>
        public int BusinessId { get; set; }
        /// <summary>
        /// 编码+名称
        /// </summary>
        public string BusinessCategory { get; set; }
        /// <summary>
        /// 支出合计
        /// </summary>
        public decimal OutTotal { get; set; }

        /// <summary>
        /// 收入合计
        /// </summary>
        public decimal InTotal { get; set; }

        /// <summary>
        /// 费用合计
        /// </summary>
        public decimal NTotalFee { get; set; }
    }
}
