using TelriDor.VelraLia.Dto.Enum.Basic;
 
namespace TelriDor.VelraLia.Dto.Output.BillAudit {
    /// <summary>
    /// 审核资金单据调拨单数据序列化
    /// </summary>
    public class GetAuditCommonBillResData {
        /// <summary>
        /// 单据号
        /// </summary> 
        public string BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary> 
        public string BillType { get; set; }
        /// <summary>
        /// 单据类型内码
        /// </summary>
        public string BillTypeID { get; set; }
        /// <summary>
        /// 单据类型名称
        /// </summary>
        public string BillName { get; set; }
        /// <summary>
        /// 单据代码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 业务类型编号
        /// </summary>
        public string BusineTypeID { get; set; }
        /// <summary>
        /// 业务类型名称
        /// </summary>
        public string BusineTypeName { get; set; }
        /// <summary>
        /// 供应商内码
        /// </summary>
        public string SID { get; set; }
        /// <summary>
        /// 供应商代码
        /// </summary>
        public string STypeCode { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string STypeName { get; set; }
        /// <summary>
        /// 交易客户编号
        /// </summary>
        public string DealBID { get; set; }
        /// <summary>
        /// 交易客户代码 
        /// </summary>
        public string DealBTypeCode { get; set; }
        /// <summary>
        /// 交易客户名称
        /// </summary>
        public string DealBTypeName { get; set; }
        /// <summary>
        /// 转入仓库内码
        /// </summary>
        public string KIDIn { get; set; }
        /// <summary>
        /// 转入仓库代码
        /// </summary>
        public string KTypeCodeIn { get; set; }
        /// <summary>
        /// 转入仓库名称
        /// </summary>
        public string KTypeNameIn { get; set; }
        /// <summary>
        /// 转出仓库内码
        /// </summary>
        public string KIDOut { get; set; }
        /// <summary>
        /// 转出仓库代码
        /// </summary>
        public string KTypeCodeOut { get; set; }
        /// <summary>
        /// 转出仓库名称
        /// </summary>
        public string KTypeNameOut { get; set; }
        /// <summary>
        /// 部门内码
        /// </summary>
        public string DID { get; set; }
        /// <summary>
        /// 部门代码
        /// </summary>
        public string DTypeCode { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DTypeName { get; set; }
        /// <summary>
        /// 业务员内码
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// 业务员代码
        /// </summary>
        public string ETypeCode { get; set; }
        /// <summary>
        /// 业务员姓名
        /// </summary>
        public string ETypeName { get; set; }
        /// <summary>
        /// 制单人内码
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public string BillQty { get; set; }
        /// <summary>
        /// 含税金额
        /// </summary>
        public string BillTotal { get; set; }
        /// <summary>
        /// 未含税金额
        /// </summary>
        public string NBillTotal { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public string AuditStatus { get; set; }
        /// <summary>
        /// 操作状态
        /// </summary>
        public string AccountStatus { get; set; }
        /// <summary>
        /// 操作完成时间
        /// </summary>
        public string PostTime { get; set; }
        /// <summary>
        /// 相关说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
    }
}
