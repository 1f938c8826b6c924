namespace TelriDor.VelraLia.Dto.Input.Report
{
    /// <summary>
    /// 获取科目报表数据参数体
    /// </summary>
    public class GetATypeReportModel : PubReqDataModel
    {
        /// <summary>
        /// 店铺内码
        /// </summary>
        public string STypeID { get; set; }

        /// <summary>
        ///科目内码
        /// </summary>
        public string ATypeID { get; set; }

        /// <summary>
        /// 币种内码
        /// </summary>
        public string CID { get; set; }

        /// <summary>
        /// 报表类型
        /// </summary>
        public string ReportType { get; set; }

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
        /// 页码
        /// </summary>
        public string Page { get; set; }

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; } = 50;
        
    }
}
