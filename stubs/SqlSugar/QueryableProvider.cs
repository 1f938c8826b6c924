// Stand-in replacement for the SqlSugar library: the one-table query. Each call adds to the same
// query (as the callers expect) and the end calls run its SQL through the client's Ado.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SqlSugar
{
    public class QueryableProvider<T> : ISugarQueryable<T>
    {
        internal QueryBuilder Builder { get; }

        internal QueryableProvider(QueryBuilder builder) { Builder = builder; }

        private AdoProvider Ado => Builder.Context.AdoProvider;

        public ISugarQueryable<T> Where(Expression<Func<T, bool>> expression) { Builder.AddWhere(expression); return this; }
        public ISugarQueryable<T> Where(string whereString, object parameters = null) { Builder.AddWhere(whereString, parameters); return this; }
        /// <summary>Each condition names a column and a value; they are joined with AND.</summary>
        public ISugarQueryable<T> Where(List<IConditionalModel> conditionalModels)
        {
            // Only ConditionalType.Equal is read here, and any other type throws
            // NotSupportedException. An entry that is not a ConditionalModel, such as a
            // ConditionalCollections group, fails the cast. SqlSugar's dynamic conditions also
            // handle types such as Like, In and the comparisons, as well as nested groups joined
            // with Or.
            foreach (var model in conditionalModels.Cast<ConditionalModel>())
            {
                if (model.ConditionalType != ConditionalType.Equal) throw new NotSupportedException("SqlSugar stand-in: condition " + model.ConditionalType);
                Builder.Wheres.Add("([" + model.FieldName + "] = " + Builder.AddParameter(model.FieldValue) + ")");
            }
            return this;
        }

        public ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => isWhere ? Where(expression) : this;
        public ISugarQueryable<T> WhereIF(bool isWhere, string whereString, object parameters = null) => isWhere ? Where(whereString, parameters) : this;
        public ISugarQueryable<T> OrderBy(string orderByFields) { if (!string.IsNullOrWhiteSpace(orderByFields)) Builder.OrderBys.Add(orderByFields); return this; }
        public ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) { Builder.AddOrderBy(expression, type); return this; }
        public ISugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression) => OrderBy(expression, OrderByType.Desc);
        public ISugarQueryable<T> OrderByIF(bool isOrderBy, string orderByFields) => isOrderBy ? OrderBy(orderByFields) : this;
        public ISugarQueryable<T> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) => isOrderBy ? OrderBy(expression, type) : this;
        public ISugarQueryable<T> GroupBy(Expression<Func<T, object>> expression) { Builder.AddGroupBy(expression); return this; }
        public ISugarQueryable<T> GroupBy(string groupFields) { Builder.GroupBys.Add(groupFields); return this; }
        public ISugarQueryable<T> GroupByIF(bool isGroupBy, Expression<Func<T, object>> expression) => isGroupBy ? GroupBy(expression) : this;
        public ISugarQueryable<T> GroupByIF(bool isGroupBy, string groupFields) => isGroupBy ? GroupBy(groupFields) : this;
        public ISugarQueryable<T> Having(Expression<Func<T, bool>> expression) { Builder.Havings.Add(Builder.Predicate(expression)); return this; }
        public ISugarQueryable<T> HavingIF(bool isHaving, Expression<Func<T, bool>> expression) => isHaving ? Having(expression) : this;

        public ISugarQueryable<T> Having(string whereString, object parameters = null)
        {
            Builder.Havings.Add("(" + whereString + ")");
            Builder.Parameters.AddRange(Ado.GetParameters(parameters));
            return this;
        }

        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression) => Project<TResult>(expression);

        internal ISugarQueryable<TResult> Project<TResult>(LambdaExpression expression)
        {
            var builder = Builder.Clone();
            builder.SetSelect(expression);
            return new QueryableProvider<TResult>(builder);
        }

        public ISugarQueryable<T> Select(string select) { Builder.SelectSql = select; return this; }
        /// <summary>A select list of columns, or of a constant text where the field is written "{string}:text".</summary>
        public ISugarQueryable<T> Select(List<SelectModel> selects)
        {
            const string textPrefix = "{string}:";
            Builder.SelectSql = string.Join(", ", selects.Select(s => (s.FieldName.StartsWith(textPrefix) ? Builder.AddParameter(s.FieldName.Substring(textPrefix.Length)) : "[" + s.FieldName + "]") + " AS [" + s.AsName + "]"));
            return this;
        }

        /// <summary>The same query, its rows read as TResult.</summary>
        public ISugarQueryable<TResult> Select<TResult>() => new QueryableProvider<TResult>(Builder.Clone());

        public ISugarQueryable<T> AddParameters(object parameters) { Builder.Parameters.AddRange(Ado.GetParameters(parameters)); return this; }
        public ISugarQueryable<T> Skip(int index) { Builder.Skip = index; return this; }
        public ISugarQueryable<T> Take(int num) { Builder.Take = num; return this; }
        public ISugarQueryable<T> Distinct() { Builder.IsDistinct = true; return this; }
        public ISugarQueryable<T> AS(string tableName) { Builder.Tables[0].TableName = tableName; return this; }

        /// <summary>The query so far becomes a derived table, so later calls work on its result columns.</summary>
        public ISugarQueryable<T> MergeTable()
        {
            var builder = new QueryBuilder(Builder.Context, typeof(T), "MergeTable") { FromSql = Builder.ToDerivedSql() };
            builder.Parameters.AddRange(Builder.Parameters);
            return new QueryableProvider<T>(builder);
        }

        public ISugarQueryable<T, T2> InnerJoin<T2>(Expression<Func<T, T2, bool>> joinExpression) => Join<T2>(joinExpression, "INNER JOIN");
        /// <summary>Joins another query's rows as a derived table.</summary>
        public ISugarQueryable<T, T2> InnerJoin<T2>(ISugarQueryable<T2> joinQueryable, Expression<Func<T, T2, bool>> joinExpression)
        {
            var joined = ((QueryableProvider<T2>)joinQueryable).Builder;
            Builder.Parameters.AddRange(joined.Parameters);
            Builder.AddJoin(typeof(T2), joinExpression, "INNER JOIN", joined.ToDerivedSql());
            return new QueryableProvider<T, T2>(Builder);
        }

        public ISugarQueryable<T, T2> InnerJoinIF<T2>(bool isJoin, Expression<Func<T, T2, bool>> joinExpression) => Join<T2>(isJoin ? joinExpression : (a, b) => false, "INNER JOIN", isJoin);
        public ISugarQueryable<T, T2> LeftJoin<T2>(Expression<Func<T, T2, bool>> joinExpression) => Join<T2>(joinExpression, "LEFT JOIN");
        public ISugarQueryable<T, T2> LeftJoinIF<T2>(bool isJoin, Expression<Func<T, T2, bool>> joinExpression) => Join<T2>(isJoin ? joinExpression : (a, b) => false, "LEFT JOIN", isJoin);

        /// <summary>A join left out by its IF flag still gives the second table a place, joined on nothing: LEFT JOIN ... ON 1=0.</summary>
        private ISugarQueryable<T, T2> Join<T2>(Expression<Func<T, T2, bool>> on, string join, bool isJoin = true)
        {
            Builder.AddJoin(typeof(T2), on, isJoin ? join : "LEFT JOIN");
            return new QueryableProvider<T, T2>(Builder);
        }

        public bool Any() => Convert.ToInt32(Ado.GetScalar("SELECT CASE WHEN EXISTS (" + Builder.ToSql(withOrder: false) + ") THEN 1 ELSE 0 END", Builder.Parameters.ToArray())) == 1;
        public bool Any(Expression<Func<T, bool>> expression) => Where(expression).Any();
        public int Count() => Convert.ToInt32(Ado.GetScalar(Builder.ToCountSql(), Builder.Parameters.ToArray()));
        public int Count(Expression<Func<T, bool>> expression) => Where(expression).Count();

        public T First()
        {
            var take = Builder.Take;
            Builder.Take = 1;
            try { return ToList().FirstOrDefault(); }
            finally { Builder.Take = take; }
        }

        public T First(Expression<Func<T, bool>> expression) => Where(expression).First();

        /// <summary>One row or the default; more than one is an error.</summary>
        public T Single()
        {
            var list = ToList();
            if (list.Count > 1) throw new SqlSugarException("Single: the query returned more than one row", Builder.ToSql(), Builder.Parameters.ToArray(), null);
            return list.FirstOrDefault();
        }

        public T Single(Expression<Func<T, bool>> expression) => Where(expression).Single();
        public TResult Max<TResult>(string maxField) => Aggregate<TResult>("MAX", maxField);
        public TResult Max<TResult>(Expression<Func<T, TResult>> expression) => Aggregate<TResult>("MAX", Builder.Translator(expression).Sql(expression.Body));
        public TResult Min<TResult>(string minField) => Aggregate<TResult>("MIN", minField);
        public TResult Min<TResult>(Expression<Func<T, TResult>> expression) => Aggregate<TResult>("MIN", Builder.Translator(expression).Sql(expression.Body));
        public TResult Sum<TResult>(string sumField) => Aggregate<TResult>("SUM", sumField);
        public TResult Sum<TResult>(Expression<Func<T, TResult>> expression) => Aggregate<TResult>("SUM", Builder.Translator(expression).Sql(expression.Body));

        private TResult Aggregate<TResult>(string function, string field)
        {
            var sql = Builder.ToSql(function + "(" + field + ")", withOrder: false);
            return DataReaderMapper.ConvertValue<TResult>(Ado.GetScalar(sql, Builder.Parameters.ToArray()));
        }

        public List<T> ToList() => Ado.SqlQuery<T>(Builder.ToSql(), Builder.Parameters.ToArray());
        /// <summary>
        /// Runs the synchronous ToList on a thread-pool task. SqlSugar instead reads the rows
        /// through asynchronous database calls.
        /// </summary>
        public Task<List<T>> ToListAsync() => Task.Run(ToList);
        public T[] ToArray() => ToList().ToArray();
        public Dictionary<string, object> ToDictionary(Expression<Func<T, object>> key, Expression<Func<T, object>> value) => ToDictionary<object>(key, value);

        /// <summary>Reads two expressions per row: the key (as text) and its value.</summary>
        public Dictionary<string, V> ToDictionary<V>(Expression<Func<T, object>> key, Expression<Func<T, object>> value)
        {
            var select = Builder.Translator(key).Sql(key.Body) + " AS [Key], " + Builder.Translator(value).Sql(value.Body) + " AS [Value]";
            var rows = Ado.GetDataTable(Builder.ToSql(select), Builder.Parameters.ToArray());
            return rows.Rows.Cast<DataRow>().ToDictionary(r => Convert.ToString(r["Key"]), r => DataReaderMapper.ConvertValue<V>(r["Value"]));
        }

        public DataTable ToDataTable() => Ado.GetDataTable(Builder.ToSql(), Builder.Parameters.ToArray());
        /// <summary>
        /// The text is always formatted as SQL Server, whereas SqlSugar formats it for the database
        /// type the client is configured with.
        /// </summary>
        public string ToSqlString() => UtilMethods.GetSqlString(DbType.SqlServer, Builder.ToSql(), Builder.Parameters.ToArray());

        /// <summary>Page numbers start at 1.</summary>
        public List<T> ToPageList(int pageIndex, int pageSize)
        {
            var (skip, take) = (Builder.Skip, Builder.Take);
            Builder.Skip = Math.Max(pageIndex - 1, 0) * pageSize;
            Builder.Take = pageSize;
            try { return ToList(); }
            finally { (Builder.Skip, Builder.Take) = (skip, take); }
        }

        public List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber)
        {
            totalNumber = Count();
            return ToPageList(pageIndex, pageSize);
        }

        public List<T> ToTree(string childPropertyName, string parentIdPropertyName, object rootValue, string primaryKeyPropertyName)
            => TreeBuilder.ToTree(ToList(), childPropertyName, parentIdPropertyName, rootValue, primaryKeyPropertyName, null);
        public List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression, object rootValue)
            => ToTree(childListExpression, parentIdExpression, rootValue, null, null);
        public List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression, object rootValue, Expression<Func<T, object>> primaryKeyExpression)
            => ToTree(childListExpression, parentIdExpression, rootValue, null, primaryKeyExpression);
        public List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression, object rootValue, object[] childIds)
            => ToTree(childListExpression, parentIdExpression, rootValue, childIds, null);

        public List<T> ToTree(Expression<Func<T, IEnumerable<object>>> childListExpression, Expression<Func<T, object>> parentIdExpression, object rootValue, object[] childIds, Expression<Func<T, object>> primaryKeyExpression)
            => TreeBuilder.ToTree(ToList(), TreeBuilder.Name(childListExpression), TreeBuilder.Name(parentIdExpression), rootValue, PrimaryKey(primaryKeyExpression), childIds);

        public List<T> ToParentList(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue)
            => TreeBuilder.ToParentList(ToList(), TreeBuilder.Name(parentIdExpression), PrimaryKey(null), primaryKeyValue);
        public List<T> ToParentList(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue, Expression<Func<T, bool>> parentWhereExpression)
            => Where(parentWhereExpression).ToParentList(parentIdExpression, primaryKeyValue);
        public List<T> ToChildList(Expression<Func<T, object>> parentIdExpression, object primaryKeyValue, bool isContainOneself = true)
            => ToChildList(parentIdExpression, new[] { primaryKeyValue }, isContainOneself);
        public List<T> ToChildList(Expression<Func<T, object>> parentIdExpression, object[] primaryKeyValues, bool isContainOneself = true)
            => TreeBuilder.ToChildList(ToList(), TreeBuilder.Name(parentIdExpression), PrimaryKey(null), primaryKeyValues, isContainOneself);

        /// <summary>The named key property, else the mapped primary key.</summary>
        private string PrimaryKey(Expression<Func<T, object>> primaryKeyExpression)
            => primaryKeyExpression != null ? TreeBuilder.Name(primaryKeyExpression)
                : Builder.Context.EntityMaintenance.GetEntityInfo(typeof(T)).Columns.FirstOrDefault(c => c.IsPrimarykey)?.PropertyName ?? "Id";
    }
}
