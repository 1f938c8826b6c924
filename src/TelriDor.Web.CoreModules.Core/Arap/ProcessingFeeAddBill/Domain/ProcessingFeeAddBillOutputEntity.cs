/*
 * Defines the outgoing shape of a processing-fee-add bill together with its detail row type. The
 * header repeats the fields of the input header entity with a few differences. IfAudit is a plain
 * int instead of the auditing enum, Details holds AddebtBillDetailOutputEntity rows, and there is
 * no FileIDList. The detail type matches the input detail row except that AlertDay can be null.
 * Code that maps input to output must cast IfAudit and build new detail objects, since these types
 * differ from the input ones.
 */
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Domain
{
    public class ProcessingFeeAddBillOutputEntity
    {
        public long BillNumberId { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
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
        /// An int here, while the input entity uses the IfAuditStatus enum, so any mapping needs an
        /// explicit cast.
        /// </summary>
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
        /// <summary>
        /// Holds DateTime.MinValue when never set, because the type cannot be null.
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        public bool IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        public DateTime BillTime { get; set; }
        public int ModifyAuditBill { get; set; }
        public List<BillPublicService.MultipleAccount.ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// The element type is AddebtBillDetailOutputEntity, not the input detail class, so input
        /// rows cannot be assigned directly.
        /// </summary>
        public List<AddebtBillDetailOutputEntity> Details { get; set; }
        public CommonModules.Validation.UserParam.Dto.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<CommonModules.Validation.UserParam.Dto.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
    /// <summary>
    /// Detail row of the output; its properties match the input detail row one for one apart from
    /// the type of AlertDay.
    /// </summary>
    public class AddebtBillDetailOutputEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public string Remarks { get; set; }
        public int BID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int RedWord { get; set; }
        public int TeamNo { get; set; }
        public int ID { get; set; }
        public int SID { get; set; }
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public int ShowOrder { get; set; }
        /// <summary>
        /// Nullable here but a plain int in the input detail row, so a missing value can be told
        /// apart from 0.
        /// </summary>
        public int? AlertDay { get; set; }
        public bool IfStopMoney { get; set; }
        public bool Draft { get; set; }
        public bool IsIni { get; set; }

        public BillType BillType { get; set; }
        /// <summary>
        /// Written with a qualified name that the compiler resolves from the enclosing namespaces,
        /// not through a using directive.
        /// </summary>
        public Common.Entities.ModifyAuditBillDetailState BillDetailState { get; set; }
    }
}
