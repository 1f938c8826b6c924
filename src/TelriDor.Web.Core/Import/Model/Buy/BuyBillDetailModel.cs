/*
 * Holds one detail row of an imported bill as a plain property bag with no behaviour of its own.
 * It keeps the text read from the row, the int IDs and flags that go with it, a per-row error and
 * result, and two sets of custom fields. Most values are kept as strings, dates included, so a
 * cell's content survives even when it cannot be parsed. Prices, totals and ratios are nullable
 * decimals, so an empty cell stays distinct from zero. The class is Serializable and implements
 * several shared interfaces, so other code can treat it both as a grid row and as an import model.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Import.Model;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Import.Model.Buy
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BuyBillDetailModel : GridRowDataEntity, IImportBaseModel, IBillDetailsIDAgreeOn<int>, IExcelUserDefineDetailsAgreeOn, IBillUserDefineDetailsAgreeOn
    {

        /// <summary>
        /// 存储商品对应的错误信息
        /// </summary>
        public string ErrMsg { get; set; }
        public string Result { get; set; }
        /// <summary>
        /// 此字段对应Excel中的从0开始的索引
        /// </summary>
        public int RowId { get; set; }
        public string MUnitInfo { get; set; }

        public string CustomerCode { get; set; }
        /// <summary>
        /// 对应表体辅助单位列
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }

        /// <summary>
        /// 表体自定义商品编码
        /// </summary>
        public string MunitCode { get; set; }


        #region 商品
        /// <summary>
        /// These are text fields for the item as given in the row; PBuserCodeId is a plain int, so
        /// an unassigned value reads 0 and cannot be told apart from an explicit 0.
        /// </summary>
        public string PBuserCode { get; set; }

        public string PBfullname { get; set; }

        public string PBstandard { get; set; }

        public string PBtype { get; set; }

        public int PBuserCodeId { get; set; }

        /// <summary>
        /// ProduceDate, ValidDate and ReachDate are strings, not DateTime, so an empty or malformed
        /// date still loads, and any parsing or checking has to happen where the value is used.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }

        public string ReachDate { get; set; }

        public string Serial { get; set; }



        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }

        /// <summary>
        /// Nullable, so a missing minimum stays null instead of turning into 0.
        /// </summary>
        public decimal? MinFloatQty { get; set; }

        public string GoodsNumber { get; set; }
        #endregion

        #region 暂存、仓位、商品、往来、备注

        public string PTypeInfo { get; set; }
        public string KTypeInfo { get; set; }

        public string CargoInfo { get; set; }
        public string ItemInfo { get; set; }


        /// <summary>
        /// Null in NFeeTotal or PriceInfo means no value was given, which differs from an explicit
        /// 0.
        /// </summary>
        public decimal? NFeeTotal { get; set; }
        public decimal? PriceInfo { get; set; }

        /// <summary>
        /// IsPQType, PQTypeInfo, PQType and PQRatio sit together as a flag, its text, an int code
        /// and a nullable ratio; when nothing is set, the int reads 0 and the ratio null.
        /// </summary>
        public bool IsPQType { get; set; }

        public string PQTypeInfo { get; set; }

        public int PQType { get; set; }
        public decimal? PQRatio { get; set; }

        public string State { get; set; }





        #endregion

        #region 自定义项
        /// <summary>
        /// Custom text fields 26–32, kept exactly as read.
        /// </summary>
        public string Ud26 { get; set; }
        public string Ud27 { get; set; }
        public string Ud28 { get; set; }
        public string Ud29 { get; set; }
        public string Ud30 { get; set; }
        public string Ud31 { get; set; }
        public string Ud32 { get; set; }
        #endregion

        #region 自定义数值项
        /// <summary>
        /// Although this region holds the numeric custom fields, Ud1–Ud25 are strings; the
        /// BillDIY_Ud properties below hold 16–25 as nullable decimals instead.
        /// </summary>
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
        #endregion

        /// <summary>
        /// SerialLength and IfSerial are ints, so both read 0 until something assigns them.
        /// </summary>
        public int SerialLength { get; set; }

        public int IfSerial { get; set; }

        public string PriceSource { get; set; }

        public bool IsBaseUnitID { get; set; }
        public string MUnit { get; set; }

        public string Unit { get; set; }

        public string MUnitMsg { get; set; }


        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        /// <summary>
        /// CargoID, ItemTypeID, ItemID, KID and PID are plain ints, so an unassigned one reads 0
        /// rather than null, unlike the nullable BillDIY IDs below.
        /// </summary>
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

        /// <summary>
        /// 参考成本
        /// </summary>
        public decimal ReferCostPrice { get; set; }
        public bool IfUseGoodsNum { get; set; }


        /// <summary>
        /// ID is an int while BillNumberID is a long, so BillNumberID can hold values beyond the
        /// int range.
        /// </summary>
        public int ID { get; set; }
        public long BillNumberID { get; set; }
        public int InOrOut { get; set; }
        /// <summary>
        /// Ud26–Ud31 are nullable ints here, Ud32 and Ud1–Ud15 are strings, Ud16–Ud25 are nullable
        /// decimals, and BillDIYFullname_Ud26–Ud31 hold text for 26–31; null marks a field left
        /// empty.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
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
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
    }
}
