/*
 * Holds one row of an other-in bill detail grid as a mutable set of auto-properties on top of
 * GridRowDataEntity, with no methods or logic of its own. It has the same members as
 * BuyRequestDetailModel, minus Prepricemodel, the DealB members, RequestDate and SuggestOrderDate,
 * and adds ProduceDate and ValidDate. Since nothing is computed or checked, property order of
 * assignment does not matter, and unset members keep CLR defaults: null for references and
 * nullable numbers, 0 for numbers, false for bools.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Extensions;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.Import.Model;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Other
{
    /// <summary>
    /// [Serializable] pulls every backing field into a serialized row, including the
    /// CustomAssistantUnits list. Any list instance put there has to be serializable when that path
    /// is used.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class OtherInBillDetailModel : GridRowDataEntity, IImportBaseModel, IBillDetailsIDAgreeOn<int>, IExcelUserDefineDetailsAgreeOn
    {
        public string ErrMsg { get; set; }
        public string Result { get; set; }
        public int RowId { get; set; }
        public string MUnitInfo { get; set; }
        /// <summary>
        /// Nullable GoodsCostPrice can distinguish "not supplied" from zero. The non-nullable
        /// CostPrice next to it reads 0 in both cases.
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }
        public decimal CostPrice { get; set; }
        /// <summary>
        /// Null until assigned; the class never creates it, so code adding units must supply a list
        /// first.
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }
        public string ConverSionreLationShip { get; set; }
        public string CustomerCode { get; set; }
        public string PBuserCode { get; set; }
        /// <summary>
        /// PBuserCodeId is an int, so an unset value reads 0, whereas the PB text fields around it
        /// read null.
        /// </summary>
        public int PBuserCodeId { get; set; }
        public string PBfullname { get; set; }
        public string PBstandard { get; set; }
        public string PBtype { get; set; }
        public string MunitCode { get; set; }
        /// <summary>
        /// ProduceDate, ValidDate and ReachDate are kept as raw strings. No parsing or check that
        /// one date falls before another happens here.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string ReachDate { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public string GoodsNumber { get; set; }
        public string PTypeInfo { get; set; }
        public string KTypeInfo { get; set; }
        public string CargoInfo { get; set; }
        public string ItemInfo { get; set; }
        /// <summary>
        /// PriceInfo is decimal? and null when no price was given, unlike the plain decimal
        /// ReferCostPrice.
        /// </summary>
        public decimal? PriceInfo { get; set; }
        public string State { get; set; }
        /// <summary>
        /// All 32 Ud members are strings, with Ud26 to Ud32 declared first. Their BillDIY_
        /// namesakes below are typed differently per number range.
        /// </summary>
        public string Ud26 { get; set; }
        public string Ud27 { get; set; }
        public string Ud28 { get; set; }
        public string Ud29 { get; set; }
        public string Ud30 { get; set; }
        public string Ud31 { get; set; }
        public string Ud32 { get; set; }
        public string Ud1 { get; set; }
        public string Ud2 { get; set; }
        public string Ud3 { get; set; }
        public string Ud4 { get; set; }
        public string Ud5 { get; set; }
        public string Ud6 { get; set; }
        public string Ud7 { get; set; }
        public string Ud8 { get; set; }
        public string Ud9 { get; set; }
        public string Ud10 { get; set; }
        public string Ud11 { get; set; }
        public string Ud12 { get; set; }
        public string Ud13 { get; set; }
        public string Ud14 { get; set; }
        public string Ud15 { get; set; }
        public string Ud16 { get; set; }
        public string Ud17 { get; set; }
        public string Ud18 { get; set; }
        public string Ud19 { get; set; }
        public string Ud20 { get; set; }
        public string Ud21 { get; set; }
        public string Ud22 { get; set; }
        public string Ud23 { get; set; }
        public string Ud24 { get; set; }
        public string Ud25 { get; set; }
        /// <summary>
        /// SerialLength and IfSerial are ints defaulting to 0. This class does not relate
        /// SerialLength to the Serial string.
        /// </summary>
        public int SerialLength { get; set; }
        public int IfSerial { get; set; }
        public string PriceSource { get; set; }
        /// <summary>
        /// IsBaseUnitID is a bool despite the ID suffix and starts false.
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        public string MUnit { get; set; }
        public string Unit { get; set; }
        public string MUnitMsg { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        public int CargoID { get; set; }
        public string CargoFullName { get; set; }
        public int ItemTypeID { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public int KID { get; set; }
        public string KFullName { get; set; }
        public string Remarks { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public bool IsService { get; set; }
        public decimal ReferCostPrice { get; set; }
        public bool IfUseGoodsNum { get; set; }
        /// <summary>
        /// ID is an int while BillNumberID is a long; the class keeps them independent.
        /// </summary>
        public int ID { get; set; }
        public long BillNumberID { get; set; }
        public int InOrOut { get; set; }
        /// <summary>
        /// BillDIY_Ud26 to BillDIY_Ud31 are int?, each matched by a BillDIYFullname_ string with
        /// the same number. Null stands apart from 0.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
        /// <summary>
        /// BillDIY_Ud32 and BillDIY_Ud1 to BillDIY_Ud15 are strings like their Ud counterparts.
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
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
        /// BillDIY_Ud16 to BillDIY_Ud25 are decimal?, null when absent. With the int? and string
        /// groups, they give each number from 1 to 32 exactly one typed slot.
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
    }
}
