/*
 * Handles only the save operation for buy order bills: it binds IBuyOrderBillAppService to
 * BillType, prepares the BuyOrderBillInput from Param[0] and saves it. Any other method name
 * returns an error result without calling the service.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 采购订单
    /// </summary>
    public class BuyOrderBillInvoker : BillInvoker, IBillInvoker
    {
        public BuyOrderBillInvoker(Type serviceType, string methodName, object[] param, BillType billType) : base(serviceType, methodName, param, billType)
        {
        }

        public ExecuteResult Invoke()
        {
            // This error result, with an empty message, is returned for pass, redword or any other
            // name.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // A case-insensitive comparison means "Save" also matches.
            if (MethodName.ToLower() == "save")
            {
                result = SaveBill();
            }
            return result;
        }

        private ExecuteResult SaveBill()
        {
            try
            {
                var _billAppService = Manger.Resolve<IBuyOrderBillAppService>();
                (_billAppService as IBillBaseAppService).Bind(BillType);
                // A Param[0] of the wrong type gives null, which throws on the next line and is
                // caught.
                var input = Param[0] as BuyOrderBillInput;
                input.ImportType = 1000;
                // Non-positive ids become -1, so 0 is sent as -1 and 4 stays 4.
                if (input.BillNumberId <= 0)
                {
                    input.BillNumberId = -1;
                }
                var result = _billAppService.Save(input);
                return new ExecuteResult(ApiCode.Success, "单据保存调用成功！", result);
            }
            catch (Exception ex)
            {
                // The error result does not carry the exception message; that message appears only
                // in the log.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据保存调用失败，请确认后重试！");
            }
        }
    }
}
