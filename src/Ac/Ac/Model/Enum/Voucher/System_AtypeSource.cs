using System;

namespace Ac.Model.Enum.Voucher
{
    /// <summary>
    /// 会计科目来源
    /// </summary>
    public enum AtypeSource
    {
        /// <summary>
        /// The Description text is the display label, so changing it changes what users see, not
        /// the stored value.
        /// </summary>
        [global::System.ComponentModel.Description("无效科目来源")]
        None = 0,
        [global::System.ComponentModel.Description("单据表头对应科目")]
        IndexAtype = 2,
        [global::System.ComponentModel.Description("单据表头往来科目")]
        IndexBtype = 3,
        [global::System.ComponentModel.Description("单据明细费用科目")]
        DetailFee = 4,
        [global::System.ComponentModel.Description("单据明细收入科目")]
        DetailRevenue = 5,
        [global::System.ComponentModel.Description("单据账户自动取值")]
        DetailAccount = 6,
        [global::System.ComponentModel.Description("费用类自动取值")]
        FeeAuto = 7, 
        [global::System.ComponentModel.Description("商品存货自动取值")]
        PtypeStockAtuo = 8,
        [global::System.ComponentModel.Description("商品收入自动取值")]
        PtypeRevenueAtuo = 9,
        [global::System.ComponentModel.Description("商品成本自动取值")]
        PtypeCostAuto = 10,
        [global::System.ComponentModel.Description("手工选择")]
        ManuaSelection = 11,
        [global::System.ComponentModel.Description("自动取值")]
        Atuo = 12
    }

    /// <summary>
    /// 流水号规则
    /// </summary>
    [Serializable]
    public enum VoucherNoRuleType
    {
        //1自然日期 2会计月份 3会计年份
        Day = 1,
        /// <summary>
        /// Sets how often the serial number restarts: per calendar day, per accounting month or per
        /// accounting year.
        /// </summary>
        AccountingPeriod = 2,
        AccountingYear = 3
    }

    /// <summary>
    /// 凭证摘要合并类型
    /// </summary>
    public enum VoucherSummaryType
    {
        /// <summary>
        /// Chooses which bill field vouchers are grouped by when their summaries are merged; 0
        /// merges nothing.
        /// </summary>
        None = 0,
        BillNumberId =1,
        BillDate = 2,
        EID = 3,
        DID = 4,
        DealBID = 5,
        BID = 6,
        ItemClass = 7,
        Serial = 8,
        /// <summary>
        /// 报销确认应收待核销 (fee bills, one voucher a settlement unit: GroupKey is read as a BID)
        /// </summary>
        FinancialConfirmPayment = 9,
        /// <summary>
        /// 报销确认应收 (fee bills, one voucher a bill)
        /// </summary>
        FinancialCollectionConfirmation = 10,
        // numbers not shown by the project
        按业务类型汇总 = 11,
        将所有项合并为一条分录 = 12,
        按客户汇总 = 13,
        按供应商汇总 = 14,
        /// <summary>
        /// The names the batch import gives the three modes it refuses for pay bills, as the
        /// import page refuses 将所有项合并为一条分录, 按客户汇总 and 按供应商汇总
        /// </summary>
        SummaryCase = 将所有项合并为一条分录,
        SummarySettleUnit = 按客户汇总,
        SummarySettle = 按供应商汇总
    }
}
