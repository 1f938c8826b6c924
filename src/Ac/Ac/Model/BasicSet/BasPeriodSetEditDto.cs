using System;
using System.Collections.Generic;
using Models;

namespace Ac.Model.BasicSet
{
    /// <summary>
    /// 基础设置期初期间设置编辑层需要的实体Dto
    /// </summary>
    [Serializable]
    public class BasPeriodSetEditDto
    {
        /// <summary>
        /// 账期年份
        /// </summary>
        public short FYear { get; set; }
        /// <summary>
        /// 账期月份
        /// </summary>
        public byte FMonth { get; set; }
        /// <summary>
        /// 明细账期
        /// </summary>
        public List<Ac_Bas_Period_Dto> Details { get; set; }
    }
}
