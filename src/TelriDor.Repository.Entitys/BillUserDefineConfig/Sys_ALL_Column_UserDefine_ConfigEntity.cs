/*
 * Holds one row of Sys_ALL_Column_UserDefine_Config, which pairs a field type code with
 * SettingCount, the number of user-defined columns already configured, and MaxCount, the most the
 * system supports. The table mapping's description is an empty string, and the property Id maps to
 * the column ID.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.BillUserDefineConfig
{
    /// <summary>
    /// 自定义列基础配置表
    /// </summary>
    [Serializable]
    [TableMapper("Sys_ALL_Column_UserDefine_Config", "")]
    public class Sys_ALL_Column_UserDefine_ConfigEntity
    {
        /// <summary>
        /// A new instance holds 0 in all four fields. Nothing here keeps SettingCount at or below
        /// MaxCount, so that check is left to the code that uses this class.
        /// </summary>
        public Sys_ALL_Column_UserDefine_ConfigEntity() { }
        /// <summary>
        /// 主键id
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", ColumnDescription = "自增长ID")]
        public int Id { get; set; }

        /// <summary>
        /// 字段类型 1代表文本框 2 数字类型 3 时间类型 4 引用类型
        /// </summary>
        [ColumnMapper(ColumnName = "FiledType", ColumnDataType = "INT", ColumnDescription = "控件类型")]
        public int FiledType { get; set; }

        /// <summary>
        /// 已经配置了多少列
        /// </summary>
        [ColumnMapper(ColumnName = "SettingCount", ColumnDataType = "INT", ColumnDescription = "配置数量")]
        public int SettingCount { get; set; }

        /// <summary>
        /// 系统最大支持多少列
        /// </summary>
        [ColumnMapper(ColumnName = "MaxCount", ColumnDataType = "INT", ColumnDescription = "最大支持数量")]
        public int MaxCount { get; set; }

    }
}
