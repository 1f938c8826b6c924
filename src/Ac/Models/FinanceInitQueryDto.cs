/*
 * Extends Ac_Bas_Account_Dto with one record's flag, ids and paired amounts, as returned by an
 * opening-balance query.
 */
using System;

namespace Models
{
    /// <summary>
    /// 财务初始查询
    /// </summary>
    [Serializable]
    public class FinanceInitQueryDto : Ac_Bas_Account_Dto
    {
        public bool IsCheckItem { get; set; }
        /// <summary>
        /// A long, like the Id of Ac_Bas_Finance_Init_Dto. Cid and Aid appear on both classes.
        /// </summary>
        public long IniId { get; set; }
        public int Cid { get; set; }
        public int Aid { get; set; }
        public decimal YearTotal { get; set; }
        public decimal YearTotalY { get; set; }
        public decimal YearBorrow { get; set; }
        public decimal YearBorrowY { get; set; }
        public decimal YearLoan { get; set; }
        public decimal YearLoanY { get; set; }
        public decimal IniTotal { get; set; }
        public decimal IniTotalY { get; set; }
        public decimal PlTotal { get; set; }
        public decimal PlTotalY { get; set; }
    }
}
