/*
 * Describes one column in the cached header entry: lowercased name, CLR type, length, position and
 * primary-key flag (1 marks the key). Index defaults to -1.
 */
using System;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// Redis缓存表头中的列定义
    /// </summary>
    [Serializable]
    public class DataTableColumn
    {
        public int MaxLength { get; set; }

        public string Name { get; set; }

        public Type Types { get; set; }

        /// <summary>
        /// 主键
        /// </summary>
        public int IsPrimaryKey { get; set; }
        /// <summary>
        /// 行下标
        /// </summary>
        public int Index { get; set; } = -1;
    }
}
