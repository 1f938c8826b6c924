/*
 * Maps save, pass and redword requests for a pre-pay bill onto IPreSettlePayBillAppService and
 * reports each outcome as an ExecuteResult. Invoke dispatches on the lower-cased MethodName.
 * SaveBill and PassBill bind the service to BillType, prepare the PreSettlePayBillInput in
 * Param[0] and call the service. RedWord sends Param[0] as a BillAuditRedWordPageParam, plus an
 * optional auto-pass flag from Param[1]. An exception inside a branch is logged by its message and
 * becomes a fixed error result.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.Dtos;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 预付单
    /// </summary>
    public class PreSettlePayBillInvoker : BillInvoker, IBillInvoker
    {
        public PreSettlePayBillInvoker(global::System.Type serviceType, string methodName, object[] param, BillType billType) : base(serviceType, methodName, param, billType)
        { }
        public ExecuteResult Invoke()
        {
            // This is the fallback for an unrecognised method name: an Error result with empty
            // text and no bill.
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
                var service = Manger.Resolve<IPreSettlePayBillAppService>();
                service.Bind(BillType);
                var param = Param[0] as PreSettlePayBillInput;
                // Every save request is stamped with ImportType 1000, replacing any value the
                // caller set.
                param.ImportType = 1000;
                // Ids of zero or below all become -1, e.g. 0 becomes -1, so any non-positive id
                // reaches the service as exactly -1.
                if (param.BillNumberId <= 0)
                {
                    //外部只需传递单据BillNumberId=-1，单据编码带入+序号
                    param.BillNumberId = -1;
                }
                //保存（仅一条单据保存）
                BillResultOutput bill = service.Save(param);
                return new ExecuteResult(ApiCode.Success, "单据保存调用成功！", bill);
            }
            catch (Exception eSave)
            {
                // Only eSave.Message is kept in the log; neither the stack trace nor the message
                // itself is returned to the caller.
                Logger.Error(eSave.Message);
                return new ExecuteResult(ApiCode.Error, "单据保存调用失败，请确认后重试！");
            }
        }
        private ExecuteResult PassBill()
        {
            try
            {
                var service = Manger.Resolve<IPreSettlePayBillAppService>();
                service.Bind(BillType);
                var param = Param[0] as PreSettlePayBillInput;
                // Pass prepares its input exactly as SaveBill does before calling service.Pass.
                param.ImportType = 1000;
                if (param.BillNumberId <= 0)
                {
                    //外部只需传递单据BillNumberId=-1，单据编码带入+序号
                    param.BillNumberId = -1;
                }
                //过账（仅一条单据才过账）
                BillResultOutput bill = service.Pass(param);
                return new ExecuteResult(ApiCode.Success, "单据过账调用成功！", bill);
            }
            catch (Exception ePass)
            {
                Logger.Error(ePass.Message);
                return new ExecuteResult(ApiCode.Error, "单据过账调用失败，请确认后重试！");
            }
        }
        private ExecuteResult RedWord()
        {
            try
            {
                var service = Manger.Resolve<IPreSettlePayBillAppService>();
                bool isAutoPass = false;
                // isAutoPass turns true only when a second element exists and unboxes to true; a
                // null or non-bool element throws and ends in the red-word error.
                if (Param.Length > 1 && (bool)Param[1])
                {
                    isAutoPass = true;
                }
                //红冲
                BillResultOutput bill = service.RedWord(Param[0] as BillAuditRedWordPageParam, isAutoPass);
                return new ExecuteResult(ApiCode.Success, "单据红冲调用成功！", bill);
            }
            catch (Exception eRedo)
            {
                Logger.Error(eRedo.Message);
                return new ExecuteResult(ApiCode.Error, "单据红冲调用失败，请确认后重试！");
            }
        }
    }
}
