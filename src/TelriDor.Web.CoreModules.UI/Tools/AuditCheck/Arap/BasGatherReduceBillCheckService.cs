/*
 * Audits one gather-reduce bill for the batch audit tool. The class is registered under the name
 * on its attribute and created anew on each resolution. CheckBacthAduit reads the bill's index row
 * and checks employee, department and audit status in that order, then calls Auditing. Auditing
 * reloads the full bill, maps it to audit-reason parameters and runs the inherited AuditingVerify.
 * A successful "WaitAudit" result leads to MakerPass, which submits the maker step, writes
 * operation-log entries and may auto-pass draft bills.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.Arap
{
    /// <summary>
    /// 收款减少单对应的BasAuditCheckService
    /// </summary>
    [IocServiceNamed("GETMONEY_REDUCE_VCHTYPE_AUDIT")]
    public class BasGatherReduceBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// The checks stop at the first failure and return its message. A bill that fails both the
        /// employee and the audit-status check reports only the employee problem. No bill is loaded
        /// unless every check passes.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {


            BillIndexDto outPut = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult rs = new AuditResult();
            string message = "";
            // Without an index row there is no bill code to build a message from, so the inherited
            // Error text is returned.
            if (outPut == null)
            {
                rs.Issuccess = false;
                rs.Message = Error;
                return rs;
            }
            if (!CheckEmployee(outPut.BillCode, outPut.EID, db, out message))
            {
                rs.Issuccess = false;
                rs.Message = message;
                return rs;
            }
            if (!CheckDepartment(outPut.BillCode, outPut.DID, db, out message))
            {
                rs.Issuccess = false;
                rs.Message = message;
                return rs;
            }
            if (!CheckAuditStutas(outPut.BillCode, outPut.IfAudit, out message))
            {
                rs.Issuccess = false;
                rs.Message = message;
                return rs;
            }
            rs = Auditing(outPut.BillCode, outPut.BillNumberID, db);
            return rs;
        }

        /// <summary>
        /// The bill is loaded by billNumberID and verified under its own loaded code, so BillCode
        /// only feeds the catch message. Any exception in the body becomes a failed result instead
        /// of reaching the caller, including one thrown from MakerPass after a successful verify.
        /// </summary>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult rs = new AuditResult();
            try
            {
                var input = IocInstance.Resolve<TelriDor.Web.CoreModules.Application.Arap.GatherReduceBill.IGatherReduceBillAppService>().
                    LoadBill(billNumberID);

                if (input == null)
                {
                    rs.Issuccess = false;
                    rs.Message = Error;
                    return rs;
                }
                // A loaded bill with a non-positive id is treated the same as a null one.
                if (input.BillNumberID <= 0)
                {
                    rs.Issuccess = false;
                    rs.Message = Error;
                    return rs;
                }

                // A mapper configuration is built on every call. It also registers the detail
                // output type, so detail rows the bill carries can map to
                // AuditingReasonDetailsParams.
                var reasonParams = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<GatherReduceBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<AddebtBillDetailOutput, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(input);

                var result = AuditingVerify(input.BillCode, reasonParams, db);
                if (result.Issuccess)
                {
                    // Only a successful result with the exact type "WaitAudit" runs the maker
                    // step; every other result is returned unchanged.
                    if (result.AuditType == "WaitAudit")
                    {
                        MakerPass(billNumberID, input);
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                rs.Issuccess = false;
                rs.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return rs;
            }
        }

        /// <summary>
        /// 单据制单后接口
        /// </summary>
        public void MakerPass(long BillNumberId, GatherReduceBillOutput input)
        {
            // The bill type sent to MakerAudit is this service's fixed type, not a value read from
            // input.
            MakerAuditResult _result = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams() { BillNumberID = BillNumberId, BillType = TelriDor.Web.Models.BillType.GETMONEY_REDUCE_VCHTYPE, Maker = input.Maker });
            // This Auditing log entry is written whatever MakerAudit returned, even when the maker
            // step failed.
            this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            if (_result.IsSuccess())
            {
                if (_result.IfAudit == IfAuditStatus.AuditedPass)
                {
                    this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AuditedPass, true);
                    #region 自动批量审核通过
                    // Auto-pass needs both the bill's Draft flag and the global auto-pass setting;
                    // an AuditedPass bill without both stops here.
                    if (input.Draft && TelriDor.Web.Config.LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        BillBatchPassInfoDetail batchPass = new BillBatchPassInfoDetail();
                        batchPass.BillNumberID = input.BillNumberID;
                        batchPass.BillType = input.BillType;
                        batchPass.BillCode = input.BillCode;
                        batchPass.BillDate = Convert.ToDateTime(input.BillDate);
                        batchPass.BillTime = input.BillTime;
                        batchPass.DealBID = input.DealBID;
                        batchPass.BID = input.BID;
                        batchPass.DID = input.DID;
                        batchPass.EID = input.EID;
                        batchPass.NTotalMoney = input.NTotalMoney;
                        // PacketPassBill builds the request from this one detail, and
                        // BatchPassBill runs it with 0. AutoPass is logged only for a WithOk
                        // outcome, so after a failed auto-pass the last entry stays AuditedPass.
                        var result = this.BatchPassBill(this.PacketPassBill(batchPass), 0);
                        if (result.Result.Type == MsgType.WithOk)
                        {
                            //记录操作日志
                            this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AutoPass, false);
                        }
                    }
                    #endregion
                }
            }
        }

    }
}
