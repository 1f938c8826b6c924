using System;

namespace Ac.Model.CashFlow.Report
{
    /// <summary>
    /// 数据分配-数据详情返回-明细项目详情
    /// </summary>
    [Serializable]
    public class FlowDataDistributionProjectDetailDto
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 方向
        /// </summary>
        public bool Direction { get; set; }
        /// <summary>
        /// 合计
        /// </summary>
        public decimal Total { get; set; }
    }
}
