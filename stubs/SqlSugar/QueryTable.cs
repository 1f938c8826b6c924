// Stand-in replacement for the SqlSugar library: one table of a query and how it is joined.
using System;

namespace SqlSugar
{
    internal class QueryTable
    {
        internal Type EntityType { get; set; }
        internal string Alias { get; set; }
        internal string TableName { get; set; }
        /// <summary>"INNER JOIN", "LEFT JOIN"..., or "," for a table whose condition is in WHERE; null for the first.</summary>
        internal string Join { get; set; }
        internal string On { get; set; }
        /// <summary>A joined query's SQL, read as a derived table instead of the entity's table.</summary>
        internal string Sql { get; set; }
    }
}
