namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 审核结果
    /// </summary>
    public enum AuditingResult
    {
        /// <summary>
        /// The numeric values are not in workflow order: NotMatchConditions is 3, after
        /// WithAuditConfirm at 2.
        /// </summary>
        Error = -1,
        NotSet = 0,
        NotMatchConditions = 3,
        Success = 1,
        WithAuditConfirm = 2,
        // numbers not shown by the project
        IfAccountHoldingPeriodVerify = 4050,
        IfAuditingPeriodVerify = 4051,
    }
}
