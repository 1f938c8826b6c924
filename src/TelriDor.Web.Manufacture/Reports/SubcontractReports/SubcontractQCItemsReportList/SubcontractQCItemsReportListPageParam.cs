/*
 * Carries the bound filters for a subcontract QC items report: id lists, four bill codes, comment
 * and explain text, two integer display switches and a first-search flag.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractQCItemsReportList
{
    [Serializable]
    public class SubcontractQCItemsReportListPageParam : PageBaseParams
    {
        public int OperatorID { get; set; }

        public string SIDs { get; set; }

        public string EIDs { get; set; }

        public string DIDs { get; set; }

        public string StockTypeIds { get; set; }

        public string PTypeIDs { get; set; }

        public string PIDs { get; set; }

        public string BrandIDs { get; set; }

        public string QCItemIDS { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        public string SubcontractTaskBillCode { get; set; }
        public string SubcontractSendBillCode { get; set; }
        public string SubcontractQCBillCode { get; set; }
        public string SubcontractReceiveBillCode { get; set; }

        /// <summary>
        /// ifShowBillCode and ifShowPType are declared as int rather than bool, so any integer
        /// value can be bound.
        /// </summary>
        public int ifShowBillCode { get; set; }

        public int ifShowPType { get; set; }

        /// <summary>
        /// The initializer sets this to true, so it stays true unless binding assigns another
        /// value.
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;

        public string DiyConditon { get; set; } = "";

    }
}
