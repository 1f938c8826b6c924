/*
 * Carries the parameters linking an OriginalBilltype to a TargetBilltype. These include
 * BillNumberIds as a string next to a single long BillNumberId, order and product id lists, Ktype
 * ids with names, flags and a date range held as strings. OrderIds and DetailProductIds start
 * null. The class implements TelriDor.IDto and has no EntityClass attribute.
 */
using Galbenia.Web.Ajax;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    public class LoadOtherBillDto:TelriDor.IDto
    {
        public string BillNumberIds { get; set; }
        public long BillNumberId { get; set; }
        public List<int> OrderIds { get; set; }
        public List<int> DetailProductIds { get; set; }
        public int OriginalBilltype { get; set; }
        public int TargetBilltype { get; set; }
        public bool Isimportprice { get; set; }
        public bool IsSerial { get; set; }
        public int Eid { get; set; }
        public int BID { get; set; }
        public int Kid { get; set; }
        public string Kfullname { get; set; }
        public int KOutid { get; set; }
        public string KOutfullname { get; set; }
        public int Kinid { get; set; }
        public string Kinfullname { get; set; }
        public bool IsSumproduct { get; set; }
        public int IsInOut { get; set; }
        public string RequestDate { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public decimal inputplanqty { get; set; }
    }
}
