using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
    public class BuyOrderBillDetailEntity
    {
        /// <summary>
        /// Row position kept outside both regions, so it is not part of the bill header or the
        /// order columns. It is a plain auto-property with no logic. Nothing in this class assigns
        /// it, so it stays 0 unless the code that builds the line sets it. Two lines left at the
        /// default therefore share the same index.
        /// </summary>
        public int __RowIndex { get; set; }

        #region 单据主表

        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据编号类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        #endregion

        #region 采购订单主表

        /// <summary>
        /// [采购订单主表]ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 采购订单信息ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 采购订单信息成本计算方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 采购订单信息用户编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 采购订单信息人员名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 采购订单信息客户ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 采购订单信息供应商ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 采购订单信息计量单位
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 采购订单信息数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 采购订单信息含税单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 采购订单信息本位币含税单价
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        /// 采购订单信息含税金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 采购订单信息本位币含税金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 采购订单信息折扣率
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 采购订单信息备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 采购订单信息折扣单价
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 采购订单信息本位币折扣单价
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        /// 采购订单信息折扣金额
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 采购订单信息本位币折扣金额
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        /// 采购订单信息税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 采购订单信息不含税单价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 采购订单信息本位币不含税单价
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 采购订单信息不含税金额
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 采购订单信息本位币不含税金额
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        /// 采购订单信息税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 采购订单信息本位币税额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 采购订单信息数量单位
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 采购订单信息{是否为基准单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 采购订单信息MQ数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 采购订单信息浮动换算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 采购订单信息换算说明
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 采购订单信息M含税单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 采购订单信息本位币M含税单价
        /// </summary>
        public decimal NMPrice { get; set; }

        /// <summary>
        /// 采购订单信息M折扣单价
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        /// 采购订单信息本位币M折扣单价
        /// </summary>
        public decimal NMDiscountPrice { get; set; }

        /// <summary>
        /// 采购订单信息M不含税单价
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        /// 采购订单信息本位币M不含税单价
        /// </summary>
        public decimal NMTaxPrice { get; set; }

        /// <summary>
        /// 采购订单信息浮动单位
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 采购订单信息浮动换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 采购订单信息浮动换算说明
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 采购订单信息浮动单位名称
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 采购订单信息浮动单位数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 采购订单信息到货日期
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        /// 采购订单信息已到货数量
        /// </summary>
        public decimal ReachQty { get; set; }

        /// <summary>
        /// 采购订单信息已到货浮动单位数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }

        /// <summary>
        /// 采购订单信息已到货折扣金额
        /// </summary>
        public decimal ReachDiscountTotal { get; set; }

        /// <summary>
        /// 采购订单信息已到货本位币折扣金额
        /// </summary>
        public decimal ReachNDiscountTotal { get; set; }

        /// <summary>
        /// 采购订单信息已到货不含税金额
        /// </summary>
        public decimal ReachTaxTotal { get; set; }

        /// <summary>
        /// 采购订单信息已到货本位币不含税金额
        /// </summary>
        public decimal ReachNTaxTotal { get; set; }

        /// <summary>
        /// 采购订单信息参考数量
        /// </summary>
        public decimal ReferQty { get; set; }

        /// <summary>
        /// 采购订单信息备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 采购订单信息仓库ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 采购订单信息来源单据编号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 采购订单信息来源单据类型
        /// </summary>
        public BillType FromBillType { get; set; }

        /// <summary>
        /// 采购订单信息来源单据明细
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 采购订单信息申请单编号
        /// </summary>
        public long RequestBillNumberID { get; set; }

        /// <summary>
        /// 采购订单信息申请单单身ID
        /// </summary>
        public int RequestBillID { get; set; }

        /// <summary>
        /// 采购订单信息询价单单号
        /// </summary>
        public long AskBillNumberID { get; set; }

        /// <summary>
        /// 采购订单信息询价单身ID
        /// </summary>
        public int AskBillID { get; set; }

        /// <summary>
        /// 采购订单信息产品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 采购订单信息参考成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 采购订单信息产品批号次序
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 采购订单信息产品批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 采购订单信息生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 采购订单信息有效期至
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 采购订单信息是否赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 采购订单信息服务类
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 采购订单信息价格来源
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 采购订单信息显示次序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 采购订单信息序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 采购订单信息是否序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 采购订单信息序列号长度
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 采购订单信息！是否关闭
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 采购订单信息！是否被入库/出库单参考
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }

        /// <summary>
        /// 采购订单信息！是否完成
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// 采购订单信息！结案原因
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        /// 采购订单信息匹配规则
        /// </summary>
        public int PriceRuleID { get; set; }

        /// <summary>
        /// 采购订单信息匹配规则DID
        /// </summary>
        public int PriceDetailID { get; set; }

        /// <summary>
        /// 采购订单信息参考成本价
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        /// <summary>
        /// 采购订单信息应到货类型
        /// </summary>
        public int DelayType { get; set; }

        /// <summary>
        /// 采购订单信息应到货天数
        /// </summary>
        public int DelayDay { get; set; }

        /// <summary>
        /// 采购订单信息应到货日期
        /// </summary>
        public string DelayDate { get; set; }

        /// <summary>
        /// 采购订单信息是否自动提醒
        /// </summary>
        public bool CanAlert { get; set; }

        /// <summary>
        /// 采购订单信息采购员ID
        /// </summary>
        public int PBUsercodeID { get; set; }

        /// <summary>
        /// 采购订单信息产品费用类型
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// 采购订单信息费产品用比例系数
        /// </summary>
        public decimal PQRatio { get; set; }

        #endregion
    }
}
