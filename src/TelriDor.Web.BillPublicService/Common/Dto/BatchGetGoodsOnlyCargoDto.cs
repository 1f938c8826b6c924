/*
 * Groups a PID, a KID, an item ID and a BillType enum value from TelriDor.Web.Models as one plain
 * item.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
namespace TelriDor.Web.BillPublicService.Common.Dto
{
    public class BatchGetGoodsOnlyCargoDto
    {
        public int PID { get; set; }

        public int KID { get; set; }

        public int ItemId { get; set; }

        public BillType BillType { get; set; }
    }
}
