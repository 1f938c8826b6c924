/*
 * Takes a SaleOrder_SaveBillInput and returns void, in the same shape as the expense and sale bill
 * services.
 */
namespace TelriDor.Web.Api.OtherParameterTask.SaleOrder
{
    public interface IApiSaleOrderBillService
    {
        void PackageParameter(CoreModules.Application.Sale.SaleOrderBill.Dtos.SaleOrder_SaveBillInput input);
    }
}
