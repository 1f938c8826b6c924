/*
 * Holds the serializable filter state of a purchase QC summary report: a string date range, string
 * id filters, bill codes, QC type and statistics choices, and an optional pass-rate range.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Web;


namespace TelriDor.Web.ReportModules.Buy.BuyQCBill
{
    [Serializable]
    public class BuyQcBillSumReportPageParam : PageBaseParams
    {
        public int OperatorID { get; set; }

        /// <summary>
        /// Defaults to true, so a fresh instance asks its data source to skip the first search.
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;

        /// <summary>
        /// Defaults to 2 unless the page supplies another value.
        /// </summary>
        public int SID { get; set; } = 2;
        public int BillType { get; set; }
        public long BillNumberID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string SIDs { get; set; }
        public string BillCode { get; set; }
        public string OrderBillCode { get; set; }
        public string PQSendBillCode { get; set; }
        public string EIDs { get; set; }
        public string DIDs { get; set; }
        public string BIDs { get; set; }
        public string StockTypeIds { get; set; }
        public string PTypeIDs { get; set; }
        public string PIDs { get; set; }
        public string BrandIDs { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public int PQType { get; set; }
        public int PQStatistics { get; set; }
        /// <summary>
        /// Nullable, so an unset bound stays distinct from a bound of zero.
        /// </summary>
        public decimal? MinPassRate { get; set; }
        public decimal? MaxPassRate { get; set; }
    }
}
