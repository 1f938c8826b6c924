/*
 * Maps each carriage page power item to its LimitSetting flag, so an AuthorityProvider attribute
 * that names this validator grants access from the current settings.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Carriage
{
    using TelriDor.Web.Core.Operator;
    using Galbenia.Dependency;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Operator.Power;

    public class CarriageLimitValidator : ILimitValidator, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            CarriagePagePowerItem item = (CarriagePagePowerItem)data.LimitEnum;
            if (item == CarriagePagePowerItem.SeePage)
            {
                return LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_VIEW;
            }
            if (item == CarriagePagePowerItem.Add)
            {
                return LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_ADD;
            }
            if (item == CarriagePagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_MODIFY;
            }
            if (item == CarriagePagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_DELETE;
            }
            if (item == CarriagePagePowerItem.Print)
            {
                return LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_PRINT;
            }
            // Export returns its own flag. Any item not matched above returns true, while SeePage
            // through Print each require their own setting.
            return ((item != CarriagePagePowerItem.Export) || LimitSetting.LIMIT_COMMON_EXPANDCOM_CARRIAGE_EXPORT);
        }
    }
}
