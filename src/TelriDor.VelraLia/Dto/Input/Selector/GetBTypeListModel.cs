/*
 * BType list request that adds BTypeType to the inherited SelectorPublicModel paging and search
 * defaults.
 */
namespace TelriDor.VelraLia.Dto.Input.Selector
{
    public class GetBTypeListModel : SelectorPublicModel
    {
        /// <summary>
        /// 往来单位类型（1客户&2供应商&0全部)
        /// </summary>
        public string BTypeType { get; set; }
    }
}
