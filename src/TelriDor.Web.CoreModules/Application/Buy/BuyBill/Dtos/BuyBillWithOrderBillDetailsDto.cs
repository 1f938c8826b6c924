/*
 * Describes one purchase order line offered for import into a purchase bill, and is declared with
 * CreateMapFrom so it can be filled from an OrdersQueryDetailsEntity. It extends
 * BuyModules_DetailsBaseDto and also implements IBillCalculatorEntity, so a bill calculator can
 * read and write quantity, unit, price, discount, tax and total values through that interface.
 * Those interface members hold no storage of their own: each one forwards to the inherited
 * property of the same name. A write through the interface therefore changes the value the rest of
 * the DTO sees. The remaining members add order links, received and outstanding quantities, batch
 * data, and min/max bounds.
 */
using System;
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.BuyModules;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(OrdersQueryDetailsEntity))]
    public class BuyBillWithOrderBillDetailsDto : BuyModules_DetailsBaseDto,
        IBillCalculatorEntity
    {
        #region IBillCalculatorEntity Members

        /// <summary>
        /// These explicit implementations are reachable only through an IBillCalculatorEntity
        /// reference, and through the class type the inherited property is used directly. Both
        /// paths reach the same value: setting Qty to 5 through the interface makes base.Qty read
        /// 5.
        /// </summary>
        Decimal? IBillCalculatorEntity.Qty { get => base.Qty; set => base.Qty = value; }
        Decimal? IBillCalculatorEntity.MQty { get => base.MQty; set => base.MQty = value; }
        Decimal? IBillCalculatorEntity.FloatQty { get => base.FloatQty; set => base.FloatQty = value; }
        Decimal? IBillCalculatorEntity.FloatUnitRate { get => base.FloatUnitRate; set => base.FloatUnitRate = value; }
        Decimal? IBillCalculatorEntity.Tax { get => base.Tax; set => base.Tax = value; }
        Decimal? IBillCalculatorEntity.Discount { get => base.Discount; set => base.Discount = value; }
        Decimal? IBillCalculatorEntity.DiscountTotal { get => base.DiscountTotal; set => base.DiscountTotal = value; }
        Decimal? IBillCalculatorEntity.NDiscountTotal { get => base.NDiscountTotal; set => base.NDiscountTotal = value; }
        Decimal? IBillCalculatorEntity.TaxTotal { get => base.TaxTotal; set => base.TaxTotal = value; }
        Decimal? IBillCalculatorEntity.NTaxTotal { get => base.NTaxTotal; set => base.NTaxTotal = value; }
        Decimal? IBillCalculatorEntity.Total { get => base.Total; set => base.Total = value; }
        Decimal? IBillCalculatorEntity.NTotal { get => base.NTotal; set => base.NTotal = value; }
        Decimal? IBillCalculatorEntity.TaxMoney { get => base.TaxMoney; set => base.TaxMoney = value; }
        Decimal? IBillCalculatorEntity.NTaxMoney { get => base.NTaxMoney; set => base.NTaxMoney = value; }
        Decimal? IBillCalculatorEntity.Price { get => base.Price; set => base.Price = value; }
        Decimal? IBillCalculatorEntity.NPrice { get => base.NPrice; set => base.NPrice = value; }
        Decimal? IBillCalculatorEntity.MPrice { get => base.MPrice; set => base.MPrice = value; }
        Decimal? IBillCalculatorEntity.NMPrice { get => base.NMPrice; set => base.NMPrice = value; }
        Decimal? IBillCalculatorEntity.DiscountPrice { get => base.DiscountPrice; set => base.DiscountPrice = value; }
        Decimal? IBillCalculatorEntity.MDiscountPrice { get => base.MDiscountPrice; set => base.MDiscountPrice = value; }
        Decimal? IBillCalculatorEntity.NDiscountPrice { get => base.NDiscountPrice; set => base.NDiscountPrice = value; }
        Decimal? IBillCalculatorEntity.NMDiscountPrice { get => base.NMDiscountPrice; set => base.NMDiscountPrice = value; }
        Decimal? IBillCalculatorEntity.TaxPrice { get => base.TaxPrice; set => base.TaxPrice = value; }
        Decimal? IBillCalculatorEntity.MTaxPrice { get => base.MTaxPrice; set => base.MTaxPrice = value; }
        Decimal? IBillCalculatorEntity.NTaxPrice { get => base.NTaxPrice; set => base.NTaxPrice = value; }
        Decimal? IBillCalculatorEntity.NMTaxPrice { get => base.NMTaxPrice; set => base.NMTaxPrice = value; }
        /// <summary>
        /// The unit ids are Int32? while every other calculator member is Decimal?, matching the
        /// types the interface declares.
        /// </summary>
        Int32? IBillCalculatorEntity.FloatUID { get => base.FloatUID; set => base.FloatUID = value; }
        Int32? IBillCalculatorEntity.MUID { get => base.MUID; set => base.MUID = value; }
        Int32? IBillCalculatorEntity.UID { get => base.UID; set => base.UID = value; }
        Decimal? IBillCalculatorEntity.MUnitRate { get => base.MUnitRate; set => base.MUnitRate = value; }

        #endregion

        public Decimal? VirtualstockQty { get; set; }
        public decimal ReachFloatQty { get; set; }
        public decimal ReachQty { get; set; }
        public decimal NoCompleteQty { get; set; }
        /// <summary>
        /// MapFrom renames the source members, so the order's BillNumberId, ID, BillType and
        /// BillCode land in OrderBillNumberID, OrderBillID, OrderBillType and FromBillCode. These
        /// names line up with the OrderBill and FromBillCode fields of BuyBillInputDetail.
        /// </summary>
        [MapFrom("BillNumberId")]
        public Int64 OrderBillNumberID { get; set; }
        [MapFrom("ID")]
        public Int32 OrderBillID { get; set; }
        [MapFrom("BillType")]
        public Int32 OrderBillType { get; set; }
        [MapFrom("BillCode")]
        public string FromBillCode { get; set; }
        /// <summary>
        /// InputCostPrice and GoodsCostPrice are non-nullable here, while BuyBillInputDetail
        /// declares them Decimal?, so a missing value here reads as 0 rather than null.
        /// </summary>
        public Decimal InputCostPrice { get; set; }
        public Int32 GoodsCostOrder { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public Decimal GoodsCostPrice { get; set; }
        public bool IsGift { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public Decimal TotalFee { get; set; }
        public Decimal NTotalFee { get; set; }
        /// <summary>
        /// This property is typed as BillType. OrderBillType separately holds the source's BillType
        /// as an Int32 through MapFrom.
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// The Min/Max pairs and their N-prefixed counterparts are nullable, so a bound that was
        /// not supplied is null rather than 0.
        /// </summary>
        public Decimal? MinQty { get; set; }
        public Decimal? MaxQty { get; set; }
        public Decimal? MinMQty { get; set; }
        public Decimal? MaxMQty { get; set; }
        public Decimal? MaxFloatQty { get; set; }
        public Decimal? MinFloatQty { get; set; }
        public Decimal? MaxDiscountTotal { get; set; }
        public Decimal? MinDiscountTotal { get; set; }
        public Decimal? NMaxDiscountTotal { get; set; }
        public Decimal? NMinDiscountTotal { get; set; }
        public Decimal? MaxTaxTotal { get; set; }
        public Decimal? MinTaxTotal { get; set; }
        public Decimal? NMaxTaxTotal { get; set; }
        public Decimal? NMinTaxTotal { get; set; }
        public Decimal? MaxTotal { get; set; }
        public Decimal? MinTotal { get; set; }
        public Decimal? NMaxTotal { get; set; }
        public Decimal? NMinTotal { get; set; }
        public Decimal? MaxTaxMoney { get; set; }
        public Decimal? MinTaxMoney { get; set; }
        public Decimal? NMaxTaxMoney { get; set; }
        public Decimal? NMinTaxMoney { get; set; }
        public Decimal? OldNTaxMoney { get; set; }
        /// <summary>
        /// IsPromoGift is a Decimal?, unlike the bool IsGift, so it is read as a number and may be
        /// null.
        /// </summary>
        public Decimal? IsPromoGift { get; set; }
        public Int32? PromotionType { get; set; }
        public Int32 PriceStyle { get; set; }
        public decimal? Rate { get; set; }
    }
}
