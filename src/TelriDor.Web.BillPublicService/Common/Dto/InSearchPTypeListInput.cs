/*
 * Holds one product line's inputs: Ktype, cargo, Wtype and DealB ids with their full names, units,
 * InputPrice and item ids. The Assign-prefixed members mirror KID, CargoID, WID and DealBID and
 * start at 0 or an empty string. Their unprefixed counterparts have no string initializers, so
 * KFullname, CargoFullname, WFullname and DealBName start null. Nothing here copies one group into
 * the other.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    public class InSearchPTypeListInput
    {
        public int PID { get; set; }
        public int KID { get; set; }
        public string KFullname { get; set; }  
        public int CargoID { get; set; }
        public string CargoFullname { get; set; }  
        public int UID { get; set; }
        public int MUID { get; set; }
        public decimal InputPrice { get; set; }
        public int ItemTypeid { get; set; }
        public int ItemId { get; set; }
        public int DetailId { get; set; }
        public int WID { get; set; }
        public string WFullname { get; set; }  
        public int DealBID { get; set; }
        public string DealBName { get; set; }  
        public bool IsProduct { get; set; }
        public int AssignKid { get; set; } = 0;
        public string AssignKfullname { get; set; } = "";
        public int AssignCargoid { get; set; } = 0;
        public string AssignCargofullname { get; set; } = "";
        public int AssignWID { get; set; } = 0;
        public string AssignWFullName { get; set; } = "";
        public int AssignDealBID { get; set; } = 0;
        public string AssignDealBName { get; set; } = "";
    }
}
