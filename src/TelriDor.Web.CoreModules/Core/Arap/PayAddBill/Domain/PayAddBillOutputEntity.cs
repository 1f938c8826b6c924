/*
 * Describes the pay-add bill shape that is sent back to callers. It follows PayAddBillEntity field
 * for field, with a few exceptions. It adds WithFile, stores IfAudit as int instead of the enum,
 * and has no FromBillNumberId, FromBillType or FileIDList. Its rows use
 * AddebtBillDetailOutputEntity, whose AlertDay is nullable. Like the input entity, it contains
 * only auto-properties with no initializers, so its lists are null unless filled.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain
{
    /// <summary>
    /// The header returned to callers. Field names match PayAddBillEntity, so a name-based copy
    /// lines up except where the types or fields differ.
    /// </summary>
    public class PayAddBillOutputEntity
    {
        public long BillNumberId { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        /// <summary>
        /// WithFile is an int and has no counterpart on the input entity, which holds a FileIDList
        /// string instead.
        /// </summary>
        public int WithFile { get; set; }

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
        /// IfAudit is an int here rather than IfAuditStatus. An enum value copied in must be
        /// converted to its underlying integer.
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
        public DateTime WriteOffDate { get; set; }
        public bool IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        public DateTime BillTime { get; set; }
        public int ModifyAuditBill { get; set; }
        public int IsAssetInit { get; set; }
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// The rows are typed as AddebtBillDetailOutputEntity, not PayAddBillDetailEntity. A list
        /// cannot be assigned directly between the two entities; each row must be copied.
        /// </summary>
        public List<AddebtBillDetailOutputEntity> Details { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    /// <summary>
    /// The output form of a bill row. Its fields are the same as PayAddBillDetailEntity, except
    /// that AlertDay can be null.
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
        /// Nullable here, so a missing alert day can be output as null instead of 0. Copying to the
        /// input row needs a default, for example null becoming 0.
        /// </summary>
        public int? AlertDay { get; set; }
        public bool IfStopMoney { get; set; }

        public bool Draft { get; set; }
        public bool IsIni { get; set; }

        public BillType BillType { get; set; }
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
}
