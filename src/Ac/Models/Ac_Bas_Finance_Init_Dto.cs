/*
 * Carries the same year, month, id and amount fields as Ac_Bas_Finance_Init_Db, without a table
 * mapping. It adds its own Id, creation and modification dates, and an IsCheckItem flag, but no
 * FullName.
 */
using System;

namespace Models
{
    /// <summary>
    /// 财务初始档案
    /// </summary>
    [Serializable]
    public class Ac_Bas_Finance_Init_Dto
    {
        /// <summary>
        /// A long, like the Mid of the item rows and the IniId of FinanceInitQueryDto.
        /// </summary>
        public long Id { get; set; }
        public int Sid { get; set; }
        public int IniYear { get; set; }
        public int IniMonth { get; set; }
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
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// Nullable, unlike CreateDate, so a record can carry no modification date.
        /// </summary>
        public DateTime? ModifyDate { get; set; }
        public bool IsCheckItem { get; set; }
        public decimal IniQty { get; set; }
    }
}
