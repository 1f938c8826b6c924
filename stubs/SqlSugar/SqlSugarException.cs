// Stand-in replacement for the SqlSugar library: a failed statement with its SQL and parameters.
using System;

namespace SqlSugar
{
    public class SqlSugarException : Exception
    {
        public SqlSugarException(string message, string sql, object parametres, Exception inner)
            : base(message, inner)
        {
            Sql = sql;
            Parametres = parametres;
        }

        public string Sql { get; }
        public object Parametres { get; }
    }
}
