/*
 * Holds Btype contact, employee and discount data as plain properties. BuyDiscount and
 * SaleDiscount are nullable and start null, while Rate reads 0 when unset. TelAndAddress is stored
 * separately and is not built from TEL and LinkAddress.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class BtypeDto
    {
        public string FullName { get; set; }
        public string TelAndAddress { get; set; }
        public string TEL { get; set; }
        public string LinkMan { get; set; }
        public string LinkAddress { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int CID { get; set; }
        public decimal? BuyDiscount { get; set; }
        public decimal? SaleDiscount { get; set; }
        public decimal Rate { get; set; }
    }
}
