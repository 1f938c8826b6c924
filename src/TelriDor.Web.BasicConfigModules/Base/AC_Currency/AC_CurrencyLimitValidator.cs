/*
 * Checks currency page permissions by mapping each AC_CurrencyPagePowerItem to one LimitSetting
 * flag. The currency pages attach it through AuthorityProvider.
 */
using Galbenia.Dependency;
using TelriDor.Web.BasicConfigModules.Base.AC_Currency.Action;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.BasicConfigModules.Base.AC_Currency
{
    /// <summary>
    /// 货币权限校验
    /// </summary>
    public class AC_CurrencyLimitValidator : ILimitValidator, ITransientDependency
    {
        /// <summary>
        /// Casts data.LimitEnum to AC_CurrencyPagePowerItem and returns the matching LimitSetting
        /// flag. For example, Delete returns LIMIT_CURRENCY_BASE_DELETE.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            AC_CurrencyPagePowerItem item = (AC_CurrencyPagePowerItem)data.LimitEnum;
            if (item == AC_CurrencyPagePowerItem.SeePage)
            {
                return LimitSetting.LIMIT_CURRENCY_BASE_VIEW;
            }
            if (item == AC_CurrencyPagePowerItem.Add)
            {
                return LimitSetting.LIMIT_CURRENCY_BASE_ADD;
            }
            if (item == AC_CurrencyPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_CURRENCY_BASE_MODIFY;
            }
            if (item == AC_CurrencyPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_CURRENCY_BASE_DELETE;
            }
            if (item == AC_CurrencyPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_CURRENCY_BASE_PRINT;
            }
            if (item == AC_CurrencyPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_CURRENCY_BASE_EXPORT;
            }
            // Any enum value not listed above is allowed.
            return true;
        }
    }
}
