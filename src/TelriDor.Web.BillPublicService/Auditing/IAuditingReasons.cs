using TelriDor.DbConnection;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 审核原因接口
    /// <para>
    /// IAuditingProcesser == 审核流程（配置）容器
    /// </para>
    /// </summary>
    public interface IAuditingReasons
    {
        /// <summary>
        /// 数据库连接对象
        /// </summary>
        IDbContextFactory DBFactory { get; set; }

        /// <summary>
        /// 日志对象
        /// </summary>
        ILogger Log { get; set; }

        /// <summary>
        ///  即时生成审核原因
        /// </summary>
        AuditingStepReasonEntity ReasonEntity { get; set; }

        /// <summary>
        /// The parameters that Execute checks.
        /// </summary>
        AuditingReasonParams Data { get; set; }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        bool Execute(out AuditingReasonVerifyDto dto);

        /// <summary>
        /// 返回 Reason（审核原因）标志Key
        /// </summary>
        /// <returns></returns>
        string[] ReasonKey();
    }
}
