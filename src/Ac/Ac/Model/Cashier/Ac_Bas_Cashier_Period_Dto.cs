/*
 * Holds a cashier period row (Sid, PeriodId, IsEnable) with its year, month and begin and end
 * dates for transfer; it has no table mapping.
 */
using System;

namespace Ac.Model.Cashier
{
    /// <summary>
    /// 出纳开期间
    /// 描述：
    /// </summary>
    [Serializable]
    public class Ac_Bas_Cashier_Period_Dto
    {
        public long Id { get; set; }
        /// <summary>
        /// 账套
        /// 
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 出纳期间
        /// 
        /// </summary>
        public long PeriodId { get; set; }

        /// <summary>
        /// 是否启用
        /// 
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// The year is a short and the month is a byte, so a month value above 255 cannot be held.
        /// </summary>
        public short FYear { get; set; }

        public byte FMonth { get; set; }

        public DateTime FbeginData { get; set; }

        public DateTime FEndData { get; set; }

    }
}
