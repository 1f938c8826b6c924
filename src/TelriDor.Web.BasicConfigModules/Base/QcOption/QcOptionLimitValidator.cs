/*
 * Decides whether the current operator holds a given quality-inspection-scheme permission. The
 * AuthorityProvider attributes on QcOptionCopy and QcOptionEdit call Invoke with
 * QcOptionPagePowerItem.SeePage.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.QcOption {
    public class QcOptionLimitValidator : ILimitValidator, ITransientDependency {
        public bool Invoke(ILimitData data) {
            // Invoke maps each QcOptionPagePowerItem value to the LimitSetting flag of the same
            // action.
            QcOptionPagePowerItem _limitType = (QcOptionPagePowerItem)data.LimitEnum;
            if (_limitType == QcOptionPagePowerItem.SeePage) {
                return LimitSetting.LIMIT_PTYPE_QC_OPTION_VIEW;
            }
            else if (_limitType == QcOptionPagePowerItem.Add) {
                return LimitSetting.LIMIT_PTYPE_QC_OPTION_ADD;
            }
            else if (_limitType == QcOptionPagePowerItem.Modify) {
                return LimitSetting.LIMIT_PTYPE_QC_OPTION_MODIFY;
            }
            else if (_limitType == QcOptionPagePowerItem.Delete) {
                return LimitSetting.LIMIT_PTYPE_QC_OPTION_DELETE;
            }
            else if (_limitType == QcOptionPagePowerItem.Print) {
                return LimitSetting.LIMIT_PTYPE_QC_OPTION_PRINT;
            }
            else if (_limitType == QcOptionPagePowerItem.Import) {
                return LimitSetting.LIMIT_PTYPE_QC_OPTION_IMPORT;
            }
            else if (_limitType == QcOptionPagePowerItem.Export) {
                return LimitSetting.LIMIT_PTYPE_QC_OPTION_EXPORT;
            }
            // Any permission item not listed above is granted, so a new enum value is allowed
            // until a branch is added for it.
            return true;
        }
    }
}
