/*
 * Forwards income bill requests to IInComeBillAppService by method name. Invoke lowercases
 * MethodName and dispatches "save", "pass" and "redword", and any other name yields an Error
 * result with an empty message. Save and pass take an InComeBillInput from Param[0], set
 * ImportType to 1000 and fold non-positive BillNumberID values to -1 before calling the service.
 * The save handler first binds BillType to the service. Red-word reads a BillAuditRedWordPageParam
 * from Param[0] and an optional bool from Param[1], and every handler catches exceptions and
 * reports them as a fixed Error message.
 */
using Galbenia.Dependency;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 收入单据
    /// </summary>
    public class InComeBillInvoker : BillInvoker, IBillInvoker
    {
        /// <summary>
        /// 收入单据调用
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="methodName"></param>
        /// <param name="param"></param>
        /// <param name="billType"></param>
        public InComeBillInvoker(Type serviceType, string methodName, object[] param, BillType billType)
            : base(serviceType, methodName, param, billType)
        {

        }

        /// <summary>
        /// 调用方法
        /// </summary>
        /// <returns></returns>
        public ExecuteResult Invoke()
        {
            // Default outcome for unmatched method names; the switch has no default branch.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // Lowercasing lets callers pass "RedWord" or "REDWORD" and still reach the same
            // handler.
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
        /// 保存 单据
        /// </summary>
        /// <returns></returns>
        ExecuteResult SaveBill()
        {
            try
            {
                var service = Manger.Resolve<IInComeBillAppService>();
                // The invoker's BillType is given to the service before Save is called.
                service.Bind(BillType);
                var dto = Param[0] as InComeBillInput;
                // Mutates the caller's input in place, because the as-cast yields the same object
                // rather than a copy.
                dto.ImportType = 1000;
                // Non-positive ids are normalized: -3 and 0 both go to the service as -1, while a
                // positive id such as 21 is untouched.
                if (dto.BillNumberID <= 0)
                {
                    dto.BillNumberID = -1;
                }
                var data = service.Save(dto);
                return new ExecuteResult(ApiCode.Success, "单据保存调用成功！", data);
            }
            catch (Exception ex)
            {
                // Logging keeps only the message; the exception stops here, and the result carries
                // a fixed failure text.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据保存调用失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 过账单据
        /// </summary>
        /// <returns></returns>
        ExecuteResult PassBill()
        {
            try
            {
                var service = Manger.Resolve<IInComeBillAppService>();
                var dto = Param[0] as InComeBillInput;
                dto.ImportType = 1000;
                if (dto.BillNumberID <= 0)
                {
                    dto.BillNumberID = -1;
                }
                var data = service.Pass(dto);
                return new ExecuteResult(ApiCode.Success, "单据过账调用成功！", data);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据过账调用失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 红冲 单据
        /// </summary>
        /// <returns></returns>
        ExecuteResult RedWord()
        {
            try
            {
                var service = Manger.Resolve<IInComeBillAppService>();
                bool retuenNotWord = false;//参数2，单据不能红冲时候，返回错误信息不做特殊处理
                // Param[1] is read only when the array is longer than one element. If it cannot
                // unbox to bool, the exception ends in the catch block below.
                if (Param.Length > 1 && (bool)Param[1])
                {
                    retuenNotWord = true;
                }
                // Param[0] that is not a BillAuditRedWordPageParam is passed on as null by the
                // as-cast.
                var data = service.RedWord(Param[0] as BillAuditRedWordPageParam, retuenNotWord);
                return new ExecuteResult(ApiCode.Success, "单据红冲调用成功！", data);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据红冲调用失败，请确认后重试！");
            }
        }

    }
}
