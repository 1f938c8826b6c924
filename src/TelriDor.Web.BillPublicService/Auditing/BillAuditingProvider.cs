/*
 * Decides whether a bill must go through auditing, records audit submissions, and revokes or
 * reverses audits. Verify only reports what the rule provider returned. BacthSaveAuditingVerify
 * and SaveAuditingVerify do the same check, then either mark the bill as passed or group the
 * returned reasons by audit step into one BillAuditingEntity. That entity is saved in a
 * transaction through SaveAuditing, which also sets the bill status to Auditing, and an audit
 * notification is sent before the commit. RevokeAuditBill and ReverseAuditingBill call stored
 * procedures and turn their negative return codes into messages; BatchReverseAuditingBill loops
 * over the latter and collects failure texts in the instance-level errorMsg list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.DealMessage;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Logger;
using ILogger = TelriDor.ILogger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 单据审核提供程序
    /// <para>创建时间：2019年3月24日</para>
    /// </summary>
    public class BillAuditingProvider : IBillAuditingProvider, ITransientDependency
    {
        /// <summary>
        /// Rule provider whose AuditingVerify result drives every verify and save path; its Code,
        /// AuditingID and ReasonItems decide which branch is taken.
        /// </summary>
        private IAuditingProvider auditProvider { get; set; }
        /// <summary>
        /// Domain service that persists audit records and reads or changes a bill's audit status;
        /// every database write for a submission goes through it, and SaveAuditing throws if it is
        /// null.
        /// </summary>
        protected IBillAuditingDomainService domainService;

        /// <summary>
        /// ioc接口
        /// </summary>
        public IIocManager Ioc { get; set; }

        /// <summary>
        /// A <see cref="ILogger"/> reference for extension usage.
        /// </summary>
        public ILogger Log { get; set; } = NullLogger.Instance;
        /// <summary>
        /// Failure texts added by ReverseAuditingBill, one per rejected bill, and handed out by
        /// BatchReverseAuditingBill. Nothing in this class clears the list, so entries from earlier
        /// calls on the same instance remain in it.
        /// </summary>
        private List<string> errorMsg { get; set; } = new List<string>();
        /// <summary>
        /// Single notifier instance shared by the submit paths (AuditingSendMessage) and the
        /// reverse path (ReverseAuditingSendMessage).
        /// </summary>
        private AuditingMessage _auditintMessage = new AuditingMessage();
        /// <summary>
        /// 
        /// </summary>
        /// <param name="auditProvider">审核规则提供程序</param>
        /// <param name="domainService">审核领域服务</param>
        public BillAuditingProvider(IAuditingProvider auditProvider, IBillAuditingDomainService domainService)
        {
            // Both dependencies come from the constructor, while Ioc and Log are set as
            // properties, so Ioc must be assigned before any path that resolves a connection
            // factory through it.
            this.auditProvider = auditProvider;
            this.domainService = domainService;
        }

        /// <summary>
        /// Shorthand used by Verify and SaveAuditingVerify; the message defaults to an empty
        /// string, not null.
        /// </summary>
        private AuditingVerifyResult CreateResult(AuditingResult auditResult, string msg = "")
        {
            return new AuditingVerifyResult(auditResult, msg);
        }

        /// <summary>
        /// 单据审核验证
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public AuditingVerifyResult Verify(AuditingReasonParams data)
        {
            // Initial bills and callers that ask to skip auditing return NotSet at once, before
            // the rule provider is called.
            if (data.IsIni)
            {
                return CreateResult(AuditingResult.NotSet);
            }

            if (data.IfSkipAudit)
            {
                return CreateResult(AuditingResult.NotSet);
            }

            // From here the result is narrowed step by step: provider code NotSet, then no
            // positive AuditingID, then no reasons, and only then a confirmation is needed.
            var result = auditProvider.AuditingVerify(data);
            //审核提供程序没有服务，不需要单据审核
            if (result.Code == AuditingResult.NotSet.ToString())
            {
                return CreateResult(AuditingResult.NotSet);
            }

            // A null ResultData is replaced by an empty DTO so the checks below do not fail; an
            // empty DTO gives AuditingID 0 and ends with NotSet.
            var resultData = result.ResultData ?? new AuditingVerifyDto();
            if (resultData.AuditingID <= 0)
            {
                return CreateResult(AuditingResult.NotSet);
            }

            var reasonItems = resultData.ReasonItems ?? new List<AuditingReasonVerifyDto>();
            //审核提供程序有服务，但没有匹配的规则
            if (reasonItems.Count <= 0)
            {
                // A configured audit (AuditingID above zero) with no matching reason is reported
                // as NotMatchConditions instead of NotSet, so callers can tell it apart from no
                // audit being configured.
                return CreateResult(AuditingResult.NotMatchConditions);
            }

            //符合审核要求，但有原因不符合要求
            StringBuilder msg = new StringBuilder();
            // Numbering starts at 1. For example, reasons ("Price", remarks empty) and ("Qty",
            // remarks "over") produce "(1)Price。\r\n(2)Qty，over。\r\n"; remarks are prefixed with a
            // full-width comma only when they are not blank.
            int i = 1;
            foreach (var item in reasonItems)
            {
                var remarks = string.IsNullOrWhiteSpace(item.Remarks) ? "" : $"，{item.Remarks}";
                msg.AppendFormat("({0}){1}{2}。\r\n", i, item.Reason, remarks);
                i++;
            }

            // The result carries both the joined text and the raw reason list, so the caller can
            // show the message and also keep the individual reasons.
            var auditResult = CreateResult(AuditingResult.WithAuditConfirm);
            auditResult.Msg = msg.ToString();
            auditResult.ResultData = reasonItems;
            return auditResult;
        }

        /// <summary>
        /// 批量单据审核验证
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public string BacthSaveAuditingVerify(AuditingReasonParams data)
        {
            // Returns a status name as a string instead of a result object: the provider's NotSet
            // code, AuditedPass, Success or Error.
            var result = auditProvider.AuditingVerify(data);
            if (result.Code == AuditingResult.NotSet.ToString())
            {
                return result.Code;
            }
            // Unlike Verify, there is no early NotSet return for a missing AuditingID here, so an
            // empty result reaches the no-reasons branch and marks the bill as passed.
            var resultData = result.ResultData ?? new AuditingVerifyDto();
            var reasonItems = resultData.ReasonItems ?? new List<AuditingReasonVerifyDto>();
            //审核提供程序有服务，但没有匹配的规则
            if (reasonItems.Count <= 0)
            {
                // No matching reasons means the bill passes directly. The bill id and type are
                // taken from the provider result, not from the request.
                BillAuditUpdateDto dto0 = new BillAuditUpdateDto
                {
                    BillnumberID = resultData.BillNumberID,
                    BillType = resultData.BillType,
                    UpdateStatus = IfAuditStatus.AuditedPass
                };
                // This status update runs on its own connection through UpdateBillIfAudit(dto),
                // outside any transaction, and a false return is reported as Error.
                bool isSuccessUpdateBill0 = UpdateBillIfAudit(dto0);
                if (!isSuccessUpdateBill0)
                {
                    return AuditingResult.Error.ToString();
                }
                return IfAuditStatus.AuditedPass.ToString();
            }
            //审核审核信息，每步生成审核记录
            var auditReasons = new Dictionary<long, Bill_AuditingStepEntity>();
            foreach (var item in reasonItems)
            {
                // Each reason is stored as reason and remarks joined by the literal character 'и',
                // so the two parts can be separated again later.
                var key = string.Format("{0}{1}{2}", item.Reason, 'и', item.Remarks);
                Bill_AuditingStepEntity step = null;
                // Reasons are grouped by AuditingStepID, so each step gets one step record. A
                // later reason for the same step is appended with '|', for example "AиrA|BиrB".
                // Level and other fields come from the first reason seen for that step.
                var hasStep = auditReasons.TryGetValue(item.AuditingStepID, out step);
                if (!hasStep)
                {
                    step = new Bill_AuditingStepEntity();
                    step.BillNumberID = resultData.BillNumberID;
                    step.BillType = resultData.BillType;
                    step.AuditingStepID = item.AuditingStepID;
                    step.AuditingReasons = key;
                    step.AuditingLevel = item.AuditingLevel;
                    step.AuditingID = resultData.AuditingID;
                    auditReasons.Add(item.AuditingStepID, step);
                }
                else
                {
                    step.AuditingReasons = string.Format("{0}{1}{2}", step.AuditingReasons, '|', key);
                }
            }
            var entity = new BillAuditingEntity();
            // The header uses the bill id and type from the request, while the step records built
            // above use the ids from the provider result.
            entity.BillNumberID = data.BillNumberId;
            entity.BillType = data.BillType;
            entity.AuditingID = resultData.AuditingID;
            // The submission starts in WaitAudit; SaveAuditing then sets the bill's own status to
            // Auditing on the same connection.
            entity.IfAudit = (int)IfAuditStatus.WaitAudit;
            entity.CreateTime = DateTime.Now;
            entity.AuditingType = resultData.AuditingType;
            var stepEntity = new List<Bill_AuditingStepEntity>();
            // Dictionary values are copied into a list because the entity expects a List of steps.
            foreach (var item in auditReasons)
            {
                stepEntity.Add(item.Value);
            }
            entity.NextBillAuditStepID = -1;
            entity.StepEntity = stepEntity;
            // A connection from the Ioc-resolved factory holds one transaction around
            // SaveAuditing, the notification and the commit.
            using (IDbContext conn = Ioc.Resolve<IDbContextFactory>().Create())
            {
                conn.BeginTransaction();
                try
                {
                    SaveAuditingResult auditResult = SaveAuditing(conn, entity);
                    // The result is checked before the notification and Commit, so a non-success
                    // result from SaveAuditing rolls back what it already wrote.
                    if (!auditResult.Result(AuditingResult.Success))
                    {
                        conn.Rollback();
                        return AuditingResult.Error.ToString();
                    }
                    // The notification uses the open connection and runs before Commit, so a
                    // failure while sending is caught below and rolls back the saved audit as
                    // well. A null Maker is sent as 0.
                    _auditintMessage.AuditingSendMessage(conn, new AuditingMessageParams { BillNumberID = entity.BillNumberID, BillType = (int)entity.BillType, Maker = data.Maker ?? 0 },
                                                           AuditingTypeWithMsg.Auditing);
                    conn.Commit();
                }
                catch (CustomRootException ex)
                {
                    // CustomRootException is logged at Info level and any other exception at Error
                    // level; both roll back and return Error, so no exception leaves this method
                    // from inside the transaction.
                    Log.Info(ex);
                    conn.Rollback();
                    return AuditingResult.Error.ToString();
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    conn.Rollback();
                    return AuditingResult.Error.ToString();
                }
            }
            // Reached only after a successful commit.
            return AuditingResult.Success.ToString();
        }

        /// <summary>
        /// 保存单据审核验证
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public AuditingVerifyResult SaveAuditingVerify(AuditingReasonParams data)
        {
            // Same flow as BacthSaveAuditingVerify, but it returns AuditingVerifyResult with
            // messages, and a provider result of NotSet is not returned early: it continues into
            // the reason checks below.
            var result = auditProvider.AuditingVerify(data);
            var resultData = result.ResultData ?? new AuditingVerifyDto();
            var reasonItems = resultData.ReasonItems ?? new List<AuditingReasonVerifyDto>();
            //审核提供程序有服务，但没有匹配的规则
            if (reasonItems.Count <= 0)
            {
                // A null or empty reason list marks the bill AuditedPass on a separate connection
                // and returns Success, or Error with a message if that update fails.
                BillAuditUpdateDto dto = new BillAuditUpdateDto
                {
                    BillnumberID = resultData.BillNumberID,
                    BillType = resultData.BillType,
                    UpdateStatus = IfAuditStatus.AuditedPass
                };
                bool isSuccessUpdateBill = UpdateBillIfAudit(dto);
                if (!isSuccessUpdateBill)
                {
                    return CreateResult(AuditingResult.Error, "更新单据审核状态时失败");
                }
                return CreateResult(AuditingResult.Success);
            }
            //审核审核信息，每步生成审核记录
            var auditReasons = new Dictionary<long, Bill_AuditingStepEntity>();
            foreach (var item in reasonItems)
            {
                // Reasons are grouped per step exactly as in BacthSaveAuditingVerify: 'и' joins
                // reason and remarks, and '|' separates reasons within a step.
                var key = string.Format("{0}{1}{2}", item.Reason, 'и', item.Remarks);
                Bill_AuditingStepEntity step = null;
                var hasStep = auditReasons.TryGetValue(item.AuditingStepID, out step);
                if (!hasStep)
                {
                    step = new Bill_AuditingStepEntity();
                    step.BillNumberID = resultData.BillNumberID;
                    step.BillType = resultData.BillType;
                    step.AuditingStepID = item.AuditingStepID;
                    step.AuditingReasons = key;
                    step.AuditingLevel = item.AuditingLevel;
                    step.AuditingID = resultData.AuditingID;
                    auditReasons.Add(item.AuditingStepID, step);
                }
                else
                {
                    step.AuditingReasons = string.Format("{0}{1}{2}", step.AuditingReasons, '|', key);
                }
            }
            var entity = new BillAuditingEntity();
            // Header ids come from the request and step ids from the provider result, as in the
            // batch variant.
            entity.BillNumberID = data.BillNumberId;
            entity.BillType = data.BillType;
            entity.AuditingID = resultData.AuditingID;
            entity.IfAudit = (int)IfAuditStatus.WaitAudit;
            entity.CreateTime = DateTime.Now;
            entity.AuditingType = resultData.AuditingType;
            var stepEntity = new List<Bill_AuditingStepEntity>();
            foreach (var item in auditReasons)
            {
                stepEntity.Add(item.Value);
            }
            entity.NextBillAuditStepID = -1;
            entity.StepEntity = stepEntity;
            // SaveAuditing, the audit notification and Commit share one transaction on this
            // connection; Commit is reached only if both succeed.
            using (IDbContext conn = Ioc.Resolve<IDbContextFactory>().Create())
            {
                conn.BeginTransaction();
                try
                {
                    SaveAuditingResult saveQutResult = SaveAuditing(conn, entity);
                    // The result is checked before the notification and Commit, so a non-success
                    // result from SaveAuditing rolls back what it already wrote.
                    if (!saveQutResult.Result(AuditingResult.Success))
                    {
                        conn.Rollback();
                        // The message from SaveAuditing, either the status-update failure or the
                        // domain service message, is passed back to the caller.
                        return CreateResult(AuditingResult.Error, saveQutResult.Msg);
                    }
                    _auditintMessage.AuditingSendMessage(conn, new AuditingMessageParams { BillNumberID = entity.BillNumberID, BillType = (int)entity.BillType, Maker = data.Maker ?? 0 },
                                                           AuditingTypeWithMsg.Auditing);
                    conn.Commit();
                }
                catch (CustomRootException ex)
                {
                    Log.Info(ex);
                    conn.Rollback();
                    // Exception messages are returned to the caller as the result text after
                    // rollback, and not rethrown.
                    return CreateResult(AuditingResult.Error, ex.Message);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    conn.Rollback();
                    return CreateResult(AuditingResult.Error, ex.Message);
                }
            }
            return CreateResult(AuditingResult.Success);
        }

        /// <summary>
        /// Builds the internal result that SaveAuditing returns to the two save paths; the message
        /// defaults to empty.
        /// </summary>
        private SaveAuditingResult CreateSaveAuditResult(AuditingResult auditResult, string msg = "")
        {
            return new SaveAuditingResult(auditResult, msg);
        }

        /// <summary>
        /// 事务保存单据审核信息
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        private SaveAuditingResult SaveAuditing(IDbContext conn, BillAuditingEntity entity)
        {
            // Guard that throws an EnCodeException with code "DomainServiceNULL"; the save paths
            // catch it as a general exception and roll back.
            if (domainService == null)
            {
                throw new EnCodeException("DomainServiceNULL",
                    $"应用程序调用时产生错误！方法来源：{nameof(BillAuditingProvider)}.{nameof(SaveAuditingResult)}");
            }
            // The save result is kept but checked only after the status update below, so the
            // status update is attempted even when the save reported a failure.
            var saveAuditingResult = domainService.SaveAuditing(conn, entity);
            var dto = new BillAuditUpdateDto
            {
                BillnumberID = entity.BillNumberID,
                BillType = entity.BillType,
                UpdateStatus = IfAuditStatus.Auditing
            };
            // Sets the bill's own status to Auditing inside the caller's transaction. When both
            // calls fail, this status-update error is the message returned, because it is checked
            // first.
            var isSuccessUpdateBill = domainService.UpdateBillIfAudit(conn, dto);
            if (!isSuccessUpdateBill)
            {
                return CreateSaveAuditResult(AuditingResult.Error, "更新单据审核状态时异常");
            }
            // The domain service signals success with the literal code "SUCCESS"; any other code
            // becomes Error with the service's message.
            if (saveAuditingResult.Code != "SUCCESS")
            {
                return CreateSaveAuditResult(AuditingResult.Error, saveAuditingResult.Msg);
            }
            return CreateSaveAuditResult(AuditingResult.Success);
        }

        /// <summary>
        /// 修改单据审核状态
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private bool UpdateBillIfAudit(BillAuditUpdateDto dto)
        {
            // Opens its own connection without starting a transaction, so the update applies
            // independently of any other work in the caller.
            using (var conn = Ioc.Resolve<IDbContextFactory>().Create())
            {
                // The domain service result passes straight through; true means the status was
                // changed.
                return domainService.UpdateBillIfAudit(conn, dto);
            }
        }

        /// <summary>
        /// 撤销审核单据
        /// </summary>
        public RevokeAuditResult RevokeAuditBill(RevokeAuditParams args)
        {
            // A null argument raises NullReferenceException with the parameter type name as its
            // message, before any connection is opened.
            if (args == null)
            {
                throw new NullReferenceException("RevokeAuditParams");
            }

            RevokeAuditResult resultObj = new RevokeAuditResult();

            // Resolved through IocInstance and not the Ioc property used by the save paths.
            using (IDbContext conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                conn.BeginTransaction();

                try
                {
                    int resultValue = 0;

                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@OperatorID", args.EID);
                    param.Add("@BillNumberId", args.BillnumberID);
                    param.Add("@BillType", (int)args.BillType);
                    // The stored procedure's return value decides the outcome: 0 or any value
                    // other than -10 to -16 counts as success and is committed.
                    resultValue = conn.ExecuteReturnValueProcedure("GP_RevokeAuditingBill", param, conn.Transaction);

                    // Each known negative code returns an ERROR result with a fixed message and
                    // leaves the using block without calling Commit. The codes cover: not the bill
                    // maker, no submission record, already audited, no right to edit own draft,
                    // order already used, already posted, and transfer request already used.
                    if (resultValue == -10)
                    {
                        resultObj.Code = "ERROR";
                        resultObj.Msg = "当前操作员不是该单据的制单人，不能撤销审核！";
                        return resultObj;
                    }
                    else if (resultValue == -11)
                    {
                        resultObj.Code = "ERROR";
                        resultObj.Msg = "此单据的审核提交记录不存在，不能撤销审核！";
                        return resultObj;
                    }
                    else if (resultValue == -12)
                    {
                        resultObj.Code = "ERROR";
                        resultObj.Msg = "该单据已经有人审核了,不能撤销审核！";
                        return resultObj;
                    }
                    else if (resultValue == -13)
                    {
                        resultObj.Code = "ERROR";
                        resultObj.Msg = "您没有修改自己草稿的权限,不能撤销审核！";
                        return resultObj;
                    }
                    else if (resultValue == -14)
                    {
                        resultObj.Code = "ERROR";
                        resultObj.Msg = "订单已经被调用过，不能撤销审核！";
                        return resultObj;
                    }
                    else if (resultValue == -15)
                    {
                        resultObj.Code = "ERROR";
                        resultObj.Msg = "该单据已经过账，不能撤销审核！";
                        return resultObj;
                    }
                    else if (resultValue == -16)
                    {
                        resultObj.Code = "ERROR";
                        resultObj.Msg = "调拨申请单已经被调用过，不能撤销审核！";
                        return resultObj;
                    }
                    // Commit runs only when none of the refusal codes matched.
                    conn.Commit();
                }
                catch (SqlException ex)
                {
                    // Database errors and any other errors are logged, rolled back and rethrown,
                    // so unlike the save paths this method lets exceptions reach the caller.
                    Log.Error(ex);
                    conn.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    conn.Rollback();
                    throw ex;
                }
            }

            //完成撤销审核操作
            resultObj.Msg = "单据撤销审核完成!";
            // On success only Msg is set on the result; Code keeps whatever default
            // RevokeAuditResult has.
            return resultObj;
        }

        /// <summary>
        /// 批量单据反审核
        /// </summary>
        /// <param name="BillInfo"></param>
        /// <param name="errorCount">反审核失败数量</param>
        public BillResultOutput BatchReverseAuditingBill(ReverseAuditingParams BillInfo, int errorCount = 0)
        {
            // A null argument raises NullReferenceException before the loop; a null BillInfos list
            // is not checked here.
            if (BillInfo == null)
            {
                throw new NullReferenceException("ReverseAuditingParams");
            }

            // Bills are reversed one by one, each in its own transaction inside
            // ReverseAuditingBill, so bills already done stay reversed when a later one throws.
            int k = 0;
            while (k < BillInfo.BillInfos.Count)
            {
                try
                {
                    //批量反审核
                    BillHandleResult result = ReverseAuditingBill(BillInfo.BillInfos[k]);
                    // A WithError result counts as a failure and the loop continues; the reason
                    // text itself has already been added to errorMsg by ReverseAuditingBill.
                    if (result.Type == MsgType.WithError)
                    {
                        errorCount++;
                        Log.Error("单据批量反审核失败，billcode：" + BillInfo.BillInfos[k].BillCode);
                    }
                }
                catch (BillHandleResultException ex)
                {
                    Log.Error(BillInfo.BillInfos[k].BillCode, ex);
                    // A BillHandleResultException stops the whole batch and returns that
                    // exception's own result, dropping the counts gathered so far.
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (Exception ex)
                {
                    var logId = Log.Error("单据批量反审核异常，billcode：" + BillInfo.BillInfos[k].BillCode, ex);
                    // Any other exception also stops the batch; the returned message includes the
                    // log id from Log.Error so the failure can be found in the log.
                    return ThrowBillResultOutput(MsgType.WithError, $"批量反审核失败，请确认后重试！日志ID为{logId}");
                }
                k++;
            }

            // errorCount starts at the value passed in, so a nonzero argument is added to this
            // batch's failures. With the default 0 and 5 bills of which 2 fail, the text reports 3
            // succeeded and 2 did not.
            if (errorCount == 0)
            {
                // Both branches return MsgType.WithOk; only the failure branch adds the "please
                // check and retry" wording and attaches errorMsg as MetaData.
                return ThrowBillResultOutput(MsgType.WithOk, string.Format("已有{0}张单据反审核成功，{1}张单据未反审核成功！", (BillInfo.BillInfos.Count - errorCount).ToString(), errorCount.ToString()));


            }
            else
            {
                return ThrowBillResultOutput(MsgType.WithOk, string.Format("已有{0}张单据反审核成功，{1}张单据未反审核成功，请确认后重试！", (BillInfo.BillInfos.Count - errorCount).ToString(), errorCount.ToString()), errorMsg);
            }
            
        }
        /// <summary>
        /// 单据反审核
        /// </summary>
        public BillHandleResult ReverseAuditingBill(BillInfoDetail BillInfo)
        {
            // Each bill gets its own connection and transaction; the operator id comes from
            // SessionManager.EID and not from the argument.
            using (IDbContext conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    int resultValue = 0;
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@OperatorID", SessionManager.EID);
                    param.Add("@BillNumberId", BillInfo.BillNumberId);
                    param.Add("@BillType", BillInfo.BillType);
                    param.Add("@AuditExplain", "");
                    param.Add("@HandleType", 2);
                    var tran = conn.BeginTransaction();
                    // The transaction returned by BeginTransaction is passed explicitly to the
                    // procedure call, and Commit and Rollback below act on the same connection.
                    resultValue = conn.ExecuteReturnValueProcedure("Gp_BillReverseAuditing", param, tran);
                    // Return codes -1 to -7 each add a bill-code message to errorMsg and return
                    // WithError without calling Commit. The reasons are: rejected draft, not the
                    // auditor, already posted, bill already used, never submitted, transfer
                    // request used, and purchase request used.
                    if (resultValue == -1)
                    {
                        errorMsg.Add(string.Format("单据编号【{0}】失败原因：审核不通过的草稿无需反审核！",BillInfo.BillCode));
                        return new BillHandleResult { BillNumberid = BillInfo.BillNumberId, Type = MsgType.WithError };
                    }
                    else if (resultValue == -2)
                    {
                        errorMsg.Add(string.Format("单据编号【{0}】失败原因：您不是审核人，不能进行反审核！", BillInfo.BillCode));
                        return new BillHandleResult { BillNumberid = BillInfo.BillNumberId, Type = MsgType.WithError };
                    }
                    else if (resultValue == -3)
                    {
                        errorMsg.Add(string.Format("单据编号【{0}】失败原因：该单据已经过账，不能进行反审核！", BillInfo.BillCode));
                        return new BillHandleResult { BillNumberid = BillInfo.BillNumberId, Type = MsgType.WithError };
                    }
                    else if (resultValue == -4)
                    {
                        errorMsg.Add(string.Format("单据编号【{0}】失败原因：单据已经被调用过，不能进行反审核！", BillInfo.BillCode));
                        return new BillHandleResult { BillNumberid = BillInfo.BillNumberId, Type = MsgType.WithError };
                    }
                    else if (resultValue == -5)
                    {
                        errorMsg.Add(string.Format("单据编号【{0}】失败原因：该单据没有提交审核，没有审核记录，无需进行反审核！", BillInfo.BillCode));
                        return new BillHandleResult { BillNumberid = BillInfo.BillNumberId, Type = MsgType.WithError };
                    }
                    else if (resultValue == -6)
                    {
                        errorMsg.Add(string.Format("单据编号【{0}】失败原因：调拨申请单已经被调用过，不能进行反审核！", BillInfo.BillCode));
                        return new BillHandleResult { BillNumberid = BillInfo.BillNumberId, Type = MsgType.WithError };
                    }
                    else if (resultValue == -7)
                    {
                        errorMsg.Add(string.Format("单据编号【{0}】失败原因：请购单已经被调用过，不能进行反审核！", BillInfo.BillCode));
                        return new BillHandleResult { BillNumberid = BillInfo.BillNumberId, Type = MsgType.WithError };
                    }
                    // Anything other than -1 to -7 is committed before the notification and the
                    // operation log, so the reversal is already stored when those steps run.
                    conn.Commit();

                    AuditingMessageParams par = new AuditingMessageParams();
                    par.BillNumberID = BillInfo.BillNumberId;
                    par.BillType = BillInfo.BillType;
                    //反审核的消息发送
                    _auditintMessage.ReverseAuditingSendMessage(conn, par);
                    // Writes the operation log on a new connection; an exception there reaches the
                    // catch below, which calls Rollback after the commit has already happened.
                    RecordBillOperationLog(BillInfo, BillOperationType.ReverseAudit);
                    return new BillHandleResult { BillNumberid = BillInfo.BillNumberId, Type = MsgType.WithOk, Message = "单据反审核完成！" };
                }
                catch (BillHandleResultException ex)
                {
                    conn.Rollback();
                    // A BillHandleResultException is turned back into its result, so
                    // BatchReverseAuditingBill sees it as a returned value, not as an exception.
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    conn.Rollback();
                    // Other exceptions are rethrown after rollback; BatchReverseAuditingBill
                    // catches them and ends the batch.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 操作结果
        /// </summary>
        /// <param name="type">操作类型 success,error</param>
        /// <param name="msg">消息</param>
        /// <returns></returns>
        private BillResultOutput ThrowBillResultOutput(MsgType type, string msg)
        {
            // Wraps a single typed message in a BillResultOutput; despite the name, nothing is
            // thrown.
            return new BillResultOutput(new BillHandleResult()
            {
                Type = type,
                Message = msg
            });
        }
        /// <summary>
        /// 操作结果
        /// </summary>
        /// <param name="type">操作类型 success,error</param>
        /// <param name="msg">消息</param>
        /// <param name="msgs">消息集合</param>
        /// <returns></returns>
        private BillResultOutput ThrowBillResultOutput(MsgType type, string msg, List<string> msgs)
        {
            // Same as the two-argument overload, but also attaches a list of detail messages as
            // MetaData, used for the per-bill failure texts.
            return new BillResultOutput(new BillHandleResult()
            {
                Type = type,
                Message = msg,
                MetaData = msgs
            });
        }

        /// <summary>
        /// 记录操作日志
        /// </summary>
        /// <param name="BillInfo">单据信息</param>
        /// <param name="type">操作类型 </param>
        private void RecordBillOperationLog(BillInfoDetail BillInfo, BillOperationType type)
        {
            // Runs two queries on a fresh connection: first the bill's index table name from
            // Sys_BillName by bill type, then the bill row from that table.
            using (IDbContext conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //获取单据表名
                var mySql = @"SELECT IndexTable FROM dbo.Sys_BillName WHERE BillType=@billtype";
                SqlDbParameters billTypeParams = new SqlDbParameters();
                billTypeParams.Add("@billtype", BillInfo.BillType);
                var billTable = conn.SelectFirstRow(mySql.ToString(), billTypeParams, conn.Transaction);


                // The table name read in the first query is inserted into the SQL text, because a
                // table name cannot be passed as a parameter; bill id and type remain parameters.
                mySql = string.Format(@"SELECT  TOP 1 * FROM {0} WHERE BillnumberID=@billnumberid AND BillType=@billtype", billTable.GetValue("indextable", string.Empty));
                SqlDbParameters menterans = new SqlDbParameters();
                menterans.Add("@billnumberid", BillInfo.BillNumberId);
                menterans.Add("@billtype", BillInfo.BillType);
                var bill = conn.SelectFirstRow(mySql.ToString(), menterans, conn.Transaction);
                // If no bill row is found, nothing is logged.
                if (bill != null)
                {
                    ILoggerAction loggerAction = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                    // A log entry is written only when the "BillOperationLogExecute" logger action
                    // resolves and reports that it is enabled for that name.
                    if (loggerAction != null && loggerAction.IsWrite("BillOperationLogExecute"))
                    {
                        var dataObj = new HashObject();
                        dataObj.Add("billnumberid", BillInfo.BillNumberId);
                        dataObj.Add("billtype", BillInfo.BillType);
                        dataObj.Add("billcode", BillInfo.BillCode);
                        // Fields missing from the bill row fall back to the defaults given, such
                        // as "" for the date, 0 for the ids and 0M for the total amount.
                        dataObj.Add("billdate", bill.GetValue("billdate", ""));
                        dataObj.Add("dealbid", bill.GetValue("dealbid", 0));
                        dataObj.Add("bid", bill.GetValue("bid", 0));
                        dataObj.Add("eid", bill.GetValue("eid", 0));
                        dataObj.Add("did", bill.GetValue("did", 0));
                        dataObj.Add("ntotalmoney", bill.GetValue("ntotalmoney", 0M));
                        dataObj.Add("operationtype", type);
                        // The acting operator comes from the session, and draft is always logged
                        // as true on this path.
                        dataObj.Add("operateeid", SessionManager.EID);
                        dataObj.Add("draft", true);
                        dataObj.Add("ip", BillOperationLogHandler.GetIP());
                        //调用外部方法，记录单据操作日志                   
                        LogWrite.BillOperation(dataObj);
                    }
                }
            }
        }
        /// <summary>
        /// 是否存在审核事件
        /// </summary>
        public bool IsContainAudit(RevokeAuditParams args)
        {
            // Checks only whether at least one Bill_AuditingEvent row exists for the bill id and
            // type; any count above zero returns true.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int i = 0;
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@BillNumberID", args.BillnumberID);
                param.Add("@BillType", (int)args.BillType);
                // The query has no transaction argument, so it runs on its own new connection.
                i = db.ExecuteScalar<int>("SELECT COUNT(*) FROM Bill_AuditingEvent WHERE BillNumberId = @BillNumberID AND BillType = @BillType", param);
                if (i == 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 事务获取单据审核状态
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public IfAuditStatus QueryBillStatus(IDbContext conn, QueryBillStatusDto dto)
        {
            // Runs on the caller's connection, so the status read takes part in whatever
            // transaction the caller has open.
            return domainService.QueryBillStatus(conn, dto);
        }

        /// <summary>
        /// 事务处理修改单据审核信息
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public bool UpdateBillIfAudit(IDbContext conn, BillAuditUpdateDto dto)
        {
            // Public overload that uses the caller's connection and transaction, unlike the
            // private overload that opens its own connection.
            return domainService.UpdateBillIfAudit(conn, dto);
        }

    }
    /// <summary>
    /// 获取单据审核状态条件
    /// </summary>
    [Serializable]
    public class AuditQueryParamsDto : IDto
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillnumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
    }

    /// <summary>
    /// 更新单据审核状态
    /// </summary>
    [Serializable]
    public class BillAuditUpdateDto : AuditQueryParamsDto
    {
        /// <summary>
        /// 修改的审核状态
        /// </summary>
        public IfAuditStatus UpdateStatus { get; set; }
    }
}
