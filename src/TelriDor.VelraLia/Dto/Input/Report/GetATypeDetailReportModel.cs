namespace TelriDor.VelraLia.Dto.Input.Report
{
    /// <summary>
    /// 获取科目明细账
    /// </summary>
    public class GetATypeDetailReportModel:PubReqDataModel
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public string BeginDate { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 店铺内码
        /// </summary>
        public string STypeID { get; set; }

        /// <summary>
        /// 科目内码
        /// </summary>
        public string ATypeID { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        public string Page { get; set; }
    }
}
