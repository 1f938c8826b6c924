/*
 * One audit action applied to a list of bills, with its flag, auditor and check time.
 */
using System.Collections.Generic;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice
{
    public class InvoiceBatchAudit : IBillAudit
    {
        public InvoiceBatchAudit()
        {
        }
        public int IfAudit { get; set; }
        public int Auditor { get; set; }
        /// <summary>
        /// Filled with the local time at construction; BillList starts null.
        /// </summary>
        public DateTime? CheckTime { get; set; } = DateTime.Now;
        public IList<InvoiceAuditBill> BillList { get; set; }
    }
}
