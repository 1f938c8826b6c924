namespace TelriDor.VelraLia.Dto.Input.Report
{
    /// <summary>
    /// 获取进销存报表数据参数体
    /// </summary>
    public class GetPTypeSaleReportModel : PubReqDataModel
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
        /// 商品类别
        /// </summary>
        public string PTypeClassTag { get; set; }

        /// <summary>
        /// 报表类型（1商品 2销售 3购货）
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
        /// 页码
        /// </summary>
        public string Page { get; set; }
    }
}
