// Stand-in replacement for the SqlSugar library: runs SQL on SQL Server through
// System.Data.SqlClient, with the client's hooks, transaction and auto-close setting.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace SqlSugar
{
    public class AdoProvider : IAdo
    {
        private readonly SqlSugarProvider context;
        private SqlConnection connection;
        private bool storedProcedureOnce;

        internal AdoProvider(SqlSugarProvider context) { this.context = context; }

        public IDbConnection Connection => connection ??= new SqlConnection(context.CurrentConnectionConfig.ConnectionString);
        public IDbTransaction Transaction { get; set; }
        public int CommandTimeOut { get; set; }
        public StackTraceInfo SqlStackTrace { get; private set; } = new StackTraceInfo();
        public TimeSpan SqlExecutionTime { get; private set; }
        public IDataParameterCollection DataReaderParameters { get; set; }

        public IAdo UseStoredProcedure()
        {
            storedProcedureOnce = true;
            return this;
        }

        /// <summary>Turns SugarParameter arrays or lists, dictionaries, or an object's properties into parameters.</summary>
        public SugarParameter[] GetParameters(object parameters)
        {
            switch (parameters)
            {
                case null: return new SugarParameter[0];
                case SugarParameter one: return new[] { one };
                case IEnumerable<SugarParameter> list: return list.ToArray();
                case IDictionary<string, object> dictionary: return dictionary.Select(p => new SugarParameter("@" + p.Key, p.Value)).ToArray();
            }
            return parameters.GetType().GetProperties()
                .Select(p => new SugarParameter("@" + p.Name, p.GetValue(parameters))).ToArray();
        }

        public void Open()
        {
            if (Connection.State != ConnectionState.Open) Connection.Open();
        }

        public void Close()
        {
            if (Transaction == null && connection != null && connection.State != ConnectionState.Closed) connection.Close();
        }

        public bool IsAnyTran() => Transaction != null;
        public void BeginTran() => BeginTran(IsolationLevel.ReadCommitted);

        public void BeginTran(IsolationLevel iso)
        {
            Open();
            Transaction = connection.BeginTransaction(iso);
        }

        public void CommitTran() => EndTran(t => t.Commit());
        public void RollbackTran() => EndTran(t => t.Rollback());

        private void EndTran(Action<IDbTransaction> end)
        {
            if (Transaction == null) return;
            end(Transaction);
            Transaction = null;
            if (context.CurrentConnectionConfig.IsAutoCloseConnection) Close();
        }

        public int ExecuteCommand(string sql, object parameters) => ExecuteCommand(sql, GetParameters(parameters));
        public int ExecuteCommand(string sql, params SugarParameter[] parameters) => Run(sql, parameters, cmd => cmd.ExecuteNonQuery());
        public object GetScalar(string sql, object parameters) => GetScalar(sql, GetParameters(parameters));
        public object GetScalar(string sql, params SugarParameter[] parameters) => Run(sql, parameters, cmd => cmd.ExecuteScalar());
        public int GetInt(string sql, object parameters) => GetInt(sql, GetParameters(parameters));
        public int GetInt(string sql, params SugarParameter[] parameters) => DataReaderMapper.ConvertValue<int>(GetScalar(sql, parameters));
        public long GetLong(string sql, object parameters = null) => DataReaderMapper.ConvertValue<long>(GetScalar(sql, parameters));
        public decimal GetDecimal(string sql, object parameters) => GetDecimal(sql, GetParameters(parameters));
        public decimal GetDecimal(string sql, params SugarParameter[] parameters) => DataReaderMapper.ConvertValue<decimal>(GetScalar(sql, parameters));
        public string GetString(string sql, object parameters) => GetString(sql, GetParameters(parameters));
        public string GetString(string sql, params SugarParameter[] parameters) => DataReaderMapper.ConvertValue<string>(GetScalar(sql, parameters));
        public DateTime GetDateTime(string sql, object parameters) => GetDateTime(sql, GetParameters(parameters));
        public DateTime GetDateTime(string sql, params SugarParameter[] parameters) => DataReaderMapper.ConvertValue<DateTime>(GetScalar(sql, parameters));
        public DataTable GetDataTable(string sql, object parameters) => GetDataTable(sql, GetParameters(parameters));

        public DataTable GetDataTable(string sql, params SugarParameter[] parameters)
        {
            return Run(sql, parameters, cmd =>
            {
                var table = new DataTable();
                using (var reader = cmd.ExecuteReader()) table.Load(reader);
                return table;
            });
        }

        public IDataReader GetDataReader(string sql, object parameters) => GetDataReader(sql, GetParameters(parameters));

        /// <summary>The connection stays open while the reader is read; closing the reader closes it when auto-close is on.</summary>
        public IDataReader GetDataReader(string sql, params SugarParameter[] parameters)
        {
            var behavior = Transaction == null && context.CurrentConnectionConfig.IsAutoCloseConnection ? CommandBehavior.CloseConnection : CommandBehavior.Default;
            return Run(sql, parameters, cmd =>
            {
                DataReaderParameters = cmd.Parameters;
                return cmd.ExecuteReader(behavior);
            }, keepOpen: true);
        }

        public List<T> SqlQuery<T>(string sql, object parameters = null) => SqlQuery<T>(sql, GetParameters(parameters));

        public List<T> SqlQuery<T>(string sql, params SugarParameter[] parameters)
        {
            return Run(sql, parameters, cmd =>
            {
                using (var reader = cmd.ExecuteReader()) return DataReaderMapper.ToList<T>(reader, context.EntityMaintenance);
            });
        }

        /// <summary>Reads two result sets of one batch.</summary>
        public Tuple<List<T>, List<T2>> SqlQuery<T, T2>(string sql, object parameters = null)
        {
            return Run(sql, GetParameters(parameters), cmd =>
            {
                using (var reader = cmd.ExecuteReader())
                {
                    var first = DataReaderMapper.ToList<T>(reader, context.EntityMaintenance);
                    var second = reader.NextResult() ? DataReaderMapper.ToList<T2>(reader, context.EntityMaintenance) : new List<T2>();
                    return Tuple.Create(first, second);
                }
            });
        }

        /// <summary>Reads three result sets of one batch.</summary>
        public Tuple<List<T>, List<T2>, List<T3>> SqlQuery<T, T2, T3>(string sql, object parameters = null)
        {
            return Run(sql, GetParameters(parameters), cmd =>
            {
                using (var reader = cmd.ExecuteReader())
                {
                    var first = DataReaderMapper.ToList<T>(reader, context.EntityMaintenance);
                    var second = reader.NextResult() ? DataReaderMapper.ToList<T2>(reader, context.EntityMaintenance) : new List<T2>();
                    var third = reader.NextResult() ? DataReaderMapper.ToList<T3>(reader, context.EntityMaintenance) : new List<T3>();
                    return Tuple.Create(first, second, third);
                }
            });
        }

        public T SqlQuerySingle<T>(string sql, object parameters = null) => SqlQuery<T>(sql, parameters).FirstOrDefault();
        public T SqlQuerySingle<T>(string sql, params SugarParameter[] parameters) => SqlQuery<T>(sql, parameters).FirstOrDefault();
        /// <summary>
        /// Runs the synchronous query on a thread-pool thread, whereas the real SqlSugar uses
        /// asynchronous ADO.NET calls.
        /// </summary>
        public Task<List<T>> SqlQueryAsync<T>(string sql, object parameters = null) => Task.Run(() => SqlQuery<T>(sql, parameters));

        /// <summary>
        /// Runs one command: the logging hooks before and after, the error hook on failure, output
        /// values copied back into the SugarParameters, and the connection closed again unless a
        /// transaction or an open reader still needs it.
        /// </summary>
        internal TResult Run<TResult>(string sql, SugarParameter[] parameters, Func<SqlCommand, TResult> execute, bool keepOpen = false)
        {
            parameters ??= new SugarParameter[0];
            SqlStackTrace = StackTraceInfo.Capture();
            context.Aop.OnLogExecuting?.Invoke(sql, parameters);
            var isProcedure = storedProcedureOnce;
            storedProcedureOnce = false;
            var watch = Stopwatch.StartNew();
            var sqlTransaction = Transaction as SqlTransaction;
            var sqlConnection = sqlTransaction?.Connection ?? (SqlConnection)Connection;
            var opened = false;
            try
            {
                if (sqlConnection.State != ConnectionState.Open) { sqlConnection.Open(); opened = true; }
                using var cmd = new SqlCommand(sql, sqlConnection, sqlTransaction);
                cmd.CommandType = isProcedure ? CommandType.StoredProcedure : CommandType.Text;
                if (CommandTimeOut > 0) cmd.CommandTimeout = CommandTimeOut;
                foreach (var p in parameters) cmd.Parameters.Add(ToSqlParameter(p));
                var result = execute(cmd);
                for (var i = 0; i < parameters.Length; i++)
                    if (parameters[i].Direction != ParameterDirection.Input) parameters[i].Value = cmd.Parameters[i].Value;
                SqlExecutionTime = watch.Elapsed;
                context.Aop.OnLogExecuted?.Invoke(sql, parameters);
                return result;
            }
            catch (Exception ex)
            {
                context.Aop.OnError?.Invoke(new SqlSugarException(ex.Message, sql, parameters, ex));
                keepOpen = false;
                throw;
            }
            finally
            {
                if (!keepOpen && opened && sqlTransaction == null && context.CurrentConnectionConfig.IsAutoCloseConnection) sqlConnection.Close();
            }
        }

        private static SqlParameter ToSqlParameter(SugarParameter p)
        {
            var name = p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName;
            var value = p.Value ?? DBNull.Value;
            if (value is Enum) value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            var parameter = new SqlParameter(name, value) { Direction = p.Direction };
            if (p.DbType.HasValue) parameter.DbType = p.DbType.Value;
            if (p.CustomDbType is SqlDbType sqlDbType) parameter.SqlDbType = sqlDbType;
            if (p.Size != 0) parameter.Size = p.Size;
            if (p.Precision != 0) parameter.Precision = p.Precision;
            if (p.Scale != 0) parameter.Scale = p.Scale;
            if (!string.IsNullOrEmpty(p.TypeName)) parameter.TypeName = p.TypeName;
            if (value is DataTable && parameter.SqlDbType != SqlDbType.Structured) parameter.SqlDbType = SqlDbType.Structured;
            return parameter;
        }

        public void Dispose()
        {
            Transaction?.Dispose();
            Transaction = null;
            connection?.Dispose();
            connection = null;
        }
    }
}
