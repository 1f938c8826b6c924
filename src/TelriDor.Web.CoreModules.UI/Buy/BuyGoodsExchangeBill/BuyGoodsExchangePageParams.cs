/*
 * Holds the query parameters for the purchase goods-exchange bill page, adding a stop marker and a
 * quality-check-rejection flag to the shared bill parameters.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyGoodsExchangeBill
{
    public class BuyGoodsExchangePageParams : BillPageBaseParams
    {
        /// <summary>
        /// 标记
        /// </summary>
        public int IsStop { get; set; }
        /// <summary>
        /// 是否质检不通过单据生成采购换货单
        /// </summary>
        public bool IsBuyQCRejectGenBill { get; set; }
    }
}
