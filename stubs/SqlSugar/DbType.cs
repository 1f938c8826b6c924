// Stand-in replacement for the SqlSugar library: the database kinds (only SQL Server is run).
namespace SqlSugar
{
    public enum DbType
    {
        MySql,
        SqlServer
    }
}
