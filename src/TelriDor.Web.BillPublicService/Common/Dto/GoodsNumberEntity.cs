/*
 * Represents one goods-number row for a PID and KID, with item, batch dates, QTY, Price, Total,
 * cargo and GoodsOrder. It is Serializable and implements TelriDor.IEntity. Total is stored as
 * given, not computed from QTY and Price.
 */
using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [Serializable()]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class GoodsNumberEntity : TelriDor.IEntity
    {
        public int PID { get; set; }
        public int KID { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public string GoodsNumber { get; set; }  
        public string ProduceDate { get; set; }  
        public string ValidDate { get; set; }  
        public decimal QTY { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public int CargoID { get; set; }
        public string CargoFullName { get; set; }  
        public int GoodsOrder { get; set; }
    }
}
