namespace TelriDor.Web.BillPublicService.UserDefine
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// The name the data context factory is resolved by (IocInstance.Resolve): empty, so the
        /// factory registered for IDbContextFactory is taken
        /// </summary>
        public const string IocDataResolveKey = "";
    }
}
