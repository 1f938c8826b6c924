using System;
using Ac.Model.Enum.Bill;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 使用已经生成的业务数据生成出纳主表数据
    /// </summary>
    [Serializable]
    public class CashierJournalUsingVoucherListDto
    {
        /// <summary>
        /// 账套ID
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 凭证时间
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 凭证号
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
        /// 客商
        /// </summary>
        public int Bid { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int Did { get; set; }
        /// <summary>
        /// 职员
        /// </summary>
        public int Eid { get; set; }
        /// <summary>
        /// 账户
        /// </summary>
        public int Aid { get; set; }
        /// <summary>
        /// 普通出纳账户ID
        /// </summary>
        public long Caid { get; set; }
        /// <summary>
        /// 账户名称
        /// </summary>
        public string Afullname { get; set; }
        /// <summary>
        /// 账户名称
        /// </summary>
        public string Acfullname { get; set; }
        /// <summary>
        /// 借方金额
        /// </summary>
        public decimal BorrowTotal { get; set; }
        /// <summary>
        /// 贷方金额
        /// </summary>
        public decimal LoanTotal { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 凭证ID
        /// </summary>
        public long VoucherId { get; set; }
        /// <summary>
        /// 凭证分录ID
        /// </summary>
        public long VoucherItemId { get; set; }
        /// <summary>
        /// 客商名称
        /// </summary>
        public string Bfullname { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string Dfullname { get; set; }
        /// <summary>
        /// 职员名称
        /// </summary>
        public string Efullname { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
    }
}
