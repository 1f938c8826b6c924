/*
 * Carries the filters of the not-invoiced statistics query from the page to
 * StatisticsNotInvoiceDataProvider, which copies each of them into a stored procedure parameter.
 */
using TelriDor.Web.Core.Pages;
using System;


namespace TelriDor.Web.ReportModules.Common.StatisticsNotInvoice
{
    [Serializable]
    public class StatisticsNotInvoicePageParam : PageBaseParams
    {
        /// <summary>
        /// A value of 0 makes the provider pass true as its third base constructor argument.
        /// </summary>
        public int IsFirstQuery { get; set; }

        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string PIds { get; set; }
        public string BillTypes { get; set; }
        public string BIds { get; set; }
        public int Cid { get; set; }
        public string KIds { get; set; }
        public string EIds { get; set; }
        public string DIds { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string brandIds { get; set; }
        public string PCIds { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Starts as an empty string, so it is never null unless something sets it to null.
        /// </summary>
        public string DiyConditon { get; set; } = "";
        public string BillCode { get; set; }
        public string MakeOutMode { get; set; }
        public string StockTypeId { get; set; }
    }
}
