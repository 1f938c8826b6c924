/*
 * Lists the page's permission checks for the base limit action: one save check that ties the Save
 * power item to the parameter name save.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.BasicConfigModules.BusinessIni.IniProduct.Edit;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniProduct
{
    /// <summary>
    /// Registers the opening stock page for permission checks.
    /// </summary>
    [Power("期初库存",false)]
    public class IniProductPageAction : BasePageLimitAction<IniProductPagePowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            var items = new List<LimitItem>();

            // The lambda reads this[Save] only when the check invokes it, not while the list is
            // built.
            items.AddRange(new LimitItem[]
             {
               new LogicItemAction(new HasItemPower(()=>this[IniProductPagePowerItem.Save])){ParamName = "save"},
             });
            return items;
        }
    }
}
