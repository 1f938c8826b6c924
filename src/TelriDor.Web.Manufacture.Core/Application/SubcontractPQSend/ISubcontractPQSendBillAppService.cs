/*
 * Declares the subcontract send-for-inspection bill service. Unlike its sibling services it builds
 * on IBillBaseAppService with only the save and new providers, and declares its own LoadBill,
 * ReverseAudit and batch GenerateBill. It also checks for follow-on QC bills and generates them.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos.Save;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend
{
    /// <summary>
    /// The new provider takes LoadBillBaseDto and returns SubcontractPQSendBillOutput, the same
    /// output type that LoadBill returns.
    /// </summary>
    public interface ISubcontractPQSendBillAppService: IBillBaseAppService,
        ISaveBillAppProvider<SubcontractPQSendBill_SaveDto>,
        INewBillAppProvider<SubcontractPQSendBillOutput, LoadBillBaseDto>
    {
        /// <summary>
        /// Reverse audit needs both the bill id and its BillType, and reports through ResultOutput.
        /// </summary>
        ResultOutput ReverseAudit(long billnumberId, BillType billType);
        /// <summary>
        /// Batch generation takes several save DTOs in one call, with a single eid and
        /// BillOperationType for the whole batch, and collects the outcome in one
        /// BillBatchHandleResult.
        /// </summary>
        BillBatchHandleResult GenerateBill(List<SubcontractPQSendBill_SaveDto> inputs, int eid, BillOperationType billOperationType);

        SubcontractPQSendBillOutput LoadBill(long billNumberID, BillType billtype);

        /// <summary>
        /// 生成外协送验单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        SubcontractPQSendBillOutput GenSubcontractPQSendBill(long billnumberID);

        /// <summary>
        /// 外协加工任务单生成外协送验
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <param name="ProductDetailID"></param>
        /// <returns></returns>
        SubcontractPQSendBillOutput LoadTaskBill(string billnumberID, string ProductDetailID);

        /// <summary>
        /// Takes the ids to check as one string and returns a list of long ids.
        /// </summary>
        List<long> CheckGenQCBill(string checkIdStrs);

        /// <summary>
        /// The input type is fully qualified from the SubcontractQC namespace; the method returns a
        /// list of GenBillOutputPro.
        /// </summary>
        List<GenBillOutputPro> GenerateSubcontractQCBill(Manufacture.Core.Application.SubcontractQC.Dtos.GenerateSubcontractQCBillInput input);
    }
}
