/*
 * Adapts a SqlSugar client to the IDbContext interface for SQL Server. All constructors end in the
 * ConnectionConfig one, which builds the client and keeps its Ado object; every connection and
 * transaction member then delegates to that Ado object or its Connection. Commit and Rollback
 * always clear Ado.Transaction, whether or not the underlying call throws.
 */
using Galbenia.Web.ApplicationConfig;
using SqlSugar;
using System.Data;

namespace TelriDor.DbConnection.SqlSugars
{
    using ConnectionConfig = SqlSugar.ConnectionConfig;

    /// <summary>
    /// SqlSugar数据上下文
    /// </summary>
    public class SqlSugarContext : IDbContext
    {
        /// <summary>
        /// SqlSugar DbContext
        /// </summary>
        public ISqlSugarClient dbContext { get; private set; }

        /// <summary>
        /// SqlSugar ADO
        /// <remarks>简单的ADO.NET封装</remarks>
        /// </summary>
        protected IAdo ado { get; private set; }

        /// <summary>
        /// 读账号
        /// </summary>
        public SqlSugarContext(string connectionString) : this(new ConnectionConfig()
        {
            DbType = SqlSugar.DbType.SqlServer,
            ConnectionString = connectionString,
            IsAutoCloseConnection = true
        })
        {

        }

        /// <summary>
        /// Same settings as the string constructor, with the connection string built by
        /// ConnectionEntity.ToConnectionString.
        /// </summary>
        public SqlSugarContext(ConnectionEntity entity) : this(new ConnectionConfig()
        {
            DbType = SqlSugar.DbType.SqlServer,
            ConnectionString = entity.ToConnectionString(),
            IsAutoCloseConnection = true
        })
        {

        }


        public SqlSugarContext(ConnectionConfig config)
        {
            // The setup callback registers a handler for the event raised before each SQL
            // statement runs; the handler body is empty, so nothing is logged here.
            dbContext = new SqlSugarClient(config, db => //单例参数配置，所有上下文生效
            {
                db.Aop.OnLogExecuting = (sql, pars) => //SQL执行前事件
                {
                };
            });

            // Captured once; every later member works through this same Ado object.
            ado = dbContext.Ado;
        }

        /// <summary>
        /// The connection string used to connect.
        /// </summary>
        public string ConnectionString
        {
            get => ado.Connection.ConnectionString;
            // Updates both the connection and the client's configuration so the two keep the same
            // string.
            set
            {
                ado.Connection.ConnectionString = value;
                dbContext.CurrentConnectionConfig.ConnectionString = value;
            }
        }

        /// <summary>
        /// The connection timeout.
        /// </summary>
        public int ConnectionTimeout => ado.Connection.ConnectionTimeout;

        /// <summary>
        /// Returns the initial database.
        /// </summary>
        public string Database => ado.Connection.Database;

        /// <summary>
        /// Gets the <see cref="T:System.Data.ConnectionState" /> of the connection.
        /// </summary>
        public ConnectionState State => ado.Connection.State;

        /// <summary>
        /// Gets the current active transaction of the connection
        /// </summary>
        public IDbTransaction Transaction => ado.Transaction;

        public JalviTec.ORM.IORMContextConfiguration Configuration { get; set; }

        public IDbTransaction BeginTransaction()
        {
            // Returns the transaction that Ado now holds rather than creating one, so callers get
            // the same object as the Transaction property.
            ado.BeginTran();
            return Transaction;
        }

        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            ado.BeginTran(il);
            return Transaction;
        }

        public void ChangeDatabase(string databaseName)
        {
            ado.Connection.ChangeDatabase(databaseName);
        }

        public void Close()
        {
            ado.Close();
        }

        public void Commit()
        {
            try
            {
                ado.CommitTran();
            }
            finally
            {
                // Cleared in finally so the context stops referring to a finished transaction even
                // if CommitTran throws.
                ado.Transaction = null;
            }
        }

        public IDbCommand CreateCommand()
        {
            var dbCommand = ado.Connection.CreateCommand();
            // The timeout in seconds is read from configuration on every call and defaults to 0,
            // which SQL Server clients treat as no limit.
            dbCommand.CommandTimeout = GalbeniaConfig.GetConfig<int>("SysConfig.DbConnectionConfig.CommandTimeout", 0);
            return dbCommand;
        }

        public void Dispose()
        {
            ado.Dispose();
        }

        /// <summary>
        /// 是否已经开启事务
        /// </summary>
        /// <returns></returns>
        public bool HasBeginTransaction()
        {
            return ado.IsAnyTran();
        }

        public void Open()
        {
            ado.Open();
        }

        public void Rollback()
        {
            try
            {
                ado.RollbackTran();
            }
            finally
            {
                ado.Transaction = null;
            }
        }
    }
}
