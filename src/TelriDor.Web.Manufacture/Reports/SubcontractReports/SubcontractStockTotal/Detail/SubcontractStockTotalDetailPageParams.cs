/*
 * Holds the filter and sort settings the detail report page sends to its data provider, which
 * copies each property into one stored procedure argument.
 */
using System;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractStockTotal.Detail
{
    [Serializable]
    public class SubcontractStockTotalDetailPageParams : TelriDor.Web.Core.Pages.PageBaseParams
    {
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string Parid { get; set; }

        public string SID { get; set; }

        public string DealBID { get; set; }

        /// <summary>
        /// BID, PCID and MaterialBrandid default to empty strings. The other string filters start
        /// as null and are normalized by the provider with AsEmptyIfNull.
        /// </summary>
        public string BID { get; set; } = "";

        public string SaleOrderBillCode { get; set; }
        public string SubcontractTaskBillCode { get; set; }
        public string PID { get; set; }
        public string PCID { get; set; } = "";
        public string BrandID { get; set; }
        public string MaterialPid { get; set; }
        public string MaterialPcid { get; set; }
        public string MaterialBrandid { get; set; } = "";
        /// <summary>
        /// The int flags default to 0 when the page omits them.
        /// </summary>
        public int ShowRedWord { get; set; }

        public string BillType { get; set; }

        public string BillCode { get; set; }

        public string EID { get; set; }

        public string DID { get; set; }

        public int ShowYuLiang { get; set; }

        public string OrderField { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public int OrderType { get; set; }

        /// <summary>
        /// DiyConditon is passed to the procedure without AsEmptyIfNull, so this empty default is
        /// what it sends when never set.
        /// </summary>
        public string DiyConditon { get; set; } = "";

    }
}
