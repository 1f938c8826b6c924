/*
 * Limit action for the production model list page, tied to its power item type. It builds and
 * returns an empty limit-item list each time.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.Produce.PageRefrences
{
    public class ProduceModelPageAction : BasePageLimitAction<ProduceModelPagePowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            var items = new List<LimitItem>();
            return items;
        }
    }
}
