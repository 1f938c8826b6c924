namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 审核理由查询参数 (AuditingReasonParams)
    /// </summary>
    public interface IAuditingReasonParamsDto : IDto
    {
    }
}
