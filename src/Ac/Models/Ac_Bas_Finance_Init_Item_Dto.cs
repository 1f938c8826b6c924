/*
 * Mirrors the item table row's ids and amounts without a table mapping. It adds one lowercase
 * fullname string for most of the id fields. Aid and Mid have no matching name field.
 */
using System;

namespace Models
{
    /// <summary>
    /// 财务初始档案子表
    /// </summary>
    [Serializable]
    public class Ac_Bas_Finance_Init_Item_Dto
    {
        /// <summary>
        /// Unlike the table class, this class puts no key attribute on Id.
        /// </summary>
        public long Id { get; set; }
        public long Mid { get; set; }
        public int Aid { get; set; }
        public int Bid { get; set; }
        public int Did { get; set; }
        public int Eid { get; set; }
        public int Kid { get; set; }
        public int Brid { get; set; }
        public int PrId { get; set; }
        public int Sid { get; set; }
        public int Pid { get; set; }
        public decimal IniQty { get; set; }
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
        /// <summary>
        /// Each name string shares its prefix with one id field: b with Bid, d with Did, e with
        /// Eid, k with Kid, br with Brid, pr with PrId, s with Sid and p with Pid.
        /// </summary>
        public string bfullname { get; set; }
        public string dfullname { get; set; }
        public string efullname { get; set; }
        public string kfullname { get; set; }
        public string brfullname { get; set; }
        public string prfullname { get; set; }
        public string sfullname { get; set; }
        public string pfullname { get; set; }
    }
}
