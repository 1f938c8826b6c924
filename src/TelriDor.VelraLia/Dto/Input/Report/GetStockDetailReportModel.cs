namespace TelriDor.VelraLia.Dto.Input.Report
{
    /// <summary>
    /// 获取库存明细报表
    /// </summary>
    public class GetStockDetailReportModel:PubReqDataModel
    {

        /// <summary>
        /// 店铺内码
        /// </summary>
        public string STypeID { get; set; }

        /// <summary>
        /// 仓库内码
        /// </summary>
        public string KTypeID { get; set; }

        /// <summary>
        /// 员工内码
        /// </summary>
        public string ETypeID { get; set; }

        /// <summary>
        /// 商品内码
        /// </summary>
        public string PTypeID { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string BeginDate { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        public string Page { get; set; }
    }
}
