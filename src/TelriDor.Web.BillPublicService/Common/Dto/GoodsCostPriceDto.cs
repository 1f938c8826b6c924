/*
 * Carries a GoodsCostPrice for one PID, KID and GoodsNumber, with a quantity. ProduceDate and
 * ValidDate are strings, so they are not checked as dates here.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class GoodsCostPriceDto
    {
        public int PID { get; set; }
        public int KID { get; set; }
        public decimal Qty { get; set; }
        public string ProduceDate { get; set; }  
        public string ValidDate { get; set; }  
        public string GoodsNumber { get; set; }  
        public decimal GoodsCostPrice { get; set; }
    }
}
