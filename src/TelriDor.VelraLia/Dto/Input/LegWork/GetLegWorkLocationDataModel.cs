namespace TelriDor.VelraLia.Dto.Input.LegWork
{
    /// <summary>
    /// Location track for one user; Page is an int here, unlike the string pages elsewhere.
    /// </summary>
    public class GetLegWorkLocationDataModel : PubReqDataModel
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 考勤时间
        /// </summary>
        public string BeginDate { get; set; }

        /// <summary>
        /// 签退时间
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 轨迹类型查询类型（RALVORIAMode:RALVORIA SMS）
        /// </summary>
        public string RALVORIAMode { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        public int Page { get; set; }
    }
}
