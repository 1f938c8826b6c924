namespace TelriDor.Web.Models.Auditing
{
    /// <summary>
    /// 审批步骤状态
    /// </summary>
    public enum Auditing_StepStatus
    {
        /// <summary>
        /// 未审核
        /// </summary>
        None = 0,
        /// <summary>
        /// 都审核通过了
        /// </summary>
        AllPass = 1,
        /// <summary>
        /// 部分审核通过了
        /// </summary>
        Part = 2,
        /// <summary>
        /// 审核未通过
        /// </summary>
        TurnDown = 3,
    }
}
