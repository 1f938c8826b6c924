using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// One line of a reconciliation check: what was checked, how, and what came out.
    /// </summary>
    [Serializable]
    public class FinancialBusinessReconciliationDetailsDto
    {
        /// <summary>
        /// 检验名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 结果
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// 结果备注
        /// </summary>
        public string ResultDescription { get; set; }

        /// <summary>
        /// 关联查询
        /// </summary>
        public string JoinQuery { get; set; }

        /// <summary>
        /// 是否不正常
        /// </summary>
        public bool IsNormal { get; set; }
    }
}
