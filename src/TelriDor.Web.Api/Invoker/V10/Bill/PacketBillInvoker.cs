/*
 * Routes packet bill API calls to the packet bill application service. Execute lowercases the
 * requested method name and dispatches "save", "pass" or "redword" to a private handler. Any other
 * name returns the default ApiCode.NULL response. Each handler resolves IPacketBillAppService with
 * the invoker's Config, converts the request body to an input DTO, calls the service and wraps its
 * result in a success response. Save and pass prepare their input the same way, while red-word
 * reads the bill and a skip-confirmation flag.
 */
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Invoker.Bill;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using System;
using TelriDor.Web.CoreModules.Application.Stocks.PacketBill;
using TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Api.Invoker.V10.Bill
{
    public class PacketBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.PACKET_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            var result = new ApiResponse(ApiCode.NULL);//默认返回

            //处理对应的方法
            string method = apiParameter.ApiMethod.Method.ToLower();
            //根据不同明细类型，进行不同的转换
            switch (method)
            {
                case "save":
                    result = SaveBill();
                    break;

                case "pass":
                    result = PassBill();
                    break;

                case "redword":
                    result = RedWord();
                    break;
            }
            return result;
        }

        private ApiResponse SaveBill()
        {
            var service = IocManager.Resolve<IPacketBillAppService>(new { config = Config });

            // 组装查询参数
            var queryInput = ConvertEntity<PacketBillInput>(ApiParameter.Body);
            // Stamped on every saved bill, whatever the body sent.
            queryInput.ImportType = 1000;// 接口导入

            // Any zero or negative id, such as 0, becomes -1 before saving; positive ids pass
            // through unchanged.
            if (queryInput.BillNumberID <= 0)
            {
                queryInput.BillNumberID = -1;
            }

            var result = service.Save(queryInput);

            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        private ApiResponse PassBill()
        {
            var service = IocManager.Resolve<IPacketBillAppService>(new { config = Config });

            // 组装查询参数
            var queryInput = ConvertEntity<PacketBillInput>(ApiParameter.Body);
            queryInput.ImportType = 1000;// 接口导入

            // Same normalisation as SaveBill, so both paths give the service the id in the same
            // form.
            if (queryInput.BillNumberID <= 0)
            {
                queryInput.BillNumberID = -1;
            }

            var result = service.Pass(queryInput);

            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }

        private ApiResponse RedWord()
        {
            var service = IocManager.Resolve<IPacketBillAppService>(new { config = Config });

            // 组装查询参数
            var queryInput = ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);

            var result = service.RedWord(queryInput.Bill, queryInput.SkipConfirm);

            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);
        }
    }
}
