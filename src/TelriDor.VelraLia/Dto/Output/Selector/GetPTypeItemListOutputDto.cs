using AutoMapper;
using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.Selector
{
    /// <summary>
    /// GetPTypeItemList接口返回参数
    /// </summary>
    public class GetPTypeItemListOutputDto
    {
        /// <summary>
        /// 商品类型项目ID
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 是否是组合项目(1=组合商品，0=非组合商品)
        /// </summary>
        public string IsCombined { get; set; }

        /// <summary>
        /// 项目类型ID
        /// </summary>
        public string ItemTypeID { get; set; }

        /// <summary>
        /// 项目类型名称
        /// </summary>
        public string ItemTypeName { get; set; }

        /// <summary>
        /// 项目代码
        /// </summary>
        public string ItemCode { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
