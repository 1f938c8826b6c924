/*
 * Holds the same string filters as SalePreferStatPageParams for the detail page;
 * SalePreferStatDetail builds its data provider from it and switches on StatType to pick the
 * title.
 */
using System;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Sale.SalePreferStatDetail
{
    /// <summary>
    /// 内容摘要：销售抹零统计详细
    /// </summary>
    [Serializable]
    public class SalePreferStatDetailPageParams : PageBaseParams
    {
        /// <summary>
        /// 区间类型
        /// </summary>
        public string StatType { get; set; }

        public string Sid { get; set; }

        public string Did { get; set; }

        public string Eid { get; set; }

        public string DealBid { get; set; }

        public string BillType { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }
    }
}
