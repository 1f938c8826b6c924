using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.Selector
{
    /// <summary>
    /// GetKTypeList接口返回参数
    /// </summary>
    public class GetKTypeListResModel
    {
        /// <summary>
        /// 对应仓库ID
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 仓库分类ID
        /// </summary>
        public string KTypeID { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public string ParID { get; set; }

        /// <summary>
        /// 本级下级商品数量
        /// </summary>
        public string SonNum { get; set; }

        /// <summary>
        /// 编码级次
        /// </summary>
        public string Level { get; set; }

        /// <summary>
        /// 代码(第一级为自动依次向后排.1,2,3...第二级为上上级代码+本级代码依次向后排)
        /// </summary>
        public string KTypeCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string KTypeName { get; set; }

        /// <summary>
        /// 名称(用于查找,如代码三级,则将所有级次用-连接.如:1-2-3)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 仓库地址
        /// </summary>
        public string Address { get; set; }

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
