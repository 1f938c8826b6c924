/*
 * Routes API calls for retail return bills to IRetailBackBillAppService, with only save and pass
 * handled. Any other method name, redword included, gets the ApiCode.NULL response. Both handlers
 * convert the body into RetailBackBillInput before resolving the service. They default ImportType
 * to interface import when it is not positive and turn a non-positive BillNumberId into -1.
 */
using Galbenia.Dependency;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.RetailBackBill;
using TelriDor.Web.CoreModules.Application.Sale.RetailBackBill.Dtos;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Api.Invoker.Bill
{
    public class RetailBackBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.RetailBackBill;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);
            var apiMethod = ApiParameter.ApiMethod.Method.ToLower();
            switch (apiMethod)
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

        private ApiResponse SaveBill()
        {
            RetailBackBillInput Dto = this.ConvertEntity<RetailBackBillInput>(ApiParameter.Body);
            // A positive ImportType from the caller is kept; 0 or below becomes interface import.
            if (Dto.ImportType <= 0)
            {
                Dto.ImportType = (int)ImportSourceEnum.接口调入;
            }
            // This DTO names the id BillNumberId. Values of zero or below, for example 0, become
            // -1.
            if (Dto.BillNumberId <= 0)
            {
                Dto.BillNumberId = -1;
            }

            // Resolved only after the DTO is prepared, so a body that fails conversion never
            // reaches the service.
            var service = IocManager.Resolve<IRetailBackBillAppService>(new { Config });
            BillResultOutput result = service.Save(Dto);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        private ApiResponse PassBill()
        {
            RetailBackBillInput Dto = this.ConvertEntity<RetailBackBillInput>(ApiParameter.Body);
            if (Dto.ImportType <= 0)
            {
                Dto.ImportType = (int)ImportSourceEnum.接口调入;
            }
            if (Dto.BillNumberId <= 0)
            {
                Dto.BillNumberId = -1;
            }
            var service = IocManager.Resolve<IRetailBackBillAppService>(new { Config });
            // Posts with the same ImportType and id handling as SaveBill.
            BillResultOutput result = service.Pass(Dto);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }
    }
}
