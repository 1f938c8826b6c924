namespace TelriDor.VelraLia.Dto.Input.Report
{
    /// <summary>
    /// 获取库存报表数据参数体
    /// </summary>
    public class GetStockReportModel : PubReqDataModel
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
        ///商品内码
        /// </summary>
        public string PTypeID { get; set; }

        /// <summary>
        /// 报表类型
        /// </summary>
        public string ReportType { get; set; }

        /// <summary>
        /// 查询字段（单位换算方式：多单位制|固定换算|浮动换算）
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
        /// 页码
        /// </summary>
        public string Page { get; set; }
    }
}
