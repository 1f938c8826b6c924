namespace TelriDor.VelraLia.Dto.Input.Report
{
    /// <summary>
    /// 往来对账汇总表
    /// </summary>
    public class GetBTypeApArReportModel : PubReqDataModel
    {
        /// <summary>
        ///币种内码
        /// </summary>
        public string CID { get; set; }

        /// <summary>
        /// 店铺内码
        /// </summary>
        public string STypeID { get; set; }

        /// <summary>
        /// 往来单位内码
        /// </summary>
        public string BTypeID { get; set; }

        /// <summary>
        /// 往来单位类型（客户,供应商）
        /// </summary>
        public string BTypeClassTag { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string BeginDate { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; }


        /// <summary>
        /// 报表类型
        /// </summary>
        public string ReportType { get; set; }

        /// <summary>
        /// 查询字段
        /// </summary>
        public string SearchType { get; set; }

        /// <summary>
        /// 查询文本
        /// </summary>
        public string SearchValue { get; set; }

        /// <summary>
        ///排序字段
        /// </summary>
        public string SortParam { get; set; }

        /// <summary>
        /// 排序类型
        /// </summary>
        public string SortType { get; set; }

        /// <summary>
        /// 是否是查看零发生
        /// </summary>
        public string HasZero { get; set; }

        /// <summary>
        /// Page number as a string; this model sets no default, so it may arrive null.
        /// </summary>
        public string Page { get; set; }
    }
}
