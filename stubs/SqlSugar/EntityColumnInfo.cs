// Stand-in replacement for the SqlSugar library: how one property maps to a column.
using System.Reflection;

namespace SqlSugar
{
    public class EntityColumnInfo
    {
        public PropertyInfo PropertyInfo { get; set; }
        public string PropertyName { get; set; }
        public string DbColumnName { get; set; }
        public string EntityName { get; set; }
        public string DbTableName { get; set; }
        /// <summary>
        /// SugarColumn's Length, ColumnDescription, DefaultValue and DecimalDigits never reach
        /// these in this stub, unlike SqlSugar, which copies them.
        /// </summary>
        public int Length { get; set; }
        public string ColumnDescription { get; set; }
        public string DefaultValue { get; set; }
        public bool IsNullable { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsPrimarykey { get; set; }
        public bool IsIgnore { get; set; }
        public bool IsOnlyIgnoreInsert { get; set; }
        public bool IsOnlyIgnoreUpdate { get; set; }
        public string DataType { get; set; }
        public int DecimalDigits { get; set; }
    }
}
