using System;
using Ac.Model.Enum.Bill;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class CashierAccountiTeconciliationItemCheckDto
    {
        /// <summary>
        /// 
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 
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
        /// 
        /// </summary>
        public int VoucherNo { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public BillVoucherType VoucherType { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public DateTime CreateDate { get; set; }

    }
}
