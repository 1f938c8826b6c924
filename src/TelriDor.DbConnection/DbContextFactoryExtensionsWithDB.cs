/*
 * Resolves a tenant's database connection string and creates contexts on it. The lookups query the
 * account list on the master context only for the row's database name. Server, user and password
 * come from ConnectionUtils.GetConfigCacheEntity and are sent as SQL parameters and selected
 * straight back, so every tenant gets the configured server and credentials. GetTeantDBName feeds
 * GetTeantConnectionString, which checks the fields and builds the string, and CreateWithTeantID
 * creates a context on that string; the aguid overload runs its own query.
 */
using System;
using System.Text;
using TelriDor.DbConnection;
using Galbenia.Web.Script;

namespace TelriDor.DbConnection
{

    public static class DbContextFactoryExtensionsWithDB
    {
        public static IDbContext CreateString(this IDbContextFactory dbFactory, string dbName)
        {
            // The connection string for a named database comes from ConnectionUtils; the factory
            // then creates a context on it.
            string connString = ConnectionUtils.GetConnectionString(dbName);
            return dbFactory.CreateDbContext(connString);
        }

        /// <summary>
        /// 按数据库名创建连接(同 CreateString)
        /// </summary>
        public static IDbContext Create(this IDbContextFactory dbFactory, string dbName)
        {
            return dbFactory.CreateString(dbName);
        }

        public static IDbContext CreateWithTeantID(this IDbContextFactory dbFactory, long teantID, long companyID = 0)
        {
            var connString = dbFactory.GetTeantConnectionString(teantID, companyID);

            if (connString.IsNullOrWhiteSpace())
                throw new ArgumentNullException("执行CreateWithTeantID时,connString参数不能为空");

            return dbFactory.CreateDbContext(connString);
        }

        public static ConnectionEntity GetTeantDBName(this IDbContextFactory dbFactory, long teantID, long companyID = 0)
        {
            // Only the configured server, user and password are taken from here; they are echoed
            // through @dbserver, @dbuser and @dbpwd, with null replaced by an empty string so each
            // parameter has a value.
            ConnectionEntity entityMain = ConnectionUtils.GetConfigCacheEntity();
            using (IDbContext context = dbFactory.CreateFxMaster())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" SELECT TOP 1  ac.dbname ");
                sb.AppendLine(" ,@dbserver as dbserver ");
                sb.AppendLine(" ,@dbuser as dbuser ");
                sb.AppendLine(" ,@dbpwd as dbpwd ");
                sb.AppendLine(" FROM fmd_accountlist ac ");
                sb.AppendLine(" WHERE ac.id = @accountid ");
                // With companyID 0 (the default) or below, the filter is left out and the first
                // row for the account id matches whatever its company; the companyid parameter is
                // still sent.
                if (companyID > 0)
                    sb.AppendLine(" and ac.companyid =@companyid ");
                // The context is opened explicitly before the query and disposed by the using
                // block.
                context.Open();
                var result = context.SelectFirstRow(sb.ToString(), new { companyid = companyID, accountid = teantID, dbserver = entityMain.DBServer ?? "", dbuser = entityMain.DBUserName ?? "", dbpwd = entityMain.DBPassword ?? "" });
                // No matching account gives an empty ConnectionEntity rather than null, which
                // GetTeantConnectionString then rejects because its DBServer is blank.
                if (result == null)
                    return new ConnectionEntity();
                return new ConnectionEntity()
                {
                    DBServer = result.GetValue<string>("dbserver", ""),
                    DBUserName = result.GetValue<string>("dbuser", ""),
                    DBName = result.GetValue<string>("dbname", ""),
                    DBPassword = result.GetValue<string>("dbpwd", "")
                };
            }
        }

        public static string GetTeantConnectionString(this IDbContextFactory dbFactory, long teantID, long companyID = 0)
        {
            ConnectionEntity entity = dbFactory.GetTeantDBName(teantID, companyID);

            // Checks run in the order server, database name, user name, so an entity missing all
            // three is reported as missing DBServer.
            if (entity == null)
                throw new ArgumentNullException(nameof(ConnectionEntity));

            if (string.IsNullOrWhiteSpace(entity.DBServer))
                throw new ArgumentNullException($"{nameof(ConnectionEntity)}.{nameof(ConnectionEntity.DBServer)}");

            if (string.IsNullOrWhiteSpace(entity.DBName))
                throw new ArgumentNullException($"{nameof(ConnectionEntity)}.{nameof(ConnectionEntity.DBName)}");

            if (string.IsNullOrWhiteSpace(entity.DBUserName))
                throw new ArgumentNullException($"{nameof(ConnectionEntity)}.{nameof(ConnectionEntity.DBUserName)}");

            return entity.ToConnectionString();
        }


        public static string GetTeantConnectionString(this IDbContextFactory dbFactory, string aguid, long companyID = 0)
        {
            ConnectionEntity entity = ConnectionUtils.GetConfigCacheEntity(); 
            using (IDbContext context = dbFactory.CreateFxMaster())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(" SELECT TOP 1  ac.dbname ");
                sb.AppendLine(" ,@dbserver as dbserver ");
                sb.AppendLine(" ,@dbuser as dbuser ");
                sb.AppendLine(" ,@dbpwd as dbpwd ");
                sb.AppendLine(" FROM fmd_accountlist ac ");
                sb.AppendLine(" WHERE ac.aguid = @aguid ");
                // Unlike the id overload, the company filter is always applied, so companyID 0
                // only matches accounts stored with company 0; a missing row returns string.Empty
                // instead of throwing.
                sb.AppendLine(" and ac.companyid =@companyid ");
                context.Open();
                var result = context.SelectFirstRow(sb.ToString(), new { companyid = companyID, aguid = aguid, dbserver = entity.DBServer ?? "", dbuser = entity.DBUserName ?? "", dbpwd = entity.DBPassword ?? "" });
                if (result == null)
                    return string.Empty;
                entity = new ConnectionEntity()
                {
                    DBServer = result.GetValue<string>("dbserver", ""),
                    DBUserName = result.GetValue<string>("dbuser", ""),
                    DBName = result.GetValue<string>("dbname", ""),
                    DBPassword = result.GetValue<string>("dbpwd", "")
                };
            }
            if (entity == null)
                throw new ArgumentNullException(nameof(ConnectionEntity));

            if (string.IsNullOrWhiteSpace(entity.DBServer))
                throw new ArgumentNullException($"{nameof(ConnectionEntity)}.{nameof(ConnectionEntity.DBServer)}");

            if (string.IsNullOrWhiteSpace(entity.DBName))
                throw new ArgumentNullException($"{nameof(ConnectionEntity)}.{nameof(ConnectionEntity.DBName)}");

            if (string.IsNullOrWhiteSpace(entity.DBUserName))
                throw new ArgumentNullException($"{nameof(ConnectionEntity)}.{nameof(ConnectionEntity.DBUserName)}");

            return entity.ToConnectionString();
        }
    }
}
