/*
 * Holds one row of a buy-request detail grid as a mutable bag of auto-properties; the class
 * derives from GridRowDataEntity and declares no methods, constructors or computed members.
 * Nothing here validates or derives values, and no property depends on another, so callers may
 * fill members in any order. Members left unset keep CLR defaults: null for strings, the list, the
 * DTO and nullable numbers; 0 for int, long and decimal; false for bool. Compared with
 * OtherInBillDetailModel and StockCheckDetailModel, it adds Prepricemodel, the DealB members,
 * RequestDate and SuggestOrderDate, and lacks ProduceDate and ValidDate.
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

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Buy
{
    /// <summary>
    /// Because the class is marked [Serializable], a serialized row takes in every backing field,
    /// including CustomAssistantUnits and Prepricemodel. Whatever objects are stored in those two
    /// must therefore be serializable too on that path.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BuyRequestDetailModel : GridRowDataEntity, IImportBaseModel, IBillDetailsIDAgreeOn<int>, IExcelUserDefineDetailsAgreeOn
    {
        public string ErrMsg { get; set; } // 错误提示
        public string Result { get; set; } // 导入结果
        public int RowId { get; set; } // 行ID

        public string MUnitInfo { get; set; }
        /// <summary>
        /// GoodsCostPrice is nullable while CostPrice is not. Null here can mark a price that was
        /// never supplied, whereas an unset CostPrice simply reads 0 and cannot be told apart from
        /// a real zero.
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }
        /// <summary>成本价</summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// Starts out null; nothing in this class creates the list, so code that adds assistant
        /// units has to assign a list first.
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }
        /// <summary>
        /// This is the only member typed PrePriceDto, and it exists in this buy-side model alone;
        /// the two models in the Other namespace have no counterpart.
        /// </summary>
        public PrePriceDto Prepricemodel { get; set; }
        public string ConverSionreLationShip { get; set; }
        public string CustomerCode { get; set; }
        public string PBuserCode { get; set; }
        /// <summary>
        /// PBuserCodeId is a plain int beside the text fields PBuserCode, PBfullname, PBstandard
        /// and PBtype, so a row where it was never set reads 0 rather than null.
        /// </summary>
        public int PBuserCodeId { get; set; }
        public string PBfullname { get; set; }
        public string PBstandard { get; set; }
        public string PBtype { get; set; }

        /// <summary>
        /// DealBID, DealBname and DealBInfo appear only in this model; DealBID defaults to 0 when
        /// not assigned.
        /// </summary>
        public int DealBID { get; set; }

        public string DealBname { get; set; }

        public string MunitCode { get; set; }
        /// <summary>
        /// ReachDate, RequestDate and SuggestOrderDate are plain strings. The class neither parses
        /// nor checks them, so any format or ordering rule between the dates rests with whoever
        /// fills or reads the row.
        /// </summary>
        public string ReachDate { get; set; }
        public string RequestDate { get; set; }
        public string SuggestOrderDate { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public string GoodsNumber { get; set; }
        public string PTypeInfo { get; set; }
        public string KTypeInfo { get; set; }
        public string CargoInfo { get; set; }
        public string ItemInfo { get; set; }
        public string DealBInfo { get; set; }
        /// <summary>
        /// PriceInfo is decimal? and stays null when no value is given, unlike the non-nullable
        /// ReferCostPrice further down, which reads 0.
        /// </summary>
        public decimal? PriceInfo { get; set; }
        public string State { get; set; }
        /// <summary>
        /// Ud26 to Ud32 are declared ahead of Ud1 to Ud25. All 32 are strings, whereas their
        /// BillDIY_ namesakes below take different types by number range.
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
        /// SerialLength and IfSerial are ints that read 0 when unset. Nothing here ties
        /// SerialLength to the length of the Serial text.
        /// </summary>
        public int SerialLength { get; set; }
        public int IfSerial { get; set; }
        public string PriceSource { get; set; }
        /// <summary>
        /// IsBaseUnitID holds a bool flag, not an id value, and defaults to false.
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
        /// ID is an int and BillNumberID is a long; nothing in this class copies or checks one
        /// against the other.
        /// </summary>
        public int ID { get; set; }
        public long BillNumberID { get; set; }
        public int InOrOut { get; set; }

        /// <summary>
        /// BillDIY_Ud26 to BillDIY_Ud31 are int?, and each pairs with the BillDIYFullname_ string
        /// of the same number below. Null means no value, which is distinct from 0.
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
        /// BillDIY_Ud32 and BillDIY_Ud1 to BillDIY_Ud15 remain strings, the same type as their Ud
        /// counterparts.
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
        /// BillDIY_Ud16 to BillDIY_Ud25 are decimal? and null when absent. Together with the int?
        /// and string groups above, they cover each number from 1 to 32 exactly once.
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
