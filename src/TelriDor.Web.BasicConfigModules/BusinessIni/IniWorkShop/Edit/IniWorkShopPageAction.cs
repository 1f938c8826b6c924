/*
 * Defines the permission group for the workshop opening-stock page and exposes one limit item
 * named "save". Its check reads the Save power item, and that name matches the MethodAuthority on
 * EditIni_Weighted.Save.
 */
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniWorkShop.Edit
{
    /// <summary>
    /// 车间期初页面权限操作类
    /// </summary>
    [Power("期初库存")]
    public class IniWorkShopPageAction : BasePageLimitAction<IniWorkShopPagePowerItem>
    {
        /// <summary>
        /// 获取权限下子项
        /// </summary>
        public override List<LimitItem> GetLimitItem()
        {
            List<LimitItem> LimitList = new List<LimitItem>();
            //保存数据权限
            LimitList.Add(new LogicItemAction(() => base[IniWorkShopPagePowerItem.Save]) { ParamName = "save" });
            return LimitList;
        }
    }
}
