/*
 * Has the same void PackageParameter shape as the expense and sale order services, taking a
 * SaleBillInput.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Api.OtherParameterTask.Salebill
{
    public interface IApiSaleBillService
    {
        void PackageParameter(CoreModules.Application.Sale.SaleBill.Dtos.SaleBillInput input);
    }
}
