namespace TelriDor.VelraLia.Dto.Output.Report
{
    /// <summary>
    /// 会计科目余额表 返回模型
    /// </summary>
    public class GetATypeReportBackModel
    {
        /// <summary>
        /// 科目余额ID
        /// </summary>
        public string AID { get; set; }
        /// <summary>
        /// 科目表ID
        /// </summary>
        public string ATypeID { get; set; }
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
        /// 科目代码
        /// </summary>
        public string ATypeCode { get; set; }
        /// <summary>
        /// 科目名称
        /// </summary>
        public string ATypeName { get; set; }
        /// <summary>
        /// 科目全名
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
        /// 科目余额
        /// </summary>
        public string Total { get; set; }
    }
}
