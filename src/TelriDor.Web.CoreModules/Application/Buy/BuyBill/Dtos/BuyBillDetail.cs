/*
 * Holds one detail line of a purchase bill as a property bag with no logic beyond pass-through
 * accessors. On top of its base DTO it carries links to order, request, loan and source bills,
 * counters for completed, returned, invoiced and stocked quantities and amounts, fee-sharing
 * figures, and nullable maximum and minimum values for quantities, discounts, taxes and totals. An
 * attribute declares a mapping from BuyBill_LoadBill_DetailEntity into this type. Code working
 * through IBillCalculatorEntity reads and writes quantity, price, tax and total members, and each
 * forwards to the inherited member of the same name, so both routes share one stored value.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.FrameWorks.Mapping;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    /// <summary>
    /// Every member below except the explicit interface block is an auto-property, so values arrive
    /// only by assignment, through the declared mapping or directly. Unset numeric fields hold 0,
    /// bools hold false, and strings hold null. Every nullable Max and Min value holds null rather
    /// than 0, so a reader must tell "not set" apart from a stored 0. VirtualstockQty is the one
    /// property with an internal setter, so only code in the same assembly can fill it.
    /// </summary>
    [EntityClassAttribute(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(BuyBill_LoadBill_DetailEntity))]
    public class BuyBillDetail : TelriDor.Web.Models.Bill.BuyModules.BuyModules_DetailsBaseDto,
        TelriDor.Web.Models.IBillSerialEntityAgreeOn,
        TelriDor.Web.Models.IBillDetailsIDAgreeOn,
        TelriDor.Web.Models.IBillDetailsIDAgreeOn<int>,
        TelriDor.Web.Models.IAgreeOn,
        TelriDor.IModel,
        TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity,
        TelriDor.IEntity
    {
        #region 属性

        /// <summary>
        /// TeamNo has no doc comment, and nothing in this class reads it; as an int it is 0 until
        /// assigned.
        /// </summary>
        public int TeamNo { get; set; }
        /// <summary>
        /// 订货单据的明细数字标识编码
        /// </summary>
        public long OrderBillNumberID { get; set; }
        /// <summary>
        /// 订货单据ID
        /// </summary>
        public int OrderBillID { get; set; }
        /// <summary>
        /// 订货单据类型
        /// </summary>
        public int OrderBillType { get; set; }
        /// <summary>
        /// 录入的价格，（结算价）
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 成本计算顺序
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 已退货数量
        /// </summary>
        public decimal BackQty { get; set; }

        /// <summary>
        /// 已退换货辅数量
        /// </summary>
        public decimal BackFloatQty { get; set; }
        /// <summary>
        /// 大包装数量
        /// </summary>
        public string GoodsNumber { get; set; }



        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 失效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 已完成数量
        /// </summary>
        public decimal IniCompleteQTY { get; set; }
        /// <summary>
        /// 已完成金额
        /// </summary>
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// 未完成金额
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }
        /// <summary>
        /// 已完成数量
        /// </summary>
        public decimal CompleteQTY { get; set; }
        /// <summary>
        /// 已完成金额
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 未完成金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 结算成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// IsInputCostPrice is a separate flag from the InputCostPrice and GoodsCostPrice values
        /// above it. This class never sets the flag from the prices or the prices from the flag, so
        /// each changes only where it is assigned.
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 来自不合格品记录表的ID
        /// </summary>
        public long FromFailBillID { get; set; }

        /// <summary>
        /// 来源单据明细号
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 来源单据的ID
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 来源单据的类型
        /// </summary>

        public int FromBillType { get; set; }
        /// <summary>
        /// 来源单据
        /// </summary>
        public string FromBillCode { get; set; }

        /// <summary>
        /// 相关的单据明细号
        /// </summary>
        public string RelationBillNumberID { get; set; }
        /// <summary>
        /// 相关的单据类型
        /// </summary>
        public string RelationBillType { get; set; }

        /// <summary>
        /// 分摊的费用
        /// </summary>
        public decimal ShareFee { get; set; }
        /// <summary>
        /// 已开票数量
        /// </summary>
        public decimal InvoiceQty { get; set; }
        /// <summary>
        /// 已开票金额
        /// </summary>
        public decimal InvoiceMoney { get; set; }
        /// <summary>
        /// 未开票金额
        /// </summary>
        public decimal NInvoiceMoney { get; set; }
        /// <summary>
        /// 是否是赠品
        /// </summary>
        public bool IsGift { get; set; }
        /// <summary>
        /// 已计算购进数量
        /// </summary>
        public decimal InFlowQty { get; set; }
        /// <summary>
        /// 已入库数量
        /// </summary>
        public decimal InFactQty { get; set; }
        /// <summary>
        /// 是否从草稿而来
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否红冲单
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 请货单的明细数字标识编码
        /// </summary>
        public long AskBillNumberID { get; set; }
        /// <summary>
        /// 请货单单据ID
        /// </summary>
        public int AskBillID { get; set; }
        /// <summary>
        /// 借用单的明细数字标识编码
        /// </summary>
        public long LendBillNumberID { get; set; }
        /// <summary>
        /// 借用单单据ID
        /// </summary>
        public int LendBillID { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 有序列号标记
        /// </summary>
        public string HasSerial { get; set; }

        /// <summary>
        /// 采购入库单中才有此属性
        /// </summary>
        public int IsExistsQCItems { get; set; }

        /// <summary>
        /// BillDetailState is the only property here marked ScanPropertyMap and the only one
        /// holding a nested DTO. The class never creates it, so it is null until a mapping or a
        /// caller assigns it, and code reading its members must allow for null.
        /// </summary>
        [ScanPropertyMap]
        public ModifyAuditBillDetailStateDto BillDetailState { get; set; }

        /// <summary>
        /// Remarks1 and Remarks2 are free strings with no length or format check in this class, and
        /// both start as null, not as empty strings.
        /// </summary>
        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }


        #endregion
        /// <summary>
        /// 未完成数量
        /// </summary>
        public decimal NoCompleteQty { get; set; }
        /// <summary>
        /// 虚拟库存数量
        /// </summary>
        public decimal? VirtualstockQty { get; internal set; }


        /// <summary>
        /// 总费用
        /// </summary>
        public decimal TotalFee { get; set; }

        /// <summary>
        /// 未分摊费用
        /// </summary>
        public decimal NTotalFee { get; set; }

        /// <summary>
        /// 未分摊的费用
        /// </summary>
        public decimal NShareFee { get; set; }

        /// <summary>
        /// 分摊后单价(实时计算)
        /// </summary>
        public decimal SumSharedPrice { get; set; }
        /// <summary>
        /// 分摊后金额(实时计算)
        /// </summary>

        public decimal SumSharedTotal { get; set; }
        /// <summary>
        /// 未分摊单价(实时计算)
        /// </summary>

        public decimal NSumSharedPrice { get; set; }
        /// <summary>
        /// 未分摊金额(实时计算)
        /// </summary>
        public decimal NSumSharedTotal { get; set; }

        /// <summary>
        /// 是否是MRP计算产生的订货单据
        /// </summary>
        public bool IsMrp { get; set; }
        /// <summary>
        /// BillType uses the TelriDor.Web.Models.BillType type, while OrderBillType and
        /// FromBillType are plain ints and RelationBillType is a string. Moving a value between
        /// them therefore needs a conversion. Until assigned, BillType holds default(BillType).
        /// </summary>
        public TelriDor.Web.Models.BillType BillType { get; set; }

        #region 限量信息


        #region 实际数量限量信息
        /// <summary>
        /// 最大数量
        /// </summary>
        public decimal? MaxQty { get; set; }
        /// <summary>
        /// 最小数量
        /// </summary>
        public decimal? MinQty { get; set; }
        /// <summary>
        /// 最小数量
        /// </summary>
        public decimal? MinMQty { get; set; }
        /// <summary>
        /// 最大数量
        /// </summary>

        public decimal? MaxMQty { get; set; }
        #endregion

        #region 换算数量限量

        /// <summary>
        /// 最大换算数量
        /// </summary>
        public decimal? MaxFloatQty { get; set; }


        /// <summary>
        /// 最小换算数量
        /// </summary>
        public decimal? MinFloatQty { get; set; }


        #endregion

        #region 折扣额

        /// <summary>
        /// 最大值
        /// </summary>
        public decimal? MaxDiscountTotal { get; set; }
        /// <summary>
        /// 最小值
        /// </summary>
        public decimal? MinDiscountTotal { get; set; }



        /// <summary>
        /// 最大值
        /// </summary>
        public decimal? NMaxDiscountTotal { get; set; }
        /// <summary>
        /// 最小值
        /// </summary>
        public decimal? NMinDiscountTotal { get; set; }



        #endregion

        #region 税额
        /// <summary>
        /// 最大值
        /// </summary>
        public decimal? MaxTaxTotal { get; set; }
        /// <summary>
        /// 最小值
        /// </summary>
        public decimal? MinTaxTotal { get; set; }
        /// <summary>
        /// 最大值
        /// </summary>
        public decimal? NMaxTaxTotal { get; set; }
        /// <summary>
        /// 最小值
        /// </summary>
        public decimal? NMinTaxTotal { get; set; }

        #endregion

        #region 赠品金额
        /// <summary>
        /// 最大值
        /// </summary>
        public decimal? MaxTotal { get; set; }
        /// <summary>
        /// 最小值
        /// </summary>
        public decimal? MinTotal { get; set; }

        /// <summary>
        /// 最大值
        /// </summary>
        public decimal? NMaxTotal { get; set; }
        /// <summary>
        /// 最小值
        /// </summary>
        public decimal? NMinTotal { get; set; }



        #endregion

        #region 税金
        /// <summary>
        /// 最大值
        /// </summary>

        public decimal? MaxTaxMoney { get; set; }
        /// <summary>
        /// 最小值
        /// </summary>
        public decimal? MinTaxMoney { get; set; }
        /// <summary>
        /// 最大值
        /// </summary>
        public decimal? NMaxTaxMoney { get; set; }

        /// <summary>
        /// 最小值
        /// </summary>
        public decimal? NMinTaxMoney { get; set; }
        #endregion

        #endregion
        /// <summary>
        /// 表示商品含税原金额
        /// </summary>
        public decimal? OldNTaxMoney { get; set; }

        /// <summary>
        /// IsPromoGift is a nullable decimal, not a bool like IsGift, so it reads null until set
        /// and has to be tested as a number. Nothing in this class ties it to PromotionType.
        /// </summary>
        public decimal? IsPromoGift { get; set; }

        /// <summary>
        /// 表示商品已固化赠品信息中的Type
        /// </summary>
        public int? PromotionType { get; set; }

        /// <summary>
        /// 标记订货价
        /// </summary>
        public int PriceStyle { get; set; }

        /// <summary>
        /// Rate is a standalone nullable decimal. It is not part of the IBillCalculatorEntity block
        /// below and is not forwarded to FloatUnitRate or MUnitRate.
        /// </summary>
        public decimal? Rate { get; set; }

        #region IBillCalculatorEntity Members

        /// <summary>
        /// Each member in this block explicitly implements IBillCalculatorEntity. Its getter
        /// returns, and its setter assigns, the member of the same name inherited from the base
        /// DTO, so there is no second copy of the value. For example, setting Qty to 5 through the
        /// interface and then reading Qty on the DTO gives 5, provided the inherited Qty stores
        /// what it is given. A null passes through as null.
        /// </summary>
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.Qty { get => Qty; set => Qty = value; }
        /// <summary>
        /// Because the implementation is explicit, this MQty accessor is reached only through an
        /// IBillCalculatorEntity reference. Plain access on the DTO goes straight to the inherited
        /// member.
        /// </summary>
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.MQty { get => MQty; set => MQty = value; }
        /// <summary>
        /// FloatQty and FloatUnitRate forward independently, and this block does no conversion
        /// between them.
        /// </summary>
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.FloatQty { get => FloatQty; set => FloatQty = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.FloatUnitRate { get => FloatUnitRate; set => FloatUnitRate = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.Tax { get => Tax; set => Tax = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.Discount { get => Discount; set => Discount = value; }
        /// <summary>
        /// DiscountTotal and NDiscountTotal forward separately, so setting one here leaves the
        /// other as it was. The MaxDiscountTotal and MinDiscountTotal values declared above are not
        /// part of this interface, and nothing in this class checks DiscountTotal against them.
        /// </summary>
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.DiscountTotal { get => DiscountTotal; set => DiscountTotal = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.NDiscountTotal { get => NDiscountTotal; set => NDiscountTotal = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.TaxTotal { get => TaxTotal; set => TaxTotal = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.NTaxTotal { get => NTaxTotal; set => NTaxTotal = value; }
        /// <summary>
        /// Total and NTotal forward the same way. The MaxTotal and MinTotal values above stay
        /// outside the interface and are compared against nothing here.
        /// </summary>
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.Total { get => Total; set => Total = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.NTotal { get => NTotal; set => NTotal = value; }
        /// <summary>
        /// TaxMoney and NTaxMoney forward directly. OldNTaxMoney, declared above, is not exposed
        /// through the interface and is not updated when NTaxMoney changes.
        /// </summary>
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.TaxMoney { get => TaxMoney; set => TaxMoney = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.NTaxMoney { get => NTaxMoney; set => NTaxMoney = value; }
        /// <summary>
        /// Each price member from here through NMTaxPrice forwards to its own inherited member.
        /// None is derived from another in this class, so writing Price does not recompute
        /// DiscountPrice, TaxPrice or their variants here.
        /// </summary>
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.Price { get => Price; set => Price = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.NPrice { get => NPrice; set => NPrice = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.MPrice { get => MPrice; set => MPrice = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.NMPrice { get => NMPrice; set => NMPrice = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.DiscountPrice { get => DiscountPrice; set => DiscountPrice = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.MDiscountPrice { get => MDiscountPrice; set => MDiscountPrice = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.NDiscountPrice { get => NDiscountPrice; set => NDiscountPrice = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.NMDiscountPrice { get => NMDiscountPrice; set => NMDiscountPrice = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.TaxPrice { get => TaxPrice; set => TaxPrice = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.MTaxPrice { get => MTaxPrice; set => MTaxPrice = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.NTaxPrice { get => NTaxPrice; set => NTaxPrice = value; }
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.NMTaxPrice { get => NMTaxPrice; set => NMTaxPrice = value; }
        /// <summary>
        /// FloatUID, MUID and UID are the only members in this block typed int? instead of
        /// decimal?, and they forward unchanged, nulls included.
        /// </summary>
        int? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.FloatUID { get => FloatUID; set => FloatUID = value; }
        int? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.MUID { get => MUID; set => MUID = value; }
        int? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.UID { get => UID; set => UID = value; }
        /// <summary>
        /// MUnitRate forwards like the rest.
        /// </summary>
        decimal? TelriDor.Web.Core.NumericCalculator.IBillCalculatorEntity.MUnitRate { get => MUnitRate; set => MUnitRate = value; }
        #endregion
    }
}
