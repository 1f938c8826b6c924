/*
 * Serializable filter set for the draft bill report, which DraftBillDataProvider.Query turns into
 * stored-procedure parameters. Most filters are strings. The nullable numbers are range bounds and
 * flags that the provider replaces with defaults when null. The constructor stamps OperatorId with
 * the session EID at creation time.
 */
using System;
using Galbenia.Web;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill
{
    [Serializable]
    public class DraftBillPageParam : PageBaseParams
    {
        /// <summary>
        /// Starts as an empty string rather than null, and the provider sends it as is, without the
        /// null handling given to the other strings.
        /// </summary>
        public string DiyConditon { get; set; } = "";

        public DraftBillPageParam()
        {
            this.OperatorId = SessionManager.EID;
        }

        /// <summary>
        /// Stamped at construction, but the provider sends the session EID itself rather than this
        /// value.
        /// </summary>
        public int OperatorId { get; set; }       //操作员编号

        public string BillType { get; set; }

        public int IsIni { get; set; }

        public string Sid { get; set; }

        public string Did { get; set; }

        public string Wid { get; set; }
        public string KInid { get; set; }

        public string KOutid { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string BillCode { get; set; }

        public string MakerCode { get; set; }

        public string MakerName { get; set; }

        public string Remarks { get; set; }

        public string Eid { get; set; }

        public string DealBid { get; set; }

        public string Bid { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        public string Filter { get; set; }

        /// <summary>
        /// A null value is sent as 9 by the provider.
        /// </summary>
        public int? Yh { get; set; }

        public int? Hy { get; set; }

        /// <summary>
        /// A null bound is sent as -999999999999 for minimums and 999999999999 for maximums.
        /// </summary>
        public decimal? MinTotal { get; set; }

        public decimal? MaxTotal { get; set; }
        public decimal? MinPrice { get; set; }

        public decimal? MaxPrice { get; set; }

        public decimal? MinDiscount { get; set; }

        public decimal? MaxDiscount { get; set; }

        public decimal? MinTax { get; set; }

        public decimal? MaxTax { get; set; }

        public string PTypecategoryid { get; set; }

        public string PID { get; set; }

        public string BrandID { get; set; }

        public string Kcsp { get; set; }

        public string Aid { get; set; }

        /// <summary>
        /// Sent as a string, while ReverseAudit below is an int sent unchanged.
        /// </summary>
        public string IfAudit { get; set; }

        public int ReverseAudit { get; set; }

        public string FeePaytype { get; set; }

        public string FeeAid { get; set; }
    }
}
