/*
 * Declares four classes made only of auto-properties with no behavior: a bill header with its
 * detail rows, and a second header and row pair of nearly the same shape. Each header holds its
 * rows in a Details list, beside a MultAType list and user-defined index and detail data. The
 * pairs differ in a few members: the audit flag's type, FileIDList, the row type, UserCode and
 * AlertDay's nullability. No state is shared between instances and no call order applies.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Domain
{
    /// <summary>
    /// Header of the first pair, and the only header with FileIDList; its IfAudit uses the
    /// IfAuditStatus enum rather than a plain int.
    /// </summary>
    public class GatherReduceBillEntity
    {
        public long BillNumberId { get; set; }
        /// <summary>
        /// BillDate is a string while BillTime, CreateDate and the other time members are DateTime,
        /// so no parsing or format check happens here.
        /// </summary>
        public string BillDate{ get; set; }
        public string BillCode{ get; set; }
        public BillType BillType{ get; set; }
        public int BID{get;set;}
        public string BFullName { get; set; }
        public int EID{get;set;}
        public string EFullName { get; set; }
        public int DID{get;set;}
        public string DFullName { get; set; }
        public int DealBID{get;set;}
        public string DealBName { get; set; }
        public int SID{get;set;}
        public string SFullName { get; set; }
        public int CID { get; set; }
        public string CName { get; set; }
        public decimal Rate{get;set;}
        public int Maker{get;set;}
        public string makername { get; set; }
        public int Reviser { get; set; }
        public string ReviserName { get; set; }
        public int Poster{get;set;}
        public string PosterName { get; set; }
        /// <summary>
        /// An unset DateTime reads as DateTime.MinValue, not null, so a default value here is not
        /// distinguishable from an absent one.
        /// </summary>
        public DateTime CreateDate{get;set;}
        public DateTime LastUpdateTime{get;set;}
        public DateTime CheckTime{get;set;}
        public DateTime Posttime{get;set;}
        public decimal TotalMoney{get;set;}
        public decimal NTotalMoney{get;set;}
        public decimal PreferenceMoney{get;set;}
        public decimal NPreferenceMoney{get;set;}
        public int ChargeOffBID{get;set;}
        public int ChargeOffType { get; set; }
        public decimal ChargeOffTotal{get;set;}
        public decimal NChargeOffTotal{get;set;}
        public decimal CompleteTotal{get;set;}
        public decimal NCompleteTotal{get;set;}
        public int Period{get;set;}
        public string Explain{get;set;}
        public string Comment{get;set;}
        public string RedReason{get;set;}
        public bool Draft{get;set;}
        public IfAuditStatus IfAudit{get;set;}
        public int RedWord{get;set;}
        public bool IfYearBill{get;set;}
        public bool IsIni{get;set;}
        public bool IfStopMoney{get;set;}
        public int SettleStyle{get;set;}
        public int SettleState{get;set;}
        public int ImportType{get;set;}
        public int ATID{get;set;}
        public int ARAPACID {get;set;}
        public int WriteOff { get; set; }
        public DateTime WriteOffDate{get;set;}
        public bool IsCheckAccount{get;set;}
        public int Reconciliation{get;set;}
        public DateTime BillTime{get;set;}
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// Neither list has an initializer, so a new instance holds null here and in Details, and
        /// calling Add before assigning a list throws NullReferenceException.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// Rows are tied to this header only by being in this list; each row also carries its own
        /// BillNumberID, and nothing here keeps it equal to the header's BillNumberId.
        /// </summary>
        public List<GatherReduceBillDetailEntity> Details { get; set; }

        #region 自定义档案

        /// <summary>
        /// User-defined data is split into one index object and a detail list, both null until
        /// assigned.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        #endregion

        /// <summary>
        /// Kept as a single string, not a list, with no separator or format enforced by this class.
        /// </summary>
        public string FileIDList { get; set; }
    }

    /// <summary>
    /// Row type of the first pair; it has no UserCode, and its AlertDay is a plain int.
    /// </summary>
    public class GatherReduceBillDetailEntity
    {
        /// <summary>
        /// Defaults to 0 like every int here; nothing in this class numbers rows, so any index
        /// comes from whoever fills the list.
        /// </summary>
        public int __RowIndex { get; set; }
        public long BillNumberID{ get; set; }
        public string Remarks { get; set; }
        public int BID{get;set;}
        public string FullName { get; set; }
        public int RedWord{get;set;}
        public int TeamNo{get;set;}
        public int ID{get;set;}
        public int SID{get;set;}
        public decimal Total{get;set;}
        public decimal NTotal{get;set;}
        public decimal CompleteTotal{get;set;}
        public decimal NCompleteTotal{get;set;}
        public decimal IniCompleteTotal{get;set;}
        public decimal IniNCompleteTotal{get;set;}
        public decimal ChargeOffTotal{get;set;}
        public decimal NChargeOffTotal{get;set;}
        public int ShowOrder{get;set;}
        public int AlertDay{get;set;}
        public bool IfStopMoney{get;set;}
        public bool Draft{get;set;}
        public bool IsIni{get;set;}
        /// <summary>
        /// BillType and Draft repeat header members on each row, and nothing here keeps the row
        /// copies in step with the header.
        /// </summary>
        public BillType BillType { get; set; }
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }

    /// <summary>
    /// Header of the second pair, with the same members as the first header except IfAudit's type,
    /// the row type of Details and the absence of FileIDList.
    /// </summary>
    public class GatherReduceBillOutputEntity
    {
        public long BillNumberId { get; set; }
        public string BillDate{ get; set; }
        public string BillCode{ get; set; }
        public BillType BillType{ get; set; }
        public int BID{get;set;}
        public string BFullName { get; set; }
        public int EID{get;set;}
        public string EFullName { get; set; }
        public int DID{get;set;}
        public string DFullName { get; set; }
        public int DealBID{get;set;}
        public string DealBName { get; set; }
        public int SID{get;set;}
        public string SFullName { get; set; }
        public int CID { get; set; }
        public string CName { get; set; }
        public decimal Rate{get;set;}
        public int Maker{get;set;}
        public string makername { get; set; }
        public int Reviser { get; set; }
        public string ReviserName { get; set; }
        public int Poster{get;set;}
        public string PosterName { get; set; }
        public DateTime CreateDate{get;set;}
        public DateTime LastUpdateTime{get;set;}
        public DateTime CheckTime{get;set;}
        public DateTime Posttime{get;set;}
        public decimal TotalMoney{get;set;}
        public decimal NTotalMoney{get;set;}
        public decimal PreferenceMoney{get;set;}
        public decimal NPreferenceMoney{get;set;}
        public int ChargeOffBID{get;set;}
        public int ChargeOffType { get; set; }
        public decimal ChargeOffTotal{get;set;}
        public decimal NChargeOffTotal{get;set;}
        public decimal CompleteTotal{get;set;}
        public decimal NCompleteTotal{get;set;}
        public int Period{get;set;}
        public string Explain{get;set;}
        public string Comment{get;set;}
        public string RedReason{get;set;}
        public bool Draft{get;set;}
        /// <summary>
        /// IfAudit is an int here but an enum on the first header; C# needs an explicit cast in
        /// both directions, so copying between the two headers cannot use plain assignment.
        /// </summary>
        public int IfAudit{get;set;}
        public int RedWord{get;set;}
        public bool IfYearBill{get;set;}
        public bool IsIni{get;set;}
        public bool IfStopMoney{get;set;}
        public int SettleStyle{get;set;}
        public int SettleState{get;set;}
        public int ImportType{get;set;}
        public int ATID{get;set;}
        public int ARAPACID {get;set;}
        public int WriteOff { get; set; }
        public DateTime WriteOffDate{get;set;}
        public bool IsCheckAccount{get;set;}
        public int Reconciliation{get;set;}
        public DateTime BillTime{get;set;}
        public int ModifyAuditBill { get; set; }
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// List&lt;T&gt; is invariant, so a List&lt;GatherReduceBillDetailEntity&gt; cannot be
        /// assigned to this property; rows must be copied one by one into new objects.
        /// </summary>
        public List<AddebtBillDetailOutputEntity> Details { get; set; }

        #region 自定义档案

        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        #endregion
    }

    /// <summary>
    /// Row type of the second pair, matching the first row type except for the added UserCode and
    /// the nullable AlertDay.
    /// </summary>
    public class AddebtBillDetailOutputEntity
    {
         public int __RowIndex { get; set; }
        public long BillNumberID{ get; set; }
        public string Remarks { get; set; }
        public int BID{get;set;}
        public string FullName { get; set; }
        /// <summary>
        /// UserCode has no counterpart on the first row type, so copying a row from there leaves it
        /// null.
        /// </summary>
        public string UserCode { get; set; }
        public int RedWord{get;set;}
        public int TeamNo{get;set;}
        public int ID{get;set;}
        public int SID{get;set;}
        public decimal Total{get;set;}
        public decimal NTotal{get;set;}
        public decimal CompleteTotal{get;set;}
        public decimal NCompleteTotal{get;set;}
        public decimal IniCompleteTotal{get;set;}
        public decimal IniNCompleteTotal{get;set;}
        public decimal ChargeOffTotal{get;set;}
        public decimal NChargeOffTotal{get;set;}
        public int ShowOrder{get;set;}
        /// <summary>
        /// Nullable here, so an absent value stays null instead of becoming 0; copying into the
        /// first row type's int needs a fallback, e.g. AlertDay ?? 0 turns null into 0 and keeps 15
        /// as 15.
        /// </summary>
        public int? AlertDay{get;set;}
        public bool IfStopMoney{get;set;}
        public bool Draft{get;set;}
        public bool IsIni{get;set;}
        public BillType BillType { get; set; }
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
}
