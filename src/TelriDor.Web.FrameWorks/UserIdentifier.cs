/*
 * Adds a user ID to TenantIdentifier and round-trips all three IDs through an underscore-joined
 * text form.
 */
namespace TelriDor.Web.FrameWorks
{
    /// <summary>
    /// 用户标识: 公司ID + 站点ID + 用户ID; 文本形式为 companyid_tenantid_userid
    /// </summary>
    public class UserIdentifier : TenantIdentifier, global::TelriDor.IUserIdentifier
    {
        public UserIdentifier()
        {
        }

        public UserIdentifier(long companyID, int tenantId, int userId)
            : base(companyID, tenantId)
        {
            UserId = userId;
        }

        /// <summary>
        /// 由 ToString() 的文本 companyid_tenantid_userid 还原; 缺少或不是数字的部分为 0
        /// </summary>
        public UserIdentifier(string userInfo)
        {
            // Example: "100_2_35" gives 100, 2 and 35, and "100_x" gives 100, 0 and 0. Null
            // becomes an empty string, so all three are 0; extra segments are ignored.
            var items = (userInfo ?? string.Empty).Split('_');
            CompanyID = items.Length > 0 && long.TryParse(items[0], out var companyID) ? companyID : 0;
            TenantId = items.Length > 1 && int.TryParse(items[1], out var tenantId) ? tenantId : 0;
            UserId = items.Length > 2 && int.TryParse(items[2], out var userId) ? userId : 0;
        }

        public int UserId { get; set; }

        public override string ToString()
        {
            return string.Join("_", CompanyID, TenantId, UserId);
        }
    }
}
