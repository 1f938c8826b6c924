/*
 * Holds one row keyed by BillID, DealBID and PID, with its quantity, discount money and price.
 * Unlike most sibling DTOs, it has no EntityClass attribute.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    public class BtypeRemenberByPidDto
    {        
        public long BillID { get; set; }
        public int DealBID { get; set; }
        public int PID { get; set; }
        public decimal Qty { get; set; }
        public decimal DiscountMoney { get; set; }
        public decimal Price { get; set; }
    }
}
