namespace TelriDor.VelraLia.Dto.Output.Report
{
    /// <summary>
    /// 职员销售台账 返回模型
    /// </summary>
    public class GetETypeSaleReportBackModel
    {
        /// <summary>
        /// 职员ID
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// 职员ID
        /// </summary>
        public string ETypeID { get; set; }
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
        /// 职员代码
        /// </summary>
        public string ETypeCode { get; set; }
        /// <summary>
        /// 职员名称
        /// </summary>
        public string ETypeName { get; set; }
        /// <summary>
        /// 职员全名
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
        /// 职员数量
        /// </summary>
        public string BaseQty { get; set; }
        /// <summary>
        /// 职员价格
        /// </summary>
        public string Price { get; set; }
        /// <summary>
        /// 职员金额
        /// </summary>
        public string Total { get; set; }
        /// <summary>
        /// 毛利
        /// </summary>
        public string MlTotal { get; set; }
    }
}
