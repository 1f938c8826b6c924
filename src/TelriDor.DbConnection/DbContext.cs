/*
 * Thin DbContext over SqlSugarContext that passes the connection string and optional configuration
 * to the base class.
 */
using Galbenia.Configuration;

using JalviTec.ORM;

namespace TelriDor.DbConnection
{
    public class DbContext : SqlSugarContext, IDbContext
    {
        public DbContext(string connectionString, IORMContextConfiguration config = null) : base (connectionString, config)
        {
        }
    }
}
