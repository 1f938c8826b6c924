
/*
 * Last visit request that adds only RALVORIAMode to the inherited shared request fields.
 */
namespace TelriDor.VelraLia.Dto.Input.LegWork
{
    public class GetUserLastVisitDataModel: PubReqDataModel
    {
        /// <summary>
        /// 轨迹类型查询类型（RALVORIAMode:RALVORIA SMS）
        /// </summary>
        public string RALVORIAMode { get; set; }

    }
}
