/*
 * Maps rows of the Ac_Bas_Finance_Init_Item table through SqlSugar. Each row holds a long Mid, a
 * set of int ids and the same paired amounts (plain and Y) as the header table.
 */
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 财务初始档案子表
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Finance_Init_Item")]
    public class Ac_Bas_Finance_Init_Item_Db
    {
        /// <summary>
        /// The key is not marked as an identity, so the caller must set Id before inserting. A
        /// repeated value breaks the primary key.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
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
        /// The header table class stores Cid as a column, but here it is ignored, so it is never
        /// read from or written to this table.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public int Cid { get; set; }

        /// <summary>
        /// Not stored, like the header's FullName. It is set only by code.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string FullName { get; set; }
    }
}
