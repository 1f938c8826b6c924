/*
 * Carries the string filters for the SalePreferStat query; each property goes to the matching
 * procedure parameter, with null sent as an empty string.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Sale.SalePreferStat
{
    /// <summary>
    /// 内容摘要：销售抹零统计
    /// </summary>
    [Serializable]
    public class SalePreferStatPageParams : PageBaseParams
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

        /// <summary>
        /// Dates stay strings and are passed to the procedure unparsed.
        /// </summary>
        public string StartDate { get; set; }

        public string EndDate { get; set; }
    }
}
