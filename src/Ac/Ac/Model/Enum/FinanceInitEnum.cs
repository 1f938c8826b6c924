namespace Ac.Model.Enum
{
    /// <summary>
    /// 币种: the local currency is 1 (rate 1), and an account's ValidCid 9999 takes every currency,
    /// as the journal, voucher and bank balance code read them.
    /// </summary>
    public enum SysCurrency
    {
        RMB = 1,
        ALL = 9999
    }

    /// <summary>
    /// 账套: the accounting set whose accounts, periods and opening balances the ledger reads (Sid 2).
    /// </summary>
    public enum SidTypeEnum
    {
        Account = 2
    }

    /// <summary>
    /// Ac_Bas_Account.Type: 损益 is 6, as the account import writes it and the profit-and-loss
    /// carry-forward and closing SQL read it.
    /// </summary>
    public enum AcTypeEnum
    {
        PL = 6
    }
}
