/*
 * Saves, posts and loads stock bills of the other in/out kind through stored procedures, with an
 * audit-status check and an auditing verification around each write. Save and Pass both first read
 * the bill's current audit status in a short-lived context. They then open one transactional
 * context and store it in the DbContext field so every private helper writes through it. SaveCore
 * validates the bill, inserts or updates the index row through BillIndexSave (which can assign a
 * new bill id), and then writes detail rows, serials, annexes, bank accounts and custom columns
 * keyed on that id. Pass can re-save, verify and update the status, then posts through PassCore
 * inside the same transaction, while LoadBill reads a draft header with its detail lines.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain
{
    /// <summary>
    /// 其他出入库领域服务
    /// </summary>
    /// <seealso cref="TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain.IOtherInBillDomainService" />
    /// <seealso cref="Galbenia.Dependency.ITransientDependency" />
    public class OtherInBillDomainService : IOtherInBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 获取或设置数据库上下文
        /// </summary>
        /// <value>
        /// The database context.
        /// </value>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 获取或设置其他出入库领域对象
        /// </summary>
        /// <value>
        /// 其他出入库领域对象.
        /// </value>
        protected OtherInBillEntity otherInBillEntity { get; set; }

        /// <summary>
        /// 获取或设置数据库工厂
        /// </summary>
        /// <value>
        /// The database context facotry.
        /// </value>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 获取或设置基础服务
        /// </summary>
        /// <value>
        /// The base util.
        /// </value>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 获取或设置验证器接口
        /// </summary>
        /// <value>
        /// 领域对象验证器接口.
        /// </value>
        protected IOtherInBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 获取或设置日志记录器.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Initializes a new instance of the <see cref="OtherInBillDomainService" /> class.
        /// </summary>
        /// <param name="dbContextFacotry">IDbContextFactory.</param>
        public OtherInBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is supplied here. DbContext, otherInBillEntity, BaseUtil and
            // Validator are assigned during Save or Pass and read by the private helpers, so two
            // calls running on one instance at the same time would overwrite each other's state.
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存草稿单据.
        /// </summary>
        /// <param name="entity">草稿实体.</param>
        /// <returns>
        /// 保存面板对象.
        /// </returns>
        public TelriDor.Web.Core.Billings.BillHandleResult Save(OtherInBillEntity entity)
        {
            #region update

            // A null entity throws before any context is opened, so no status query or write
            // happens.
            if (entity == null) throw new NullReferenceException("OtherInBillEntity");
            // The bill is kept in the field because SaveCore, BillIndexSave and BillDetailDTSave
            // read it from there rather than from a parameter. BillIndexSave also writes a new id
            // back into this same object, which is the caller's instance.
            otherInBillEntity = entity;
            var auditing = IocInstance.Resolve<IBillAuditingProvider>();
            // The status check uses its own context, which is disposed before the transactional
            // save starts, so the early returns below leave nothing open and nothing written.
            using (var resultItem = DbContextFacotry.Create())
            {
                var queryParams = new QueryBillStatusDto
                {
                    BillnumberID = otherInBillEntity.BillNumberId,
                    BillType     = otherInBillEntity.BillType
                };
                // The stored audit status replaces the entity's IfAudit, and BillIndexSave later
                // sends that value as @IfAudit, so any IfAudit value the client posted is not what
                // gets written.
                var state = auditing.QueryBillStatus(resultItem, queryParams);
                otherInBillEntity.IfAudit = state;
                // A rejected or reverse-audited bill is saved back as None (for example, state
                // AuditingRejected gives IfAudit None), so it re-enters the flow as an unaudited
                // draft. The local state still holds the queried value for the checks that follow.
                if (state == IfAuditStatus.AuditingRejected || state == IfAuditStatus.ReverseAudit)
                {
                    otherInBillEntity.IfAudit = IfAuditStatus.None;
                }

                // Bills whose audit is passed or in billing are refused with an error result
                // before anything has been written.
                if (state == IfAuditStatus.AuditingPassed || state == IfAuditStatus.AuditingBilling)
                {
                    return new TelriDor.Web.Core.Billings.BillHandleResult
                    {
                        BillNumberid = otherInBillEntity.BillNumberId,
                        Type         = TelriDor.Web.Core.Billings.MsgType.Error,
                        Message      = $"编号为：{otherInBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }

                // Save also refuses a fully audited bill, whereas Pass lets one through and only
                // skips verification for it.
                if (state == IfAuditStatus.Audited)
                {
                    return new TelriDor.Web.Core.Billings.BillHandleResult
                    {
                        BillNumberid = otherInBillEntity.BillNumberId,
                        Type         = TelriDor.Web.Core.Billings.MsgType.Error,
                        Message      = $"编号为：{otherInBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                    };
                }
            }

            // The new context is also stored in the DbContext field, so SaveCore, the validator
            // and BaseDomainService all work inside this one transaction. The using disposes it
            // when the block ends.
            using (var result = this.DbContext = this.DbContextFacotry.Create())
            {
                this.DbContext.BeginTransaction();
                try
                {
                    this.SaveCore();
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Business errors raised by the helpers through BillHandleResultException roll
                    // back every write made in SaveCore and reach the caller as a returned result,
                    // not as an exception.
                    this.DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Any other exception also rolls back and is then rethrown unchanged.
                    this.DbContext.Rollback();
                    throw;
                }
            }


            // Verification runs after the commit, so the draft stays stored whatever Verify
            // returns. The two maps convert the header and its detail lines into the auditing
            // parameter shapes, and the entity already carries any id that BillIndexSave assigned.
            var config = new MapperConfiguration(configExpression =>
                         {
                             configExpression.CreateMap<OtherInBillEntity, AuditingReasonParams>();
                             configExpression.CreateMap<OtherInBillDetailEntity, AuditingReasonDetailsParams>();
                         });
            var      mapper     = config.CreateMapper();
            var      queryParam = mapper.Map<AuditingReasonParams>(otherInBillEntity);
            var verifyResult    = auditing.Verify(queryParam);
            // NotExceeded returns an error result whose message is the auditing message, with
            // State set to Error.
            if (verifyResult.Result(AuditingResult.NotExceeded))
            {
                return new TelriDor.Web.Core.Billings.BillHandleResult
                {
                    BillNumberid = otherInBillEntity.BillNumberId,
                    State        = TelriDor.Web.Core.Billings.BillHandleState.Error,
                    Type         = TelriDor.Web.Core.Billings.MsgType.Error,
                    Message      = verifyResult.Msg
                };
            }

            // ExceededNotLock reports success as a warning with State 0. The auditing message goes
            // into MetaData, and the bill's audit status is left as it was saved.
            if (verifyResult.Result(AuditingResult.ExceededNotLock))
            {
                return new TelriDor.Web.Core.Billings.BillHandleResult
                {
                    BillNumberid = otherInBillEntity.BillNumberId,
                    State        = 0,
                    Type         = TelriDor.Web.Core.Billings.MsgType.Warm,
                    MetaData     = verifyResult.Msg,
                    Message      = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }

            // For ExceededAndLock or NotNeedVerify, the audit status is moved to AuditingBilling
            // through a fresh context, separate from the transaction already committed. Any other
            // Verify result skips this update and falls through to the plain success result.
            if (verifyResult.Result(AuditingResult.ExceededAndLock) ||
                verifyResult.Result(AuditingResult.NotNeedVerify))
            {
                using (var result = this.DbContextFacotry.Create())
                {
                    var parameter = new BillAuditUpdateDto
                    {
                        BillnumberID = otherInBillEntity.BillNumberId,
                        BillType     = otherInBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.AuditingBilling
                    };
                    auditing.UpdateBillIfAudit(result, parameter);
                }
            }

            // entity and otherInBillEntity are the same object here, so the message and the
            // returned id both reflect what was saved.
            return new TelriDor.Web.Core.Billings.BillHandleResult()
            {
                BillNumberid = otherInBillEntity.BillNumberId,
                Type         = TelriDor.Web.Core.Billings.MsgType.Information,
                Message      = $"编号为：{entity.BillCode}的单据保存成功！",
            };

            #endregion
        }

        /// <summary>
        /// 过账.
        /// </summary>
        /// <param name="entity">其他出入库实体.</param>
        /// <returns>
        /// 保存面板对象.
        /// </returns>
        public TelriDor.Web.Core.Billings.BillHandleResult Pass(OtherInBillEntity entity)
        {
            // A null entity throws before any status query or write.
            if (entity == null) throw new NullReferenceException("entity");
            otherInBillEntity = entity;
            // state starts at None and keeps the queried status after the first using block,
            // because the transactional part below branches on it.
            var state     = IfAuditStatus.None;
            var auditing  = IocInstance.Resolve<IBillAuditingProvider>();
            // As in Save, the status is read in a short-lived context. Unlike Save, an Audited
            // bill is not refused here.
            using (var resultItem = this.DbContextFacotry.Create())
            {
                var queryParams = new QueryBillStatusDto
                {
                    BillnumberID = otherInBillEntity.BillNumberId,
                    BillType     = otherInBillEntity.BillType
                };
                state = auditing.QueryBillStatus(resultItem, queryParams);
                otherInBillEntity.IfAudit = state;
                // As in Save, a rejected or reverse-audited bill is carried on as None, which is
                // the IfAudit value a re-save would write.
                if (state == IfAuditStatus.AuditingRejected || state == IfAuditStatus.ReverseAudit)
                {
                    otherInBillEntity.IfAudit = IfAuditStatus.None;
                }

                if (state == IfAuditStatus.AuditingPassed || state == IfAuditStatus.AuditingBilling)
                {
                    return new TelriDor.Web.Core.Billings.BillHandleResult
                    {
                        BillNumberid = otherInBillEntity.BillNumberId,
                        Type         = TelriDor.Web.Core.Billings.MsgType.Error,
                        Message      = $"编号为：{otherInBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }
            // Re-saving, verification, the status update and posting all share this one context
            // and transaction, so a failure at any step rolls all of them back.
            using (var result = DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    // The draft is re-saved first only when one of these LimitSetting flags is on.
                    // Otherwise posting works on the rows already stored.
                    if (LimitSetting.LIMIT_OTHERIN_BILL || LimitSetting.LIMIT_OTHERIN_MODIFY)
                    {
                        this.SaveCore();
                    }

                    // An Audited bill skips verification and the status update and goes straight
                    // to PassCore. Any other status must get through Verify first.
                    if (state != IfAuditStatus.Audited)
                    {
                        var config = new MapperConfiguration(configExpression =>
                            {
                                configExpression.CreateMap<OtherInBillEntity, AuditingReasonParams>();
                                configExpression.CreateMap<OtherInBillDetailEntity, AuditingReasonDetailsParams>();
                            }
                        );
                        var mapper     = config.CreateMapper();
                        var queryParam = mapper.Map<AuditingReasonParams>(otherInBillEntity);
                        var verifyResult = auditing.Verify(queryParam);
                        // NotExceeded is thrown as a BillHandleResultException, so the catch below
                        // rolls back any re-save and returns this error result.
                        if (verifyResult.Result(AuditingResult.NotExceeded))
                        {
                            throw new BillHandleResultException(new TelriDor.Web.Core.Billings.BillHandleResult
                            {
                                BillNumberid = otherInBillEntity.BillNumberId,
                                Message      = verifyResult.Msg,
                                Type         = TelriDor.Web.Core.Billings.MsgType.Error
                            });
                        }

                        if (verifyResult.Result(AuditingResult.ExceededNotLock))
                        {
                            // ExceededNotLock commits what has been saved so far and returns a
                            // warning without calling PassCore, so the bill is not posted. Leaving
                            // through return disposes the context via the using.
                            DbContext.Commit();
                            return new TelriDor.Web.Core.Billings.BillHandleResult
                            {
                                BillNumberid = otherInBillEntity.BillNumberId,
                                State        = 0,
                                Type         = TelriDor.Web.Core.Billings.MsgType.Warm,
                                MetaData     = verifyResult.Msg,
                                Message      = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }

                        // Any Verify result other than NotExceeded and ExceededNotLock reaches
                        // this update to AuditingBilling.
                        var parameter = new BillAuditUpdateDto
                        {
                            BillnumberID = otherInBillEntity.BillNumberId,
                            BillType     = otherInBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.AuditingBilling
                        };
                        // The update runs on this.DbContext, unlike the separate context used in
                        // Save, so it commits or rolls back together with the posting.
                        auditing.UpdateBillIfAudit(this.DbContext, parameter);
                    }
                    // Posting runs last and only after validation and the status update, and the
                    // single Commit below makes every step of Pass permanent at once.
                    this.PassCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A BillHandleResultException from any step, including PassCore, undoes the
                    // whole transaction and is returned as the result.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Other exceptions roll back too and are rethrown unchanged.
                    DbContext.Rollback();
                    throw;
                }
            }

            // Reached only when PassCore ran and the commit succeeded.
            return new TelriDor.Web.Core.Billings.BillHandleResult
            {
                BillNumberid = otherInBillEntity.BillNumberId,
                Type         = TelriDor.Web.Core.Billings.MsgType.Information,
                Message      = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }

        /// <summary>
        /// 根据单据类型和单据ID获取对象Entity
        /// </summary>
        /// <param name="billNumberID">单据ID</param>
        /// <param name="billType">单据类型</param>
        /// <returns>单据实体</returns>
        public OtherInBillOutputEntity LoadBill(long billNumberID, int billType)
        {
            // This instance is replaced by the query result. When no index row is found, the
            // method throws MessageException rather than returning an empty object.
            var entity = new OtherInBillOutputEntity();
            using (var result = DbContextFacotry.Create())
            {
                // The header query filters by billNumberID only, while the detail query below
                // filters by both id and billType.
                entity = result.Query<OtherInBillOutputEntity>("[Web_Stat_StockBillIndexDraftQuery]", new { billNumberID }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (entity == null)
                {
                    throw new MessageException("单据不存在");
                }
                var detail = result.Query<OtherInBillDetailOutputEntity>("[Web_Stat_OtherInOutBillDetailDraftQuery]", new { billNumberID, billType }, null, true, null, CommandType.StoredProcedure).ToList();
                // The details are materialised with ToList inside the using block, before the
                // context is disposed.
                entity.Details = detail;
            }
            return entity;
        }

        #region 私有方法

        /// <summary>
        /// 保存
        /// </summary>
        private void SaveCore()
        {
            // BaseUtil and Validator are rebuilt on each call around the current transactional
            // DbContext, so their reads and writes join the caller's transaction.
            this.BaseUtil = new BaseDomainService(this.DbContext);
            this.Validator = new OtherInBillDomainValidator(this.DbContext, this.otherInBillEntity);
            // Validation runs before any write. BillIndexSave must come next, because for a new
            // bill it replaces BillNumberId -1 with the database id that the details, annexes,
            // bank accounts, order handling and custom columns below are all keyed on.
            this.Validator.ProcessValidation();
            this.BillIndexSave();
            this.BillDetailDTSave();
            //保存附件
            this.BaseUtil.SaveAnnex(this.otherInBillEntity.BillType, this.otherInBillEntity.FileIDList, this.otherInBillEntity.BillNumberId);
            //保存多银行帐号
            this.BaseUtil.SaveMultAtype(this.otherInBillEntity.MultAType, this.otherInBillEntity.BillNumberId, otherInBillEntity.BillType);
            //处理订单（草稿）保存或作废
            this.BaseUtil.BillDealQTY(false, this.otherInBillEntity.BillNumberId, this.otherInBillEntity.BillType);
            //保存自定义栏目
            this.BaseUtil.CustomColumnsSave(this.otherInBillEntity.BillNumberId, (int) this.otherInBillEntity.BillType, this.otherInBillEntity.UserDefineIndex, this.otherInBillEntity.UserDefineDetail);
            // The bill-code seed is saved here only when BillCodeCreateTime is "0". PassCore saves
            // it when the setting is "2", and any other value saves it in neither place.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(otherInBillEntity.BillNumberId, otherInBillEntity.BillDate, otherInBillEntity.BillType, otherInBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 审核通过的相关业务处理
        /// </summary>
        private void PassCore()
        {
            // Posting has its own validation, PassProcessValidation, which is separate from the
            // ProcessValidation used by SaveCore.
            Validator = new OtherInBillDomainValidator(this.DbContext, this.otherInBillEntity);
            Validator.PassProcessValidation();
            // BaseUtil is rebuilt here because SaveCore may not have run during this Pass.
            BaseUtil = new BaseDomainService(this.DbContext);

            #region 草稿过账相关存储过程

            // returnValue starts at 0, so only a negative code read back from GP_Post_Stock counts
            // as failure.
            var returnValue = 0;
            var errormsg    = string.Empty;
            try
            {
                // Poster is the session's EID, not the bill's EID. The procedure reports its
                // outcome only through the two output parameters read back after Execute.
                var param = new SqlDbParameters();
                param.Add("@Poster",           SessionManager.EID);
                param.Add("@intBillNumberID",  this.otherInBillEntity.BillNumberId);
                param.Add("@intBillType",      (int) this.otherInBillEntity.BillType);
                param.Add("@intReturn",        0, DbType.Int32, ParameterDirection.Output);
                param.Add("@strMsg",           string.Empty, DbType.String, ParameterDirection.Output);
                // Passing DbContext.Transaction makes the posting part of the transaction opened
                // in Pass.
                DbContext.Execute("GP_Post_Stock", param, DbContext.Transaction, null, CommandType.StoredProcedure);
                returnValue = param.Get<int>("@intReturn");
                errormsg    = param.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the call is wrapped as a system BillHandleResultException,
                // which Pass catches, rolls back and returns as a result.
                BillHandleResultException.ThrowError(true, ErrorType.System, ex);
            }
            if (returnValue < 0)
            {
                // The procedure's own @strMsg is used when it is non-empty. Otherwise the next
                // line reports a generic failure with the code; for example, returnValue -2 with
                // an empty @strMsg gives a message ending in 【-2】.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(errormsg), errormsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{returnValue}】");
            }

            // This is the setting value under which the seed is saved at posting, matching the "0"
            // check in SaveCore.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(
                                  otherInBillEntity.BillNumberId,
                                  otherInBillEntity.BillDate.ToString(),
                                  otherInBillEntity.BillType,
                                  otherInBillEntity.BillCode);
            }

            #endregion
        }
        /// <summary>
        /// 索引表保存
        /// </summary>
        private void BillIndexSave()
        {
            // BillNumberId -1 marks a bill that is not yet in the index, so a row is inserted. Any
            // other id updates the existing index row.
            if (this.otherInBillEntity.BillNumberId == -1)
            {
                var returnValue = 0;
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BillDate",        this.otherInBillEntity.BillDate);
                    param.Add("@BillCode",        this.otherInBillEntity.BillCode);
                    param.Add("@BillType",        this.otherInBillEntity.BillType);
                    param.Add("@BID",             this.otherInBillEntity.BID);
                    param.Add("@DealBID",         this.otherInBillEntity.DealBID);
                    param.Add("@EID",             this.otherInBillEntity.EID);
                    param.Add("@KInID",           this.otherInBillEntity.KInID);
                    param.Add("@KOutID",          this.otherInBillEntity.KOutID);
                    param.Add("@DID",             this.otherInBillEntity.DID);
                    param.Add("@SID",             this.otherInBillEntity.SID);
                    param.Add("@Maker",           this.otherInBillEntity.Maker);
                    param.Add("@TotalMoney",      this.otherInBillEntity.TotalMoney);
                    param.Add("@TotalQty",        this.otherInBillEntity.TotalQty);
                    param.Add("@Period",          this.otherInBillEntity.Period);
                    param.Add("@Explain",         this.otherInBillEntity.Explain);
                    param.Add("@Comment",         this.otherInBillEntity.Comment);
                    // The insert always writes the row as a draft and sends @Maker, while the
                    // update branch sends @Reviser and no @Draft.
                    param.Add("@Draft",           true);
                    param.Add("@IfAudit",         this.otherInBillEntity.IfAudit);
                    param.Add("@OtherInOutType",  this.otherInBillEntity.OtherInOutType);
                    param.Add("@ImportType",      this.otherInBillEntity.ImportType);
                    param.Add("@ATID",            this.otherInBillEntity.ATID);
                    param.Add("@ARAPACID",     otherInBillEntity.ARAPACID);
                    param.Add("@IfCargo",         this.otherInBillEntity.IfCargo);
                    // The insert returns only the numeric @returnValue, with no message output.
                    param.Add("@returnValue",     0, DbType.Int32, ParameterDirection.Output);
                    DbContext.Execute("Gp_InsertStockIndex", param, DbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = param.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // A SqlException of severity class 16 with a message carries text raised by
                    // the procedure, which is passed to the user as it is. Other SQL errors and
                    // other exceptions are logged and replaced by a generic message.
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

                // Only a negative value is treated as failure. Any other value is taken as the new
                // bill id.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {returnValue}");
                }

                // The new id is written into the shared entity. BillDetailDTSave, the later
                // SaveCore steps and the results from Save and Pass all use it, so for example an
                // entity that came in as -1 leaves carrying the returned id, such as 1050.
                this.otherInBillEntity.BillNumberId = returnValue;
            }
            else
            {
                var returnValue = 0;
                var errormsg    = string.Empty;
                try
                {
                    // The update identifies the row by the existing BillNumberId and, unlike the
                    // insert, also reads a message output.
                    var param = new SqlDbParameters();
                    param.Add("@BillNumberId",    this.otherInBillEntity.BillNumberId);
                    param.Add("@BillDate",        this.otherInBillEntity.BillDate);
                    param.Add("@BillCode",        this.otherInBillEntity.BillCode);
                    param.Add("@BillType",        this.otherInBillEntity.BillType);
                    param.Add("@EID",             this.otherInBillEntity.EID);
                    param.Add("@BID",             this.otherInBillEntity.BID);
                    param.Add("@DealBID",         this.otherInBillEntity.DealBID);
                    param.Add("@KInID",           this.otherInBillEntity.KInID);
                    param.Add("@KOutID",          this.otherInBillEntity.KOutID);
                    param.Add("@DID",             this.otherInBillEntity.DID);
                    param.Add("@SID",             this.otherInBillEntity.SID);
                    param.Add("@Reviser",         this.otherInBillEntity.Reviser);
                    param.Add("@TotalMoney",      this.otherInBillEntity.TotalMoney);
                    param.Add("@TotalQty",        this.otherInBillEntity.TotalQty);
                    param.Add("@Period",          this.otherInBillEntity.Period);
                    param.Add("@Explain",         this.otherInBillEntity.Explain);
                    param.Add("@Comment",         this.otherInBillEntity.Comment);
                    param.Add("@IfAudit",         this.otherInBillEntity.IfAudit);
                    param.Add("@OtherInOutType",  this.otherInBillEntity.OtherInOutType);
                    param.Add("@ImportType",      this.otherInBillEntity.ImportType);
                    param.Add("@ATID",            this.otherInBillEntity.ATID);
                    param.Add("@ARAPACID",     otherInBillEntity.ARAPACID);
                    param.Add("@IfCargo",         this.otherInBillEntity.IfCargo);
                    param.Add("@intReturn",       0, DbType.Int32, ParameterDirection.Output);
                    param.Add("@strMsg",          string.Empty, DbType.String, ParameterDirection.Output);
                    DbContext.Execute("Gp_UpdateStockIndex", param, DbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = param.Get<int>("@intReturn");
                    errormsg    = param.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    // Error handling matches the insert branch: procedure messages of class 16
                    // pass through, and everything else becomes a generic update-failure message
                    // after logging.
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

                if (returnValue < 0)
                {
                    // -1 is reported as an invalid or deleted draft. The next line covers any
                    // other negative value with a generic message that includes the code; for
                    // example, -3 gives a message ending in -3.
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {returnValue}");
                }
            }
        }

        /// <summary>
        /// 单据子表保存
        /// </summary>
        private void BillDetailDTSave()
        {
            // The order of these names sets the column order of the table sent as @details.
            // Columns are added by name only, so each is a string column and every value assigned
            // below is stored in its string form.
            var columns = new[] {
                                "BillNumberID",     "BillType",         "PID",              "KID",              "Remarks",          "InputCostPrice",   "GoodsCostOrder",
                                "GoodsNumber",      "ProduceDate",      "ValidDate",        "GoodsCostPrice",   "IsInputCostPrice", "RedWord",          "SID",              "Qty",
                                "Price",            "Total",            "IsBaseUnitID",     "UID",              "MUID",             "MQty",             "MUnitRate",
                                "MUnitMsg",         "MPrice",           "FloatUID",         "FloatUnitRate",    "FloatUnitMsg",     "FloatQty",         "CargoID",          "ItemID",
                                "ShowOrder",        "Draft",            "IsIni"};
            // index numbers the detail lines from 1 and serves both as the serial grouping number
            // and as ShowOrder.
            var index   = 1;
            var details = new DataTable();
            // Serials from every line are collected into one list and sent as a single table
            // beside the details.
            var serials = new List<SerialEntity>();
            foreach (var t in columns)
            {
                details.Columns.Add(t);
            }

            // One row is built per detail line, so a bill with no details sends an empty table.
            foreach (var item in this.otherInBillEntity.Details)
            {
                // Serials are appended with the current index before ShowOrder increments it, so a
                // line's serials and its ShowOrder carry the same number. BillNumberId is already
                // the id set by BillIndexSave.
                BaseUtil.AppendSerialToTable(serials, item.Serial, item.Remarks1, item.Remarks2, this.otherInBillEntity.BillNumberId, index);
                var newrow = details.NewRow();
                newrow["BillNumberID"]     = this.otherInBillEntity.BillNumberId;
                newrow["BillType"]         = (int) this.otherInBillEntity.BillType;
                newrow["PID"]              = item.PID;
                newrow["KID"]              = item.KID;
                newrow["Remarks"]          = item.Remarks;
                newrow["InputCostPrice"]   = item.InputCostPrice;
                newrow["GoodsCostOrder"]   = item.GoodsCostOrder;
                newrow["GoodsNumber"]      = item.GoodsNumber;
                newrow["ProduceDate"]      = item.ProduceDate;
                newrow["ValidDate"]        = item.ValidDate;
                // && binds tighter than ||, so the price is copied when Costing is 3, or when
                // Costing is 4 and the line's CostingMethod is 3. For example, Costing 4 with
                // CostingMethod 1 writes -1.
                newrow["GoodsCostPrice"]   = UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 4 && item.CostingMethod == 3
                                                 ? item.Price
                                                 : -1;
                newrow["IsInputCostPrice"] = item.IsInputCostPrice;
                newrow["RedWord"]          = item.RedWord;
                // SID is taken from the bill header, not from the detail line, so every row gets
                // the same value.
                newrow["SID"]              = this.otherInBillEntity.SID;
                newrow["Qty"]              = item.Qty;
                newrow["Price"]            = item.Price;
                newrow["Total"]            = item.Total;
                // This is 1 when the line's MUID equals its UID (for example, both 7 gives 1) and
                // 0 otherwise.
                newrow["IsBaseUnitID"]     = item.MUID == item.UID ? 1 : 0;
                newrow["UID"]              = item.UID;
                newrow["MUID"]             = item.MUID;
                newrow["MQty"]             = item.MQty;
                newrow["MUnitRate"]        = item.MUnitRate;
                newrow["MUnitMsg"]         = item.MUnitMsg;
                newrow["MPrice"]           = item.MPrice;
                newrow["FloatUID"]         = item.FloatUID;
                newrow["FloatUnitRate"]    = item.FloatUnitRate;
                newrow["FloatUnitMsg"]     = item.FloatUnitMsg;
                newrow["FloatQty"]         = item.FloatQty;
                newrow["CargoID"]          = item.CargoID;
                newrow["ItemID"]           = item.ItemID;
                // Post-increment gives rows ShowOrder 1, 2, 3 in the order of Details and advances
                // index for the next line's serials.
                newrow["ShowOrder"]        = index++;
                // Detail rows are always written as drafts, matching the index insert.
                newrow["Draft"]            = true;
                newrow["IsIni"]            = item.IsIni;
                details.Rows.Add(newrow);
            }

            try
            {
                var param = new SqlDbParameters();
                param.Add("@details", details);
                param.Add("@Serials", serials.ToDataTable());
                // Details and serials go to Gp_InsertOtherInOutBillDT in one call on the open
                // transaction, so either both are written or the caller rolls both back.
                DbContext.Execute("Gp_InsertOtherInOutBillDT", param, DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // As in BillIndexSave, class 16 messages from the procedure are shown as they are.
                // Other SQL errors and any other exception are logged and reported with a generic
                // detail-creation message.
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
