/*
 * Serializable page parameters for a customer's recent-sale detail view, adding BID, EID and
 * integer flags for detail display, search type and search rule to the inherited page parameters.
 */
namespace TelriDor.Web.ReportModules.CustomerProfile
{
    using System;

    using TelriDor.Web.Core.Pages;

    [Serializable]
    public class CustomerLatelySaleDetailPageParam : PageBaseParams
    {
        public int BID { get; set; }

        /// <summary>
        /// 是否显示详情
        /// </summary>
        public int IsShowDetail { get; set; }

        /// <summary>
        /// 搜索类型
        /// </summary>
        public int SearchType { get; set; }

        /// <summary>
        /// 搜索规则
        /// </summary>
        public int SearchRule { get; set; }

        public int EID { get; set; }
    }
}
