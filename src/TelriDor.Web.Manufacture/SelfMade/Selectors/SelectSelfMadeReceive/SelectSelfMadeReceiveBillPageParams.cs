/*
 * Carries the filters for both receive bill data sources. The index source reads the code, person
 * and date filters, and the detail source reads BillNumberId, Wid, Pid and the two flags.
 */
using System;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeReceive
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelectSelfMadeReceiveBillPageParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// The strings default to empty rather than null, so unset filters reach the procedures as
        /// empty strings.
        /// </summary>
        public string BillNumberId { get; set; } = string.Empty;
        public string BillCode { get; set; } = string.Empty;
        public string Explain { get; set; } = string.Empty;
        public string Comment { get; set; } = string.Empty;
        public string Wid { get; set; } = string.Empty;
        public string Pid { get; set; } = string.Empty;
        public string Kid { get; set; } = string.Empty;
        public string EID { get; set; } = string.Empty;
        public string DID { get; set; } = string.Empty;
        public string Maker { get; set; } = string.Empty;
        /// <summary>
        /// ShowShareFee and ShowScrap default to true, so both sources include these unless the
        /// page turns them off.
        /// </summary>
        public bool ShowShareFee { get; set; } = true;
        public bool ShowScrap { get; set; } = true;
        public string Remarks { get; set; } = "";
        public string DiyConditon { get; set; } = "";
    }
}
