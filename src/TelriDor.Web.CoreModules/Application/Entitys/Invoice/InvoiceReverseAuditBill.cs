/*
 * One bill in a reverse-audit request: bill key plus audit flag, auditor and reviser. CheckTime
 * defaults to the creation time, Reviser to 0 and BillCode to an empty string.
 */
using System;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice
{
    public class InvoiceReverseAuditBill : IBillIndexEntity
    {
        public InvoiceReverseAuditBill()
        {
        }
        public int IfAudit { get; set; }
        public int Auditor { get; set; }
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        public string BillCode { get; set; }= "";
        public DateTime? CheckTime { get; set; }= DateTime.Now;
        public int Reviser { get; set; }= 0;
    }
}
