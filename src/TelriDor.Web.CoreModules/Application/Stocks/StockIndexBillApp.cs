using System;
using Galbenia.AutoMappers;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;

namespace TelriDor.Web.CoreModules.Application.Stocks
{
    /// <summary>
    /// The app services' save and post of the stock bills whose entity is the stock index alone
    /// (lend, lend-back, borrow, borrow-back, stock allot, estimated stock-in and stock-out), as the
    /// other stock bills' app services run theirs: an input its validation refused comes back as
    /// its errors; else it goes to its entity and through the domain service, and a failure the
    /// client can't handle is logged and answered as failed.
    /// </summary>
    public static class StockIndexBillApp
    {
        public static BillResultOutput Handle<TEntity>(BillInputDto input, IObjectMemberNullValueHandler valueHandler, ILogger logger, Func<TEntity, BillHandleResult> handle, string operation)
        {
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                valueHandler?.HandleObject(input);
                var result = handle(input.MapTo<TEntity>());
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                logger.Error($"单据{operation}失败，billnumberid：{input.BillNumberID}");
                return BillResultOutput.Failed($"单据{operation}失败！");
            }
            catch (BillHandleResultException ex)
            {
                logger.Error(input.BillNumberID.ToString(), ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // the exception ID appears in the message only when the logger returns one
                string ID = logger.Error($"单据{operation}异常，billnumberid：{input.BillNumberID}", ex);
                return BillResultOutput.Exception($"单据{operation}失败！" + (!string.IsNullOrEmpty(ID) ? "异常ID：" + ID : string.Empty));
            }
        }
    }
}
