namespace TelriDor.VelraLia.Dto.Output.Selector
{
    /// <summary>
    /// 账户选择器输出参数
    /// </summary>
    public class ATypeSelectorOutputDto
    {
        /// <summary>
        /// 对应账户ID
        /// </summary>
        public string AID { get; set; }

        /// <summary>
        /// 账户类别ID
        /// </summary>
        public string ATypeID { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public string ParID { get; set; }

        /// <summary>
        /// 本级下级账户数量
        /// </summary>
        public string SonNum { get; set; }

        /// <summary>
        /// 编码级次
        /// </summary>
        public string Level { get; set; }

        /// <summary>
        /// 代码
        /// </summary>
        public string ATypeCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string ATypeName { get; set; }

        /// <summary>
        /// 名称(用于查找,如代码三级,则将所有级次用-连接.如:1-2-3)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// 是否停用（0=否，1=是）
        /// </summary>
        public string IsStop { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
