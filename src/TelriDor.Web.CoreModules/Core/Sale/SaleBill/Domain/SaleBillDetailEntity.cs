using System;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    /// <summary>
    /// Detail row as stored for a sales bill. Its BillNumberId takes the parent header's number ID,
    /// and the row holds prices in base and non-base currency, each with and without discount and
    /// with and without tax.
    /// </summary>
    public class SaleBillDetailEntity
    {
        /// <summary>
        /// Row position within the bill's detail list, carried with each row.
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        ///明细ＮＢ取值为主表的ＮＢＩＤ
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// Identifier of this detail row; BillNumberId ties it to the parent bill.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 物品ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 项目ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 计价方式ID
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 物品编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 物品名称
        /// </summary>
        public string FullName { get; set; } = String.Empty;

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// Quantity in the measuring unit; MUnitRate converts it to the base unit.
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; } = 1M;

        /// <summary>
        /// Defaults to 1, so an unset rate leaves the quantity unchanged instead of zeroing it out;
        /// Discount likewise defaults to 1, meaning no discount.
        /// </summary>
        public decimal MUnitRate { get; set; } = 1M;

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 非本位币折扣额
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 非本位币折扣总金额
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        /// 折后金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 原币折后金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 税额  （合计金额 非含税单价*数量*扣率）
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 税额 （合计金额 非含税单价*数量*扣率）
        /// </summary>
        public decimal NTaxMoney { get; set; }

        #region 单价部分

        /// <summary>
        /// 不含税单价---含折扣，
        /// 明细折扣后的本位币单价（不含税单价）
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 源币金额---含折扣,
        /// 明细折扣后的单价（不含税单价）
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        ///不含税单价----无折扣，
        ///明细没有折扣后（不含税单价）
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 源币金额---无折扣,
        /// 明细折扣后的单价（不含税单价）
        /// </summary>
        public decimal NMPrice { get; set; }

        /// <summary>
        /// 含折扣折后的单价(第一单价-----已有名称)
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 无折扣折后单价(两者 含税）
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        /// 源币--含折扣
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        /// 源币--无折扣
        /// </summary>
        public decimal NMDiscountPrice { get; set; }

        /// <summary>
        /// 含折扣含税价---含折扣
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 明细没有折扣后（含税单价）
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        /// 非本位币单价（含折扣、含税单价）
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 非本位币单价（无折扣、含税单价）
        /// </summary>
        public decimal NMTaxPrice { get; set; }
        #endregion

        /// <summary>
        /// 已开发票物品数量
        /// </summary>
        public decimal InvoiceQty { get; set; }

        /// <summary>
        /// 已开发票物品金额(本位币)
        /// </summary>
        public decimal InvoiceMoney { get; set; }

        /// <summary>
        /// 已开发票物品的金额(非本位币)
        /// </summary>
        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// Text of the measuring unit given by MUID.
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 选择仓库的ID
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生成日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 浮动单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// ID and text of the floating unit, paired with FloatQty and FloatUnitRate below.
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// Display text of the floating unit.
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 选择的浮动单位
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 浮动数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 浮动单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 是否启用输入成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 输入成本价
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 物品成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 决定哪种方式算成本价
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// Ini-prefixed write-off figures record quantity and amounts as they stood at load, next
        /// to the current CompleteQTY and CompleteTotal, so the change made by an edit can be found
        /// by subtraction.
        /// </summary>
        public decimal IniCompleteQTY { get; set; }

        /// <summary>
        /// Written-off amount in base currency as it stood at load.
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// Written-off amount in non-base currency as it stood at load.
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 已核销物品数量
        /// </summary>
        public decimal CompleteQTY { get; set; }

        /// <summary>
        /// 已核销物品的本位币金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 已核销物品非本位币的总金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 出库物品成本总价
        /// </summary>
        public decimal GoodsCostTotal { get; set; }

        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// Source of the line's price, stored as text.
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 序列号明细
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 是否需要启用序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// Expected serial number length for the goods; used alongside IfSerial and Serial.
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 订单主表ID
        /// </summary>
        public int OrderBillID { get; set; } = -1;

        /// <summary>
        /// Order references default to -1, not 0, so a line with no source order can be told apart
        /// from one whose order ID happens to be 0.
        /// </summary>
        public long OrderBillNumberID { get; set; } = -1;

        /// <summary>
        /// 订单类型类型 ，对应BillType
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string TeamNo { get; set; }

        /// <summary>
        /// 促销单ID集合
        /// </summary>
        public string PromotionIDs { get; set; }

        /// <summary>
        /// 是否促销品
        /// </summary>
        public bool IfPromotion { get; set; }

        /// <summary>
        /// Flag carried with the line to mark that it is exempt from the below-cost-price check.
        /// </summary>
        public bool IsSkipUnderCostPrice { get; set; }

        /// <summary>
        /// 取成本时，记录物品原始置顶成本价，有些情况，单据要退回，原始置顶成本价不会清空
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        /// <summary>
        /// 确认价格
        /// </summary>
        public string PriceStyle { get; set; }

        /// <summary>
        /// 出借单据（原始）NB
        /// </summary>
        public long LendBillNumberId { get; set; }

        /// <summary>
        /// 出借单据ID
        /// </summary>
        public int LendBillId { get; set; }

        /// <summary>
        /// 出厂日期
        /// </summary>
        public string OutFacotryDate { get; set; }

        /// <summary>
        /// 销售员的ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 1绿字(正常的单据)  2红字(冲红的单据)
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// Source bill type, number ID and bill ID for this line, stored as plain integers.
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// Source bill number ID as a long, matching the width of BillNumberId.
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// ID of the source bill.
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 归还数量
        /// </summary>
        public decimal BackQty { get; set; }

        /// <summary>
        /// 是否为服务性物品
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 用于记录单据选择的物品价格规则ID
        /// </summary>
        public int PriceRuleID { get; set; }

        /// <summary>
        /// 用于记录单据明细选中的物品价格对应的明细ID
        /// </summary>
        public int PriceDetailID { get; set; }

        /// <summary>
        /// 总费用
        /// </summary>
        public decimal TotalFee { get; set; }
        /// <summary>
        /// 非本位币总费用
        /// </summary>
        public decimal NTotalFee { get; set; }

        /// <summary>
        /// 本位币分摊费用
        /// </summary>
        public decimal ShareFee { get; set; }
        /// <summary>
        /// 非本位币分摊费用
        /// </summary>
        public decimal NShareFee { get; set; }

        /// <summary>
        /// 分摊费用后的单价（单价+分摊费用/总数量）
        /// </summary>
        public decimal SumSharedPrice { get; set; }

        /// <summary>
        /// Line total after fee sharing, in base currency. The N-prefixed fields that follow are
        /// the non-base currency price and total.
        /// </summary>
        public decimal SumSharedTotal { get; set; }

        /// <summary>
        /// Non-base currency unit price after the fee share is added.
        /// </summary>
        public decimal NSumSharedPrice { get; set; }

        /// <summary>
        /// Non-base currency line total after the fee share is added.
        /// </summary>
        public decimal NSumSharedTotal { get; set; }

        /// <summary>
        /// 要退货的用户编码的ID
        /// </summary>
        public int PBUsercodeID { get; set; }

    }
}
