/*
 * Holds a pay-add bill as returned to callers: the same header fields as PayAddBillEntity, detail
 * rows as AddebtBillDetailOutputEntity, and the multi-account and user-defined data, with no
 * behaviour. Compared with the input entity, IfAudit is a plain Int32 and there is no FileIDList.
 * Mapping from input to output must therefore cast the audit value and leave the file list behind.
 * The lists start null unless assigned.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain
{
    public class PayAddBillOutputEntity
    {
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// This is a string, as on the input entity, so the date keeps whatever format it was
        /// given.
        /// </summary>
        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        public Int32 BID { get; set; }

        public string BFullName { get; set; }

        public Int32 EID { get; set; }

        public string EFullName { get; set; }

        public Int32 DID { get; set; }

        public string DFullName { get; set; }

        public Int32 DealBID { get; set; }

        public string DealBName { get; set; }

        public Int32 SID { get; set; }

        public string SFullName { get; set; }

        public Int32 CID { get; set; }

        public string CName { get; set; }

        public Decimal Rate { get; set; }

        public Int32 Maker { get; set; }

        public string makername { get; set; }

        public Int32 Reviser { get; set; }

        public Int32 Poster { get; set; }

        public string ReviserName { get; set; }

        public string PosterName { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime Posttime { get; set; }

        public Decimal TotalMoney { get; set; }

        public Decimal NTotalMoney { get; set; }

        public Decimal PreferenceMoney { get; set; }

        public Decimal NPreferenceMoney { get; set; }

        public Int32 ChargeOffBID { get; set; }

        public Int32 ChargeOffType { get; set; }

        public Decimal ChargeOffTotal { get; set; }

        public Decimal NChargeOffTotal { get; set; }

        public Decimal CompleteTotal { get; set; }

        public Decimal NCompleteTotal { get; set; }

        public Int32 Period { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string RedReason { get; set; }

        public Boolean Draft { get; set; }

        /// <summary>
        /// This is a plain Int32 here, where the input entity uses IfAuditStatus, so converting in
        /// either direction needs an explicit cast.
        /// </summary>
        public Int32 IfAudit { get; set; }

        public Int32 RedWord { get; set; }

        public Boolean IfYearBill { get; set; }

        public Boolean IsIni { get; set; }

        public Boolean IfStopMoney { get; set; }

        public Int32 SettleStyle { get; set; }

        public Int32 SettleState { get; set; }

        public Int32 ImportType { get; set; }

        public Int32 ATID { get; set; }

        public Int32 ARAPACID { get; set; }

        public Int32 WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public bool IsCheckAccount { get; set; }

        public int Reconciliation { get; set; }

        public DateTime BillTime { get; set; }

        public Int32 ModifyAuditBill { get; set; }

        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// These rows are AddebtBillDetailOutputEntity, whose AlertDay can be null, while the
        /// AlertDay on input rows cannot.
        /// </summary>
        public List<AddebtBillDetailOutputEntity> Details { get; set; }

        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
}
