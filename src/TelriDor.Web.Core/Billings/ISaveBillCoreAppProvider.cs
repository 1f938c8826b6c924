/*
 * Saves a bill entity DTO that has a parameterless constructor. Implementers also identify a
 * license.
 */
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.Core.Billings
{
    public interface ISaveBillCoreAppProvider<T>
        :
        ISaveBillProvider,
        IBillProvider,
        ILicenseIdentifier
        where T : BillEntityDto, new()
    {
        BillResultOutput Save(T input);
    }
}
