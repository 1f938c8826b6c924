/*
 * Lists the lend-back page's limit items: a single Save permission check under the parameter name
 * "save", built fresh on each call.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Stocks.LendBackBill
{
    public class LendBackBillPageAction : BasePageLimitAction<LendBackBillPowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            var limits = new List<LimitItem>();

            // The permission is looked up through the indexer each time the lambda runs, not when
            // the item is created.
            limits.Add(new LogicItemAction(() => this[LendBackBillPowerItem.Save])
            {
                ParamName = "save"
            });

            return limits;
        }
    }
}
