/*
 * Answers whether the current operator may perform an action on the area pages by mapping the
 * requested permission item to its LimitSetting flag; AreaList names it in its AuthorityProvider
 * attribute with SeePage.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.OpManage.Core;

namespace TelriDor.Web.BasicConfigModules.Base.Area
{
    public class AreaLimitValidator : ILimitValidator, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            // The request's LimitEnum is read as an AreaPagePowerItem, so only items of that enum
            // are matched below.
            var enumdata = (AreaPagePowerItem)data.LimitEnum;
            if (enumdata == AreaPagePowerItem.SeePage)
                return LimitSetting.LIMIT_AREA_BASE_VIEW;
            if (enumdata == AreaPagePowerItem.Add)
                return LimitSetting.LIMIT_AREA_BASE_ADD;
            if (enumdata == AreaPagePowerItem.Modify)
                return LimitSetting.LIMIT_AREA_BASE_MODIFY;
            if (enumdata == AreaPagePowerItem.Classify)
                return LimitSetting.LIMIT_AREA_BASE_CLASSIFY;
            if (enumdata == AreaPagePowerItem.Stop)
                return LimitSetting.LIMIT_AREA_BASE_STOP;
            if (enumdata == AreaPagePowerItem.Delete)
                return LimitSetting.LIMIT_AREA_BASE_DELETE;
            if (enumdata == AreaPagePowerItem.Print)
                return LimitSetting.LIMIT_AREA_BASE_PRINT;
            if (enumdata == AreaPagePowerItem.Import)
                return LimitSetting.LIMIT_AREA_BASE_IMPORT;
            // Any item not tested above, including an unknown value, falls through and is allowed.
            if (enumdata == AreaPagePowerItem.Export)
                return LimitSetting.LIMIT_AREA_BASE_EXPORT;
            else return true;
        }
    }
}
