using TelriDor.Web.Models.Auditing;
using System;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 审核实体参数
    /// </summary>
    [Serializable]
    public class UpdateStepStatusParams : AuditQueryParamsDto
    {
        /// <summary>
        /// 审批人ID
        /// </summary>
        public int AuditEID { get; set; }

        /// <summary>
        /// 审核数据ID
        /// </summary>
        public int BillAuditID { get; set; }

        /// <summary>
        /// 审核步骤ID
        /// </summary>
        public int BillAuditStepID { get; set; }

        /// <summary>
        /// 步骤状态
        /// </summary>
        public Auditing_StepStatus StepStatus { get; set; }
    }
}
