namespace TelriDor.VelraLia.Dto.Output.Report
{
    /// <summary>
    ///商品明细表 返回模型
    /// </summary>
    public class GetStockDetailReportReturnModel
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// 单据类型ID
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
        /// 往来单位名称
        /// </summary>
        public string DealBTypeName { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public string KID { get; set; }
        /// <summary>
        /// 仓库代码
        /// </summary>
        public string KTypeCode { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KTypeName { get; set; }
        /// <summary>
        /// 职员ID
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// 职员代码
        /// </summary>
        public string ETypeCode { get; set; }
        /// <summary>
        /// 职员名称
        /// </summary>
        public string ETypeName { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// 操作员名称
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 成本单价
        /// </summary>
        public string CostPrice { get; set; }
        /// <summary>
        /// 入量
        /// </summary>
        public string BaseQtyIn { get; set; }
        /// <summary>
        /// 出量
        /// </summary>
        public string BaseQtyOut { get; set; }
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
