/*
 * Routes one named operation on a buy bill to IBuyBillAppService and wraps the outcome in an
 * ExecuteResult. Invoke lowercases MethodName and dispatches to PassBill, SaveBill or RedWord.
 * Only PassBill binds the service to BillType; SaveBill and RedWord call it without binding. Every
 * exception inside these methods is logged and returned as an error result.
 */
using Galbenia.Dependency;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 采购单
    /// </summary>
    public class BuyBillInvoker : BillInvoker, IBillInvoker
    {
        public BuyBillInvoker(Type serviceType, string methodName, object[] param, BillType billType) : base(serviceType, methodName, param, billType)
        {
        }

        public ExecuteResult Invoke()
        {
            // A method name outside the three cases yields this error with an empty message.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // Lowercasing allows any casing of the method name.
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

        private ExecuteResult PassBill()
        {
            try
            {
                // PassBill binds the service to BillType before reading the input.
                var _billAppService = Manger.Resolve<IBuyBillAppService>();
                (_billAppService as IBillBaseAppService).Bind(BillType);
                var input = Param[0] as BuyBillInput;
                // The id is normalized before ImportType is set; both are plain assignments, so
                // their order does not change the result.
                if (input.BillNumberId <= 0)
                {
                    input.BillNumberId = -1;
                }
                input.ImportType = 1000;

                // A Param[0] that is not a BuyBillInput has already thrown above and been caught.
                var result = _billAppService.Pass(input);

                return new ExecuteResult(ApiCode.Success, "单据过账调用成功！", result);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据过账调用失败，请确认后重试！");
            }
        }

        private ExecuteResult SaveBill()
        {
            try
            {
                // Save is called on a service that has not been bound to BillType here.
                var _billAppService = Manger.Resolve<IBuyBillAppService>();
                var input = Param[0] as BuyBillInput;
                input.ImportType = 1000;
                // Any id at or below zero is replaced by -1; for example, 0 becomes -1.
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

        private ExecuteResult RedWord()
        {
            try
            {
                // RedWord also proceeds without a Bind call.
                var _billAppService = Manger.Resolve<IBuyBillAppService>();

                bool isSave = false;
                // [page] gives isSave false and [page, true] gives true; a non-bool second element
                // throws and is caught.
                if (Param.Length > 1 && (bool)Param[1])
                {
                    isSave = true;
                }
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
