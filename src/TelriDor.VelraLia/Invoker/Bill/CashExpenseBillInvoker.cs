/*
 * Routes one named operation on a cash expense bill to ICashExpenseBillAppService and wraps the
 * outcome in an ExecuteResult. Invoke lowercases MethodName and selects SaveBill, PassBill or
 * RedWord. Only SaveBill binds the service to BillType. PassBill wraps its work in two try blocks,
 * and RedWord calls the service directly. Each path logs exceptions and returns an error result.
 */
using Galbenia.Dependency;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 现金支付
    /// </summary>
    public class CashExpenseBillInvoker : BillInvoker, IBillInvoker
    {
        public CashExpenseBillInvoker(Type serviceType, string methodName, object[] param, BillType billType) : base(serviceType, methodName, param, billType)
        {
        }

        public ExecuteResult Invoke()
        {
            // Unmatched method names fall through to this error with an empty message.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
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
                // SaveBill binds the service to BillType before the input is prepared.
                var _billAppService = Manger.Resolve<ICashExpenseBillAppService>();
                (_billAppService as IBillBaseAppService).Bind(BillType);
                var input = Param[0] as CashExpenseBillInput;
                input.ImportType = 1000;
                // The id property here is BillNumberID; any value at or below zero is sent as -1,
                // e.g. -2 becomes -1.
                if (input.BillNumberID <= 0)
                {
                    input.BillNumberID = -1;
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
                // The inner catch handles every exception from resolution through Pass. The outer
                // catch therefore sees only exceptions thrown by the inner handler itself, for
                // example by Logger.Error, and it returns the same error result.
                try
                {
                    // This call is made without binding the service to BillType.
                    var _billAppService = Manger.Resolve<ICashExpenseBillAppService>();
                    var input = Param[0] as CashExpenseBillInput;
                    // The input gets the same ImportType 1000 and id normalization as in SaveBill.
                    input.ImportType = 1000;
                    if (input.BillNumberID <= 0)
                    {
                        input.BillNumberID = -1;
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
                // RedWord also calls the service without binding it.
                var _billAppService = Manger.Resolve<ICashExpenseBillAppService>();

                bool isSave = false;
                // The second element is optional; when present it must be a boxed bool, and only
                // true sets isSave.
                if (Param.Length > 1 && (bool)Param[1])
                {
                    isSave = true;
                }
                // A Param[0] that is not a BillAuditRedWordPageParam is passed to the service as
                // null.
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
