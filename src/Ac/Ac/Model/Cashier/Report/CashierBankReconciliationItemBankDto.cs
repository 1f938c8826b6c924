using System;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 每日银行现金账
    /// 描述：
    /// </summary>
    [Serializable]
    public class CashierBankReconciliationItemBankDto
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
        /// 
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public long SettlementType { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string SettlementNo { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public int Bid { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal BorrowTotal { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal LoanTotal { get; set; }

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
        public string Comment { get; set; }
        /// <summary>
        /// 对账状态
        /// </summary>
        public int AccountCheckState { get; set; } 
        /// <summary>
        /// 对账日期
        /// </summary>
        public DateTime? AccountCheckDate { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public string? AccountCheckDateStr { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string Bfullname { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string Efullname { get; set; }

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
