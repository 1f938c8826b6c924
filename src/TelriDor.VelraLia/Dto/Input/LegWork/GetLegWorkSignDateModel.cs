namespace TelriDor.VelraLia.Dto.Input.LegWork
{
    /// <summary>
    /// 获取考勤日期
    /// </summary>
    public class GetLegWorkSignDateModel: PubReqDataModel
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public string BeginDate { get; set; }

        /// <summary>
        /// 截止日期
        /// </summary>
        public string EndDate { get; set; }
    }
}
