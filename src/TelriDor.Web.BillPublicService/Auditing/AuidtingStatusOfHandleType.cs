namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 操作方式【0 提交 默认值,1 审核完成,2 弃审,3 撤回单据制单人】 (AuditingWayParams.HandleType); the maker's own
    /// audit is recorded as 3 (StepAuditingWay), which GP_BillAuditingCheck reads as 1
    /// </summary>
    public enum AuidtingStatusOfHandleType
    {
        Submit = 0,

        RevokeMaker = 3
    }
}
