// Stand-in replacement for the SqlSugar library: helpers for logging SQL.
using System;
using System.Globalization;
using System.Linq;

namespace SqlSugar
{
    public static class UtilMethods
    {
        /// <summary>The SQL with each parameter written in as a literal, for logs only; the longest names first, so @p1 does not eat @p10.</summary>
        public static string GetSqlString(DbType dbType, string sql, SugarParameter[] parameters, bool disableNvarchar = false)
        {
            if (sql == null || parameters == null) return sql;
            foreach (var p in parameters.OrderByDescending(p => p.ParameterName.Length))
            {
                var name = p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName;
                var literal = p.Value == null || p.Value == DBNull.Value ? "NULL"
                    : p.Value is DateTime date ? "'" + date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'"
                    : p.Value is string || p.Value is Guid ? (disableNvarchar ? "'" : "N'") + Convert.ToString(p.Value, CultureInfo.InvariantCulture).Replace("'", "''") + "'"
                    : p.Value is bool b ? (b ? "1" : "0")
                    : p.Value is Enum ? Convert.ToInt64(p.Value).ToString()
                    : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
                sql = System.Text.RegularExpressions.Regex.Replace(sql, System.Text.RegularExpressions.Regex.Escape(name) + @"(?!\w)", literal.Replace("$", "$$"), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            return sql;
        }
    }
}
