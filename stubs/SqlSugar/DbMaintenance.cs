// Stand-in replacement for the SqlSugar library: table upkeep statements.
namespace SqlSugar
{
    public class DbMaintenance
    {
        private readonly SqlSugarProvider context;

        internal DbMaintenance(SqlSugarProvider context) { this.context = context; }

        public bool TruncateTable<T>() => TruncateTable(context.EntityMaintenance.GetEntityInfo(typeof(T)).DbTableName);

        public bool TruncateTable(string tableName)
        {
            // The name always gets SQL Server brackets, whatever the DbType; SqlSugar quotes it
            // for each database kind.
            context.Ado.ExecuteCommand("TRUNCATE TABLE [" + tableName.Trim('[', ']') + "]");
            return true;
        }
    }
}
