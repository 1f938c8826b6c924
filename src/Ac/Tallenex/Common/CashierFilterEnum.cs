namespace Tallenex.Common.Enum
{
    /// <summary>
    /// 来源筛选: the source filter value that selects every source.
    /// </summary>
    public enum FilterSource
    {
        /// <summary>
        /// 全部; numbers not shown by the project
        /// </summary>
        All = 0
    }

    /// <summary>
    /// 设置编号: the account set a query falls back to when the page sends none.
    /// </summary>
    public enum SettingId
    {
        /// <summary>
        /// 出纳日记账: the cashier set, 2 as the journal services and the cashier period read it
        /// </summary>
        CashierJournalList = 2
    }
}

namespace Tallenex.Common.Cashier.Enum
{
    /// <summary>
    /// 相关凭证筛选 of the cashier journal list; numbers not shown by the project
    /// </summary>
    public enum VoucherRelationFilter
    {
        /// <summary>
        /// Entries linked to no voucher.
        /// </summary>
        None = 0,
        /// <summary>
        /// Every entry, with the voucher where one is linked.
        /// </summary>
        Unassociated = 1
    }

    /// <summary>
    /// 日记账来源筛选
    /// </summary>
    public enum JournalSourceType
    {
        /// <summary>
        /// 调整: the entries the vouchers made (stored sources 2 and 3). It stands beside the stored
        /// sources 1, 2, 3, 6 and 7 that the journal code writes; numbers not shown by the project
        /// </summary>
        Adjust = 8,
        /// <summary>
        /// 银行对账单生成: the stored source of journal entries made from bank statement rows;
        /// numbers not shown by the project
        /// </summary>
        AccountBill = 9
    }
}
