/*
 * Groups a PID, a KID and a decimal quantity as one plain item.
 */
namespace TelriDor.Web.BillPublicService.Common.Dto
{
    public class BatchGetCostPriceDto
    {
        public int PID { get; set; }
        public int KID { get; set; }
        public decimal Qty { get; set; }
    }
}
