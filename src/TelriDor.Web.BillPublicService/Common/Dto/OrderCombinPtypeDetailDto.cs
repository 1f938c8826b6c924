/*
 * Holds one row of OrderBillDto.CombinPtypeDetails as plain properties with no logic. Compared
 * with OrderCombinDetailDto, it adds GoodsNumber, ProduceDate, ValidDate, five extra Reach
 * amounts, BillType, FromBillType, FromCombinePID, PromotionID, PromotionType and LockNumber. It
 * drops Checked, TeamNo, PassQty and ReachTotal. All members start at null, zero or false.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// Dto for  订货单组合商品明细
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class OrderCombinPtypeDetailDto
	{
        /// <summary>
        /// Same long key name and type as the header's BillNumberID. Values above 2,147,483,647 fit
        /// here but not in the int ID below.
        /// </summary>
        public long BillNumberID { get; set; }	
        public int PID { get; set; }	
        public string UserCode { get; set; }	
        public string FullName { get; set; }	
        /// <summary>
        /// ReachQty and the five Reach amounts after it are decimals defaulting to 0m, so an unset
        /// value and an explicit 0 cannot be told apart.
        /// </summary>
        public decimal ReachQty { get; set; }	
        public decimal ReachFloatQty { get; set; }	
        public decimal ReachDiscountTotal { get; set; }	
        public decimal ReachNDiscountTotal { get; set; }	
        public decimal ReachTaxTotal { get; set; }	
        public decimal ReachNTaxTotal { get; set; }	
        public string Remarks { get; set; }	
        public int ID { get; set; }	
        /// <summary>
        /// BillType, FromBillType and OrderBillType are plain ints here. OrderBillIDDto types
        /// BillType as an enum, so moving a value between them needs an explicit cast.
        /// </summary>
        public int BillType { get; set; }	
        public int KID { get; set; }	
        public string KFullName { get; set; }	
        public int SID { get; set; }	
        public string SFullName { get; set; }	
        public int CID { get; set; }	
        public string CFullName { get; set; }	
        public int EID { get; set; }	
        public string EFullName { get; set; }	
        public string EUseCode { get; set; }	
        /// <summary>
        /// Each long ...BillNumberID field pairs with an int ...BillID field. From and Order links
        /// also carry an int type field; Request and Ask links do not.
        /// </summary>
        public long FromBillNumberID { get; set; }	
        public int FromBillID { get; set; }	
        public int FromBillType { get; set; }	
        public long RequestBillNumberID { get; set; }	
        public int RequestBillID { get; set; }	
        public long AskBillNumberID { get; set; }	
        public int AskBillID { get; set; }	
        public int UID { get; set; }	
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
        /// A bool despite the ID suffix. It is false until set.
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
        public int ItemTypeID { get; set; }	
        public int ItemID { get; set; }	
        public string ItemName { get; set; }	
        public decimal GoodsCostPrice { get; set; }	
        public int GoodsCostOrder { get; set; }	
        public string GoodsNumber { get; set; }	
        /// <summary>
        /// ProduceDate and ValidDate are strings, so this type does no date parsing or range check.
        /// </summary>
        public string ProduceDate { get; set; }	
        public string ValidDate { get; set; }	
        public bool IsGift { get; set; }	
        public decimal ReferQty { get; set; }	
        public int CargoID { get; set; }	
        public string CargoFullName { get; set; }	
        public string PriceSource { get; set; }	
        public int PromotionID { get; set; }	
        public int PromotionType { get; set; }	
        public int ShowOrder { get; set; }	
        public string StopReason { get; set; }	
        /// <summary>
        /// FromCombineIndex is a string and FromCombinePID an int. OrderCombinDetailDto carries
        /// only the string one.
        /// </summary>
        public string FromCombineIndex { get; set; }
        public int FromCombinePID { get; set; }	
        public long OrderBillNumberID { get; set; }	
        public int OrderBillID { get; set; }	
        public int OrderBillType { get; set; }	
        /// <summary>
        /// An int present on both row types; it defaults to 0.
        /// </summary>
        public int RedWord { get; set; }	
        /// <summary>
        /// A decimal, so fractional amounts are representable. Among the order DTOs, it exists only
        /// on this type.
        /// </summary>
        public decimal LockNumber { get; set; }	
        /// <summary>
        /// The same flag names as the header; there is no IsMoneyBillRefer here.
        /// </summary>
        public bool IsStop { get; set; }	
        public bool IsGoodsBillRefer { get; set; }	
        public bool IsDone { get; set; }	
	}
}
