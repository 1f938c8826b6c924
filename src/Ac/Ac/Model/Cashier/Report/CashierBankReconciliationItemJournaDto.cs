using System;
using Ac.Model.Enum.Bill;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// Carries one cashier journal detail row for the bank reconciliation view. Amounts come in two
    /// sets: BorrowTotal and LoanTotal hold the local-currency values, and the Y-suffixed pair
    /// holds the original-currency values, with Rate and Cid alongside. Nothing in this class keeps
    /// the two sets consistent, so whoever fills it must set both. The Str fields
    /// (SettlementDateStr, VoucherNoStr, AccountCheckDateStr) are plain settable properties and are
    /// not computed from their typed counterparts here. If a date or voucher number changes, the
    /// matching string has to be updated too, or the two will disagree. SettlementDate and
    /// AccountCheckDate are nullable and may be absent, so display and filter code must handle
    /// null. The type is marked Serializable, so any field type added later must also be
    /// serializable.
    /// </summary>
    [Serializable]
    public class CashierBankReconciliationItemJournaDto
    {
        /// <summary>
        /// 出纳日记账明细表ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 业务日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 结算日期
        /// </summary>
        public DateTime? SettlementDate { get; set; }
        /// <summary>
        /// 结算日期输出
        /// </summary>
        public string SettlementDateStr { get; set; }
        /// <summary>
        /// 账户
        /// </summary>
        public int Aid { get; set; }
        /// <summary>
        /// 客商(对方单位)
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
        /// 借方本币
        /// </summary>
        public decimal BorrowTotal { get; set; }
        /// <summary>
        /// 贷方本币
        /// </summary>
        public decimal LoanTotal { get; set; }
        /// <summary>
        /// 借方原币
        /// </summary>
        public decimal BorrowTotalY { get; set; }
        /// <summary>
        /// 贷方原币
        /// </summary>
        public decimal LoanTotalY { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        public long SettlementType { get; set; }
        /// <summary>
        /// 结算方式名称
        /// </summary>
        public string SettlementNo { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 账户名称
        /// </summary>
        public string Afullname { get; set; }
        /// <summary>
        /// 客商（对方单位）名称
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
        /// 凭证号
        /// </summary>
        public int VoucherNo { get; set; }
        /// <summary>
        /// 凭证类型
        /// </summary>
        public BillVoucherType VoucherType { get; set; }
        /// <summary>
        /// 凭证号字符串
        /// </summary>
        public string VoucherNoStr { get; set; }
        /// <summary>
        /// 对账状态
        /// </summary>
        public int AccountCheckState { get; set; }
        /// <summary>
        /// 对账日期
        /// </summary>
        public DateTime? AccountCheckDate { get; set; }
        /// <summary>
        /// 对账日期
        /// </summary>
        public string AccountCheckDateStr { get; set; }
        /// <summary>
        /// 业务单据来源
        /// </summary>
        public int BillSource { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime CreateDate { get; set; }
    }
}
