// Stand-in replacement for the SqlSugar library: the client of one connection. Queries, inserts,
// updates and deletes become SQL Server SQL run through its Ado.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;

namespace SqlSugar
{
    public class SqlSugarProvider : ISqlSugarClient
    {
        private int parameterIndex;

        internal SqlSugarProvider(ConnectionConfig config, AopProvider aop = null)
        {
            CurrentConnectionConfig = config;
            Aop = aop ?? new AopProvider();
            AdoProvider = new AdoProvider(this);
            EntityMaintenance = new EntityMaintenance(this);
        }

        internal AdoProvider AdoProvider { get; }
        internal int NextParameterIndex() => Interlocked.Increment(ref parameterIndex) & 0xFFFFFF;

        public IAdo Ado => AdoProvider;
        public AopProvider Aop { get; }
        public ConnectionConfig CurrentConnectionConfig { get; set; }
        public EntityMaintenance EntityMaintenance { get; }
        /// <summary>
        /// Each read builds a new DbMaintenance in this stub, whereas SqlSugar keeps one instance
        /// per client and returns that same object every time.
        /// </summary>
        public DbMaintenance DbMaintenance => new DbMaintenance(this);
        public CodeFirstProvider CodeFirst => new CodeFirstProvider(this);
        public void Open() => Ado.Open();
        public void Close() => Ado.Close();

        public ISugarQueryable<T> Queryable<T>() => new QueryableProvider<T>(new QueryBuilder(this, typeof(T)));

        /// <summary>A query on a table named at run time; its rows come back as dynamic objects unless a Select names a type.</summary>
        public ISugarQueryable<ExpandoObject> Queryable(string tableName, string shortName)
        {
            var builder = new QueryBuilder(this, typeof(ExpandoObject), shortName);
            builder.Tables[0].TableName = tableName;
            return new QueryableProvider<ExpandoObject>(builder);
        }

        private QueryBuilder Join(LambdaExpression joinExpression, params Type[] types)
        {
            var builder = new QueryBuilder(this, types[0]);
            builder.SetJoins(joinExpression, types);
            return builder;
        }

        public ISugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, object[]>> joinExpression) => new QueryableProvider<T, T2>(Join(joinExpression, typeof(T), typeof(T2)));
        public ISugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, JoinQueryInfos>> joinExpression) => new QueryableProvider<T, T2>(Join(joinExpression, typeof(T), typeof(T2)));
        public ISugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, bool>> joinExpression) => new QueryableProvider<T, T2>(Join(joinExpression, typeof(T), typeof(T2)));
        public ISugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, object[]>> joinExpression) => new QueryableProvider<T, T2, T3>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3)));
        public ISugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, JoinQueryInfos>> joinExpression) => new QueryableProvider<T, T2, T3>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3)));
        public ISugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, bool>> joinExpression) => new QueryableProvider<T, T2, T3>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3)));
        public ISugarQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(Expression<Func<T, T2, T3, T4, object[]>> joinExpression) => new QueryableProvider<T, T2, T3, T4>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4)));
        public ISugarQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(Expression<Func<T, T2, T3, T4, JoinQueryInfos>> joinExpression) => new QueryableProvider<T, T2, T3, T4>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4)));
        public ISugarQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(Expression<Func<T, T2, T3, T4, bool>> joinExpression) => new QueryableProvider<T, T2, T3, T4>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4)));
        public ISugarQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(Expression<Func<T, T2, T3, T4, T5, object[]>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5)));
        public ISugarQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(Expression<Func<T, T2, T3, T4, T5, JoinQueryInfos>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5)));
        public ISugarQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5)));
        public ISugarQueryable<T, T2, T3, T4, T5, T6> Queryable<T, T2, T3, T4, T5, T6>(Expression<Func<T, T2, T3, T4, T5, T6, JoinQueryInfos>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5, T6>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6)));
        public ISugarQueryable<T, T2, T3, T4, T5, T6> Queryable<T, T2, T3, T4, T5, T6>(Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5, T6>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6)));
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Queryable<T, T2, T3, T4, T5, T6, T7>(Expression<Func<T, T2, T3, T4, T5, T6, T7, JoinQueryInfos>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5, T6, T7>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7)));
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Queryable<T, T2, T3, T4, T5, T6, T7>(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5, T6, T7>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7)));
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Queryable<T, T2, T3, T4, T5, T6, T7, T8>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, JoinQueryInfos>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5, T6, T7, T8>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8)));
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Queryable<T, T2, T3, T4, T5, T6, T7, T8>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5, T6, T7, T8>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8)));
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, JoinQueryInfos>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5, T6, T7, T8, T9>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9)));
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5, T6, T7, T8, T9>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9)));
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, JoinQueryInfos>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10)));
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10)));
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, JoinQueryInfos>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11)));
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression) => new QueryableProvider<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Join(joinExpression, typeof(T), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11)));

        /// <summary>The given SQL read as a derived table; its text is used as written.</summary>
        public ISugarQueryable<T> SqlQueryable<T>(string sql) where T : class, new()
            => new QueryableProvider<T>(new QueryBuilder(this, typeof(T)) { FromSql = sql });

        /// <summary>The queries' rows one after another, read as a derived table.</summary>
        public ISugarQueryable<T> UnionAll<T>(params ISugarQueryable<T>[] queryables) => Union(" UNION ALL ", queryables);

        /// <summary>As UnionAll, with equal rows read once.</summary>
        public ISugarQueryable<T> Union<T>(params ISugarQueryable<T>[] queryables) => Union(" UNION ", queryables);

        /// <summary>
        /// An empty array raises no error in this stub, whereas SqlSugar checks for an empty list
        /// of queries in Union and UnionAll and throws.
        /// </summary>
        private ISugarQueryable<T> Union<T>(string union, ISugarQueryable<T>[] queryables)
        {
            var builders = queryables.Cast<QueryableProvider<T>>().Select(q => q.Builder).ToList();
            var builder = new QueryBuilder(this, typeof(T), "unionTable") { FromSql = string.Join(union, builders.Select(b => "SELECT * FROM (" + b.ToDerivedSql() + ") u")) };
            foreach (var b in builders) builder.Parameters.AddRange(b.Parameters);
            return new QueryableProvider<T>(builder);
        }

        public IInsertable<T> Insertable<T>(T insertObj) where T : class, new() => new InsertableProvider<T>(this, new[] { insertObj });
        public IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new() => new InsertableProvider<T>(this, insertObjs);
        public IInsertable<T> Insertable<T>(IEnumerable<T> insertObjs) where T : class, new() => new InsertableProvider<T>(this, insertObjs);
        public IUpdateable<T> Updateable<T>() where T : class, new() => new UpdateableProvider<T>(this, null);
        public IUpdateable<T> Updateable<T>(T updateObj) where T : class, new() => new UpdateableProvider<T>(this, new[] { updateObj });
        public IUpdateable<T> Updateable<T>(List<T> updateObjs) where T : class, new() => new UpdateableProvider<T>(this, updateObjs);
        public IUpdateable<T> Updateable<T>(IEnumerable<T> updateObjs) where T : class, new() => new UpdateableProvider<T>(this, updateObjs);
        public IDeleteable<T> Deleteable<T>() where T : class, new() => new DeleteableProvider<T>(this, null);
        public IDeleteable<T> Deleteable<T>(T deleteObj) where T : class, new() => new DeleteableProvider<T>(this, new[] { deleteObj });
        public IDeleteable<T> Deleteable<T>(List<T> deleteObjs) where T : class, new() => new DeleteableProvider<T>(this, deleteObjs);
        /// <summary>Rows whose primary key is the value, or one of the values of an array.</summary>
        public IDeleteable<T> Deleteable<T>(object primaryKeyValue) where T : class, new()
            => Deleteable<T>().In(primaryKeyValue is Array values ? values.Cast<object>().ToArray() : new[] { primaryKeyValue });
        public IDeleteable<T> Deleteable<T>(Expression<Func<T, bool>> expression) where T : class, new() => Deleteable<T>().Where(expression);
        public IStorageable<T> Storageable<T>(List<T> dataList) where T : class, new() => new StorageableProvider<T>(this, dataList);
        public IStorageable<T> Storageable<T>(T data) where T : class, new() => new StorageableProvider<T>(this, new List<T> { data });
        public IFastest<T> Fastest<T>() where T : class, new() => new FastestProvider<T>(this);

        public void Dispose() => AdoProvider.Dispose();
    }
}
