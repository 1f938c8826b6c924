/*
 * Defines the data passed into and returned from bill auditing: a status-update parameter set that
 * extends the audit query filter, and two ResultInfo results that add an audit status to the code
 * and message.
 */
using TelriDor.Web.Models.Auditing;
using System;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 审核状态更新参数
    /// </summary>
    [Serializable]
    internal class AuditingStatusUpdateParams : AuditQueryParamsDto
    {
        public int BillAuditID { get; set; }

        public IfAuditStatus IfAuditStatus { get; set; }

        public bool IfSupreme { get; set; }

        public int NextBillAuditStepID { get; set; }
    }

    /// <summary>
    /// 审核方式执行结果
    /// </summary>
    [Serializable]
    public class AuditingWayResultData : ResultInfo
    {
        /// <summary>
        /// Defaults to Auditing, so a result returned before Execute reads the real status still
        /// reports Auditing.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; } = IfAuditStatus.Auditing;
    }

    /// <summary>
    /// 制单时审核结果
    /// </summary>
    [Serializable]
    public class MakerAuditResult : ResultInfo
    {
        public IfAuditStatus IfAudit { get; set; }
    }
}
