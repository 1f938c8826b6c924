namespace TelriDor.Web.BillPublicService.UserDefine
{
    /// <summary>
    /// Describes one user-defined column. The old and new names are kept side by side so a rename
    /// can be matched to the column it replaces.
    /// </summary>
    public class UserDefineColumnDto : IEntity
    {
        /// <summary>
        /// 用户自定义列
        /// </summary>
        public string UserDefineColumnName { get; set; }
        /// <summary>
        /// 新用户自定义列
        /// </summary>
        public string NewUserDefineColumnName { get; set; }

        /// <summary>
        /// 字段数据类型
        /// </summary>
        public int FiledType { get; set; }

        /// <summary>
        /// 默认名称
        /// </summary>
        public string DefaultName { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 是否空
        /// </summary>
        public bool IsNullable { get; set; }

        /// <summary>
        /// 数据长度
        /// </summary>
        public int DataLen { get; set; }

        /// <summary>
        /// 模块标志
        /// </summary>
        public string ConfigModuleID { get; set; }

        /// <summary>
        /// 明细数据
        /// </summary>
        public int DetailPart { get; set; }

        /// <summary>
        /// 最大值
        /// </summary>
        public decimal MaxValue { get; set; }


        /// <summary>
        /// 最小值
        /// </summary>
        public decimal MinValue { get; set; }

        /// <summary>
        /// 是否用过
        /// </summary>
        public int IsUsed { get; set; }
    }
}
