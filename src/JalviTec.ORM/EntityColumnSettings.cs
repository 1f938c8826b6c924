using System;

namespace JalviTec.ORM
{
    /// <summary>
    /// 实体列设置
    /// </summary>
    [Serializable]
    public class EntityColumnSettings
    {
        /// <summary>
        /// PropertyName, DbColumnName, EntityName and DbTableName have internal setters. Only this
        /// assembly can assign them.
        /// </summary>
        public string PropertyName { get; internal set; }

        public string DbColumnName { get; internal set; }

        public string EntityName { get; internal set; }

        public string DbTableName { get; internal set; }

        /// <summary>
        /// 长度
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 注释
        /// </summary>
        public string ColumnDescription { get; set; }

        /// <summary>
        /// 默认值
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// 是否可为空
        /// </summary>
        public bool IsNullable { get; set; }

        /// <summary>
        /// 是否标识列
        /// </summary>
        public bool IsIdentity { get; set; }

        /// <summary>
        ///  是否主键
        /// </summary>
        public bool IsPrimarykey { get; set; }

        /// <summary>
        ///  是否忽略字段
        /// </summary>
        public bool IsIgnore { get; set; }

        /// <summary>
        /// IsOnlyIgnoreInsert and IsOnlyIgnoreUpdate are separate flags from IsIgnore. The code
        /// here does not tie them together.
        /// </summary>
        public bool IsOnlyIgnoreInsert { get; set; }

        public bool IsOnlyIgnoreUpdate { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// 小数位数
        /// </summary>
        public int DecimalDigits { get; set; }

    }

}
