/*
 * Serializable filter state for the QC report query page. BuyQCItemsReportListDataProvider reads
 * each string here and converts null or empty to "" before calling the procedure.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Web;


namespace TelriDor.Web.ReportModules.Buy.BuyQCItemsReportList
{
    [Serializable]
    public class BuyQCItemsReportListPageParam : PageBaseParams
    {
        public int OperatorID { get; set; }

        /// <summary>
        /// Defaults to true and is handed to the base data source as its skip-first-search
        /// argument.
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;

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
        public string DiyConditon { get; set; } = "";
        public string BuyOrderBillCode { get; set; }   //采购订单单号
        public string BuySendBillCode { get; set; }    //采购发货通知单单号
        public string BuyQCBillCode { get; set; }      //采购质检单单号
        public string BuyBillCode { get; set; }      // 采购单据单号

        public int ifShowBillCode { get; set; }

        public int ifShowPType { get; set; }
    }
}
