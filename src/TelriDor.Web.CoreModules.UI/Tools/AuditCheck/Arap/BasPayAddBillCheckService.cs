/*
 * Audits one pay-add bill for the batch audit tool; it is resolved by the name on its attribute
 * and created fresh each time. CheckBacthAduit checks the bill's index row for employee,
 * department and audit status in that order. Each failure returns at once, and only a clean bill
 * reaches Auditing. Auditing loads the full bill, maps it to audit-reason parameters and calls the
 * inherited AuditingVerify. If that succeeds with "WaitAudit", MakerPass submits the maker step,
 * logs the operation and may auto-pass a draft bill.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.Arap
{
    /// <summary>
    /// 付款增加单对应的BasAuditCheckService
    /// </summary>
    [IocServiceNamed("PUTMONEY_ADD_VCHTYPE_AUDIT")]
    public class BasPayAddBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Only the first failing check's message is returned. A bill failing both the department
        /// and the audit-status check reports just the department.
        /// </summary>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {


            BillIndexDto outPut = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult rs = new AuditResult();
            string message = "";
            // With no index row there is no bill code for a message, so the inherited Error text
            // is returned.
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
        /// BillCode serves only the catch message; the bill is loaded by billNumberID and verified
        /// under its loaded code. Exceptions from loading, mapping, verifying or MakerPass are all
        /// swallowed into a failed result.
        /// </summary>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult rs = new AuditResult();
            try
            {
                var input = IocInstance.Resolve<TelriDor.Web.CoreModules.Application.Arap.PayAddBill.IPayAddBillAppService>().
                    LoadBill(billNumberID);

                if (input == null)
                {
                    rs.Issuccess = false;
                    rs.Message = Error;
                    return rs;
                }
                // A loaded bill with an id of zero or less is treated as missing.
                if (input.BillNumberID <= 0)
                {
                    rs.Issuccess = false;
                    rs.Message = Error;
                    return rs;
                }

                // A new mapper configuration is built per call; its detail map lets the bill's
                // detail rows become AuditingReasonDetailsParams.
                var reasonParams = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<PayAddBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<AddebtBillDetailOutput, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(input);

                var result = AuditingVerify(input.BillCode, reasonParams, db);
                if (result.Issuccess)
                {
                    // The maker step runs only for a successful result whose type is exactly
                    // "WaitAudit"; anything else is returned as is.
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
        public void MakerPass(long BillNumberId, PayAddBillOutput input)
        {
            // The bill type given to MakerAudit is fixed by this service, not taken from input.
            MakerAuditResult _result = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams() { BillNumberID = BillNumberId, BillType = TelriDor.Web.Models.BillType.PUTMONEY_ADD_VCHTYPE, Maker = input.Maker });
            // The Auditing entry is logged before the maker result is checked, so it appears even
            // when MakerAudit fails.
            this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            if (_result.IsSuccess())
            {
                if (_result.IfAudit == IfAuditStatus.AuditedPass)
                {
                    this.RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AuditedPass, true);

                    #region 自动批量审核通过
                    // Auto-pass runs only when the bill is a draft and the global auto-pass
                    // setting is on.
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
                        // The one detail is packed and run through BatchPassBill with 0. AutoPass
                        // is logged only on a WithOk outcome, so a failed auto-pass leaves
                        // AuditedPass as the latest entry.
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
