namespace TelriDor.Web.Config
{
    /// <summary>
    /// The cached settings of the account sets a database backs, dropped together after the database
    /// is restored or imported.
    /// </summary>
    public static class WebConfigSettings
    {
        public static void InvalidateTenantCache(string dbName)
        {
            SysDataSetting.InvalidateCache(dbName);
            UserConfigSetting.InvalidateCache(dbName);
            SysInfoSetting.InvalidateCache(dbName);
        }
    }
}
