/*
 * Passes voucher requests on to the Ac SDK's IVoucherService: query, create, batch create, delete
 * and batch delete. Execute lower-cases the method name and picks one handler inside the delegate
 * passed to ExecuteAcApi; unmatched names return ApiCode.NULL. Each handler resolves the service
 * anew, converts the body to that operation's request type and calls the matching service method.
 * It then wraps the result through ConvertToApiResponseEntity, whose type argument gives the
 * payload type for that operation.
 */
extern alias AcSdk;
using AcSdk::Ac.Sdk.S3.IService.External;
using AcSdk::Ac.Sdk.S3.Model;
using AcSdk::Ac.Sdk.S3.Model.Request.External;
using AcSdk::Ac.Sdk.S3.Model.Response;
using AcSdk::Ac.Sdk.S3.Model.Response.External;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Api.Invoker.Bill
{
    public class AcVoucherInvoker : BillInvoker
    {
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
                    case "create":
                        ret = Create();
                        break;
                    case "batchcreate":
                        ret = BatchCreate();
                        break;
                    case "delete":
                        ret = Delete();
                        break;
                    case "batchdelete":
                        ret = BatchDelete();
                        break;
                }
                return ret;
            });
        }

        private ApiResponse Query()
        {
            var acService = IocInstance.Resolve<IVoucherService>();
            var req = this.ConvertEntity<RequestVoucherQuery>(ApiParameter.Body);
            var result = acService.Query(req);

            // Query results come back as paged data holding a list of ResponseVoucherQuery.
            return this.ConvertToApiResponseEntity<ResponsePageData<List<ResponseVoucherQuery>>>(result);
        }

        private ApiResponse Create()
        {
            var acService = IocInstance.Resolve<IVoucherService>();
            var req = this.ConvertEntity<RequestVoucherCreate>(ApiParameter.Body);
            var result = acService.Create(req);

            return this.ConvertToApiResponseEntity<bool>(result);
        }

        private ApiResponse BatchCreate()
        {
            var acService = IocInstance.Resolve<IVoucherService>();
            // The body must be a JSON array of voucher requests. BatchDelete below takes a single
            // RequestVoucherBatchDelete object instead.
            var req = this.ConvertEntity<List<RequestVoucherCreate>>(ApiParameter.Body);
            var result = acService.BatchCreate(req);

            // Batch creation yields a list of strings rather than a bool.
            return this.ConvertToApiResponseEntity<List<string>>(result);
        }

        private ApiResponse Delete()
        {
            var acService = IocInstance.Resolve<IVoucherService>();
            var req = this.ConvertEntity<RequestVoucherDelete>(ApiParameter.Body);
            var result = acService.Delete(req);

            return this.ConvertToApiResponseEntity<bool>(result);
        }

        private ApiResponse BatchDelete()
        {
            var acService = IocInstance.Resolve<IVoucherService>();
            var req = this.ConvertEntity<RequestVoucherBatchDelete>(ApiParameter.Body);
            var result = acService.BatchDelete(req);

            return this.ConvertToApiResponseEntity<ResponseVoucherDelete>(result);
        }
    }
}
