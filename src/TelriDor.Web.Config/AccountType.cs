namespace TelriDor.Web.Config
{
    /// <summary>
    /// 账户类型
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// 费用账户
        /// </summary>
        Fee=1,
        /// <summary>
        /// Numbers are fixed; reordering members would change stored values.
        /// </summary>
        Other=2,
        Bank=3,
        /// <summary>
        /// 固定资产账户
        /// </summary>
        Fixed=4
    }
}
