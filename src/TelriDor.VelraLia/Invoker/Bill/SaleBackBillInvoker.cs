/*
 * Carries save, pass and redword requests for a sale-return bill through to
 * ISaleBackBillAppService and wraps each reply in an ExecuteResult. Invoke matches the lower-cased
 * MethodName. Each branch resolves the service through Manger, binds it to BillType and calls the
 * matching service method with arguments taken from Param. Save and pass adjust the
 * SaleBackBillInput, whose id property is spelled BillNumberID, before the call. Any exception
 * thrown in a branch is logged by its message and answered with a fixed failure result.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.Dtos;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 零售退货
    /// </summary>
    public class SaleBackBillInvoker : BillInvoker, IBillInvoker
    {
        public SaleBackBillInvoker(global::System.Type serviceType, string methodName, object[] param, BillType billType) : base(serviceType, methodName, param, billType)
        { }
        public ExecuteResult Invoke()
        {
            // An unknown method name falls through the switch and returns this Error result with
            // empty text.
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
        /// <summary>
        /// 保存
        /// </summary>
        private ExecuteResult SaveBill()
        {
            try
            {
                var service = Manger.Resolve<ISaleBackBillAppService>();
                service.Bind(BillType);
                // Param[0] must be a SaleBackBillInput; otherwise param is null and the assignment
                // below throws into the catch.
                var param = Param[0] as SaleBackBillInput;
                param.ImportType = 1000;
                // This input type uses BillNumberID, not BillNumberId; values of zero or below,
                // such as -3, are replaced by -1.
                if (param.BillNumberID <= 0)
                {
                    //外部只需传递单据BillNumberId=-1，单据编码带入+序号
                    param.BillNumberID = -1;
                }
                //保存（仅一条单据保存）
                BillResultOutput bill = service.Save(param);
                return new ExecuteResult(ApiCode.Success, "单据保存调用成功！", bill);
            }
            catch (Exception eSave)
            {
                // Failures are logged with the message only, and the caller receives the fixed
                // save failure text.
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
                var service = Manger.Resolve<ISaleBackBillAppService>();
                service.Bind(BillType);
                var param = Param[0] as SaleBackBillInput;
                // ImportType is overwritten with 1000 on the posting path as well.
                param.ImportType = 1000;
                if (param.BillNumberID <= 0)
                {
                    //外部只需传递单据BillNumberId=-1，单据编码带入+序号
                    param.BillNumberID = -1;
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
                var service = Manger.Resolve<ISaleBackBillAppService>();
                service.Bind(BillType);
                bool isAutoPass = false;
                // A true second element turns on automatic passing for the red-word call; a
                // missing element leaves it false.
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
