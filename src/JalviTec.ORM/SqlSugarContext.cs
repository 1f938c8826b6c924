/*
 * Implements IORMContext and IDbConnection on top of one SqlSugarClient configured for SQL Server
 * with automatic connection closing, and exposes its IAdo to internal code. Connection members
 * forward to Ado.Connection, and transaction calls are delegated to Ado, so Transaction and
 * HasBeginTransaction reflect Ado.Transaction. Entity property mapping and entity names are routed
 * to SqlSugarEntityService through ConfigureExternalServices. After Dispose the client reference
 * is null.
 */
using System;
using System.Data;
using SqlSugar;

namespace JalviTec.ORM
{
    public class SqlSugarContext : IORMContext, IDbConnection, IDisposable
    {
        public IORMContextConfiguration Configuration { get; set; }
        internal IAdo Ado { get; private set; }
        internal ISqlSugarClient SqlSugarClient { get; private set; }
        /// <summary>
        /// config may be null; CreateCommand then keeps the provider's command timeout.
        /// </summary>
        public SqlSugarContext(string connectionString, IORMContextConfiguration config = null)
        {
            Configuration = config;
            var option = new ConnectionConfig
            {
                ConnectionString = connectionString,
                IsAutoCloseConnection = true,
                DbType = SqlSugar.DbType.SqlServer,
                ConfigureExternalServices = new ConfigureExternalServices
                {
                    EntityService = (property, column) => SqlSugarEntityService.DoPropertyInfoService(property, column),
                    EntityNameService = (type, entity) => SqlSugarEntityService.DoEntityNameService(type, entity)
                }
            };
            SqlSugarClient = new SqlSugarClient(option, db =>
            {
                db.Aop.OnLogExecuted = (sql, pars) => { }; //SQL执行后
            });
            Ado = SqlSugarClient.Ado;
        }

        public IDbTransaction Transaction => Ado.Transaction;

        /// <summary>
        /// Only the explicit IDbConnection setter can change the connection string; it writes into
        /// the client's current configuration, and the public property is read-only.
        /// </summary>
        string IDbConnection.ConnectionString
        {
            get => SqlSugarClient.CurrentConnectionConfig.ConnectionString;
            set => SqlSugarClient.CurrentConnectionConfig.ConnectionString = value;
        }

        public string ConnectionString => SqlSugarClient.CurrentConnectionConfig.ConnectionString;

        public string Database => Ado.Connection.Database;

        public ConnectionState State => Ado.Connection.State;

        public int ConnectionTimeout => Ado.Connection.ConnectionTimeout;

        public void ChangeDatabase(string databaseName) => Ado.Connection.ChangeDatabase(databaseName);

        public IDbCommand CreateCommand()
        {
            var cmd = Ado.Connection.CreateCommand();
            // A missing configuration or a timeout of zero or less keeps the provider default; 30
            // sets 30 seconds.
            var _cmdTimeout = Configuration?.DefaultCommandTimeout ?? 0;
            if (_cmdTimeout > 0)
                cmd.CommandTimeout = _cmdTimeout;
            return cmd;
        }

        public void Open()
        {
            SqlSugarClient.Open();
        }

        public void Close()
        {
            SqlSugarClient.Close();
        }

        public IDbTransaction BeginTransaction()
        {
            // Uses SqlSugar's default isolation and returns the transaction that Ado now holds.
            Ado.BeginTran();
            return Ado.Transaction;
        }

        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            // Starts the transaction with the given isolation level and returns the one Ado now
            // holds.
            Ado.BeginTran(il);
            return Ado.Transaction;
        }

        /// <summary>
        /// Returns true if this IDbConnection has started a transaction and the transaction has not yet been committed or rolled back
        /// </summary>
        public bool HasBeginTransaction()
        {
            return Ado.Transaction != null;
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        public virtual void Rollback()
        {
            try
            {
                Ado.RollbackTran();
            }
            finally
            {
                // Cleared even if rollback throws, so HasBeginTransaction then reports false.
                Ado.Transaction = null;
            }
        }

        /// <summary>
        /// 提交保存更改
        /// </summary>
        public virtual void Commit()
        {
            try
            {
                Ado.CommitTran();
            }
            finally
            {
                // Cleared even if commit throws, so a new transaction can be started afterwards.
                Ado.Transaction = null;
            }
        }

        private void Dispose(bool disposing)
        {
            // A second Dispose (a using around a block that disposes the context itself) does
            // nothing, as IDisposable asks.
            if (disposing && SqlSugarClient != null)
            {
                // The connection is closed before the client is disposed.
                Close();
                SqlSugarClient.Dispose();
                // The client is set to null after disposal. Any later member access but Dispose
                // throws NullReferenceException.
                SqlSugarClient = null;
            }
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

    }

}
