namespace TelriDor.DbConnection
{
    /// <summary>
    /// 连接工厂名: ERP is the ERP database's IDbContextFactory, the one registered without a name
    /// </summary>
    public static class Constant
    {
        public const string ERP = "";
    }
}
