/*
 * Adds the same integer settle-style code to the shared bill header for payment bills.
 */
using TelriDor.Web.BillPublicService.Common.Dto;
namespace TelriDor.Web.CoreModules.UI.Arap.PaymentBill
{
    public class PayMentBillHeaderDto:BillHeaderDto
    {
        /// <summary>
        /// 1资金账户 2存款账户
        /// </summary>
        public int SettleStyle { get; set; }
    }
}
