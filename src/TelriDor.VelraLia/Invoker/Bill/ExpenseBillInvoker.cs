/*
 * Forwards expense bill requests to IExpenseBillAppService, picking the operation from MethodName.
 * Invoke sends "save", "pass" and "redword" to matching private handlers, and returns an Error
 * result with an empty message for any other name. Save and pass read an ExpenseBillInput from
 * Param[0], stamp it and normalize its numbering id before calling the service; the pass handler
 * binds BillType to the service first. Red-word reads its page parameter from Param[0] and an
 * optional bool from Param[1]. Every handler traps exceptions, logs the message and returns a
 * fixed Error text.
 */
using Galbenia.Dependency;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 费用单据
    /// </summary>
    public class ExpenseBillInvoker : BillInvoker, IBillInvoker
    {
        /// <summary>
        /// 费用单据调用
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="methodName"></param>
        /// <param name="param"></param>
        /// <param name="billType"></param>
        public ExpenseBillInvoker(Type serviceType, string methodName, object[] param, BillType billType)
            : base(serviceType, methodName, param, billType)
        {

        }

        /// <summary>
        /// 调用方法
        /// </summary>
        /// <returns></returns>
        public ExecuteResult Invoke()
        {
            // Preset to Error so that an unrecognised method name falls through the switch and is
            // returned as is.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // ToLower makes the match case-insensitive, so "Pass" and "PASS" both reach PassBill.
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
                var service = Manger.Resolve<IExpenseBillAppService>();
                var dto = Param[0] as ExpenseBillInput;
                // The as-cast does not copy, so this edits the caller's own input object, which
                // still carries ImportType 1000 after the call.
                dto.ImportType = 1000;
                // Zero and negative ids collapse to one value: 0 and -7 both become -1, while 15
                // is passed on unchanged.
                if (dto.BillNumberID <= 0)
                {
                    dto.BillNumberID = -1;
                }
                var data = service.Save(dto);
                return new ExecuteResult(ApiCode.Success, "单据保存调用成功！", data);
            }
            catch (Exception ex)
            {
                // Only the message is logged and the exception is swallowed, so Invoke returns an
                // Error result instead of throwing.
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
                var service = Manger.Resolve<IExpenseBillAppService>();
                // BillType is handed to the service before the input is prepared and Pass is
                // called.
                service.Bind(BillType);
                var dto = Param[0] as ExpenseBillInput;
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
                var service = Manger.Resolve<IExpenseBillAppService>();
                bool retuenNotWord = false;//参数2，单据不能红冲时候，返回错误信息不做特殊处理
                // A missing second argument leaves the flag false. A second argument that is null
                // or not a bool fails the unboxing cast and lands in the catch below.
                if (Param.Length > 1 && (bool)Param[1])
                {
                    retuenNotWord = true;
                }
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
