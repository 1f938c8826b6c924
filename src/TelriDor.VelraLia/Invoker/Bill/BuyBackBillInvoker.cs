/*
 * Routes one named operation on a buy-back bill to IBuyBackBillAppService and wraps the outcome in
 * an ExecuteResult. Invoke lowercases MethodName and selects SaveBill, PassBill or RedWord. Only
 * SaveBill binds the service to BillType; PassBill and RedWord call the service without that step.
 * Each method logs any exception and returns an error result instead of throwing.
 */
using Galbenia.Dependency;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 退货单
    /// </summary>
    public class BuyBackBillInvoker : BillInvoker, IBillInvoker
    {
        public BuyBackBillInvoker(Type serviceType, string methodName, object[] param, BillType billType) : base(serviceType, methodName, param, billType)
        {
        }

        public ExecuteResult Invoke()
        {
            // Names other than save, pass or redword return this error with an empty message.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // The match is case-insensitive.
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
                // The service is bound to BillType before it receives the input.
                var _billAppService = Manger.Resolve<IBuyBackBillAppService>();
                (_billAppService as IBillBaseAppService).Bind(BillType);
                // The input type here spells its id property BillNumberID; a Param[0] of another
                // type gives null and throws on the next line.
                var input = Param[0] as BuyBackBillInput;
                input.ImportType = 1000;
                // Non-positive ids become -1: 0 and -3 both become -1, while 8 is unchanged.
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
                // No Bind(BillType) call is made before Pass in this method.
                var _billAppService = Manger.Resolve<IBuyBackBillAppService>();
                var input = Param[0] as BuyBackBillInput;
                // The input is prepared as in SaveBill: ImportType 1000 and id normalization.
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

        private ExecuteResult RedWord()
        {
            try
            {
                // The service is used here without binding it to BillType.
                var _billAppService = Manger.Resolve<IBuyBackBillAppService>();

                bool isSave = false;
                // isSave is true only for a second element that is the boxed value true; a missing
                // element gives false.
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
