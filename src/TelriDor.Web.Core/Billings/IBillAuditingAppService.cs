/*
 * Audits a bill entity DTO that has a parameterless constructor.
 */
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.Core.Billings
{
    public interface IBillAuditingAppService<T>
        where T: BillEntityDto, new()
    {
        BillResultOutput Auditing(T input);
    }
}
