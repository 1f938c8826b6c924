/*
 * Supplies the function-permission items for the stock allotment bill page.
 */
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Stocks.StockAllotBill
{
    /// <summary>
    /// 要货单page
    /// </summary>
    public class StockAllotBillPageAction : BasePageLimitAction<StockAllotBillPowerItem>
    {
        /// <summary>
        /// 获取功能权限
        /// </summary>
        /// <returns></returns>
        public override List<LimitItem> GetLimitItem()
        {
            List<LimitItem> items = new List<LimitItem>();
            // The item is read lazily from the Save power, and the page sees it under the name
            // "save".
            items.Add(new LogicItemAction(() => base[StockAllotBillPowerItem.Save]) { ParamName = "save" });
            return items;
        }
    
        
    }
}
