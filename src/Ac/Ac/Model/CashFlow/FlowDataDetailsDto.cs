using System;

namespace Ac.Model.CashFlow
{
    /// <summary>
    /// 数据统计-返回实体
    /// 用于后台处理数据统计的业务数据
    /// </summary>
    [Serializable]
    public class FlowDataDetailsDto
    {
        /// <summary>
        /// 账户
        /// </summary>
        public int Aid { get; set; }
        /// <summary>
        /// 本位币借方金额
        /// </summary>
        public decimal BorrowTotal { get; set; }
        /// <summary>
        /// 本位币贷方金额
        /// </summary>
        public decimal LoanTotal { get; set; }
        /// <summary>
        /// 项目目录
        /// </summary>
        public long ProjectId { get; set; }

    }
}
