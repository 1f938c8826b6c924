namespace TelriDor.Web.FrameWorks
{
    /// <summary>
    /// Extends IUserIdentifier, so every implementer also supplies TenantId and UserId besides
    /// DBName.
    /// </summary>
    public interface ITenantIdentifier : IUserIdentifier
    {
        /// <summary>
        /// 数据库名称
        /// </summary>
        string DBName { get; }
    }
    /// <summary>
    /// 在 <see cref="ITelriDorSession"/> 中定义的属性
    /// </summary>
    public interface IUserIdentifier
    {
        /// <summary>
        /// 租户ID
        /// </summary>
        int TenantId { get; }

        /// <summary>
        /// 用户ID
        /// </summary>
        int UserId { get; }
    }
}
