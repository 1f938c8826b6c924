/*
 * Holds one detail row of a processing-fee-add bill as plain settable properties. There is no
 * logic, so every value is set and checked by the code that builds or reads it.
 */
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Domain
{
    public class ProcessingFeeAddBillDetailEntity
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
        /// <summary>
        /// Each amount comes as a plain and an N-prefixed pair, and this class never sets one from
        /// the other.
        /// </summary>
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public int ShowOrder { get; set; }
        public int AlertDay { get; set; }
        public bool IfStopMoney { get; set; }
        public bool Draft { get; set; }
        public bool IsIni { get; set; }

        public BillType BillType { get; set; }
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
}
