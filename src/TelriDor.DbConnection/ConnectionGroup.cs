/*
 * Instance wrapper over the static ConnectionUtils connection calls: each method forwards its
 * arguments and, where an entity comes back, turns it into a connection string with
 * ToConnectionString. ToConnectionString returns an empty string for a null entity or one missing
 * server, user or database name. So in those cases callers get string.Empty rather than an
 * exception.
 */
using System;

namespace TelriDor.DbConnection
{
    public class ConnectionGroup : IConnectionGroup
    {
        readonly IDbContextFactory dbFactory;

        public ConnectionGroup(IDbContextFactory dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        public string AddConnection(ConnectionConfig connection)
        {
            var conn = ConnectionUtils.AddConnection(connection);
            return conn.ToConnectionString();
        }

        public string GetConnection(long companyID, long accountID, Func<long, long, ConnectionEntity> fun = null)
        {
            var conn = ConnectionUtils.GetConnection(companyID, accountID, fun);
            if (conn == null)
                return string.Empty;
            return conn.ToConnectionString();
        }

        public bool RemoveConnection(long companyID, long accountID)
        {
            return ConnectionUtils.RemoveConnection(companyID, accountID);
        }

        public void Clear()
        {
            ConnectionUtils.ClearConnection();
        }
    }
}
