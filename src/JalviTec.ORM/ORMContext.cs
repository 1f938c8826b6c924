/*
 * Wraps an IDbConnection, a SqlConnection when built from a connection string, and forwards the
 * connection members to it while tracking at most one transaction at a time. Starting, committing
 * and rolling back a transaction, and closing, all take the same lock. Commit and Rollback clear
 * the tracked transaction in a finally block, so a failed commit or rollback still allows a new
 * transaction. Close rolls back any pending transaction before closing, so uncommitted work is
 * discarded. The Obsolete attribute is set with error true, so any code that references the class
 * fails to compile.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace JalviTec.ORM
{
    [Obsolete("当前版本已经更换为SqlSugarContext,将于后续版本移除此类", true)]
    public class ORMContext : IORMContext, IDbConnection, IDisposable
    {
        public IORMContextConfiguration Configuration { get; set; }
        IDbConnection Connection { get; }

        public ORMContext(string connectionString, IORMContextConfiguration config = null)
            : this(new SqlConnection(connectionString), config) { }

        public ORMContext(IDbConnection dbConnection, IORMContextConfiguration config = null)
        {
            // A null connection is rejected here with NullReferenceException, so Connection is
            // never null after construction.
            if (dbConnection == null)
            {
                throw new NullReferenceException("dbConnection");
            }
            Connection = dbConnection;
            Configuration = config;
        }

        /// <summary>
        /// One lock guards Transaction in Close, BeginTransaction, Rollback and Commit; C# locks
        /// are reentrant, so Close can call Rollback while already holding it.
        /// </summary>
        private object _syncObject = new object();

        public IDbTransaction Transaction { get; private set; }

        public string ConnectionString
        {
            get { return Connection.ConnectionString; }
            set { Connection.ConnectionString = value; }
        }

        public string Database => Connection.Database;

        public ConnectionState State => Connection.State;

        public int ConnectionTimeout => Connection.ConnectionTimeout;

        public void ChangeDatabase(string databaseName) => Connection.ChangeDatabase(databaseName);

        public IDbCommand CreateCommand()
        {
            var cmd = Connection.CreateCommand();
            // A missing configuration or a timeout of zero or less leaves the provider's default;
            // for example, 30 sets CommandTimeout to 30 seconds.
            var _cmdTimeout = Configuration?.DefaultCommandTimeout ?? 0;
            if (_cmdTimeout > 0)
                cmd.CommandTimeout = _cmdTimeout;
            return cmd;
        }

        public void Open()
        {
            // Opens only when not already open, so BeginTransaction can call this on a connection
            // that is open.
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
        }

        public void Close()
        {
            lock (_syncObject)
            {
                // Any pending transaction is rolled back before the connection closes, so
                // uncommitted work is not kept.
                Rollback();
                if (Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
        }

        public IDbTransaction BeginTransaction()
        {
            // The parameterless overload uses ReadCommitted isolation.
            return BeginTransaction(IsolationLevel.ReadCommitted);
        }

        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            lock (_syncObject)
            {
                // Only one transaction per context: a second BeginTransaction before Commit or
                // Rollback throws NotSupportedException.
                if (Transaction != null)
                {
                    throw new NotSupportedException("当前连接已经存在事务!");
                }
                // The connection is opened first, so callers need not call Open before starting a
                // transaction.
                Open();
                var trans = Connection.BeginTransaction(il);
                Transaction = trans;
                return trans;
            }
        }

        /// <summary>
        /// Returns true if this IDbConnection has started a transaction and the transaction has not yet been committed or rolled back
        /// </summary>
        public bool HasBeginTransaction()
        {
            return Transaction != null;
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        public virtual void Rollback()
        {
            lock (_syncObject)
            {
                // With no tracked transaction this is a no-op, which lets Close call it
                // unconditionally.
                if (Transaction != null)
                {
                    try
                    {
                        Transaction.Rollback();
                    }
                    finally
                    {
                        // Cleared even when Rollback throws, so the context does not stay stuck
                        // with a dead transaction.
                        Transaction = null;
                    }
                }
            }
        }

        /// <summary>
        /// 提交保存更改
        /// </summary>
        public virtual void Commit()
        {
            lock (_syncObject)
            {
                if (Transaction != null)
                {
                    try
                    {
                        Transaction.Commit();
                    }
                    finally
                    {
                        // Cleared even when Commit throws, so BeginTransaction can start a new
                        // transaction afterwards.
                        Transaction = null;
                    }
                }
            }
        }


        /// <summary>
        /// With disposing true the context closes first, rolling back any open transaction, then
        /// disposes the connection.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
                Connection.Dispose();
            }
        }

        /// <summary>
        /// The finalizer passes false, so it does not run Close or Connection.Dispose on the finalizer
        /// thread.
        /// </summary>
        ~ORMContext()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            // Finalization is suppressed before the real cleanup runs.
            GC.SuppressFinalize(this);
            Dispose(true);
        }
    }

}
