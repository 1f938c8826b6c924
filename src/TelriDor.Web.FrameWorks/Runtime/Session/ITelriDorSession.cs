namespace TelriDor.Web.FrameWorks.Runtime.Session
{
    /// <summary>
    /// Defines some session information that can be useful for applications.
    /// </summary>
    public interface ITelriDorSession
    {
        /// <summary>
        /// Current, TenantId.
        /// It is 0 if there is no current tenant.
        /// </summary>
        int TenantId { get; }
        /// <summary>
        /// Current, UserId.
        /// It is 0 if there is no current user.
        /// </summary>
        int UserId { get; }
    }
}
