namespace TelriDor
{
    /// <summary>
    /// 租户标识符
    /// </summary>
    public interface ITenantIdentifier
    {
        /// <summary>
        /// UserContext.ToSessionCompany sets TenantId to 0 but keeps CompanyID.
        /// </summary>
        long CompanyID { get; }
        /// <summary>
        /// 租户标识(可为空,若为不为空这Id>0)
        /// </summary>
        int TenantId { get; }
    }
}
