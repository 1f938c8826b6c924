/*
 * Carries the line report's filters from the page to its data provider, which maps each property
 * onto one stored procedure argument.
 */
using System;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractStockTotal.Line
{
    [Serializable]
    public class SubcontractStockTotalLinePageParams : TelriDor.Web.Core.Pages.PageBaseParams
    {
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string Parid { get; set; }

        public string SID { get; set; }

        public string DealBID { get; set; }

        /// <summary>
        /// BID, PCID and MaterialBrandid default to empty strings. PCID and MaterialBrandid reach
        /// the procedure without AsEmptyIfNull, so these defaults keep them non-null when unset.
        /// </summary>
        public string BID { get; set; }="";

        public string SaleOrderBillCode { get; set; }
        public string SubcontractTaskBillCode { get; set; }
        public string PID { get; set; }
        public string PCID { get; set; }=""; 
        public string BrandID { get; set; }
        public string MaterialPid { get; set; }
        public string MaterialPcid { get; set; }
        public string MaterialBrandid { get; set; }=""; 

        public int DisplayZero { get; set; }

        public string BillType { get; set; }

    }
}
