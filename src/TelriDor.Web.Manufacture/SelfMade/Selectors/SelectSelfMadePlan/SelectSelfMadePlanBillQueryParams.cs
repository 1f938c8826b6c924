/*
 * Holds the filters for the self-made plan bill list query. Like the detail parameters, the
 * constructor copies SessionManager.EID into OperatorId, and IfCompute defaults to "0". It adds
 * date-range, code and person filters that the detail parameters lack. All other strings start
 * null.
 */
using System;
using System.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadePlan
{
    [Serializable]
    public class SelectSelfMadePlanBillQueryParams
    {
        public SelectSelfMadePlanBillQueryParams()
        {
            // Runs on every construction, so a deserialized or bound instance only keeps a
            // different OperatorId if it is assigned after construction.
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string IfCompute { get; set; } = "0";
        public string TaskState
        {
            get; set;
        }
        public string BillCode
        {
            get; set;
        }
        /// <summary>
        /// This BillType is a plain int, while the detail parameters use the BillType type. Values
        /// moved between the two need converting.
        /// </summary>
        public int BillType
        {
            get; set;
        }
        public string StartDate
        {
            get; set;
        }
        public string EndDate
        {
            get; set;
        }
        /// <summary>
        /// PlanStartDate and PlanEndDate are strings, separate from StartDate and EndDate. Nothing
        /// here checks their format or order.
        /// </summary>
        public string PlanStartDate
        {
            get; set;
        }
        public string PlanEndDate
        {
            get; set;
        }
        public string PID
        {
            get; set;
        }
        public string WID
        {
            get; set;
        }
        public string EID
        {
            get; set;
        }
        public string CheckEID
        {
            get; set;
        }
        public string DID
        {
            get; set;
        }
        public string DealBID
        {
            get; set;
        }
        public string Explain
        {
            get; set;
        }
        public string Comment
        {
            get; set;
        }
        public int SearchBillType
        {
            get; set;
        }
        /// <summary>
        ///  是否从MRP过来的
        /// </summary>
        public bool FromMRP
        {
            get; set;
        }
        public string Remarks
        {
            get; set;
        }
        /// <summary>
        /// DiyConditon is spelled as it stands. Code elsewhere has to bind to this exact name.
        /// </summary>
        public string DiyConditon { get; set; }
    }
}
