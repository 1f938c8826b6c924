using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.Selector
{
    /// <summary>
    /// GetBTypeClass接口返回参数
    /// </summary>
    public class GetBTypeClassResModel
    {
        /// <summary>
        /// 对应单位ID
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 单位分类ID
        /// </summary>
        public string BTypeID { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public string ParID { get; set; }

        /// <summary>
        /// 编码级次
        /// </summary>
        public string Leveal { get; set; }

        /// <summary>
        /// 代码(第一级为自动依次向后排.1,2,3...第二级为上上级代码+本级代码依次向后排)
        /// </summary>
        public string BTypeCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string BTypeName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
