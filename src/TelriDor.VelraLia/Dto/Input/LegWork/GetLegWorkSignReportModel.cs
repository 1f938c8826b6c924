namespace TelriDor.VelraLia.Dto.Input.LegWork
{
    /// <summary>
    /// Sign report request; the IDs are separated by semicolons and Page is an int that defaults to
    /// 0.
    /// </summary>
    public class GetLegWorkSignReportModel: PubReqDataModel
    {
        /// <summary>
        /// 用户ID组（‘;’分隔）
        /// </summary>
        public string UserIDs { get; set; }

        /// <summary>
        /// 往来单位内码组（‘;’分隔）
        /// </summary>
        public string BTypeIDs { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string BeginDate { get; set; }

        /// <summary>
        /// 结束时间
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
