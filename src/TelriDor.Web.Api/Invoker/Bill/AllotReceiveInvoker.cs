/*
 * Handles receipt of transferred goods through IApiAllotReceiveService. There are three batch
 * operations and one single receipt. Each batch method reads a list of bill ids, returns early
 * when the list is empty and otherwise sends the ids to the service as one comma-separated string.
 * The single receipt passes a ConfirmReceiveIndex straight through. The method name is
 * lower-cased, and unmatched names return ApiCode.NULL with an empty message.
 */
namespace TelriDor.Web.Api.Invoker.Bill
{
    using Galbenia.Dependency;

    using TelriDor.Web.Api.Dto;

    using TelriDor.Web.Api.OtherParameterTask.ApiAllotReceive;

    using TelriDor.Web.Models;
    using TelriDor.Web.ReportModules.Stocks.AllotReceive;

    public class AllotReceiveInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.NOT_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            var response = new ApiResponse(ApiCode.NULL, "");
            switch (this.ApiParameter.ApiMethod.Method.ToLower())
            {
                // 批量收货验收
                case "batchreceive":
                    response = this.BatchReceive();
                    break;
                case "batchreceivecancel":
                    response = this.BatchReceiveCancel();
                    break;
                case "batchrefund":
                    response = this.BatchRefund();
                    break;
                case "receive":
                    response = this.Receive();
                    break;
            }
            return response;
        }

        private ApiResponse BatchReceive()
        {
            var allotTaskService = this.IocManager.Resolve<IApiAllotReceiveService>();
            var entity = this.ConvertEntity<ApiAllotReceiveService.AllotReceiveInput>(this.ApiParameter.Body);
            // An empty id list never reaches the service: the reply still carries ApiCode.SUCCESS,
            // with the explanatory text as its data. BillnumberIds must be non-null, because Count
            // is read directly.
            if (entity.BillnumberIds.Count <= 0)
            {
                return new ApiResponse(ApiCode.SUCCESS, "批量整单收货验收调用成功！", "没有填写任何需要批量收货验收的单据，请重新填写");
            }
            // The ids are joined with commas and no spaces, so the ids 101, 102 and 103 become
            // "101,102,103".
            string billNumberIds = string.Join(",", entity.BillnumberIds);
            var result = allotTaskService.DoBatchReceive(billNumberIds);
            return new ApiResponse(ApiCode.SUCCESS, "批量整单收货验收调用成功！", result);
        }

        private ApiResponse BatchReceiveCancel()
        {
            var allotTaskService = this.IocManager.Resolve<IApiAllotReceiveService>();
            var entity = this.ConvertEntity<ApiAllotReceiveService.AllotReceiveInput>(this.ApiParameter.Body);
            // The same empty-list early return as in BatchReceive, worded for cancellation.
            if (entity.BillnumberIds.Count <= 0)
            {
                return new ApiResponse(ApiCode.SUCCESS, "批量整单收货作废调用成功！", "没有填写任何需要批量整单收货作废的单据，请重新填写");
            }
            string billNumberIds = string.Join(",", entity.BillnumberIds);
            var result = allotTaskService.DoBatchReceiveCancel(billNumberIds);
            return new ApiResponse(ApiCode.SUCCESS, "批量整单收货作废调用成功！", result);
        }

        private ApiResponse Receive()
        {
            var allotTaskService = this.IocManager.Resolve<IApiAllotReceiveService>();
            var util = this.ConvertEntity<ConfirmReceiveIndex>(this.ApiParameter.Body);
            // Unlike the batch methods, this one makes no emptiness check before calling the
            // service.
            var result=allotTaskService.DoReceive(util);
            return new ApiResponse(ApiCode.SUCCESS, "收货验收调用成功！", result);
        }
        private ApiResponse BatchRefund()
        {
            var allotTaskService = this.IocManager.Resolve<IApiAllotReceiveService>();
            var entity = this.ConvertEntity<ApiAllotReceiveService.AllotReceiveInput>(this.ApiParameter.Body);
            // An empty list returns success without creating any transfer return bills.
            if (entity.BillnumberIds.Count <= 0)
            {
                return new ApiResponse(ApiCode.SUCCESS, "批量生成调拨退回单调用成功！", "没有填写任何需要批量生成调拨退回单的单据，请重新填写");
            }
            string billNumberIds = string.Join(",", entity.BillnumberIds);
            var result = allotTaskService.DoBatchRefund(billNumberIds);
            return new ApiResponse(ApiCode.SUCCESS, "批量生成调拨退回单调用成功！", result);
        }

    }
}
