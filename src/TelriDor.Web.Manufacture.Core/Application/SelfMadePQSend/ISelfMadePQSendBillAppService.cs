/*
 * Defines the contract for the pick-up and material-issue bill service, combining the new-bill and
 * save provider interfaces with IBillBaseAppService and adding direct loading, generation from
 * dispatch or task bills, reverse audit and batch generation. Source ids arrive either as one long
 * bill number id or as strings of ids. Its batch outputs use GenBillOutputPro, the type
 * ISelfMadeDispatchAppService.GenerateSelfMadePQSendBill also returns.
 */
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.GenBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC.Dtos;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend
{
    /// <summary>
    /// 自制领料付料单应用服务接口
    /// </summary>
    public interface ISelfMadePQSendBillAppService : INewBillAppProvider<SelfMadePQSendBillOutput, LoadBillBaseDto>, ISaveBillAppProvider<SelfMadePQSendBill_SaveDto>, IBillBaseAppService
    {
        /// <summary>
        /// 读取自制领料付料单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        SelfMadePQSendBillOutput LoadBill(long billNumberID, BillType billtype);

        /// <summary>
        /// 自制派工单生成自制领料付料单接口
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <param name="ProductDetailID"></param>
        /// <returns></returns>
        SelfMadePQSendBillOutput LoadDispatchBill(string billnumberID, string ProductDetailID);

        /// <summary>
        /// 自制任务单生成自制领料付料单接口
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <param name="ProductDetailID"></param>
        /// <returns></returns>
        SelfMadePQSendBillOutput LoadTaskBill(string billnumberID, string ProductDetailID);


        /// <summary>
        /// Works from a single long bill number id, unlike LoadDispatchBill and LoadTaskBill, which
        /// take ids as strings.
        /// </summary>
        SelfMadePQSendBillOutput GenSelfMadePQSendBill(long billnumberID);

        /// <summary>
        /// Takes the source ids as strings plus a billcode string for the new bill.
        /// </summary>
        SelfMadePQSendBillOutput GenSelfMadePQSendBillByDispatch(string billnumberID, string DetailIDs, string billcode);

        /// <summary>
        /// Keyed by bill number id and BillType, and returns ResultOutput rather than
        /// BillResultOutput.
        /// </summary>
        ResultOutput ReverseAudit(long billnumberId, BillType billType);

        /// <summary>
        /// Takes one input object for the whole batch and returns a list of GenBillOutputPro.
        /// </summary>
        List<GenBillOutputPro> BatchSelfMadePQSendBillGenerateSave(GenSelfMadePQSendBillInput dtos);

        /// <summary>
        /// Receives the ids packed into one string and returns a list of long values.
        /// </summary>
        List<long> CheckGenQCBill(string checkIdStrs);

        /// <summary>
        /// Returns one BillBatchHandleResult for the whole list and, unlike the QC service's
        /// GenerateBill, takes no database context.
        /// </summary>
        BillBatchHandleResult GenerateBill(List<SelfMadePQSendBill_SaveDto> inputs, int eid, BillOperationType billOperationType);

        /// <summary>
        /// Same output type as the batch save above, so callers can handle both results alike.
        /// </summary>
        List<GenBillOutputPro> GenerateSelfMadeQCBill(GenerateSelfMadeQCBillInput input);
    }
}
