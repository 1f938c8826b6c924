/*
 * Supplies the EqMakerAsAutoAudit flag, read from user configuration on each access.
 */
using Galbenia.Dependency;

namespace TelriDor.Web.BillPublicService.Auditing
{
    public class DefaultBillAuditingActionSettings : IBillAuditingActionSettings, ISingletonDependency
    {
        public bool EqMakerAsAutoAudit => TelriDor.Web.Config.UserConfigSetting.EqMakerAsAutoAudit;
    }
}
