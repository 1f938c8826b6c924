namespace TelriDor.Web.Models.EnumItems
{
    /// <summary>
    /// Single is 0, so an unset value counts as single-user.
    /// </summary>
    public enum LicenseType
    {
        /// <summary>
        /// 单机板(默认单机)
        /// </summary>
        Single = 0,

        /// <summary>
        /// 多机板
        /// </summary>
        MultiUser = 1
    }
}
