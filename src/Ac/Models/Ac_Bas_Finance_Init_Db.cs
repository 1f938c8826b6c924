/*
 * Maps rows of the Ac_Bas_Finance_Init table through SqlSugar. Each row carries one year and
 * month, three ids, and sets of decimal amounts in which every amount has a twin ending in Y. The
 * inherited members come from BasicsDb.
 */
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 财务初始档案
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Finance_Init")]
    public class Ac_Bas_Finance_Init_Db : BasicsDb
    {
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
        public decimal IniQty { get; set; }

        /// <summary>
        /// SqlSugar leaves IsIgnore properties out of the SQL it builds, so FullName is never
        /// stored and holds only what code assigns after a read.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string FullName { get; set; }
    }
}
