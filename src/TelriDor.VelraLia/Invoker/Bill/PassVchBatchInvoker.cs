/*
 * Runs batch posting of bills through IPassVchBatch. Invoke accepts only the method name
 * "batchpass", compared case-insensitively; any other name returns an Error result with an empty
 * message. BatchPass casts Param[0] to BillBatchPassInfoDto, calls the service with a second
 * argument of 0, and wraps the return value in a Success result. Any exception is logged by its
 * message and turned into a fixed Error result.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 单据过账批处理
    /// </summary>
    public class PassVchBatchInvoker : BillInvoker, IBillInvoker
    {
        /// <summary>
        /// 单据过账批处理调用
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="methodName"></param>
        /// <param name="param"></param>
        /// <param name="billType"></param>
        public PassVchBatchInvoker(Type serviceType, string methodName, object[] param, BillType billType)
            : base(serviceType, methodName, param, billType)
        {

        }

        /// <summary>
        /// 调用方法
        /// </summary>
        /// <returns></returns>
        public ExecuteResult Invoke()
        {
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // Any casing such as "BatchPass" matches; no other operation is handled.
            if (MethodName.ToLower() == "batchpass")
            {
                result = BatchPass();
            }
            return result;
        }


        /// <summary>
        /// 批量过账 单据
        /// </summary>
        /// <returns></returns>
        ExecuteResult BatchPass()
        {
            try
            {
                var service = Manger.Resolve<TelriDor.Web.CoreModules.Application.Common.IPassVchBatch>();
                // Param[0] is cast with as, so a value of another type is handed to the service as
                // null.
                var data = service.BatchPass(Param[0] as BillBatchPassInfoDto, 0);
                return new ExecuteResult(ApiCode.Success, "单据批量过账调用成功！", data);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据批量过账调用失败，请确认后重试！");
            }
        }

    }

}
