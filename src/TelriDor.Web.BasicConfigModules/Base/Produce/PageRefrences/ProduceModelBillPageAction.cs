/*
 * Limit action for the production model bill page, tied to its power item type. It returns a new,
 * empty limit-item list on every call.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Produce.PageRefrences
{
    public class ProduceModelBillPageAction : BasePageLimitAction<ProduceModelBillPagePowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            var items = new List<LimitItem>();
            return items;
        }
    }
}
