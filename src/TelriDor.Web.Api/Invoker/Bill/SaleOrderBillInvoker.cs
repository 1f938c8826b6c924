/*
 * Handles sale order bill calls. Execute dispatches on the lower-cased method name. SaveBill
 * deserializes the request body into a save input, adjusts it, and passes it to the resolved sale
 * order service.
 */
namespace TelriDor.Web.Api.Invoker.Bill
{
    using CoreModules.Application.Sale.SaleOrderBill;
    using CoreModules.Application.Sale.SaleOrderBill.Dtos;
    using TelriDor.Web.Api.Dto;
    using Models;

    /// <summary>
    /// 销售订单单据调用器 (FxApi.SaleOrderBill): only "save"; other methods return the ApiCode.NULL response
    /// </summary>
    public class SaleOrderBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.SALEORDER_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);
            // Lower-casing makes the match case-insensitive, so "Save" and "SAVE" both reach
            // SaveBill.
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    apiResponse = this.SaveBill();
                    break;
            }
            return apiResponse;
        }

        ApiResponse SaveBill()
        {
            // The invoker's Config is passed as the constructor argument named config.
            var billService = IocManager.Resolve<ISaleOrderBillAppService>(new { config = Config });
            SaleOrder_SaveBillInput input = ConvertEntity<SaleOrder_SaveBillInput>(ApiParameter.Body);
            // Every bill saved through this path is stamped with import type 1000.
            input.ImportType = 1000;
            // A bill number id that is not positive, such as 0, is set to -1 before saving.
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            var result = billService.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }
    }
}
