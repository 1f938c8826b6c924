/*
 * Plain data shapes for a shared fee bill, with no behaviour of their own. SharedFeeBillEntity
 * holds the bill header: codes, people, dates, draft, audit, red-word and write-off status, and
 * the total. It also holds three detail lists and user-defined header and line fields. All three
 * detail classes repeat BillNumberID, BillType and __RowIndex. The fee and source lines also carry
 * FromBill fields.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using SqlSugar;

namespace TelriDor.Web.CoreModules.Core.Expense.SharedFeeBill.Domain
{
    public class SharedFeeBillEntity
    {
        public long BillNumberID { get; set; }
        public String BillDate { get; set; }
        public String BillCode { get; set; }
        /// <summary>
        /// An ImportType that is never assigned reads -999, not 0.
        /// </summary>
        public int ImportType { set; get; } = -999;
        public BillType BillType { get; set; }
        public int EID { get; set; }
        public String EFullName { get; set; }
        public int DID { get; set; }
        public String DFullName { get; set; }
        public int SID { get; set; }
        public String SFullName { get; set; }
        public int Maker { get; set; }
        public String MakerName { get; set; }
        public int Reviser { get; set; }
        public String ReviserName { get; set; }
        public int Poster { get; set; }
        public String PosterName { get; set; }
        /// <summary>
        /// These DateTime fields are not nullable, so any field that is never assigned holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public String FileIDList { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime PostTime { get; set; }
        public String Explain { get; set; }
        public String Comment { get; set; }
        public String RedReason { get; set; }
        public Boolean Draft { get; set; }
        public IfAuditStatus IfAudit { get; set; }
        public int RedWord { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public DateTime BillTime { get; set; }
        public Decimal TotalMoney { get; set; }

        /// <summary>
        /// None of the lists is initialised here, so each stays null until assigned. Callers must
        /// set or check them before iterating.
        /// </summary>
        public List<SharedFeeBillFeeDetailEntity> Details { get; set; }
        public List<SharedSourceBillDetailEntity> SourceDetails { get; set; }
        public List<SharedSourceFeeBillDetailEntity> FeeDetails { get; set; }
        /// <summary>
        /// UserDefineIndex is likewise null until assigned.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    public class SharedFeeBillFeeDetailEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public long FromBillNumberID { get; set; }
        public BillType FromBillType { get; set; }
        public long FromBillID { get; set; }
        public long ID { get; set; }
        public int RedWord { get; set; }
        public string Comment { get; set; }
        public int ShowOrder { get; set; }
        public int FeeAID { get; set; }
        public bool Draft { get; set; }
        public int SID { get; set; }
        /// <summary>
        /// Total is a non-nullable decimal and reads 0 when not set.
        /// </summary>
        public decimal Total { get; set; }
        public string Remarks { get; set; }
    }

    public class SharedSourceBillDetailEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public long FromBillNumberID { get; set; }
        public long FromBillID { get; set; }
        public BillType FromBillType { get; set; }
        public long ID { get; set; }
        public decimal Total { get; set; }
        public string Remarks { get; set; }
        public int ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public int SID { get; set; }
    }

    public class SharedSourceFeeBillDetailEntity
    {
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public long BillID { get; set; }
        /// <summary>
        /// FeeDetailID and FeeAID are plain values. Nothing in this class ties them to a
        /// SharedFeeBillFeeDetailEntity, so any match must be kept by the code that fills them.
        /// </summary>
        public long FeeDetailID { get; set; }
        public int FeeAID { get; set; }
        /// <summary>
        /// TotalFee reads 0 when unset, the same as the Total fields of the other detail lines.
        /// </summary>
        public Decimal TotalFee { get; set; }
        public int __RowIndex { get; set; }
    }
}
