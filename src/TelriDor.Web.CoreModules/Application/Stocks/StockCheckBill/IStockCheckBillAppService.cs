/*
 * Declares the stock check bill service contract, combining the shared bill, save, pass and
 * license interfaces typed to StockCheckBillInput; unlike the other stock services, it leaves out
 * the auditing interface, and it adds a loader by id.
 */
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill
{
    public interface IStockCheckBillAppService: IBillBaseAppService, ISaveBillCoreAppProvider<StockCheckBillInput>, ISaveBillProvider, IBillProvider, ILicenseIdentifier, IPassBillCoreAppProvider<StockCheckBillInput>, IPassBillProvider
    {
        StockCheckBillOutput LoadBill(long billNumberID);
    }
}
