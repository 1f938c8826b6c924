namespace TelriDor.VelraLia.Dto.Input.Report
{
    /// <summary>
    /// 获取营业明细报表数据参数体
    /// </summary>
    public class GetSaleDetailReportModel : PubReqDataModel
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
        /// 往来单位内码
        /// </summary>
        public string BTypeID { get; set; }

        /// <summary>
        /// 仓库内码
        /// </summary>
        public string KTypeID { get; set; }

        /// <summary>
        /// 部门内码
        /// </summary>
        public string DTypeID { get; set; }

        /// <summary>
        /// 员工内码
        /// </summary>
        public string ETypeID { get; set; }

        /// <summary>
        /// 商品内码
        /// </summary>
        public string PTypeID { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        public string Page { get; set; }
    }
}
