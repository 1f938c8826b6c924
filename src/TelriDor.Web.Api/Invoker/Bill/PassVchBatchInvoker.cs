/*
 * Posts draft bills through IPassVchBatch, either as a batch described by the request body or as
 * one bill looked up by number and type. The batch path hands the converted BillBatchPassInfoDto
 * straight to BatchPass and returns the raw result. The single path first loads the draft through
 * ICommonCalculation.GetBillInfo and stops with ExecuteFailed when nothing is found. Otherwise it
 * feeds the loaded info to the same BatchPass call and repacks the outcome with PackResultInfo
 * before returning it.
 */
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using System;
using System.Linq;
using System.Web;
using TelriDor.Web.Api.OtherParameterTask;

namespace TelriDor.Web.Api.Invoker.Bill
{
    /// <summary>
    /// Exposes "batchpass" and "pass" for BillType.NOT_VCHTYPE. Both post drafts through PassVchBatch,
    /// so a single bill and a batch follow the same posting path.
    /// </summary>
    public class PassVchBatchInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.NOT_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);

            switch (ApiParameter.ApiMethod.Method.ToLower())
            {
                case "batchpass":
                    apiResponse = BatchPass();
                    break;
                case "pass":
                    apiResponse = PassBill();
                    break;
            }
            return apiResponse;
        }

        #region 批量过账和单个过账
        /// <summary>
        /// 批量过账
        /// </summary>
        /// <returns></returns>
        private ApiResponse BatchPass()
        {      
            var input = ConvertEntity<BillBatchPassInfoDto>(ApiParameter.Body);
            var passProvider = IocManager.Resolve<TelriDor.Web.CoreModules.Application.Common.IPassVchBatch>();
            // This path has no try/catch, so any exception here propagates to the caller. Only the
            // single-bill path turns failures into an ExecuteFailed response.
            var result = passProvider.BatchPass(input, 0, null);

            return new ApiResponse(ApiCode.SUCCESS, "单据批量过账调用成功！", result);
        }

        /// <summary>
        /// 单个过账
        /// </summary>
        /// <returns></returns>
        private ApiResponse PassBill()
        {
            try
            {
                BillBatchPassInfoDetail input = ConvertEntity<BillBatchPassInfoDetail>(ApiParameter.Body);
                var batchpass = IocManager.Resolve<ICommonCalculation>();
                // BillNumberID goes through Convert.ToInt32. A value that cannot be converted, or
                // that exceeds the int range, throws, and the catch below reports it as
                // ExecuteFailed.
                var billinfo = batchpass.GetBillInfo(Convert.ToInt32(input.BillNumberID), input.BillType);
                // An empty BillInfos list means no draft matches the number and type. The method
                // then returns before IPassVchBatch is even resolved.
                if (billinfo.BillInfos.Count <= 0)
                {
                    return new ApiResponse(ApiCode.ExecuteFailed, "单据过账调用失败！失败原因：没有找到该单据的草稿！");
                }
                var passProvider = IocManager.Resolve<TelriDor.Web.CoreModules.Application.Common.IPassVchBatch>();
                var result = passProvider.BatchPass(billinfo, 0, null);
                var reresult = batchpass.PackResultInfo(result, 2);
                return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", reresult);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without the stack trace. The same message
                // is appended to the failure text returned to the client.
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.ExecuteFailed, "单据过账调用失败！失败原因：" + ex.Message);
            }
        }
        #endregion
    }
}
