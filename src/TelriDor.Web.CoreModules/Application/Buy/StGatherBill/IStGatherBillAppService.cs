/*
 * Declares a two-call contract for StGatherBillInput: Save and Pass, each returning a
 * BillResultOutput.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.StGatherBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Buy.StGatherBill
{
    public interface IStGatherBillAppService
    {
        BillResultOutput Save(StGatherBillInput input);

        BillResultOutput Pass(StGatherBillInput input);
    }
}
