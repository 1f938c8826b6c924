namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 单据审核提交：方式管理服务
    /// </summary>
    public interface IBillAuditingActionManager
    {
        /// <summary>
        /// 根据 审核方式 类型 返回 对应的业务处理类
        /// </summary>
        /// <param name="pars">参数</param>
        /// <returns>返回一个自动化审核处理类</returns>
        AuditingWayResultData Execute(AuditingWayParams pars);

        /// <summary>
        /// 制单人操作 制单人审核
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        MakerAuditResult MakerAudit(AuditingWayOfMakerParams dto);
    }
}
