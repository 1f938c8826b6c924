/*
 * Generates API documentation on the "create" method by running ApiDocCreateTest.Create. Once that
 * call returns, it replies with success and an empty data string.
 */
extern alias AcSdk;
using AcSdk::Ac.Sdk.S3.IService.External;
using AcSdk::Ac.Sdk.S3.Model;
using AcSdk::Ac.Sdk.S3.Model.Request.External;
using AcSdk::Ac.Sdk.S3.Model.Response.External;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask.ApiDoc;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Api.Invoker.Bill
{
    public class ApiDocInvoker : BillInvoker
    {
        protected override BillType BillTypes() => BillType.NOT_VCHTYPE;

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            var ret = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "create":
                    ret = CreateApiDoc();
                    break;
            }
            return ret;
        }
        private ApiResponse CreateApiDoc()
        {
            var api = new ApiDocCreateTest();
            // Exceptions from Create are not caught here, so the success reply is only built after
            // it returns.
            api.Create();

            return new ApiResponse(ApiCode.SUCCESS, "文档生成成功！", "");
        }
    }
}
