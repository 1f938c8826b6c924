// Stand-in replacement for SqlSugar (see SqlSugar.csproj): client.Queryable(tableName, shortName).
namespace SqlSugar
{
    public static class DynamicQueryableExtensions
    {
        public static DynamicQueryable Queryable(this ISqlSugarClient client, string tableName, string shortName)
        {
            return new DynamicQueryable(client, tableName, shortName);
        }
    }
}
