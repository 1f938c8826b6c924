/*
 * Holds the filters for a detail query on self-made plan bills. It is a serializable set of
 * settable properties. The constructor writes SessionManager.EID into OperatorId, so each new
 * instance starts with the current session's value until a caller overwrites it. The string
 * filters without initializers stay null until they are set.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadePlan
{
    [Serializable]
    public class SelectSelfMadePlanBillDetailQueryParams
    {
        public SelectSelfMadePlanBillDetailQueryParams()
        {
            OperatorId = SessionManager.EID;
        }
        public BillType BillType
        {
            get; set;
        }
        public string BillNumberID
        {
            get; set;
        }
        public int OperatorId
        {
            get; set;
        }
        public string PlanStartDate
        {
            get;set;
        }
        public string PlanEndDate
        {
            get;set;
        }
        public string PID
        {
            get;set;
        }
        public string WID
        {
            get; set;
        }
        public string DealBID
        {
            get; set;
        }
        public string TaskState
        {
            get;set;
        }
        public int SearchBillType
        {
            get; set;
        }
        /// <summary>
        /// IfCompute starts as the string "0" rather than null, so it has a value even when the
        /// caller never sets it.
        /// </summary>
        public string IfCompute { get; set; } = "0";
        public string Remarks { get;set; }
        /// <summary>
        /// 是否自计划reportmanager界面跳转计划单列表界面
        /// </summary>
        public bool FromMRP
        {
            get; set;
        }
    }
}
