using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.Selector
{
    /// <summary>
    /// GetCashBankATypeList接口返回参数
    /// </summary>
    public class GetCashBankATypeListResModel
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
        /// 代码(第一级为自动依次向后排.1,2,3...第二级为上上级代码+本级代码依次向后排)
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
        /// 预算类型(0=既不参与预算也不参与核算，1=年预算包含推算 ，2=年预算包含推算_包含子层级(子项目发生时，父项目也走预算)
        /// </summary>
        public string PreType { get; set; }

        /// <summary>
        /// 本年预算
        /// </summary>
        public string YRYPTotal { get; set; }

        /// <summary>
        /// 明年预算
        /// </summary>
        public string NYRYPTotal { get; set; }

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
