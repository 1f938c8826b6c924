/*
 * Holds the header of a processing-fee-add bill along with its detail rows, its multiple-account
 * rows, its user-defined header and detail fields, and a file list. Many references appear as an
 * ID beside a display name, such as BID with BFullName or SID with SFullName. Nothing here keeps
 * an ID and its name in step. Money amounts come in plain and N-prefixed pairs with Rate
 * alongside, and no property here computes one from another. The class is a plain data holder, so
 * defaults apply to any property the caller leaves unset.
 */
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Domain
{
    public class ProcessingFeeAddBillEntity
    {
        public long BillNumberId { get; set; }
        /// <summary>
        /// BillDate is a string, unlike the DateTime fields below, so whoever reads it has to parse
        /// its format.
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
        /// <summary>
        /// These DateTime properties cannot be null and hold DateTime.MinValue until they are
        /// assigned.
        /// </summary>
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
        /// Typed as an enum here, while the output entity holds IfAudit as an int.
        /// </summary>
        public Models.Auditing.IfAuditStatus IfAudit { get; set; }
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
        /// <summary>
        /// The lists and the user-defined objects are null until assigned, so a consumer must allow
        /// for null as well as empty.
        /// </summary>
        public List<BillPublicService.MultipleAccount.ATypeDetailEntity> MultAType { get; set; }
        public List<ProcessingFeeAddBillDetailEntity> Details { get; set; }
        public CommonModules.Validation.UserParam.Dto.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<CommonModules.Validation.UserParam.Dto.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// All file IDs are kept in one string, and splitting it is left to the consumer.
        /// </summary>
        public string FileIDList { get; set; }
    }
}
