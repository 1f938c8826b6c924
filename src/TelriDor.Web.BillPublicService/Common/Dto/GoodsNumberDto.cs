/*
 * Carries goods-number data in two blank-line-separated groups: first BillType, ids, Filter,
 * WxProperty and IsAll, then batch values such as GoodsNumber, dates, QTY, Price, Total, cargo,
 * WID and DealBID. These members cover every GoodsNumberEntity property, but ItemId here differs
 * in casing from ItemID there, which matters to any case-sensitive copy by name.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class GoodsNumberDto
    {
        public BillType BillType { get; set; }
        public int PID { get; set; }
        public int KID { get; set; }
        public int BID { get; set; }
        public int SID { get; set; }
        public int ItemId { get; set; }
        public bool IsCombined { get; set; }
        public string Filter { get; set; }
        public int WxProperty { get; set; }
        public int IsAll { get; set; }


        public string GoodsNumber { get; set; }  
        public string ProduceDate { get; set; }  
        public string ValidDate { get; set; }  
        public decimal QTY { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public string ItemName { get; set; }  
        public int CargoID { get; set; }
        public string CargoFullName { get; set; }  
        public int GoodsOrder { get; set; }
        public int WID { get; set; }
        public int DealBID { get; set; }
    }
}
