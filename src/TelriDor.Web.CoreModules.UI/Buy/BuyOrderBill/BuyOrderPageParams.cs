/*
 * Holds the query parameters for the purchase order page, adding a stop marker and a
 * quality-check-rejection flag to the shared bill parameters.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyOrderBill
{
    public class BuyOrderPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 标记
        /// </summary>
        public int IsStop { get; set; }
        /// <summary>
        /// 是否质检不通过单据生成采购单
        /// </summary>
        public bool IsBuyQCRejectGenBill { get; set; }
    }
}
