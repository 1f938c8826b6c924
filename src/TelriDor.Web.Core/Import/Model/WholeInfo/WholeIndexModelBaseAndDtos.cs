/*
 * Plain property-bag classes for one family of bill imports, with no logic of their own: a shared
 * base header, custom-field sets, and two header/row DTO pairs. WholeIndexModelDto holds its rows
 * in Details as WholeBillModelDto and its custom fields as WholeUserDefineIndexDto.
 * WholeAskResponseIndexModelDto has the same header-and-rows shape, with its own row and
 * custom-field types, min/max totals and a start/end date range. Every member is a mutable
 * auto-property, so whatever fills an object decides which members are set. Nullable members stay
 * null when nothing assigns them, while int, long and bool members read 0 or false.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    /// <summary>
    /// Custom-field set whose members all carry an _In suffix. Slots 1–15 are text and 16–25 are
    /// decimal?. Slots 26–30 exist only as Fullname text, and slot 32 follows slot 30. InOrOut is a
    /// plain int, so it reads 0 until assigned.
    /// </summary>
    public class WholeUserDefineIndex_In
    {
        public string BillDIY_Ud1_In { get; set; }
        public string BillDIY_Ud2_In { get; set; }
        public string BillDIY_Ud3_In { get; set; }
        public string BillDIY_Ud4_In { get; set; }
        public string BillDIY_Ud5_In { get; set; }
        public string BillDIY_Ud6_In { get; set; }
        public string BillDIY_Ud7_In { get; set; }
        public string BillDIY_Ud8_In { get; set; }
        public string BillDIY_Ud9_In { get; set; }
        public string BillDIY_Ud10_In { get; set; }
        public string BillDIY_Ud11_In { get; set; }
        public string BillDIY_Ud12_In { get; set; }
        public string BillDIY_Ud13_In { get; set; }
        public string BillDIY_Ud14_In { get; set; }
        public string BillDIY_Ud15_In { get; set; }
        /// <summary>
        /// From slot 16 through 25 the type changes to decimal?, the same numeric type both Dto
        /// custom-field classes below use for these slots.
        /// </summary>
        public decimal? BillDIY_Ud16_In { get; set; }
        public decimal? BillDIY_Ud17_In { get; set; }
        public decimal? BillDIY_Ud18_In { get; set; }
        public decimal? BillDIY_Ud19_In { get; set; }
        public decimal? BillDIY_Ud20_In { get; set; }
        public decimal? BillDIY_Ud21_In { get; set; }
        public decimal? BillDIY_Ud22_In { get; set; }
        public decimal? BillDIY_Ud23_In { get; set; }
        public decimal? BillDIY_Ud24_In { get; set; }
        public decimal? BillDIY_Ud25_In { get; set; }
        /// <summary>
        /// Slots 26–30 are carried here only as Fullname strings, while WholeUserDefineIndexDto
        /// keeps both an int? value and a Fullname string for the same slots.
        /// </summary>
        public string BillDIYFullname_Ud26_In { get; set; }
        public string BillDIYFullname_Ud27_In { get; set; }
        public string BillDIYFullname_Ud28_In { get; set; }
        public string BillDIYFullname_Ud29_In { get; set; }
        public string BillDIYFullname_Ud30_In { get; set; }
        /// <summary>
        /// Numbering jumps from 30 to 32, and none of the three custom-field classes in this file
        /// declares a slot 31.
        /// </summary>
        public string BillDIY_Ud32_In { get; set; }
        public int InOrOut { get; set; }
    }
    /// <summary>
    /// Shared header for the Expense, Gather and Other import models, which derive from it and add
    /// their own ids and row lists. BillDate and ReachDate are kept as raw strings, and each
    /// related record is held as *Info text. No parsing or lookup happens in this class.
    /// </summary>
    public class WholeIndexModelBase : WholeUserDefineIndex
    {
        public string ErrMsg { get; set; }
        /// <summary>
        /// ErrNum is int? and ErrMsg a string, so a header with no recorded error has both null
        /// rather than 0 or empty.
        /// </summary>
        public int? ErrNum { get; set; }
        /// <summary>
        /// BillNumberID is the only long in these header models and reads 0 until assigned.
        /// </summary>
        public long BillNumberID { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public string DealBtypeInfo { get; set; }
        public string BtypeInfo { get; set; }
        public string EtypeInfo { get; set; }
        public string DtypeInfo { get; set; }
        public string KtypeInfo { get; set; }
        public string CtypeInfo { get; set; }
        public decimal? RateExc { get; set; }
        public string ReachDate { get; set; }
        public int? AlertDay { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
    }
    /// <summary>
    /// Header DTO that keeps numeric ids (BID, EID, KID, DealBID, DID, CID) and the matching *Info
    /// text side by side. BID and DetailNum are non-nullable and read 0 when unset, while the other
    /// ids are int? and read null.
    /// </summary>
    public class WholeIndexModelDto
    {
        public int DetailNum { get; set; }
        public int BID { get; set; }
        public int? EID { get; set; }
        public int? KID { get; set; }
        public int? DealBID { get; set; }
        public int? DID { get; set; }
        public int? CID { get; set; }
        public string DealBtypeInfo { get; set; }
        public string BtypeInfo { get; set; }
        public string EtypeInfo { get; set; }
        public string DtypeInfo { get; set; }
        public string KtypeInfo { get; set; }
        public string CtypeInfo { get; set; }
        public decimal? RateExc { get; set; }
        public decimal? Rate { get; set; }
        public int? IsStandardMoney { get; set; }
        public int? calcType { get; set; }
        public decimal? Discount { get; set; }
        public decimal? Tax { get; set; }
        public string ErrMsg { get; set; }
        public int? ErrNum { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public string ReachDate { get; set; }
        public int? AlertDay { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public int BillType { get; set; }
        public decimal? NPreferenceMoney { get; set; }
        public decimal? PreferenceMoney { get; set; }
        /// <summary>
        /// Details and the custom-field collections have no initializer, so they are null until
        /// assigned, unlike the row-list fields of the Expense, Gather and Other models, which
        /// start as empty lists.
        /// </summary>
        public List<WholeBillModelDto> Details { get; set; }
        public WholeUserDefineIndexDto UserDefineIndex { get; set; }
        public List<WholeUserDefineIndexDto> UserDefineDetail { get; set; }
        public List<WholeImportAccount> MultAType { get; set; }
        public List<WholeFeeShare> FeeSharelist { get; set; }
        /// <summary>
        /// IfMulAccount defaults to false and MultAType is a separate list that starts null; this
        /// class does not tie the flag to the list contents.
        /// </summary>
        public bool IfMulAccount { get; set; }
        public int? AID { get; set; }
        public decimal? TotalMoney { get; set; }
        public decimal? NTotalMoney { get; set; }
        public decimal? TotalQty { get; set; }
        public decimal? Deposit { get; set; }
        public decimal? NDeposit { get; set; }
        /// <summary>
        /// RequestDate and SuggestOrderDate are strings on this header but DateTime? on
        /// WholeBillModelDto, so copying them between header and rows needs a conversion.
        /// </summary>
        public string RequestDate { get; set; }
        public string SuggestOrderDate { get; set; }
    }
    /// <summary>
    /// Row DTO held in WholeIndexModelDto.Details, extending GridRowDataEntity with import-specific
    /// members.
    /// </summary>
    public class WholeBillModelDto:TelriDor.Web.Core.NumericCalculator.GridRowDataEntity
    {
        /// <summary>
        /// Serial starts as an empty string, so a row built without setting it reads "" rather than
        /// null, unlike Serial on WholeAskResponseBillModelDto.
        /// </summary>
        public string Serial { get; set; } = "";
        /// <summary>
        /// ErrMsg and ErrorMsg are two distinct members, so setting one leaves the other unchanged.
        /// </summary>
        public string ErrMsg { get; set; }
        public int? PID { get; set; }
        public int? KID { get; set; }
        public int? CargoID { get; set; }
        public int? ItemID { get; set; }
        public string KtypeInfo { get; set; }
        public string CargoInfo { get; set; }
        public string PtypeInfo { get; set; }
        public string ItemInfo { get; set; }
        public string UnitInfo { get; set; }
        public int? IsBaseUnitID { get; set; }
        public string ErrorMsg { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal? DiscountExc { get; set; }
        public decimal? TaxExc { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// BoomType (string) and BomType (int?) are separate members with no link between them in
        /// this class.
        /// </summary>
        public string BoomType { get; set; }
        public int? BomType { get; set; }
        /// <summary>
        /// IsbasicUnit is a non-nullable int that reads 0 when unset, while IsBaseUnitID is int?;
        /// the two are independent.
        /// </summary>
        public int IsbasicUnit { get; set; }
        public string ReachDate { get; set; }
        /// <summary>
        /// AlertDay is decimal? on rows but int? on the headers in this file.
        /// </summary>
        public decimal? AlertDay { get; set; }
        public decimal? PriceInfo { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public string Remarks { get; set; }
        public decimal? ReferCostPrice { get; set; }
        public decimal? GoodsCostPrice { get; set; }
        public int CostingMethod { get; set; }
        public bool IsService { get; set; }
        public decimal? NTotalFee { get; set; }
        public int? PBUsercodeID { get; set; }
        public int ItemTypeID { get; set; }
        /// <summary>
        /// RequestDate and SuggestOrderDate are DateTime? here, while ProduceDate, ValidDate and
        /// ReachDate on the same row stay strings.
        /// </summary>
        public DateTime? RequestDate { get; set; }
        public string DealBtypeInfo { get; set; }
        public int? DealBID { get; set; }
        public DateTime? SuggestOrderDate { get; set; }
        public string IsgiftInfo { get; set; }
        /// <summary>
        /// PQType and PQPtype are non-nullable and read 0 when unset, while PQRatio and
        /// PQPtypeValue are decimal? and stay null; the PQ*Info strings sit alongside them.
        /// </summary>
        public int PQType { get; set; }
        public string PQTypeInfo { get; set; }
        public string PQRatioInfo { get; set; }
        public decimal? PQRatio { get; set; }
        public int PQPtype { get; set; }
        public decimal? PQPtypeValue { get; set; }
    }
    /// <summary>
    /// Custom-field set without the _In suffix. Unlike WholeUserDefineIndex_In, slots 26–30 carry
    /// both an int? value and a Fullname string, and InOrOut again reads 0 until assigned.
    /// </summary>
    public class WholeUserDefineIndexDto
    {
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
        /// Slots 26–30 are int? here but decimal? on the Expense, Gather and Other bill rows, so
        /// copying them across needs a conversion.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public string BillDIY_Ud32 { get; set; }
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public int InOrOut { get; set; }
    }
    /// <summary>
    /// Header DTO shaped like WholeIndexModelDto but without KID, RateExc, IsStandardMoney,
    /// IfMulAccount, AID or MultAType. It adds min/max totals and quantities, with N-prefixed and
    /// plain money fields, plus a StartDate/EndDate range typed DateTime?.
    /// </summary>
    public class WholeAskResponseIndexModelDto
    {
        public int DetailNum { get; set; }
        public int BID { get; set; }
        public int? EID { get; set; }
        public int? DealBID { get; set; }
        public int? DID { get; set; }
        public int? CID { get; set; }
        public string DealBtypeInfo { get; set; }
        public string BtypeInfo { get; set; }
        public string EtypeInfo { get; set; }
        public string DtypeInfo { get; set; }
        public decimal? Rate { get; set; }
        public int? calcType { get; set; }
        public decimal? Discount { get; set; }
        public decimal? Tax { get; set; }
        public string ErrMsg { get; set; }
        public int? ErrNum { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public string ReachDate { get; set; }
        public decimal? NMaxTotal { get; set; }
        public decimal? NMinTotal { get; set; }
        public decimal? MaxTotal { get; set; }
        public decimal? MinTotal { get; set; }
        public decimal? MinTotalQty { get; set; }
        public decimal? MaxTotalQty { get; set; }
        public decimal? NPreferenceMoney { get; set; }
        public decimal? PreferenceMoney { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int? AlertDay { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public int BillType { get; set; }
        /// <summary>
        /// ARType starts as an empty string, so it reads "" rather than null unless something
        /// assigns null.
        /// </summary>
        public string ARType { get; set; } = "";
        /// <summary>
        /// Details, UserDefineIndex, UserDefineDetail and FeeSharelist have no initializer and are
        /// null until assigned.
        /// </summary>
        public List<WholeAskResponseBillModelDto> Details { get; set; }
        public WholeAskResponseUserDefineIndexDto UserDefineIndex { get; set; }
        public List<WholeAskResponseUserDefineIndexDto> UserDefineDetail { get; set; }
        public List<WholeFeeShare> FeeSharelist { get; set; }
        public decimal? TotalMoney { get; set; }
        public decimal? NTotalMoney { get; set; }
        public decimal? TotalQty { get; set; }
        public decimal? Deposit { get; set; }
        public decimal? NDeposit { get; set; }
    }
    /// <summary>
    /// Row DTO held in WholeAskResponseIndexModelDto.Details, also extending GridRowDataEntity.
    /// Unlike WholeBillModelDto, its Serial has no initializer and is null until set, and it adds
    /// __RowIndex plus a StartDate/EndDate pair.
    /// </summary>
    public class WholeAskResponseBillModelDto : TelriDor.Web.Core.NumericCalculator.GridRowDataEntity
    {
        public string ErrMsg { get; set; }
        public int? PID { get; set; }
        public int? ItemID { get; set; }
        public string PtypeInfo { get; set; }
        public string ItemInfo { get; set; }
        /// <summary>
        /// __RowIndex is a non-nullable int, so every row reads 0 until something assigns it.
        /// </summary>
        public int __RowIndex { get; set; }
        public int? IsBaseUnitID { get; set; }
        public string ErrorMsg { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string GoodsNumber { get; set; }
        public int IsbasicUnit { get; set; }
        public string ReachDate { get; set; }
        public decimal? AlertDay { get; set; }
        public decimal? PriceInfo { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public string Remarks { get; set; }
        public decimal? ReferCostPrice { get; set; }
        public decimal? GoodsCostPrice { get; set; }
        public int CostingMethod { get; set; }
        public bool IsService { get; set; }
        public decimal? NTotalFee { get; set; }
        public int? PBUsercodeID { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
    /// <summary>
    /// Custom-field set for WholeAskResponseIndexModelDto, with the same slots and types as
    /// WholeUserDefineIndexDto but without the Fullname strings and without InOrOut.
    /// </summary>
    public class WholeAskResponseUserDefineIndexDto
    {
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
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public string BillDIY_Ud32 { get; set; }
    }
}
