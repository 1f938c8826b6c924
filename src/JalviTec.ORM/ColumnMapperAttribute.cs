/*
 * Attribute placed on a property to describe how it maps to a database column: its name, a
 * description, a data type given as text, and flags for ignored, nullable, identity, read-only and
 * primary-key columns. It only holds these values and computes nothing from them.
 */
using System;

namespace JalviTec.ORM
{
    /// <summary>
    /// Only properties can carry it, and at most once each, so every property has a single set of
    /// column settings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ColumnMapperAttribute : Attribute
    {
        /// <summary>
        /// The name, description and type text stay null until assigned, since no constructor or
        /// initializer gives them a value.
        /// </summary>
        private string _ColumnName;
        private string _ColumnDescription;
        private string _ColumnDataType;
        private bool _IgnoreColumn = false;

        /// <summary>
        /// 属性名
        /// </summary>
        public string PropertyName { get; set; }

      

        /// <summary>
        /// 列名
        /// </summary>
        public string ColumnName 
        {
            get 
            {
                return _ColumnName;
            }
            set 
            {
                _ColumnName = value;
            }
        }

       


        /// <summary>
        /// 列描述,对应数据库的Column备注
        /// </summary>
        public string ColumnDescription
        {
            get
            {
                return _ColumnDescription;
            }
            set
            {
                _ColumnDescription = value;
            }
        }

        /// <summary>
        /// 列数据类型描述，System.Decimal
        /// </summary>
        public string ColumnDataType
        {
            get
            {
                return _ColumnDataType;
            }
            set
            {
                _ColumnDataType = value;
            }
        }



        /// <summary>
        /// 该列属性是否忽略
        /// </summary>
        public bool IsIgnored
        {
            get
            {
                return _IgnoreColumn;
            }
            set
            {
                _IgnoreColumn = value;
            }
        }

        /// <summary>
        /// IsNullable starts true while every other flag starts false, so a property with a bare
        /// attribute is mapped, nullable, and neither identity, read-only nor primary key.
        /// </summary>
        public bool IsNullable { get; set; } = true;

        /// <summary>
        /// 是否自增列
        /// </summary>
        public bool IsIdentity { get; set; }

       
        /// <summary>
        /// 是否只读列,某些表可能会有一个只读的列，比如SQL视图的自动ROWID,或者自增列
        /// 那这个可以设置为只读,否则Ado在状态恢复时候会出现异常
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// 是否是主键
        /// </summary>
        public bool IsPrimaryKey { get; set; }

    }
}
