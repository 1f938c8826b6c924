// Stand-in replacement for SqlSugar (see SqlSugar.csproj): the rows of a DynamicQueryable read as T.
using System.Linq;

namespace SqlSugar
{
    public class DynamicQueryable<T>
    {
        private readonly ISqlSugarClient client;
        private readonly SugarParameter[] parameters;

        public DynamicQueryable(ISqlSugarClient client, string sql, SugarParameter[] parameters)
        {
            this.client = client;
            Sql = sql;
            this.parameters = parameters;
        }

        public string Sql { get; }

        public T First()
        {
            return client.Ado.SqlQuery<T>("SELECT TOP 1 * FROM (" + Sql + ") t", parameters).FirstOrDefault();
        }
    }
}
