/*
 * Defines two data shapes for the lines of a subcontract plan bill; neither has any logic of its
 * own. SubcontractPlanBillDetailDto is the request shape, and its CreateMapTo attribute names
 * Bill_SubcontractPlanBill_Entity as its mapping target. SubcontractPlanBill_LoadBillDto is the
 * read shape. It repeats most request fields and adds name text beside the numeric IDs, reached
 * quantities, a task bill number and thirty-two user-defined slots. Both classes are marked
 * Serializable.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPlan
{
    /// <summary>
    /// 委外进度单详情数据传输类[请求类型]
    /// </summary>
    [CreateMapTo(typeof(Bill_SubcontractPlanBill_Entity))]
    [Serializable]
    public class SubcontractPlanBillDetailDto : IDto, IBillDetailsIDAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn
    {
        
    
        /// <summary>
        /// Position of the line in the entry grid.
        /// </summary>
        public int __RowIndex { get; set; }
    
        /// <summary>
        /// A line is identified by BillNumberID, BillType and ID together.
        /// </summary>
        public System.Int64 BillNumberID { get; set; }
    
        public BillType BillType { get; set; }
    
        /// <summary>
        /// ID is Int32 while BillNumberID is Int64, so the two cannot be swapped or compared
        /// without a conversion.
        /// </summary>
        public System.Int32 ID { get; set; }
    
        public System.Int32 SID { get; set; }
    
        public System.Int32 DealBID { get; set; }
    
        public System.Int32 PID { get; set; }
    
        public System.Int32 ItemID { get; set; }
    
        public System.String GoodsNumber { get; set; }
    
        /// <summary>
        /// Qty, FloatUnitRate and FloatQty are set independently here, and nothing in this class
        /// keeps them consistent with one another.
        /// </summary>
        public decimal Qty { get; set; }
    
        public System.Int32 UID { get; set; }
    
        /// <summary>
        /// Nullable, so a line may have no planned start or end date.
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// EndDate is not checked against StartDate here, so either one may be null on its own and
        /// an end before the start is not rejected.
        /// </summary>
        public DateTime? EndDate { get; set; }
    
        /// <summary>
        /// TaskQty is a plain decimal with no range check, so zero or negative values pass through
        /// this class unchanged.
        /// </summary>
        public decimal TaskQty { get; set; }
    
        public System.String Remarks { get; set; }
    
        public bool IsDone { get; set; }
    
        /// <summary>
        /// IsDone and IsStop are separate flags, and nothing here stops both from being true at
        /// once.
        /// </summary>
        public bool IsStop { get; set; }
    
        /// <summary>
        /// Stored as decimal, so fractional days are allowed.
        /// </summary>
        public decimal PlanDay { get; set; }
    
        public bool IsBaseUnitID { get; set; }
    
        public System.Int32 FloatUID { get; set; }
    
        public decimal FloatUnitRate { get; set; }
    
        public decimal FloatQty { get; set; }
    
        public string UserCode { get; set; }
    
        public string FullName { get; set; }
    
        /// <summary>
        /// IfSerial is an int rather than a bool, so it can hold more than two serial options.
        /// </summary>
        public System.Int32 IfSerial { get; set; }
    
        public System.Int32 SerialLength { get; set; }
    
        public bool IsService { get; set; }
    
        public bool IfUseGoodsNum { get; set; }
    
        public System.Int32 CostingMethod { get; set; }
    
        public System.String DealBName { get; set; }
    
        public System.String SubcontractNo { get; set; }
    
        /// <summary>
        /// StopReason is not required when IsStop is true; this class allows a stopped line with a
        /// null reason.
        /// </summary>
        public System.String StopReason { get; set; }
    
        /// <summary>
        /// IsMRPRefer and IsBillRefer together with IsDone are the flags that
        /// SubcontractPlanSaveValidator compares against the stored header row.
        /// </summary>
        public bool IsMRPRefer { get; set; }
    
        public bool IsBillRefer { get; set; }
    }





    /// <summary>
    /// 委外进度单单据数据传输类
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class SubcontractPlanBill_LoadBillDto : IDto, IBillDetailsIDAgreeOn, IBillUserDefineDetailsAgreeOn
    {
        /// <summary>
        /// Read shape of a plan line. Keys are matched in lower case, and BillType is a plain int
        /// here, unlike the enum in the request class.
        /// </summary>
        public System.Int64 BillNumberID { get; set; }
        /// <summary>
        /// BillType arrives as a raw int, so any number can appear here, including one with no
        /// BillType enum member.
        /// </summary>
        public int BillType { get; set; }
        public int ID { get; set; }
        public int SID { get; set; }
        /// <summary>
        /// SFullName carries the text that goes with SID; the request class has no such field, so
        /// this text is for reading only.
        /// </summary>
        public string SFullName { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public string DealBUserCode { get; set; }
        public int PID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int ItemID { get; set; }
        public int ItemTypeID { get; set; }
        public string ItemName { get; set; }
        public decimal Qty { get; set; }
        public int UID { get; set; }
        /// <summary>
        /// Unit and FloatUnit give text for UID and FloatUID; the request class carries only the
        /// numeric IDs.
        /// </summary>
        public string Unit { get; set; }
        public bool IsBaseUnitID { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public decimal TaskQty { get; set; }
        /// <summary>
        /// TaskFloatQty exists only on this read shape, while the request class carries TaskQty
        /// alone.
        /// </summary>
        public decimal TaskFloatQty { get; set; }
        public string Remarks { get; set; }
        public bool IsDone { get; set; }
        public bool IsStop { get; set; }
        public string StopReason { get; set; }
        public string MUnitCode { get; set; }
        public decimal PlanDay { get; set; }
        public int FloatUID { get; set; }
        public string FloatUnit { get; set; }
        public decimal FloatUnitRate { get; set; }
        public decimal FloatQty { get; set; }
        public bool IsBillRefer { get; set; }
        public int IfSerial { get; set; }// item.ifserial 部件序列号管理选项
        /// <summary>
        /// 0 when IfSerial is 0. Otherwise it is the length that goes with the IfSerial value.
        /// </summary>
        public int SerialLength { get; set; }// item.ifserial=0时长度为0 ifserial>0时长度为其对应的值
        public bool IsService { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public int CostingMethod { get; set; }
        /// <summary>
        /// ReachQty and ReachFloatQty have no counterpart in the request class, so a saved line
        /// cannot carry them back.
        /// </summary>
        public decimal ReachQty { get; set; }
        public decimal ReachFloatQty { get; set; }
        public string SubcontractNo { get; set; }
        /// <summary>
        /// TaskBillNo and InOrOut also appear only here.
        /// </summary>
        public string TaskBillNo { get; set; }
        public bool IsMRPRefer { get; set; }
        public string GoodsNumber { get; set; }// 商品序列号
        public int InOrOut { get; set; }
        #region DIY
        /// <summary>
        /// The user-defined slots are typed by number: Ud1 to Ud15 and Ud32 are strings, Ud16 to
        /// Ud25 are nullable decimals, and Ud26 to Ud31 are nullable ints. For the numeric slots,
        /// null means no value was given.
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
        /// Because these are decimal? rather than decimal, a slot with no value stays null instead
        /// of becoming zero.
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
        /// Each int slot from Ud26 to Ud31 has a matching BillDIYFullname string with the same
        /// number suffix.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
        public string BillDIY_Ud32 { get; set; }
        /// <summary>
        /// Six text fields pair by suffix with the int slots Ud26 to Ud31. No text field exists for
        /// any other slot.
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
