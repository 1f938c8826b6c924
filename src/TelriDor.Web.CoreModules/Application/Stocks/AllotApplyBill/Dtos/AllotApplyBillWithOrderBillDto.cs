/*
 * Carries a source bill's header and detail rows in the shape used when that bill is brought into
 * an allot-apply bill. Attributes on several members name the source column each one is filled
 * from. For example, the source's current warehouse KId/KFullname lands in KInId/KInFullname, and
 * each row's own BillNumberId, ID and BillType become OrderBillNumberID, OrderBillID and
 * OrderBillType. This keeps the link back to the source bill. The header carries the 50
 * user-defined slots required by IBillUserDefineIndexAgreeOn. The details class exposes its
 * inherited product members through explicit interface implementations.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.StocksModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill.Dtos
{
    /// <summary>
    /// Marked serializable and given lower-case keys, so it can be stored or sent whole. The
    /// warehouse region below holds whichever warehouse the source bill used, which can be the out
    /// side or the in side, and it is always exposed under the KIn names.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class AllotApplyBillWithOrderBillDto : IBillUserDefineIndexAgreeOn
    {
        #region 自定义项

        /// <summary>
        /// Ud1 to Ud15 are free-text user-defined slots. They are named by number rather than
        /// meaning, so their use depends on how each bill's user-defined items are set up.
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
        /// Ud16 to Ud25 are nullable decimals, so an unfilled numeric slot stays null rather than
        /// being read as 0.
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
        /// 供应商ID
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// 调拨申请人ID
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }
        /// <summary>
        /// 调拨出仓ID
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }
        /// <summary>
        /// 调拨入仓ID
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }
        /// <summary>
        /// 下拉ID
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// 下拉ID
        /// </summary>
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// 调拨申请人名称
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }
        /// <summary>
        /// 调拨出仓名称
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }
        /// <summary>
        /// 调拨入仓名称
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }
        /// <summary>
        /// 下拉ID名称
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }
        /// <summary>
        /// 下拉ID名称
        /// </summary>
        public string BillDIYFullname_Ud31 { get; set; }
        /// <summary>
        /// 字符型
        /// </summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// Ud33 to Ud50 are kept as strings. Unlike Ud26 to Ud31, they have no paired Fullname
        /// field.
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }
        public string BillDisplay_Ud34 { get; set; }
        public string BillDisplay_Ud35 { get; set; }
        public string BillDisplay_Ud36 { get; set; }
        public string BillDisplay_Ud37 { get; set; }
        public string BillDisplay_Ud38 { get; set; }
        public string BillDisplay_Ud39 { get; set; }
        public string BillDisplay_Ud40 { get; set; }
        public string BillDisplay_Ud41 { get; set; }
        public string BillDisplay_Ud42 { get; set; }
        public string BillDisplay_Ud43 { get; set; }
        public string BillDisplay_Ud44 { get; set; }
        public string BillDisplay_Ud45 { get; set; }
        public string BillDisplay_Ud46 { get; set; }
        public string BillDisplay_Ud47 { get; set; }
        public string BillDisplay_Ud48 { get; set; }
        public string BillDisplay_Ud49 { get; set; }
        public string BillDisplay_Ud50 { get; set; }
        #endregion
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        #region 当前调拨仓（可能是调出仓，也可能是调入仓）

        /// <summary>
        /// 当前仓库ID（单位Id）
        /// </summary>
        [MapFrom("KId")]
        public int KInId { get; set; }

        /// <summary>
        /// 当前仓库名（单位名称）
        /// </summary>
        [MapFrom("KFullname")]
        public string KInFullname { get; set; }
        #endregion

        /// <summary>
        /// 部门Id
        /// </summary>
        public int DID { get; set; } 
        /// <summary>
        /// 部门Full名
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 业务员Id
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 业务员Fll名
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// One entry per source detail row. Each row records where it came from through
        /// OrderBillID, OrderBillNumberID and OrderBillType.
        /// </summary>
        public List<AllotApplyBillWithOrderBillDetailsDto> Details { get; set; }
        /// <summary>
        /// 机构内码
        /// </summary>
        public int SID { get; internal set; }
    }

    /// <summary>
    /// A source detail row, extended with batch, serial-number and unit data and with the KIn
    /// warehouse taken from the source row's KID. The explicit interface members below let product
    /// and serial helpers that take these interfaces read and write the row without any new
    /// properties.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class AllotApplyBillWithOrderBillDetailsDto : StocksModules_DetailsBaseModel,
        IPtypeEntityAgreeOn_Int, IPtypePropertyAgreeOn,
        IBillSerialEntityAgreeOn,
        IBillDetailsIDAgreeOn,
        IBillDetailsIDAgreeOn<int>
    {

        /// <summary>
        /// Explicit implementation: a read or write through IPtypeEntityBaseAgreeOn&lt;int&gt;.PID
        /// goes straight to the inherited PID. The interface view and the class view therefore
        /// never disagree.
        /// </summary>
        int IPtypeEntityBaseAgreeOn<int>.PID { get => base.PID; set => base.PID = value; }

        /// <summary>
        /// UserCode and FullName are forwarded to the inherited members in the same way as PID.
        /// </summary>
        string IPtypeEntityBaseAgreeOn<int>.UserCode { get => base.UserCode; set => base.UserCode = value; }
        string IPtypeEntityBaseAgreeOn<int>.FullName { get => base.FullName; set => base.FullName = value; }

        /// <summary>
        /// CostingMethod is forwarded to the base member, so a value set through
        /// IPtypePropertyAgreeOn is the one the detail itself reports.
        /// </summary>
        int IPtypePropertyAgreeOn.CostingMethod { get => base.CostingMethod; set => base.CostingMethod = value; }

        /// <summary>
        /// 来源单Number
        /// </summary>
        [MapFrom("BillNumberId")]
        public long OrderBillNumberID { get; set; }
        ///<summary>
        /// 来源单ID
        ///<summary>
        [MapFrom("ID")]
        public int OrderBillID { get; set; } 
        /// <summary>
        /// 来源单据类型
        /// </summary>
        [MapFrom("BillType")]
        public int OrderBillType { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        [MapFrom("KID")]
        public int KInID { get; set; }
        /// <summary>
        /// 仓库名
        /// </summary>
        [MapFrom("KFullname")]
        public string KInFullname { get; set; }
        /// <summary>
        /// 货物成本计算顺序
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 货物批号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 货物成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        // <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 是否进行序列号标记 1 是 2 否
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 是否服务类商品
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 决定生产日期和有效日期是否可用，其他服务类商品隐藏生产日期和有效期
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// 辅助单位
        /// </summary>
        public string CustomAssistantUnit { get; set; }
        /// <summary>
        /// 辅助单位列表
        /// </summary>
        public List<Assistant> CustomAssistantUnits { get; set; }

        /// <summary>
        /// 调拨数量
        /// </summary>
        public decimal AllotQty { get; set; }
    }

}
