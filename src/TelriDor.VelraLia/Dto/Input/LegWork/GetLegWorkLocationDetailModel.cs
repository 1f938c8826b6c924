namespace TelriDor.VelraLia.Dto.Input.LegWork
{
    /// <summary>
    /// 获取考勤定位详情
    /// </summary>
    public class GetLegWorkLocationDetailModel: PubReqDataModel
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillID { get; set; }

        /// <summary>
        /// 轨迹类型查询类型（RALVORIAMode:RALVORIA SMS）
        /// </summary>
        public string RALVORIAMode { get; set; }
    }
}
