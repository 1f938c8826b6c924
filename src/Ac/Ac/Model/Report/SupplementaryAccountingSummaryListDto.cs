using Ac.Model.Enum.Bill;
using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// 多辅助核算余额汇总表Dto
    /// </summary>
    [Serializable]
    public class SupplementaryAccountingSummaryListDto
    {
        /// <summary>
        /// 科目ID
        /// </summary>
        public int Aid { get; set; }
        /// <summary>
        /// 排序Id
        /// </summary>
        public Int32 SortId { get; set; }
        /// <summary>
        /// 辅助核算ID
        /// </summary>
        public int BaseInfoId { get; set; }
        /// <summary>
        /// 分类名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 年份
        /// </summary>
        public Int32 FYear { get; set; }
        /// <summary>
        /// 月份
        /// </summary>
        public Int32 FMonth { get; set; }
        /// <summary>
        /// 期间
        /// </summary>
        public string PeriodStr { get; set; }
        /// <summary>
        /// 本年累计借方原币
        /// </summary>
        public decimal BorrowTotal { get; set; }
        /// <summary>
        /// 本年累计贷方本币
        /// </summary>
        public decimal LoanTotal { get; set; }
        /// <summary>
        /// 余额本币
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 方向
        /// </summary>
        public int Direction { get; set; }
    }
}
