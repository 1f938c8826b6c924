/*
 * Sends a sale goods exchange bill request to ISaleGoodsExchangeBillAppService, choosing save,
 * pass or red-word by method name. Each handler resolves the service from Manger and binds it to
 * this invoker's BillType before calling it. It then reads its arguments from Param and wraps
 * either the service output or a caught exception in an ExecuteResult. Before save and pass, the
 * input's ImportType is set to 1000 and a non-positive BillNumberId is mapped to -1.
 */
using TelriDor.VelraLia.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos;
using System;
using Galbenia.Dependency;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 销售销售商品换货单据调用器
    /// </summary>
    public class SaleGoodsExchangeBillInvoker : BillInvoker, IBillInvoker
    {

        public SaleGoodsExchangeBillInvoker(Type serviceType, string methodName, object[] param, BillType billType)
            : base(serviceType, methodName, param, billType)
        {
        }

        public ExecuteResult Invoke()
        {
            // This is the fallback result: a method name matched by no case below returns Error
            // with an empty message, and no service is resolved.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");

            // The name is lowered first, so "Save", "PASS" and "RedWord" all match their lowercase
            // cases.
            switch (this.MethodName.ToLower())
            {
                case "save":
                    result = this.SaveBill();
                    break;
                case "pass":
                    result = this.PassBill();
                    break;
                case "redword":
                    result = this.RedWord();
                    break;
            }

            return result;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <returns></returns>
        private ExecuteResult SaveBill()
        {
            try
            {
                ISaleGoodsExchangeBillAppService billService = this.Manger.Resolve<ISaleGoodsExchangeBillAppService>();
                // Bind runs before Save so that the service acts for this invoker's BillType.
                billService.Bind(this.BillType);
                // The `as` cast gives null when Param[0] is another type, and the next line then
                // throws NullReferenceException, which the catch turns into an Error result.
                SaleGoodsExchangeBillInput input = (this.Param[0] as SaleGoodsExchangeBillInput);

                input.ImportType = 1000;

                //进数据大于零
                if (input.BillNumberId <= 0)
                {
                    // Every zero or negative id becomes a single value, for example 0 gives -1 and
                    // -7 gives -1, while a positive id such as 15 passes through unchanged.
                    input.BillNumberId = -1;
                }

                BillResultOutput result = billService.Save(input);

                return new ExecuteResult(ApiCode.Success, "单据保存调用成功！", result);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the caller gets a fixed failure text
                // rather than the exception detail.
                LoggerExtension.Error(this.Logger, ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据保存调用失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 过账单据
        /// </summary>
        /// <returns></returns>
        private ExecuteResult PassBill()
        {
            try
            {
                ISaleGoodsExchangeBillAppService coreService = this.Manger.Resolve<ISaleGoodsExchangeBillAppService>();
                coreService.Bind(this.BillType);
                SaleGoodsExchangeBillInput input = (this.Param[0] as SaleGoodsExchangeBillInput);

                // Pass receives the same ImportType stamp and id mapping that SaveBill applies
                // before Save.
                input.ImportType = 1000;

                //进数据大于零
                if (input.BillNumberId <= 0)
                {
                    input.BillNumberId = -1;
                }

                BillResultOutput result = coreService.Pass(input);

                return new ExecuteResult(ApiCode.Success, "单据过账调用成功！", result);
            }
            catch (Exception ex)
            {
                LoggerExtension.Error(this.Logger, ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据过账调用失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 红冲单据
        /// </summary>
        /// <returns></returns>
        private ExecuteResult RedWord()
        {
            try
            {
                ISaleGoodsExchangeBillAppService billService = this.Manger.Resolve<ISaleGoodsExchangeBillAppService>();
                billService.Bind(this.BillType);

                // The second parameter is optional: when Param holds only one element, isNew stays
                // false.
                bool isNew = false;
                if (this.Param.Length > 1)
                {
                    // This is a direct cast, so a second element that is null or not a bool throws
                    // and ends in an Error result instead of defaulting to false.
                    if ((bool)this.Param[1])
                    {
                        isNew = true;
                    }
                }

                // Param[0] goes through `as`, so an argument of the wrong type reaches RedWord as
                // null instead of throwing in this method.
                BillResultOutput result = billService.RedWord(this.Param[0] as BillAuditRedWordPageParam, isNew);
                return new ExecuteResult(ApiCode.Success, "单据红冲调用成功！", result);
            }
            catch (Exception ex)
            {
                LoggerExtension.Error(this.Logger, ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据红冲调用失败，请确认后重试！");
            }
        }
    }
}
