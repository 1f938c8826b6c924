using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain;
using Galbenia.AutoMappers;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill.Dtos
{
    /// <summary>
    /// One item line of the bill, holding both standalone goods and the child goods of a bundle,
    /// mapped to CombinationSaleBillDetailEntity. A child line names its bundle through
    /// FromCombineIndex, the string form of the bundle line's __RowIndex, and FromCombinePID, so
    /// both must match a row in DetailsCombination or the child loses its bundle. GoodsNumber holds
    /// serial numbers as one string split by an ASCII comma; a full-width comma is not a separator.
    /// ProduceDate and ValidDate arrive as strings and are not parsed or checked on this type.
    /// Amounts are nullable so an omitted value stays null; BackQty, BackFloatQty, ShareFee and
    /// ReferCostPrice are plain decimals and read as 0 when absent. No field carries a validation
    /// attribute, so required-field rules for lines live in the detail validator named on the
    /// header.
    /// </summary>
    [CreateMapTo(typeof(CombinationSaleBillDetailEntity))]
    public class CombinationSaleBillDetailInput
    {
        /// <summary>
        /// 行索引
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据流水ID
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 父ID（套装的父ID为 -1）
        /// </summary>
        public int? PID { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 代号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 套项名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Service marker for the line; when omitted it arrives as false.
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// Same 1/2/3 red-word codes as the header and bundle line; defaults to 0 when not sent,
        /// which is none of those codes.
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal? CostPrice { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 订单流水ID
        /// </summary>
        public long? OrderBillNumberID { get; set; }

        /// <summary>
        /// 关联单据ID
        /// </summary>
        public int? OrderBillID { get; set; }

        /// <summary>
        /// 生成前的单据类型
        /// </summary>
        public int? OrderBillType { get; set; }

        /// <summary>
        /// 分组号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 与EntityLib.vsl_ 表对应ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal? InputCostPrice { get; set; }

        /// <summary>
        /// 是否是自定义价格
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 成本排序
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 套项父子货品关联货量
        /// </summary>
        public decimal BackQty { get; set; }

        /// <summary>
        /// 套项父子货品关联货量
        /// </summary>
        public decimal BackFloatQty { get; set; }

        /// <summary>
        /// 序列号串,用英文","分隔
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }

        /// <summary>
        /// 有效期已完成数量
        /// </summary>
        public decimal? IniCompleteQTY { get; set; }

        /// <summary>
        /// 有效期已完成原金货额
        /// </summary>
        public decimal? IniCompleteTotal { get; set; }

        /// <summary>
        /// 过期已完成本位币金额
        /// </summary>
        public decimal? IniNCompleteTotal { get; set; }

        /// <summary>
        /// 实际已出库数量
        /// </summary>
        public decimal? CompleteQTY { get; set; }

        /// <summary>
        /// 实际已出库原货金额
        /// </summary>
        public decimal? CompleteTotal { get; set; }

        /// <summary>
        /// 实际已出库本货位货金额
        /// </summary>
        public decimal? NCompleteTotal { get; set; }

        /// <summary>
        /// 库房ID
        /// </summary>
        public int? KID { get; set; }

        /// <summary>
        /// 库房简称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int? SID { get; set; }

        /// <summary>
        /// 运费
        /// </summary>
        public decimal ShareFee { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int? UID { get; set; }

        /// <summary>
        ///单据对应单位的货量
        /// </summary>
        public decimal? Qty { get; set; }

        /// <summary>
        /// 原币单价
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// 本位币单价
        /// </summary>
        public decimal? NPrice { get; set; }

        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>
        /// 本位币金额
        /// </summary>
        public decimal? NTotal { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// 折扣原币单价
        /// </summary>
        public decimal? DiscountPrice { get; set; }

        /// <summary>
        /// 折扣本位币单价
        /// </summary>
        public decimal? NDiscountPrice { get; set; }

        /// <summary>
        /// 折扣原币金额
        /// </summary>
        public decimal? DiscountTotal { get; set; }

        /// <summary>
        /// 折扣本位币金额
        /// </summary>
        public decimal? NDiscountTotal { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax { get; set; }

        /// <summary>
        /// 原币含税单价
        /// </summary>
        public decimal? TaxPrice { get; set; }

        /// <summary>
        /// 本位币含税单价
        /// </summary>
        public decimal? NTaxPrice { get; set; }

        /// <summary>
        /// 原币含税金额
        /// </summary>
        public decimal? TaxTotal { get; set; }

        /// <summary>
        /// 本位币含税金额
        /// </summary>
        public decimal? NTaxTotal { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal? TaxMoney { get; set; }

        /// <summary>
        /// 本位币税金额
        /// </summary>
        public decimal? NTaxMoney { get; set; }

        /// <summary>
        /// 主数量单位ID
        /// </summary>
        public int? MUID { get; set; }

        /// <summary>
        /// 当数量单位是否是库存单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 与单据货量同方向的主数量单位货量
        /// </summary>
        public decimal? MQty { get; set; }

        /// <summary>
        /// 主单位与浮动单位的换算率
        /// </summary>
        public decimal? MUnitRate { get; set; }

        /// <summary>
        /// 浮动单位换算描述
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 主原币单价
        /// </summary>
        public decimal? MPrice { get; set; }

        /// <summary>
        /// 主本位币单价
        /// </summary>
        public decimal? NMPrice { get; set; }

        /// <summary>
        /// 主主折扣原币单价
        /// </summary>
        public decimal? MDiscountPrice { get; set; }

        /// <summary>
        /// 主折扣本位币单价
        /// </summary>
        public decimal? NMDiscountPrice { get; set; }

        /// <summary>
        /// 主原币含税单价
        /// </summary>
        public decimal? MTaxPrice { get; set; }

        /// <summary>
        /// 主本位币含税单价
        /// </summary>
        public decimal? NMTaxPrice { get; set; }

        /// <summary>
        /// 浮动数量单位ID
        /// </summary>
        public int? FloatUID { get; set; }

        /// <summary>
        /// 浮动单位主单位的换算率
        /// </summary>
        public decimal? FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动单位换算描述
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 浮动单位名称
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 与单据货量同方向的浮动数量单位货量
        /// </summary>
        public decimal? FloatQty { get; set; }

        /// <summary>
        /// 货物ID
        /// </summary>
        public int? CargoID { get; set; }

        /// <summary>
        /// 货物简称
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// 课目ID
        /// </summary>
        public int? ItemID { get; set; }

        /// <summary>
        /// 发票主数量
        /// </summary>
        public decimal? InvoiceQty { get; set; }

        /// <summary>
        /// 发票浮动数量
        /// </summary>
        public decimal? InvoiceFloatQty { get; set; }

        /// <summary>
        /// 发票原币金额
        /// </summary>
        public decimal? InvoiceMoney { get; set; }

        /// <summary>
        /// 发票本位币金额
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }

        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 所使用的促销ID
        /// </summary>
        public string PromotionIDs { get; set; }

        /// <summary>
        /// 是否可选1：可选0：不可选
        /// </summary>
        public bool IfPromotion { get; set; }

        /// <summary>
        /// ReferCostPrice
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        /// <summary>
        /// 价格标识（1为从打包公式分配2为人工输入3为参照价格信息分配）
        /// </summary>
        public string PriceStyle { get; set; }

        /// <summary>
        /// 价格来源（N/A=空白C：客户S：分销商CS：客户和分销商）
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 外借对应单据流水ID
        /// </summary>
        public long? LendBillNumberID { get; set; }

        /// <summary>
        /// 外借对应单据KEY
        /// </summary>
        public int? LendBillID { get; set; }

        /// <summary>
        /// 串码
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 记录明细对应的套项明细数据的行索引
        /// </summary>
        public string FromCombineIndex { get; set; }

        /// <summary>
        /// Parent ID of the bundle line this child came from; stays null on standalone goods lines.
        /// </summary>
        public int? FromCombinePID { get; set; }

        /// <summary>
        /// Per-line draft marker, separate from the header's Draft; nothing on this type keeps the
        /// two equal.
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 期初单
        /// </summary>
        public bool IsIni { get; set; }


        /// <summary>
        /// Free text carried through unchanged to the mapped entity; no length limit is set on this
        /// type.
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// Second free-text field, with the same lack of a length check as Remarks1.
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 增减标志
        /// </summary>
        public int inOrOut { get; set; }


        /// <summary>
        /// 阶梯价格表明细ID
        /// </summary>
        public int PriceDetailID { get; set; }

        /// <summary>
        /// 阶梯价格表规则ID
        /// </summary>
        public int PriceRuleID { get; set; }
    }
}
