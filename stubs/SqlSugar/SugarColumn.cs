// Stand-in replacement for the SqlSugar library: maps an entity property to its column.
using System;

namespace SqlSugar
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumn : Attribute
    {
        public string ColumnName { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsIgnore { get; set; }
        public bool IsNullable { get; set; }
        public string ColumnDataType { get; set; }
        public bool IsOnlyIgnoreInsert { get; set; }
        public bool IsOnlyIgnoreUpdate { get; set; }
    }
}
