// Stand-in replacement for the SqlSugar library: a client of one connection, set up by the
// caller's configuration callback.
using System;

namespace SqlSugar
{
    public class SqlSugarClient : SqlSugarProvider
    {
        public SqlSugarClient(ConnectionConfig config, Action<SqlSugarClient> configAction = null) : this(config, null, configAction) { }

        internal SqlSugarClient(ConnectionConfig config, AopProvider aop, Action<SqlSugarClient> configAction) : base(config, aop)
        {
            configAction?.Invoke(this);
        }
    }
}
