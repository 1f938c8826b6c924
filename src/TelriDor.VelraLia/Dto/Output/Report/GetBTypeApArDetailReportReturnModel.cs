using TelriDor.VelraLia.Dto.Output.BillQuery;

namespace TelriDor.VelraLia.Dto.Output.Report
{
    /// <summary>
    /// 返回模型
    /// </summary>
    public class GetBTypeApArDetailReportReturnModel
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillNumberID{ get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// 单据类型ID
        /// </summary>
        public string BillTypeID { get; set; }
        ///<summary>
        /// 单据类型名称
        /// </summary>
        public string BillName { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public string SID { get; set; }
        /// <summary>
        /// 部门代码
        /// </summary>
        public string STypeCode { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string STypeName { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string DealBID { get; set; }
        /// <summary>
        /// 往来单位代码
        /// </summary>
        public string DealBTypeCode { get; set; }
        /// <summary>
        ///往来单位名称
        /// </summary>
        public string DealBTypeName { get; set; }
        /// <summary>
        /// 职员ID
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        ///职员代码
        /// </summary>
        public string ETypeCode { get; set; }
        /// <summary>
        /// 职员名称
        /// </summary>
        public string ETypeName { get; set; }
        /// <summary>
        /// 应收金额
        /// </summary>
        public string ARTotal { get; set; }
        /// <summary>
        /// 应付金额
        /// </summary>
        public string APTotal { get; set; }
        /// <summary>
        /// 科目余额
        /// </summary>
        public string Total { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
