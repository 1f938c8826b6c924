/*
 * Holds one detail line of an order bill as plain properties with no logic; OrderBillDto gathers
 * these in Details. Besides the price, tax, unit and source fields it shares with the two row
 * types named Combin, it carries reach amounts and a group of nullable decimals and strings from
 * FactQTY to VirtualStockQTY. It also has an InOrOut value and the same 32 BillDIY columns as the
 * header and OrderDetailUserDefineDto. Nullable members can report a missing value as null; the
 * other numeric members can only report 0.
 */
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// Dto for  订单明细表
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class OrderDetailDto
    {
        /// <summary>
        /// Same long key name as OrderBillDto.BillNumberID. The ID below is an int, capped at
        /// 2,147,483,647.
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// An int here, while OrderBillIDDto types BillType as an enum. Converting between the two
        /// needs an explicit cast.
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// BillDate and ReachDate are strings, so no date parsing or validation happens in this
        /// type.
        /// </summary>
        public string BillDate { get; set; }

        public int ID { get; set; }

        public int PID { get; set; }

        /// <summary>
        /// An int that appears only on this row type. The lower-case m must be matched exactly in
        /// C#.
        /// </summary>
        public int Costingmethod { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int KID { get; set; }

        public string KFullName { get; set; }

        public int SID { get; set; }

        public string SFullName { get; set; }

        public int CID { get; set; }

        public string CFullName { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public string EUseCode { get; set; }

        public int UID { get; set; }

        /// <summary>
        /// unit and munit are lower-case names and must be referenced with that exact casing.
        /// </summary>
        public string unit { get; set; }

        public decimal Qty { get; set; }

        public decimal Price { get; set; }

        public decimal NPrice { get; set; }

        public decimal Total { get; set; }

        public decimal NTotal { get; set; }

        public decimal Discount { get; set; }

        public decimal DiscountPrice { get; set; }

        public decimal NDiscountPrice { get; set; }

        public decimal DiscountTotal { get; set; }

        public decimal NDiscountTotal { get; set; }

        public decimal Tax { get; set; }

        public decimal TaxPrice { get; set; }

        public decimal NTaxPrice { get; set; }

        public decimal TaxTotal { get; set; }

        public decimal NTaxTotal { get; set; }

        public decimal TaxMoney { get; set; }

        public decimal NTaxMoney { get; set; }

        public int MUID { get; set; }

        public string munit { get; set; }

        /// <summary>
        /// A bool despite the ID suffix. It defaults to false.
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        public decimal MQty { get; set; }

        public decimal MUnitRate { get; set; }

        public string MUnitMsg { get; set; }

        public decimal MPrice { get; set; }

        public decimal NMPrice { get; set; }

        public decimal MDiscountPrice { get; set; }

        public decimal NMDiscountPrice { get; set; }

        public decimal MTaxPrice { get; set; }

        public decimal NMTaxPrice { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        public string FloatUnit { get; set; }

        public decimal FloatQty { get; set; }

        public string ReachDate { get; set; }

        /// <summary>
        /// The Reach quantities and totals default to 0m, so an unset value and a recorded 0 look
        /// the same.
        /// </summary>
        public decimal ReachQty { get; set; }

        public decimal ReachFloatQty { get; set; }

        public decimal ReachDiscountTotal { get; set; }

        public decimal ReachNDiscountTotal { get; set; }

        public decimal ReachTaxTotal { get; set; }

        public decimal ReachNTaxTotal { get; set; }

        public decimal ReferQty { get; set; }

        public string Remarks { get; set; }

        public int CargoID { get; set; }

        public string CargoFullName { get; set; }

        public long FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        /// <summary>
        /// OrderBillNumberID, OrderBillID and OrderBillType form a long/int/int trio. The From,
        /// Request and Ask links carry only a long/int pair.
        /// </summary>
        public long OrderBillNumberID { get; set; }

        public int OrderBillID { get; set; }

        public int OrderBillType { get; set; }

        public long RequestBillNumberID { get; set; }

        public int RequestBillID { get; set; }

        public long AskBillNumberID { get; set; }

        public int AskBillID { get; set; }

        public int ItemTypeID { get; set; }

        public int ItemID { get; set; }

        public string ItemName { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public bool IsGift { get; set; }

        /// <summary>
        /// IsService and IfSerial are ints rather than bools, unlike IsGift, so any integer can be
        /// stored, not just 0 or 1.
        /// </summary>
        public int IsService { get; set; }

        public int IfSerial { get; set; }

        public string PriceSource { get; set; }

        public int ShowOrder { get; set; }

        public bool IsStop { get; set; }

        public bool IsGoodsBillRefer { get; set; }

        public bool IsDone { get; set; }

        #region  快速
        /// <summary>
        /// These nullable decimals may be null. C# lifted arithmetic turns null + 5 into null, not
        /// 5, so consumers must handle null before computing with them.
        /// </summary>
        public Decimal? FactQTY { get; set; }
        public Decimal? FloatStockQTY { get; set; }
        public Decimal? AccountQTY { get; set; }
        public Decimal? costprice { get; set; }
        public Decimal? AccountFloatQTY { get; set; }
        /// <summary>
        /// SaleUnitQTY, BuyUnitQTY and StockUnitQTY are strings despite the QTY suffix, so they
        /// hold text rather than numbers.
        /// </summary>
        public String SaleUnitQTY { get; set; }
        public String BuyUnitQTY { get; set; }
        public String StockUnitQTY { get; set; }
        public Decimal? VirtualStockQTY { get; set; }
        #endregion

        #region 出入方向 1:入, -1:出
        /// <summary>
        /// The int accepts any value. A new instance holds 0, which is neither listed direction,
        /// until the value is set.
        /// </summary>
        public int InOrOut { get; set; }
        #endregion

        #region DIYColumn

        /// <summary>
        /// Same 32 columns, names and types as OrderBillDto and OrderDetailUserDefineDto, so values
        /// can be copied across by name without conversion.
        /// </summary>
        public string BillDIY_Ud1 { get; set; }

        public string BillDIY_Ud2 { get; set; }

        public string BillDIY_Ud3 { get; set; }

        public string BillDIY_Ud4 { get; set; }

        public string BillDIY_Ud5 { get; set; }

        public string BillDIY_Ud6 { get; set; }

        public string BillDIY_Ud7 { get; set; }

        public string BillDIY_Ud8 { get; set; }

        public string BillDIY_Ud9 { get; set; }

        public string BillDIY_Ud10 { get; set; }

        public string BillDIY_Ud11 { get; set; }

        public string BillDIY_Ud12 { get; set; }

        public string BillDIY_Ud13 { get; set; }

        public string BillDIY_Ud14 { get; set; }

        public string BillDIY_Ud15 { get; set; }

        /// <summary>
        /// Ud16–Ud25 are nullable decimals, so null can mark a value that was never given.
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }

        public decimal? BillDIY_Ud17 { get; set; }

        public decimal? BillDIY_Ud18 { get; set; }

        public decimal? BillDIY_Ud19 { get; set; }

        public decimal? BillDIY_Ud20 { get; set; }

        public decimal? BillDIY_Ud21 { get; set; }

        public decimal? BillDIY_Ud22 { get; set; }

        public decimal? BillDIY_Ud23 { get; set; }

        public decimal? BillDIY_Ud24 { get; set; }

        public decimal? BillDIY_Ud25 { get; set; }

        /// <summary>
        /// Ud26–Ud31 are plain ints, so an absent value and 0 both read 0.
        /// </summary>
        public int BillDIY_Ud26 { get; set; }

        public int BillDIY_Ud27 { get; set; }

        public int BillDIY_Ud28 { get; set; }

        public int BillDIY_Ud29 { get; set; }

        public int BillDIY_Ud30 { get; set; }

        public int BillDIY_Ud31 { get; set; }

        /// <summary>
        /// Ud32 is a string, like Ud1–Ud15, and ends the per-line columns. The header's BillDisplay
        /// columns have no counterpart here.
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
        #endregion

    }
}
