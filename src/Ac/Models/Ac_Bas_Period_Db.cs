/*
 * Maps one accounting period row of Ac_Bas_Period. It holds the account set Sid, a year and a
 * month, the period's start and end dates, and flags for opening, current and closed status, kept
 * separately for the ledger and the cashier. FYear is a short and FMonth a byte, which bounds the
 * values that can be stored.
 */
using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 会计期间
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Period")]
    public class Ac_Bas_Period_Db : BaseDb  
    {
        /// <summary>
        /// Account set id, as the Dto documents it; the Dto's Day field has no column here.
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 年度
        /// </summary>
        public short FYear { get; set; }
        /// <summary>
        /// 月份
        /// </summary>
        public byte FMonth { get; set; }
        /// <summary>
        /// 起始时间
        /// </summary>
        public DateTime FbeginData { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime FEndData { get; set; }
        /// <summary>
        /// 期初建账
        /// </summary>
        public bool IsStartMonth { get; set; }
        /// <summary>
        /// 当前期间
        /// </summary>
        public bool IsCurrent { get; set; }
        /// <summary>
        /// 期末结账
        /// </summary>
        public bool IsMonthEnd { get; set; }
        /// <summary>
        /// 当前期间
        /// </summary>
        public bool IsCurrentCashier { get; set; }
        /// <summary>
        /// 月末结账
        /// </summary>
        public bool IsMonthEndCashier { get; set; }
    }
}
