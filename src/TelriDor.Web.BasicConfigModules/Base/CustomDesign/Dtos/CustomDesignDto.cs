using System;

namespace TelriDor.Web.BasicConfigModules.Base.CustomDesign.Dtos
{
    /// <summary>
    /// 自定义字段设置(Sys_Column_UserDefine 的一行): 一个基本资料模块的一个自定义列.
    /// </summary>
    [Serializable]
    public class CustomDesignDto
    {
        public string ConfigModuleID { get; set; }
        public int ColumnID { get; set; }
        /// <summary>
        /// 自定义列名(UD1...).
        /// </summary>
        public string UserDefineColumnName { get; set; }
        /// <summary>
        /// 默认名称, 带列的种类(组合自定义, 文本自定义, 数字自定义).
        /// </summary>
        public string DefaultName { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// 数据类型: 1 组合(取 CodeTypeID 的值域), 其余文本或数字.
        /// </summary>
        public int DataTypeID { get; set; }
        public int CodeTypeID { get; set; }
        public bool IsUsed { get; set; }
        public bool IsNullable { get; set; }
        public int ShowOrder { get; set; }
    }
}
