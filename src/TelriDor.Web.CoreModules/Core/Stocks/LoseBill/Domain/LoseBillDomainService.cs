/*
 * Saves, posts and loads loss bills by combining an audit-status check with stored-procedure
 * writes to a SQL Server database. Save and Pass first read the bill's audit status on a
 * short-lived context. They then open a transactional context in the IDbContext property, run
 * SaveCore (and, for Pass, PassCore), and commit or roll back. SaveCore must run BillIndexSave
 * before BillDetailDTSave, because the index insert assigns the BillNumberId that the detail rows,
 * serials, annexes and other writes use. The loseBillEntity, IDbContext, BaseUtil and Validator
 * properties carry this per-call state between the private methods, so they are only valid inside
 * one Save or Pass call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using AutoMapper;

using Galbenia.Dependency;

using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using TelriDor ;

using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain
{
    /// <summary>
    /// 报损单领域服务,处理报损单业务逻辑的低级操作
    /// </summary>
    /// <remarks>
    /// 该服务只处理领域逻辑领域的底层操作。
    /// 但领域逻辑组织可以包含一些业务对象（如当前登陆信息）、数据检查等外界环境信息。
    /// </remarks>
    public class LoseBillDomainService : ILoseBillDomainService, ITransientDependency
    {
        #region 属性

        /// <summary>
        /// Holds the transactional context that Save and Pass create in their using blocks.
        /// SaveCore, PassCore, BillIndexSave and BillDetailDTSave all pass IDbContext.Transaction
        /// from it, so they must only run while that block is open and after BeginTransaction.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 单据实体
        /// </summary>
        protected LoseBillEntity loseBillEntity { get; set; }
        /// <summary>
        /// 单据访问工厂,提供访问实例的创建
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 基础领域服务,提供通用的操作方法
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 校验服务
        /// </summary>
        protected ILoseBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志记录器
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        #endregion 属性

        /// <summary>
        /// 构造报损单领域服务
        /// </summary>
        /// <param Name="dbContextFacotry">数据库访问实例工厂</param>
        /// <remarks>
        /// 使用DbContextFacotry构造DomainService,可以简化类的维护
        /// </remarks>
        public LoseBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is injected; contexts, validator and base service are created per
            // call from it.
            DbContextFacotry = dbContextFacotry;
        }
        #region 功能

        /// <summary>
        /// 保存报损单
        /// </summary>
        /// <param Name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(LoseBillEntity entity)
        {
            //检查传入的值是否有效,必要时可以抛出异常,由外层框架捕获
            if (entity == null)
                throw new NullReferenceException("entity");

            //赋值
            loseBillEntity = entity;
            //实例化单据审核服务
            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            #region 查询单据审核状态
            //查询单据审核状态
            using (var DbContext = DbContextFacotry.Create())
            {
                // The status lookup is keyed by both bill number id and bill type, on its own
                // context that is disposed before the save transaction starts.
                var queryEntity = new QueryBillStatusDto()
                {
                    BillnumberID = loseBillEntity.BillNumberId,
                    BillType = loseBillEntity.BillType
                };
                // The raw status stays in the local ifAudit, so the refusal checks below see the
                // real stored status even after the entity's copy is rewritten.
                var ifAudit = billAuditingProvider.QueryBillStatus(DbContext, queryEntity);
                //将审核状态保存至实体中
                loseBillEntity.IfAudit = ifAudit;
                //将所有状态的待提交，驳回都状态为0
                if (ifAudit == IfAuditStatus.TurnDown || ifAudit == IfAuditStatus.NoNeedAudit)
                {
                    // Only the entity's copy is reset. BillIndexSave later writes
                    // loseBillEntity.IfAudit as @IfAudit, so a rejected or no-audit bill is stored
                    // back as an original draft when it is saved again.
                    loseBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }

                //审核中或已审核的单据，不允许保存
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    // A bill that is under audit or waiting for audit is refused before any write
                    // happens. The error result carries the bill id and code.
                    return new BillHandleResult
                    {
                        BillNumberid = loseBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{loseBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }

                // Save also refuses an approved bill, whereas Pass lets an approved bill through
                // and only skips its audit step.
                if (ifAudit == IfAuditStatus.AuditedPass)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = loseBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{loseBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                    };
                }
            }
            #endregion


            #region 保存操作

            // Assigning the shared property inside the using means it is disposed at the end of
            // this block. The audit steps after this point open their own contexts.
            using (IDbContext  = DbContextFacotry.Create())
            {
                // Everything SaveCore writes (index, details, serials, annexes, seeds) shares this
                // one transaction, so a failure in any step undoes all of them.
                IDbContext.BeginTransaction();
                try
                {
                    
                    // If neither limit flag is set, nothing is written. The empty transaction is
                    // still committed, and the method still runs the audit step and can report a
                    // successful save.
                    if (LimitSetting.LIMIT_LOSE_BILL || LimitSetting.LIMIT_LOSE_MODIFY)
                    {
                        SaveCore();
                    }

                    // The commit happens before auditing. The audit outcomes below can change the
                    // returned message and audit status, but they cannot undo the saved data.
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    //客户端可以处理的异常
                    //回滚操作
                    IDbContext.Rollback();

                    // Failures that SaveCore and its helpers raise as BillHandleResultException
                    // come back to the caller as a normal result after the rollback.
                    return ex.HandleResult;
                }
                catch
                {
                    //未知异常
                    //回滚操作
                    IDbContext.Rollback();
                    // Any other exception is rolled back and rethrown unchanged for the outer
                    // framework.
                    throw;
                }
            }
            #endregion

            #region 审核流程 

            //将对应的实体转换为Dto
            var config = new MapperConfiguration(configExpression =>
            {
                // The mapper configuration is rebuilt on every call. The second map lets
                // AutoMapper convert detail entities that appear as members of the bill.
                configExpression.CreateMap<LoseBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<LoseBillDetailEntity, AuditingReasonDetailsParams>();
            });
            // User-defined index and detail columns are copied by hand after mapping, so both are
            // passed to Verify whatever the mapping produced for them.
            var billReasonParams = config.CreateMapper().Map<AuditingReasonParams>(loseBillEntity);

            //单据信息的自定义列
            billReasonParams.UserDefineIndex = loseBillEntity.UserDefineIndex;
            //单据明细的自定义列
            billReasonParams.UserDefineDetail = loseBillEntity.UserDefineDetail;


            //进行单据审核的操作
            var validateResult = billAuditingProvider.Verify(billReasonParams);

            #region 单据审核提交
            //所有因审核出现的问题提示为error...

            if (validateResult.Result(AuditingResult.Error))
            {
                // The bill has already been committed at this point, so an audit error returns an
                // Error state while the saved data stays in place.
                return new BillHandleResult
                {
                    BillNumberid = loseBillEntity.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = validateResult.Msg
                };
            }

            // When the audit asks for confirmation, the result is still a success, and the audit
            // message goes to MetaData for the client. The stored audit status is not changed
            // here.
            if (validateResult.Result(AuditingResult.WithAuditConfirm))
            {
                return new BillHandleResult
                {
                    BillNumberid = loseBillEntity.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithAuditConfirm,
                    MetaData = validateResult.Msg,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }

            //如果是无审核方案或已跳过审核，则修改审核状态
            if (validateResult.Result(AuditingResult.NotMatchConditions) || validateResult.Result(AuditingResult.Success))
            {
                // For NotMatchConditions or Success, the status is set to NoNeedAudit on a fresh
                // context outside the committed save transaction. Any other audit result leaves
                // the status as saved.
                using (var dbContext = DbContextFacotry.Create())
                {
                    var submitDto = new BillAuditUpdateDto()
                    {
                        BillnumberID = loseBillEntity.BillNumberId,
                        BillType = loseBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.NoNeedAudit

                    };
                    billAuditingProvider.UpdateBillIfAudit(dbContext, submitDto);
                }
            }

            #endregion




            // Reached when the audit result is neither Error nor WithAuditConfirm, whether or not
            // the status update above ran.
            return new BillHandleResult
            {
                BillNumberid = loseBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };

            #endregion
        }

        /// <summary>
        /// 过账报损单
        /// </summary>
        /// <param Name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(LoseBillEntity entity)
        {
            // Pass keeps the same order as Save: null check, status check, then one transaction.
            if (entity == null)
                throw new NullReferenceException("entity");

            loseBillEntity = entity;

            // Initial value only. It is always replaced by the queried status before use, and it
            // later decides whether the audit block runs.
            var ifAudit = IfAuditStatus.OriginalDraft;
            //实例化单据审核服务
            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            #region 查询单据审核状态
            // The status query runs on a throwaway context, so no transaction is open yet if the
            // bill is refused below.
            using (var DbContext = DbContextFacotry.Create())
            {
                var queryEntity = new QueryBillStatusDto()
                {
                    BillnumberID = loseBillEntity.BillNumberId,
                    BillType = loseBillEntity.BillType
                };
                //查询单据的审核状态
                ifAudit = billAuditingProvider.QueryBillStatus(DbContext, queryEntity);
                //将审核状态保存至实体中
                loseBillEntity.IfAudit = ifAudit;
                //将所有状态的待提交，驳回都状态为0
                if (ifAudit == IfAuditStatus.TurnDown || ifAudit == IfAuditStatus.NoNeedAudit)
                {
                    // As in Save, a rejected or no-audit status is written back as an original
                    // draft, while the local ifAudit keeps the real value for the AuditedPass test
                    // further down.
                    loseBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }

                //审核中的单据，不允许过账
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    // Only Auditing and WaitAudit are refused. An AuditedPass bill continues
                    // straight to saving and posting.
                    return new BillHandleResult
                    {
                        BillNumberid = loseBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{loseBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }
            #endregion



            #region 过账操作

            // Save, audit-status update and posting share one transaction here, unlike Save. If
            // posting fails, the draft changes and the NoNeedAudit update are rolled back
            // together.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // The same limit flags as in Save decide whether the draft is re-saved before
                    // posting. When they are off, PassCore posts whatever is already stored.
                    if (LimitSetting.LIMIT_LOSE_BILL || LimitSetting.LIMIT_LOSE_MODIFY)
                    {
                        SaveCore();
                    }


                    // Bills already approved skip re-auditing and go directly to PassCore.
                    if (ifAudit != IfAuditStatus.AuditedPass)
                    {

                        #region 如果单据状态为已审核，则不需进行单据审核的操作
                        //将对应的实体转换为Dto
                        var config = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<LoseBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<LoseBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        // An Error result is thrown as BillHandleResultException, so the catch
                        // below rolls back the draft save and returns that result. A
                        // WithAuditConfirm result commits the saved draft and returns without
                        // posting.
                        var billReasonParams = config.CreateMapper().Map<AuditingReasonParams>(loseBillEntity);

                        //单据信息的自定义列
                        billReasonParams.UserDefineIndex = loseBillEntity.UserDefineIndex;
                        //单据明细的自定义列
                        billReasonParams.UserDefineDetail = loseBillEntity.UserDefineDetail;

                        //进行单据审核的操作
                        var validateResult = billAuditingProvider.Verify(billReasonParams);
                        


                        #region 单据审核提交
                        //所有因审核出现的问题提示为error...

                        if (validateResult.Result(AuditingResult.Error))
                        {
                            //如果审核存在问题，则回滚单据
                            //为抛出异常做Client可处理的异常
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = loseBillEntity.BillNumberId,
                                Message = validateResult.Msg,
                                Type = MsgType.WithError
                            });
                        }

                        //如果是需自动审核的，则提交当前保存操作
                        if (validateResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            //此种在保存后，先提交操作
                            IDbContext.Commit();
                            //then return success.
                            return new BillHandleResult
                            {
                                BillNumberid = loseBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = validateResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };

                        }
                        //如果未生效状态无审核方案代表此时可以做过账操作,需先进行单据审核状态的修改

                        var submitDto = new BillAuditUpdateDto()
                        {
                            BillnumberID = loseBillEntity.BillNumberId,
                            BillType = loseBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        // Uses the transactional context, unlike Save, so this status change is
                        // undone if PassCore fails.
                        billAuditingProvider.UpdateBillIfAudit(IDbContext, submitDto);


                        #endregion
                        #endregion
                    }

                    // Posting runs after the index and details are written, because PassCore's
                    // procedure works from the stored bill id and type.
                    PassCore();

                    // A single commit makes the saved draft, the audit status and the posting
                    // permanent together.
                    IDbContext.Commit();

                    



                    // Reported only after the commit has succeeded.
                    return new BillHandleResult
                    {
                        BillNumberid = loseBillEntity.BillNumberId,
                        Type = MsgType.WithOk,
                        Message = $"编号为：{entity.BillCode}的单据过账成功！"
                    };
                }
                catch (BillHandleResultException ex)
                {
                    //客户端可以处理的异常
                    //回滚操作
                    IDbContext.Rollback();

                    // Validation, audit or posting failures reach the client as a result after the
                    // whole transaction is rolled back.
                    return ex.HandleResult;
                }
                catch
                {
                    //未知异常
                    //回滚操作
                    IDbContext.Rollback();
                    // Unexpected exceptions are rolled back and rethrown to the framework.
                    throw;
                }
            }

            #endregion

            
        }

        #endregion 功能


     




        /// <summary>
        /// 依据编号装载报损单
        /// </summary>
        /// <param Name="billNumberID"></param>
        /// <returns></returns>
        public LoseBillOutputEntity LoadBill(long billNumberID)
        {
            // This placeholder is replaced by the queried index row, or the method throws before
            // returning.
            var returnValue = new LoseBillOutputEntity();

            using (var DbContext = DbContextFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);
                // The header comes from the first row of the stored procedure's result, keyed by
                // the bill number id.
                var indexEntity =
                    DbContext.Query<LoseBillOutputEntity>("[Web_Stat_StockBillIndexDraftQuery]",
                    new { billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // An unknown id raises a message exception instead of returning an empty bill.
                if (indexEntity == null)
                    throw new MessageException("单据不存在");
                returnValue = indexEntity;
                // Detail rows come from a second procedure on the same context and are attached to
                // the header. The list can be empty.
                var detailEntity =
                    DbContext.Query<LoseBillDetailOutputEntity>("[Web_Stat_LoseBillDetailDraftQuery]",
                    new { billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                returnValue.Details = detailEntity;
            }

            return returnValue;
        }

        #region 私有方法

        /// <summary>
        /// 核心保存逻辑
        /// </summary>
        private void SaveCore()
        {
            //实例化基础模块服务
            BaseUtil = new BaseDomainService(IDbContext);

            // The base service and validator are rebuilt over the current transactional context,
            // so their reads and writes join the open transaction.
            Validator = new LoseBillDomainValidator(IDbContext, loseBillEntity);

            // Validation runs before any write, so a failure here leaves nothing to undo beyond
            // the transaction.
            Validator.ProcessValidation(true, false);

            //保存单据索引
            BillIndexSave();
            //保存单据明细
            BillDetailDTSave();

            //保存附件
            BaseUtil.SaveAnnex(loseBillEntity.BillType, loseBillEntity.FileIDList, loseBillEntity.BillNumberId);
            //保存增值属性
            BaseUtil.SaveMultAtype(loseBillEntity.MultAType, loseBillEntity.BillNumberId, loseBillEntity.BillType);
            //保存批次数量
            BaseUtil.BillDealQTY(false, loseBillEntity.BillNumberId, loseBillEntity.BillType);
            //保存自定义列
            BaseUtil.CustomColumnsSave(loseBillEntity.BillNumberId, (int)loseBillEntity.BillType, loseBillEntity.UserDefineIndex,
                loseBillEntity.UserDefineDetail);
            // When the setting is "0", the code seed is saved at save time. PassCore handles "2"
            // at post time, so a bill saved and posted never records its seed at both points.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(loseBillEntity.BillNumberId, loseBillEntity.BillDate, loseBillEntity.BillType, loseBillEntity.BillCode);
            }

            // This check runs last, after index, details and batch quantities are written, so it
            // sees the bill's own rows within the transaction.
            Validator.ValidateVirtualStockAfterSave();
        }

        /// <summary>
        /// 核心过账逻辑
        /// </summary>
        private void PassCore()
        {



            // A fresh validator is bound to this transaction because Pass may skip SaveCore, in
            // which case no validator exists yet.
            Validator = new LoseBillDomainValidator(IDbContext, loseBillEntity);

            // Posting validation runs before the posting procedure is called.
            Validator.PassProcessValidation();

            // Created here for SaveSeed below, since BaseUtil is otherwise only set by SaveCore.
            BaseUtil = new BaseDomainService(IDbContext);

            int outData = 0;
            string strOutMsg = string.Empty;
            try
            {
                var parameters = new SqlDbParameters();
                // The poster is the current session user, not a value taken from the entity.
                parameters.Add("@Poster", SessionManager.EID);
                parameters.Add("@intBillNumberID", loseBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)loseBillEntity.BillType);
                // The procedure reports success through these two output parameters, which are
                // read back after the call.
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // Runs on the open transaction, so the posting is committed or rolled back with
                // the rest of Pass.
                IDbContext.Execute("GP_Post_Stock", parameters, commandType: CommandType.StoredProcedure, transaction: IDbContext.Transaction);
                outData = parameters.Get<int>("@intReturn");
                strOutMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the call becomes a pass error. In that case outData keeps 0
                // and the negative check below does not apply.
                BillHandleResultException.ThrowError(true,ErrorType.PassError, ex);
            }

            // A negative return means the post failed. The procedure's message is used when it is
            // non-empty; otherwise the code is shown, for example -3 gives a generic message
            // ending in 【-3】.
            if (outData < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strOutMsg), strOutMsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{outData}】");
            }

            // Setting "2" records the code seed only once the bill is posted, using the date
            // converted to a string.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(loseBillEntity.BillNumberId, loseBillEntity.BillDate.ToString(), loseBillEntity.BillType, loseBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 保存单据索引
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberId of -1 marks a bill not yet stored, so it is inserted. Any other id
            // updates the existing index row.
            if (loseBillEntity.BillNumberId == -1)
            {
                int outData = 0;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", loseBillEntity.BillDate);
                    parameters.Add("@BillCode", loseBillEntity.BillCode);
                    parameters.Add("@BillType", loseBillEntity.BillType);
                    parameters.Add("@EID", loseBillEntity.EID);
                    parameters.Add("@KInID", loseBillEntity.KInID);
                    parameters.Add("@KOutID", loseBillEntity.KOutID);
                    parameters.Add("@DID", loseBillEntity.DID);
                    parameters.Add("@SID", loseBillEntity.SID);
                    parameters.Add("@Maker", loseBillEntity.Maker);
                    parameters.Add("@TotalMoney", loseBillEntity.TotalMoney);
                    parameters.Add("@TotalQty", loseBillEntity.TotalQty);
                    parameters.Add("@Period", loseBillEntity.Period);
                    parameters.Add("@Explain", loseBillEntity.Explain);
                    parameters.Add("@Comment", loseBillEntity.Comment);
                    // The index row is always written as a draft. Posting happens separately in
                    // PassCore.
                    parameters.Add("@Draft", true);
                    parameters.Add("@IfAudit", loseBillEntity.IfAudit);
                    parameters.Add("@ImportType", loseBillEntity.ImportType);
                    parameters.Add("@ATID", loseBillEntity.ATID);
                    parameters.Add("@IfCargo", loseBillEntity.IfCargo);
                    // Returns the new bill number id, which replaces -1 on the entity.
                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_InsertStockIndex", parameters, commandType: CommandType.StoredProcedure, transaction: IDbContext.Transaction);
                    outData = parameters.Get<int>("@returnValue");                    
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // In SQL Server, severity 16 is the level of errors raised by the procedures
                    // themselves, so their text is passed to the user. Other SQL errors get a
                    // generic message.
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
                // A negative id is a failure. Otherwise, for example 1052, the returned value
                // becomes the entity's BillNumberId, which the detail rows, serials, annexes and
                // seeds then use.
                if (outData < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {outData}");
                }

                //记录单据编码
                loseBillEntity.BillNumberId = outData;
            }
            else
            {
                // For existing bills, the id stays as it is and only the procedure's return code
                // and message are checked.
                int outData = 0;
                var strOutMsg = string.Empty;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberId", loseBillEntity.BillNumberId);
                    parameters.Add("@BillDate", loseBillEntity.BillDate);
                    parameters.Add("@BillCode", loseBillEntity.BillCode);
                    parameters.Add("@BillType", loseBillEntity.BillType);
                    parameters.Add("@EID", loseBillEntity.EID);
                    parameters.Add("@KInID", loseBillEntity.KInID);
                    parameters.Add("@KOutID", loseBillEntity.KOutID);
                    parameters.Add("@DID", loseBillEntity.DID);
                    parameters.Add("@SID", loseBillEntity.SID);
                    // The reviser is the current session user, while the insert branch takes its
                    // maker from the entity.
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalMoney", loseBillEntity.TotalMoney);
                    parameters.Add("@TotalQty", loseBillEntity.TotalQty);
                    parameters.Add("@Period", loseBillEntity.Period);
                    parameters.Add("@Explain", loseBillEntity.Explain);
                    parameters.Add("@Comment", loseBillEntity.Comment);
                    parameters.Add("@IfAudit", loseBillEntity.IfAudit);
                    parameters.Add("@ImportType", loseBillEntity.ImportType);
                    parameters.Add("@ATID", loseBillEntity.ATID);
                    parameters.Add("@IfCargo", loseBillEntity.IfCargo);
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    IDbContext.Execute("Gp_UpdateStockIndex", parameters, commandType: CommandType.StoredProcedure, transaction: IDbContext.Transaction);
                    outData = parameters.Get<int>("@intReturn");
                    strOutMsg = parameters.Get<string>("@strMsg");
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

                // A return of -1 has its own message for an invalid or deleted draft. Other
                // negative values show the procedure's message.
                if (outData < 0)
                {
                    BillHandleResultException.ThrowError(outData == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {strOutMsg}");
                }
            }
        }

        /// <summary>
        /// 保存单据明细
        /// </summary>
        private void BillDetailDTSave()
        {

            // The names and their order define the table passed as @details, so they must stay
            // aligned with what GP_InsertLoseBillDT reads.
            var columns = new[]
            {
                 "BillNumberID",
                 "PID",
                 "Remarks",
                 "InputCostPrice",
                 "GoodsCostOrder",
                 "GoodsNumber",
                 "ProduceDate",
                 "ValidDate",
                 "GoodsCostPrice",
                 "IsInputCostPrice",
                 "SID",
                 "Qty",
                 "Price",
                 "Total",
                 "IsBaseUnitID",
                 "UID",
                 "MUID",
                 "MQty",
                 "MUnitRate",
                 "MUnitMsg",
                 "MPrice",
                 "FloatUID",
                 "FloatUnitRate",
                 "FloatUnitMsg",
                 "FloatQty",
                 "CargoID",
                 "ItemID",
                 "ShowOrder",
                 "Draft",
                 "IsIni",
                 "RedWord",
                 "KID",
                 "IfRepair"
             };

            // Columns are added by name only, so each one has the DataTable default type of
            // string, and row values are stored as strings until the database converts them.
            var dt = new DataTable();
            var serialEntities = new List<SerialEntity>();
            foreach (var column in columns)
            {
                dt.Columns.Add(column);
            }


            // Runs after BillIndexSave, so loseBillEntity.BillNumberId is already the real id on
            // every row and serial.
            foreach (var it in loseBillEntity.Details)
            {
                // Serials for each row are collected into one list, keyed by the bill id and the
                // row index that also becomes ShowOrder. This keeps serials matched to their
                // detail rows.
                BaseUtil.AppendSerialToTable(serialEntities, it.Serial, it.Remarks1, it.Remarks2, loseBillEntity.BillNumberId, it.__RowIndex);

                var dr = dt.NewRow();
                dr["BillNumberID"] = loseBillEntity.BillNumberId;
                dr["PID"] = it.PID;
                dr["Remarks"] = it.Remarks;
                dr["InputCostPrice"] = it.InputCostPrice;
                dr["GoodsCostOrder"] = it.GoodsCostOrder;
                dr["GoodsNumber"] = it.GoodsNumber;
                dr["ProduceDate"] = it.ProduceDate;
                dr["ValidDate"] = it.ValidDate;
                // The entered cost price is kept only when Costing is 3, or when Costing is 4 and
                // the row's CostingMethod is 3. For example, Costing 4 with CostingMethod 1 stores
                // -1.
                dr["GoodsCostPrice"] = (UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && it.CostingMethod == 3))
                    ? it.GoodsCostPrice : -1;
                dr["IsInputCostPrice"] = it.IsInputCostPrice;
                // A row with SID 0 inherits the header's SID.
                dr["SID"] = it.SID == 0 ? loseBillEntity.SID : it.SID;
                dr["Qty"] = it.Qty;
                dr["Price"] = it.Price;
                dr["Total"] = it.Total;
                // Marks a row whose unit equals its base unit. For example, MUID 5 and UID 5 give
                // 1, and MUID 7 and UID 5 give 0.
                dr["IsBaseUnitID"] = it.MUID == it.UID ? 1 : 0;
                dr["UID"] = it.UID;
                dr["MUID"] = it.MUID;
                dr["MQty"] = it.MQty;
                dr["MUnitRate"] = it.MUnitRate;
                dr["MUnitMsg"] = it.MUnitMsg;
                dr["MPrice"] = it.MPrice;
                dr["FloatUID"] = it.FloatUID;
                dr["FloatUnitRate"] = it.FloatUnitRate;
                dr["FloatUnitMsg"] = it.FloatUnitMsg;
                dr["FloatQty"] = it.FloatQty;
                dr["CargoID"] = it.CargoID;
                dr["ItemID"] = it.ItemID;
                // The client row index becomes the display order and matches the index used for
                // that row's serials.
                dr["ShowOrder"] = it.__RowIndex;
                dr["Draft"] = true;
                dr["IsIni"] = it.IsIni;
                // Rows are always written as non-red drafts, matching the draft index row.
                dr["RedWord"] = 0;
                dr["KID"] = it.KID;
                dr["IfRepair"] = it.IfRepair;
                dt.Rows.Add(dr);
            }
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@details", dt);
                // Details and serials go to the procedure in one call, as two table parameters on
                // the open transaction.
                parameters.Add("@Serials", serialEntities.ToDataTable());
                IDbContext.Execute("GP_InsertLoseBillDT", parameters, commandType: CommandType.StoredProcedure, transaction: IDbContext.Transaction);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // The same severity-16 rule as the index writes applies: procedure-raised text is
                // shown as is, and anything else gets the generic detail message.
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
        #endregion 私有方法




    }


}
