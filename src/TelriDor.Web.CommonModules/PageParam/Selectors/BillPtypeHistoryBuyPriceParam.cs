using TelriDor.Web.Core.Pages;

using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// Parameters for the history buy price lookup, narrowed by goods, partner and bill type.
    /// </summary>
    [Serializable]
    public class BillPtypeHistoryBuyPriceParam : PageBaseParams
    {
        /// <summary>
        /// 货品ID
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 货品名称
        /// </summary>
        public string PFullName { get; set; }

        /// <summary>
        /// 客户Id
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string DealBid { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 排序sql
        /// </summary>
        public string OrderBy { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public int BillType { get; set; }
    }
}
