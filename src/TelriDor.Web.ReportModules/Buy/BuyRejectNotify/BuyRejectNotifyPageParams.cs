/*
 * Serializable filter state for the purchase reject notification report. Every property declared
 * here maps one to one onto a parameter of the Web_Buy_RejectNotify procedure, in the order
 * BuyRejectNotifyDataProvider adds them.
 */
using System;
using System.Web;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Buy.BuyRejectNotify
{
    [Serializable]
    public class BuyRejectNotifyPageParams : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string DealBID { get; set; }
        public string EID { get; set; }
        public string DID { get; set; }
        public string PID { get; set; }
        public string PCID { get; set; }
        public string BrandID { get; set; }
        public string StockTypeID { get; set; }
        public string BuyRejectBillCode { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string BuyOrderBillCode { get; set; }
        public string BuyPQSendBillCode { get; set; }
        public string BuyQCBillCode { get; set; }
        
        public string Remarks { get; set; }

        public int TransferOp { get; set; }

        /// <summary>
        /// The constructor sets nothing, so every string starts as null and TransferOp as 0.
        /// </summary>
        public BuyRejectNotifyPageParams()
        {
        }
    }
}
