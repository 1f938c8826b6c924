/*
 * Saves, posts and loads other-out stock bills through stored procedures, and coordinates each
 * step with a bill auditing provider. Save and Pass first read the bill's current audit status on
 * a short-lived context and stop early for bills that are under audit. They then open a second
 * context with a transaction, in which SaveCore writes the header, detail rows, serials,
 * attachments and custom columns, and PassCore calls the posting procedure. The entity, the
 * transaction-bearing DbContext, BaseUtil and Validator are held in instance properties that the
 * private helpers read, so the helpers only work while a public call has set them. Helpers report
 * failures through BillHandleResultException.ThrowError. A BillHandleResultException caught in
 * Save or Pass rolls back and is returned as its HandleResult, while any other exception rolls
 * back and is rethrown.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain
{
    /// <summary>
    /// Save, Pass and LoadBill are the entry points. The protected properties below hold per-call
    /// state that Save and Pass overwrite at their start, and SaveCore, PassCore, BillIndexSave and
    /// BillDetailDTSave depend on that state.
    /// </summary>
    public class OtherOutBillDomainService : IOtherOutBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 数据库访问上下文
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 其他出入库单实体
        /// </summary>
        protected OtherOutBillEntity otherOutBillEntity { get; set; }

        /// <summary>
        /// 数据访问上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 其他单据帮助工具类对象
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 实体验证对象
        /// </summary>
        protected IOtherOutBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Defaults to the container's shared log. It receives the SQL and general exceptions
        /// caught while writing the bill index and details, before they are converted to bill
        /// errors.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log; 

        /// <summary>
        /// 初始化一个<see cref="OtherOutBillDomainService"/>类型的实例
        /// </summary>
        /// <param name="dbContextFacotry">数据访问上下文工厂</param>
        public OtherOutBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is injected. Every database context used by this service is created
            // from it with the same argument.
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity">其他出入库单实体</param>
        public BillHandleResult Save(OtherOutBillEntity entity)
        {
            // A null entity is rejected with NullReferenceException rather than
            // ArgumentNullException, so callers that catch by type must expect that type.
            if (entity == null)
                throw new NullReferenceException("entity");

            // Stored on the instance so SaveCore and the index and detail writers can read it.
            // BillIndexSave may also replace its BillNumberId.
            this.otherOutBillEntity = entity;
            var auditService = IocInstance.Resolve<IBillAuditingProvider>("");
            // The status query runs on its own context, which is disposed before the transactional
            // context opens. A blocked bill therefore returns without any transaction being
            // started.
            using (var dc = DbContextFacotry.Create(""))
            {
                var auditParam = new QueryBillStatusDto
                {
                    BillnumberID = otherOutBillEntity.BillNumberId,
                    BillType = otherOutBillEntity.BillType
                };
                var status = auditService.QueryBillStatus(dc, auditParam);

                // The queried status becomes the IfAudit value that BillIndexSave writes. A
                // rejected or review-rejected bill is written back as Draft, so editing it
                // restarts the audit cycle.
                otherOutBillEntity.IfAudit = status;

                if (status == IfAuditStatus.ReviewReject || status == IfAuditStatus.Reject)
                {
                    otherOutBillEntity.IfAudit = IfAuditStatus.Draft;
                }

                // Bills in the middle of auditing or cancel-auditing cannot be saved. For a new
                // bill, BillNumberId is still -1 at this point, so the provider is queried with
                // -1.
                if (status == IfAuditStatus.Auditing || status == IfAuditStatus.CancleAuditing)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = otherOutBillEntity.BillNumberId,
                        Type = MsgType.Exception,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", otherOutBillEntity.BillCode)
                    };
                }

                // Save refuses already approved bills, whereas Pass accepts them and only skips
                // re-verification.
                if (status == IfAuditStatus.Pass)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = otherOutBillEntity.BillNumberId,
                        Type = MsgType.Exception,
                        Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", otherOutBillEntity.BillCode)
                    };
                }
            }
            // Assigning the property here is what lets SaveCore and its helpers reach the open
            // transaction through DbContext. The context is disposed at the end of this block, so
            // those helpers must only run inside it.
            using (DbContext = DbContextFacotry.Create(""))
            {
                DbContext.BeginTransaction();

                try
                {
                    SaveCore();

                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    DbContext.Rollback();

                    // The rollback undoes every write SaveCore made, including a freshly inserted
                    // index row. The returned result then carries the message the helper raised.
                    return ex.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();

                    throw;
                }
            }

            // Built after the transaction has committed, so a new bill is mapped with the id
            // assigned by BillIndexSave rather than -1. The header and detail entities map onto
            // the audit parameter types.
            var mapper = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<OtherOutBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<OtherOutBillDetailEntity, AuditingReasonDetailsParams>();
            }
            ).CreateMapper();

            //审核
            var auditReasonParams = mapper.Map<AuditingReasonParams>(otherOutBillEntity);
            var result = auditService.Verify(auditReasonParams);

            // The save has already been committed at this point. An Unknown verification result
            // therefore reports an exception while the saved draft stays in the database.
            if (result.Result(AuditingResult.Unknown))
            {
                return new BillHandleResult
                {
                    BillNumberid = otherOutBillEntity.BillNumberId,
                    State = BillHandleState.UnKnow,
                    Type = MsgType.Exception,
                    Message = result.Msg
                };
            }

            // When the bill needs auditing, the save counts as successful. The provider's message
            // is passed back in MetaData with a Verify type so the caller can start the audit
            // step.
            if (result.Result(AuditingResult.NeedAudit))
            {
                return new BillHandleResult
                {
                    BillNumberid = otherOutBillEntity.BillNumberId,
                    State = BillHandleState.NoExpection,
                    Type = MsgType.Verify,
                    MetaData = result.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                };
            }

            // For ReviewRejected or Pass results, the stored audit status is set to ReviewReject
            // on a new context outside the committed save transaction. Any other result falls
            // through to the plain success message.
            if (result.Result(AuditingResult.ReviewRejected) || result.Result(AuditingResult.Pass))
            {
                using (var dc = DbContextFacotry.Create(""))
                {
                    var auditUpdate = new BillAuditUpdateDto
                    {
                        BillnumberID = otherOutBillEntity.BillNumberId,
                        BillType = otherOutBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.ReviewReject
                    };
                    auditService.UpdateBillIfAudit(dc, auditUpdate);
                }
            }

            return new BillHandleResult
            {
                BillNumberid = otherOutBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="entity">其他出入库单实体</param>
        public BillHandleResult Pass(OtherOutBillEntity entity)
        {
            if (entity == null)
                throw new NullReferenceException("entity");

            // Pass repeats Save's status lookup. The difference is that an approved bill is
            // allowed through, and only Auditing and CancleAuditing stop it here.
            this.otherOutBillEntity = entity;

            IfAuditStatus status = IfAuditStatus.Draft;
            var auditService = IocInstance.Resolve<IBillAuditingProvider>("");
            using (var dc = DbContextFacotry.Create(""))
            {
                var auditParam = new QueryBillStatusDto
                {
                    BillnumberID = otherOutBillEntity.BillNumberId,
                    BillType = otherOutBillEntity.BillType
                };
                status = auditService.QueryBillStatus(dc, auditParam);

                otherOutBillEntity.IfAudit = status;

                if (status == IfAuditStatus.ReviewReject || status == IfAuditStatus.Reject)
                {
                    otherOutBillEntity.IfAudit = IfAuditStatus.Draft;
                }

                if (status == IfAuditStatus.Auditing || status == IfAuditStatus.CancleAuditing)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = otherOutBillEntity.BillNumberId,
                        Type = MsgType.Exception,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", otherOutBillEntity.BillCode)
                    };
                }
            }

            using (DbContext = DbContextFacotry.Create(""))
            {
                DbContext.BeginTransaction();

                try
                {
                    // The bill is re-saved in the posting transaction only when one of these two
                    // settings is on. Otherwise posting uses the index and details already stored
                    // for the bill.
                    if (LimitSetting.LIMIT_OTHEROUT_BILL || LimitSetting.LIMIT_OTHEROUT_MODIFY)
                    {
                        SaveCore();
                    }

                    //审核流程
                    if (status != IfAuditStatus.Pass)
                    {
                        var mapper = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<OtherOutBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<OtherOutBillDetailEntity, AuditingReasonDetailsParams>();
                        }
                        ).CreateMapper();

                        //审核
                        var auditReasonParams = mapper.Map<AuditingReasonParams>(otherOutBillEntity);
                        var result = auditService.Verify(auditReasonParams);
                        if (result.Result(AuditingResult.Unknown))
                        {
                            // Thrown rather than returned so that the catch below rolls back the
                            // whole transaction, including any SaveCore writes.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = otherOutBillEntity.BillNumberId,
                                Message = result.Msg,
                                Type = MsgType.Exception
                            });
                        }

                        if (result.Result(AuditingResult.NeedAudit))
                        {
                            // Commits whatever SaveCore wrote and returns without posting. The
                            // bill is left saved and waiting for audit, and the using block still
                            // disposes the context.
                            DbContext.Commit();

                            return new BillHandleResult
                            {
                                BillNumberid = otherOutBillEntity.BillNumberId,
                                State = BillHandleState.NoExpection,
                                Type = MsgType.Verify,
                                MetaData = result.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }

                        var auditUpdate = new BillAuditUpdateDto
                        {
                            BillnumberID = otherOutBillEntity.BillNumberId,
                            BillType = otherOutBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.ReviewReject
                        };
                        // Unlike in Save, this status update runs on the posting transaction. A
                        // failure in PassCore therefore rolls it back together with everything
                        // else.
                        auditService.UpdateBillIfAudit(DbContext, auditUpdate);
                    }

                    // Posting runs last in the transaction, after any re-save and audit status
                    // update, so the posting procedure sees those writes.
                    PassCore();

                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    DbContext.Rollback();

                    return ex.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();

                    throw;
                }
            }

            return new BillHandleResult
            {
                BillNumberid = otherOutBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 加载其他出入库单据
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <param name="billType">单据类型</param>
        /// <returns>其他入库单据输出类</returns>
        public OtherOutBillOutputEntity LoadBill(long billNumberID,int billType)
        {
            // The empty instance is replaced by the query result below. If no row matches, a
            // MessageException is thrown and is not caught in this method.
            var entity = new OtherOutBillOutputEntity();
            using (var dc = DbContextFacotry.Create(""))
            {
                //单据主体
                SqlDbParameters sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@billNumberID", billNumberID);
                sqlDbParameters.Add("@billtype", billType);
                // The two parameters built above are not passed; only billNumberID goes to the
                // index query. FirstOrDefault yields null when no row matches, which is reported
                // as a missing bill.
                entity = dc.Query<OtherOutBillOutputEntity>("[Web_Stat_StockBillIndexDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (entity == null)
                {
                    throw new MessageException("单据不存在");
                }

                //单据明细
                var detailList = dc.Query<OtherOutBillDetailOutputEntity>("[Web_Stat_OtherInOutBillDetailDraftQuery]", new { billNumberID = billNumberID, billType = billType }, commandType: CommandType.StoredProcedure).ToList();
                entity.Details = detailList;
            }

            return entity;
        }

        /// <summary>
        /// 保存核心实现
        /// </summary>
        private void SaveCore()
        {
            // BaseUtil and Validator are rebuilt on every call so they are bound to the current
            // transactional DbContext and the current entity. Validation runs before any write.
            // The index must be saved before the details, attachments, types and custom columns,
            // because for a new bill it supplies the BillNumberId they all use. The after-save
            // stock check runs last, still inside the transaction, so a failure there rolls back
            // every write above.
            BaseUtil = new BaseDomainService(DbContext);

            Validator = new OtherOutBillDomainValidator(DbContext, otherOutBillEntity);

            //保存校验
            Validator.ProcessValidation();

            //保存单据主体
            BillIndexSave();

            //保存单据明细
            BillDetailDTSave();

            //保存附件
            BaseUtil.SaveAnnex(otherOutBillEntity.BillType, otherOutBillEntity.FileIDList, otherOutBillEntity.BillNumberId);

            //保存单据类型
            BaseUtil.SaveMultAtype(otherOutBillEntity.MultAType, otherOutBillEntity.BillNumberId, otherOutBillEntity.BillType);

            //更新单据可发货/收货数量
            BaseUtil.BillDealQTY(false, otherOutBillEntity.BillNumberId, otherOutBillEntity.BillType);

            //保存自定义列
            BaseUtil.CustomColumnsSave(otherOutBillEntity.BillNumberId, (int)otherOutBillEntity.BillType, otherOutBillEntity.UserDefineIndex, otherOutBillEntity.UserDefineDetail);

            //单据编号为‘保存时’时，保存单据编号
            if (UserConfigSetting.BillCodeCreateTime == "0")
                BaseUtil.SaveSeed(otherOutBillEntity.BillNumberId, otherOutBillEntity.BillDate, otherOutBillEntity.BillType, otherOutBillEntity.BillCode);

            //保存成功后的检查
            Validator.ValidateVirtualStockAfterSave();
        }

        /// <summary>
        /// 过账核心实现
        /// </summary>
        private void PassCore()
        {
            // A fresh validator is bound to the posting transaction. Its posting checks run before
            // BaseUtil is created and before the posting procedure is called.
            Validator = new OtherOutBillDomainValidator(DbContext, otherOutBillEntity);

            //过账验证
            Validator.PassProcessValidation();

            //公共单据帮助类
            BaseUtil = new BaseDomainService(DbContext);

            #region 过账
            int result = 0;
            string strMsg = string.Empty;
            // Any exception from the call, SQL or otherwise, is converted into a bill error tagged
            // as a SQL error, which Pass turns into a rollback.
            try
            {
                var sqlDbParameter = new SqlDbParameters();
                sqlDbParameter.Add("@Poster", SessionManager.EID);
                sqlDbParameter.Add("@intBillNumberID", otherOutBillEntity.BillNumberId);
                sqlDbParameter.Add("@intBillType", (int)otherOutBillEntity.BillType);
                // The procedure reports its outcome through these two output parameters, which are
                // read back after execution.
                sqlDbParameter.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlDbParameter.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                DbContext.Execute("GP_Post_Stock", sqlDbParameter, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                result = sqlDbParameter.Get<int>("@intReturn");
                strMsg = sqlDbParameter.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.Sql, ex);
            }

            // A negative return code is a failure. The procedure's own message is used when it
            // sent one; otherwise the generic text includes the code, for example -3 with an empty
            // message gives "…【-3】".
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", result)); //默认错误
            }

            #endregion

            //单据编号为‘过账时’时，保存单据编号
            if (UserConfigSetting.BillCodeCreateTime == "2")
                BaseUtil.SaveSeed(otherOutBillEntity.BillNumberId, otherOutBillEntity.BillDate.ToString(), otherOutBillEntity.BillType, otherOutBillEntity.BillCode);
        }

        /// <summary>
        /// 保存单据主体
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberId of -1 marks a bill not yet stored. It goes through the insert
            // procedure, and every other id goes through the update procedure.
            if (otherOutBillEntity.BillNumberId == -1)
            {
                var result = 0;
                try
                {
                    var sqlDbParameters = new SqlDbParameters();
                    sqlDbParameters.Add("@BillDate", otherOutBillEntity.BillDate);
                    sqlDbParameters.Add("@BillCode", otherOutBillEntity.BillCode);
                    sqlDbParameters.Add("@BillType", otherOutBillEntity.BillType);
                    sqlDbParameters.Add("@BID", otherOutBillEntity.BID);
                    sqlDbParameters.Add("@DealBID", otherOutBillEntity.DealBID);
                    sqlDbParameters.Add("@EID", otherOutBillEntity.EID);
                    sqlDbParameters.Add("@KInID", otherOutBillEntity.KInID);
                    sqlDbParameters.Add("@KOutID", otherOutBillEntity.KOutID);
                    sqlDbParameters.Add("@DID", otherOutBillEntity.DID);
                    sqlDbParameters.Add("@SID", otherOutBillEntity.SID);
                    sqlDbParameters.Add("@Maker", otherOutBillEntity.Maker);
                    sqlDbParameters.Add("@TotalMoney", otherOutBillEntity.TotalMoney);
                    sqlDbParameters.Add("@TotalQty", otherOutBillEntity.TotalQty);
                    sqlDbParameters.Add("@Period", otherOutBillEntity.Period);
                    sqlDbParameters.Add("@Explain", otherOutBillEntity.Explain);
                    sqlDbParameters.Add("@Comment", otherOutBillEntity.Comment);
                    // New index rows are always written as drafts. Posting happens only later,
                    // through PassCore.
                    sqlDbParameters.Add("@Draft", true);
                    sqlDbParameters.Add("@IfAudit", otherOutBillEntity.IfAudit);
                    sqlDbParameters.Add("@OtherInOutType", otherOutBillEntity.OtherInOutType);
                    sqlDbParameters.Add("@ImportType", otherOutBillEntity.ImportType);
                    sqlDbParameters.Add("@ATID", otherOutBillEntity.ATID);
                    sqlDbParameters.Add("@ARAPACID", otherOutBillEntity.ARAPACID);
                    sqlDbParameters.Add("@IfCargo", otherOutBillEntity.IfCargo);
                    sqlDbParameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    DbContext.Execute("Gp_InsertStockIndex", sqlDbParameters, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    result = sqlDbParameters.Get<int>("@returnValue");
                }
                catch (SqlException sqlEx)
                {
                    Logger.Error(sqlEx);
                    // Only SQL errors of severity class 16 that carry a message have that message
                    // shown to the user. Any other failure gets the generic index-creation text.
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
                    else
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                if (result < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", result));
                }

                // The id returned by the insert procedure replaces -1 on the entity. For example,
                // a return of 1057 makes the detail rows, serials, attachments and the later audit
                // mapping all use 1057.
                otherOutBillEntity.BillNumberId = result;
                return;
            }

            var updateResult = 0;
            string strMsg = string.Empty;
            try
            {
                var sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@BillNumberId", otherOutBillEntity.BillNumberId);
                sqlDbParameters.Add("@BillDate", otherOutBillEntity.BillDate);
                sqlDbParameters.Add("@BillCode", otherOutBillEntity.BillCode);
                sqlDbParameters.Add("@BillType", otherOutBillEntity.BillType);
                sqlDbParameters.Add("@EID", otherOutBillEntity.EID);
                sqlDbParameters.Add("@BID", otherOutBillEntity.BID);
                sqlDbParameters.Add("@DealBID", otherOutBillEntity.DealBID);
                sqlDbParameters.Add("@KInID", otherOutBillEntity.KInID);
                sqlDbParameters.Add("@KOutID", otherOutBillEntity.KOutID);
                sqlDbParameters.Add("@DID", otherOutBillEntity.DID);
                sqlDbParameters.Add("@SID", otherOutBillEntity.SID);
                // On update, the reviser is the current session user, whereas the insert takes
                // Maker from the entity.
                sqlDbParameters.Add("@Reviser", SessionManager.EID);
                sqlDbParameters.Add("@TotalMoney", otherOutBillEntity.TotalMoney);
                sqlDbParameters.Add("@TotalQty", otherOutBillEntity.TotalQty);
                sqlDbParameters.Add("@Period", otherOutBillEntity.Period);
                sqlDbParameters.Add("@Explain", otherOutBillEntity.Explain);
                sqlDbParameters.Add("@Comment", otherOutBillEntity.Comment);
                sqlDbParameters.Add("@IfAudit", otherOutBillEntity.IfAudit);
                sqlDbParameters.Add("@OtherInOutType", otherOutBillEntity.OtherInOutType);
                sqlDbParameters.Add("@ImportType", otherOutBillEntity.ImportType);
                sqlDbParameters.Add("@ATID", otherOutBillEntity.ATID);
                sqlDbParameters.Add("@ARAPACID", otherOutBillEntity.ARAPACID);
                sqlDbParameters.Add("@IfCargo", otherOutBillEntity.IfCargo);
                sqlDbParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlDbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                DbContext.Execute("Gp_UpdateStockIndex", sqlDbParameters, DbContext.Transaction, commandType: CommandType.StoredProcedure);
             
                updateResult = sqlDbParameters.Get<int>("@intReturn");
                strMsg = sqlDbParameters.Get<string>("@strMsg");
            }
            catch (SqlException sqlEx)
            {
                Logger.Error(sqlEx);
                if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    BillHandleResultException.ThrowError(true, sqlEx.Message);
                else
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
            }
            // A return of -1 is given its own message about an invalid or deleted draft. Any other
            // negative value is reported with its numeric code.
            if (updateResult < 0)
            {
                BillHandleResultException.ThrowError(updateResult == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", updateResult));
            }
        }

        /// <summary>
        /// 保存单据明细
        /// </summary>
        private void BillDetailDTSave()
        {
            // These column names form the detail table sent as @details. Each row below fills
            // every one of them.
            var mapping = new[]{"BillNumberID","BillType","PID","KID","Remarks","InputCostPrice","GoodsCostOrder","GoodsNumber","ProduceDate","ValidDate","GoodsCostPrice","IsInputCostPrice",
                 "RedWord","SID","Qty","Price","Total","IsBaseUnitID","UID","MUID","MQty","MUnitRate","MUnitMsg","MPrice","FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty","CargoID","ItemID","ShowOrder","Draft",
                 "IsIni"};

            // Display order starts at 1 and rises by one per detail row. For example, three
            // details get 1, 2 and 3.
            int showOrder = 1;
            var dt = new DataTable();
            var serialEntityList = new List<SerialEntity>();   //序列号
            foreach (var col in mapping)
                dt.Columns.Add(col);

            foreach (var otherOutEntity in otherOutBillEntity.Details)
            {
                // Serials are collected with the row's current showOrder before it is incremented.
                // The serials of the second detail are therefore tagged 2, matching that row's
                // ShowOrder.
                BaseUtil.AppendSerialToTable(serialEntityList, 
                    otherOutEntity.Serial, 
                    otherOutEntity.Remarks1, 
                    otherOutEntity.Remarks2, 
                    otherOutBillEntity.BillNumberId, 
                    showOrder);

                var dr = dt.NewRow();
                dr["BillNumberID"] = otherOutBillEntity.BillNumberId;
                dr["BillType"] = (int)otherOutBillEntity.BillType;
                dr["PID"] = otherOutEntity.PID;
                dr["KID"] = otherOutEntity.KID;
                dr["Remarks"] = otherOutEntity.Remarks;
                dr["InputCostPrice"] = otherOutEntity.InputCostPrice;
                dr["GoodsCostOrder"] = otherOutEntity.GoodsCostOrder;
                dr["GoodsNumber"] = otherOutEntity.GoodsNumber;
                dr["ProduceDate"] = otherOutEntity.ProduceDate;
                dr["ValidDate"] = otherOutEntity.ValidDate;
                // A detail's own cost price is sent only when Costing is 3, or when Costing is 4
                // and that detail's CostingMethod is 3. In every other case -1 is sent.
                dr["GoodsCostPrice"] = (UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && otherOutEntity.CostingMethod == 3)) ? otherOutEntity.GoodsCostPrice : -1;
                dr["IsInputCostPrice"] = otherOutEntity.IsInputCostPrice;
                dr["RedWord"] = otherOutEntity.RedWord;
                // SID comes from the bill header, so every detail row carries the same value.
                dr["SID"] = otherOutBillEntity.SID;
                dr["Qty"] = otherOutEntity.Qty;
                dr["Price"] = otherOutEntity.Price;
                dr["Total"] = otherOutEntity.Total;
                // Set to 1 when the detail's MUID equals its UID, otherwise 0.
                dr["IsBaseUnitID"] = otherOutEntity.MUID == otherOutEntity.UID ? 1 : 0;
                dr["UID"] = otherOutEntity.UID;
                dr["MUID"] = otherOutEntity.MUID;
                dr["MQty"] = otherOutEntity.MQty;
                dr["MUnitRate"] = otherOutEntity.MUnitRate;
                dr["MUnitMsg"] = otherOutEntity.MUnitMsg;
                dr["MPrice"] = otherOutEntity.MPrice;
                dr["FloatUID"] = otherOutEntity.FloatUID;
                dr["FloatUnitRate"] = otherOutEntity.FloatUnitRate;
                dr["FloatUnitMsg"] = otherOutEntity.FloatUnitMsg;
                dr["FloatQty"] = otherOutEntity.FloatQty;
                dr["CargoID"] = otherOutEntity.CargoID;
                dr["ItemID"] = otherOutEntity.ItemID;
                dr["ShowOrder"] = showOrder++;
                // Detail rows are always written as drafts, like the index row.
                dr["Draft"] = true;
                dr["IsIni"] = otherOutEntity.IsIni;

                dt.Rows.Add(dr);
            }

            try
            {
                var sqlDbParameters = new SqlDbParameters();
                // The details and the collected serials go to the procedure in one call. With no
                // detail rows, both tables are still sent, just empty.
                sqlDbParameters.Add("@details", dt);
                sqlDbParameters.Add("@Serials", serialEntityList.ToDataTable());
                DbContext.Execute("Gp_InsertOtherInOutBillDT", sqlDbParameters, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException sqlEx)
            {
                Logger.Error(sqlEx);
                // Errors are handled the same way as for the index: severity 16 messages pass
                // through, and everything else gets the generic detail-creation text.
                if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    BillHandleResultException.ThrowError(true, sqlEx.Message);
                else
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }
}
