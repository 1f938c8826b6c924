/*
 * Decides whether the current user holds a quality-inspection item permission. Invoke casts the
 * requested power to QcItemPagePowerItem and returns the matching LimitSetting flag. Pages name
 * the power they need through AuthorityProviderAttribute, as QcItemLine and QcItemList do with
 * SeePage.
 */
using System.Security;
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Base.QcItem.PageRefrences;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime;

namespace TelriDor.Web.BasicConfigModules.Base.QcItem
{
    /// <summary>
    /// 品检项目权限验证
    /// </summary>
    public class QcItemLimitValidator : ILimitValidator, ITransientDependency
    {
        public bool Invoke(Core.Operator.ILimitData data)
        {
            // LimitEnum must hold a QcItemPagePowerItem value, or none of the comparisons below
            // will match.
            var power = (QcItemPagePowerItem)data.LimitEnum;
            // Each of the nine powers maps to exactly one LimitSetting flag, and the first match
            // decides the result.
            if (power == QcItemPagePowerItem.SeePage)
                return LimitSetting.LIMIT_PTYPE_QC_PROJECT_VIEW;
            else if (power == QcItemPagePowerItem.Add)
                return LimitSetting.LIMIT_PTYPE_QC_PROJECT_ADD;
            else if (power == QcItemPagePowerItem.Modify)
                return LimitSetting.LIMIT_PTYPE_QC_PROJECT_MODIFY;
            else if (power == QcItemPagePowerItem.Classify)
                return LimitSetting.LIMIT_PTYPE_QC_PROJECT_CLASSIFY;
            else if (power == QcItemPagePowerItem.Stop)
                return LimitSetting.LIMIT_PTYPE_QC_PROJECT_STOP;
            else if (power == QcItemPagePowerItem.Delete)
                return LimitSetting.LIMIT_PTYPE_QC_PROJECT_DELETE;
            else if (power == QcItemPagePowerItem.Print)
                return LimitSetting.LIMIT_PTYPE_QC_PROJECT_PRINT;
            else if (power == QcItemPagePowerItem.Import)
                return LimitSetting.LIMIT_PTYPE_QC_PROJECT_IMPORT;
            else if (power == QcItemPagePowerItem.Export)
                return LimitSetting.LIMIT_PTYPE_QC_PROJECT_EXPORT;
            // Any power not listed above is allowed rather than denied.
            return true;
        }
    }

}
