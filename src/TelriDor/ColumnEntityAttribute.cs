/*
 * Attribute allowed once per property and not inherited, storing the column name and the Type
 * given to its constructor.
 */
using System;

namespace TelriDor
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class ColumnEntityAttribute : Attribute
    {
        public ColumnEntityAttribute(string columnName, Type type)
        {
            this.ColumnName = columnName;
            this.Type = type;
        }

        /// <summary>
        /// 数据库字段类型
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        public Type Type { get; set; }
    }
}
