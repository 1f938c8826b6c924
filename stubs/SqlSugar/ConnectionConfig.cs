// Stand-in replacement for the SqlSugar library: the settings a client connects with.
namespace SqlSugar
{
    public class ConnectionConfig
    {
        public object ConfigId { get; set; }
        public DbType DbType { get; set; }
        public string ConnectionString { get; set; }
        public bool IsAutoCloseConnection { get; set; }
        public ConfigureExternalServices ConfigureExternalServices { get; set; }
    }
}
