/*
 * Holds a pay-add bill as plain data: a header (PayAddBillEntity) plus a list of row entities.
 * There is no logic; every member is an auto-property with no initializer. Reference members such
 * as Details, MultAType and UserDefineDetail therefore stay null until a caller assigns them. Most
 * header amounts come in pairs, a plain field and an N-prefixed field, and the rows follow the
 * same pattern. PayAddBillOutputEntity mirrors this shape for output, with the differences noted
 * there.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain
{
    /// <summary>
    /// The header of the bill. It carries the fields the gather-reduce validator reads for its own
    /// entity, such as BillType, BillCode, SID, ARAPACID, IsIni, Draft and ModifyAuditBill.
    /// </summary>
    public class PayAddBillEntity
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

        /// <summary>
        /// These link to a source bill. They appear only on this input entity, not on the output
        /// entity.
        /// </summary>
        public long FromBillNumberId { get; set; }
        public BillType FromBillType { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// IfAudit is typed as the IfAuditStatus enum here but as a plain int on the output entity,
        /// so copying between the two needs a cast.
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
        public DateTime BillTime { get; set; }
        public int ModifyAuditBill { get; set; }
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// The rows of the bill. This list is null until assigned, so code that loops over it must
        /// check for null first.
        /// </summary>
        public List<PayAddBillDetailEntity> Details { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// FileIDList is held as a single string. The output entity has no such field and carries
        /// an int WithFile instead.
        /// </summary>
        public string FileIDList { get; set; }
        public int IsAssetInit { get; set; }
    }



    /// <summary>
    /// One row of the bill. Its amounts mirror the header pairs and add opening-balance values in
    /// IniCompleteTotal and IniNCompleteTotal.
    /// </summary>
    public class PayAddBillDetailEntity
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
        /// AlertDay is a non-nullable int here, so a row without a value reads as 0. The output
        /// row's version is nullable.
        /// </summary>
        public int AlertDay { get; set; }
        public bool IfStopMoney { get; set; }

        public bool Draft { get; set; }
        public bool IsIni { get; set; }

        public BillType BillType { get; set; }
        /// <summary>
        /// Holds the row's state during modification of an audited bill, paired with the header's
        /// ModifyAuditBill.
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }

    }
}
