/*
 * Routes a sale goods-exchange bill API call to ISaleGoodsExchangeBillAppService. Execute picks
 * save, pass or red-word from the lower-cased method name, and each action resolves its own
 * service with Config. The service result is returned as the payload of a SUCCESS response, and
 * unknown names give the ApiCode.NULL response.
 */
namespace TelriDor.Web.Api.Invoker.Bill
{
    using System;
    using CoreModules.Application.Sale.SaleGoodsExchangeBill;
    using CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos;
    using TelriDor.Web.Api.Dto;
    using Models;
    public class SaleGoodsExchangeBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.SALEGOODS_EXCHANGE_VCHTYPE;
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
            var m_BillApp = IocManager.Resolve<ISaleGoodsExchangeBillAppService>(new { config = Config });
            SaleGoodsExchangeBillInput input = ConvertEntity<SaleGoodsExchangeBillInput>(ApiParameter.Body);
            // ImportType is always overwritten with 1000 here, so any value the caller sent is
            // discarded.
            input.ImportType = 1000;
            // Ids of zero or below go on as -1: 0 becomes -1 and 8 stays 8.
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            var result = m_BillApp.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        ApiResponse PassBill()
        {
            var m_BillApp = IocManager.Resolve<ISaleGoodsExchangeBillAppService>(new { config = Config });
            SaleGoodsExchangeBillInput input = ConvertEntity<SaleGoodsExchangeBillInput>(ApiParameter.Body);
            input.ImportType = 1000;
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            // Pass receives input shaped exactly as in SaveBill, and its result is returned under
            // SUCCESS whatever it holds; any exception from it leaves this method uncaught.
            var result = m_BillApp.Pass(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }

        ApiResponse RedWord()
        {
            var m_BillApp = IocManager.Resolve<ISaleGoodsExchangeBillAppService>(new { config = Config });
            // Red-word sends Bill and SkipConfirm from BillAuditRedWordDto, with no id or
            // ImportType defaulting.
            BillAuditRedWordDto input = ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);
            var result = m_BillApp.RedWord(input.Bill, input.SkipConfirm);
            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);
        }
    }
}
