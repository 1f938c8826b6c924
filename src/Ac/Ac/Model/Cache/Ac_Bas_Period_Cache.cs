using Ac.Model.S3;
using Newtonsoft.Json;
using System;

namespace Ac.Model.Cache
{
    /// <summary>
    /// Cached period row for one account set. FYear and FMonth use the same short and byte types as
    /// ClosingDto and the report DTOs, so the values compare without casts.
    /// </summary>
    [Serializable]
    public class Ac_Bas_Period_Cache
    {
        /// <summary>
        /// 账套SID
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 会计年
        /// </summary>
        public short FYear { get; set; }
        /// <summary>
        /// 会计月
        /// </summary>
        public byte FMonth { get; set; }
        /// <summary>
        /// 会计月开始日期
        /// </summary>
        public DateTime FbeginData { get; set; }
        /// <summary>
        /// 会计月截止日期
        /// </summary>
        public DateTime FEndData { get; set; }
        /// <summary>
        /// 会计年开始日期
        /// </summary>
        public DateTime YbeginData { get; set; }
        /// <summary>
        /// 会计年截止日期
        /// </summary>
        public DateTime YEndData { get; set; }
        /// <summary>
        /// 是否期初期间
        /// </summary>
        public bool IsStartMonth { get; set; }
        /// <summary>
        /// 期间状态
        /// </summary>
        public bool IsCurrent { get; set; }
        /// <summary>
        /// 是否最后一个月
        /// </summary>
        public bool IsMonthEnd { get; set; }
    }
}
