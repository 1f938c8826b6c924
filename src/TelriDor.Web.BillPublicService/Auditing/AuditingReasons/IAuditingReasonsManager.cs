/*
 * Declares one lookup that maps an AuditingReasonSet item to an IAuditingReasons implementation.
 */
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 审核原因服务管理器
    /// </summary>
    public interface IAuditingReasonsManager
    {
        IAuditingReasons GetAuditingReason(AuditingReasonSet reasonItem);
    }
}
