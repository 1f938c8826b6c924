/*
 * Audits an expense bill in stages. CheckBacthAduit loads the bill's basic info and checks its
 * employee, department, two BType references and audit status in a fixed order, returning the
 * first failing check's message. When every check passes, Auditing loads the full bill, maps it
 * and its details into audit-reason parameters and runs the inherited verification. Only a bill
 * that verifies and is still waiting for audit goes on to MakerPass, which submits it for maker
 * audit, writes operation logs and may close it automatically.
 */
using System;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos;
using AutoMapper;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.Expense
{
    /// <summary>
    /// 费用支出单 审核
    /// </summary>
    [IocServiceNamed("EXPENSE_VCHTYPE_AUDIT")]
    public class BasExpenseBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// Cast to BillType when the bill is submitted for maker audit in MakerPass; the log calls
        /// use the loaded bill's own BillType instead.
        /// </summary>
        private const int EXPENSE_BILL_TYPE = 36;

        /// <summary>
        /// 审核
        /// 查询单据相关基础信息，费用单的 供应商，部门，职员，状态
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="billtype"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // A null result means the basic info could not be loaded, and the inherited Error text
            // is returned.
            BillIndexDto model = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult result = new AuditResult();
           
            // Filled in by whichever check fails; each check below reuses it, so only the first
            // failure's text reaches the caller.
            string message = "";
            if (model == null)
            {
                result.Issuccess = false;
                result.Message = Error;
                return result;
            }

            // The checks run in this order and the first failure returns at once. A bill with both
            // a bad department and an already-audited status reports only the department.
            if (!CheckEmployee(model.BillCode, model.EID, db, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }

            if (!CheckDepartment(model.BillCode, model.DID, db, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }

            // BID is checked with mode 0 and DealBID with mode 1. Both calls pass false as the
            // last flag.
            if (!CheckBType(model.BillCode, model.BID, db, 0, out message, false))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }

            if (!CheckBType(model.BillCode, model.DealBID, db, 1, out message, false))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }

            if (!CheckAuditStutas(model.BillCode, model.IfAudit, out message))
            {
                result.Issuccess = false;
                result.Message = message;
                return result;
            }

            // Reached only when all five checks pass. The bill is reloaded and verified by
            // Auditing, so its result replaces the empty one built above.
            result = Auditing(model.BillCode, model.BillNumberID, db);
            return result;
        }
        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="BillCode"></param>
        /// <param name="billNumberID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult result = new AuditResult();
            // Any exception in loading, mapping, verifying or MakerPass turns into a failure that
            // names the bill code. So an exception thrown during the post-submit steps also
            // reports failure.
            try
            {
                var input = IocInstance.Resolve<IExpenseBillAppService>().LoadBill(billNumberID);
                if (input == null)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }
                // A loaded bill without a positive id is treated the same as a missing one.
                if (input.BillNumberID <= 0)
                {
                    result.Issuccess = false;
                    result.Message = Error;
                    return result;
                }

                // Maps the header and its detail lines, so details on ExpenseBillOutput reach
                // AuditingReasonDetailsParams. The configuration is rebuilt on every call.
                var cfg = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<ExpenseBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<ExpenseBillDetailOutput, AuditingReasonDetailsParams>();
                   
                });
                var mapper = cfg.CreateMapper();
                var sourceParams = mapper.Map<AuditingReasonParams>(input);

                // Verification uses the code from the reloaded bill, while the catch message uses
                // the BillCode argument.
                var auditResult = AuditingVerify(input.BillCode, sourceParams, db);

                // Only a successful result whose AuditType is exactly "WaitAudit" is submitted.
                // Any other successful result is returned without calling MakerPass.
                if (auditResult.Issuccess && auditResult.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, input);
                }
                return auditResult;
            }
            catch (Exception)
            {
                result.Issuccess = false;
                result.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！" ;
                return result;
            }

        }

        /// <summary>
        /// 提交审核动作之后
        /// </summary>
        /// <param name="input"></param>
        public void MakerPass(long BillNumberId,ExpenseBillOutput input)
        {
            #region 制单提交审核
            // Submits the bill to the auditing action manager with the bill's maker. The result
            // decides which later logs are written.
            MakerAuditResult makerResult = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = BillNumberId,
                BillType = (BillType)EXPENSE_BILL_TYPE,
                Maker = input.Maker
            });
            #endregion

            #region  记录日志
            // Written before makerResult is inspected, so the Auditing log exists even when the
            // maker audit fails.
            RecordBillOperationLog(BillNumberId,
                                      (int)input.BillType,
                                      input.BillCode,
                                      input.BillDate,
                                      input.DealBID,
                                      input.BID,
                                      input.EID,
                                      input.DID,
                                      input.NTotalMoney,
                                      BillOperationType.Auditing, true);   //记录保存为待审核状态日志
            // Both conditions must hold for the pass log. A successful submission that still
            // awaits approval logs only the Auditing entry.
            if (makerResult.IsSuccess())
            {
                if (makerResult.IfAudit == IfAuditStatus.AuditedPass)    //若提交审核之后已经通过了审核，则提交日志
                {
                    RecordBillOperationLog(BillNumberId,
                                              (int)input.BillType,
                                              input.BillCode,
                                              input.BillDate,
                                              input.DealBID,
                                              input.BID,
                                              input.EID,
                                              input.DID,
                                              input.NTotalMoney,
                                              BillOperationType.AuditedPass, true); //记录审核日志

                    #region 如果单据系统参数设置中"通过时自动关闭审批"的值为是，则把单据设置为：关闭
                    // Auto-close runs only when the bill's Draft flag is set and the
                    // LIMIT_AUDIT_BILL_AUTO_PASS setting is on.
                    if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        // Copies the bill's header fields into one detail entry, which
                        // PacketPassBill packages for BatchPassBill.
                        BillBatchPassInfoDetail detailDto = new BillBatchPassInfoDetail();

                        detailDto.BillNumberID = input.BillNumberID;
                        detailDto.BillType = input.BillType;
                        detailDto.BillCode = input.BillCode;
                        detailDto.BillDate = Convert.ToDateTime(input.BillDate);
                        detailDto.BillTime = input.BillTime;
                        detailDto.DealBID = input.DealBID;
                        detailDto.BID = input.BID;
                        detailDto.DID = input.DID;
                        detailDto.EID = input.EID;
                        detailDto.NTotalMoney = input.NTotalMoney;

                        var refBillPass = BatchPassBill(this.PacketPassBill(detailDto));
                        // The AutoPass log is written only when the batch pass reports WithOk. Its
                        // last argument is false, unlike the two earlier log calls.
                        if (refBillPass.Result.Type == Web.Core.Billings.MsgType.WithOk)
                        {
                            //记录自动关闭日志
                            RecordBillOperationLog(BillNumberId,
                                (int)input.BillType,
                                input.BillCode,
                                input.BillDate,
                                input.DealBID,
                                input.BID,
                                input.EID,
                                input.DID,
                                input.NTotalMoney,
                                BillOperationType.AutoPass, false);
                        }
                    }
                    #endregion

                }

            }
            #endregion
        }

       
    }
}
