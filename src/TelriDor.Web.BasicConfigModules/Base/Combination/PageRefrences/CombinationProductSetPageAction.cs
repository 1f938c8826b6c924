/*
 * Declares the permission items for the combination product set page.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Combination.PageRefrences
{
    using TelriDor.Web.Core.Operator.Power;
    using System.Collections.Generic;

    public class CombinationProductSetPageAction : BasePageLimitAction<CombinationProductSetPagePowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            var itemList = new List<LimitItem>();
            // "save" is granted only when the page's Save power is held and at least one of the
            // two sale settings, bill or modify, is on.
            itemList.Add(new LogicItemAction(new HasItemPower(() => this[CombinationProductSetPagePowerItem.Save] && (Config.LimitSetting.LIMIT_SALE_BILL || Config.LimitSetting.LIMIT_SALE_MODIFY))) { ParamName = "save" });            
            return itemList;
        }
    }
}
