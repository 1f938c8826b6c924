using System;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core;

namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalList
{
    /// <summary>
    /// Filter and paging state for the tree report; Serializable so it can be kept with the
    /// provider.
    /// </summary>
    [Serializable]
    public class InOutStockTotalListPageParam : PageBaseParams
    {
        /// <summary>
        /// 起始时间
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 来往单位
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// Parent item id for tree expansion; null or empty means the top level "00000".
        /// </summary>
        public string ParID { get; set; }
        /// <summary>
        /// 多仓库
        /// </summary>
        public string KID { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string EID { get; set; }
        public int unittype { get; set; }
        public string Categoryid { get; set; }
        /// <summary>
        /// 双击根节点
        /// </summary>
        public string IsDoubleClick { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }
    }
}
