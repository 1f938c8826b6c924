/*
 * Turns save, pass and redword requests for a sales bill into calls on ISaleBillAppService and
 * returns an ExecuteResult for each. The lower-cased MethodName selects the branch in Invoke. Each
 * branch resolves the service through Manger and binds it to BillType. Save and pass normalise the
 * SaleBillInput in Param[0] before calling the service, and redword passes a
 * BillAuditRedWordPageParam with an auto-pass flag. Exceptions from a branch are caught, their
 * message is logged, and a fixed error result is returned.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 销售单
    /// </summary>
    public class SaleBillInvoker : BillInvoker, IBillInvoker
    {
        public SaleBillInvoker(global::System.Type serviceType, string methodName, object[] param, BillType billType) : base(serviceType, methodName, param, billType)
        { }
        public ExecuteResult Invoke()
        {
            // This result is used when MethodName matches no case: Error code, empty message.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // Matching is case-insensitive, so "Pass" and "PASS" both run PassBill.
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
                var service = Manger.Resolve<ISaleBillAppService>();
                service.Bind(BillType);
                var param = Param[0] as SaleBillInput;
                // The caller's ImportType is discarded and set to 1000 before saving.
                param.ImportType = 1000;
                // A zero or negative id is normalised to -1, e.g. -1 stays -1 and 0 becomes -1,
                // while positive ids are kept.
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
                var service = Manger.Resolve<ISaleBillAppService>();
                service.Bind(BillType);
                // If Param[0] is not a SaleBillInput, param is null, and the next line's write
                // throws into the pass catch.
                var param = Param[0] as SaleBillInput;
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
                var service = Manger.Resolve<ISaleBillAppService>();
                service.Bind(BillType);
                bool isAutoPass = false;
                // Without a second element isAutoPass stays false; with one, the element must
                // unbox to bool, or the cast throws and the red-word error is returned.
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
                // Only the message is logged; the returned result carries no bill and no exception
                // detail.
                Logger.Error(eRedo.Message);
                return new ExecuteResult(ApiCode.Error, "单据红冲调用失败，请确认后重试！");
            }
        }
    }
}
