/*
 * Exposes an account query from the external Ac SDK. The lower-cased "query" method runs inside
 * the delegate given to ExecuteAcApi.
 */
extern alias AcSdk;
using AcSdk::Ac.Sdk.S3.IService.External;
using AcSdk::Ac.Sdk.S3.Model;
using AcSdk::Ac.Sdk.S3.Model.Request.External;
using AcSdk::Ac.Sdk.S3.Model.Response.External;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Api.Invoker.Bill
{
    public class AcAccountInvoker : BillInvoker
    {
        /// <summary>
        /// NOT_VCHTYPE ties this invoker to no bill type.
        /// </summary>
        protected override BillType BillTypes() => BillType.NOT_VCHTYPE;

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            return this.ExecuteAcApi(() =>
            {
                var ret = new ApiResponse(ApiCode.NULL);

                switch (apiParameter.ApiMethod.Method.ToLower())
                {
                    case "query":
                        ret = Query();
                        break;
                }
                return ret;
            });
        }

        private ApiResponse Query()
        {
            var acService = IocInstance.Resolve<IAccountService>();
            var req = this.ConvertEntity<RequestAccountQuery>(ApiParameter.Body);
            var result = acService.Query(req);

            // The type argument sets the payload type: a list of ResponseAccountQuery.
            return this.ConvertToApiResponseEntity<List<ResponseAccountQuery>>(result);
        }
    }
}
