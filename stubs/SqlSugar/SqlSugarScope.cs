// Stand-in replacement for the SqlSugar library: a long-lived client shared by the whole
// process. Each thread gets its own client of each connection (own connection and transaction);
// the hooks of a connection are shared by all its clients.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;
using System.Threading;

namespace SqlSugar
{
    public class SqlSugarScope : ISqlSugarClient
    {
        private readonly object mainConfigId;
        private readonly Action<SqlSugarClient> configAction;
        private readonly ConcurrentDictionary<string, (ConnectionConfig Config, AopProvider Aop)> connections = new ConcurrentDictionary<string, (ConnectionConfig, AopProvider)>();
        /// <summary>
        /// Clients are kept per thread only, so code that resumes on another thread after an await
        /// gets a different client, with its own connection and transaction. SqlSugar's
        /// SqlSugarScope keeps them per async flow when it is called from async code.
        /// </summary>
        private readonly ThreadLocal<Dictionary<string, SqlSugarClient>> clients = new ThreadLocal<Dictionary<string, SqlSugarClient>>(() => new Dictionary<string, SqlSugarClient>());

        public SqlSugarScope(ConnectionConfig config, Action<SqlSugarClient> configAction = null)
        {
            mainConfigId = config.ConfigId;
            this.configAction = configAction;
            AddConnection(config);
        }

        private static string Key(object configId) => configId?.ToString() ?? "";

        public bool IsAnyConnection(object configId) => connections.ContainsKey(Key(configId));
        public void AddConnection(ConnectionConfig config) => connections.TryAdd(Key(config.ConfigId), (config, new AopProvider()));

        /// <summary>This thread's client of the connection added under configId.</summary>
        public SqlSugarProvider GetConnection(object configId)
        {
            var key = Key(configId);
            if (!clients.Value.TryGetValue(key, out var client))
            {
                if (!connections.TryGetValue(key, out var connection)) throw new SqlSugarException("No connection with ConfigId " + key, null, null, null);
                client = new SqlSugarClient(connection.Config, connection.Aop, configAction);
                clients.Value[key] = client;
            }
            return client;
        }

        private SqlSugarProvider Main => GetConnection(mainConfigId);

        public IAdo Ado => Main.Ado;
        public AopProvider Aop => Main.Aop;
        public ConnectionConfig CurrentConnectionConfig { get => Main.CurrentConnectionConfig; set => Main.CurrentConnectionConfig = value; }
        public EntityMaintenance EntityMaintenance => Main.EntityMaintenance;
        public DbMaintenance DbMaintenance => Main.DbMaintenance;
        public CodeFirstProvider CodeFirst => Main.CodeFirst;
        public void Open() => Main.Open();
        public void Close() => Main.Close();
        public ISugarQueryable<T> Queryable<T>() => Main.Queryable<T>();
        public ISugarQueryable<ExpandoObject> Queryable(string tableName, string shortName) => Main.Queryable(tableName, shortName);
        public ISugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, object[]>> joinExpression) => Main.Queryable<T, T2>(joinExpression);
        public ISugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, JoinQueryInfos>> joinExpression) => Main.Queryable<T, T2>(joinExpression);
        public ISugarQueryable<T, T2> Queryable<T, T2>(Expression<Func<T, T2, bool>> joinExpression) => Main.Queryable<T, T2>(joinExpression);
        public ISugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, object[]>> joinExpression) => Main.Queryable<T, T2, T3>(joinExpression);
        public ISugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, JoinQueryInfos>> joinExpression) => Main.Queryable<T, T2, T3>(joinExpression);
        public ISugarQueryable<T, T2, T3> Queryable<T, T2, T3>(Expression<Func<T, T2, T3, bool>> joinExpression) => Main.Queryable<T, T2, T3>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(Expression<Func<T, T2, T3, T4, object[]>> joinExpression) => Main.Queryable<T, T2, T3, T4>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(Expression<Func<T, T2, T3, T4, JoinQueryInfos>> joinExpression) => Main.Queryable<T, T2, T3, T4>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4> Queryable<T, T2, T3, T4>(Expression<Func<T, T2, T3, T4, bool>> joinExpression) => Main.Queryable<T, T2, T3, T4>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(Expression<Func<T, T2, T3, T4, T5, object[]>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(Expression<Func<T, T2, T3, T4, T5, JoinQueryInfos>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5> Queryable<T, T2, T3, T4, T5>(Expression<Func<T, T2, T3, T4, T5, bool>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6> Queryable<T, T2, T3, T4, T5, T6>(Expression<Func<T, T2, T3, T4, T5, T6, JoinQueryInfos>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5, T6>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6> Queryable<T, T2, T3, T4, T5, T6>(Expression<Func<T, T2, T3, T4, T5, T6, bool>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5, T6>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Queryable<T, T2, T3, T4, T5, T6, T7>(Expression<Func<T, T2, T3, T4, T5, T6, T7, JoinQueryInfos>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5, T6, T7>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7> Queryable<T, T2, T3, T4, T5, T6, T7>(Expression<Func<T, T2, T3, T4, T5, T6, T7, bool>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5, T6, T7>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Queryable<T, T2, T3, T4, T5, T6, T7, T8>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, JoinQueryInfos>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5, T6, T7, T8>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8> Queryable<T, T2, T3, T4, T5, T6, T7, T8>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, bool>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5, T6, T7, T8>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, JoinQueryInfos>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, bool>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, JoinQueryInfos>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, bool>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, JoinQueryInfos>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(joinExpression);
        public ISugarQueryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Expression<Func<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, bool>> joinExpression) => Main.Queryable<T, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(joinExpression);
        public ISugarQueryable<T> SqlQueryable<T>(string sql) where T : class, new() => Main.SqlQueryable<T>(sql);
        public ISugarQueryable<T> UnionAll<T>(params ISugarQueryable<T>[] queryables) => Main.UnionAll<T>(queryables);
        public ISugarQueryable<T> Union<T>(params ISugarQueryable<T>[] queryables) => Main.Union<T>(queryables);
        public IInsertable<T> Insertable<T>(T insertObj) where T : class, new() => Main.Insertable<T>(insertObj);
        public IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new() => Main.Insertable<T>(insertObjs);
        public IInsertable<T> Insertable<T>(IEnumerable<T> insertObjs) where T : class, new() => Main.Insertable<T>(insertObjs);
        public IUpdateable<T> Updateable<T>() where T : class, new() => Main.Updateable<T>();
        public IUpdateable<T> Updateable<T>(T updateObj) where T : class, new() => Main.Updateable<T>(updateObj);
        public IUpdateable<T> Updateable<T>(List<T> updateObjs) where T : class, new() => Main.Updateable<T>(updateObjs);
        public IUpdateable<T> Updateable<T>(IEnumerable<T> updateObjs) where T : class, new() => Main.Updateable<T>(updateObjs);
        public IDeleteable<T> Deleteable<T>() where T : class, new() => Main.Deleteable<T>();
        public IDeleteable<T> Deleteable<T>(T deleteObj) where T : class, new() => Main.Deleteable<T>(deleteObj);
        public IDeleteable<T> Deleteable<T>(List<T> deleteObjs) where T : class, new() => Main.Deleteable<T>(deleteObjs);
        public IDeleteable<T> Deleteable<T>(object primaryKeyValue) where T : class, new() => Main.Deleteable<T>(primaryKeyValue);
        public IDeleteable<T> Deleteable<T>(Expression<Func<T, bool>> expression) where T : class, new() => Main.Deleteable<T>(expression);
        public IStorageable<T> Storageable<T>(List<T> dataList) where T : class, new() => Main.Storageable<T>(dataList);
        public IStorageable<T> Storageable<T>(T data) where T : class, new() => Main.Storageable<T>(data);
        public IFastest<T> Fastest<T>() where T : class, new() => Main.Fastest<T>();
        public void Dispose() => Main.Dispose();
    }
}
