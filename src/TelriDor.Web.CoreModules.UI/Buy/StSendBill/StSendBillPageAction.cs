/*
 * Gives the Save power to the page as a limit item named "save"; the lambda waits to read the
 * power until the item is evaluated.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Buy.StSendBill
{
    public class StSendBillPageAction : BasePageLimitAction<StSendBillPagePowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            var actions = new List<LimitItem>
            {
                new LogicItemAction(()=>base[StSendBillPagePowerItem.Save]){ParamName = "save"}
            };
            return actions;
        }
    }
}
