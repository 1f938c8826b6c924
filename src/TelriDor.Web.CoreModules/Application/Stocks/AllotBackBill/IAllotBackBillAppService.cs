/*
 * Contract for the allot return bill service.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill
{
    /// <summary>
    /// It inherits the base, save and pass contracts, but not IBillAuditingAppService.
    /// </summary>
    public interface IAllotBackBillAppService : IBillBaseAppService, ISaveBillCoreAppProvider<AllotBackBillInput>, IPassBillCoreAppProvider<AllotBackBillInput>
    {
        AllotBackBillOutput LoadBill(long billNumberID);
    }
}
