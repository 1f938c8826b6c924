using System;
using Ac.Model.Enum.Bill;

namespace Ac.Model.CashFlow.Report
{
    /// <summary>
    /// 数据分配-业务查看返回实体
    /// </summary>
    [Serializable]
    public class FlowDataDistributionListDto
    {
        /// <summary>
        /// 凭证ID
        /// </summary>
        public long VoucherId { get; set; }
        /// <summary>
        /// 凭证时间
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 凭证年份
        /// </summary>
        public short FYear { get; set; }
        /// <summary>
        /// 账户月份
        /// </summary>
        public byte FMonth { get; set; }
        /// <summary>
        /// 凭证会计期间
        /// </summary>
        public string PeriodStr { get; set; }
        /// <summary>
        /// 凭证号带类型
        /// </summary>
        public string VoucherNoStr { get; set; }
        /// <summary>
        /// 凭证号
        /// </summary>
        public int VoucherNo { get; set; }
        /// <summary>
        /// 凭证类型
        /// </summary>
        public BillVoucherType Type { get; set; }
        /// <summary>
        /// 凭证摘要
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 凭证明细摘要
        /// </summary>
        public string DetailsComment { get; set; }
        /// <summary>
        /// 账户名称
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// 账户编码
        /// </summary>
        public string AUserCode { get; set; }
        /// <summary>
        /// 借方金额
        /// </summary>
        public decimal BorrowTotal { get; set; }
        /// <summary>
        /// 贷方金额
        /// </summary>
        public decimal LoanTotal { get; set; }
        /// <summary>
        /// 制单ID
        /// </summary>
        public int CreateId { get; set; }
        /// <summary>
        /// 记账人ID
        /// </summary>
        public int BookId { get; set; }
        /// <summary>
        /// 审核人ID
        /// </summary>
        public int ReviewedId { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string CreateName { get; set; }
        /// <summary>
        /// 记账人名称
        /// </summary>
        public string BookName { get; set; }
        /// <summary>
        /// 审核人名称
        /// </summary>
        public string ReviewedName { get; set; }
        /// <summary>
        /// 是否锁定
        /// </summary>
        public bool IsLock { get; set; }
        /// <summary>
        /// 分配状态 0->未分配 1->已分配 2->无需分配
        /// </summary>
        public byte DistributionState { get; set; }
    }
}
