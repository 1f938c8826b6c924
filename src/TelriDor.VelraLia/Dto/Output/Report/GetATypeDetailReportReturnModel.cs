namespace TelriDor.VelraLia.Dto.Output.Report
{
    /// <summary>
    /// 账户明细返回参数
    /// </summary>
    public class GetATypeDetailReportReturnModel
    {
        /// <summary>
        /// 单据内码
        /// </summary>
        public string BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 单据类型代码
        /// </summary>
        public string BillTypeID { get; set; }

        /// <summary>
        /// 单据类型名称
        /// </summary>
        public string BillName { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 业务日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 门店代码
        /// </summary>
        public string STypeCode { get; set; }

        /// <summary>
        /// 门店名称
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
        /// 往来单位名称
        /// </summary>
        public string DealBTypeName { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 员工代码
        /// </summary>
        public string ETypeCode { get; set; }

        /// <summary>
        /// 员工名称
        /// </summary>
        public string ETypeName { get; set; }

        /// <summary>
        /// 增收
        /// </summary>
        public string Increase { get; set; }

        /// <summary>
        /// 减付
        /// </summary>
        public string Reduce { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
