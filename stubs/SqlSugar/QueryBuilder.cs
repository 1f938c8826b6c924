// Stand-in replacement for the SqlSugar library: the parts of one SELECT and the SQL Server text
// built from them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace SqlSugar
{
    /// <summary>
    /// Unlike SqlSugar's QueryBuilder, which is a public abstract class with a subclass for each
    /// database, this internal class is concrete and writes SQL Server text only. It keeps the
    /// tables, WHERE, GROUP BY, HAVING and ORDER BY parts as plain strings, and lambdas are turned
    /// into SQL through SqlTranslator, with each constant added to Parameters by AddParameter.
    /// ToSql, ToDerivedSql and ToCountSql then join these parts, and Clone copies the lists so a
    /// copy can change without touching the query it came from.
    /// </summary>
    internal class QueryBuilder
    {
        internal SqlSugarProvider Context { get; }
        internal List<QueryTable> Tables { get; private set; } = new List<QueryTable>();
        /// <summary>A derived table (SqlQueryable, MergeTable, UnionAll) read instead of the first table.</summary>
        internal string FromSql { get; set; }
        internal List<string> Wheres { get; private set; } = new List<string>();
        internal List<string> OrderBys { get; private set; } = new List<string>();
        internal List<string> GroupBys { get; private set; } = new List<string>();
        internal List<string> Havings { get; private set; } = new List<string>();
        internal List<SugarParameter> Parameters { get; private set; } = new List<SugarParameter>();
        internal string SelectSql { get; set; }
        internal bool IsDistinct { get; set; }
        internal int? Skip { get; set; }
        internal int? Take { get; set; }

        internal QueryBuilder(SqlSugarProvider context, Type entityType, string alias = "it")
        {
            Context = context;
            Tables.Add(new QueryTable { EntityType = entityType, Alias = alias });
        }

        internal QueryBuilder Clone()
        {
            var copy = (QueryBuilder)MemberwiseClone();
            copy.Tables = Tables.Select(t => new QueryTable { EntityType = t.EntityType, Alias = t.Alias, TableName = t.TableName, Join = t.Join, On = t.On, Sql = t.Sql }).ToList();
            copy.Wheres = Wheres.ToList();
            copy.OrderBys = OrderBys.ToList();
            copy.GroupBys = GroupBys.ToList();
            copy.Havings = Havings.ToList();
            copy.Parameters = Parameters.ToList();
            return copy;
        }

        internal string AddParameter(object value)
        {
            var name = "@p" + Context.NextParameterIndex();
            Parameters.Add(new SugarParameter(name, value));
            return name;
        }

        internal SqlTranslator Translator(LambdaExpression lambda) => new SqlTranslator(Context, lambda, Tables, AddParameter);
        internal string Predicate(LambdaExpression lambda) => Translator(lambda).Predicate(lambda.Body);
        internal void AddWhere(LambdaExpression lambda) => Wheres.Add(Predicate(lambda));

        internal void AddWhere(string sql, object parameters)
        {
            Wheres.Add("(" + sql + ")");
            Parameters.AddRange(Context.Ado.GetParameters(parameters));
        }

        internal void AddOrderBy(LambdaExpression lambda, OrderByType type)
        {
            foreach (var column in Translator(lambda).Columns(lambda.Body)) OrderBys.Add(column + (type == OrderByType.Desc ? " DESC" : " ASC"));
        }

        internal void AddGroupBy(LambdaExpression lambda) => GroupBys.AddRange(Translator(lambda).Columns(lambda.Body));
        internal void SetSelect(LambdaExpression lambda) => SelectSql = Translator(lambda).SelectList(lambda.Body);

        /// <summary>
        /// Reads the join lambda of a multi-table query: "new object[] { JoinType.Left, a.Id == b.Aid, ... }"
        /// or "new JoinQueryInfos(...)" give one join and condition per table after the first; a
        /// plain condition lists the tables and puts the condition in WHERE.
        /// </summary>
        internal void SetJoins(LambdaExpression lambda, Type[] types)
        {
            Tables = types.Select((t, i) => new QueryTable { EntityType = t, Alias = lambda.Parameters[i].Name, Join = i == 0 ? null : "," }).ToList();
            var body = lambda.Body;
            while (body is UnaryExpression u && u.NodeType == ExpressionType.Convert) body = u.Operand;
            var items = body is NewArrayExpression array ? array.Expressions.ToList() : body is NewExpression n ? n.Arguments.ToList() : null;
            if (items == null)
            {
                AddWhere(lambda);
                return;
            }
            var translator = Translator(lambda);
            for (var i = 0; i + 1 < items.Count; i += 2)
            {
                var table = Tables[i / 2 + 1];
                table.Join = JoinKeyword(SqlTranslator.Evaluate(items[i]));
                table.On = translator.Predicate(items[i + 1]);
            }
        }

        internal static string JoinKeyword(object joinType)
        {
            var name = joinType.ToString();
            return name.StartsWith("Left") ? "LEFT JOIN" : name.StartsWith("Right") ? "RIGHT JOIN" : name.StartsWith("Full") ? "FULL JOIN" : name.StartsWith("Cross") ? "CROSS JOIN" : "INNER JOIN";
        }

        internal void AddJoin(Type entityType, LambdaExpression on, string join, string joinSql = null)
        {
            // The first table takes the name the join lambda gives it, as later lambdas and raw SQL use it.
            if (Wheres.Count == 0 && OrderBys.Count == 0 && FromSql == null) Tables[0].Alias = on.Parameters[0].Name;
            Tables.Add(new QueryTable { EntityType = entityType, Alias = on.Parameters[Tables.Count].Name, Join = join, Sql = joinSql });
            Tables[Tables.Count - 1].On = Predicate(on);
        }

        internal string TableName(QueryTable table) => "[" + (table.TableName ?? Context.EntityMaintenance.GetEntityInfo(table.EntityType).DbTableName).Trim('[', ']') + "]";

        private string From()
        {
            var sql = new StringBuilder();
            for (var i = 0; i < Tables.Count; i++)
            {
                var t = Tables[i];
                var source = i == 0 && FromSql != null ? "(" + FromSql + ")" : t.Sql != null ? "(" + t.Sql + ")" : TableName(t);
                if (i > 0) sql.Append(t.Join == "," ? ", " : " " + t.Join + " ");
                sql.Append(source).Append(" [").Append(t.Alias).Append(']');
                if (i > 0 && t.Join != "," && t.On != null) sql.Append(" ON ").Append(t.On);
            }
            return sql.ToString();
        }

        /// <summary>
        /// The SELECT text. Paging uses OFFSET/FETCH (ordered by the first column when no order
        /// is given); a lone Take uses TOP.
        /// </summary>
        internal string ToSql(string selectOverride = null, bool withOrder = true)
        {
            var sql = new StringBuilder("SELECT ");
            if (IsDistinct) sql.Append("DISTINCT ");
            var paged = Skip.HasValue && withOrder;
            if (Take.HasValue && !paged && withOrder) sql.Append("TOP ").Append(Take.Value).Append(' ');
            sql.Append(selectOverride ?? SelectSql ?? (Tables.Count > 1 ? "[" + Tables[0].Alias + "].*" : "*")).Append(" FROM ").Append(From());
            if (Wheres.Count > 0) sql.Append(" WHERE ").Append(string.Join(" AND ", Wheres));
            if (GroupBys.Count > 0) sql.Append(" GROUP BY ").Append(string.Join(", ", GroupBys));
            if (Havings.Count > 0) sql.Append(" HAVING ").Append(string.Join(" AND ", Havings));
            if (withOrder && OrderBys.Count > 0) sql.Append(" ORDER BY ").Append(string.Join(", ", OrderBys));
            if (paged)
            {
                if (OrderBys.Count == 0) sql.Append(" ORDER BY 1");
                sql.Append(" OFFSET ").Append(Skip.Value).Append(" ROWS");
                if (Take.HasValue) sql.Append(" FETCH NEXT ").Append(Take.Value).Append(" ROWS ONLY");
            }
            return sql.ToString();
        }

        /// <summary>The SELECT as a derived table: SQL Server allows ORDER BY there only with TOP or OFFSET.</summary>
        internal string ToDerivedSql() => ToSql(withOrder: Skip.HasValue || Take.HasValue);

        internal string ToCountSql() => "SELECT COUNT(1) FROM (" + ToSql(withOrder: false) + ") CountTable";
    }
}
