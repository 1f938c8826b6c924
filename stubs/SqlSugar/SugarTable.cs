// Stand-in replacement for the SqlSugar library: maps an entity class to its table.
using System;

namespace SqlSugar
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SugarTable : Attribute
    {
        public SugarTable(string tableName) { TableName = tableName; }
        public string TableName { get; set; }
    }
}
