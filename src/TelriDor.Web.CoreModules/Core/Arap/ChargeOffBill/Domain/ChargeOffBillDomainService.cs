/*
 * Saves, posts and loads charge-off bills through stored procedures, and checks the bill's
 * approval status before either write path. Save and Pass first read that status on a short-lived
 * connection. They then open a second context, hold it in the IDbContext property, begin a
 * transaction and run SaveCore (and, for Pass, PassCore) inside it. SaveCore writes the index row
 * first, which assigns the number of a new bill, and only then the detail rows, attachments,
 * custom columns and code seed. The helpers share state through properties that each public call
 * overwrites, and report failures through BillHandleResultException.ThrowError; the callers catch
 * these, roll back and return the result.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Domain
{
    /// <summary>
    /// 领域模型 核销单业务领域模型
    /// </summary>
    public class ChargeOffBillDomainService : IChargeOffBillDomainService, ITransientDependency
    {
        #region 注入

        /// <summary>
        /// Transaction-bearing context set by Save and Pass just before the transaction begins. The
        /// private helpers read this property rather than taking a parameter, so it must be
        /// assigned before SaveCore or PassCore runs.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// Rebuilt over the current IDbContext in both SaveCore and PassCore, so it never carries a
        /// context from an earlier call.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Created in SaveCore for the current entity and context; it is not reused between calls.
        /// </summary>
        protected IChargeOffBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Bill handled by the current call. BillIndexSave writes the newly assigned BillNumberId
        /// back into it, so the detail saves and the returned results see the real id instead of
        /// -1.
        /// </summary>
        protected ChargeOffBillEntity chargeOffBillEntity { get; set; }

        /// <summary>
        /// Source of every connection: Save opens up to three separate contexts from it, and Pass
        /// and LoadBill each open two or one.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        #endregion 注入

        /// <summary>
        /// Defaults to the container's log; the catch blocks of the index and detail saves write
        /// database errors to it before converting them to bill errors.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public ChargeOffBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is injected; the context, BaseUtil and Validator are created inside
            // each call.
            DbContextFacotry = dbContextFacotry;
        }

        #region 公共方法


        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity">核销单实体</param>
        /// <returns></returns>
        public BillHandleResult Save(ChargeOffBillEntity entity)
        {
            // Rejects a null bill before any connection is opened; the exception message is the
            // type name.
            if (entity == null)
            {
                throw new NullReferenceException("ChargeOffBillEntity");
            }
            // Stored in the shared property so that SaveCore and the index and detail helpers can
            // read the bill without parameters.
            chargeOffBillEntity = entity;

            // Approval provider used for the status query, rule verification and the later status
            // update in this method.
            var bill = IocInstance.Resolve<IBillAuditingProvider>("");

            // The status is read on its own connection, disposed before the write transaction
            // starts.
            using (var db = DbContextFacotry.Create())
            {
                var fundExpenseBillAuditingParams = new QueryBillStatusDto
                {
                    BillnumberID = chargeOffBillEntity.BillNumberId,
                    BillType = chargeOffBillEntity.BillType
                };
                IfAuditStatus fundExpenseBillAuditStatus = bill.QueryBillStatus(db, fundExpenseBillAuditingParams);
                // A bill that needed no approval or was rejected is saved back as a draft, so it
                // re-enters approval after this save. Any other state is kept as read.
                if (fundExpenseBillAuditStatus == IfAuditStatus.NoNeedAudit || fundExpenseBillAuditStatus == IfAuditStatus.TurnDown)
                {
                    chargeOffBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                else
                {
                    // Any other status, such as a draft or an approved bill, is copied into the
                    // entity, so BillIndexSave writes it unchanged.
                    chargeOffBillEntity.IfAudit = fundExpenseBillAuditStatus;
                }
                // A bill under approval or waiting for it is refused here, before anything is
                // written.
                if (fundExpenseBillAuditStatus == IfAuditStatus.Auditing || fundExpenseBillAuditStatus == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = chargeOffBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{chargeOffBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
                // Save also refuses an approved bill, whereas Pass lets it through and skips the
                // rule check.
                if (fundExpenseBillAuditStatus == IfAuditStatus.AuditedPass)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = chargeOffBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{chargeOffBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                    };
                }
            }

            // Assigns the new context to the property as well as the local, because SaveCore and
            // its helpers read the property.
            var IDbContext = this.IDbContext = DbContextFacotry.Create();

            using (IDbContext)
            {
                // The transaction has to be open before SaveCore, since every helper passes
                // IDbContext.Transaction to its stored procedure call.
                this.IDbContext.BeginTransaction();
                try
                {
                    SaveCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    IDbContext.Rollback();
                    return e.HandleResult;
                }
                catch (Exception)
                {
                    IDbContext.Rollback();
                    throw;
                }
            }


            // Rule parameters built from the saved bill, with no lines: DiscountMoney and TotalQty
            // are zero, and TotalInMoney repeats TotalMoney.
            var queryParam = new AuditingReasonParams
            {
                BID = chargeOffBillEntity.BID,
                DealBID = chargeOffBillEntity.BID,
                BillNumberId = chargeOffBillEntity.BillNumberId,
                BillType = chargeOffBillEntity.BillType,
                DID = chargeOffBillEntity.DID,
                DiscountMoney = 0,
                PreferenceMoney = chargeOffBillEntity.PreferenceMoney,
                SID = chargeOffBillEntity.SID,
                TotalInMoney = chargeOffBillEntity.TotalMoney,
                TotalMoney = chargeOffBillEntity.TotalMoney,
                TotalQty = 0,
                Details = new List<AuditingReasonDetailsParams>(),
                UserDefineIndex = chargeOffBillEntity.UserDefineIndex,
                UserDefineDetail = chargeOffBillEntity.UserDefineDetail
            };

            // Rule verification runs after the commit, outside any transaction. Its result is
            // checked in order: Error, then WithAuditConfirm, then all other outcomes.
            var resets = bill.Verify(queryParam);
            // The save has already committed when this error result is returned, so the written
            // bill stays in place.
            if (resets.Result(AuditingResult.Error))
            {
                return new BillHandleResult
                {
                    BillNumberid = chargeOffBillEntity.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = resets.Msg
                };
            }
            else if (resets.Result(AuditingResult.WithAuditConfirm))
            {
                // Rule outcome requiring confirmation: the save still counts as successful, and
                // the provider's message is passed back in MetaData for the caller.
                return new BillHandleResult
                {
                    BillNumberid = chargeOffBillEntity.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithAuditConfirm,
                    MetaData = resets.Msg,

                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };

            }
            else
            {
                // When no approval is set up or no rule applies, the bill is marked as needing no
                // approval. This runs on a separate connection, after the save has committed.
                if (resets.Result(AuditingResult.NotSet) || resets.Result(AuditingResult.NotMatchConditions))
                {
                    using (var db = DbContextFacotry.Create())
                    {
                        var billAuditingParams = new BillAuditUpdateDto()
                        {
                            BillnumberID = chargeOffBillEntity.BillNumberId,
                            BillType = chargeOffBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit,
                        };
                        bill.UpdateBillIfAudit(db, billAuditingParams);
                    }

                }

                // Any other outcome, including the two that set NoNeedAudit above, ends with an OK
                // result. No State is set here, unlike the two branches above.
                return new BillHandleResult
                {
                    BillNumberid = chargeOffBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="entity">核销单实体</param>
        /// <returns>处理结果</returns>
        public BillHandleResult Pass(ChargeOffBillEntity entity)
        {
            // Same null guard as Save, but the message here is the parameter name.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // Shared with SaveCore, PassCore and the index and detail helpers for the rest of this
            // call.
            chargeOffBillEntity = entity;
            // Declared outside the status block because the approval check inside the transaction
            // reads it again. The initial draft value is always overwritten by the query.
            var fundExpenseBillAuditStatus = IfAuditStatus.OriginalDraft;

            var bill = IocInstance.Resolve<IBillAuditingProvider>("");

            using (var db = DbContextFacotry.Create())
            {
                var fundExpenseBillAuditingParams = new QueryBillStatusDto
                {
                    BillnumberID = chargeOffBillEntity.BillNumberId,
                    BillType = chargeOffBillEntity.BillType
                };
                // Status read on a separate connection before the write transaction.
                fundExpenseBillAuditStatus = bill.QueryBillStatus(db, fundExpenseBillAuditingParams);
                if (fundExpenseBillAuditStatus == IfAuditStatus.NoNeedAudit || fundExpenseBillAuditStatus == IfAuditStatus.TurnDown)
                {
                    chargeOffBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                else
                {
                    chargeOffBillEntity.IfAudit = fundExpenseBillAuditStatus;
                }
                // Only bills under or waiting for approval are refused; an approved bill continues
                // and is posted without re-checking the rules.
                if (fundExpenseBillAuditStatus == IfAuditStatus.Auditing || fundExpenseBillAuditStatus == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = chargeOffBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{chargeOffBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }


            // Assigned to the property too, because SaveCore and PassCore read IDbContext from it.
            var IDbContext = this.IDbContext = DbContextFacotry.Create();

            using (IDbContext)
            {

                // A single transaction covers saving, the approval update and posting, so a
                // failure in any of them rolls back all three.
                this.IDbContext.BeginTransaction();

                try
                {
                    // The bill is rewritten before posting only when one of these two settings is
                    // on; otherwise posting works on the bill as already stored under its
                    // BillNumberId.
                    if (LimitSetting.LIMIT_CHARGEOFF_BILL || LimitSetting.LIMIT_CHARGEOFF_MODIFY)
                    {
                        //保存单据
                        SaveCore();
                    }
                    #region
                    //过账

                    //已审核通过的单据不需再判断审核流程
                    if (fundExpenseBillAuditStatus != IfAuditStatus.AuditedPass)
                    {


                        // Same rule parameters as in Save. They are built inside the transaction,
                        // after any SaveCore writes.
                        var queryParam = new AuditingReasonParams
                        {
                            BID = chargeOffBillEntity.BID,
                            DealBID = chargeOffBillEntity.BID,
                            BillNumberId = chargeOffBillEntity.BillNumberId,
                            BillType = chargeOffBillEntity.BillType,
                            DID = chargeOffBillEntity.DID,
                            DiscountMoney = 0,
                            PreferenceMoney = chargeOffBillEntity.PreferenceMoney,
                            SID = chargeOffBillEntity.SID,
                            TotalInMoney = chargeOffBillEntity.TotalMoney,
                            TotalMoney = chargeOffBillEntity.TotalMoney,
                            TotalQty = 0,
                            Details = new List<AuditingReasonDetailsParams>(),
                            UserDefineIndex = chargeOffBillEntity.UserDefineIndex,
                            UserDefineDetail = chargeOffBillEntity.UserDefineDetail
                        };

                        // Verified after the optional save but before posting, so a rule decision
                        // can stop the post.
                        var resets = bill.Verify(queryParam);

                        if (resets.Result(AuditingResult.Error))
                        {
                            // Raising instead of returning sends control to the catch below, which
                            // rolls back the SaveCore writes and returns this result.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = chargeOffBillEntity.BillNumberId,
                                Message = resets.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        else if (resets.Result(AuditingResult.WithAuditConfirm))
                        {
                            // Commits only the save and returns early, so the bill is stored but
                            // not posted while it waits for approval confirmation.
                            this.IDbContext.Commit();

                            return new BillHandleResult
                            {
                                BillNumberid = chargeOffBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = resets.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };

                        }
                        else
                        {
                            // Every outcome other than Error and WithAuditConfirm marks the bill
                            // as needing no approval before it is posted.
                            var billAuditingParams = new BillAuditUpdateDto()
                            {
                                BillnumberID = chargeOffBillEntity.BillNumberId,
                                BillType = chargeOffBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.NoNeedAudit,
                            };
                            // Unlike Save, the update uses the transaction's context, so it is
                            // rolled back together with a failed post.
                            bill.UpdateBillIfAudit(IDbContext, billAuditingParams);

                        }
                    }


                    //过账
                    PassCore();
                    //提交事务
                    this.IDbContext.Commit();
                    #endregion
                }
                catch (BillHandleResultException e)
                {
                    // Rolls back everything written in this call, including the save and the
                    // status update, and returns the bill error as a normal result.
                    IDbContext.Rollback();
                    return e.HandleResult;
                }
                catch (Exception)
                {
                    IDbContext.Rollback();
                    throw;
                }
            }

            // Reached only after the commit that follows PassCore.
            return new BillHandleResult
            {
                BillNumberid = chargeOffBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }


        /// <summary>
        /// Reads a bill back for display: the header comes from one procedure and all detail rows
        /// from another, both keyed by the same parameter.
        /// </summary>
        public ChargeOffBillOutputEntity LoadBill(long billNumberID)
        {
            // This placeholder is always replaced, because a missing header throws before the
            // assignment.
            var chargeOffBill = new ChargeOffBillOutputEntity();

            using (var db = DbContextFacotry.Create())
            {

                var parameterBill = new SqlDbParameters();
                parameterBill.Add("@billNumberID", billNumberID);
                // Only the first header row is used; no row at all means the bill does not exist.
                var bill = db.Query<ChargeOffBillOutputEntity>(@"[Web_Stat_ArApBillIndexDraftQuery]", parameterBill, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (bill == null)
                    throw new TelriDor.MessageException("单据不存在");
                chargeOffBill = bill;
                //表体数据
                var detailsIn = db.Query<ChargeOffBillDetailOutputEntity>(@"[Web_Stat_ChargeOffBillDetailDraftQuery]", parameterBill, commandType: System.Data.CommandType.StoredProcedure).ToList();
                // Splits the details on the flag written by the detail saves. Rows saved from
                // Detailsout carry 1 and come back as DetailsOut; rows from Detailsin carry 0 and
                // come back as DetailsIn. A row with any other value lands in neither list.
                chargeOffBill.DetailsOut = detailsIn.Where(k => k.IsCharged == 1).ToList();
                chargeOffBill.DetailsIn = detailsIn.Where(k => k.IsCharged == 0).ToList();

            }
            return chargeOffBill;

        }

        #endregion

        #region  私有方法

        /// <summary>
        /// 保存核心
        /// </summary>
        private void SaveCore()
        {
            //创建或注入依赖
            #region
            BaseUtil = new BaseDomainService(IDbContext);
            // Validation runs on the same context and transaction as the writes, before any of
            // them.
            Validator = new ChargeOffBillDomainValidator(IDbContext, chargeOffBillEntity);
            // Runs before the first write, so an exception it raises leaves nothing to roll back
            // from this method.
            Validator.ProcessValidation(true, false);
            #endregion

            //先处理草稿
            if (chargeOffBillEntity.IsIni && chargeOffBillEntity.BillNumberId != -1)
            {
                // For an existing opening-balance bill, its previous effect is removed before the
                // rows are rewritten; SaveIniBillEffect below applies it again afterwards. A new
                // bill (-1) has no earlier effect, so this step is skipped.
                BaseUtil.DelIniBillEffect(chargeOffBillEntity.BillNumberId, chargeOffBillEntity.BillType);
            }
            // Must come first: for a new bill it assigns the BillNumberId that the detail rows,
            // attachments, custom columns and seed all use.
            BillIndexSave();
            BillDetailDTSave();
            // The Detailsout rows are always written, but the Detailsin rows only for charge-off
            // types 0 and 1. For any other type the second set is not saved.
            if (chargeOffBillEntity.ChargeOffType == 0 || chargeOffBillEntity.ChargeOffType == 1)//带出时
            {
                BillDetailTwoDTSave();
            }

            // Attachments are linked to the id written back by BillIndexSave.
            BaseUtil.SaveAnnex(chargeOffBillEntity.BillType, chargeOffBillEntity.FileIDList, chargeOffBillEntity.BillNumberId);
            // Custom header and line columns are saved for the same bill id, with the bill type as
            // an int.
            BaseUtil.CustomColumnsSave(chargeOffBillEntity.BillNumberId, (int)chargeOffBillEntity.BillType, chargeOffBillEntity.UserDefineIndex, chargeOffBillEntity.UserDefineDetail);

            //保存时当前批次号加1

            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // With setting "0" the code seed advances when the bill is saved; PassCore does
                // the same for setting "2". Any other value leaves the seed to neither method.
                BaseUtil.SaveSeed(chargeOffBillEntity.BillNumberId, chargeOffBillEntity.BillDate, chargeOffBillEntity.BillType, chargeOffBillEntity.BillCode);
            }

            if (chargeOffBillEntity.IsIni)
            {
                // Reapplies the opening-balance effect after all rows are written, completing the
                // delete-then-reapply pair above.
                BaseUtil.SaveIniBillEffect(chargeOffBillEntity.BillNumberId, chargeOffBillEntity.BillType);
            }

        }

        /// <summary>
        /// 过账核心
        /// </summary>
        private void PassCore()
        {
            // Rebuilt here because Pass may skip SaveCore, in which case BaseUtil would not belong
            // to this context.
            BaseUtil = new BaseDomainService(IDbContext);

            #region 调用后台过帐
            // Defaults of 0 and empty text remain when the call throws; the error is raised in the
            // catch in that case.
            int postreturn = 0;
            string msg = string.Empty;
            try
            {
                var paras = new SqlDbParameters();
                // The poster is the session user, not a field of the bill.
                paras.Add("@Poster", SessionManager.EID);
                paras.Add("@intBillNumberID", chargeOffBillEntity.BillNumberId);
                paras.Add("@intBillType", (int)chargeOffBillEntity.BillType);
                // Two output parameters carry the procedure's status code and message back; they
                // are read after Execute.
                paras.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                paras.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // Runs inside the caller's transaction, so a failed post is rolled back together
                // with the save.
                IDbContext.Execute("GP_Post_ARAP", paras, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);

                postreturn = paras.Get<int>("@intReturn");
                msg = paras.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the posting call is converted into a PassError bill error,
                // which Pass turns into a returned result after rolling back.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // A negative return code means the post failed. The first call is given the
            // procedure's own message as its condition and text. The second carries generic text
            // with the code, so a return of -3 shows 【-3】.
            if (postreturn < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{postreturn}】");
            }

            #endregion


            #region 过账时当前批次号加1
            // With setting "2" the code seed advances only on posting, not on saving.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(chargeOffBillEntity.BillNumberId, chargeOffBillEntity.BillDate, chargeOffBillEntity.BillType, chargeOffBillEntity.BillCode);
            }
            #endregion
        }


        /// <summary>
        /// 单据索引保存
        /// </summary>
        private void BillIndexSave()
        {
            // Base-currency amount derived from the foreign amount: an NCompleteTotal of 100 at
            // Rate 6.5 gives a CompleteTotal of 650. NCompleteTotal itself is sent unchanged.
            var completeTotal = chargeOffBillEntity.NCompleteTotal * chargeOffBillEntity.Rate;
            // BillNumberId -1 marks a bill not yet stored, which is inserted; any other id updates
            // the existing index row.
            if (chargeOffBillEntity.BillNumberId == -1)
            {
                int billNumberId = 0;
                #region
                try
                {
                    var paras = new SqlDbParameters();
                    paras.Add("@BillDate", chargeOffBillEntity.BillDate);
                    paras.Add("@BillCode", chargeOffBillEntity.BillCode);
                    paras.Add("@BillType", chargeOffBillEntity.BillType);
                    paras.Add("@BID", chargeOffBillEntity.BID);
                    // DealBID always repeats BID, on insert and on update alike, as it does in the
                    // approval parameters.
                    paras.Add("@DealBID", chargeOffBillEntity.BID);
                    paras.Add("@EID", chargeOffBillEntity.EID);
                    paras.Add("@DID", chargeOffBillEntity.DID);
                    paras.Add("@SID", chargeOffBillEntity.SID);
                    paras.Add("@CID", chargeOffBillEntity.CID);
                    paras.Add("@Rate", chargeOffBillEntity.Rate);
                    // An insert records the bill's own maker, while an update records the session
                    // user as reviser.
                    paras.Add("@Maker", chargeOffBillEntity.Maker);
                    paras.Add("@TotalMoney", chargeOffBillEntity.TotalMoney);
                    paras.Add("@NTotalMoney", chargeOffBillEntity.NTotalMoney);
                    paras.Add("@PreferenceMoney", chargeOffBillEntity.PreferenceMoney);
                    paras.Add("@NPreferenceMoney", chargeOffBillEntity.NPreferenceMoney);
                    paras.Add("@Period", chargeOffBillEntity.Period);
                    paras.Add("@Explain", chargeOffBillEntity.Explain);
                    paras.Add("@Comment", chargeOffBillEntity.Comment);
                    // The index is always inserted as a draft; Pass changes the bill's state only
                    // through the posting procedure.
                    paras.Add("@Draft", true);
                    paras.Add("@IfAudit", chargeOffBillEntity.IfAudit);
                    paras.Add("@IfYearBill", chargeOffBillEntity.IfYearBill);
                    paras.Add("@IsIni", chargeOffBillEntity.IsIni);
                    paras.Add("@SettleStyle", chargeOffBillEntity.SettleStyle);
                    paras.Add("@SettleState", chargeOffBillEntity.SettleState);
                    paras.Add("@ImportType", chargeOffBillEntity.ImportType);
                    paras.Add("@ATID", chargeOffBillEntity.ATID);
                    paras.Add("@ARAPACID", chargeOffBillEntity.ARAPACID);
                    paras.Add("@ChargeOffBID", chargeOffBillEntity.ChargeOffBID);
                    paras.Add("@ChargeOffType", chargeOffBillEntity.ChargeOffType);
                    paras.Add("@ChargeOffTotal", chargeOffBillEntity.ChargeOffTotal);
                    paras.Add("@NChargeOffTotal", chargeOffBillEntity.NChargeOffTotal);
                    paras.Add("@CompleteTotal", completeTotal);
                    paras.Add("@NCompleteTotal", chargeOffBillEntity.NCompleteTotal);
                    paras.Add("@WriteOff", chargeOffBillEntity.WriteOff);
                    paras.Add("@IsCheckAccount", chargeOffBillEntity.IsCheckAccount);
                    paras.Add("@Reconciliation", chargeOffBillEntity.Reconciliation);
                    paras.Add("@AlertDay", chargeOffBillEntity.AlertDay);
                    // The procedure returns the new bill id through this output parameter.
                    paras.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_InsertARAPIndex", paras, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    billNumberId = paras.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    // Database errors of severity class 16 carry a message from the procedure and
                    // are shown as is; every other failure gets generic text.
                    TelriDor.LoggerExtension.Error(Logger, ex);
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
                    TelriDor.LoggerExtension.Error(Logger, ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative id is the procedure's failure code and is appended to the message,
                // for example "… 重试！ -2".
                if (billNumberId < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {billNumberId}");
                }
                // This writes the id into the caller's entity too, so the returned results report
                // the new id.
                chargeOffBillEntity.BillNumberId = billNumberId; 
                #endregion  
            }
            else
            {
                int res2 = 0;
                string resStr = string.Empty;
                //编辑
                try
                {
                    var paras = new SqlDbParameters();
                    paras.Add("@BillNumberId", chargeOffBillEntity.BillNumberId);
                    paras.Add("@BillDate", chargeOffBillEntity.BillDate);
                    paras.Add("@BillCode", chargeOffBillEntity.BillCode);
                    paras.Add("@BillType", chargeOffBillEntity.BillType);
                    paras.Add("@BID", chargeOffBillEntity.BID);
                    paras.Add("@DealBID", chargeOffBillEntity.BID);
                    paras.Add("@EID", chargeOffBillEntity.EID);
                    paras.Add("@DID", chargeOffBillEntity.DID);
                    paras.Add("@SID", chargeOffBillEntity.SID);
                    paras.Add("@CID", chargeOffBillEntity.CID);
                    paras.Add("@Rate", chargeOffBillEntity.Rate);
                    // The reviser is the session user rather than a value on the bill.
                    paras.Add("@Reviser", SessionManager.EID);
                    paras.Add("@TotalMoney", chargeOffBillEntity.TotalMoney);
                    paras.Add("@NTotalMoney", chargeOffBillEntity.NTotalMoney);
                    paras.Add("@PreferenceMoney", chargeOffBillEntity.PreferenceMoney);
                    paras.Add("@NPreferenceMoney", chargeOffBillEntity.NPreferenceMoney);
                    paras.Add("@Period", chargeOffBillEntity.Period);
                    paras.Add("@Explain", chargeOffBillEntity.Explain);
                    paras.Add("@Comment", chargeOffBillEntity.Comment);
                    paras.Add("@IfAudit", chargeOffBillEntity.IfAudit);
                    paras.Add("@IfYearBill", chargeOffBillEntity.IfYearBill);
                    paras.Add("@IsIni", chargeOffBillEntity.IsIni);
                    paras.Add("@SettleStyle", chargeOffBillEntity.SettleStyle);
                    paras.Add("@SettleState", chargeOffBillEntity.SettleState);
                    paras.Add("@ImportType", chargeOffBillEntity.ImportType);
                    paras.Add("@ATID", chargeOffBillEntity.ATID);
                    paras.Add("@ARAPACID", chargeOffBillEntity.ARAPACID);
                    paras.Add("@ChargeOffBID", chargeOffBillEntity.ChargeOffBID);
                    paras.Add("@ChargeOffType", chargeOffBillEntity.ChargeOffType);
                    paras.Add("@ChargeOffTotal", chargeOffBillEntity.ChargeOffTotal);
                    paras.Add("@NChargeOffTotal", chargeOffBillEntity.NChargeOffTotal);
                    paras.Add("@CompleteTotal", completeTotal);
                    paras.Add("@NCompleteTotal", chargeOffBillEntity.NCompleteTotal);
                    paras.Add("@WriteOff", chargeOffBillEntity.WriteOff);
                    paras.Add("@IsCheckAccount", chargeOffBillEntity.IsCheckAccount);
                    paras.Add("@Reconciliation", chargeOffBillEntity.Reconciliation);
                    paras.Add("@AlertDay", chargeOffBillEntity.AlertDay);
                    // Status code and message from the update procedure, read after Execute.
                    paras.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    paras.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    IDbContext.Execute("Gp_UpdateARAPIndex", paras, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);

                    res2 = paras.Get<int>("@intReturn");
                    resStr = paras.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    // Same severity-16 rule as the insert path: a procedure-raised message is
                    // passed through, anything else becomes generic text.
                    TelriDor.LoggerExtension.Error(Logger, ex);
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
                    TelriDor.LoggerExtension.Error(Logger, ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }

                if (res2 < 0)
                {
                    // The code -1 gets the invalid-or-deleted-draft message. Any other negative,
                    // such as -2, falls through to the generic text, which includes the
                    // procedure's message.
                    BillHandleResultException.ThrowError(res2 == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {resStr}");
                }

            }
        } 
        #endregion

        #region 核销单

        /// <summary>
        /// Writes the Detailsout rows through one table-valued parameter. Each row carries
        /// IsCharged 1 and the charge-off counterpart's BID.
        /// </summary>
        private void BillDetailDTSave()
        {

            // The column order matters: a DataTable sent as a table-valued parameter maps to the
            // table type by position, not by name.
            string[] detailColumns =
{
                "BillNumberID",
                "FromBillNumberID",
                "FromBillType",
                "FromBillID",
                "ID",
                "ChargeOffType",
                "IsCharged",
                "BID",
                "ChargeOffTotal",
                "NChargeOffTotal",
                "TeamNo",
                "Remarks",
                "ShowOrder",
                "Draft",
                "RedWord",
                "IsIni",
                "BillType"
            };
            // The columns are added without a type, so each holds the DataColumn default type,
            // string.
            var table = new System.Data.DataTable();
            foreach (var columnName in detailColumns)
            {
                table.Columns.Add(columnName);
            }
            // An empty list still sends an empty table to the procedure.
            foreach (var item in chargeOffBillEntity.Detailsout)
            {
                var row = table.NewRow();
                row["BillNumberID"] = chargeOffBillEntity.BillNumberId;
                row["FromBillNumberID"] = item.FromBillNumberID;
                row["FromBillType"] = item.FromBillType;
                row["FromBillID"] = item.FromBillID;
                row["ID"] = item.ID;
                row["ChargeOffType"] = chargeOffBillEntity.ChargeOffType;
                // Flag that LoadBill uses to route these rows back into DetailsOut.
                row["IsCharged"] = 1;
                // These rows take the charge-off counterpart's id, whereas the Detailsin rows take
                // the bill's own BID.
                row["BID"] = chargeOffBillEntity.ChargeOffBID;
                row["ChargeOffTotal"] = item.ChargeOffTotal;
                row["NChargeOffTotal"] = item.NChargeOffTotal;
                row["TeamNo"] = item.TeamNo;
                row["Remarks"] = item.Remarks;
                // The display order is taken from the row's position in the list as sent by the
                // client.
                row["ShowOrder"] = item.__RowIndex;
                // Detail rows are written as drafts, like the index row.
                row["Draft"] = 1;
                row["RedWord"] = item.RedWord;
                row["IsIni"] = item.IsIni;
                row["BillType"] = (int)chargeOffBillEntity.BillType;
                table.Rows.Add(row);
            }
            try
            {
                var paras = new SqlDbParameters();
                paras.Add(@"@details", table);
                // Same procedure and table shape as BillDetailTwoDTSave; only the flag and BID
                // differ between the two sets.
                IDbContext.Execute("GP_InsertChargeOffBillDT", paras, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                // Errors are handled as in the index save; only the generic text differs, naming
                // the upper detail table.
                TelriDor.LoggerExtension.Error(Logger, ex);
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据上表体明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                TelriDor.LoggerExtension.Error(Logger, ex);
                BillHandleResultException.ThrowError(true, "创建单据上表体明细失败，请确认后重试！");
            }

        }

        /// <summary>
        /// Writes the Detailsin rows in the same layout as BillDetailDTSave. It is only called for
        /// charge-off types 0 and 1.
        /// </summary>
        private void BillDetailTwoDTSave()
        {

            // This list must stay in the same order as the one in BillDetailDTSave, because both
            // tables go to the same procedure.
            string[] detailColumns =
{
                "BillNumberID",
                "FromBillNumberID",
                "FromBillType",
                "FromBillID",
                "ID",
                "ChargeOffType",
                "IsCharged",
                "BID",
                "ChargeOffTotal",
                "NChargeOffTotal",
                "TeamNo",
                "Remarks",
                "ShowOrder",
                "Draft",
                "RedWord",
                "IsIni",
                "BillType"
            };
            // Untyped columns, as in the first set, so every value is stored as a string.
            var table = new System.Data.DataTable();
            foreach (var columnName in detailColumns)
            {
                table.Columns.Add(columnName);
            }
            // An empty list sends an empty table.
            foreach (var item in chargeOffBillEntity.Detailsin)
            {
                var row = table.NewRow();
                row["BillNumberID"] = chargeOffBillEntity.BillNumberId;
                row["FromBillNumberID"] = item.FromBillNumberID;
                row["FromBillType"] = item.FromBillType;
                row["FromBillID"] = item.FromBillID;
                row["ID"] = item.ID;
                row["ChargeOffType"] = chargeOffBillEntity.ChargeOffType;
                // Flag value 0 routes these rows into DetailsIn when LoadBill reads them back.
                row["IsCharged"] = 0;
                // Uses the bill's own BID here, not ChargeOffBID.
                row["BID"] = chargeOffBillEntity.BID;
                row["ChargeOffTotal"] = item.ChargeOffTotal;
                row["NChargeOffTotal"] = item.NChargeOffTotal;
                row["TeamNo"] = item.TeamNo;
                row["Remarks"] = item.Remarks;
                row["ShowOrder"] = item.__RowIndex;
                row["Draft"] = 1;
                row["RedWord"] = item.RedWord;
                row["IsIni"] = item.IsIni;
                row["BillType"] = (int)chargeOffBillEntity.BillType;
                table.Rows.Add(row);
            }
            try
            {
                var paras = new SqlDbParameters();
                paras.Add(@"@details", table);
                // Shares the transaction with the first detail set, so a failure here also undoes
                // those rows.
                IDbContext.Execute("GP_InsertChargeOffBillDT", paras, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                TelriDor.LoggerExtension.Error(Logger, ex);
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    // Generic text naming the lower detail table, used when the database error is
                    // not a severity-16 message.
                    BillHandleResultException.ThrowError(true, "创建单据下表体明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                TelriDor.LoggerExtension.Error(Logger, ex);
                BillHandleResultException.ThrowError(true, "创建单据下表体明细失败，请确认后重试！");
            }

        }

        #endregion
    } 
}
