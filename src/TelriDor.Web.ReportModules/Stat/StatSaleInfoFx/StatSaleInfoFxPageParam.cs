using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stat.StatSaleInfoFx
{
    /// <summary>
    /// 销售经营情况统计参数
    /// </summary>
    [Serializable]
    public class StatSaleInfoFxPageParam : PageBaseParams
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 开始年份
        /// </summary>
        public int StartYear { get; set; }
        /// <summary>
        /// 结束年份
        /// </summary>
        public int EndYear { get; set; }
        /// <summary>
        /// 开始月份
        /// </summary>
        public int StartMonth { get; set; }
        /// <summary>
        /// 结束月份
        /// </summary>
        public int EndMonth { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string DID { get; set; }
        /// <summary>
        /// 系列
        /// </summary>
        public string SID { get; set; }
        /// <summary>
        /// 报表类型
        /// </summary>
        public string Type { get; set; }
    }
}
