using System;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 银行日记帐调节
    /// </summary>
    [Serializable]
    public class CashierBankReconciliationItemCheckDto
    {
        /// <summary>
        /// 
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal BorrowTotalY { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal LoanTotalY { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public long SettlementType { get; set; }
        /// <summary>
        /// 结算号
        /// </summary>
        public string SettlementNo { get; set; }

        /// <summary>
        /// 1手工，2对账单，3日记账
        /// </summary>
        public int BillSource { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public DateTime CreateDate { get; set; }

    }
}
