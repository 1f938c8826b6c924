/*
 * Dispatches save, pass and redword requests for a retail bill to IRetailBillAppService and
 * returns an ExecuteResult for each. Invoke chooses the branch from the lower-cased MethodName.
 * Every branch resolves the service through Manger and binds it to BillType before the call. Save
 * and pass reshape the RetailBillInput in Param[0], while redword reads a
 * BillAuditRedWordPageParam from Param[0] and an optional bool from Param[1]. A branch that throws
 * logs the exception message and yields a fixed failure message.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.RetailBill;
using TelriDor.Web.CoreModules.Application.Sale.RetailBill.Dtos;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 零售开票
    /// </summary>
    public class RetailBillInvoker : BillInvoker, IBillInvoker
    {
        public RetailBillInvoker(global::System.Type serviceType, string methodName, object[] param, BillType billType) : base(serviceType, methodName, param, billType)
        { }
        public ExecuteResult Invoke()
        {
            // This stays the result when MethodName is none of the three names, giving Error with
            // an empty message.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // MethodName must be non-null here: ToLower runs outside any try, so a null name
            // throws out of Invoke.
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
                var service = Manger.Resolve<IRetailBillAppService>();
                service.Bind(BillType);
                var param = Param[0] as RetailBillInput;
                // ImportType is forced to 1000 on each saved input.
                param.ImportType = 1000;
                // For example, a BillNumberId of 0 becomes -1, and 25 stays 25.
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
                var service = Manger.Resolve<IRetailBillAppService>();
                service.Bind(BillType);
                var param = Param[0] as RetailBillInput;
                // The same ImportType and BillNumberId rules as in SaveBill apply before posting.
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
                var service = Manger.Resolve<IRetailBillAppService>();
                service.Bind(BillType);
                bool isAutoPass = false;
                // Param[1] is read only when Param has at least two elements; its value must unbox
                // to bool, or the cast throws into the catch.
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
                // The caller never sees eRedo; only its message reaches the log.
                Logger.Error(eRedo.Message);
                return new ExecuteResult(ApiCode.Error, "单据红冲调用失败，请确认后重试！");
            }
        }
    }
}
