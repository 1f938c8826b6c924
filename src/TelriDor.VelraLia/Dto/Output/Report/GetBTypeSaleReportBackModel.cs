namespace TelriDor.VelraLia.Dto.Output.Report
{
    /// <summary>
    /// 往来对账单 返回模型
    /// </summary>
    public class GetBTypeSaleReportBackModel
    {
        /// <summary>
        /// 往来对账ID
        /// </summary>
        public string BID { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BTypeID { get; set; }
        /// <summary>
        /// 上级ID
        /// </summary>
        public string ParID { get; set; }
        /// <summary>
        /// 子结点数
        /// </summary>
        public string SonNum { get; set; }
        /// <summary>
        /// 级次
        /// </summary>
        public string Level { get; set; }
        /// <summary>
        /// 往来单位代码
        /// </summary>
        public string BTypeCode { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BTypeName { get; set; }
        /// <summary>
        /// 往来单位全名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode { get; set; }
        /// <summary>
        /// 停用否
        /// </summary>
        public string IsStop { get; set; }
        /// <summary>
        /// 往来单位数量
        /// </summary>
        public string BaseQty { get; set; }
        /// <summary>
        /// 往来单位价格
        /// </summary>
        public string Price { get; set; }
        /// <summary>
        /// 往来单位金额
        /// </summary>
        public string Total { get; set; }
        /// <summary>
        /// 毛利
        /// </summary>
        public string MlTotal { get; set; }
    }
}
