/*
 * Describes one component line of a combination: product ids and codes, CombinationQty,
 * CombinationPrice, Total, KID location and tracking flags. Total is stored as assigned and is not
 * derived from quantity and price. IfSerial and IfUseGoodsNum are bool here but int in
 * PTypeInfoDto, so copying between the two needs a conversion.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class CombinationDetailDto
    {
        public int PID { get; set; }
        public string UserCode { get; set; }  
        public string FullName { get; set; }  
        public string Unit { get; set; }  
        public decimal CombinationQty { get; set; }
        public decimal CombinationPrice { get; set; }
        public decimal Total { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }  
        public string Standard { get; set; }  
        public string EntryCode { get; set; }  
        public string MultEntryCode { get; set; }  
        public string Remark { get; set; }  
        public int KID { get; set; }
        public string KFullName { get; set; }  
        public decimal TotalRate { get; set; }
        public bool IfSerial { get; set; }
        public int SerialCount { get; set; }
        public int ItemTypeID { get; set; }
        public int CostingMethod { get; set; }
        public bool IfUseGoodsNum { get; set; }
    }

}
