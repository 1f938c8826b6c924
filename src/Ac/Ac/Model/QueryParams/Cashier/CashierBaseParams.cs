using System;

namespace Ac.Model.QueryParams.Cashier
{
    /// <summary>
    /// 日记账凭证
    /// </summary>
    [Serializable]
    public class CashierJournalUsingVoucherQueryParams
    {
        /// <summary>
        /// Caids is an array reference that defaults to null, so a query built without accounts
        /// passes null rather than an empty list. DateStart and DateEnd default to
        /// DateTime.MinValue when left unset.
        /// </summary>
        public int Sid { get; set; }
        public DateTime DateStart { get; set; }
        public DateTime DateEnd { get; set; }
        public long[] Caids { get; set; }
        public int VoucherState { get; set; }
    }

    /// <summary>
    /// 日记账列表
    /// </summary>
    [Serializable]
    public class CashierJournalListQueryParams
    {
        /// <summary>
        /// 套账编码

        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 开始日期

        /// </summary>
        public DateTime DateStart { get; set; }

        /// <summary>
        /// 结束日期

        /// </summary>
        public DateTime DateEnd { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        public long Caid { get; set; }

        /// <summary>
        /// 来源类型
        /// </summary>
        public int SourceType { get; set; }

        /// <summary>
        /// 核算维度
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 相关凭证
        /// </summary>
        public int VoucherRelation { get; set; }

        /// <summary>
        /// 结算日期
        /// </summary>
        public string SettlementDate { get; set; }

        /// <summary>
        /// 结算号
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
    }

    /// <summary>
    /// Account list filter. The string members default to null when not set, and Cid and State
    /// default to zero.
    /// </summary>
    [Serializable]
    public class CashierAccountListQueryParams
    {
        /// <summary>
        /// 套账编码

        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 户号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 户名
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 账户类型（资金/银行）
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 账户状态
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// Free-text remark filter; null when not set.
        /// </summary>
        public string Comment { get; set; }
    }

    /// <summary>
    /// 户报表
    /// </summary>
    [Serializable]
    public class CashierAccountBillListQueryParams
    {
        /// <summary>
        /// 套账编码

        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 开始日
        /// </summary>
        public DateTime DateStart { get; set; }

        /// <summary>
        /// 结束日
        /// </summary>
        public DateTime DateEnd { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        public long Caid { get; set; }

        /// <summary>
        /// 来源类型
        /// </summary>
        public int SourceType { get; set; }

        /// <summary>
        /// 核算维度
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 结算类型
        /// </summary>
        public long SettlementType { get; set; }

        /// <summary>
        /// 结算号
        /// </summary>
        public string SettlementNo { get; set; }

        /// <summary>
        /// 备注条件
        /// </summary>
        public string Comment { get; set; }
    }

    /// <summary>
    /// 资金日报表
    /// </summary>
    [Serializable]
    public class CashierFundDailyReportQueryParams
    {
        /// <summary>
        /// 套账编码

        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 开始日
        /// </summary>
        public DateTime DateStart { get; set; }

        /// <summary>
        /// 结束日
        /// </summary>
        public DateTime DateEnd { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        public long[] Caids { get; set; }

        /// <summary>
        /// 核算维度
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 账户类型
        /// </summary>
        public int AccountType { get; set; }

        /// <summary>
        /// 账户状态
        /// </summary>
        public int AccountState { get; set; }

        /// <summary>
        /// 不显示日合计
        /// </summary>
        public bool NotDisplayDateWithTotal { get; set; }
    }

    /// <summary>
    /// 账户余额表
    /// </summary>
    [Serializable]
    public class BankBalanceTablelQueryParams
    {
        /// <summary>
        /// 套账编码

        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 截止日
        /// </summary>
        public DateTime DateStart { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        public long[] Caids { get; set; }

        /// <summary>
        /// 核算维度
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 账户状态
        /// </summary>
        public int AccountState { get; set; }

        /// <summary>
        /// 显示合计账
        /// </summary>
        public bool IsShowDifferenceTotalAccount { get; set; }
    }

    /// <summary>
    /// 资金余额表
    /// </summary>
    [Serializable]
    public class CashierBalanceSheetQueryParams
    {
        /// <summary>
        /// 套账编码

        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 开始日
        /// </summary>
        public DateTime DateStart { get; set; }

        /// <summary>
        /// 结束日
        /// </summary>
        public DateTime DateEnd { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        public long[] Caids { get; set; }

        /// <summary>
        /// 核算维度
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 账户类型
        /// </summary>
        public int AccountType { get; set; }

        /// <summary>
        /// 账户状态
        /// </summary>
        public int AccountState { get; set; }
    }

    /// <summary>
    /// 银行存款余额调节表
    /// </summary>
    [Serializable]
    public class CashierBankReconciliationQueryParams
    {
        /// <summary>
        /// 开始日
        /// </summary>
        public DateTime DateStart { get; set; }

        /// <summary>
        /// 结束日
        /// </summary>
        public DateTime DateEnd { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        public long Caid { get; set; }

        /// <summary>
        /// 核算维度
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 含出纳凭证
        /// </summary>
        public bool IncludeCheckBill { get; set; }

        /// <summary>
        /// 借贷方向相反金额相同不做调节
        /// </summary>
        public bool IsDifferentDirectionsAndTotalSame { get; set; }

        /// <summary>
        /// The four members below are toggles and values used to match entries in the
        /// reconciliation. DateDifferenceDay is a plain integer with no range checks here, so a
        /// negative or zero day count reaches the consumer unchanged.
        /// </summary>
        public bool IsDateDifference { get; set; }

        public int DateDifferenceDay { get; set; }

        public bool IsSettlementType { get; set; }

        public bool IsSettlementNo { get; set; }
    }

    /// <summary>
    /// 银行存款余额调节表（详情）
    /// </summary>
    [Serializable]
    public class CashierAccountiTeconciliationItemQueryParams
    {
        /// <summary>
        /// 开始日
        /// </summary>
        public DateTime DateStart { get; set; }

        /// <summary>
        /// 结束日
        /// </summary>
        public DateTime DateEnd { get; set; }

        /// <summary>
        /// 账户
        /// </summary>
        public long Caid { get; set; }

        /// <summary>
        /// 核算维度
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 科目
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 含出纳凭证
        /// </summary>
        public bool IncludeCheckBill { get; set; }

        /// <summary>
        /// Plain integer selector passed through unchecked; its meaning is decided by the code that
        /// reads it.
        /// </summary>
        public int CheckType { get; set; }
    }

    /// <summary>
    /// 银行余额调节表范本
    /// </summary>
    [Serializable]
    public class CashierAccountiTeconciliationListQueryParams
    {
        /// <summary>
        /// Sid and the two dates are value types and default to zero and DateTime.MinValue when
        /// left unset. Caids defaults to null.
        /// </summary>
        public int Sid { get; set; }
        public DateTime DateStart { get; set; }
        public DateTime DateEnd { get; set; }
        /// <summary>
        /// A null array here is distinct from an empty one; code reading it has to handle both.
        /// </summary>
        public long[] Caids
        {
            get; set;
        }
        public int Cid { get; set; }
        public int AccountType { get; set; }

        /// <summary>
        /// 含出纳凭证
        /// </summary>
        public bool IncludeUnbookkeptVouchers { get; set; }

        /// <summary>
        /// Toggle that is passed through unchanged to the code that builds the report.
        /// </summary>
        public bool IsShowDifferenceTotalAccount { get; set; }
    }
}
