/*
 * Holds the filter values for the bill profit report. The data provider copies each property into
 * its stored procedure parameter on every query.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Sale.BillStatisticalProfit
{
    /// <summary>
    /// 整单销售毛利统计 参数
    /// </summary>
    [Serializable]
    public class BillStatisticalProfitPageParams : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        /// <summary>
        /// The string filters start as empty text rather than null. StartDate and EndDate have no
        /// initializer and stay null unless set.
        /// </summary>
        public string Bid { get; set; } = "";
        public string Dealbid { get; set; } = "";
        public string Eid { get; set; } = "";
        /// <summary>
        /// Cid is an int, so an unset value reaches the query as 0.
        /// </summary>
        public int Cid { get; set; }
        public string Maker { get; set; } = "";
        public string Did { get; set; } = "";
        public string Kid { get; set; } = "";
        public string ARID { get; set; } = "";
        public string Billtype { get; set; } = "";
        public string Sid { get; set; } = "";
        public string BillCode { get; set; } = "";
        public string Explain { get; set; } = "";
        public string Comment { get; set; } = "";
        public string DiyConditon { get; set; } = "";
    }
}
