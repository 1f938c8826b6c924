/*
 * Passes a bill entity DTO that has a parameterless constructor. Implementers also identify a
 * license.
 */
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.Core.Billings
{
    public interface IPassBillCoreAppProvider<T>
        :IPassBillProvider,
        IBillProvider,
        ILicenseIdentifier
        where T : BillEntityDto, new()
    {
        BillResultOutput Pass(T input);
    }
}
