using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill
{
    /// <summary>
    ///     业务草稿权限
    /// </summary>
    public enum BusinessPagePowerItem
    {
        /// <summary>
        ///     查询页面
        /// </summary>
        [Power("业务草稿查询", false)]
        SeePage = 0,

        /// <summary>
        /// 业务草稿复制草稿权限
        /// </summary>
        [Power("业务草稿复制草稿", false)] CopyDraft = 1,

        /// <summary>
        ///     业务草稿允许删除草稿
        /// </summary>
        [Power("业务草稿允许删除草稿", false)] DeleteDraft = 2,

        /// <summary>
        /// 业务草稿过账权限
        /// </summary>
        [Power("业务草稿过账权限", false)] Pass = 3,

        /// <summary>
        /// 业务草稿连续打印权限
        /// </summary>
        [Power("业务草稿连续打印", false)] ContinousPrint = 4,

        /// <summary>
        /// 修改草稿
        /// </summary>
        [Power("修改草稿", false)] DraftReadonly = 5

    }
}
