/*
 * Defines the row models for packet imports: one class for outgoing detail rows, one for incoming
 * rows, and a container holding a list of each. The two row classes share most of their shape:
 * identifiers, unit and goods text, and the user-defined Ud and BillDIY slots. They differ in
 * their cost fields. Outgoing rows carry nullable GoodsCostPrice and CostPrice, while incoming
 * rows carry non-nullable CostPrice and CostTotal plus a static DetailInOrOut. The container
 * starts with both lists empty rather than null, and no class here parses or checks values.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Import.Model;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Core.Import.Model.Packet
{
    #region 出套管理明细表格
    /// <summary>
    /// 出套 - 明细
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class PacketOutDetailModel : GridRowDataEntity, IImportBaseModel, IModel, IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>, IAgreeOn, IExcelUserDefineDetailsAgreeOn, IBillUserDefineDetailsAgreeOn, IBillUserDefineAgreeOn, IBillUserDefineStringAgreeOn, IBillUserDefineNumberAgreeOn, IBillUserDefineBaseSelectorAgreeOn
    {
        #region 出套管理单号附加
        /// <summary>
        /// 出套明细单号ID
        /// </summary>
        public long BillNumberID { get; set; }
        #endregion

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; }

        #region Sale.BillDetails

        /// <summary>
        /// ID and RowId are ints that read 0 when unset, while BillNumberID above is a long. An
        /// unset row ID therefore looks the same as a real 0.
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
        /// Left null until assigned, because the class never creates this list. Since the type is
        /// [Serializable], its Assistant items must be serializable for binary serialization of the
        /// row to succeed.
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { set; get; }
        
        public string MunitCode { get; set; }

        public string PBuserCode { get; set; }

        /// <summary>
        /// Kept separately from PBuserCode, and neither setter updates the other.
        /// </summary>
        public int PBuserCodeId { get; set; }

        #endregion

        /// <summary>
        /// PBfullname, PBstandard and PBtype appear only in outgoing rows; PacketInDetailModel has
        /// no such properties, so shared handling of both row types cannot use them for incoming
        /// rows.
        /// </summary>
        public string PBfullname { get; set; }

        public string PBstandard { get; set; }

        public string PBtype { get; set; }

        /// <summary>
        /// Dates are stored as raw strings with no format check, so empty or malformed text passes
        /// through unchanged.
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
        /// These are nullable decimals, so null stands for an absent fee total or price and stays
        /// distinct from an explicit 0.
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
        /// Ud1 to Ud25, like Ud26 to Ud32 above, are plain strings. This differs from the BillDIY_
        /// block below, where some slots are int? or decimal?.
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

        public int SerialLength { get; set; }

        /// <summary>
        /// IfSerial is an int defaulting to 0, not a bool, so it can hold values other than 0 and
        /// 1.
        /// </summary>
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
        /// GoodsCostPrice and CostPrice are nullable here, but PacketInDetailModel declares
        /// CostPrice as a plain decimal. Assigning an outgoing CostPrice to an incoming one
        /// therefore needs an explicit conversion, and calling .Value on null throws
        /// InvalidOperationException.
        /// </summary>
        public decimal? GoodsCostPrice { set; get; }

        /// <summary>
        /// Defaults to null, unlike ReferCostPrice just above, which is non-nullable and reads 0
        /// when unset.
        /// </summary>
        public decimal? CostPrice { set; get; }

        /// <summary>
        /// Defaults to false. GoodsNumber is stored whether or not this flag is set.
        /// </summary>
        public bool IfUseGoodsNum { set; get; }



        #region 自定义单据明细模块

        /// <summary>
        /// Instance value defaulting to 0; nothing in this class sets it for outgoing rows.
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// Slots 26 to 31 are nullable ints, each matched by number with a BillDIYFullname_ string
        /// at the end of this region. The number and the text are separate properties and must be
        /// set independently.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }

        public int? BillDIY_Ud27 { get; set; }

        public int? BillDIY_Ud28 { get; set; }

        public int? BillDIY_Ud29 { get; set; }

        public int? BillDIY_Ud30 { get; set; }

        public int? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// Slot 32 and slots 1 to 15 are text.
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
        /// Slots 16 to 25 are nullable decimals, so an unfilled numeric slot stays null rather than
        /// 0.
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
        /// Fullname partners exist only for slots 26 to 31.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }

        public string BillDIYFullname_Ud27 { get; set; }

        public string BillDIYFullname_Ud28 { get; set; }

        public string BillDIYFullname_Ud29 { get; set; }

        public string BillDIYFullname_Ud30 { get; set; }

        public string BillDIYFullname_Ud31 { get; set; }


        #endregion
    }
    #endregion

    #region 进套管理明细表格
    /// <summary>
    /// Incoming-row counterpart of PacketOutDetailModel, with the same attributes and mostly the
    /// same properties. It adds non-nullable CostPrice and CostTotal and drops GoodsCostPrice and
    /// the PB text fields. Its DetailInOrOut is static, so it is one value shared by every instance
    /// in the process and stays 1 unless reassigned. Binary serialization of a row does not carry
    /// it, and nothing here copies it into the instance InOrOut.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class PacketInDetailModel : GridRowDataEntity, IImportBaseModel, IModel, IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>, IAgreeOn, IExcelUserDefineDetailsAgreeOn, IBillUserDefineDetailsAgreeOn, IBillUserDefineAgreeOn, IBillUserDefineStringAgreeOn, IBillUserDefineNumberAgreeOn, IBillUserDefineBaseSelectorAgreeOn
    {

        #region 入套管理单号附加
        /// <summary>
        /// 入套明细单号ID
        /// </summary>
        public long BillNumberID { get; set; }
        #endregion

        /// <summary>
        /// 入库数据类型
        /// </summary>
        public static int DetailInOrOut { get; set; } = 1;

        
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; }

        #region Sale.BillDetails

        /// <summary>
        /// ID and RowId read 0 when unset, while BillNumberID is a long.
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
        /// Null until a caller assigns a list, because no constructor creates it.
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { set; get; }

        public string MunitCode { get; set; }

        public string PBuserCode { get; set; }

        public int PBuserCodeId { get; set; }

        /// <summary>
        /// CostPrice and CostTotal are non-nullable, so an absent cost reads 0 and cannot be told
        /// from a real zero. Nothing derives CostTotal from CostPrice: setting CostPrice to 2.5
        /// leaves CostTotal at 0 until it is assigned.
        /// </summary>
        public decimal CostPrice { get; set; }

        public decimal CostTotal { get; set; }

        #endregion



        /// <summary>
        /// Dates are plain strings with no format check.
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
        /// Nullable, so a missing fee total or price stays null instead of 0.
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
        /// Ud1 to Ud25 are text, like Ud26 to Ud32 above.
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

        public int SerialLength { get; set; }

        /// <summary>
        /// IfSerial is an int, not a bool, and defaults to 0.
        /// </summary>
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
        /// Defaults to false and does not gate GoodsNumber, which is stored either way.
        /// </summary>
        public bool IfUseGoodsNum { set; get; }



        #region 自定义单据明细模块

        /// <summary>
        /// Instance InOrOut defaults to 0 and is independent of the static DetailInOrOut, which
        /// starts at 1. Reading one does not give the other.
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// Slots 26 to 31 are nullable ints, each paired by number with a BillDIYFullname_ string
        /// that is set separately.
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

        /// <summary>
        /// Slots 16 to 25 are nullable decimals, so null marks an unfilled numeric slot.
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
        /// Fullname partners exist only for slots 26 to 31.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }

        public string BillDIYFullname_Ud27 { get; set; }

        public string BillDIYFullname_Ud28 { get; set; }

        public string BillDIYFullname_Ud29 { get; set; }

        public string BillDIYFullname_Ud30 { get; set; }

        public string BillDIYFullname_Ud31 { get; set; }


        #endregion
    }


    #endregion

    /// <summary>
    /// 套管理 - 明细数据列表
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class PacketDetailModel
    {
        /// <summary>
        /// These are public fields rather than properties. The constructor sets both to empty
        /// lists, but because they are writable a caller can still replace either one, including
        /// with null.
        /// </summary>
        public List<PacketOutDetailModel> PacketOutDetailList;
        /// <summary>
        /// The container keeps no link between entries of the outgoing and incoming lists.
        /// </summary>
        public List<PacketInDetailModel> PacketInDetailList;

        /// <summary>
        /// Creating both lists up front means a fresh container reports Count 0 for each list
        /// instead of throwing NullReferenceException on first use.
        /// </summary>
        public PacketDetailModel()
        {
            PacketOutDetailList = new List<PacketOutDetailModel>();
            PacketInDetailList = new List<PacketInDetailModel>();
        }
    }

}
