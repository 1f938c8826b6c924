using System;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 出纳日记账
    /// </summary>
    [Serializable]
    public class CashierAccountiTeconciliationListDto
    {
        /// <summary>
        /// 
        /// </summary>
        public long Caid { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public int Aid { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public string AUserCode { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// 期初
        /// </summary>
        public decimal CashierTotalIni { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public decimal VoucherTotalIni { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal DifferenceTotalIni { get; set; }

        /// <summary>
        /// 本期借方
        /// </summary>
        public decimal CashierTotalJ { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public decimal VoucherTotalJ { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal DifferenceTotalJ { get; set; }
        /// <summary>
        /// 本期贷方
        /// </summary>
        public decimal CashierTotalD { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public decimal VoucherTotalD { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal DifferenceTotalD { get; set; }
        /// <summary>
        /// 余额
        /// </summary>
        public decimal CashierTotalEnd { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public decimal VoucherTotalEnd { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal DifferenceTotalEnd { get; set; }
          

    }
}
