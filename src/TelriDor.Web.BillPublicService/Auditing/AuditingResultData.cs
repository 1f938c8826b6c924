namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 审核
    /// </summary>
    public class AuditingResultData : ResultInfo
    {
    }
}
