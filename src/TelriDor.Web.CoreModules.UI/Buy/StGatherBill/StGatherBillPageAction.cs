/*
 * Lists the gather bill page's one limit item, named "save", whose lambda reads the Save power
 * each time it is evaluated.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.StGatherBill
{
    public class StGatherBillPageAction : BasePageLimitAction<StGatherBillPagePowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            var actions = new List<LimitItem>
            {
                new LogicItemAction(() => base[StGatherBillPagePowerItem.Save]) {ParamName = "save"}
            };
            return actions;
        }
    }
}
