/*
 * Saves, posts, loads and re-settles payment bills against the database, mostly through stored
 * procedures that run inside one transaction per operation. Save and Pass first read the bill's
 * audit status through an IBillAuditingProvider and stop when an audit is still in progress. They
 * then run SaveCore, which validates the bill and writes the header, the detail lines, the
 * settlement allocations and a balance-process log, in that order. Pass can also hand the bill to
 * the approval flow and post it through PassCore. PassReBalance and DeleteProcess undo the stored
 * settlement and build it again. Each public method puts the current bill and its open context
 * into the members paymentBillEntity and DbContext, which every private helper reads, so the
 * helpers only work while a public method holds that context open.
 */
namespace TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain
{
    using AutoMapper;
    using Galbenia.Dependency;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.BillPublicService.Auditing;
    using TelriDor.Web.BillPublicService.BillPat;
    using TelriDor.Web.BillPublicService.BillPat.Entities;
    using TelriDor.Web.Config;
    using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Validation;
    using TelriDor.Web.CoreModules.Core.Common.Domain;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Auditing;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    /// <summary>
    /// Each public call overwrites paymentBillEntity, DbContext, BaseUtil and Validator, and the
    /// helpers read whatever the latest call stored there, so one instance handles one bill
    /// operation at a time.
    /// </summary>
    public class PaymentBillDomainService : IPaymentBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Defaults to the container's shared log but is public and settable; the catch blocks
        /// below write the original exception to it before turning the failure into a bill error or
        /// result.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Connection and transaction of the running write operation. Save, Pass, PassReBalance and
        /// DeleteProcess assign it in a using statement, which disposes it when the block ends, and
        /// each Execute in the helpers passes its Transaction so all their writes commit or roll
        /// back together.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being handled, set at the start of each public write method. BillIndexSave
        /// writes a newly assigned BillNumberId back into it, and every later step reads that id,
        /// so it must stay the same object for the whole operation.
        /// </summary>
        protected PaymentBillEntity paymentBillEntity { get; set; }

        /// <summary>
        /// Creates contexts by key; every write path in this class uses the name of
        /// BillType.PaymentBill as the key.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt over the current context right before use, because the context changes from one
        /// public call to the next.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Built fresh for each check with the current context and bill; the caller picks the
        /// check: ProcessValidation when saving, PassProcessValidation when posting,
        /// CheckGatheringBillReBalance when re-settling.
        /// </summary>
        protected IPaymentBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Only the factory is injected; the auditing provider, logger, session employee and
        /// settings come from static helpers at call time.
        /// </summary>
        public PaymentBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Saves the bill as a draft and then submits it to the approval flow. The audit status is
        /// read on a short-lived context, the save runs in its own transaction, and verification
        /// happens only after that commit, so an approval-flow error leaves the saved draft in
        /// place and only changes the returned message.
        /// </summary>
        public BillHandleResult Save(PaymentBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            paymentBillEntity = entity;

            // Resolved by the bill type's name, so the payment-bill registration decides how
            // status queries and verification behave.
            var provider = IocInstance.Resolve<IBillAuditingProvider>(nameof(BillType.PaymentBill));

            //查询单据审核状态,若状态为正在审核则不允许保存操作  
            using (var db = this.DbContextFacotry.Create(nameof(BillType.PaymentBill)))
            {
                var paramsDto = new QueryBillStatusDto
                {
                    BillnumberID = paymentBillEntity.BillNumberId,
                    BillType = paymentBillEntity.BillType
                };
                // The status read here is copied onto the entity, and BillIndexSave later sends it
                // as @IfAudit, so this read decides the audit state that is stored with the bill.
                var auditStatus = provider.QueryBillStatus(db, paramsDto);
                paymentBillEntity.IfAudit = auditStatus;
                // A rejected or not-passed bill is set back to Draft, so editing it after
                // rejection reopens it instead of keeping the old verdict.
                if (auditStatus == IfAuditStatus.Success_Rejection || auditStatus == IfAuditStatus.Success_UnPass)
                {
                    paymentBillEntity.IfAudit = IfAuditStatus.Draft;
                }

                // Submit and Success_ByPass both count as audit in progress; the method returns an
                // error result before any write happens.
                if (auditStatus == IfAuditStatus.Submit || auditStatus == IfAuditStatus.Success_ByPass)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = paymentBillEntity.BillNumberId,
                        Type = MsgType.Error,
                        Message = $"编号为：{paymentBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }

                // An approved bill cannot be saved again through this method; Pass, by contrast,
                // lets Success_Pass bills through.
                if (auditStatus == IfAuditStatus.Success_Pass)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = paymentBillEntity.BillNumberId,
                        Type = MsgType.Error,
                        Message = $"编号为：{paymentBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                    };
                }
            }
            #region 保存

            // The context opened here becomes the shared DbContext that SaveCore and all its
            // helpers use, and it is disposed when the block ends.
            using (DbContext = DbContextFacotry.Create(nameof(BillType.PaymentBill)))
            {
                // A BillHandleResultException carries a prepared result, so it ends in a rollback
                // and that result being returned; any other exception also rolls back but is
                // rethrown to the caller.
                DbContext.BeginTransaction();
                try
                {
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException bex)
                {
                    DbContext.Rollback();
                    return bex.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }

            #endregion 保存

            //保存数据完毕开始审核
            var model = new MapperConfiguration(configExpression =>
            {
                // A new AutoMapper configuration is built on every call; registering the
                // detail-line map next to the header map lets detail lines convert wherever the
                // header's members hold them.
                configExpression.CreateMap<PaymentBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<PaymentBillDetailEntity, AuditingReasonDetailsParams>();
            }).CreateMapper().Map<AuditingReasonParams>(paymentBillEntity);
            // The verification result picks the outcome: Error returns an error result, JumpTo
            // returns success with the flow's message as MetaData, NotProcess or NotNextApprovers
            // set the stored status to Success_Rejection, and any other result falls through to
            // the plain success message.
            var result = provider.Verify(model);
            if (result.Result(AuditingResult.Error))
            {
                //流程引擎异常
                return new BillHandleResult
                {
                    BillNumberid = paymentBillEntity.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.Error,
                    Message = result.Msg
                };
            }
            else if (result.Result(AuditingResult.JumpTo))
            {
                //跳过审核 
                return new BillHandleResult
                {
                    BillNumberid = paymentBillEntity.BillNumberId,
                    State = BillHandleState.Succeed,
                    Type = MsgType.JumpTo,
                    MetaData = result.Msg,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }
            else if (result.Result(AuditingResult.NotProcess) || result.Result(AuditingResult.NotNextApprovers))
            {
                //没有该流程、获取不到下个审核人
                using (var db = this.DbContextFacotry.Create(nameof(BillType.PaymentBill)))
                {
                    var upDto = new BillAuditUpdateDto
                    {
                        BillnumberID = paymentBillEntity.BillNumberId,
                        BillType = paymentBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.Success_Rejection
                    };
                    // Runs on a fresh context outside the save transaction, which has already
                    // committed; since Success_Rejection is read back as Draft on the next save,
                    // the bill stays editable when no flow or approver exists.
                    provider.UpdateBillIfAudit(db, upDto);
                }
            }

            // For a bill that was new, BillNumberid now holds the id BillIndexSave received from
            // the database instead of -1.
            return new BillHandleResult
            {
                BillNumberid = paymentBillEntity.BillNumberId,
                Type = MsgType.Info,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };
        }

        /// <summary>
        /// Optionally saves the bill, runs the approval check and posts it, all inside one
        /// transaction. Unlike Save it does not refuse Success_Pass bills: an approved bill skips
        /// verification and goes straight to posting.
        /// </summary>
        public BillHandleResult Pass(PaymentBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            paymentBillEntity = entity;
            // Draft is only the starting value; the query below overwrites it, and the later
            // branch tests this raw value, not the entity's adjusted IfAudit.
            var auditStatus = IfAuditStatus.Draft;

            var provider = IocInstance.Resolve<IBillAuditingProvider>(nameof(BillType.PaymentBill));
            //查询单据审核状态
            using (var db = this.DbContextFacotry.Create(nameof(BillType.PaymentBill)))
            {
                var paramsDto = new QueryBillStatusDto
                {
                    BillnumberID = paymentBillEntity.BillNumberId,
                    BillType = paymentBillEntity.BillType
                };
                auditStatus = provider.QueryBillStatus(db, paramsDto);
                paymentBillEntity.IfAudit = auditStatus;
                if (auditStatus == IfAuditStatus.Success_Rejection || auditStatus == IfAuditStatus.Success_UnPass)
                {
                    paymentBillEntity.IfAudit = IfAuditStatus.Draft;
                }

                if (auditStatus == IfAuditStatus.Submit || auditStatus == IfAuditStatus.Success_ByPass)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = paymentBillEntity.BillNumberId,
                        Type = MsgType.Error,
                        Message = $"编号为：{paymentBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }

            #region 审核和保存

            // One transaction covers the save, the status update and the posting, so a failed
            // posting also undoes the save made here.
            using (DbContext = DbContextFacotry.Create(nameof(BillType.PaymentBill)))
            {
                DbContext.BeginTransaction();
                try
                {
                    // SaveCore runs only when one of these LimitSetting flags is set; otherwise
                    // nothing from the entity is written first, and only the bill id and type
                    // reach the posting procedure.
                    if (LimitSetting.LIMIT_PAY_BILL || LimitSetting.LIMIT_PAY_MODIFY)
                    {
                        //保存单据    
                        SaveCore();
                    }
                    // Every status except Success_Pass goes through verification; an approved bill
                    // goes straight to PassCore.
                    if (auditStatus != IfAuditStatus.Success_Pass)
                    {
                        //审核
                        var reason = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<PaymentBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<PaymentBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper().Map<AuditingReasonParams>(paymentBillEntity);
                        // Error throws, so the catch below rolls back the save as well; JumpTo
                        // commits the save and returns without posting; every other result
                        // continues to the status update and the posting.
                        var result = provider.Verify(reason);
                        if (result.Result(AuditingResult.Error))
                        {
                            //流程引擎异常
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = paymentBillEntity.BillNumberId,
                                Message = result.Msg,
                                Type = MsgType.Error
                            });
                        }
                        else if (result.Result(AuditingResult.JumpTo))
                        {
                            //跳过审核
                            DbContext.Commit();
                            // The commit just above keeps the saved data, but PassCore is never
                            // reached on this path, so the bill is left unposted with the flow's
                            // message in MetaData.
                            return new BillHandleResult
                            {
                                BillNumberid = paymentBillEntity.BillNumberId,
                                State = BillHandleState.Succeed,
                                Type = MsgType.JumpTo,
                                MetaData = result.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }
                        // For any result other than Error or JumpTo, Success_Rejection is written
                        // on the shared transaction before posting; Save reads that status back as
                        // Draft.
                        var upDto = new BillAuditUpdateDto
                        {
                            BillnumberID = paymentBillEntity.BillNumberId,
                            BillType = paymentBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.Success_Rejection
                        };
                        provider.UpdateBillIfAudit(this.DbContext, upDto);
                    }
                    //执行单据过账
                    PassCore();

                    // Committing here makes the save, the status update and the posting durable
                    // together.
                    DbContext.Commit();
                }
                catch (BillHandleResultException bex)
                {
                    DbContext.Rollback();
                    return bex.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }

            #endregion 审核和保存

            // Reached only after a commit on the path that posted the bill.
            return new BillHandleResult
            {
                BillNumberid = paymentBillEntity.BillNumberId,
                Type = MsgType.Info,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }

        /// <summary>
        /// 更新单据
        /// </summary>
        private void SaveCore()
        {
            // BaseUtil and Validator are rebuilt over the current DbContext so they work on this
            // operation's context.
            BaseUtil = new BaseDomainService(this.DbContext);
            Validator = new PaymentBillDomainValidator(this.DbContext, paymentBillEntity);

            // Validation runs before any write. BillIndexSave must then run before the detail
            // save: for a new bill it replaces the -1 id with the one the database returns, and
            // every detail, annex, valuation, custom-column and seed row below is keyed by that
            // id.
            Validator.ProcessValidation();

            //Bill_ARAPIndex
            BillIndexSave();

            //Bill_ARAPDetail
            BillDetailDTSave();

            //单据附件保存
            BaseUtil.SaveAnnex(paymentBillEntity.BillType, paymentBillEntity.FileIDList, paymentBillEntity.BillNumberId);

            //保存多计价
            BaseUtil.SaveMultAtype(paymentBillEntity.MultAType, paymentBillEntity.BillNumberId, paymentBillEntity.BillType);

            //自定义项保存
            BaseUtil.CustomColumnsSave(paymentBillEntity.BillNumberId, (int)paymentBillEntity.BillType,
                paymentBillEntity.UserDefineIndex, paymentBillEntity.UserDefineDetail
            );
            //单据号码种子表
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // With BillCodeCreateTime "0" the bill-code seed is recorded at save time;
                // PassCore records it at posting when the setting is "2", and any other value
                // records it in neither place.
                BaseUtil.SaveSeed(paymentBillEntity.BillNumberId, paymentBillEntity.BillDate,
                    paymentBillEntity.BillType, paymentBillEntity.BillCode
                    );
            }
        }

        private void PassCore()
        {
            Validator = new PaymentBillDomainValidator(this.DbContext, paymentBillEntity);

            Validator.PassProcessValidation();//检查单据状态  
            BaseUtil = new BaseDomainService(this.DbContext);
            int i = 0;
            string strMsg = string.Empty;
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@Poster", SessionManager.EID);
                parameters.Add("@intBillNumberID", paymentBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)paymentBillEntity.BillType);
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                this.DbContext.Execute("GP_Post_ARAP", parameters, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
                i = parameters.Get<int>("@intReturn");
                strMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the call, database or otherwise, is raised again as a bill
                // error of type 系统调用异常, with the original exception passed along.
                BillHandleResultException.ThrowError(true, ErrorType.系统调用异常, ex);
            }
            // Only negative values count as failure; zero and positive returns go on to the seed
            // step. The procedure's message is used when it has one, otherwise a generic message
            // ending in the code, so -2 gives a text ending in 【-2】.
            if (i < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{i}】");
            }

            //单据号码种子表
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // Seed written on posting only for setting "2"; see SaveCore for setting "0".
                BaseUtil.SaveSeed(paymentBillEntity.BillNumberId, paymentBillEntity.BillDate,
                    paymentBillEntity.BillType, paymentBillEntity.BillCode
                    );
            }
        }

        /// <summary>
        /// Reads a bill and its lines for display, without a transaction. The header query decides
        /// whether the bill exists: no row throws MessageException, while the three line queries
        /// may return empty lists, which are kept as empty. Custom column values are added to the
        /// result last.
        /// </summary>
        public PaymentBillOutputEntity LoadBill(long billNumberID)
        {
            var result = new PaymentBillOutputEntity();
            // This read opens its context with the SALE_VCHTYPE key, unlike the write paths.
            using (var db = this.DbContextFacotry.Create(nameof(BillType.SALE_VCHTYPE)))
            {
                // FirstOrDefault keeps only the first header row if the procedure returns more
                // than one.
                var outputEntity = db.Query<PaymentBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (outputEntity == null)
                {
                    throw new MessageException("单据不存在");
                }
                result = outputEntity;

                var billDetails = db.Query<PaymentBillDetailOutputEntity>("[Web_Stat_PayBillDetailDraftQuery]", new
                {
                    billNumberID
                }, commandType: CommandType.StoredProcedure).ToList();
                result.Details = billDetails;

                // Assigned to BillDetails, the list that CompleteTotalByBillSave and
                // BalanceProcessLogSave read when SettleStyle is 1.
                var completeTotalByBillBillDetails = db.Query<CompleteTotalByBillOutputEntity>("[Web_Stat_CompleteTotalQuery]", new
                {
                    billNumberID
                }, commandType: CommandType.StoredProcedure).ToList();
                result.BillDetails = completeTotalByBillBillDetails;

                // Assigned to GoodsDetails, the list that CompleteTotalByGoodsSave reads when
                // SettleStyle is 2.
                var complete_Total_By_GoodsBillOutputEntity = db.Query<CompleteTotalByGoodsOutputEntity>("[Web_Stat_CompleteGoodsTotalQuery]", new
                {
                    billNumberID
                }, commandType: CommandType.StoredProcedure).ToList();
                result.GoodsDetails = complete_Total_By_GoodsBillOutputEntity;

                // BaseUtil is pointed at this read context so GetCustomColumns fills the result's
                // custom fields before it is returned.
                this.BaseUtil = new BaseDomainService(db);
                BaseUtil.GetCustomColumns(billNumberID, BillType.PaymentBill, result);
            }
            return result;
        }

        /// <summary>
        /// 重新结算
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        /// <exception cref="NullReferenceException"></exception>
        public BillHandleResult PassReBalance(PaymentBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }
            // Two phases share one transaction. The first checks that the bill is still active and
            // may be re-settled, and its failures come back as results; the second undoes the old
            // settlement, writes the new one, logs with HandleType 4 and commits, and any failure
            // there rolls back and becomes one generic re-settlement error.
            using (this.DbContext = this.DbContextFacotry.Create(nameof(BillType.PaymentBill)))
            {
                this.DbContext.BeginTransaction();
                try
                {
                    this.paymentBillEntity = entity;
                    this.BaseUtil = new BaseDomainService(this.DbContext);
                    // A false flag means the bill has been reversed (红冲); the method returns an
                    // error result before anything is written.
                    bool flag = this.BaseUtil.CheckBillStatus(this.DbContext, entity.BillNumberId, (int)entity.BillType);
                    if (!flag)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = this.paymentBillEntity.BillNumberId,
                            Type = MsgType.Error,
                            Message = "单据已红冲，不能保存结算过程！"
                        };
                    }
                    this.Validator = new PaymentBillDomainValidator(this.DbContext, this.paymentBillEntity);
                    // A BillHandleResultException from this phase is logged and its result
                    // returned; other exceptions are not caught here and leave the method through
                    // the using block.
                    this.Validator.CheckGatheringBillReBalance();

                }
                catch (BillHandleResultException bex)
                {
                    this.Logger.Error(bex);
                    return bex.HandleResult;
                }
                try
                {
                    this.paymentBillEntity = entity;
                    this.BaseUtil = new BaseDomainService(this.DbContext);
                    // RollBackBalance comes first so SaveBalance writes onto a cleared settlement;
                    // BalanceProcessLogSave(4) then records the new allocations taken from the
                    // entity.
                    this.RollBackBalance();

                    this.SaveBalance();

                    this.BalanceProcessLogSave(4);

                    this.DbContext.Commit();

                }
                catch (Exception ex)
                {
                    // The helpers throw bill errors with their own messages, but this catch takes
                    // every exception, so the caller only sees the generic message while the
                    // detail goes to the log.
                    this.DbContext.Rollback();
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "重新结算失败，请确认后重试！");

                }
            }
            // Reached only after the commit; BillNumberid comes from the entity passed in.
            return new BillHandleResult
            {
                BillNumberid = this.paymentBillEntity.BillNumberId,
                Type = MsgType.Info,
                Message = "重新结算成功！"
            };
        }

        /// <summary>
        /// 删除合同模式：重新结算被表清空后再保存结算
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        /// <exception cref="NullReferenceException"></exception>
        public BillHandleResult DeleteProcess(PaymentBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }
            // Logs with HandleType 3 before undoing the settlement, clears it with RollBackBalance
            // and rebuilds it through GP_Post_ListTable_ReBalance; no new allocation rows are
            // written from the entity on this path.
            using (this.DbContext = this.DbContextFacotry.Create(nameof(BillType.PaymentBill)))
            {
                this.DbContext.BeginTransaction();
                try
                {
                    this.paymentBillEntity = entity;
                    this.BaseUtil = new BaseDomainService(this.DbContext);
                    // Same reversal check as in PassReBalance, here inside the single try block.
                    bool flag = this.BaseUtil.CheckBillStatus(this.DbContext, entity.BillNumberId, (int)entity.BillType);
                    if (!flag)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = this.paymentBillEntity.BillNumberId,
                            Type = MsgType.Error,
                            Message = "单据已红冲，不能重新结算！"
                        };
                    }

                    this.BalanceProcessLogSave(3);
                    this.RollBackBalance();
                    this.ListTable_ReBalance();  //实现合同模式的重新结算

                    this.DbContext.Commit();

                }
                catch (Exception ex)
                {
                    // Every failure, including the helpers' own bill errors, is logged and
                    // replaced by the generic re-settlement error.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "重新结算失败，请确认后重试！");

                }
            }
            return new BillHandleResult
            {
                BillNumberid = this.paymentBillEntity.BillNumberId,
                Type = MsgType.Info,
                Message = "重新结算成功！"
            };
        }

        /// <summary>
        /// Writes the bill header. A BillNumberId of -1 marks a new bill: Gp_InsertARAPIndex
        /// inserts it as a draft and returns the new id, which replaces -1 on the entity. Any other
        /// id updates the existing header through Gp_UpdateARAPIndex. Both paths turn SQL errors of
        /// severity 16 into bill errors carrying the server's message, other failures into a
        /// generic message, and negative return values into errors.
        /// </summary>
        private void BillIndexSave()
        {
            // The stored CompleteTotal is NCompleteTotal times the header Rate, e.g. 200 at a rate
            // of 7.1 gives 1420; both insert and update send it next to the unconverted
            // NCompleteTotal.
            decimal completeTotal = this.paymentBillEntity.NCompleteTotal * this.paymentBillEntity.Rate;

            int returnValue;
            var parameters = new SqlDbParameters();
            if (this.paymentBillEntity.BillNumberId == -1L)
            {
                returnValue = 0;
                try
                {
                    parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", this.paymentBillEntity.BillDate);
                    parameters.Add("@BillCode", this.paymentBillEntity.BillCode);
                    parameters.Add("@BillType", this.paymentBillEntity.BillType);
                    parameters.Add("@BID", this.paymentBillEntity.BID);
                    parameters.Add("@DealBID", this.paymentBillEntity.DealBID);
                    parameters.Add("@EID", this.paymentBillEntity.EID);
                    parameters.Add("@DID", this.paymentBillEntity.DID);
                    parameters.Add("@SID", this.paymentBillEntity.SID);
                    parameters.Add("@CID", this.paymentBillEntity.CID);
                    parameters.Add("@Rate", this.paymentBillEntity.Rate);
                    // On insert the maker comes from the entity, while the update path records the
                    // session employee as @Reviser.
                    parameters.Add("@Maker", this.paymentBillEntity.Maker);
                    parameters.Add("@TotalMoney", this.paymentBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", this.paymentBillEntity.NTotalMoney);
                    parameters.Add("@PreferenceMoney", this.paymentBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", this.paymentBillEntity.NPreferenceMoney);
                    parameters.Add("@Period", this.paymentBillEntity.Period);
                    parameters.Add("@Explain", this.paymentBillEntity.Explain);
                    parameters.Add("@Comment", this.paymentBillEntity.Comment);
                    // New headers are always inserted with @Draft set to true.
                    parameters.Add("@Draft", true);
                    // IfAudit carries the status Save or Pass read from the auditing provider, or
                    // Draft for a rejected bill.
                    parameters.Add("@IfAudit", this.paymentBillEntity.IfAudit);
                    parameters.Add("@IfYearBill", this.paymentBillEntity.IfYearBill);
                    parameters.Add("@IsIni", this.paymentBillEntity.IsIni);
                    parameters.Add("@SettleStyle", this.paymentBillEntity.SettleStyle);
                    parameters.Add("@SettleState", this.paymentBillEntity.SettleState);
                    parameters.Add("@ImportType", this.paymentBillEntity.ImportType);
                    parameters.Add("@ATID", this.paymentBillEntity.ATID);
                    parameters.Add("@ARAPACID", this.paymentBillEntity.ARAPACID);
                    parameters.Add("@ChargeOffBID", this.paymentBillEntity.ChargeOffBID);
                    parameters.Add("@ChargeOffType", this.paymentBillEntity.ChargeOffType);
                    parameters.Add("@ChargeOffTotal", this.paymentBillEntity.ChargeOffTotal);
                    parameters.Add("@NChargeOffTotal", this.paymentBillEntity.NChargeOffTotal);
                    parameters.Add("@CompleteTotal", completeTotal);
                    parameters.Add("@NCompleteTotal", this.paymentBillEntity.NCompleteTotal);
                    parameters.Add("@WriteOff", this.paymentBillEntity.WriteOff);
                    parameters.Add("@IsCheckAccount", this.paymentBillEntity.IsCheckAccount);
                    parameters.Add("@Reconciliation", this.paymentBillEntity.Reconciliation);
                    // The procedure hands back the new id, or a negative code, through this output
                    // parameter.
                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.DbContext.Execute("Gp_InsertARAPIndex", parameters, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // A severity-16 SQL error with a message passes the server's text through to
                    // the user; other SQL errors and all other failures get the generic
                    // index-creation message. An exception thrown inside one catch clause is not
                    // caught by the sibling catch that follows it.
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
                // A negative value is an error code and is appended to the message, e.g. -1 gives
                // a text ending in "重试！ -1".
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {returnValue}");
                }
                // The int id widens to the long BillNumberId; from here on, the details and every
                // related row use this id instead of -1.
                this.paymentBillEntity.BillNumberId = returnValue;
            }
            else
            {
                int intReturn = 0;//返回值
                string msg = string.Empty;//错误信息
                try
                {
                    parameters = new SqlDbParameters();
                    // The existing id selects the header row that the procedure updates.
                    parameters.Add("@BillNumberId", this.paymentBillEntity.BillNumberId);
                    parameters.Add("@BillDate", this.paymentBillEntity.BillDate);
                    parameters.Add("@BillCode", this.paymentBillEntity.BillCode);
                    parameters.Add("@BillType", this.paymentBillEntity.BillType);
                    parameters.Add("@BID", this.paymentBillEntity.BID);
                    parameters.Add("@DealBID", this.paymentBillEntity.DealBID);
                    parameters.Add("@EID", this.paymentBillEntity.EID);
                    parameters.Add("@DID", this.paymentBillEntity.DID);
                    parameters.Add("@SID", this.paymentBillEntity.SID);
                    parameters.Add("@CID", this.paymentBillEntity.CID);
                    parameters.Add("@Rate", this.paymentBillEntity.Rate);
                    // The session employee is recorded as the reviser; the update sends no @Draft
                    // or maker value.
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalMoney", this.paymentBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", this.paymentBillEntity.NTotalMoney);
                    parameters.Add("@PreferenceMoney", this.paymentBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", this.paymentBillEntity.NPreferenceMoney);
                    parameters.Add("@Period", this.paymentBillEntity.Period);
                    parameters.Add("@Explain", this.paymentBillEntity.Explain);
                    parameters.Add("@Comment", this.paymentBillEntity.Comment);
                    parameters.Add("@IfAudit", this.paymentBillEntity.IfAudit);
                    parameters.Add("@IfYearBill", this.paymentBillEntity.IfYearBill);
                    parameters.Add("@IsIni", this.paymentBillEntity.IsIni);
                    parameters.Add("@SettleStyle", this.paymentBillEntity.SettleStyle);
                    parameters.Add("@SettleState", this.paymentBillEntity.SettleState);
                    parameters.Add("@ImportType", this.paymentBillEntity.ImportType);
                    parameters.Add("@ATID", this.paymentBillEntity.ATID);
                    parameters.Add("@ARAPACID", this.paymentBillEntity.ARAPACID);
                    parameters.Add("@ChargeOffBID", this.paymentBillEntity.ChargeOffBID);
                    parameters.Add("@ChargeOffType", this.paymentBillEntity.ChargeOffType);
                    parameters.Add("@ChargeOffTotal", this.paymentBillEntity.ChargeOffTotal);
                    parameters.Add("@NChargeOffTotal", this.paymentBillEntity.NChargeOffTotal);
                    parameters.Add("@CompleteTotal", completeTotal);
                    parameters.Add("@NCompleteTotal", this.paymentBillEntity.NCompleteTotal);
                    parameters.Add("@WriteOff", this.paymentBillEntity.WriteOff);
                    parameters.Add("@IsCheckAccount", this.paymentBillEntity.IsCheckAccount);
                    parameters.Add("@Reconciliation", this.paymentBillEntity.Reconciliation);
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    this.DbContext.Execute("Gp_UpdateARAPIndex", parameters, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    intReturn = parameters.Get<int>("@intReturn");
                    msg = parameters.Get<string>("@strMsg");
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
                // -1 gets its own message about an invalid or deleted draft; any other negative
                // code falls through to the generic message with the code appended.
                if (intReturn < 0)
                {
                    //-1为删除覆盖情况返回。
                    BillHandleResultException.ThrowError(intReturn == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {intReturn}");
                }
            }
        }

        /// <summary>
        /// Sends all detail lines in one table-valued parameter to Gp_InsertPaymentBillDT, then
        /// stores the allocations that match SettleStyle and writes a balance-process log with
        /// HandleType -1. Every failure inside, including the allocation helpers' and the log's own
        /// bill errors, ends as the detail-creation error, or as the server's message for
        /// severity-16 SQL errors.
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names and their order make up the table passed as @details; a table-valued
            // parameter maps columns by position, so both must match the type the procedure
            // expects.
            string[] dtColumns = new string[]
            {
                   "BillNumberID",
                   "AID",
                   "Total",
                   "Remarks",
                   "TeamNo",
                   "ID",
                   "SID",
                   "VipID",
                   "OrderBillId",
                   "OrderBillNumberID",
                   "OrderBillType",
                   "NTotal",
                   "ShowOrder",
                   "Draft",
                   "IsIni"
            };
            int num = 1;
            // Columns added by name alone are string columns, so each value assigned below is
            // stored in the table as text.
            var dt = new DataTable();

            foreach (string columnName in dtColumns)
            {
                dt.Columns.Add(columnName);
            }
            // An empty Details list still sends an empty table, so the procedure still runs.
            foreach (var billDetails in this.paymentBillEntity.Details)
            {
                DataRow row = dt.NewRow();
                // Uses the id BillIndexSave has just set, so a new bill's lines get the real id
                // rather than -1.
                row["BillNumberID"] = paymentBillEntity.BillNumberId;
                row["AID"] = billDetails.AID;
                row["Total"] = billDetails.Total;
                row["Remarks"] = billDetails.Remarks;
                row["TeamNo"] = billDetails.TeamNo;
                row["ID"] = billDetails.ID;
                row["SID"] = billDetails.SID == 0 ? this.paymentBillEntity.SID : billDetails.SID;
                // A VipID of 0 is written as -1; other values pass through unchanged.
                row["VipID"] = billDetails.VipID == 0 ? -1 : billDetails.VipID;
                row["OrderBillId"] = billDetails.OrderBillId;
                row["OrderBillNumberID"] = billDetails.OrderBillNumberID;
                row["OrderBillType"] = billDetails.OrderBillType;
                row["NTotal"] = billDetails.NTotal;
                row["ShowOrder"] = num++;
                row["Draft"] = true;
                row["IsIni"] = this.paymentBillEntity.IsIni;

                dt.Rows.Add(row);
            }

            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@details", dt);
                this.DbContext.Execute("Gp_InsertPaymentBillDT", parameters, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);

                // SettleStyle 2 stores per-goods allocations and 1 per-bill allocations; 0 or any
                // other value stores none here, though the log below still runs.
                if (paymentBillEntity.SettleStyle == 2)
                {
                    //按商品结算
                    this.CompleteTotalByGoodsSave();
                }
                if (paymentBillEntity.SettleStyle == 1)
                {
                    //按单结算
                    this.CompleteTotalByBillSave();
                }
                // -1 is the HandleType this save path passes; the re-settlement paths pass 3 and
                // 4.
                this.BalanceProcessLogSave(-1);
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
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Builds log rows from the entity and sends them to Gp_BalanceProcessLog together with the
        /// operator, HandleType and bill type. SettleStyle 1 logs the per-bill allocations with a
        /// converted CompleteTotal, SettleStyle 0 logs one zero-valued row per detail line, and any
        /// other style sends an empty table. Any failure of the call becomes the log-writing error.
        /// </summary>
        private void BalanceProcessLogSave(int HandleType)
        {
            string[] dtColumns = new string[]
             {
                "ID",
                "GoodsBillNumberID",
                "MoneyBillNumberID",
                "CompleteTotal",
                "Draft",
                "EID",
                "NCompleteTotal",
                "GoodsBillID",
                "BillType",
                "ShowOrder"
             };
            int num = 1;
            var dt = new DataTable();
            foreach (string columnName in dtColumns)
            {
                dt.Columns.Add(columnName);
            }
            if (this.paymentBillEntity.SettleStyle == 1)
            {
                foreach (var complete_Total_By_BillBillDetailsEntity in paymentBillEntity.BillDetails)
                {
                    DataRow row = dt.NewRow();
                    decimal completeTotal;

                    completeTotal = 0;

                    // The currency type is read on a separate context for each row, outside the
                    // open transaction.
                    using (var db = this.DbContextFacotry.Create(nameof(BillType.PaymentBill)))
                    {
                        // A CID of 0 skips the lookup and leaves CompleteTotal at 0.
                        if (complete_Total_By_BillBillDetailsEntity.CID != 0)
                        {
                            var type = db.QueryFirstOrDefault("SELECT basistype FROM Ac_Currency WHERE CId=@cid", new { cid = complete_Total_By_BillBillDetailsEntity.CID });
                            // basistype 0 multiplies by the header Rate and any other value
                            // divides by it: NCompleteTotal 100 at Rate 6.5 gives 650 or about
                            // 15.38.
                            if (type.basistype == 0)
                            {
                                //记账本位币转换成外币
                                completeTotal = complete_Total_By_BillBillDetailsEntity.NCompleteTotal * this.paymentBillEntity.Rate;
                            }
                            else
                            {
                                //外币转换成记账本位币
                                completeTotal = complete_Total_By_BillBillDetailsEntity.NCompleteTotal / this.paymentBillEntity.Rate;
                            }
                        }
                    }
                    row["ID"] = complete_Total_By_BillBillDetailsEntity.ID;
                    row["GoodsBillNumberID"] = complete_Total_By_BillBillDetailsEntity.GoodsBillNumberID;
                    row["MoneyBillNumberID"] = this.paymentBillEntity.BillNumberId;
                    row["CompleteTotal"] = completeTotal;
                    // Draft comes from the entity here, whereas CompleteTotalByBillSave always
                    // writes true.
                    row["Draft"] = paymentBillEntity.Draft;
                    row["EID"] = complete_Total_By_BillBillDetailsEntity.EID;
                    row["NCompleteTotal"] = complete_Total_By_BillBillDetailsEntity.NCompleteTotal;
                    row["GoodsBillID"] = complete_Total_By_BillBillDetailsEntity.GoodsBillID;
                    row["BillType"] = complete_Total_By_BillBillDetailsEntity.BillType;
                    row["ShowOrder"] = num++;
                    dt.Rows.Add(row);
                }
            }
            if (this.paymentBillEntity.SettleStyle == 0)
            {
                foreach (var billDetails in this.paymentBillEntity.Details)
                {
                    DataRow row = dt.NewRow();
                    row["ID"] = billDetails.ID;
                    // With no allocation, each detail line is logged against its order bill:
                    // OrderBillNumberID and OrderBillType fill the goods-bill columns, and all
                    // amounts and EID are 0.
                    row["GoodsBillNumberID"] = billDetails.OrderBillNumberID;
                    row["MoneyBillNumberID"] = this.paymentBillEntity.BillNumberId;
                    row["CompleteTotal"] = 0;
                    row["Draft"] = this.paymentBillEntity.Draft;
                    row["EID"] = 0;
                    row["NCompleteTotal"] = 0;
                    row["GoodsBillID"] = 0;
                    row["BillType"] = billDetails.OrderBillType;
                    row["ShowOrder"] = num++;
                    dt.Rows.Add(row);
                }
            }
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@details", dt);
                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@HandleType", HandleType);
                parameters.Add("@BillType", (int)this.paymentBillEntity.BillType);
                this.DbContext.Execute("Gp_BalanceProcessLog", parameters, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "写入日志失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Writes GoodsDetails as per-goods allocation rows through Gp_InsertCompleteGoodsTotalDT
        /// on the shared transaction; only a failure of that call is caught, and it is reported as
        /// the detail-creation error.
        /// </summary>
        private void CompleteTotalByGoodsSave()
        {
            string[] dtColumns = new string[]
             {
                "ID",
                "GoodsBillNumberID",
                "MoneyBillNumberID",
                "InOrOut",
                "CompleteQTY",
                "Draft",
                "PID",
                "GoodsBillID",
                "CompleteTotal",
                "NCompleteTotal",
                "BillType",
                "ShowOrder",
                "EID"
             };
            int num = 1;
            var dt = new DataTable();
            foreach (string columnName in dtColumns)
            {
                dt.Columns.Add(columnName);
            }
            foreach (var complete_Total_By_GoodsBillDetailsEntity in paymentBillEntity.GoodsDetails)
            {
                DataRow row = dt.NewRow();
                // Unlike the per-bill rows, the rate comes from each goods row rather than the
                // header: 50 at a row Rate of 2 gives 100.
                decimal completeTotal = complete_Total_By_GoodsBillDetailsEntity.NCompleteTotal * complete_Total_By_GoodsBillDetailsEntity.Rate;

                row["ID"] = complete_Total_By_GoodsBillDetailsEntity.ID;
                row["GoodsBillNumberID"] = complete_Total_By_GoodsBillDetailsEntity.GoodsBillNumberID;
                row["MoneyBillNumberID"] = this.paymentBillEntity.BillNumberId;
                row["InOrOut"] = complete_Total_By_GoodsBillDetailsEntity.InOrOut;
                row["CompleteQTY"] = complete_Total_By_GoodsBillDetailsEntity.CompleteQTY;
                // Rows are always written as drafts.
                row["Draft"] = true;
                row["PID"] = complete_Total_By_GoodsBillDetailsEntity.PID;
                row["GoodsBillID"] = complete_Total_By_GoodsBillDetailsEntity.GoodsBillID;
                row["CompleteTotal"] = completeTotal;
                row["NCompleteTotal"] = complete_Total_By_GoodsBillDetailsEntity.NCompleteTotal;
                row["BillType"] = complete_Total_By_GoodsBillDetailsEntity.BillType;
                row["ShowOrder"] = num++;
                row["EID"] = complete_Total_By_GoodsBillDetailsEntity.EID;

                dt.Rows.Add(row);
            }

            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@details", dt);
                this.DbContext.Execute("Gp_InsertCompleteGoodsTotalDT", parameters, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Writes BillDetails as per-bill allocation rows through Gp_InsertCompleteTotalDT, working
        /// out CompleteTotal the same way BalanceProcessLogSave does for SettleStyle 1.
        /// </summary>
        private void CompleteTotalByBillSave()
        {
            string[] dtColumns = new string[]
             {
                "ID",
                "GoodsBillNumberID",
                "MoneyBillNumberID",
                "CompleteTotal",
                "Draft",
                "EID",
                "NCompleteTotal",
                "GoodsBillID",
                "BillType",
                "ShowOrder"
             };
            int num = 1;
            var dt = new DataTable();
            foreach (string columnName in dtColumns)
            {
                dt.Columns.Add(columnName);
            }
            foreach (var complete_Total_By_BillBillDetailsEntity in paymentBillEntity.BillDetails)
            {
                DataRow row = dt.NewRow();
                decimal completeTotal;

                completeTotal = 0;

                // Currency lookup per row on its own context; rows with CID 0 keep CompleteTotal
                // at 0.
                using (var db = this.DbContextFacotry.Create(nameof(BillType.PaymentBill)))
                {
                    if (complete_Total_By_BillBillDetailsEntity.CID != 0)
                    {
                        var type = db.QueryFirstOrDefault("SELECT basistype FROM Ac_Currency WHERE CId=@cid", new { cid = complete_Total_By_BillBillDetailsEntity.CID });
                        // The direction of conversion follows basistype; a header Rate of 0 makes
                        // the dividing branch throw DivideByZeroException before this method's
                        // try, so the caller's handler deals with it.
                        if (type.basistype == 0)
                        {
                            //记账本位币转换成外币
                            completeTotal = complete_Total_By_BillBillDetailsEntity.NCompleteTotal * this.paymentBillEntity.Rate;
                        }
                        else
                        {
                            //外币转换成记账本位币
                            completeTotal = complete_Total_By_BillBillDetailsEntity.NCompleteTotal / this.paymentBillEntity.Rate;
                        }
                    }
                }
                row["ID"] = complete_Total_By_BillBillDetailsEntity.ID;
                row["GoodsBillNumberID"] = complete_Total_By_BillBillDetailsEntity.GoodsBillNumberID;
                row["MoneyBillNumberID"] = this.paymentBillEntity.BillNumberId;
                row["CompleteTotal"] = completeTotal;
                row["Draft"] = true;
                row["EID"] = complete_Total_By_BillBillDetailsEntity.EID;
                row["NCompleteTotal"] = complete_Total_By_BillBillDetailsEntity.NCompleteTotal;
                row["GoodsBillID"] = complete_Total_By_BillBillDetailsEntity.GoodsBillID;
                row["BillType"] = complete_Total_By_BillBillDetailsEntity.BillType;
                row["ShowOrder"] = num++;

                dt.Rows.Add(row);
            }
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@details", dt);
                this.DbContext.Execute("Gp_InsertCompleteTotalDT", parameters, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        #region 重算方法

        private void ListTable_ReBalance()
        {
            int intReturn = 0;
            string msg = string.Empty;
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@Poster", SessionManager.EID);
                parameters.Add("@intBillNumberID", this.paymentBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)this.paymentBillEntity.BillType);
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                this.DbContext.Execute("GP_Post_ListTable_ReBalance", parameters, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
                intReturn = parameters.Get<int>("@intReturn");
                msg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "重新结算出错，请确认后重试！");
            }
            if (intReturn != 0)
            {
                BillHandleResultException.ThrowError(true, $"重新结算失败，请确认后重试！ {intReturn}【{msg}】");
            }
        }

        /// <summary>
        /// Undoes the stored settlement through GP_Post_HandleBalance_Re; both re-settlement paths
        /// call it before writing again. A failed call gives the generic error, and any non-zero
        /// return gives one with the code and the message.
        /// </summary>
        private void RollBackBalance()
        {
            int intReturn = 0;
            string msg = string.Empty;
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@intBillNumberID", this.paymentBillEntity.BillNumberId);
                // handleType is fixed at 1 for every call from this class.
                parameters.Add("@handleType", 1);
                parameters.Add("@intBillType", (int)this.paymentBillEntity.BillType);
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                this.DbContext.Execute("GP_Post_HandleBalance_Re", parameters, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
                intReturn = parameters.Get<int>("@intReturn");
                msg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "重新结算出错，请确认后重试！");
            }
            if (intReturn != 0)
            {
                BillHandleResultException.ThrowError(true, $"重新结算失败，请确认后重试！ {intReturn}【{msg}】");
            }
        }

        /// <summary>
        /// Writes the entity's SettleStyle to bill_arapindex, stores the matching allocations and
        /// then runs GP_Post_HandleBalance; style 1 also runs GP_Post_ListTable_ReBalance before
        /// that final call.
        /// </summary>
        private void SaveBalance()
        {
            int intReturn = 0;
            string msg = string.Empty;
            try
            {
                var parameters = new SqlDbParameters();
                // Plain SQL on the shared transaction; it runs for every style, so even style 0 is
                // stored before the early return.
                var sql = "update bill_arapindex set SettleStyle=@settleStyle where billnumberid=@billNumberId and billtype=@billType ";
                this.DbContext.Execute(sql, new
                {
                    settleStyle = this.paymentBillEntity.SettleStyle,
                    billNumberId = this.paymentBillEntity.BillNumberId,
                    billType = (int)this.paymentBillEntity.BillType
                }, this.DbContext.Transaction);

                // Returns from the method at once, so style 0 writes no allocation rows and never
                // calls GP_Post_HandleBalance.
                if (paymentBillEntity.SettleStyle == 0)
                {
                    //无需分摊
                    return;
                }

                // Style 2 writes per-goods rows only; style 1 writes per-bill rows and then
                // re-runs the list-table re-settlement; any other non-zero style skips both and
                // goes straight to GP_Post_HandleBalance.
                if (paymentBillEntity.SettleStyle == 2)
                {
                    //按商品结算
                    this.CompleteTotalByGoodsSave();
                }
                if (paymentBillEntity.SettleStyle == 1)
                {
                    //按单结算
                    this.CompleteTotalByBillSave();
                    this.ListTable_ReBalance();
                }

                // A fresh parameter set is built for the final procedure call.
                parameters = new SqlDbParameters();
                parameters.Add("@intBillNumberID", this.paymentBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)this.paymentBillEntity.BillType);
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                this.DbContext.Execute("GP_Post_HandleBalance", parameters, this.DbContext.Transaction, commandType: CommandType.StoredProcedure);
                intReturn = parameters.Get<int>("@intReturn");
                msg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Bill errors thrown by the helpers called above are caught here too and replaced
                // by the generic message.
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "重新结算出错，请确认后重试！");
            }
            // A non-zero return fails with the code and the message appended, e.g. 5 and "x" give
            // a text ending in "5【x】".
            if (intReturn != 0)
            {
                BillHandleResultException.ThrowError(true, $"重新结算失败，请确认后重试！ {intReturn}【{msg}】");
            }
        }

        #endregion 重算方法
    }
}
