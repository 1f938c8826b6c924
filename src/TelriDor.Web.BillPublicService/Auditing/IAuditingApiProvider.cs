using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 审核接口
    /// </summary>
    public interface IAuditingApiProvider
    {
        /// <summary>
        /// 审核（关联记账凭证）和 （记账凭证）审核接口
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        TelriDor.ResultInfo Auditing(AuditingApiParams args);
    }
}
