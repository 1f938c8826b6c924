/*
 * Declares only Save and Pass for StChangePriceBillInput, each returning a BillResultOutput, with
 * no inherited provider interfaces.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.StChangePriceBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Buy.StChangePriceBill
{
    public interface IStChangePriceBillAppService
    {
        BillResultOutput Save(StChangePriceBillInput input);

        BillResultOutput Pass(StChangePriceBillInput input);
    }
}
