/*
 * Creates DbContext objects from connection strings supplied by the injected
 * IConnectionStringProvider. Each Create method picks one provider call, either session, main,
 * "Master", module or a named database, and passes its string to CreateDbContext(string), which is
 * where every context is made. The entity overload checks the entity first and then goes the same
 * way.
 */
using System;

using JalviTec.ORM;
using Galbenia.Web.ApplicationConfig;

namespace TelriDor.DbConnection
{
    public class SqlDbContextFactory : IDbContextFactory
    {
        private static int defaultCommandTimeout;

        /// <summary>
        /// Loads SysConfig.DbConnectionConfig.CommandTimeout into a static field shared by all
        /// factories, with 0 as the default argument.
        /// </summary>
        public static void RefreshDefaultConnectCommandTimeout()
        {
            defaultCommandTimeout = GalbeniaConfig.GetConfig<int>("SysConfig.DbConnectionConfig.CommandTimeout", 0);
        }



        private readonly IConnectionStringProvider _connectionStringProvider;

        public SqlDbContextFactory(IConnectionStringProvider connectionStringProvider)
        {
            _connectionStringProvider = connectionStringProvider;
            Initialize();
        }

        public IConnectionStringProvider ConnectionStringProvider
        {
            get
            {
                return _connectionStringProvider;
            }
        }


        private void Initialize()
        {

        }

        #region--------
        /// <summary>
        /// 创建一个DbContext对象
        /// </summary>
        /// <returns></returns>
        public IDbContext Create()
        {
            // With ConnectionStringProvider this is the acs.dat server plus the session's account
            // database, so it needs a logged-in session.
            string connectionString = _connectionStringProvider.GetSessionConnectionString();

            // An empty string is rejected here before any context is built; the other Create
            // methods pass their strings on without checking.
            if (String.IsNullOrEmpty(connectionString))
                throw new NullReferenceException("connectionString");

            return CreateDbContext(connectionString);
        }

        public IDbContext CreateDbContext(string connectionString)
        {
            return new DbContext(connectionString, null);
        }

        /// <summary>
        /// 获取Service库
        /// </summary>
        /// <returns></returns>
        public IDbContext CreateFxMaster()
        {
            string connectionString = _connectionStringProvider.GetWebConnectionString();

            return CreateDbContext(connectionString);
        }


        /// <summary>
        /// 获取Master库
        /// </summary>
        /// <returns></returns>
        public IDbContext CreateMaster()
        {
            // Asks for the database named "Master" on the provider's server with the provider's
            // credentials.
            var connectionString = _connectionStringProvider.GetProfileConnectionString("Master");
            return CreateDbContext(connectionString);
        }


        /// <summary>
        /// 外层访问内层时，使用账套连接串
        /// 根据账套获取账套的链接
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        public IDbContext CreateModuleConn(ModuleConnectionEntity module)
        {
            // With ConnectionStringProvider, the module argument does not change the result; the
            // string comes from the session variable.
            var connectionString = _connectionStringProvider.GetModuleConnection(module);

            return CreateDbContext(connectionString);
        }

        /// <summary>
        /// 根据数据库连接实体创建IDbContext
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public IDbContext CreateDbContext(ConnectionEntity entity)
        {
            // Server, database name and user must be non-blank; the password may be empty.
            if (entity == null)
                throw new ArgumentNullException("ConnectionEntity");
            if (String.IsNullOrWhiteSpace(entity.DBServer))
                throw new ArgumentNullException("ConnectionEntity.DBServer");
            if (String.IsNullOrWhiteSpace(entity.DBName))
                throw new ArgumentNullException("ConnectionEntity.DBName");
            if (String.IsNullOrWhiteSpace(entity.DBUserName))
                throw new ArgumentNullException("ConnectionEntity.DBUserName");

            return CreateDbContext(entity.ToConnectionString());
        }
        /// <summary>
        /// 获取指定账套
        /// </summary>
        /// <param name="replaceDBName">目标数据库</param>
        /// <returns></returns>
        public IDbContext CreateFileConn(string replaceDBName)
        {
            // Same server and credentials as the provider's main connection, with the given
            // database name; with ConnectionStringProvider a blank name keeps the acs.dat
            // database.
            return CreateDbContext(this._connectionStringProvider.GetProfileConnectionString(replaceDBName));
        }

        #endregion--------

    }
}
