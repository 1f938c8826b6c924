using TelriDor.Web.Api.Dto;
using TelriDor.Web.BasicConfigModules.Application.Invoice;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Payments;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Arap.ArapOlnyWriteOff;
using TelriDor.Web.CoreModules.Application.Arap.ArapOtherReceive.Dtos;
using TelriDor.Web.CoreModules.Application.InvoiceManager;
using TelriDor.Web.CoreModules.Application.OtherSettleArap;
using TelriDor.Web.Login;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.BillCommon;
using TelriDor.Web.OpManage.Core.Application.CollectProcess.CollectProcessBill;
using TelriDor.Web.OpManage.Core.Application.OperateProcess.OperateProcessBill.Dtos;
using TelriDor.Web.ReportModules.BillCenter.BillTypeRegister.WorkTypeFactory;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.Audit;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using TelriDor.Web.ReportModules.Configuration.Arap.ArapAccountingFieldDirectory;
using TelriDor.Web.ReportModules.Configuration.Arap.ArapConfiguration.AccountingRelationship;
using TelriDor.Web.ReportModules.Domains;
using TelriDor.Web.ReportModules.Domains.BillIndex.SaleOrderBillRegister;
using TelriDor.Web.ReportModules.Domains.Manufacture.ManWorkOperationProcess;
using TelriDor.Web.ReportModules.Domains.Manufacture.OperateProcessDirectory;
using TelriDor.Web.ReportModules.Manufacture.Core.Domain.ManWorkProcess;
using TelriDor.Web.ReportModules.Manufacture.Core.Domain.ProductShares;
using TelriDor.Web.ReportModules.SystemConfig.ARAPConfig.SecondCollectionConfig;
using System;
using System.Linq;
using System.Web;
using TelriDor.Web.Api.OtherParameterTask;

namespace TelriDor.Web.Api.Invoker.Bill
{
    /// <summary>
    /// Exposes "batchpass" and "pass" for BillType.PassVch. Both post drafts through PassVchBatch,
    /// so a single bill and a batch follow the same posting path.
    /// </summary>
    public class PassVchBatchInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.PassVch;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // Returned unchanged when the method name matches no case below, so an unknown method
            // gives an ApiCode.NULL response rather than an error.
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);

            // Matching is case-insensitive because the name is lowered first.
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
            // Nothing in this method catches exceptions. A bad body or a failure inside BatchPass
            // reaches the caller uncaught, unlike PassBill below.
            var input = ConvertEntity<BillBatchPassInfoDto>(ApiParameter.Body);
            var passProvider = new PassVchBatch();
            var result = passProvider.BatchPass(input, 0, null);

            // SUCCESS is returned whenever BatchPass returns. Whatever it reports is handed back
            // only in the payload.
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
                // Convert.ToInt32 throws on a non-numeric or out-of-range BillNumberID. That throw
                // ends in the catch below as ExecuteFailed.
                var billinfo = batchpass.GetBillInfo(Convert.ToInt32(input.BillNumberID), input.BillType);
                // An empty BillInfos means no draft exists for this id and type. The call stops
                // here without posting.
                if (billinfo.BillInfos.Count <= 0)
                {
                    return new ApiResponse(ApiCode.ExecuteFailed, "单据过账调用失败！失败原因：没有找到该单据的草稿！");
                }
                var passProvider = new PassVchBatch();
                // The looked-up bill info is fed to the batch poster, so a single post behaves
                // like a batch of one.
                var result = passProvider.BatchPass(billinfo, 0, null);
                var reresult = batchpass.PackResultInfo(result, 2);
                return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", reresult);
            }
            catch (Exception ex)
            {
                // The same message is logged and returned to the caller.
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.ExecuteFailed, "单据过账调用失败！失败原因：" + ex.Message);
            }
        }
        #endregion
    }
}
