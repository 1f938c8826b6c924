namespace Ac.Model.Report.Init
{
    /// <summary>
    /// Opening-balance row for one account (Aid) and accounting record (Cid). Total and TotalY hold
    /// the current-period and year-to-date figures; the Borrow and Loan members hold the debit-side
    /// and credit-side parts, each with its quantity, for the year and month given.
    /// </summary>
    public class BillInitDto
    {
        /// <summary>
        /// 科目id
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 方向
        /// </summary>
        public bool Direction { get; set; }

        /// <summary>
        /// 核算信息Id
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 会计年份

        /// </summary>
        public int FYear { get; set; }

        /// <summary>
        /// 会计月份

        /// </summary>
        public int FMonth { get; set; }

        /// <summary>
        /// 本期数及合计
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 本年累计数及合计
        /// </summary>
        public decimal TotalY { get; set; }

        /// <summary>
        /// 数量

        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 借方数量

        /// </summary>
        public decimal BorrowQty { get; set; }

        /// <summary>
        /// 借方本期数
        /// </summary>
        public decimal BorrowTotal { get; set; }

        /// <summary>
        /// 借方本年累计数
        /// </summary>
        public decimal BorrowTotalY { get; set; }

        /// <summary>
        /// 贷方数量

        /// </summary>
        public decimal LoanQty { get; set; }

        /// <summary>
        /// 贷方本期数

        /// </summary>
        public decimal LoanTotal { get; set; }

        /// <summary>
        /// 贷方本年累计数

        /// </summary>
        public decimal LoanTotalY { get; set; }

    }
}
