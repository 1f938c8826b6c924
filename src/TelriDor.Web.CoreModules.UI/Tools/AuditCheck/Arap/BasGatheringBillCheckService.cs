/*
 * Audits one gathering bill for the batch audit tool, under the name given on its attribute, with
 * a new instance per resolution. CheckBacthAduit reads the bill's index row and checks employee,
 * department, the BID unit, the DealBID unit and audit status, stopping at the first failure. Only
 * when all pass does it call Auditing. Auditing reloads the whole bill, maps it to audit-reason
 * parameters and runs the inherited AuditingVerify. A successful "WaitAudit" outcome hands the
 * bill to MakerPass for the maker step, operation logging and optional auto-pass.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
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
    /// 收款单对应的BasAuditCheckService
    /// </summary>
    [IocServiceNamed("GATHERING_VCHTYPE_AUDIT")]
    public class BasGatheringBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Each check returns its own message on failure and nothing after it runs. A bill with a
        /// bad department and a bad DealBID reports only the department.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {


            BillIndexDto outPut = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult rs = new AuditResult();
            string message = "";
            // No index row means no bill code is available, so the inherited Error text is used.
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
            // BID is checked with flag 0 and DealBID with flag 1, both with false as the last
            // argument. Both run before the audit-status check, so a unit problem is reported
            // ahead of a status problem.
            if (!CheckBType(outPut.BillCode, outPut.BID, db, 0, out message, false))
            {
                rs.Issuccess = false;
                rs.Message = message;
                return rs;
            }
            if (!CheckBType(outPut.BillCode, outPut.DealBID, db, 1, out message, false))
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
        /// The load uses billNumberID and verification uses the loaded bill's code; the BillCode
        /// argument appears only in the catch message. The try also covers MakerPass, so an
        /// exception there turns an already verified bill into a failed result.
        /// </summary>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult rs = new AuditResult();
            try
            {
                var input = IocInstance.Resolve<TelriDor.Web.CoreModules.Application.Arap.GatheringBill.IGatheringBillAppService>().
                    LoadBill(billNumberID);

                if (input == null)
                {
                    rs.Issuccess = false;
                    rs.Message = Error;
                    return rs;
                }
                // A loaded bill whose id is zero or negative is handled like a missing one.
                if (input.BillNumberID <= 0)
                {
                    rs.Issuccess = false;
                    rs.Message = Error;
                    return rs;
                }

                // A mapper configuration is built on each call; the second map lets gathering
                // detail rows map to AuditingReasonDetailsParams.
                var reasonParams = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<GatheringBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<GatheringBillDetailOutput, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(input);

                var result = AuditingVerify(input.BillCode, reasonParams, db);
                if (result.Issuccess)
                {
                    // Only the exact string "WaitAudit" on a successful result starts the maker
                    // step; any other result goes back unchanged.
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
        public void MakerPass(long BillNumberId, GatheringBillOutput input)
        {
            // MakerAudit always receives this service's own fixed bill type, whatever type the
            // loaded bill carries.
            MakerAuditResult _result = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams() { BillNumberID = BillNumberId, BillType = TelriDor.Web.Models.BillType.GATHERING_VCHTYPE, Maker = input.Maker });
            // The Auditing entry is logged before the maker result is inspected, so it is written
            // even when the maker step fails.
            this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            if (_result.IsSuccess())
            {
                if (_result.IfAudit == IfAuditStatus.AuditedPass)
                {
                    this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AuditedPass, true);
                    #region 自动批量审核通过
                    // A bill at AuditedPass goes on to auto-pass only if it is a draft and the
                    // global auto-pass limit setting is on.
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
                        // The single detail is packed by PacketPassBill and passed to
                        // BatchPassBill with 0. The AutoPass entry is logged only when the outcome
                        // type is WithOk.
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
