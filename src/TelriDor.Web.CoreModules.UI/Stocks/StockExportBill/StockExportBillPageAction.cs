/*
 * Declares the page's permission list: a single entry named "save", whose value comes lazily from
 * the base indexer with the Save power item.
 */
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Stocks.StockExportBill
{
  /// <summary>
  ///     页面权限
  /// </summary>
  public class StockExportBillPageAction : BasePageLimitAction<StockExportBillPowerItem>
  {
    public override List<LimitItem> GetLimitItem()
    {
      var limitList = new List<LimitItem>();
      limitList.Add(new LogicItemAction(() => this[StockExportBillPowerItem.Save])
      {
        ParamName = "save"
      });
      return limitList;
    }
  }
}
