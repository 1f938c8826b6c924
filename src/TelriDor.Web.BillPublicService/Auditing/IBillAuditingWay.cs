/*
 * Contract for one audit way. It holds the bill's BillAuditingEntity configuration in a settable
 * property, and its Auditing method turns AuditingWayParams into AuditingWayResultData.
 */
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.AcCommon;

namespace TelriDor.Web.BillPublicService.Auditing
{
    public interface IBillAuditingWay
    {
        /// <summary>
        /// 当前业务单据的审核配置
        /// </summary>
        BillAuditingEntity Entity { get; set; }

        /// <summary>
        /// 为审核接口（单据审核、反审核）
        /// </summary>
        /// <param name="pars">参数</param>
        /// <returns></returns>
        AuditingWayResultData Auditing(AuditingWayParams pars);
    }
}
