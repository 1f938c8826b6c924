using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// Lists the audit reasons for a bill and checks a submitted reason.
    /// </summary>
    public interface IAuditingProvider
    {
        /// <summary>
        /// 查询 业务单据审核原因列表
        /// </summary>
        /// <param name="auditParams"></param>
        /// <returns></returns>
        AuditingEntity QueryBillReasonsList(AuditingConfiguationParams auditParams);

        /// <summary>
        /// 审核原因校验
        /// </summary>
        /// <param name="auditReasonParams"></param>
        /// <returns></returns>
        TelriDor.ResultOutput<AuditingVerifyDto> AuditingVerify(AuditingReasonParams auditReasonParams);
    }
}
