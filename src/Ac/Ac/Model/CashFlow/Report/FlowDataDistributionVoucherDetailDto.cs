using System;

namespace Ac.Model.CashFlow.Report
{
    /// <summary>
    /// 数据分配-数据详情返回-同凭证其他科目详情
    /// </summary>
    [Serializable]
    public class FlowDataDistributionVoucherDetailDto
    {
        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 科目全称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 科目编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 借方
        /// </summary>
        public decimal BorrowTotal { get; set; }
        /// <summary>
        /// 贷方
        /// </summary>
        public decimal LoanTotal { get; set; }
    }
}
