namespace TelriDor.Web.Models.Auditing
{
    /// <summary>
    /// 审核状态
    /// </summary>
    public enum IfAuditStatus
    {
        /// <summary>
        ///  草稿（原始）
        /// </summary>
        OriginalDraft = 0,

        /// <summary>
        /// 审核通过
        /// </summary>
        /// <remarks>这个状态可能对应：审核通过的正式单、审核通过的草稿</remarks>
        AuditedPass,

        /// <summary>
        /// 审核中
        /// </summary>
        Auditing,

        /// <summary>
        /// 审核不通过
        /// </summary>
        TurnDown,

        /// <summary>
        ///  无需审核（是通过的）
        /// </summary>
        NoNeedAudit,

        /// <summary>
        /// Value 5 is skipped, so WaitAudit is set to 6 explicitly. The implicit members before it
        /// run from 0 to 4.
        /// </summary>
        WaitAudit = 6,

        /// <summary>
        /// 审核流程结束（通过）
        /// </summary>
        // numbers not shown by the project
        EndPassed = 7,

        /// <summary>
        /// 已修改（集团公司审批标记为已修改，再保存时回到草稿）
        /// </summary>
        // numbers not shown by the project
        Modified = 2600,
    }

    /// <summary>
    /// 审批事件状态
    /// </summary>
    public enum AuditingEvent_Status : int
    {
        ///审核通过
        AuditedPass = 1,
        ///审核不通过
        TurnDown = 3,
        ///已反审核
        ReverseAudit = 5,
        ///自动关闭
        SelfClose = 7
    }
}
