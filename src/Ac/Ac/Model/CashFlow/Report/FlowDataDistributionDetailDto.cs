using System;
using System.Collections.Generic;

namespace Ac.Model.CashFlow.Report
{
    /// <summary>
    /// 数据分配-数据详情返回
    /// </summary>
    [Serializable]
    public class FlowDataDistributionDetailDto
    {
        /// <summary>
        /// 明细项目详情
        /// </summary>
        public List<FlowDataDistributionProjectDetailDto> ProjectDetail { get; set; }
        /// <summary>
        /// 同凭证其他科目详情
        /// </summary>
        public List<FlowDataDistributionVoucherDetailDto> VoucherDetail { get; set; }
    }
}
