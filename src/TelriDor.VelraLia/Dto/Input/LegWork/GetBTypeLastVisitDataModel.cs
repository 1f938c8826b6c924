
namespace TelriDor.VelraLia.Dto.Input.LegWork
{
    /// <summary>
    /// Last visit request for a single partner, with RALVORIAMode choosing the coordinate system used.
    /// </summary>
    public class GetBTypeLastVisitDataModel:PubReqDataModel
    {
        /// <summary>
        /// 往来单位内码
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 轨迹类型查询类型（RALVORIAMode:RALVORIA SMS）
        /// </summary>
        public string RALVORIAMode { get; set; }


    }
}
