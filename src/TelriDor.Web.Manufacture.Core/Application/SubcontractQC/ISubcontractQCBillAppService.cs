/*
 * Declares the subcontract QC bill service on the shared save, load and new providers plus
 * IBillBaseAppService. It adds reverse audit, batch generation, creation from send-for-inspection
 * bills and checks on downstream bills.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos.Save;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC
{
    public interface ISubcontractQCBillAppService: 
        ISaveBillAppProvider<SubcontractQCBill_SaveDto>,
        ILoadBillAppProvider<SubcontractQCBillOutput,LoadBillBaseDto>,
        INewBillAppProvider<SubcontractQCBillOutput, LoadBillBaseDto>,
        IBillBaseAppService
    {
        ResultOutput ReverseAudit(long billnumberId, BillType billType);
        /// <summary>
        /// Uses the same batch signature as the send-for-inspection service, plus an optional
        /// IDbContext that defaults to null so a caller can pass its own database context.
        /// </summary>
        BillBatchHandleResult GenerateBill(List<SubcontractQCBill_SaveDto> inputs, int eid, BillOperationType billOperationType, IDbContext db = null);

        /// <summary>
        /// Both this method and PQSendGenQCBill take LoadSubcontractPQSendBillInput and return
        /// SubcontractQCBillOutput.
        /// </summary>
        SubcontractQCBillOutput LoadPQSendBill(LoadSubcontractPQSendBillInput dto);

        SubcontractQCBillOutput PQSendGenQCBill(LoadSubcontractPQSendBillInput input);

        /// <summary>
        /// 是否已生成外协入库单
        /// </summary>
        /// <param name="checkIdStrs"></param>
        /// <returns></returns>
        ResultOutput CheckGenReceiveBill(string checkIdStrs);

        /// <summary>
        /// 是否已生成外协退货入库单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        int CheckGenSubcontractRejectBill(long billNumberID);
    }
}
