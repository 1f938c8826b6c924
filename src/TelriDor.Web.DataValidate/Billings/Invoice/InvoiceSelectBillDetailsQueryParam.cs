/*
 * Carries a bill number id and a type, both as strings, for a detail lookup.
 */
using System;
using System.Web;

namespace TelriDor.Web.DataValidate.Billings.Invoice
{
    [Serializable]
    public class InvoiceSelectBillDetailsQueryParam
    {
        public string billnumberid { get; set; }
        public string nType { get; set; }
    }
}
