using TelriDor.VelraLia.Dto.Enum.Basic;

namespace TelriDor.VelraLia.Dto.Output.BillQuery {
    /// <summary>
    /// 资金单据单头列表数据序列化
    /// </summary>
    public class GetCommonBillHeadOfMoneyBackModel  {
        /// <summary>
        /// 单据号
        /// </summary> 
        public string BillNumberID { get; set; }

        /// <summary>
        /// 原单据类型
        /// </summary>
        public string SourceBillType { get; set; }
        /// <summary>
        /// 原单据号
        /// </summary>
        public string SourceBillNumberID { get; set; }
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
        /// 币种内码 
        /// </summary>
        public string CID { get; set; }
        /// <summary>
        /// 币种名称
        /// </summary>
        public string CurrencyName { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public string Rate { get; set; }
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
        /// 客户内码
        /// </summary>
        public string BID { get; set; }
        /// <summary>
        /// 客户代码
        /// </summary>
        public string BTypeCode { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string BTypeName { get; set; }
        /// <summary>
        /// 对方详细地址
        /// </summary>
        public string Address { get; set; }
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
        /// 操作前应收合计
        /// </summary>
        public string BeforeArApTotal { get; set; }
        /// <summary>
        /// 操作前未含税应收合计
        /// </summary>
        public string NBeforeArApTotal { get; set; }
        /// <summary>
        /// 本次结算应收合计
        /// </summary>
        public string ArApTotal { get; set; }
        /// <summary>
        /// 本次结算未含税应收合计
        /// </summary>
        public string NArApTotal { get; set; }
        /// <summary>
        /// 操作前预收合计
        /// </summary>
        public string BeforeYrYpTotal { get; set; }
        /// <summary>
        /// 操作前未含税预收合计
        /// </summary>
        public string NBeforeYrYpTotal { get; set; }
        /// <summary>
        /// 本次结算预收合计
        /// </summary>
        public string YrYpTotal { get; set; }
        /// <summary>
        /// 本次结算未含税预收合计
        /// </summary>
        public string NYrYpTotal { get; set; }
        /// <summary>
        /// 含税金额
        /// </summary>
        public string BillTotal { get; set; }
        /// <summary>
        /// 未含税金额
        /// </summary>
        public string NBillTotal { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public string PreferenceTotal { get; set; }
        /// <summary>
        /// 未含税优惠金额
        /// </summary>
        public string NPreferenceTotal { get; set; }
        /// <summary>
        /// 优惠后含税金额
        /// </summary>
        public string BillTotalAfterPreference { get; set; }
        /// <summary>
        /// 未含税优惠后金额
        /// </summary>
        public string NBillTotalAfterPreference { get; set; }
        /// <summary>
        /// 打印票数
        /// </summary>
        public string PrintCount { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; set; }
        /// <summary>
        /// 联系手机
        /// </summary>
        public string Mobile { get; set; }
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
