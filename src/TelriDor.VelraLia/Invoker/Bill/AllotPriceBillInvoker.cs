/*
 * Routes one named operation on an allot price bill to its application service and wraps the
 * outcome in an ExecuteResult. Invoke lowercases MethodName and chooses SaveBill, PassBill or
 * RedWord. Each of these resolves IAllotPriceBillAppService through the inherited container, binds
 * it to BillType, adapts the input taken from Param and calls the matching service method. Any
 * exception in those three methods is logged and reported as an error result.
 */
using Galbenia.Dependency;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    public class AllotPriceBillInvoker : BillInvoker, IBillInvoker
    {
        public AllotPriceBillInvoker(Type serviceType, string methodName, object[] param, BillType billType) : base(serviceType, methodName, param, billType)
        {
        }

        public ExecuteResult Invoke()
        {
            // An unrecognised method name leaves this error result, with an empty message, as the
            // return value.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // The comparison is case-insensitive; a null MethodName would throw here, outside the
            // try blocks.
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
                // Binding to BillType happens on every call, before the input is read.
                var _billAppService = Manger.Resolve<IAllotPriceBillAppService>();
                (_billAppService as IBillBaseAppService).Bind(BillType);
                // A wrong input type gives null, and the property set on the next line throws into
                // the catch.
                var input = Param[0] as AllotPriceBillInput;
                // Every imported bill is marked with ImportType 1000 before it is saved.
                input.ImportType = 1000;
                // The id is normalized so that anything at or below zero is sent as -1, e.g. 0
                // becomes -1 and 5 is kept.
                if (input.BillNumberId <= 0)
                {
                    input.BillNumberId = -1;
                }
                var result = _billAppService.Save(input);
                return new ExecuteResult(ApiCode.Success, "单据保存调用成功！", result);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据保存调用失败，请确认后重试！");
            }
        }

        private ExecuteResult PassBill()
        {
            try
            {
                var _billAppService = Manger.Resolve<IAllotPriceBillAppService>();
                (_billAppService as IBillBaseAppService).Bind(BillType);
                // The input must again be an AllotPriceBillInput; it is prepared exactly as for
                // saving.
                var input = Param[0] as AllotPriceBillInput;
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
                var _billAppService = Manger.Resolve<IAllotPriceBillAppService>();
                (_billAppService as IBillBaseAppService).Bind(BillType);

                bool isSave = false;
                // The && short-circuits, so a one-element Param never reads Param[1]; a non-bool
                // second element throws on the cast and is caught.
                if (Param.Length > 1 && (bool)Param[1])
                {
                    isSave = true;
                }
                // isSave is passed along unchanged with the page parameter.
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
