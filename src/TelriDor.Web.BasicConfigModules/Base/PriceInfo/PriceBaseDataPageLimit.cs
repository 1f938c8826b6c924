/*
 * Checks whether the current operator may perform an action on the price base-data page. The
 * requested action is cast to PriceBaseDataPagePowerItem and answered with the matching global
 * LimitSetting flag.
 */
using Galbenia.Dependency;

using TelriDor.Web.Core.Operator;
using TelriDor.Web.Config;


namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    /// <summary>
    /// 价格页面权限验证
    /// </summary>
    public class PriceBaseDataPageLimit : ILimitValidator, ITransientDependency
    {
        public PriceBaseDataPageLimit()
        {
        }

        public bool Invoke(ILimitData data)
        {
            PriceBaseDataPagePowerItem item = (PriceBaseDataPagePowerItem)data.LimitEnum;
            if (item == PriceBaseDataPagePowerItem.SaveDraft)
            {
                return LimitSetting.LIMIT_PRICE_BASEINFO_SET;
            }
            if (item == PriceBaseDataPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_PRICE_BASEINFO_PRINT;
            }
            if (item == PriceBaseDataPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_PRICE_BASEINFO_IMPORT;
            }
            // Any action not listed above, including later enum members, is allowed without a
            // check.
            return true;
        }
    }


}
