/*
 * Carries the plan selector's page parameters and is marked serializable. The constructor fills
 * OperatorId from the session, so each new instance belongs to the current operator. BillType and
 * SearchBillType together choose the page's title, column flags and task-state list, and FromMRP
 * is forwarded to both the plan list query and the detail query.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadePlan
{
    [System.Serializable]
    class SelectSelfMadePlanBillPageParam : SelectBillPageBaseParams
    {
        public int OperatorId { get; set; }

        /// <summary>
        /// IfCompute starts as "0", but the selector page does not copy it into either query's
        /// parameters.
        /// </summary>
        public string IfCompute { get; set; } = "0";

        public SelectSelfMadePlanBillPageParam()
        {
            this.OperatorId = SessionManager.EID;
        }
        /// <summary>
        /// 下达状态
        /// </summary>
        public string TaskState { get; set; }
        /// <summary>
        /// 单据号搜索关键字
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 计划开始时间
        /// </summary>
        public string PlanStartDate { get; set; }
        /// <summary>
        /// 计划结束时间
        /// </summary>
        public string PlanEndDate { get; set; }
        /// <summary>
        /// 商品编号 
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 部门编号
        /// </summary>
        public string WID { get; set; }
        /// <summary>
        /// 负责人
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// Explain and Comment are copied unchanged into the plan list query.
        /// </summary>
        public string Explain { get; set; }
        public string Comment { get; set; }
        /// <summary>
        ///  搜索模块
        /// </summary>
        public int SearchBillType { get; set; }

        /// <summary>
        /// Defaults to false, which makes both queries send "0,1" as the compute filter.
        /// </summary>
        public bool FromMRP { get; set; }
    }
}
