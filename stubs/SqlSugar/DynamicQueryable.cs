// Stand-in replacement for SqlSugar (see SqlSugar.csproj): a query on a table given by name
// (client.Queryable(tableName, shortName).Select(selects).Select<T>()), run through the client's Ado.
using System.Collections.Generic;
using System.Linq;

namespace SqlSugar
{
    public class DynamicQueryable
    {
        private const string StringPrefix = "{string}:";
        private readonly ISqlSugarClient client;
        private readonly string tableName;
        private readonly string shortName;
        private List<SelectModel> selects = new List<SelectModel>();

        public DynamicQueryable(ISqlSugarClient client, string tableName, string shortName)
        {
            this.client = client;
            this.tableName = tableName;
            this.shortName = shortName;
        }

        public DynamicQueryable Select(List<SelectModel> selectModels)
        {
            selects = selectModels;
            return this;
        }

        public DynamicQueryable<T> Select<T>()
        {
            var parameters = new List<SugarParameter>();
            var columns = selects.Select(s =>
            {
                string field = s.FieldName;
                if (field.StartsWith(StringPrefix))
                {
                    var parameter = new SugarParameter("@p" + parameters.Count, field.Substring(StringPrefix.Length));
                    parameters.Add(parameter);
                    field = parameter.ParameterName;
                }
                return $"{field} AS [{s.AsName}]";
            });
            string sql = $"SELECT {(selects.Count == 0 ? "*" : string.Join(",", columns))} FROM {tableName} {shortName}";
            return new DynamicQueryable<T>(client, sql, parameters.ToArray());
        }
    }
}
