/*
 * Exposes one read-only audit setting flag, EqMakerAsAutoAudit.
 */
namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 业务单据审核：配置服务
    /// </summary>
    public interface IBillAuditingActionSettings
    {
        bool EqMakerAsAutoAudit { get; }
    }
}
