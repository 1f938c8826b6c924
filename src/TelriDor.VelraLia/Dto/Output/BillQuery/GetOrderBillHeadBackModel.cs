using TelriDor.VelraLia.Dto.Enum.Basic;
  
namespace TelriDor.VelraLia.Dto.Output.BillQuery {
    /// <summary>
    /// 采购订单单据单头列表数据序列化
    /// </summary>
    public class GetOrderBillHeadBackModel  {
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
        /// 到货日期
        /// </summary>
        public string ArriveDate { get; set; }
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
        /// 折扣率(%)
        /// </summary>
        public string Discount { get; set; }
        /// <summary>
        /// 税率(%)
        /// </summary>
        public string TaxRate { get; set; }
        /// <summary>
        /// 价格类型(单据取价、调价取价)
        /// </summary>
        public string PriceType { get; set; }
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
        /// 应付账款合计
        /// </summary> 
        public string ArApTotal { get; set; }
        /// <summary>
        /// 未含税应付账款合计
        /// </summary>
        public string NArApTotal { get; set; }
        /// <summary>
        /// 单据数量
        /// </summary>
        public string BillQty { get; set; }
        /// <summary>
        /// 含税金额
        /// </summary>
        public string BillTaxTotal { get; set; }
        /// <summary>
        /// 未含税金额
        /// </summary>
        public string NBillTaxTotal { get; set; }
        /// <summary>
        /// 合格基本数量
        /// </summary>
        public string PassQty { get; set; }
        /// <summary>
        /// 合格含税金额
        /// </summary>
        public string PassTotal { get; set; }
        /// <summary>
        /// 合格未含税金额
        /// </summary>
        public string NPassTotal { get; set; }
        /// <summary>
        /// 未完成基本数量
        /// </summary>
        public string UnfinishedQty { get; set; }
        /// <summary>
        /// 未完成含税金额
        /// </summary>
        public string UnfinishedTotal { get; set; }
        /// <summary>
        /// 未完成未含税金额
        /// </summary>
        public string NUnfinishedTotal { get; set; }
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
        /// 税额
        /// </summary>
        public string TaxMoney { get; set; }
        /// <summary>
        /// 未含税税额
        /// </summary>
        public string NTaxMoney { get; set; }
        /// <summary>
        /// 已收付款总计
        /// </summary>
        public string PayTotal { get; set; }
        /// <summary>
        /// 未含税已收付款总计
        /// </summary>
        public string NPayTotal { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public string AuditStatus { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        public string OrderStatus { get; set; }
        /// <summary>
        /// 订单完成时间
        /// </summary>
        public string OrderUsed { get; set; }
        /// <summary>
        /// 超采比例
        /// </summary>
        public string UserOver { get; set; }
        /// <summary>
        /// 打印票数
        /// </summary>
        public string PrintCount { get; set; }
        /// <summary>
        /// 页尾表明细行数
        /// </summary>
        public string PTypeItems { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; set; }
        /// <summary>
        /// 联系手机
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 相关说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 订单作参照状态
        /// </summary>
        public string BuyOrderUsed { get; set; }
        /// <summary>
        /// 订单调用状态
        /// </summary>
        public string BuyOrderStatus { get; set; }
    }
}
