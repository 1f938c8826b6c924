/*
 * Audit states for draft bills and for bills that skip audit. Each member's attribute carries a
 * description and a second number, which is not always the member's own value.
 */
namespace TelriDor.Web.Models.Auditing
{
    public enum AuditStatusOfDraftBill
    {
        [EnumDescriptionAttribute("原始草稿", 0)]
        OriginalDraft = 0,

        /// <summary>
        /// WaitAudit is stored as 2 but its attribute number is 1, and TurnDown is stored as -1.
        /// Read the stored value, not the attribute, when comparing.
        /// </summary>
        [EnumDescriptionAttribute("待审核草稿", 1)]
        WaitAudit = 2,

        [EnumDescriptionAttribute("审核不通过草稿", 2)]
        TurnDown = -1,

        [EnumDescriptionAttribute("审核通过草稿", 3)]
        AuditedPass = 1
    }

    public enum AuditStatusOfNoAudit
    {
        [EnumDescriptionAttribute("未审核", 0)]
        OriginalDraft = 0,

        [EnumDescriptionAttribute("已审核", 3)]
        AuditedPass = 1
    }
}
