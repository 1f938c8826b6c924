/*
 * Answers the page permission checks declared through AuthorityProvider by mapping each
 * PtypeBrandPagePowerItem to its matching LimitSetting flag.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeBrand
{
    /// <summary>
    /// 权限验证
    /// </summary>
    public class PtypeBrandPageLimitValidator : ILimitValidator, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            // The cast assumes LimitEnum holds a PtypeBrandPagePowerItem value.
            PtypeBrandPagePowerItem limitEnum = (PtypeBrandPagePowerItem)data.LimitEnum;
            if (limitEnum == PtypeBrandPagePowerItem.SeePage)
                return LimitSetting.LIMIT_PTYPEBRAND_BASE_VIEW;
            if (limitEnum == PtypeBrandPagePowerItem.Add)
                return LimitSetting.LIMIT_PTYPEBRAND_BASE_ADD;
            if (limitEnum == PtypeBrandPagePowerItem.Modify)
                return LimitSetting.LIMIT_PTYPEBRAND_BASE_MODIFY;
            if (limitEnum == PtypeBrandPagePowerItem.Classify)
                return LimitSetting.LIMIT_PTYPEBRAND_BASE_CLASSIFY;
            if (limitEnum == PtypeBrandPagePowerItem.Stop)
                return LimitSetting.LIMIT_PTYPEBRAND_BASE_STOP;
            if (limitEnum == PtypeBrandPagePowerItem.Delete)
                return LimitSetting.LIMIT_PTYPEBRAND_BASE_DELETE;
            if (limitEnum == PtypeBrandPagePowerItem.Print)
                return LimitSetting.LIMIT_PTYPEBRAND_BASE_PRINT;
            // Import is always granted, without reading any LimitSetting flag.
            if (limitEnum == PtypeBrandPagePowerItem.Import)
                return true;
            if (limitEnum == PtypeBrandPagePowerItem.Export)
                return LimitSetting.LIMIT_PTYPEBRAND_BASE_EXPORT;

            // Any value not listed above, including unknown enum values, is granted.
            return true;
        }
    }
}
