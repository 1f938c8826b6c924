/*
 * Builds the lend page's limit items: one Save permission check named "save", in a new list on
 * each call.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Stocks.LendBill
{
    public class LendBillPageAction : BasePageLimitAction<LendBillPowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            var limits = new List<LimitItem>();

            // The indexer lookup is deferred until the lambda is invoked.
            limits.Add(new LogicItemAction(() => this[LendBillPowerItem.Save])
            {
                ParamName = "save"
            });

            return limits;
        }
    }
}
