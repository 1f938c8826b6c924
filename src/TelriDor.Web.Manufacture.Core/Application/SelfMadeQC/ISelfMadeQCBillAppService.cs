/*
 * Defines the contract for the QC inspection bill service, combining save, load and new-bill
 * providers over SelfMadeQCBill_SaveDto and SelfMadeQCBillOutput with IBillBaseAppService. It adds
 * reverse audit, loading or generating a QC bill from a pick-up bill input, checks for downstream
 * rework and receive bills, and batch generation that can share a caller's database context.
 */
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Models;
using System.Collections.Generic;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC.Dtos;
using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQC
{
    /// <summary>
    /// 自制品检单应用服务接口
    /// </summary>
    public interface ISelfMadeQCBillAppService : ISaveBillAppProvider<SelfMadeQCBill_SaveDto>, ILoadBillAppProvider<SelfMadeQCBillOutput, LoadBillBaseDto>, INewBillAppProvider<SelfMadeQCBillOutput, LoadBillBaseDto>, IBillBaseAppService
    {
        /// <summary>
        /// Same signature as ISelfMadePQSendBillAppService.ReverseAudit, returning ResultOutput for
        /// a bill number id and BillType.
        /// </summary>
        ResultOutput ReverseAudit(long billnumberId, BillType billType);
        /// <summary>
        /// 自制领料单加载自制品检单
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        SelfMadeQCBillOutput LoadPQSendBill(LoadSelfMadePQSendBillInput dto);
        /// <summary>
        /// 检查是否存在自制不良返工单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        int CheckGenSelfMadeRejectBill(long billNumberID);

        /// <summary>
        /// 检验自制品检单，生成自制品检单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        SelfMadeQCBillOutput PQSendGenQCBill(LoadSelfMadePQSendBillInput input);

        /// <summary>
        /// 检查是否存在自制领料单
        /// </summary>
        /// <param name="checkIdStrs">自制品检单编码</param>
        /// <returns></returns>
        ResultOutput CheckGenReceiveBill(string checkIdStrs);

        /// <summary>
        /// db is optional and defaults to null; this is the only GenerateBill among these services
        /// that accepts a database context, letting a caller run generation against its own
        /// context.
        /// </summary>
        BillBatchHandleResult GenerateBill(List<SelfMadeQCBill_SaveDto> inputs, int eid, BillOperationType billOperationType, IDbContext db = null);
    }
}
