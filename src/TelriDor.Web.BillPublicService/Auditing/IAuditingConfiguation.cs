using System.Collections.Generic;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 审核配置（业务单据/关联记账凭证）
    /// </summary>
    public interface IAuditingConfiguation
    {
        /// <summary>
        /// 检查存档是否有此 “审核流程”
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        bool Exists(AuditingConfiguationParams configParams);

        /// <summary>
        /// 获取单据审核配置
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        AuditingEntity Query(AuditingConfiguationParams configParams);

        /// <summary>
        /// 获取当前审核的审核原因列表
        /// </summary>
        /// <returns></returns>
        List<AuditingStepReasonEntity> QueryAuditReason(AuditingConfiguationParams configParams);
    }
}
