/*
 * Routes a named operation on a pre-settle bill to IPreSettleBillAppService and wraps the outcome
 * in an ExecuteResult. Invoke lower-cases MethodName and picks save, pass or redword. Each branch
 * resolves the service through Manger, reads its input from Param and returns a success result
 * carrying the BillResultOutput. Save and pass first bind the service to BillType and adjust the
 * input. Each branch catches any exception, logs its message and returns a fixed error result
 * instead of rethrowing.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.Dtos;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 预收单
    /// </summary>
    public class PreSettleBillInvoker : BillInvoker, IBillInvoker
    {
        public PreSettleBillInvoker(global::System.Type serviceType, string methodName, object[] param, BillType billType) : base(serviceType, methodName, param, billType)
        { }
        public ExecuteResult Invoke()
        {
            // This result is returned unchanged when no case matches, e.g. "delete" yields Error
            // with an empty message.
            ExecuteResult result = new ExecuteResult(ApiCode.Error,"");
            // Lower-casing makes the match case-insensitive, so "Save" and "SAVE" both reach
            // SaveBill.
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
        /// <summary>
        /// 保存
        /// </summary>
        private ExecuteResult SaveBill()
        {
            try
            {
                var service = Manger.Resolve<IPreSettleBillAppService>();
                service.Bind(BillType);
                // If Param[0] is of another type, param is null here, so the next line throws and
                // the catch returns the save error.
                var param = Param[0] as PreSettleBillInput;
                param.ImportType = 1000;
                // Zero and negative ids are folded to -1, e.g. 0 or -7 become -1, while a positive
                // id passes through unchanged.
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
                Logger.Error(eSave.Message);
                return new ExecuteResult(ApiCode.Error, "单据保存调用失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 过账
        /// </summary>
        private ExecuteResult PassBill()
        {
            try
            {
                var service = Manger.Resolve<IPreSettleBillAppService>();
                service.Bind(BillType);
                var param = Param[0] as PreSettleBillInput;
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
        /// <summary>
        /// 红冲
        /// </summary>
        private ExecuteResult RedWord()
        {
            try
            {
                var service = Manger.Resolve<IPreSettleBillAppService>();
                bool isAutoPass = false;
                // The && short-circuits, so a one-element Param never reads Param[1]; a non-bool
                // second element makes the cast throw into the catch.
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
