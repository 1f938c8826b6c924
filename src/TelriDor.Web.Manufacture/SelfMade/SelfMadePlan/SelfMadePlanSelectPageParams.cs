using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadePlan
{
    /// <summary>
    /// Filter values for the production plan select page. Marked serializable because the data
    /// provider keeps a reference to it.
    /// </summary>
    [Serializable]
    public class SelfMadePlanSelectPageParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// Bill type number. It is also used as the report name.
        /// </summary>
        public int BillType { get; set; }

        public int SID { get; set; }

        public string EID { get; set; }
        /// <summary>
        /// 完工状态
        /// </summary>
        public string DoneStatus { get; set; }

        /// <summary>
        /// 计划完工截至日期
        /// </summary>
        public string PlanEndDate { get; set; }

        /// <summary>
        /// 计划完工开始日期
        /// </summary>
        public string PlanStartDate { get; set; }

        /// <summary>
        /// 产品
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 终止状态
        /// </summary>
        public string AbortStatus { get; set; }

        /// <summary>
        /// 是否复核
        /// </summary>
        public string IfAudit { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public string WID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string DID { get; set; }

        /// <summary>
        /// 计划人
        /// </summary>
        public string MAKER { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; } = "";

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 自定义
        /// </summary>
        public string DiyConditon { get; set; }
    }
}
