/*
 * Routes a retail bill API call to IRetailBillAppService by lower-cased method name, with save,
 * pass and red-word actions and an ApiCode.NULL response for anything else. Save and pass convert
 * ApiParameter.Body into RetailBillInput and default ImportType rather than overwrite it, so a
 * positive value from the caller reaches the service. Red-word sends Bill and SkipConfirm from a
 * BillAuditRedWordDto.
 */
namespace TelriDor.Web.Api.Invoker.Bill
{
    using System;
    using CoreModules.Application.Sale.RetailBill;
    using CoreModules.Application.Sale.RetailBill.Dtos;
    using TelriDor.Web.Api.Dto;
    using Models;
    public class RetailBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.RETAILSALE_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    apiResponse = this.SaveBill();
                    break;
                case "pass":
                    apiResponse = this.PassBill();
                    break;
                case "redword":
                    apiResponse = this.RedWord();
                    break;
                default:
                    break;
            }
            return apiResponse;
        }

        ApiResponse SaveBill()
        {
            var m_BillApp = IocManager.Resolve<IRetailBillAppService>(new { config = Config });
            RetailBillInput input = ConvertEntity<RetailBillInput>(ApiParameter.Body);
            // Only a zero or negative ImportType is replaced: 0 becomes 1000, while a sent value
            // such as 2 is kept.
            if (input.ImportType <= 0)
            {
                input.ImportType = 1000;
            }
            // A BillNumberId of zero or below is sent as -1; a positive id passes unchanged.
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            var result = m_BillApp.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        ApiResponse PassBill()
        {
            var m_BillApp = IocManager.Resolve<IRetailBillAppService>(new { config = Config });
            RetailBillInput input = ConvertEntity<RetailBillInput>(ApiParameter.Body);
            if (input.ImportType <= 0)
            {
                input.ImportType = 1000;
            }
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            var result = m_BillApp.Pass(input);
            // SUCCESS is returned whatever Pass reports; exceptions from the service are not
            // caught here.
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }
        ApiResponse RedWord()
        {
            var m_BillApp = IocManager.Resolve<IRetailBillAppService>(new { config = Config });
            // The red-word body uses its own DTO, so neither ImportType nor BillNumberId is
            // defaulted on this path.
            BillAuditRedWordDto input = ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);
            var result = m_BillApp.RedWord(input.Bill, input.SkipConfirm);
            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);
        }
    }
}
