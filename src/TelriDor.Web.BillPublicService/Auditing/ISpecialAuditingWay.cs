using Galbenia.Dependency;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 制单人同审核人: the audit mode tried before the configured one (SpecialAuditingWay)
    /// </summary>
    public interface ISpecialAuditingWay : IBillAuditingWay, ITransientDependency
    {
    }
}
