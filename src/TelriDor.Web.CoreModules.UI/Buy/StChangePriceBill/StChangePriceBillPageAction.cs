/*
 * Builds the page's single limit item, named "save", whose lambda reads the Save power only when
 * the item is evaluated, not when the list is built.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Operator.Power;


namespace TelriDor.Web.CoreModules.UI.Buy.StChangePriceBill
{
    public class StChangePriceBillPageAction : BasePageLimitAction<StChangePriceBillPagePowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            var actions = new List<LimitItem>
            {
                new LogicItemAction(() => base[StChangePriceBillPagePowerItem.Save]) {ParamName = "save"}
            };
            return actions;
        }
    }
}
