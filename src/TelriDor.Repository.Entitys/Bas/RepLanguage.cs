using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.Bas
{
    /// <summary>
    /// 报表语言
    /// </summary>
    [TableMapper("Sys_RepLanguage")]
    public class RepLanguage
    {
        /// <summary>
        /// 主键
        /// </summary>
        [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]
        public int ID { get; set; }

        /// <summary>
        /// 表名+字段
        /// and 系统中实际存储的值
        /// </summary>
        public string? SystemValue { get; set; }

        /// <summary>
        /// 类型（对应表）
        /// </summary>
        public RepLanguageEnum Type { get; set; }

        /// <summary>
        /// 占位符key
        /// key使用英文
        /// </summary>
        public string? PlaceholderKey { get; set; }

        /// <summary>
        /// 基础语种值
        /// </summary>
        public string? Value { get; set; }

        /// <summary>
        /// 公共1，预留(通过它扩展)
        /// </summary>
        public string? Common1 { get; set; }

        /// <summary>
        /// 公共2，预留(通过它扩展)
        /// </summary>
        public string? Common2 { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }
    }

    /// <summary>
    /// Values map to tables: Ptype is the product table and Btype is the customer table. Integer
    /// values, not names, identify the type, so existing numbers must not be renumbered.
    /// </summary>
    public enum RepLanguageEnum
    {
        /// <summary>
        /// None is zero, so a row whose Type was never set reads back as None rather than as a
        /// table.
        /// </summary>
        None = 0,
        /// <summary>
        /// 物料表
        /// </summary>
        Ptype = 1,
        /// <summary>
        /// 客户表
        /// </summary>
        Btype = 2,
    }
}
