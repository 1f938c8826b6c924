/*
 * Holds one detail row of a pay-add bill as returned to callers and has no behaviour;
 * PayAddBillOutputEntity.Details lists these rows. Its fields match PayAddBillDetailEntity except
 * AlertDay, which is nullable here.
 */
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain
{
    public class AddebtBillDetailOutputEntity
    {
        public Int32 __RowIndex { get; set; }

        public Int64 BillNumberID { get; set; }

        public string Remarks { get; set; }

        public Int32 BID { get; set; }

        public string FullName { get; set; }

        public string UserCode { get; set; }

        public Int32 RedWord { get; set; }

        public Int32 TeamNo { get; set; }

        public Int32 ID { get; set; }

        public Int32 SID { get; set; }

        public Decimal Total { get; set; }

        public Decimal NTotal { get; set; }

        public Decimal CompleteTotal { get; set; }

        public Decimal NCompleteTotal { get; set; }

        public Decimal IniCompleteTotal { get; set; }

        public Decimal IniNCompleteTotal { get; set; }

        public Decimal ChargeOffTotal { get; set; }

        public Decimal NChargeOffTotal { get; set; }

        public Int32 ShowOrder { get; set; }

        /// <summary>
        /// Unlike the Int32 AlertDay on the input detail row, this int? can be null, so readers
        /// must handle a missing value.
        /// </summary>
        public int? AlertDay { get; set; }

        public Boolean IfStopMoney { get; set; }

        public Boolean Draft { get; set; }

        public Boolean IsIni { get; set; }

        public BillType BillType { get; set; }

        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
}
