namespace TelriDor
{   /// <summary>
    /// 用户标识
    /// </summary>
    public interface IUserIdentifier : ITenantIdentifier
    {
        /// <summary>
        /// 用户标识(可为空,若为不为空这Id>0)
        /// </summary>
        int UserId { get; }
    }
}
