namespace TelriDor.VelraLia.Dto.Output.Report
{
    /// <summary>
    /// 往来欠款表 返回模型
    /// </summary>
    public class GetBTypeApArReportReturnModel
    {
        /// <summary>
        /// 往来余额ID
        /// </summary>
        public string BID { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BTypeID{ get; set; }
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
        /// 往来代码
        /// </summary>
        public string BTypeCode { get; set; }
        /// <summary>
        /// 往来名称
        /// </summary>
        public string BTypeName { get; set; }
        /// <summary>
        /// 往来全名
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
        /// 预收金额
        /// </summary>
        public string YRTotal { get; set; }
        /// <summary>
        /// 预付金额
        /// </summary>
        public string YPTotal { get; set; }
        /// <summary>
        /// 应收金额
        /// </summary>
        public string ARTotal { get; set; }
        /// <summary>
        /// 应付金额
        /// </summary>
        public string APTotal { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public string Total { get; set; }
    }
}
