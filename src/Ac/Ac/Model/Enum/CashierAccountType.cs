namespace Ac.Model.Enum
{
    /// <summary>
    /// 出纳账户类型: the AccountType column of Ac_Bas_Cashier_Account, where 1 is a bank account
    /// (the account selector and bank reconciliation pages filter on it).
    /// </summary>
    public enum CashierAccountType
    {
        BankAccount = 1,
    }
}
