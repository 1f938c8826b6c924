/*
 * Handles API requests for BillType.盘盈入库单 bills. Execute picks a handler from the request's method
 * name. Each handler converts the request body into an OverFlowBillInput, fills in defaults and
 * hands it to IOverFlowBillAppService. Save and pass prepare the input the same way and differ
 * only in the service method called and the message returned.
 */
using Galbenia;
using Galbenia.Dependency;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill;
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill.Dtos;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Api.Invoker.Bill
{
    public class OverFlowBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.盘盈入库单;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // An unmatched method name falls through the switch and returns this ApiCode.NULL
            // response unchanged.
            var apiResponse = new ApiResponse(ApiCode.NULL);
            // Lower-casing makes the match case-insensitive, so "Save" and "SAVE" both reach
            // SaveBill.
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    apiResponse = SaveBill();
                    break;
                case "pass":
                    apiResponse = PassBill();
                    break;
            }

            return apiResponse;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        private ApiResponse SaveBill()
        {
            // The service is resolved on each call, with this invoker's Config passed as the
            // constructor argument named config.
            IOverFlowBillAppService overFlowBillAppService = IocManager.Resolve<IOverFlowBillAppService>(new { config = this.Config });
            var input = ConvertEntity<OverFlowBillInput>(this.ApiParameter.Body);
            // A positive ImportType from the caller is kept; 0 or a negative value becomes 1000.
            if (input.ImportType <= 0)
                input.ImportType = 1000;
            // A non-positive BillNumberId becomes -1, so 0 and -5 both reach the service as -1.
            if (input.BillNumberId <= 0)
                input.BillNumberId = -1;
            var outPut = overFlowBillAppService.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", outPut);
        }

        /// <summary>
        /// 过账单据
        /// </summary>
        private ApiResponse PassBill()
        {
            IOverFlowBillAppService overFlowBillAppService = IocManager.Resolve<IOverFlowBillAppService>(new { config = this.Config });
            var input = ConvertEntity<OverFlowBillInput>(this.ApiParameter.Body);
            if (input.ImportType <= 0)
                input.ImportType = 1000;
            if (input.BillNumberId <= 0)
                input.BillNumberId = -1;
            var outPut = overFlowBillAppService.Pass(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", outPut);
        }
    }
}
