/*
 * Saves, posts and loads one kind of bill through stored procedures, checking its audit status
 * before each write and running an auditing verification around it. Save and Pass first store the
 * entity on the instance and read the bill's audit status on a short-lived connection. Each then
 * opens the shared DbContext with a transaction in which SaveCore and/or PassCore write the index,
 * the details and the related data. The private helpers read the entity and the context from those
 * properties, so they work only while that block is open. Messages meant for the user travel as
 * BillHandleResultException and come back as results after a rollback. LoadBill reads the draft
 * index and its details back into one output object.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Domain
{
    /// <summary>
    /// 工单贷项单服务
    /// </summary>
    public class ProcessingFeeAddBillDomainService : IProcessingFeeAddBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 数据库连接
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 单据数据
        /// </summary>
        protected ProcessingFeeAddBillEntity ProcessingFeeAddBillEntity { get; set; }

        /// <summary>
        /// Creates every connection used here: Save and Pass each open one briefly for the status
        /// check and a separate one for the transactional write, and each is disposed by its using
        /// block.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt on the current DbContext by SaveCore and PassCore, so its commands join the
        /// transaction the caller opened.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Built per call from the current DbContext and entity; PassCore builds its own because
        /// Pass runs SaveCore only when a price limit setting is on.
        /// </summary>
        protected IProcessingFeeAddBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Defaults to the container-wide log; the index and detail helpers write caught database
        /// exceptions here before turning them into user messages.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Only the connection factory is injected; the auditing provider is resolved from
        /// IocInstance on each Save or Pass call, and the helpers are created per transaction.
        /// </summary>
        public ProcessingFeeAddBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 工单贷项单保存
        /// </summary>
        public BillHandleResult Save(ProcessingFeeAddBillEntity entity)
        {
            // A null entity is rejected before any connection is opened or any state is stored.
            if (entity == null) { throw new System.NullReferenceException(nameof(entity)); }
            // Kept on the instance because SaveCore and its helpers read the bill from this
            // property rather than from parameters, and BillIndexSave writes a newly generated
            // BillNumberId back into it.
            this.ProcessingFeeAddBillEntity = entity;

            var billProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // Starting at Draft means an IsIni bill, which skips the status lookup, is written
            // with Draft; for other bills the lookup below overwrites this value.
            this.ProcessingFeeAddBillEntity.IfAudit = IfAuditStatus.Draft;
            if (!this.ProcessingFeeAddBillEntity.IsIni)
            {
                // The status lookup runs on its own connection, outside the transaction that is
                // opened later.
                using (var provider = DbContextFacotry.Create())
                {
                    //获取审核状态
                    var statusParam = new QueryBillStatusDto()
                    {
                        BillnumberID = this.ProcessingFeeAddBillEntity.BillNumberId,
                        BillType = this.ProcessingFeeAddBillEntity.BillType,
                    };
                    var statusResult = billProvider.QueryBillStatus(provider, statusParam);
                    // Mapping of the stored status: Draft or NotPass is written back as NoAudit,
                    // Audit or WaitAudit returns a failure, FirstPass returns a failure, and any
                    // other status is kept as read while saving goes on.
                    this.ProcessingFeeAddBillEntity.IfAudit = statusResult;
                    if (statusResult == IfAuditStatus.Draft || statusResult == IfAuditStatus.NotPass)
                    {
                        this.ProcessingFeeAddBillEntity.IfAudit = IfAuditStatus.NoAudit;
                    }

                    // These early returns happen before any write, so there is nothing to roll
                    // back.
                    if (statusResult == IfAuditStatus.Audit || statusResult == IfAuditStatus.WaitAudit)
                    {
                        //正在审核中
                        return new BillHandleResult()
                        {
                            BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                            Type = MsgType.FailureDialog,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！",
                            this.ProcessingFeeAddBillEntity.BillCode)
                        };
                    }

                    if (statusResult == IfAuditStatus.FirstPass)
                    {
                        //已经审核通过
                        return new BillHandleResult()
                        {
                            BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                            Type = MsgType.FailureDialog,
                            Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！",
                            this.ProcessingFeeAddBillEntity.BillCode)
                        };
                    }
                }
            }

            // The using statement assigns the shared DbContext property, which every helper uses
            // for its commands; the helpers must run inside this block, because the context is
            // disposed when it ends.
            using (DbContext = DbContextFacotry.Create())
            {
                try
                {
                    DbContext.BeginTransaction();

                    // SaveCore must run between BeginTransaction and Commit so that all of its
                    // writes either land together or are undone together.
                    SaveCore();

                    DbContext.Commit();
                }
                catch (BillHandleResultException exp)
                {
                    // A BillHandleResultException carries a result meant for the caller, so the
                    // transaction is undone and that result is returned instead of thrown; any
                    // other exception is rolled back and rethrown unchanged.
                    DbContext.Rollback();
                    return exp.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }

            // The verification runs after the commit, so an Err result below reports failure while
            // the saved data stays in the database.
            if (!this.ProcessingFeeAddBillEntity.IsIni)
            {
                //判断是否存在审核未通过的原因
                var mapper = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<ProcessingFeeAddBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<ProcessingFeeAddBillDetailEntity, AuditingReasonDetailsParams>();
                }).CreateMapper();
                // AutoMapper copies the matching properties of the bill and of its detail entities
                // into the auditing parameter types; the mapping configuration is built anew on
                // each call.
                var reasonResult = mapper.Map<AuditingReasonParams>(this.ProcessingFeeAddBillEntity);
                var reasonVerifyResult = billProvider.Verify(reasonResult);
                // Results are tested in order: Err returns BillHasNotPassed, and Warn returns a
                // ConfirmDialog whose MetaData holds the verifier's message while the save is
                // reported as successful. Multi or Pass resets the status, and a result matching
                // none of these leaves the stored status as written.
                if (reasonVerifyResult.Result(AuditingResult.Err))
                {
                    //审核未通过
                    return new BillHandleResult()
                    {
                        BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                        State = BillHandleState.BillHasNotPassed,
                        Type = MsgType.FailureDialog,
                        Message = reasonVerifyResult.Msg
                    };
                }
                else if (reasonVerifyResult.Result(AuditingResult.Warn))
                {
                    //需要弹出确认框
                    return new BillHandleResult()
                    {
                        BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                        State = BillHandleState.Ok,
                        Type = MsgType.ConfirmDialog,
                        MetaData = reasonVerifyResult.Msg,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！"
                    };
                }
                else if (reasonVerifyResult.Result(AuditingResult.Multi) || reasonVerifyResult.Result(AuditingResult.Pass))
                {
                    //不依赖审核状态
                    //将单据状态重置为草稿 正常保存
                    using (var provider = DbContextFacotry.Create())
                    {
                        // For Multi or Pass, the status is reset to Draft on a fresh connection,
                        // after the transaction has already committed.
                        var param = new BillAuditUpdateDto()
                        {
                            BillnumberID = this.ProcessingFeeAddBillEntity.BillNumberId,
                            BillType = this.ProcessingFeeAddBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.Draft
                        };
                        billProvider.UpdateBillIfAudit(provider, param);
                    }
                }
            }

            // Reached by IsIni bills, by statuses that passed the checks above, and after the
            // Draft reset.
            return new BillHandleResult()
            {
                BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                Type = MsgType.None,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };
        }

        /// <summary>
        /// 工单贷项单过账
        /// </summary>
        public BillHandleResult Pass(ProcessingFeeAddBillEntity entity)
        {
            if (entity == null) { throw new System.NullReferenceException(nameof(entity)); }
            this.ProcessingFeeAddBillEntity = entity;

            // The initial NoAudit is overwritten by the lookup; statusCode is kept because it
            // later decides whether the verification runs.
            var statusCode = IfAuditStatus.NoAudit;
            var billProvider = IocInstance.Resolve<IBillAuditingProvider>();
            using (var provider = DbContextFacotry.Create())
            {
                //获取审核状态
                var statusParam = new QueryBillStatusDto()
                {
                    BillnumberID = this.ProcessingFeeAddBillEntity.BillNumberId,
                    BillType = this.ProcessingFeeAddBillEntity.BillType,
                };
                statusCode = billProvider.QueryBillStatus(provider, statusParam);
                this.ProcessingFeeAddBillEntity.IfAudit = statusCode;
                // Unlike Save, this method does not reject FirstPass here: a bill with that status
                // goes on to posting and skips the verification.
                if (statusCode == IfAuditStatus.Draft || statusCode == IfAuditStatus.NotPass)
                {
                    this.ProcessingFeeAddBillEntity.IfAudit = IfAuditStatus.NoAudit;
                }

                // Audit or WaitAudit stops posting before any transaction is opened.
                if (statusCode == IfAuditStatus.Audit || statusCode == IfAuditStatus.WaitAudit)
                {
                    //正在审核中
                    return new BillHandleResult()
                    {
                        BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                        Type = MsgType.FailureDialog,
                        Message = String.Format("编号为：{0}的单据目前正在审核，不允许此操作！",
                        this.ProcessingFeeAddBillEntity.BillCode)
                    };
                }
            }


            // The optional price save, the verification, the status reset and the posting all
            // share this one transaction, so a failure in PassCore also undoes the SaveCore
            // writes.
            using (DbContext = DbContextFacotry.Create())
            {
                try
                {
                    DbContext.BeginTransaction();

                    //审核价格
                    if (LimitSetting.LIMIT_PAY_ADD_BILL || LimitSetting.LIMIT_PAY_ADD_MODIFY)
                    {
                        //需要审核价格时 需要先修改价格 然后读取单据明细价格服务进行审核
                        SaveCore();
                    }

                    // The verification runs for every status except FirstPass.
                    if (statusCode != IfAuditStatus.FirstPass)
                    {
                        //判断是否存在审核未通过的原因
                        var mapper = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<ProcessingFeeAddBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<ProcessingFeeAddBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper();
                        var reasonResult = mapper.Map<AuditingReasonParams>(this.ProcessingFeeAddBillEntity);
                        var reasonVerifyResult = billProvider.Verify(reasonResult);
                        // Err throws, so the catch below rolls back any SaveCore writes and
                        // returns the failure result.
                        if (reasonVerifyResult.Result(AuditingResult.Err))
                        {
                            //审核未通过
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                                Message = reasonVerifyResult.Msg,
                                Type = MsgType.FailureDialog
                            });
                        }
                        else if (reasonVerifyResult.Result(AuditingResult.Warn))
                        {
                            //需要弹出确认框
                            DbContext.Commit();
                            // Warn commits what has been written so far and returns a
                            // ConfirmDialog without calling PassCore, so the bill is not posted on
                            // this call.
                            return new BillHandleResult()
                            {
                                BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                                State = BillHandleState.Ok,
                                Type = MsgType.ConfirmDialog,
                                MetaData = reasonVerifyResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }
                        else
                        {
                            //将单据状态重置为草稿 正常保存
                            var param = new BillAuditUpdateDto()
                            {
                                BillnumberID = this.ProcessingFeeAddBillEntity.BillNumberId,
                                BillType = this.ProcessingFeeAddBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.Draft
                            };
                            // Any other result resets the status to Draft on the transactional
                            // context rather than a new connection, so a later posting failure
                            // undoes the reset too.
                            billProvider.UpdateBillIfAudit(DbContext, param);
                        }
                    }


                    // Posting follows the verification, so a bill with an Err or Warn result does
                    // not reach GP_Post_ARAP in this call.
                    PassCore();

                    DbContext.Commit();
                }
                catch (BillHandleResultException exp)
                {
                    DbContext.Rollback();
                    return exp.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }

            // Reached only after PassCore and the commit have both completed.
            return new BillHandleResult()
            {
                BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                Type = MsgType.None,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }

        /// <summary>
        /// 加载单据索引
        /// </summary>
        /// <param name="billNumberID">加载获取到的单据ID</param>
        public ProcessingFeeAddBillOutputEntity LoadBill(long billNumberID)
        {
            var result = new ProcessingFeeAddBillOutputEntity();

            using (var provider = DbContextFacotry.Create())
            {
                //获取单据
                var dbParams = new SqlDbParameters();
                // The same parameter set is passed to both procedures, so the index and the
                // details are read by the one bill number.
                dbParams.Add("@billNumberID", billNumberID);

                // Only the first row of the index query is used; when there is no row,
                // MessageException is thrown instead of an empty result being returned.
                var billIndex = provider.Query<ProcessingFeeAddBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", dbParams, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (billIndex == null)
                {
                    throw new MessageException("单据不存在");
                }
                result = billIndex;

                // The details come from a separate draft query and are attached to the index
                // object, so the returned object holds both.
                var details = provider.Query<AddebtBillDetailOutputEntity>("[Web_Stat_AddebtBillDetailDraftQuery]", dbParams, null, true, null, CommandType.StoredProcedure).ToList();
                result.Details = details;
            }
            return result;
        }

        /// <summary>
        /// Writes the whole bill inside the caller's transaction in a fixed order: validation,
        /// removal of earlier Ini effects, index, details, attachments, multi-pricing, custom
        /// columns, the optional seed, then new Ini effects. The index save must come before the
        /// rest, because for a new bill it replaces the -1 BillNumberId with the generated number
        /// that every later step writes.
        /// </summary>
        private void SaveCore()
        {
            //初始化操作类
            this.BaseUtil = new BaseDomainService(DbContext);
            // The validator gets the current context and entity, so its checks see the same
            // transaction as the writes.
            this.Validator = new ProcessingFeeAddBillDomainValidator(DbContext, ProcessingFeeAddBillEntity);

            //验证
            Validator.ProcessValidation();

            //删除期初生成的影响
            if (this.ProcessingFeeAddBillEntity.IsIni && this.ProcessingFeeAddBillEntity.BillNumberId != -1)
            {
                // Only an existing IsIni bill, one whose BillNumberId is not -1, can have earlier
                // effects to remove; the effects are written again at the end of this method.
                BaseUtil.DelIniBillEffect(this.ProcessingFeeAddBillEntity.BillNumberId, this.ProcessingFeeAddBillEntity.BillType);
            }

            //单据索引保存
            BillIndexSave();
            //单据明细保存
            BillDetailDTSave();
            //保存附件
            BaseUtil.SaveAnnex(ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.FileIDList, ProcessingFeeAddBillEntity.BillNumberId);
            //保存多种计价
            BaseUtil.SaveMultAtype(ProcessingFeeAddBillEntity.MultAType, ProcessingFeeAddBillEntity.BillNumberId, ProcessingFeeAddBillEntity.BillType);
            //保存自定义列
            BaseUtil.CustomColumnsSave(ProcessingFeeAddBillEntity.BillNumberId, (int)ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.UserDefineIndex, ProcessingFeeAddBillEntity.UserDefineDetail);

            //保存单据种子
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The seed is saved here only when BillCodeCreateTime is "0"; PassCore saves it
                // instead when the setting is "2".
                BaseUtil.SaveSeed(ProcessingFeeAddBillEntity.BillNumberId, ProcessingFeeAddBillEntity.BillDate,
                ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.BillCode);
            }

            //期初
            if (this.ProcessingFeeAddBillEntity.IsIni)
            {
                // Written last, once the index and the details hold their final values and the
                // bill number is known.
                BaseUtil.SaveIniBillEffect(this.ProcessingFeeAddBillEntity.BillNumberId, this.ProcessingFeeAddBillEntity.BillType);
            }
        }

        /// <summary>
        /// Posts the bill inside the caller's transaction: first the posting validation, then
        /// GP_Post_ARAP, then the seed when BillCodeCreateTime is "2". Validator and BaseUtil are
        /// rebuilt here because SaveCore may not have run on this call.
        /// </summary>
        private void PassCore()
        {
            //验证
            Validator = new ProcessingFeeAddBillDomainValidator(DbContext, ProcessingFeeAddBillEntity);

            //过账验证
            Validator.PassProcessValidation();

            //初始化操作类
            BaseUtil = new BaseDomainService(DbContext);

            // These hold the procedure's output parameters; a negative return code marks a failed
            // posting.
            var result = 0;
            var message = string.Empty;
            try
            {
                var dbParams = new SqlDbParameters();
                // The poster is the current session's EID, not a value taken from the entity.
                dbParams.Add("@Poster", SessionManager.EID);
                dbParams.Add("@intBillNumberID", ProcessingFeeAddBillEntity.BillNumberId);
                dbParams.Add("@intBillType", (int)ProcessingFeeAddBillEntity.BillType);
                dbParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                dbParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // Passing DbContext.Transaction enlists the call in the open transaction, so a
                // later rollback also undoes the posting.
                DbContext.Execute("GP_Post_ARAP", dbParams, DbContext.Transaction, null, CommandType.StoredProcedure);
                result = dbParams.Get<int>("@intReturn");
                message = dbParams.Get<string>("@strMsg");
            }
            catch (Exception exp)
            {
                // Any exception from the call is passed on flagged as a system error, with the
                // original exception attached.
                BillHandleResultException.ThrowError(true, ErrorType.SystemException, exp);
            }
            // A negative code reports the procedure's own message when one was returned, and
            // otherwise a generic text with the code in brackets; for example, -3 gives a message
            // ending in 【-3】.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(message), message);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", result));
            }

            //保存单据种子
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(ProcessingFeeAddBillEntity.BillNumberId, ProcessingFeeAddBillEntity.BillDate,
                ProcessingFeeAddBillEntity.BillType, ProcessingFeeAddBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 单据索引保存
        /// </summary>
        private void BillIndexSave()
        {
            //计算核销 单据明细的核销合计
            decimal completeTotal = 0, ncompleteTotal = 0;
            // The header's settlement totals are the sums over the detail lines; for example,
            // lines with CompleteTotal 30 and 20 give 50. With no details, both totals stay 0.
            foreach (var entity in ProcessingFeeAddBillEntity.Details)
            {
                completeTotal += entity.CompleteTotal;
                ncompleteTotal += entity.NCompleteTotal;
            }

            // A BillNumberId of -1 marks a bill that is not yet stored: it is inserted and
            // receives its number from the procedure. Any other value updates the existing index.
            if (ProcessingFeeAddBillEntity.BillNumberId == -1)
            {
                //新增
                var newBillNumberId = 0;
                try
                {
                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@BillDate", this.ProcessingFeeAddBillEntity.BillDate);
                    dbParams.Add("@BillCode", ProcessingFeeAddBillEntity.BillCode);
                    dbParams.Add("@BillType", ProcessingFeeAddBillEntity.BillType);
                    dbParams.Add("@BID", ProcessingFeeAddBillEntity.BID);
                    dbParams.Add("@DealBID", ProcessingFeeAddBillEntity.DealBID);
                    dbParams.Add("@EID", ProcessingFeeAddBillEntity.EID);
                    dbParams.Add("@DID", ProcessingFeeAddBillEntity.DID);
                    dbParams.Add("@SID", ProcessingFeeAddBillEntity.SID);
                    dbParams.Add("@CID", ProcessingFeeAddBillEntity.CID);
                    dbParams.Add("@Rate", ProcessingFeeAddBillEntity.Rate);
                    dbParams.Add("@Maker", ProcessingFeeAddBillEntity.Maker);
                    dbParams.Add("@TotalMoney", ProcessingFeeAddBillEntity.TotalMoney);
                    dbParams.Add("@NTotalMoney", ProcessingFeeAddBillEntity.NTotalMoney);
                    dbParams.Add("@PreferenceMoney", ProcessingFeeAddBillEntity.PreferenceMoney);
                    dbParams.Add("@NPreferenceMoney", ProcessingFeeAddBillEntity.NPreferenceMoney);
                    dbParams.Add("@Period", ProcessingFeeAddBillEntity.Period);
                    dbParams.Add("@Explain", ProcessingFeeAddBillEntity.Explain);
                    dbParams.Add("@Comment", ProcessingFeeAddBillEntity.Comment);
                    // A new index row is inserted as a draft; posting is done separately through
                    // GP_Post_ARAP.
                    dbParams.Add("@Draft", true);
                    dbParams.Add("@IfAudit", this.ProcessingFeeAddBillEntity.IfAudit);
                    dbParams.Add("@IfYearBill", this.ProcessingFeeAddBillEntity.IfYearBill);
                    dbParams.Add("@IsIni", ProcessingFeeAddBillEntity.IsIni);
                    dbParams.Add("@SettleStyle", ProcessingFeeAddBillEntity.SettleStyle);
                    dbParams.Add("@SettleState", ProcessingFeeAddBillEntity.SettleState);
                    dbParams.Add("@ImportType", ProcessingFeeAddBillEntity.ImportType);
                    dbParams.Add("@ATID", ProcessingFeeAddBillEntity.ATID);
                    dbParams.Add("@ARAPACID", ProcessingFeeAddBillEntity.ARAPACID);
                    dbParams.Add("@ChargeOffBID", this.ProcessingFeeAddBillEntity.ChargeOffBID);
                    dbParams.Add("@ChargeOffType", this.ProcessingFeeAddBillEntity.ChargeOffType);
                    dbParams.Add("@ChargeOffTotal", this.ProcessingFeeAddBillEntity.ChargeOffTotal);
                    dbParams.Add("@NChargeOffTotal", this.ProcessingFeeAddBillEntity.NChargeOffTotal);
                    dbParams.Add("@CompleteTotal", completeTotal);
                    dbParams.Add("@NCompleteTotal", ncompleteTotal);
                    dbParams.Add("@WriteOff", this.ProcessingFeeAddBillEntity.WriteOff);
                    dbParams.Add("@IsCheckAccount", this.ProcessingFeeAddBillEntity.IsCheckAccount);
                    dbParams.Add("@Reconciliation", this.ProcessingFeeAddBillEntity.Reconciliation);
                    dbParams.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    // The generated bill number comes back through the @returnValue output
                    // parameter.
                    DbContext.Execute("Gp_InsertARAPIndex", dbParams, DbContext.Transaction, null, CommandType.StoredProcedure);
                    newBillNumberId = dbParams.Get<int>("@returnValue");
                }
                catch (SqlException exp)
                {
                    this.Logger.Error(exp);
                    // A SqlException with severity class 16 and a non-empty message is passed to
                    // the user with the database text; any other failure is logged and replaced
                    // with a generic message.
                    if (exp.Class == 16 && !string.IsNullOrEmpty(exp.Message))
                    {
                        BillHandleResultException.ThrowError(true, exp.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception exp)
                {
                    this.Logger.Error(exp);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative value is treated as an error code and appended to the message; for
                // example, -2 makes the message end in -2.
                if (newBillNumberId < 0)
                {
                    //异常
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", newBillNumberId));
                }
                //结果赋值
                ProcessingFeeAddBillEntity.BillNumberId = newBillNumberId;
                // This return skips the update block that follows, which is a plain scope rather
                // than an else branch.
                return;
            }
            {
                //更新
                var result = 0;
                var message = string.Empty;
                try
                {
                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@BillNumberId", this.ProcessingFeeAddBillEntity.BillNumberId);
                    dbParams.Add("@BillDate", this.ProcessingFeeAddBillEntity.BillDate);
                    dbParams.Add("@BillCode", ProcessingFeeAddBillEntity.BillCode);
                    dbParams.Add("@BillType", ProcessingFeeAddBillEntity.BillType);
                    dbParams.Add("@BID", ProcessingFeeAddBillEntity.BID);
                    dbParams.Add("@DealBID", ProcessingFeeAddBillEntity.DealBID);
                    dbParams.Add("@EID", ProcessingFeeAddBillEntity.EID);
                    dbParams.Add("@DID", ProcessingFeeAddBillEntity.DID);
                    dbParams.Add("@SID", ProcessingFeeAddBillEntity.SID);
                    dbParams.Add("@CID", ProcessingFeeAddBillEntity.CID);
                    dbParams.Add("@Rate", ProcessingFeeAddBillEntity.Rate);
                    // On update, the reviser is taken from the session, while the insert takes
                    // Maker from the entity.
                    dbParams.Add("@Reviser", SessionManager.EID);
                    dbParams.Add("@TotalMoney", ProcessingFeeAddBillEntity.TotalMoney);
                    dbParams.Add("@NTotalMoney", ProcessingFeeAddBillEntity.NTotalMoney);
                    dbParams.Add("@PreferenceMoney", ProcessingFeeAddBillEntity.PreferenceMoney);
                    dbParams.Add("@NPreferenceMoney", ProcessingFeeAddBillEntity.NPreferenceMoney);
                    dbParams.Add("@Period", ProcessingFeeAddBillEntity.Period);
                    dbParams.Add("@Explain", ProcessingFeeAddBillEntity.Explain);
                    dbParams.Add("@Comment", ProcessingFeeAddBillEntity.Comment);
                    dbParams.Add("@IfAudit", this.ProcessingFeeAddBillEntity.IfAudit);
                    dbParams.Add("@IfYearBill", this.ProcessingFeeAddBillEntity.IfYearBill);
                    dbParams.Add("@IsIni", ProcessingFeeAddBillEntity.IsIni);
                    dbParams.Add("@SettleStyle", ProcessingFeeAddBillEntity.SettleStyle);
                    dbParams.Add("@SettleState", ProcessingFeeAddBillEntity.SettleState);
                    dbParams.Add("@ImportType", ProcessingFeeAddBillEntity.ImportType);
                    dbParams.Add("@ATID", ProcessingFeeAddBillEntity.ATID);
                    dbParams.Add("@ARAPACID", ProcessingFeeAddBillEntity.ARAPACID);
                    dbParams.Add("@ChargeOffBID", this.ProcessingFeeAddBillEntity.ChargeOffBID);
                    dbParams.Add("@ChargeOffType", this.ProcessingFeeAddBillEntity.ChargeOffType);
                    dbParams.Add("@ChargeOffTotal", this.ProcessingFeeAddBillEntity.ChargeOffTotal);
                    dbParams.Add("@NChargeOffTotal", this.ProcessingFeeAddBillEntity.NChargeOffTotal);
                    dbParams.Add("@CompleteTotal", completeTotal);
                    dbParams.Add("@NCompleteTotal", ncompleteTotal);
                    dbParams.Add("@WriteOff", this.ProcessingFeeAddBillEntity.WriteOff);
                    dbParams.Add("@IsCheckAccount", this.ProcessingFeeAddBillEntity.IsCheckAccount);
                    dbParams.Add("@Reconciliation", this.ProcessingFeeAddBillEntity.Reconciliation);
                    dbParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    dbParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    // The update reports its status through @intReturn and @strMsg instead of
                    // returning a new number, and it passes DbContext.Transaction so that it joins
                    // the open transaction.
                    DbContext.Execute("Gp_UpdateARAPIndex", dbParams, DbContext.Transaction, null, CommandType.StoredProcedure);
                    result = dbParams.Get<int>("@intReturn");
                    message = dbParams.Get<string>("@strMsg");
                }
                catch (SqlException exp)
                {
                    this.Logger.Error(exp);
                    if (exp.Class == 16 && !string.IsNullOrEmpty(exp.Message))
                    {
                        BillHandleResultException.ThrowError(true, exp.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception exp)
                {
                    this.Logger.Error(exp);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                // A code of -1 gets a specific message about an invalid or deleted draft; any
                // other negative code gets a generic message with the code appended.
                if (result < 0)
                {
                    //异常
                    BillHandleResultException.ThrowError(result == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", result));
                }
            }
        }

        /// <summary>
        /// 单据明细保存
        /// </summary>
        private void BillDetailDTSave()
        {
            #region 表结构
            // The order of these names sets the column order of the DataTable passed to
            // Gp_InsertAdDebtBillDT as @details.
            var properties = new string[]
            {
                //单据ID
                "BillNumberID",
                //备注
                "Remarks",
                //商品ID
                "BID",
                //红字
                "RedWord",
                //团号
                "TeamNo",
                //结算单位ID
                "SID",
                //计价金额(单据币种)
                "Total",
                //计价金额(本位币)
                "NTotal",
                //核销金额(单据币种)
                "CompleteTotal",
                 //核销金额(本位币)
                 "NCompleteTotal",
                 //期初已核销金额(单据币种)
                "IniCompleteTotal",
                //期初已核销金额(本位币)
                "IniNCompleteTotal",
                //冲销金额(单据币种)
                "ChargeOffTotal",
                //冲销金额(本位币)
                "NChargeOffTotal",
                //显示序号
                "ShowOrder",
                //提前提示天数
                "AlertDay",
                //是否暂停计算
                "IfStopMoney",
                //是否草稿
                "Draft",
                //是否期初
                "IsIni",
                "Billtype"
            };
            #endregion

            // ShowOrder numbers the rows from 1 in the order of Details; for example, three lines
            // get 1, 2 and 3.
            var orderNo = 1;
            //整体表
            var table = new DataTable();
            //加载表结构
            foreach (var property in properties)
            {
                // A column added by name alone is typed as string, so each value assigned below is
                // stored in its string form in the table.
                table.Columns.Add(property);
            }

            //非公共填充
            foreach (var entity in ProcessingFeeAddBillEntity.Details)
            {
                // Each detail line becomes one row. BillNumberID, SID, IsIni and Billtype come
                // from the header, so every row carries the header's values, including the number
                // set by BillIndexSave.
                var row = table.NewRow();
                //单据ID
                row["BillNumberID"] = this.ProcessingFeeAddBillEntity.BillNumberId;
                //备注
                row["Remarks"] = entity.Remarks;
                //商品ID
                row["BID"] = entity.BID;
                //红字
                row["RedWord"] = entity.RedWord;
                //团号
                row["TeamNo"] = entity.TeamNo;
                //结算单位ID
                row["SID"] = this.ProcessingFeeAddBillEntity.SID;
                //计价金额(单据币种)
                row["Total"] = entity.Total;
                //计价金额(本位币)
                row["NTotal"] = entity.NTotal;
                //核销金额(单据币种)
                row["CompleteTotal"] = entity.CompleteTotal;
                //核销金额(本位币)
                row["NCompleteTotal"] = entity.NCompleteTotal;
                //期初已核销金额(单据币种)
                row["IniCompleteTotal"] = entity.IniCompleteTotal;
                //期初已核销金额(本位币)
                row["IniNCompleteTotal"] = entity.IniNCompleteTotal;
                //冲销金额(单据币种)
                row["ChargeOffTotal"] = entity.ChargeOffTotal;
                //冲销金额(本位币)
                row["NChargeOffTotal"] = entity.NChargeOffTotal;
                //显示序号
                row["ShowOrder"] = orderNo++;
                //提前提示天数
                row["AlertDay"] = entity.AlertDay;
                //是否暂停计算
                row["IfStopMoney"] = entity.IfStopMoney;
                //是否草稿
                row["Draft"] = true;
                //是否期初
                row["IsIni"] = this.ProcessingFeeAddBillEntity.IsIni;
                // The enum is stored as its integer value.
                row["Billtype"] = (int)this.ProcessingFeeAddBillEntity.BillType;
                //加载数据
                table.Rows.Add(row);
            }

            try
            {
                var dbParams = new SqlDbParameters();
                dbParams.Add("@details", table);
                // All rows are sent in one call inside the transaction; with no details, an empty
                // table is sent.
                DbContext.Execute("Gp_InsertAdDebtBillDT", dbParams, DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException exp)
            {
                this.Logger.Error(exp);
                // This follows the same rule as the index save: class 16 messages reach the user
                // as raised, and anything else becomes the generic detail failure message.
                if (exp.Class == 16 && !string.IsNullOrEmpty(exp.Message))
                {
                    BillHandleResultException.ThrowError(true, exp.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception exp)
            {
                this.Logger.Error(exp);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }
}
