/*
 * Decides whether a permission on this page is granted. It maps the requested permission item to a
 * fixed global LimitSetting flag, and grants any item that has no mapping.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList
{
    /// <summary>科汁页权限 添加权限不管 其他权限跟据参数(LimitSetting)进行限制，满足参数的小机将提供权限</summary>
    public class Ac_ItemsLimitValidator : ILimitValidator, ITransientDependency
    {
        /// <summary>
        /// Each known permission maps to one global setting; any other value, including the add and
        /// classify items not listed, is granted.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            // The limit value is cast straight to the page's enum; a number with no matching
            // member still casts and falls through to the final grant.
            Ac_ItemsPagePowerItem limitEnum = (Ac_ItemsPagePowerItem)data.LimitEnum;
            if (limitEnum == Ac_ItemsPagePowerItem.SeePage)
            {
                return LimitSetting.LIMIT_FIXED_ALL_VIEW;
            }
            else if (limitEnum == Ac_ItemsPagePowerItem.Add)
            {
                // Add and Classify are checked against their own settings, just like the other
                // items.
                return LimitSetting.LIMIT_FIXED_ALL_ADD;
            }
            else if (limitEnum == Ac_ItemsPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_FIXED_ALL_MODIFY;
            }
            else if (limitEnum == Ac_ItemsPagePowerItem.Classify)
            {
                return LimitSetting.LIMIT_FIXED_ALL_CLASSIFY;
            }
            else if (limitEnum == Ac_ItemsPagePowerItem.Stop)
            {
                return LimitSetting.LIMIT_FIXED_ALL_STOP;
            }
            else if (limitEnum == Ac_ItemsPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_FIXED_ALL_DELETE;
            }
            else if (limitEnum == Ac_ItemsPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_FIXED_ALL_PRINT;
            }
            else if (limitEnum == Ac_ItemsPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_FIXED_ALL_EXPORT;
            }
            // Any item without a branch above is allowed.
            return true;
        }
    }
}
