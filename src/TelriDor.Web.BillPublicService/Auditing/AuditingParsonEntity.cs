using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 当前步骤可审核人员实体
    /// </summary>
    [Serializable]
    public class AuditingParsonEntity : IEntity
    {
        /// <summary>
        /// 审核数据ID
        /// </summary>
        public int BillAuditID { get; set; }

        /// <summary>
        /// 业务单据ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 业务单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 审核方案状态
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 当前审核方案ID
        /// </summary>
        public int AuditingID { get; set; }

        /// <summary>
        /// 审核方式【0当前人，1上级人】
        /// </summary>
        public int AuditingType { get; set; }

        /// <summary>
        /// 当前审核步骤ID
        /// </summary>
        public int BillAuditStepID { get; set; }

        /// <summary>
        /// 审核步骤ID
        /// </summary>
        public int AuditingStepID { get; set; }

        /// <summary>
        /// 审批人信息
        /// </summary>
        public string AuditEIDS { get; set; }

        /// <summary>
        /// 当前步骤的审批层级
        /// </summary>
        public int AuditingLevel { get; set; }

        /// <summary>
        /// 审核人通过类型[0所有人，1某人]
        /// </summary>
        public int PassType { get; set; }

        /// <summary>
        /// 审批人ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 是否为上级人【0否，1是】
        /// </summary>
        public int IsSupreme { get; set; }

        /// <summary>
        /// 当前步骤状态
        /// </summary>
        public Auditing_StepStatus StepStatus { get; set; }

        /// <summary>
        /// Loaded from Sys_AuditingStep.InOrOut by QueryBillAuditingParson.
        /// </summary>
        public int InOrOut { get; set; }
    }
}
