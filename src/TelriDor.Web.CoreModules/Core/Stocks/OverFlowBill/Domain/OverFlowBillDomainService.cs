/*
 * Saves and posts overflow stock bills and loads them back as drafts, all through stored
 * procedures on contexts from the injected factory. Save and Pass first read the bill's audit
 * status on a short-lived context and stop bills that are in audit. They then open a second
 * context, store it in the IDbContext property and start a transaction in which SaveCore and, for
 * Pass, PassCore run. Those helpers share that context and the bill held in overFlowBillEntity.
 * SaveCore writes the header through BillIndexSave before the lines through BillDetailDTSave, so a
 * new bill's id exists before its lines use it. Audit verification maps the bill to
 * AuditingReasonParams, and its outcome picks the BillHandleResult returned.
 */
namespace TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    using TelriDor.DbConnection;
    using TelriDor.Web.BillPublicService.Auditing;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.CoreModules.Core.Common.Domain;
    using TelriDor.Web.CoreModules.Core.Common.Entities;
    using TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Validation;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Auditing;

    using Galbenia;
    using Galbenia.Dependency;
    using AutoMapper;

    using TelriDor;

    using JalviTec.ORM;

    public class OverFlowBillDomainService : IOverFlowBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Transactional context for the current Save or Pass, assigned in their second using
        /// block; SaveCore, PassCore, BillIndexSave and BillDetailDTSave all run their procedures
        /// on it and its Transaction.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// Bill being handled, set at the start of Save or Pass; BillIndexSave writes the new id
        /// back into it, and the later detail rows, seeds and audit calls read that id from here.
        /// </summary>
        protected OverFlowBillEntity overFlowBillEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Recreated on the current context by SaveCore and again by PassCore, because in Pass
        /// SaveCore may be skipped and PassCore still needs a helper bound to the open transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Also rebuilt per call with the current context and bill, so validation reads the same
        /// transaction the writes go to.
        /// </summary>
        protected IOverFlowBillDomainValidator Validator { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Only the factory comes in through the constructor; the context, bill, helper and
        /// validator are all filled in during each Save or Pass call.
        /// </summary>
        public OverFlowBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        #region 处理

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(OverFlowBillEntity entity)
        {

            // Rejects a missing bill before any context is opened.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            this.overFlowBillEntity = entity;

            // The auditing provider is resolved here for each call and used for the status query,
            // the verification and the status update below.
            IBillAuditingProvider billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            // This first context only reads the audit status and is disposed before the save
            // transaction opens, so the status query is not part of that transaction.
            using (IDbContext dbContext = this.DbContextFacotry.Create())
            {
                QueryBillStatusDto queryDto = new QueryBillStatusDto
                {
                    BillnumberID = this.overFlowBillEntity.BillNumberId,
                    BillType = this.overFlowBillEntity.BillType
                };
                IfAuditStatus ifAudit = billAuditingProvider.QueryBillStatus(dbContext, queryDto);
                // The stored status is copied onto the bill because BillIndexSave sends IfAudit to
                // the index procedures. A bill that needs no audit or was turned down is saved
                // back as OriginalDraft, while other statuses keep their queried value.
                this.overFlowBillEntity.IfAudit = ifAudit;
                if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
                {
                    this.overFlowBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Bills waiting for or under audit cannot be edited; the result carries the bill
                // id and code and no save is attempted.
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.overFlowBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{this.overFlowBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
                // Save also refuses bills that already passed audit, unlike Pass, which lets them
                // through to posting.
                if (ifAudit == IfAuditStatus.AuditedPass)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.overFlowBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{this.overFlowBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                    };
                }
            }

            // A second context owned by this instance property, so SaveCore's helpers can reach
            // the open transaction through this.IDbContext.
            using (this.IDbContext = this.DbContextFacotry.Create())
            {

                this.IDbContext.BeginTransaction();
                try
                {

                    // Any failure inside SaveCore rolls back the whole header, detail, annex and
                    // seed work together.
                    this.SaveCore();

                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    this.IDbContext.Rollback();
                    // Failures raised as BillHandleResultException are turned into a returned
                    // result after rollback; any other exception is rolled back and rethrown to
                    // the caller.
                    return ex.HandleResult;
                }
                catch
                {
                    this.IDbContext.Rollback();
                    throw;
                }
            }

            // 保存之后弹框提示已经审核
            MapperConfiguration configuration = new MapperConfiguration(configExpression =>
            {
                // ReSharper disable once AccessToStaticMemberViaDerivedType
                configExpression.CreateMap<OverFlowBillEntity, AuditingReasonParams>();
                // ReSharper disable once AccessToStaticMemberViaDerivedType
                configExpression.CreateMap<OverFlowBillDetailEntity, AuditingReasonDetailsParams>();
            });

            // AutoMapper copies same-named properties from the bill and its detail entities into
            // the audit parameter types; the configuration is built anew on every call.
            AuditingReasonParams reasonParams = configuration.CreateMapper().Map<AuditingReasonParams>(this.overFlowBillEntity);
            //自定义字段不属于单据实体，所以得单独传
            reasonParams.UserDefineIndex = this.overFlowBillEntity.UserDefineIndex;
            reasonParams.UserDefineDetail = this.overFlowBillEntity.UserDefineDetail;
            AuditingVerifyResult verifyResults = billAuditingProvider.Verify(reasonParams);
            // A verification error comes back as an error result while the bill keeps the status
            // written during the save.
            if (verifyResults.Result(AuditingResult.Error))
            {
                return new BillHandleResult
                {
                    BillNumberid = this.overFlowBillEntity.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = verifyResults.Msg
                };
            }
            // When the rules ask for confirmation, the save is reported as successful and the
            // verification message travels in MetaData for the caller to show.
            if (verifyResults.Result(AuditingResult.WithAuditConfirm))
            {
                return new BillHandleResult
                {
                    BillNumberid = this.overFlowBillEntity.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithAuditConfirm,
                    MetaData = verifyResults.Msg,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }
            // For bills that match no audit condition or pass verification, the status is set to
            // NoNeedAudit on a fresh context outside the committed transaction. Any other outcome
            // falls through to the plain success result without touching the status.
            if (verifyResults.Result(AuditingResult.NotMatchConditions) || verifyResults.Result(AuditingResult.Success))
            {
                using (IDbContext dbContext = this.DbContextFacotry.Create())
                {
                    BillAuditUpdateDto updateDto = new BillAuditUpdateDto
                    {
                        BillnumberID = this.overFlowBillEntity.BillNumberId,
                        BillType = this.overFlowBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.NoNeedAudit
                    };
                    billAuditingProvider.UpdateBillIfAudit(dbContext, updateDto);
                }
            }
            // Reached after the success and no-condition branches, and also for any verification
            // outcome not handled above.
            return new BillHandleResult
            {
                BillNumberid = this.overFlowBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };

        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(OverFlowBillEntity entity)
        {
            // Same null guard as Save, checked before any database work.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            this.overFlowBillEntity = entity;
            // The local keeps the raw queried status even when the bill's IfAudit is reset below;
            // the AuditedPass check inside the transaction depends on this raw value.
            IfAuditStatus ifAudit = IfAuditStatus.OriginalDraft;
            IBillAuditingProvider billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            using (IDbContext dbContext = this.DbContextFacotry.Create())
            {
                QueryBillStatusDto queryDto = new QueryBillStatusDto
                {
                    BillnumberID = this.overFlowBillEntity.BillNumberId,
                    BillType = this.overFlowBillEntity.BillType
                };
                ifAudit = billAuditingProvider.QueryBillStatus(dbContext, queryDto);
                this.overFlowBillEntity.IfAudit = ifAudit;
                // As in Save, NoNeedAudit and TurnDown bills are treated as OriginalDraft drafts
                // when their index is rewritten.
                if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
                {
                    this.overFlowBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Pass stops only bills in audit; AuditedPass bills continue and later skip
                // verification.
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.overFlowBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{this.overFlowBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }

            // The posting context and transaction; everything from the optional re-save through
            // the status update and posting commits or rolls back as one unit here.
            using (this.IDbContext = this.DbContextFacotry.Create())
            {

                this.IDbContext.BeginTransaction();
                try
                {
                    // The draft is rewritten before posting only when either limit setting is on;
                    // otherwise the stored draft is posted as it stands and BaseUtil and Validator
                    // are first set by PassCore.
                    if (LimitSetting.LIMIT_OVERFLOW_BILL || LimitSetting.LIMIT_OVERFLOW_MODIFY)
                    {
                        this.SaveCore(); //扩展属性重算状态
                    }
                    // Already approved bills skip verification and the status update and go
                    // straight to posting.
                    if (ifAudit != IfAuditStatus.AuditedPass)
                    {
                        // 保存之后弹框提示已经审核
                        MapperConfiguration configuration = new MapperConfiguration(configExpression =>
                        {
                            // ReSharper disable once AccessToStaticMemberViaDerivedType
                            configExpression.CreateMap<OverFlowBillEntity, AuditingReasonParams>();
                            // ReSharper disable once AccessToStaticMemberViaDerivedType
                            configExpression.CreateMap<OverFlowBillDetailEntity, AuditingReasonDetailsParams>();
                        });

                        AuditingReasonParams reasonParams = configuration.CreateMapper()
                        .Map<AuditingReasonParams>(this.overFlowBillEntity);
                        //自定义字段不属于单据实体，所以得单独传
                        reasonParams.UserDefineIndex = this.overFlowBillEntity.UserDefineIndex;
                        reasonParams.UserDefineDetail = this.overFlowBillEntity.UserDefineDetail;
                        // Unlike Save, verification runs inside the open transaction, so an error
                        // here can still roll back a re-save done above.
                        AuditingVerifyResult verifyResults = billAuditingProvider.Verify(reasonParams);
                        if (verifyResults.Result(AuditingResult.Error))
                        {
                            // Raised rather than returned so the catch below rolls back the
                            // transaction before the result goes back.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = this.overFlowBillEntity.BillNumberId,
                                Message = verifyResults.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        // On confirmation the re-saved draft is committed and the method returns
                        // success without posting; the bill stays unposted until confirmed.
                        if (verifyResults.Result(AuditingResult.WithAuditConfirm))
                        {
                            this.IDbContext.Commit();
                            return new BillHandleResult
                            {
                                BillNumberid = this.overFlowBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = verifyResults.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }
                        // 修改状态为不走流程
                        BillAuditUpdateDto updateDto = new BillAuditUpdateDto
                        {
                            BillnumberID = this.overFlowBillEntity.BillNumberId,
                            BillType = this.overFlowBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        // Unlike in Save, the NoNeedAudit update uses the posting transaction, so
                        // it is undone if PassCore fails.
                        billAuditingProvider.UpdateBillIfAudit(this.IDbContext, updateDto);
                    }

                    // Posting runs last, after any re-save and status update on the same
                    // transaction.
                    this.PassCore();

                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A BillHandleResultException from any step above, including PassCore's
                    // checks, rolls everything back and its result is returned; other exceptions
                    // roll back and are rethrown.
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    this.IDbContext.Rollback();
                    throw;
                }

            }

            // Reached only after PassCore and the commit both succeed.
            return new BillHandleResult
            {
                BillNumberid = this.overFlowBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };

        }

        # endregion

        /// <summary>
        ///  载入单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public OverFlowBillOutputEntity LoadBill(long billNumberID)
        {
            // The empty instance is replaced by the query result on the next step, so a missing
            // bill never comes back as this empty object.
            OverFlowBillOutputEntity overFlowBillModel = new OverFlowBillOutputEntity();
            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                // Reads the header through a stored procedure with no transaction and keeps only
                // the first row.
                overFlowBillModel = CustomDapperExtensions.Query<OverFlowBillOutputEntity>(dbContext, "[Web_Stat_StockBillIndexDraftQuery]", new { billNumberID },
                           null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                // No header row means no bill, so the lookup throws instead of returning null and
                // the detail query is skipped.
                if (overFlowBillModel == null) throw new MessageException("单据不存在");
                // Detail lines are read on the same context and attached to the header; a bill
                // with no lines gets an empty list.
                overFlowBillModel.Details = CustomDapperExtensions.Query<OverFlowBillDetailOutputEntity>(dbContext, "[Web_Stat_OverFlowBillDetailDraftQuery]", new { billNumberID }, null, true, null, CommandType.StoredProcedure).ToList();
            }
            return overFlowBillModel;

        }

        #region private method

        /// <summary>
        /// Needs this.IDbContext already open in a transaction and this.overFlowBillEntity set, as
        /// Save and Pass do before calling it.
        /// </summary>
        private void SaveCore()
        {

            // BaseUtil must exist before BillDetailDTSave, which uses it to collect serial rows.
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            this.Validator = new OverFlowBillDomainValidator(this.IDbContext, this.overFlowBillEntity);

            // Validation runs before any write, so a rejected bill writes nothing.
            this.Validator.ProcessValidation(true, false);

            // Must come before the detail save: for a new bill it replaces the -1 id with the one
            // the index insert returns, and the detail rows, annexes, account types, quantities,
            // custom fields and seed all use that id.
            this.BillIndexSave();

            this.BillDetailDTSave();

            this.BaseUtil.SaveAnnex(this.overFlowBillEntity.BillType, this.overFlowBillEntity.FileIDList, this.overFlowBillEntity.BillNumberId);

            this.BaseUtil.SaveMultAtype(overFlowBillEntity.MultAType, this.overFlowBillEntity.BillNumberId, this.overFlowBillEntity.BillType);
            // 暂存中不需要扩展属性保存幺整数状态
            this.BaseUtil.BillDealQTY(false, this.overFlowBillEntity.BillNumberId, this.overFlowBillEntity.BillType);

            // 保存自定义字段
            this.BaseUtil.CustomColumnsSave(this.overFlowBillEntity.BillNumberId, (int)this.overFlowBillEntity.BillType, this.overFlowBillEntity.UserDefineIndex, this.overFlowBillEntity.UserDefineDetail);

            // The seed for the bill code is saved here only when the code-creation setting is "0";
            // PassCore handles setting "2".
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(this.overFlowBillEntity.BillNumberId, this.overFlowBillEntity.BillDate, this.overFlowBillEntity.BillType, this.overFlowBillEntity.BillCode);
            }

        }

        /// <summary>
        /// Called only from Pass, inside its transaction.
        /// </summary>
        private void PassCore()
        {

            // Pass-time validation is separate from the draft validation SaveCore runs, and it
            // runs even when SaveCore was skipped.
            this.Validator = new OverFlowBillDomainValidator(this.IDbContext, this.overFlowBillEntity);

            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(this.IDbContext);

            int intRetVal = 0;
            string strMsg = string.Empty;

            try
            {

                // The posting user is the session employee, not the bill's own EID; the procedure
                // reports its outcome through the two output parameters.
                SqlDbParameters dp = new SqlDbParameters();
                dp["@Poster"] = SessionManager.EID;
                dp["@intBillNumberID"] = this.overFlowBillEntity.BillNumberId;
                dp["@intBillType"] = (int)this.overFlowBillEntity.BillType;
                dp.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                dp.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                IDbContext.Execute("GP_Post_Stock", dp, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                intRetVal = dp.Get<int>("@intReturn");
                strMsg = dp.Get<string>("@strMsg");

            }
            catch (Exception ex)
            {
                // Any exception from the posting call is wrapped with ErrorType.PassError;
                // intRetVal stays 0 in that case, so the check below does not also apply.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // A negative return code means posting failed: the first call uses the procedure's own
            // message when one came back, and the second carries a generic text with the code, for
            // example -2 gives a message ending in 【-2】.
            if (intRetVal < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", intRetVal));
            }

            // 过账时需要重置
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(this.overFlowBillEntity.BillNumberId, (this.overFlowBillEntity.BillDate).ToString(), this.overFlowBillEntity.BillType, this.overFlowBillEntity.BillCode);
            }

        }

        /// <summary>
        /// Chooses insert or update by the id: -1 marks a bill not yet stored.
        /// </summary>
        private void BillIndexSave()
        {
            // The insert always marks the index as a draft and records Maker; the update branch
            // instead records the session employee as Reviser.
            if (this.overFlowBillEntity.BillNumberId == -1)
            {
                int intRetVal = 0;
                try
                {
                    SqlDbParameters dp = new SqlDbParameters();
                    dp["@BillDate"] = this.overFlowBillEntity.BillDate;
                    dp["@BillCode"] = this.overFlowBillEntity.BillCode;
                    dp["@BillType"] = this.overFlowBillEntity.BillType;
                    dp["@EID"] = this.overFlowBillEntity.EID;
                    dp["@KInID"] = this.overFlowBillEntity.KInID;
                    dp["@KOutID"] = this.overFlowBillEntity.KOutID;
                    dp["@DID"] = this.overFlowBillEntity.DID;
                    dp["@SID"] = this.overFlowBillEntity.SID;
                    dp["@Maker"] = this.overFlowBillEntity.Maker;
                    dp["@TotalMoney"] = this.overFlowBillEntity.TotalMoney;
                    dp["@TotalQty"] = this.overFlowBillEntity.TotalQty;
                    dp["@Period"] = this.overFlowBillEntity.Period;
                    dp["@Explain"] = this.overFlowBillEntity.Explain;
                    dp["@Comment"] = this.overFlowBillEntity.Comment;
                    dp["@Draft"] = true;
                    dp["@IfAudit"] = this.overFlowBillEntity.IfAudit;
                    dp["@ImportType"] = this.overFlowBillEntity.ImportType;
                    dp["@ATID"] = this.overFlowBillEntity.ATID;
                    dp["@IfCargo"] = this.overFlowBillEntity.IfCargo;
                    dp["@PrePriceNum"] = this.overFlowBillEntity.PrePriceNum;
                    dp.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    // The procedure returns the new bill id in @returnValue, which is written back
                    // onto the bill below.
                    IDbContext.Execute("Gp_InsertStockIndex", dp, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    intRetVal = dp.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // SQL Server errors of severity 16, the level typically raised by procedures
                    // for user-facing errors, pass their own message through when it is not empty;
                    // other SQL errors get a generic text.
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative id means the insert failed, and the code is shown in the message; for
                // example -3 ends the message with 3.
                if (intRetVal < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", intRetVal));
                }
                // From here on the bill carries its real id, which the detail rows and later steps
                // use.
                this.overFlowBillEntity.BillNumberId = intRetVal;
            }
            else
            {
                // Update path for a bill that already has an id; the procedure reports a return
                // code and a message instead of a new id.
                int intRetVal = 0;
                string strMsg = string.Empty;
                try
                {
                    SqlDbParameters dp = new SqlDbParameters();
                    dp["@BillNumberId"] = this.overFlowBillEntity.BillNumberId;
                    dp["@BillDate"] = this.overFlowBillEntity.BillDate;
                    dp["@BillCode"] = this.overFlowBillEntity.BillCode;
                    dp["@BillType"] = this.overFlowBillEntity.BillType;
                    dp["@EID"] = this.overFlowBillEntity.EID;
                    dp["@KInID"] = this.overFlowBillEntity.KInID;
                    dp["@KOutID"] = this.overFlowBillEntity.KOutID;
                    dp["@DID"] = this.overFlowBillEntity.DID;
                    dp["@SID"] = this.overFlowBillEntity.SID;
                    dp["@Reviser"] = SessionManager.EID;
                    dp["@TotalMoney"] = this.overFlowBillEntity.TotalMoney;
                    dp["@TotalQty"] = this.overFlowBillEntity.TotalQty;
                    dp["@Period"] = this.overFlowBillEntity.Period;
                    dp["@Explain"] = this.overFlowBillEntity.Explain;
                    dp["@Comment"] = this.overFlowBillEntity.Comment;
                    dp["@IfAudit"] = this.overFlowBillEntity.IfAudit;
                    dp["@ImportType"] = this.overFlowBillEntity.ImportType;
                    dp["@ATID"] = this.overFlowBillEntity.ATID;
                    dp["@IfCargo"] = this.overFlowBillEntity.IfCargo;
                    dp["@PrePriceNum"] = this.overFlowBillEntity.PrePriceNum;
                    dp.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    dp.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    IDbContext.Execute("Gp_UpdateStockIndex", dp, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    intRetVal = dp.Get<int>("@intReturn");
                    strMsg = dp.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                if (intRetVal < 0)
                {
                    // A return of -1 gets its own message about an invalid or deleted draft; any
                    // other negative code, such as -2, falls to the second call, which shows the
                    // procedure's message.
                    BillHandleResultException.ThrowError(intRetVal == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", strMsg));
                }
            }

        }

        /// <summary>
        /// Builds the line table and serial list in memory and sends both to a single procedure
        /// call, so lines and serials are written together in the current transaction.
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names become the columns of the @details table; each row below fills them by
            // name.
            string[] columns = new string[] {
                    "BillNumberID", "PID", "Remarks", "InputCostPrice", "GoodsCostOrder", "GoodsNumber",
                    "ProduceDate", "ValidDate", "GoodsCostPrice", "IsInputCostPrice", "SID", "Qty",
                    "Price", "Total", "IsBaseUnitID", "UID", "MUID", "MQty", "MUnitRate", "MUnitMsg", "MPrice", "FloatUID",
                    "FloatUnitRate", "FloatUnitMsg", "FloatQty","CargoID", "ItemID", "ShowOrder", "Draft", "IsIni", "RedWord", "KID","ifWX"
                };

            // Columns added by name alone are string columns, so each value below is stored in the
            // table as text.
            DataTable dt = new DataTable();
            List<SerialEntity> serials = new List<SerialEntity>();
            foreach (string column in columns)
            {
                dt.Columns.Add(column);
            }
            // A bill with no lines still sends an empty table. Details being null would throw
            // here, outside the try, and reach the general catch in Save or Pass.
            foreach (var item in this.overFlowBillEntity.Details)
            {
                // Serials for this line are added to the shared list with the bill id and row
                // index, so each serial can be matched to its line.
                this.BaseUtil.AppendSerialToTable(serials, item.Serial, item.Remarks1, item.Remarks2, this.overFlowBillEntity.BillNumberId, item.__RowIndex);
                DataRow dr = dt.NewRow();
                dr["BillNumberID"] = this.overFlowBillEntity.BillNumberId;
                dr["PID"] = item.PID;
                dr["Remarks"] = item.Remarks;
                dr["InputCostPrice"] = item.InputCostPrice;
                dr["GoodsCostOrder"] = item.GoodsCostOrder;
                dr["GoodsNumber"] = item.GoodsNumber;
                dr["ProduceDate"] = item.ProduceDate;
                dr["ValidDate"] = item.ValidDate;
                // The cost price is taken from Price when costing setting is 3, or setting is 4
                // and this item's costing method is 3; otherwise -1 is sent. For example setting 4
                // with method 1 gives -1.
                dr["GoodsCostPrice"] = (UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && item.CostingMethod == 3)) ? item.Price : -1;
                dr["IsInputCostPrice"] = item.IsInputCostPrice;
                // A line without its own SID (0) takes the bill header's SID.
                dr["SID"] = item.SID == 0 ? this.overFlowBillEntity.SID : item.SID;
                dr["Qty"] = item.Qty;
                dr["Price"] = item.Price;
                dr["Total"] = item.Total;
                // The line counts as base unit when its MUID equals its UID.
                dr["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                dr["UID"] = item.UID;
                dr["MUID"] = item.MUID;
                dr["MQty"] = item.MQty;
                dr["MUnitRate"] = item.MUnitRate;
                dr["MUnitMsg"] = item.MUnitMsg;
                dr["MPrice"] = item.MPrice;
                dr["FloatUID"] = item.FloatUID;
                dr["FloatUnitRate"] = item.FloatUnitRate;
                dr["FloatUnitMsg"] = item.FloatUnitMsg;
                dr["FloatQty"] = item.FloatQty;
                dr["CargoID"] = item.CargoID;
                dr["ItemID"] = item.ItemID;
                // The row index sets the display order and is the same index used for the line's
                // serials above.
                dr["ShowOrder"] = item.__RowIndex;
                // Lines are always written as drafts, matching the draft flag on the inserted
                // index.
                dr["Draft"] = true;
                dr["IsIni"] = item.IsIni;
                dr["RedWord"] = item.RedWord;
                dr["KID"] = item.KID;
                dr["ifWX"] = item.IfRepair;
                dt.Rows.Add(dr);
            }
            try
            {

                SqlDbParameters dp = new SqlDbParameters();
                // The detail table and the serial table built from the collected list are passed
                // as the procedure's two parameters.
                dp["@details"] = dt;
                dp["@Serials"] = serials.ToDataTable();
                IDbContext.Execute("GP_InsertOverFlowBillDT", dp, this.IDbContext.Transaction, null, CommandType.StoredProcedure);

            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // Same error mapping as the index save: a severity-16 SQL error with a message is
                // passed through, and anything else gets the generic detail-failure text.
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }


        }

        #endregion

    }
}
