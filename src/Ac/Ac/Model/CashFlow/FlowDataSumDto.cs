using System;

namespace Ac.Model.CashFlow
{
    /// <summary>
    /// 数据统计-返回实体
    /// </summary>
    [Serializable]
    public class FlowDataSumDto
    {
        /// <summary>
        /// 借方金额
        /// </summary>
        public decimal BorrowTotal { get; set; }
        /// <summary>
        /// 贷方金额
        /// </summary>
        public decimal LoanTotal { get; set; }
        /// <summary>
        /// 流入金额
        /// </summary>
        public decimal InTotal { get; set; }
        /// <summary>
        /// 流出金额
        /// </summary>
        public decimal OutTotal { get; set; }
    }
}
