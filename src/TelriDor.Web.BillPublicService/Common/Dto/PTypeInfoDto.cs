/*
 * Holds product attributes for one PID. IfSerial, IfUseGoodsNum and Deleted are ints rather than
 * bools, and PQType is paired with a decimal PQRatio.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    public class PTypeInfoDto
    {
        public int PID { get; set; }
        public int IfSerial { get; set; }
        public int BrandID { get; set; }
        public int ItemTypeid { get; set; }
        public string ItemTypeFullName { get; set; }  
        public int IfUseGoodsNum { get; set; }
        public int Deleted { get; set; }
        public int PQType { get; set; }
        public decimal PQRatio { get; set; }
    }
}
