/*
 * Carries the page filters for the QC bill selector. One instance is shared by the index and
 * detail providers, which each read a different subset of these properties. The dates come from
 * the base parameters.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeQCBill
{
    [Serializable]
    public class SelectSelfMadeQCBillPageParams: SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        /// <summary>
        /// Sid is nullable. The index provider sends null as 0.
        /// </summary>
        public int? Sid { get; set; }

        public string Did { get; set; }
        public string Wid { get; set; }
        public string BillCode { get; set; }
        public string Eid { get; set; }
        public string IfAudit { get; set; }
        public string Status { get; set; }
        public int SourceBillType { get; set; }
        /// <summary>
        /// IsIni decides which start date the controller uses. Only the value 1 selects the initial
        /// bill date.
        /// </summary>
        public int IsIni { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string PIDS { get; set; }
        public string Remarks{ get; set; }
        /// <summary>
        /// Only the detail provider reads BillnumberIds.
        /// </summary>
        public string BillnumberIds { get; set; }
        public bool IsIncludeCompleted { get; set; }
        public string Diyconditon { get; set; }
    }
}
