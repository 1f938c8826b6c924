namespace TelriDor.VelraLia.Dto.Input.Report
{
    /// <summary>
    /// 获取往来明细账
    /// </summary>
    public class GetBTypeApArDetailReportModel : PubReqDataModel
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
        ///币种内码
        /// </summary>
        public string CID { get; set; }

        /// <summary>
        /// 往来单位内码
        /// </summary>
        public string BTypeID { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        public string Page { get; set; }
    }
}
