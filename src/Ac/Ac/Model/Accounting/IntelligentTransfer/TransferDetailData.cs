namespace Ac.Model.Accounting.IntelligentTransfer
{
    /// <summary>
    /// Amounts of one account for one sub-ledger key (unit, department, employee, project): the
    /// opening balance, the debit and credit sums, and the amount carried over (TotalY).
    /// </summary>
    public class TransferDetailData
    {
        public int Bid { get; set; }
        public int Did { get; set; }
        public int Eid { get; set; }
        public int Pid { get; set; }
        public decimal IniTotalY { get; set; }
        public decimal BorrowTotalY { get; set; }
        public decimal LoanTotalY { get; set; }
        public decimal TotalY { get; set; }
    }
}
