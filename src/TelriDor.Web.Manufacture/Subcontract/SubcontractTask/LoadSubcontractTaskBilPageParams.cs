/*
 * Serializable filter set for the subcontract task bill query page. Together with the inherited
 * StartDate and EndDate, the data provider passes each of these properties to the stored procedure
 * as its own parameter.
 */
using System;
using Galbenia.Web.Common;
using TelriDor.Web.Core.Pages;
using TelriDor.Web;
using Newtonsoft.Json;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractTask
{
    [Serializable]
    public class LoadSubcontractTaskBilPageParams : SelectBillPageBaseParams
    {

        public int SID { get; set; }
        public string EID { get; set; }
        public string TaskState { get; set; }
        public string DID { get; set; }
        public string Maker { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
        /// <summary>
        /// Initialized to empty, so these filters reach the query as empty strings when the page
        /// leaves them unset, while properties without an initializer start as null.
        /// </summary>
        public string BillCode { get; set; } = "";

        public string AbortStatus { get; set; } = "";
        public string IfAudit { get; set; } = "";
        public string MaterialStatus { get; set; } = "";

        public string PlanEndDate { get; set; } = "";
        public string PlanStartDate { get; set; } = "";

        public string Explain { get; set; } = "";
        public string Comment { get; set; } = "";

        public string DealBID { get; set; } = "";

        /// <summary>
        /// Starts at 99 rather than 0 or 1 and is passed to the stored procedure unchanged.
        /// </summary>
        public int IsMain { get; set; } = 99;
        public string SubcontractType { get; set; } = "";
    }
}
