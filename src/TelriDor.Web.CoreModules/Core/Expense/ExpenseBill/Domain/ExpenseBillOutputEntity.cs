/*
 * Shapes an expense bill and its detail rows for output. It extends the shared index and detail
 * base models, pairing each referenced id with a resolved name (BFullName, EFullName, DFullName,
 * SFullName, CFullName). It mirrors ExpenseBillEntity but differs in a few places: AlertDay is
 * nullable, IfAudit is a plain int, and the currency name is CFullName rather than CName. Details
 * is a field pre-filled with an empty list, so it is not null on a fresh object, while MultAType
 * starts as null.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain
{
    public class ExpenseBillOutputEntity: BillBase_IndexModel
    {
        /// <summary>
        /// Has no counterpart in ExpenseBillEntity, which carries FileIDList instead.
        /// </summary>
        public int WithFile { get; set; }

        public int BID { get; set; }

        public string BFullName { get; set; }

        public bool IfMulAccount { get; set; }

        public int? AlertDay { get; set; }

        public int AID { get; set; }

        public string AFullName { get; set; }

        public int DealBID { get; set; }

        public string DealBName { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int SID { get; set; }

        public string SFullName { get; set; }

        public int CID { get; set; }

        public string CFullName { get; set; }

        public decimal Rate { get; set; }

        public int Poster { get; set; }

        public string PosterName { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal NTotalMoney { get; set; }

        public decimal TotalInMoney { get; set; }

        public decimal NTotalInMoney { get; set; }

        public decimal PreferenceMoney { get; set; }

        public decimal NPreferenceMoney { get; set; }

        public decimal CompleteTotal { get; set; }

        public decimal NCompleteTotal { get; set; }

        public int ChargeOffBID { get; set; }

        public int ChargeOffType { get; set; }

        public decimal NChargeOffTotal { get; set; }

        public decimal ChargeOffTotal { get; set; }

        public int Period { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        public int IfStopMoney { get; set; }

        /// <summary>
        /// Holds the audit state as a number. Copying from the saved entity's IfAuditStatus enum
        /// needs an explicit cast.
        /// </summary>
        public int IfAudit { get; set; }

        public int RedWord { get; set; }

        public int IfYearBill { get; set; }

        public int SettleStyle { get; set; }

        public int SettleState { get; set; }

        public int Atid { get; set; }

        public int ARAPACID { get; set; }

        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public int IsCheckAccount { get; set; }

        public int Reconciliation { get; set; }

        /// <summary>
        /// This is a public field, not a property, so reflection that looks only at properties will
        /// not find it.
        /// </summary>
        public List<ExpenseBillDetailOutputEntity> Details = new List<ExpenseBillDetailOutputEntity>();

        public List<ATypeDetailEntity> MultAType { get; set; }

        //付款物流单主要是excel导入新增用到
        public int ImportType { get; set; } = -999;
    }

    /// <summary>
    /// Detail row for output. It adds SFullName, DFullName and EFullName beside the ids, uses
    /// UserCode and FullName where ExpenseBillDetailEntity has lower-case names, and has no
    /// ShareFee.
    /// </summary>
    public class ExpenseBillDetailOutputEntity: BillBase_DetailsModel
    {
        public BillType BillType { get; set; }

        public int AID { get; set; }

        public string FullName { get; set; }

        public string UserCode { get; set; }

        public decimal Total { get; set; }

        public string Remarks { get; set; }

        public string TeamNo { get; set; }

        public int SID { get; set; }

        public string SFullName { get; set; }

        public decimal NTotal { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public bool Draft { get; set; }

        public int RedWord { get; set; }
    }
}
