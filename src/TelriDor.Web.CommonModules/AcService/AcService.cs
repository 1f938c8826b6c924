/*
 * Calls account, voucher-type and voucher services resolved from the IoC container and turns their
 * ApiResult replies into AcApiResult. Each method resolves its service by interface with an empty
 * name on every call. Failures are written to the log but never thrown, so callers must check code
 * or data themselves.
 */
extern alias AcSdk;
using AcSdk::Tallenex.Sdk.S3;
using AcSdk::Tallenex.Sdk.S3.Model;
using AcSdk::Ac.Sdk.S3.IService;
using AcSdk::Ac.Sdk.S3.Model;
using TelriDor.Web.CommonModules.AcService.Model;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CommonModules.AcService
{
    /// <inheritdoc/>
    public class AcService: IAcService
    {
        /// <inheritdoc/>
        public AcApiResult<int> CreateAccount(CreateAccountEntity model)
        {
            var acAccountService = IocInstance.Resolve<IAccountService>("");
            var param = model.MapTo<CreateAccountEntity, CreateAccountParams>();
            var result = acAccountService.Create(param);
            var res = result.MapTo<ApiResult<int>, AcApiResult<int>>();
            // A non-positive data value is treated as a failed create; the message is logged, but
            // the mapped result is still returned unchanged.
            if (res.data <= 0)
            {
                IocInstance.Log.Error( "总账接口创建会计科目调用失败：" + res.message);
            }

            return res;
        }

        public AcApiResult<bool> HasCostTypeVoucher(DateTime startDate)
        {
            var acAccountService = IocInstance.Resolve<IDetermineTypeService>("");
            var result = acAccountService.HasCostTypeVoucher(startDate);
            var res = result.MapTo<ApiResult<bool>, AcApiResult<bool>>();
            return res;
        }

        public AcApiResult<BatchCreateVouchersResponse> BatchCreateVouchers(Dictionary<int, long[]> dicParams)
        {
            var acAccountService = IocInstance.Resolve<IVoucherService>("");
            var result = acAccountService.BatchCreateVouchers(dicParams);
            if (result.code == 200)
            {
                var response = new BatchCreateVouchersResponse();
                response.Fail = result.data.Count;
                // Each entry in the returned data counts as one failure, and the rest of all
                // submitted ids count as successes; e.g. arrays of 3 and 2 ids with 1 returned
                // entry give Success 4, Fail 1.
                response.Success = dicParams.Values.Select(p => p.Count()).Sum() - response.Fail;
                if (response.Fail > 0)
                {
                    IocInstance.Log.Error(
                        "总账接口批量生成凭证调用：" + result.data.ToJsonString());
                }
                return new AcApiResult<BatchCreateVouchersResponse>(response);
            }
            else
            {
                IocInstance.Log.Error(
                    "总账接口批量生成凭证调用：" + result.ToJsonString());
                // A non-200 reply carries no counts: data is null, and code and message are copied
                // from the service reply.
                return new AcApiResult<BatchCreateVouchersResponse>(null) { code = result.code, message = result.message };
            }
        }

    }
}
