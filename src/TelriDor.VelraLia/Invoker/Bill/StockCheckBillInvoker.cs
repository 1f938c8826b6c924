/*
 * Sends stock check bill requests named "save" or "pass" to IStockCheckBillAppService, which is
 * resolved from Manger and bound to BillType before each call. Both paths read a
 * StockCheckBillInput from Param[0] and map a non-positive BillNumberId to -1. They return the
 * service's BillResultOutput inside a Success ExecuteResult, or an Error result after logging the
 * exception message. Unlike the sale invokers, this code never assigns ImportType.
 */
using TelriDor.VelraLia.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos;
using System;
using Galbenia.Dependency;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;

namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 库存盘点单据调用器
    /// </summary>
    public class StockCheckBillInvoker : BillInvoker, IBillInvoker
    {

        public StockCheckBillInvoker(Type serviceType, string methodName, object[] param, BillType billType)
            : base(serviceType, methodName, param, billType)
        {
        }

        public ExecuteResult Invoke()
        {
            var result = new ExecuteResult(ApiCode.Error, "");
            // Matching ignores case because the name is lowered first; an unmatched name returns
            // the fallback Error result with an empty message.
            switch (this.MethodName.ToLower())
            {
                case "save":
                    result = this.SaveBill();
                    break;
                case "pass":
                    result = this.PassBill();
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
                IStockCheckBillAppService billService = this.Manger.Resolve<IStockCheckBillAppService>();
                billService.Bind(this.BillType);
                // Param[0] must be a StockCheckBillInput; otherwise the `as` cast gives null and
                // the id check throws into the catch.
                StockCheckBillInput input = (this.Param[0] as StockCheckBillInput);

                //进数据大于零
                if (input.BillNumberId <= 0)
                {
                    // Zero or negative ids, such as 0 or -3, become -1, while positive ids are
                    // left unchanged.
                    input.BillNumberId = -1;
                }

                BillResultOutput result = billService.Save(input);

                return new ExecuteResult(ApiCode.Success, "单据保存调用成功！", result);
            }
            catch (Exception ex)
            {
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
                IStockCheckBillAppService coreService = this.Manger.Resolve<IStockCheckBillAppService>();
                coreService.Bind(this.BillType);
                StockCheckBillInput input = (this.Param[0] as StockCheckBillInput);

                //进数据大于零
                if (input.BillNumberId <= 0)
                {
                    input.BillNumberId = -1;
                }

                // Pass gets the input with the same id mapping as in SaveBill; nothing in this
                // method calls Save first.
                BillResultOutput result = coreService.Pass(input);

                return new ExecuteResult(ApiCode.Success, "单据过账调用成功！", result);
            }
            catch (Exception ex)
            {
                // As in SaveBill, the caller receives a fixed failure text while the log keeps
                // only the exception message.
                LoggerExtension.Error(this.Logger, ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据过账调用失败，请确认后重试！");
            }
        }
    }
}
