/*
 * Holds one detail row of an imported buy-back bill as a flat set of auto-properties with no logic
 * of its own. Strings start as null, ints and bools as 0 and false, and nullable numbers as null.
 * A reader can therefore tell an unset nullable value from zero, but cannot do the same for an
 * unset int. Values enter only through the public setters. The class does no parsing, conversion
 * or checking, so dates, codes and user-defined values hold exactly what was assigned.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Import.Model;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Import.Model.BuyBack
{
    /// <summary>
    /// Because the class is [Serializable], binary serialization covers every field. That includes
    /// the Assistant items in CustomAssistantUnits, which must themselves be serializable for a row
    /// to serialize.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BuyBackDetailModel : GridRowDataEntity, IImportBaseModel, IModel, IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>, IAgreeOn, IExcelUserDefineDetailsAgreeOn, IBillUserDefineDetailsAgreeOn, IBillUserDefineAgreeOn, IBillUserDefineStringAgreeOn, IBillUserDefineNumberAgreeOn, IBillUserDefineBaseSelectorAgreeOn
    {
        #region 采购退货单号附加

        /// <summary>
        /// This is a long, unlike the int ID and RowId below, so a bill number identifier beyond
        /// the int range still fits.
        /// </summary>
        public long BillNumberID { get; set; }
        #endregion

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; }

        #region Sale.BillDetails

        /// <summary>
        /// Defaults to 0, like RowId, so a row that was never given an ID cannot be told apart from
        /// one whose ID really is 0.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 商品信息
        /// </summary>
        public string MUnitInfo { get; set; }

        public string Result { get; set; }

        public int RowId { get; set; }

        public string CustomerCode { get; set; }

        /// <summary>
        /// Has no initializer, so the list is null until a caller assigns one; adding assistant
        /// units needs the list to be created first.
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { set; get; }

        public string MunitCode { get; set; }

        public string PBuserCode { get; set; }

        /// <summary>
        /// Integer companion of the PBuserCode text above. Neither setter touches the other, so the
        /// two change only when each is assigned.
        /// </summary>
        public int PBuserCodeId { get; set; }

        #region Basis.Paybill

        public string PBfullname { get; set; }

        public string PBstandard { get; set; }

        public string PBtype { get; set; }
        #endregion

        /// <summary>
        /// ProduceDate, ValidDate and ReachDate are plain strings, so no date format is enforced
        /// and empty or malformed text is stored as given.
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// Nullable, so null marks a missing cost price, whereas ReferCostPrice further down is
        /// non-nullable and reads 0 when unset.
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }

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
        /// NFeeTotal and PriceInfo are nullable decimals, so an absent value stays null instead of
        /// becoming 0.
        /// </summary>
        public decimal? NFeeTotal { get; set; }

        public decimal? PriceInfo { get; set; }

        public string State { get; set; }

        /// <summary>
        /// 商管自定义项26
        /// </summary>
        public string Ud26 { get; set; }

        /// <summary>
        /// 商管自定义项27
        /// </summary>
        public string Ud27 { get; set; }

        /// <summary>
        /// 商管自定义项28
        /// </summary>
        public string Ud28 { get; set; }

        /// <summary>
        /// 商管自定义项29
        /// </summary>
        public string Ud29 { get; set; }

        /// <summary>
        /// 商管自定义项30
        /// </summary>
        public string Ud30 { get; set; }

        /// <summary>
        /// 商管自定义项31
        /// </summary>
        public string Ud31 { get; set; }

        /// <summary>
        /// 商管自定义项32
        /// </summary>
        public string Ud32 { get; set; }

        /// <summary>
        /// Ud1 to Ud25, like Ud26 to Ud32 above, are all strings, so every value in these slots is
        /// held as text. The BillDIY_ block below instead gives some slots int? or decimal? types.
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

        #region Packet.PPackPacketDetail

        /// <summary>
        /// SerialLength and IfSerial both default to 0. IfSerial is an int rather than a bool, so
        /// it can hold values other than 0 and 1.
        /// </summary>
        public int SerialLength { get; set; }

        public int IfSerial { get; set; }
        public string PriceSource { get; set; }
        #endregion

        #region Common.VGoodsAssi

        public bool IsBaseUnitID { get; set; }

        public string MUnit { get; set; }

        public string Unit { get; set; }

        public string MUnitMsg { get; set; }

        public string FloatUnitMsg { get; set; }

        public string FloatUnit { get; set; }

        #endregion

        #region Basis.Cargo

        /// <summary>
        /// 商品ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 商品全称
        /// </summary>
        public string CargoFullName { get; set; }

        #endregion

        #region Basis.ItemType 货物类别  FxItemtypeInf  itemTypeID

        public int ItemTypeID { set; get; }
        #endregion

        /// <summary>
        /// 项目ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 批号ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 批号名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 细单备注
        /// </summary>
        public string Remarks { get; set; }



        /// <summary>
        /// 货位ID
        /// </summary>
        public int PID { get; set; }

        public int CostingMethod { get; set; }

        #region Basis.User

        public string UserCode { get; set; }

        public string FullName { get; set; }
        #endregion

        /// <summary>
        /// 是否服务
        /// </summary>
        public bool IsService { set; get; }

        /// <summary>
        /// 参考成本价
        /// </summary>
        public decimal ReferCostPrice { set; get; }

        /// <summary>
        /// Defaults to false. GoodsNumber above is stored whatever this flag says, since no
        /// property here reads another.
        /// </summary>
        public bool IfUseGoodsNum { set; get; }

        #endregion



        #region 自定义单据明细模块

        /// <summary>
        /// Defaults to 0, and nothing in this class sets it, so a row carries whatever value its
        /// creator assigns.
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// BillDIY_Ud26 to BillDIY_Ud31 are nullable ints. Each is matched by number with a
        /// BillDIYFullname_ string at the end of this region, so a slot can hold both a number and
        /// a text.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }

        public int? BillDIY_Ud27 { get; set; }

        public int? BillDIY_Ud28 { get; set; }

        public int? BillDIY_Ud29 { get; set; }

        public int? BillDIY_Ud30 { get; set; }

        public int? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// Slot 32 leaves the int pattern of 26 to 31 and, like slots 1 to 15, is kept as text.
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
        /// BillDIY_Ud16 to BillDIY_Ud25 are nullable decimals, so null, not 0, marks an unfilled
        /// numeric slot.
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
        /// Only slots 26 to 31 have a Fullname partner. Setting BillDIY_Ud26 does not fill
        /// BillDIYFullname_Ud26, so each of the pair must be assigned on its own.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }

        public string BillDIYFullname_Ud27 { get; set; }

        public string BillDIYFullname_Ud28 { get; set; }

        public string BillDIYFullname_Ud29 { get; set; }

        public string BillDIYFullname_Ud30 { get; set; }

        public string BillDIYFullname_Ud31 { get; set; }


        #endregion
    }
}
