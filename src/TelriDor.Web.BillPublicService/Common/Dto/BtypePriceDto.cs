/*
 * Pairs a buy price type and a sale price type as two int values.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class BtypePriceDto
    {
        public int BuyPriceType { get; set; }
        public int SalePriceType { get; set; }
    }
}
