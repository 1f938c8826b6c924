/*
 * Read-side header of a settle-pay bill. It extends BillBase_IndexModel with parties, currency and
 * rate, totals and charge-off amounts, audit and settlement status, and its detail rows as
 * PreSettlePayBillDetailOutputEntity. Many fields match PreSettlePayBillEntity by name, but
 * IfAudit is an int here rather than IfAuditStatus.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models.Bill;
using Galbenia;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain
{
    /// <summary>
    /// Aggregate root of the settle-pay bill as read back; each header owns its Details list and is
    /// tied to them by the Galbenia Agg attribute.
    /// </summary>
    [Agg(root = true)]
    public class PreSettlePayBillOutputEntity : BillBase_IndexModel
    {

        public int BID { get; set; }
        public string BFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int DealBID { get; set; } //结算单位
        public string DealBName { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int CID { get; set; }
        public string CName { get; set; }
        public decimal Rate { get; set; }
        public int Poster { get; set; }
        public string PosterName { get; set; }
        /// <summary>
        /// Non-nullable, so an unset check or post time reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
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

        public string RedReason { get; set; }
        public bool Draft { get; set; }
        public int IfAudit { get; set; }
        public int RedWord { get; set; }
        public bool IfYearBill { get; set; }
        public bool IfStopMoney { get; set; }
        public int SettleStyle { get; set; } //结算方式

        public int SettleState { get; set; } //结算状态
        public int ImportType { get; set; }  //导入方式：1-cs 2-bs 3-wv
        public int ATID { get; set; }
        public Int32 ARAPACID { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }

        public bool IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        public DateTime BillTime { get; set; }

        /// <summary>
        /// No initializer, so Details stays null until it is filled; code reading it must allow for
        /// that.
        /// </summary>
        public List<PreSettlePayBillDetailOutputEntity> Details { get; set; }
    }
}
