/*
 * Saves a BillInputDto subtype and returns a BillResultOutput. Implementers also identify a
 * license.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// 保存单据接口
    /// </summary>
    public interface ISaveBillAppProvider<TDto>
        :
        ISaveBillProvider,
        IBillProvider,
        ILicenseIdentifier where TDto : BillInputDto
    {
        BillResultOutput Save(TDto obj);
    }
}
