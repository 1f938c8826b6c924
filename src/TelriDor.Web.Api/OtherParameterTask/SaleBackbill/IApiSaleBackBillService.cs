/*
 * Unlike the other PackageParameter services, this one returns an ApiResponse for the given
 * SaleBackBillInput instead of void.
 */
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.OtherParameterTask.SaleBackbill
{
    public interface IApiSaleBackBillService
    {
        ApiResponse PackageParameter(CoreModules.Application.Sale.SaleBackBill.Dtos.SaleBackBillInput input);
    }
}
