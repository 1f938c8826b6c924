/*
 * Audits a BillInputDto subtype and returns a BillResultOutput. Implementers also act as save
 * providers and license identifiers.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// 请示服务接口
    /// </summary>
    public interface IAuditBillAppProvider<TDto> 
        : ISaveBillProvider,IBillProvider,ILicenseIdentifier 
        where TDto:BillInputDto
    {
        BillResultOutput Auditing(TDto obj);
    }
}
