/*
 * Describes one invoice mode: its int code, name, display order and Tax, plus an IsDefault flag
 * held as an int rather than a bool.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class InvoiceModeDto
    {
        public int InvoiceMode { get; set; }
        public string FullName { get; set; }
        public int ShowOrder { get; set; }
        public decimal Tax { get; set; }
        public int IsDefault { get; set; }
    }
}
