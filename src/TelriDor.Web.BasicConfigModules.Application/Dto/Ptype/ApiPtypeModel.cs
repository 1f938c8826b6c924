/*
 * Holds one flat Ptype record as plain settable properties with no behavior: identity codes,
 * descriptive text, numbered price slots, unit names with their rates, tax rates, and names of
 * linked items, brand and warehouse. It derives from BillEntityDto and carries EntityClass with
 * LowerCaseKey set, like the other output types here. Several yes/no values that SavePtypeInput
 * holds as bool (IfUseEntryCode, IfUseGoodsNum, IsService, WithPic, IsOutBuy, IsSelfMade,
 * IsSubcontract) are strings here, so values cannot move between the two by plain assignment.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    [EntityClass(LowerCaseKey = true)]
    public class ApiPtypeModel : BillEntityDto
    {
        /// <summary>
        /// TypeId and ParId are strings while PId is an int, so the two kinds of identifier are not
        /// interchangeable.
        /// </summary>
        public string TypeId { get; set; }
        public int PId { get; set; }
        public string Url { get; set; }
        public string ParId { get; set; }
        public int Level { get; set; }
        public int Sonmun { get; set; }
        public int SonCount { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Name { get; set; }
        public string Standard { get; set; }
        public string Type { get; set; }
        public int Usefullifeday { get; set; }
        public decimal RecPrice { get; set; }
        /// <summary>
        /// Deleted is a plain bool here, with no nullable state.
        /// </summary>
        public bool Deleted { get; set; }
        public string EntryCode { get; set; }
        public int CostingMethod { get; set; }
        public string PyCode { get; set; }
        public int Serialcount { get; set; }
        public int Validdays { get; set; }
        public int ShowOrder { get; set; }
        public int Bid { get; set; }
        public int PCID { get; set; }
        public int ITID { get; set; }
        public string ProducingArea { get; set; }
        public string Comment { get; set; }
        public decimal Volume { get; set; }
        public bool IsCombinationProduct { get; set; }
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// StopBuy is a string here, while BatchModifyDto takes StopBuy as an int that defaults to
        /// -1.
        /// </summary>
        public string StopBuy { get; set; }
        /// <summary>
        /// Both tax rates are nullable, so a missing rate (null) stays distinct from a rate of
        /// zero.
        /// </summary>
        public decimal? SaleTax { get; set; }
        public decimal? BuyTax { get; set; }
        public decimal Weight { get; set; }
        public string IfUseEntryCode { get; set; }
        public string IfUseGoodsNum { get; set; }
        public string StockTypeName { get; set; }
        public string GainName { get; set; }
        public string CostName { get; set; }
        public string WithPic { get; set; }
        public string WithFile { get; set; }
        public string IsService { get; set; }
        public decimal MinBuyQty { get; set; }
        /// <summary>
        /// Five buy-price slots and then ten sale-price slots follow; they carry no names beyond
        /// their number.
        /// </summary>
        public decimal PreBuyPrice1 { get; set; }
        public decimal PreBuyPrice2 { get; set; }
        public decimal PreBuyPrice3 { get; set; }
        public decimal PreBuyPrice4 { get; set; }
        public decimal PreBuyPrice5 { get; set; }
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
        public decimal RetailPrice { get; set; }
        public decimal TopSalePrice { get; set; }
        public decimal LowSalePrice { get; set; }
        public decimal TopBuyPrice { get; set; }
        public string StorageType { get; set; }
        public string UID { get; set; }
        /// <summary>
        /// BaseUnitId is a string here, whereas SavePtypeInput takes BaseUnitId as an int, so a
        /// value crossing between them needs converting.
        /// </summary>
        public string BaseUnitId { get; set; }
        public string BaseFullName { get; set; }
        public string BaseUserCode { get; set; }
        /// <summary>
        /// Each unit from here on is a name paired with a decimal rate (base, Fz, buy, sale, stock
        /// and three extra sale units), and buy, sale and stock also carry their own minimum
        /// quantity beside the top-level MinBuyQty.
        /// </summary>
        public decimal BaseUnitRate { get; set; }
        public string FzUnitName { get; set; }
        public decimal FzUnitRate { get; set; }
        public string BuyUnitName { get; set; }
        public decimal BuyUnitRate { get; set; }
        public decimal BuyMinBuyQty { get; set; }
        public string SaleUnitName { get; set; }
        public decimal SaleUnitRate { get; set; }
        public decimal SaleMinBuyQty { get; set; }
        public string StockUnitName { get; set; }
        public decimal StockUnitRate { get; set; }
        public decimal StockMinBuyQty { get; set; }
        public string SaleUnit1Name { get; set; }
        public decimal SaleUnit1Rate { get; set; }
        public string SaleUnit2Name { get; set; }
        public decimal SaleUnit2Rate { get; set; }
        public string SaleUnit3Name { get; set; }
        public decimal SaleUnit3Rate { get; set; }
        public string ItypeFullName { get; set; }
        public string PtypeCategoryFullName { get; set; }
        public int ItemTypeId { get; set; }
        public string ItemName { get; set; }
        public decimal BuyDefaultRate { get; set; }
        public decimal SaleDefaultRate { get; set; }
        public decimal Integral { get; set; }
        public decimal TuRnoverDays { get; set; }
        public string IsOutBuy { get; set; }
        /// <summary>
        /// BuyPeriod, ProductionPeriod and SubcontractPeriod are decimal here but int? in
        /// SavePtypeInput.
        /// </summary>
        public decimal BuyPeriod { get; set; }
        public string IsSelfMade { get; set; }
        public decimal ProductionPeriod { get; set; }
        public string IsSubcontract { get; set; }
        public decimal SubcontractPeriod { get; set; }
        public decimal SubcontractTax { get; set; }
        public int WorkBID { get; set; }
        public string WorkFullName { get; set; }
        public decimal SubcontractPrice { get; set; }
        public int WID { get; set; }
        public string WFullName { get; set; }
        /// <summary>
        /// DataVersion is a long, the same type as SavePtypeInput.DataVersion, so the value passes
        /// between them without conversion.
        /// </summary>
        public long DataVersion { get; set; }
    }
}
