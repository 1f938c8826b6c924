/*
 * Routes one named operation on an allot bill to the allot bill application service and wraps the
 * outcome in an ExecuteResult. Invoke lowercases MethodName and dispatches to SaveBill, PassBill
 * or RedWord. Each of these resolves the service from the container inherited from BillInvoker,
 * binds it to the stored BillType, prepares its input from Param and calls the service. Exceptions
 * inside those three methods are logged and turned into an error result instead of propagating.
 */
using Galbenia.Dependency;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 调拨单
    /// </summary>
    public class AllotBillInvoker : BillInvoker, IBillInvoker
    {
        /// <summary>
        /// All state is stored by the base constructor, which also resolves the logger and
        /// configuration.
        /// </summary>
        public AllotBillInvoker(Type serviceType, string methodName, object[] param, BillType billType) : base(serviceType, methodName, param, billType)
        {
        }

        public ExecuteResult Invoke()
        {
            // This is the fallback for any method name other than save, pass or redword: an error
            // code with an empty message.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // Lowercasing makes the match case-insensitive, so "Save" and "SAVE" both reach
            // SaveBill; this line runs outside any try block.
            switch (MethodName.ToLower())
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

        private ExecuteResult SaveBill()
        {
            try
            {
                // The service is bound to BillType before use; the as cast yields null for a
                // service that does not implement IBillBaseAppService, and the exception this
                // causes is caught below.
                var _billAppService = Manger.Resolve<IAllotBillAppService>();
                (_billAppService as IBillBaseAppService).Bind(BillType);
                // Param[0] must be an AllotBillInput; any other type gives null, the next line
                // throws, and the catch returns the error result.
                var input = Param[0] as AllotBillInput;
                input.ImportType = 1000;
                // Any non-positive id is normalized to -1: 0 or -7 become -1, while 12 stays 12.
                if (input.BillNumberId <= 0)
                {
                    input.BillNumberId = -1;
                }
                var result = _billAppService.Save(input);
                return new ExecuteResult(ApiCode.Success, "单据保存调用成功！", result);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据保存调用失败，请确认后重试！");
            }
        }

        private ExecuteResult PassBill()
        {
            try
            {
                var _billAppService = Manger.Resolve<IAllotBillAppService>();
                (_billAppService as IBillBaseAppService).Bind(BillType);
                var input = Param[0] as AllotBillInput;
                // The input gets the same preparation as in SaveBill: ImportType 1000 and the same
                // id normalization before Pass.
                input.ImportType = 1000;
                if (input.BillNumberId <= 0)
                {
                    input.BillNumberId = -1;
                }
                var result = _billAppService.Pass(input);

                return new ExecuteResult(ApiCode.Success, "单据过账调用成功！", result);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据过账调用失败，请确认后重试！");
            }
        }

        private ExecuteResult RedWord()
        {
            try
            {
                var _billAppService = Manger.Resolve<IAllotBillAppService>();
                (_billAppService as IBillBaseAppService).Bind(BillType);

                bool isSave = false;
                // The second parameter is optional: [page] gives isSave false and [page, true]
                // gives true. If Param[1] is not a boxed bool, the cast throws and the catch
                // handles it.
                if (Param.Length > 1 && (bool)Param[1])
                {
                    isSave = true;
                }
                // A Param[0] of another type reaches the service as null.
                var result = _billAppService.RedWord(Param[0] as BillAuditRedWordPageParam, isSave);
                return new ExecuteResult(ApiCode.Success, "单据红冲调用成功！", result);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据红冲调用失败，请确认后重试！");
            }
        }
    }
}
