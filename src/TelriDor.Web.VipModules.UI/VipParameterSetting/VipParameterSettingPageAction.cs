/*
 * Declares the client-side limits of the VIP parameter setting page. The power check is wrapped in
 * a lambda, so the indexer is read when HasItemPower invokes it, not when the list is built.
 */
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace TelriDor.Web.VipModules.UI.VipParameterSetting
{
    public class VipParameterSettingPageAction : BasePageLimitAction<VipParameterSettingPowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            List<LimitItem> LimitItem = new List<LimitItem>();
            // The client's "save" flag follows the Save power item.
            LimitItem.Add(new LogicItemAction(new HasItemPower(() => this[VipParameterSettingPowerItem.Save])) { ParamName = "save" });
            return LimitItem;
        }
    }
}
