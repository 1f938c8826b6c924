/*
 * Declares the permission rules for the opening-stock page. It returns one rule, named "save",
 * which is granted when the user holds the page's Save power and either the gathering-bill or
 * gathering-modify limit.
 */
namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Edit
{
    using System.Collections.Generic;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Operator.Power;

    /// <summary>
    ///     期初库存页面操作控制
    /// </summary>
    /// <seealso cref="TelriDor.Web.Core.Operator.Power.BasePageLimitAction{IniStockPagePowerItem}" />
    [PowerAttribute("期初库存")]
    public class IniStockPageAction : BasePageLimitAction<IniStockPagePowerItem>
    {
        /// <summary>
        ///     获取页面权限限制列表
        /// </summary>
        /// <returns></returns>
        public override List<LimitItem> GetLimitItem()
        {
            var ret = new List<LimitItem>();

            ret.Add(new LogicItemAction(new HasItemPower(() =>
            {
                // The Save power alone is not enough; one of the two gathering limits must also be
                // set.
                return (this[IniStockPagePowerItem.Save] && (LimitSetting.LIMIT_GATHERING_BILL || LimitSetting.LIMIT_GATHERING_MODIFY)); 
            })) { ParamName = "save" });

            return ret;
        }
    }
}
