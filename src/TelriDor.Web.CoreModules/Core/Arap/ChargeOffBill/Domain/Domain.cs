/*
 * Plain data shapes for a charge-off bill. ChargeOffBillEntity carries the header, two detail
 * lists and user-defined field collections. ChargeOffBillOutputEntity and
 * ChargeOffBillDetailOutputEntity mirror it for reading back, with extra fields. There are no
 * constructors or logic, so every list is null and every number, flag and DateTime keeps its
 * type's default until set. Header and detail rows each repeat BillType, Draft, RedWord and IsIni,
 * and nothing here keeps them consistent.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Domain
{
    /// <summary>
    /// Input shape of the bill; its detail rows use two different classes, one per list.
    /// </summary>
    public class ChargeOffBillEntity
    {
        public long BillNumberId { get; set; }
        /// <summary>
        /// BillDate is a string here, while ChargeOffBillDetailOutputEntity declares BillDate as
        /// DateTime, so moving dates between them needs parsing or formatting.
        /// </summary>
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int CID { get; set; }
        public string CName { get; set; }
        /// <summary>
        /// Rate is a plain decimal defaulting to 0; nothing in these classes applies it to any
        /// amount.
        /// </summary>
        public decimal Rate { get; set; }
        public int Maker { get; set; }
        public string makername { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }
        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        /// <summary>
        /// These DateTime properties are not nullable, so an unset value reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        /// <summary>
        /// Amounts come in pairs with and without an N prefix (TotalMoney/NTotalMoney and so on).
        /// They are independent decimals, and nothing here derives one from the other.
        /// </summary>
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public int ChargeOffBID { get; set; }
        public int ChargeOffType { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public int Period { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// IfAudit is the IfAuditStatus enum here but a plain int on ChargeOffBillOutputEntity, so
        /// mapping between them needs a cast.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        public int RedWord { get; set; }
        public bool IfYearBill { get; set; }
        public bool IsIni { get; set; }
        public bool IfStopMoney { get; set; }
        public int SettleStyle { get; set; }
        public int SettleState { get; set; }
        public int ImportType { get; set; }
        public int ATID { get; set; }
        public int ARAPACID { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public bool IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        /// <summary>
        /// AlertDay is a non-nullable int here, so an unset value is 0; the output entity declares
        /// it as int? instead.
        /// </summary>
        public int AlertDay { get; set; }
        public DateTime BillTime { get; set; }
        /// <summary>
        /// Detailsout holds ChargeOffBillDetailEntity rows and Detailsin holds
        /// ChargeOffBillDetailTwoEntity rows; both are null until assigned, so callers must check
        /// before iterating.
        /// </summary>
        public List<ChargeOffBillDetailEntity> Detailsout { get; set; }
        public List<ChargeOffBillDetailTwoEntity> Detailsin { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// A second user-defined detail list with the same element type as UserDefineDetail; the
        /// output entity has no counterpart.
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefinTwoeDetail { get; set; }
        /// <summary>
        /// Files are carried as a single string rather than a list; the output entity has no such
        /// field.
        /// </summary>
        public string FileIDList { get; set; }
    }

    /// <summary>
    /// Row type for Detailsout. Unlike ChargeOffBillDetailTwoEntity, it has no CompleteTotal fields
    /// and its BID is nullable.
    /// </summary>
    public class ChargeOffBillDetailEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public int FromBillID { get; set; }
        public int ID { get; set; }
        public int ChargeOffType { get; set; }
        public int IsCharged { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public decimal UnnCompleteTotal { get; set; }
        public int TeamNo { get; set; }
        public string Remarks { get; set; }
        public int ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        /// <summary>
        /// BID is int? here, so a row can leave it null; the Two entity declares it as a plain int,
        /// which defaults to 0.
        /// </summary>
        public int? BID { get; set; }
        public bool IsIni { get; set; }
        public BillType BillType { get; set; }
    }

    /// <summary>
    /// Row type for Detailsin. It matches ChargeOffBillDetailEntity except for a non-nullable BID
    /// and the CompleteTotal/NCompleteTotal pair.
    /// </summary>
    public class ChargeOffBillDetailTwoEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public int FromBillID { get; set; }
        public int ID { get; set; }
        public int ChargeOffType { get; set; }
        public int IsCharged { get; set; }
        public int BID { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public decimal UnnCompleteTotal { get; set; }
        public int TeamNo { get; set; }
        public string Remarks { get; set; }
        public int ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public bool IsIni { get; set; }
        public BillType BillType { get; set; }
        /// <summary>
        /// Only this detail class carries CompleteTotal and NCompleteTotal; both default to 0 when
        /// unset.
        /// </summary>
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
    }

    /// <summary>
    /// Read-back shape of the bill. It adds WithFile and ChargeOffBFullName, and lacks
    /// UserDefinTwoeDetail and FileIDList.
    /// </summary>
    public class ChargeOffBillOutputEntity
    {
        public long BillNumberId { get; set; }
        public string BillDate { get; set; }
        /// <summary>
        /// Nullable here, unlike the input entity, so a missing value stays null instead of
        /// becoming 0.
        /// </summary>
        public int? AlertDay { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int WithFile { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int CID { get; set; }
        public string CName { get; set; }
        public decimal Rate { get; set; }
        public int Maker { get; set; }
        public string makername { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }
        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public int ChargeOffBID { get; set; }
        /// <summary>
        /// Carries a display name next to ChargeOffBID; the input entity has only the id.
        /// </summary>
        public string ChargeOffBFullName { get; set; }
        public int ChargeOffType { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public int Period { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        public int IfAudit { get; set; }
        public int RedWord { get; set; }
        public bool IfYearBill { get; set; }
        public bool IsIni { get; set; }
        public bool IfStopMoney { get; set; }
        public int SettleStyle { get; set; }
        public int SettleState { get; set; }
        public int ImportType { get; set; }
        public int ATID { get; set; }
        public int ARAPACID { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public bool IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        public DateTime BillTime { get; set; }
        /// <summary>
        /// Both lists use ChargeOffBillDetailOutputEntity, so on read-back the in and out rows
        /// share one shape, unlike the two input row classes.
        /// </summary>
        public List<ChargeOffBillDetailOutputEntity> DetailsIn { get; set; }
        public List<ChargeOffBillDetailOutputEntity> DetailsOut { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    /// <summary>
    /// Single row shape for both detail lists on read-back. It adds Comment, CID, BillDate,
    /// FromBillCode and several totals beyond the input row fields.
    /// </summary>
    public class ChargeOffBillDetailOutputEntity
    {
        public string Comment { get; set; }
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public int FromBillID { get; set; }
        public int ID { get; set; }
        public int ChargeOffType { get; set; }
        public int CID { get; set; }
        public int IsCharged { get; set; }
        public int BID { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public int TeamNo { get; set; }
        public string Remarks { get; set; }
        public int ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public bool IsIni { get; set; }
        public BillType BillType { get; set; }
        /// <summary>
        /// A DateTime, not a string as on the header; unset it reads as DateTime.MinValue.
        /// </summary>
        public DateTime BillDate { get; set; }
        public string FromBillCode { get; set; }
        /// <summary>
        /// NtoTalmoney, OldNchargeoffValue and Ytotal exist only on this class, with no matching
        /// input field, so values read into them are not written back through the input entities.
        /// </summary>
        public decimal NtoTalmoney { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal OldNchargeoffValue { get; set; }
        public decimal UnnCompleteTotal { get; set; }
        public decimal Ytotal { get; set; }
    }
}
