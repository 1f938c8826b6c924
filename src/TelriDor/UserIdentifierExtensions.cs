namespace TelriDor
{
    /// <summary>
    /// IUserIdentifier扩展
    /// </summary>
    public static class UserIdentifierExtensions
    {
        /// <summary>
        /// The user and its tenant as one key, "userId@tenantId" (a user of several tenants gets a
        /// key for each).
        /// </summary>
        public static string ToUserIdentifierString(this IUserIdentifier userIdentifier)
        {
            return userIdentifier.UserId + "@" + userIdentifier.TenantId;
        }
    }
}
