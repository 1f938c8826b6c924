/*
 * Page-level bill header that adds the adjust mode to the shared BillHeaderDto.
 */
namespace TelriDor.Web.CoreModules.UI.Expense.AdPriceBill
{
    public class AdPriceBillHeaderDto:TelriDor.Web.BillPublicService.Common.Dto.BillHeaderDto
    {
        /// <summary>
        /// 0：调整金额，1：调后单价，2：任意数量，
        /// </summary>
        public int AdjustType { get; set; }
    }
}
