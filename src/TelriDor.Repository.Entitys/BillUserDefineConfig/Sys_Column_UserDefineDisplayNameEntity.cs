/*
 * Holds one row of Sys_Column_UserDefineDisplayName: a user-defined column's ColumnID, its default
 * and custom names (NVARCHAR(200) each), a field type code, a use type, a data length, an enabled
 * flag and a display order. No property is marked as a primary key. SettingCount carries
 * IgnoreColumn instead of ColumnMapper, so it has no column name or type in this mapping and is
 * only carried on the object.
 */
using JalviTec.ORM;
using System;

namespace TelriDor.Repository.Entitys.BillUserDefineConfig
{
    /// <summary>
    /// 自定义列表名称表
    /// </summary>
    [Serializable]
    [TableMapper("Sys_Column_UserDefineDisplayName", "自定义列配置表")]
    public class Sys_Column_UserDefineDisplayNameEntity
    {
        /// <summary>
        /// A new instance starts with Visible false, both name strings null and every int at 0.
        /// That includes FiledType and UseType, and 0 matches none of the codes listed in their
        /// comments.
        /// </summary>
        public Sys_Column_UserDefineDisplayNameEntity() { }
        /// <summary>
        /// 列ID
        /// </summary>
        [ColumnMapper(ColumnName = "ColumnID", ColumnDataType = "INT", ColumnDescription = "列ID")]
        public int ColumnID { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        [ColumnMapper(ColumnName = "DefaultName", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "显示名称")]
        public string DefaultName { get; set; }

        /// <summary>
        /// 自定列名
        /// </summary>
        [ColumnMapper(ColumnName = "UserDefineColumnName", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "列名称")]
        public string UserDefineColumnName { get; set; }

        /// <summary>
        /// 自定义列类型 1代表文本框 2 数字类型 3 时间类型 4 引用类型
        /// </summary>
        [ColumnMapper(ColumnName = "FiledType", ColumnDataType = "INT", ColumnDescription = "列类型")]
        public int FiledType { get; set; }

        /// <summary>
        /// 1 单据 2 基础资料
        /// </summary>
        [ColumnMapper(ColumnName = "UseType", ColumnDataType = "INT", ColumnDescription = "单据还是基础资料")]
        public int UseType { get; set; }

        /// <summary>
        /// 长度
        /// </summary>
        [ColumnMapper(ColumnName = "DataLen", ColumnDataType = "INT", ColumnDescription = "长度")]
        public int DataLen { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [ColumnMapper(ColumnName = "Visible", ColumnDataType = "bool", ColumnDescription = "是否启用")]
        public bool Visible { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT", ColumnDescription = "排序")]
        public int ShowOrder { get; set; }

        /// <summary>
        /// 配置次数
        /// </summary>
        [IgnoreColumn]
        public int SettingCount { get; set; }
    }
}
