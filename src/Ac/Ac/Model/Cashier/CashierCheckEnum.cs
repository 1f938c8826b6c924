namespace Ac.Model.Cashier
{
    /// <summary>
    /// 勾对状态 of journal, bank statement and bank init rows (AccountCheckState, and the journal's
    /// CashierCheckState against voucher lines). Uncheck is the 0 that new and edited rows get;
    /// the cancel queries take every state above it as checked. Check and AutoCheck: numbers not
    /// shown by the project.
    /// </summary>
    public enum AccountCheckState
    {
        Uncheck = 0,
        /// <summary>
        /// 手工勾对
        /// </summary>
        Check = 1,
        /// <summary>
        /// 自动勾对
        /// </summary>
        AutoCheck = 2
    }

    /// <summary>
    /// Ac_Bas_Cashier_Bank_Init_Item.DataType: 0 the bank's items read with the bank statement,
    /// 1 the enterprise journal's items read with the journal (as the bank balance table reads them).
    /// </summary>
    public enum CashierBankInitDataType
    {
        Bank = 0,
        Journal = 1
    }

    /// <summary>
    /// Which table a reconciliation row was read from: the journal or bank statement (Bill), or the
    /// bank init items (Local); numbers not shown by the project.
    /// </summary>
    public enum CashierAccountCheckBillSource
    {
        Bill = 1,
        Local = 2
    }
}
