using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 会计期间,传输对象
    /// </summary>
    [Serializable]
    public class Ac_Bas_Period_Dto  
    {
        /// <summary>
        /// Id
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 帐套id
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 年度
        /// </summary>
        public short FYear { get; set; }
        /// <summary>
        /// 会计期间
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
        /// 天数
        /// </summary>
        public int Day { get; set; }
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
