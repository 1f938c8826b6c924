/*
 * Holds one row of item data with auto-properties only and no logic: identifiers, a unit rate, a
 * long run of decimal price fields and several id/name pairs. Nothing here checks or links the
 * values, so any rule between them (for example between a price and its top or low limit fields)
 * is kept by whatever code fills or reads the object. When a caller leaves a member unset,
 * value-type members read as 0 or false and strings as null.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// The attribute sets LowerCaseKey to true on the Galbenia.Web.Ajax EntityClass marker; its
    /// effect comes from that library, as the class itself defines no key handling.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class OutPtypeStockCargoAccountDto
    {
        /// <summary>
        /// Identifiers are plain int, so an unset one reads as 0 and cannot be told apart from a
        /// real id of 0.
        /// </summary>
        public int PID { get; set; }
        public int ItemTypeID { get; set; }
        public int ItemId { get; set; }
        public int RateType { get; set; }
        /// <summary>
        /// Prices and rates use decimal, which keeps base-ten amounts such as 0.1 exact instead of
        /// rounding them as double would.
        /// </summary>
        public decimal InputPrice { get; set; }
        public decimal UnitRate { get; set; }
        public int IsBaseUnitID { get; set; }
        public int UID { get; set; }
        public string EntryCode { get; set; }
        public decimal OldRate { get; set; }
        public decimal DiscountTrack { get; set; }
        public decimal DiscountPriceTrack { get; set; }
        public decimal PriceTrack { get; set; }
        public decimal TaxTrack { get; set; }
        public decimal TaxPriceTrack { get; set; }
        /// <summary>
        /// The Stype-suffixed fields form a second set parallel to the five Track fields above,
        /// with matching names and decimal types; nothing here keeps the two sets in step.
        /// </summary>
        public decimal DiscountTrackStype { get; set; }
        public decimal DiscountPriceTrackStype { get; set; }
        public decimal PriceTrackStype { get; set; }
        public decimal TaxTrackStype { get; set; }
        public decimal TaxPriceTrackStype { get; set; }
        public int pricetracksource { get; set; }
        public decimal RecPrice { get; set; }
        public decimal BaseRetailPrice { get; set; }
        public decimal PreSalePrice1 { get; set; }
        public decimal PreSalePrice2 { get; set; }
        public decimal PreSalePrice3 { get; set; }
        public decimal PreSalePrice4 { get; set; }
        public decimal PreSalePrice5 { get; set; }
        public decimal PreSalePrice6 { get; set; }
        public decimal PreSalePrice7 { get; set; }
        public decimal PreSalePrice8 { get; set; }
        public decimal PreSalePrice9 { get; set; }
        public decimal PreSalePrice10 { get; set; }
        public decimal PreBuyPrice1 { get; set; }
        public decimal PreBuyPrice2 { get; set; }
        public decimal PreBuyPrice3 { get; set; }
        public decimal PreBuyPrice4 { get; set; }
        public decimal PreBuyPrice5 { get; set; }
        /// <summary>
        /// Numbered prices are not declared in one run: PreSalePrice11 to 13 and PreBuyPrice6 and 7
        /// follow PreBuyPrice5, so property order here does not follow the numbers.
        /// </summary>
        public decimal PreSalePrice11 { get; set; }
        public decimal PreSalePrice12 { get; set; }
        public decimal PreSalePrice13 { get; set; }
        public decimal PreBuyPrice6 { get; set; }
        public decimal PreBuyPrice7 { get; set; }
        public decimal TopSalePrice { get; set; }
        public decimal LowSalePrice { get; set; }
        public decimal TopBuyPrice { get; set; }
        public decimal RetailPrice { get; set; }
        public decimal SubContractPrice { get; set; }
        /// <summary>
        /// The IsVirtual fields are typed decimal, not bool, with one per numbered sale price
        /// (thirteen) and per numbered buy price (seven) above.
        /// </summary>
        public decimal IsVirtualPreSalePrice1 { get; set; }
        public decimal IsVirtualPreSalePrice2 { get; set; }
        public decimal IsVirtualPreSalePrice3 { get; set; }
        public decimal IsVirtualPreSalePrice4 { get; set; }
        public decimal IsVirtualPreSalePrice5 { get; set; }
        public decimal IsVirtualPreSalePrice6 { get; set; }
        public decimal IsVirtualPreSalePrice7 { get; set; }
        public decimal IsVirtualPreSalePrice8 { get; set; }
        public decimal IsVirtualPreSalePrice9 { get; set; }
        public decimal IsVirtualPreSalePrice10 { get; set; }
        public decimal IsVirtualPreSalePrice11 { get; set; }
        public decimal IsVirtualPreSalePrice12 { get; set; }
        public decimal IsVirtualPreSalePrice13 { get; set; }
        public decimal IsVirtualPreBuyPrice1 { get; set; }
        public decimal IsVirtualPreBuyPrice2 { get; set; }
        public decimal IsVirtualPreBuyPrice3 { get; set; }
        public decimal IsVirtualPreBuyPrice4 { get; set; }
        public decimal IsVirtualPreBuyPrice5 { get; set; }
        public decimal IsVirtualPreBuyPrice6 { get; set; }
        public decimal IsVirtualPreBuyPrice7 { get; set; }
        public decimal StypeRecPrice { get; set; }
        public decimal StypeRecSalePrice { get; set; }
        public decimal amgrecstypebuyprice { get; set; }
        public decimal amgrecstypesaleprice { get; set; }
        public decimal RecAppraisalPrice { get; set; }
        public decimal RecSendPrice { get; set; }
        public decimal ReferCostPrice { get; set; }
        public decimal PReferPrice { get; set; }
        public decimal SReferPrice { get; set; }
        public int iscombinationproduct { get; set; }
        public decimal combinationprice { get; set; }
        public decimal VipDiscount { get; set; }
        public decimal VipPrice { get; set; }
        public decimal PromotePrice { get; set; }
        /// <summary>
        /// GoodsCostPrice and DefaultPrice are the only nullable decimals, so only they can show a
        /// missing value as null rather than as 0.
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }
        public decimal? DefaultPrice { get; set; }
        /// <summary>
        /// Each id from here on is paired with a string name field; the two are set separately, so
        /// a name may be null while its id is nonzero.
        /// </summary>
        public int KID { get; set; }
        public string KFullName { get; set; }
        public int CargoId { get; set; }
        public string Cargofullname { get; set; }
        public int WID { get; set; }
        public string WFullName { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int AssignCargoid { get; set; }
        public string AssignCargofullname { get; set; }
        /// <summary>
        /// IsProduct is a bool, unlike the int-typed IsBaseUnitID and iscombinationproduct earlier.
        /// </summary>
        public bool IsProduct { get; set; }
    }
}
