namespace TelriDor.VelraLia.Dto.Output.BillAudit
{
    /// <summary>
    /// 获取审核单据
    /// </summary>
    public class GetAuditOrderBillResData
    {
        /// <summary>
        /// 单据编号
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
        /// 日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 交货日期
        /// </summary>
        public string ArriveDate { get; set; }
        /// <summary>
        /// 店铺ID
        /// </summary>
        public string SID { get; set; }
        /// <summary>
        /// 店铺编码
        /// </summary>
        public string STypeCode { get; set; }
        /// <summary>
        /// 店铺名称
        /// </summary>
        public string STypeName { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string DealBID { get; set; }
        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string DealBTypeCode { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBTypeName { get; set; }
        /// <summary>
        /// 仓库ID进
        /// </summary>
        public string KIDIn { get; set; }
        /// <summary>
        /// 仓库编码进
        /// </summary>
        public string KTypeCodeIn { get; set; }
        /// <summary>
        /// 仓库名称进
        /// </summary>
        public string KTypeNameIn { get; set; }
        /// <summary>
        /// 仓库ID出
        /// </summary>
        public string KIDOut { get; set; }
        /// <summary>
        /// 仓库编码出
        /// </summary>
        public string KTypeCodeOut { get; set; }
        /// <summary>
        /// 仓库名称出
        /// </summary>
        public string KTypeNameOut { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public string DID { get; set; }
        /// <summary>
        /// 部门编码
        /// </summary>
        public string DTypeCode { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DTypeName { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// 员工编码
        /// </summary>
        public string ETypeCode { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string ETypeName { get; set; }
        /// <summary>
        /// 业务员ID
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// 业务员名称
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 数量合计
        /// </summary>
        public string BillQty { get; set; }
        /// <summary>
        /// 合计金额
        /// </summary>
        public string BillTotal { get; set; }
        /// <summary>
        /// 其它合计
        /// </summary>
        public string NBillTotal { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public string AuditStatus { get; set; }
        /// <summary>
        /// 执行状态
        /// </summary>
        public string OrderStatus { get; set; }
        /// <summary>
        /// 执行记录
        /// </summary>
        public string OrderUsed { get; set; }
        /// <summary>
        /// 摘要说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
