using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.ReportModules.Sale.SimplePromoPrice
{
    /// <summary>
    /// Filter values for the promotional price list; FilterStatus accepts 0 to 3 as its comment
    /// lists.
    /// </summary>
    [Serializable]
    public class SimplePromoPricePagaParams : PageBaseParams
    {
        /// <summary>
        /// 商品ID 编码
        /// </summary>
        public string PId { get; set; }
        /// <summary>
        /// 入围ID 编码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 客户 编码
        /// </summary>
        public string BId { get; set; }
        /// <summary>
        /// 采购员 编码
        /// </summary>
        public string KId { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 过滤条件：0 所有，1 已生效，2 未生效，3 已失效
        /// </summary>
        public int FilterStatus { get; set; }

         /// <summary>
        /// 单位ID
        /// </summary>
         public string UId { get; set; }

        /// <summary>
        /// 促销ID
        /// </summary>
         public string PromoteId { get; set; }

    }
}
