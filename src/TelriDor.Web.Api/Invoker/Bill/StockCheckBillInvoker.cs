/*
 * Exposes the stock-check bill through the open API with save and pass methods only. Each method
 * resolves IStockCheckBillAppService with the bound Config, converts the stored request body to
 * StockCheckBillInput, and returns the service result in a success response.
 */
using System;
using Galbenia.Dependency;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Core.Billings;
using CoreModule = TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Models;
using TelriDor;
using JalviTec.ORM;

namespace TelriDor.Web.Api.Invoker.Bill
{

    /// <summary>
    /// 现存量单据调用
    /// </summary>
    public class StockCheckBillInvoker : BillInvoker
    {

        protected override BillType BillTypes()
        {
            return BillType.StockCheck_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // Any other method name, including "redword", falls through and returns this
            // ApiCode.NULL response.
            ApiResponse response = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    response = SaveBill();
                    break;
                case "pass":
                    response = PassBill();
                    break;
            }
            return response;

        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        private ApiResponse SaveBill()
        {
            var app = IocManager.Resolve<CoreModule.Stocks.StockCheckBill.IStockCheckBillAppService>(new { configuration = Config });
            var param = ConvertEntity<TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos.StockCheckBillInput>(ApiParameter.Body);
            // No ImportType is set on this bill; only a non-positive number id, e.g. 0, is
            // replaced with -1.
            if (param.BillNumberId <= 0)
            {
                param.BillNumberId = -1;
            }
            var output = app.Save(param);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", output);


        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <returns></returns>
        private ApiResponse PassBill()
        {
            var app = IocManager.Resolve<CoreModule.Stocks.StockCheckBill.IStockCheckBillAppService>(new { configuration = Config });
            var param = ConvertEntity<TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos.StockCheckBillInput>(ApiParameter.Body);
            // Pass applies the same -1 normalization, so both service calls see identical input
            // for the same body.
            if (param.BillNumberId <= 0)
            {
                param.BillNumberId = -1;
            }
            var output = app.Pass(param);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", output);

        }

    }
}
