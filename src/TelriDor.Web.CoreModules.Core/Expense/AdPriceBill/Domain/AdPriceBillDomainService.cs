/*
 * Saves, posts and loads price-adjustment bills (售价调整单) by running stored procedures on DbContext
 * instances made by the factory, and works with an auditing provider resolved from the IoC
 * container. Save and Pass first read the bill's audit status in a separate short-lived context
 * and stop early when the bill is under review. They then run SaveCore inside one transaction:
 * validation, the index row, detail rows, annexes, custom columns and the code seed. Pass also
 * verifies auditing and runs PassCore before committing. The private helpers read the entity and
 * the context from the adPriceBillEntity and DbContext properties, so a public method must set
 * both first. Helper failures surface as BillHandleResultException, which Save and Pass catch,
 * roll back and return as the result.
 */
namespace TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Dynamic;
    using System.Linq;
    using Galbenia;
    using Galbenia.Dependency;
    using Galbenia.ExceptionHandling;
    using Galbenia.Utils;
    using Common.Domain;
    using DbConnection;
    using Entities;
    using FrameWorks;
    using FrameWorks.Exceptions;
    using TelriDor.Web.BillPublicService.Auditing;
    using Models;
    using PublicService.Count;
    using Validation;
    using Web.Config;
    using Web.Core.Billings;
    using Web.Core.Billings.Exceptions;
    using Web.Models.Auditing;
    using Web.Models.Billing;

    

    /// <summary>
    /// 售价调整单域服务
    /// </summary>
    public class AdPriceBillDomainService : IAdPriceBillDomainService, ITransientDependency
    {
        #region 变量
        /// <summary>
        /// 仓储事务
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 当前正在处理的售价调整单实体
        /// </summary>
        protected AdPriceBillEntity adPriceBillEntity { get; set; }

        /// <summary>
        /// 仓储事务工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 记录日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 销售业务帮助类
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 审核验证
        /// </summary>
        protected IAdPriceBillDomainValidator Validator { get; set; }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public AdPriceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is stored here. DbContext, BaseUtil, Validator and
            // adPriceBillEntity are set during each Save or Pass call, so one instance holds the
            // state of one bill at a time.
            DbContextFacotry = dbContextFacotry;
        }




        /// <summary>
        /// 将单据保存到数据库中
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(AdPriceBillEntity entity)
        {
            // A null bill is rejected before any context is opened, with a NullReferenceException
            // whose message is "entity".
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // SaveCore and the index, detail and post helpers all read the bill from this property
            // rather than from a parameter.
            adPriceBillEntity = entity;

            // The provider is used twice: to read and update the audit status, and to verify the
            // mapped bill after it is saved.
            IBillAuditingProvider billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            // The status check uses its own context with no transaction and disposes it before the
            // save transaction opens.
            using (DbContext dbContext = DbContextFacotry.Create())
            {

                var queryParams = new QueryBillStatusDto()
                {
                    BillnumberID = adPriceBillEntity.BillNumberId,
                    BillType = adPriceBillEntity.BillType
                };

                var result = billAuditingProvider.QueryBillStatus(dbContext, queryParams);

                // The stored status is copied onto the bill because BillIndexSave sends IfAudit
                // when it inserts a new index row. For example, a NoPass bill is saved with
                // IfAudit InDraft, so it can go through review again.
                adPriceBillEntity.IfAudit = result;

                //审核不通过或者已作废的单据都需要再次启动审核
                if (result == IfAuditStatus.Saved || result == IfAuditStatus.NoPass)
                {
                    adPriceBillEntity.IfAudit = IfAuditStatus.InDraft;
                }

                

                // A bill that is Reviewing or ReviewApproved returns an information-only result
                // and nothing is written.
                if (result == IfAuditStatus.Reviewing || result == IfAuditStatus.ReviewApproved)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = adPriceBillEntity.BillNumberId,
                        Type = MsgType.OnlyInformation,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", adPriceBillEntity.BillCode)
                    };
                }
                
                // A Passed bill is refused here. Any status other than the four checked above goes
                // on to the save.
                if (result == IfAuditStatus.Passed)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = adPriceBillEntity.BillNumberId,
                        Type = MsgType.OnlyInformation,
                        Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", adPriceBillEntity.BillCode)
                    };
                }
            }

            // Assigning the property, not a local, is what lets SaveCore and the helpers share
            // this context and its transaction. The context is disposed when the block ends.
            using (DbContext = DbContextFacotry.Create())
            {
                //开启事务控制
                DbContext.BeginTransaction();

                // Commit runs only if SaveCore finishes. A BillHandleResultException raised by
                // validation or a helper is rolled back and returned to the caller as its
                // HandleResult. Any other exception is rolled back and rethrown.
                try
                {
                    //开始保存
                    SaveCore();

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

            // Verification runs after the commit. The saved bill therefore stays saved whatever
            // Verify returns below. The mapper is built on each call, mapping the header and its
            // detail entities to the auditing parameter types.
            var mapper = new AutoMapper.MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<AdPriceBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<AdPriceBillDetailEntity, AuditingReasonDetailsParams>();
            }).CreateMapper();

            // For a new bill, BillNumberId here is the id that BillIndexSave got back from the
            // insert, not -1.
            AuditingReasonParams param = mapper.Map<AuditingReasonParams>(adPriceBillEntity);

            AuditingVerifyResult result1 = billAuditingProvider.Verify(param);

            // On Failure the saved bill is returned with State Initial and the provider's message.
            // The audit status is not updated.
            if (result1.Result(AuditingResult.Failure))
                return new BillHandleResult()
                {
                    BillNumberid = adPriceBillEntity.BillNumberId,
                    State = BillHandleState.Initial,
                    Type = MsgType.OnlyInformation,
                    Message = result1.Msg
                };

            // SplitSave reports success but asks the caller to confirm. The provider's message
            // travels in MetaData instead of Message.
            if (result1.Result(AuditingResult.SplitSave))
            {
                return new BillHandleResult()
                {
                    BillNumberid = adPriceBillEntity.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.NeedConfirmNeedUpdate,
                    Message =string.Format("编号为：{0}的单据保存成功！", entity.BillCode),
                    MetaData = result1.Msg
                };
            }


            // For SubmitSubsequently or Success, the stored audit status is set to Saved through a
            // new context, outside the committed save transaction.
            if (result1.Result(AuditingResult.SubmitSubsequently)
                || result1.Result(AuditingResult.Success))
            {
                //启动审核
                using (var dbContext = DbContextFacotry.Create())
                {
                    var updateParams = new BillAuditUpdateDto()
                    {
                       BillnumberID= adPriceBillEntity.BillNumberId,
                       BillType= adPriceBillEntity.BillType,
                       UpdateStatus= IfAuditStatus.Saved
                    };

                    billAuditingProvider.UpdateBillIfAudit(dbContext, updateParams);
                }


            }

            // Any verify result not handled above falls through to a plain success. entity and
            // adPriceBillEntity are the same object, so BillCode matches.
            return new BillHandleResult
            {
                BillNumberid = adPriceBillEntity.BillNumberId,
                Type = MsgType.None,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 过账售价调整单
        /// </summary>
        public BillHandleResult Pass(AdPriceBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // Stored before the transaction opens so that SaveCore and PassCore can reach the
            // bill.
            adPriceBillEntity = entity;
            
            // One transaction covers the optional save, the audit status update and the post, so a
            // failure in PassCore also undoes the save.
            using (DbContext = DbContextFacotry.Create())
            {
                //开启事务控制
                DbContext.BeginTransaction();

                try
                {
                    // This holds the raw status read below. The bill's IfAudit may be changed to
                    // InDraft, but this variable keeps the original value for the Passed check
                    // later.
                    IfAuditStatus auditStatus = IfAuditStatus.InDraft;
                    
                    IBillAuditingProvider billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

                    // The status is read through a separate context, so the query is not part of
                    // the open transaction.
                    using (DbContext dbContext = DbContextFacotry.Create())
                    {
                        var queryParams = new QueryBillStatusDto()
                        {
                            BillnumberID = adPriceBillEntity.BillNumberId,
                            BillType = adPriceBillEntity.BillType
                        };

                        var result = billAuditingProvider.QueryBillStatus(dbContext, queryParams);

                        auditStatus = result;

                        // Same status handling as in Save: Saved and NoPass bills are written back
                        // as InDraft if SaveCore runs.
                        adPriceBillEntity.IfAudit = result;

                        //审核不通过或者已作废的单据都需要再次启动审核
                        if (result == IfAuditStatus.Saved || result == IfAuditStatus.NoPass)
                        {
                            adPriceBillEntity.IfAudit = IfAuditStatus.InDraft;
                        }

                        // This return happens inside the try, before anything has been written in
                        // the transaction. Unlike Save, a Passed bill is not refused here; it only
                        // skips verification below.
                        if (result == IfAuditStatus.Reviewing || result == IfAuditStatus.ReviewApproved)
                        {
                            return new BillHandleResult
                            {
                                BillNumberid = adPriceBillEntity.BillNumberId,
                                Type = MsgType.OnlyInformation,
                                Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", adPriceBillEntity.BillCode)
                            };

                        }
                    }
                    
                    // The bill is saved again before posting only when either LimitSetting flag is
                    // on. Otherwise the rows already in the database are posted.
                    if (LimitSetting.LIMIT_CHANGE_PRICE_BILL || LimitSetting.LIMIT_CHANGE_PRICE_MODIFY)
                    {
                        //保存单据
                        SaveCore();
                    }

                    // A bill whose stored status was Passed skips verification and the status
                    // update, and goes straight to PassCore.
                    if (auditStatus != IfAuditStatus.Passed)
                    {
                        //审核
                        var mapper = new AutoMapper.MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<AdPriceBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<AdPriceBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper();

                        AuditingReasonParams param = mapper.Map<AuditingReasonParams>(adPriceBillEntity);

                        AuditingVerifyResult result = billAuditingProvider.Verify(param);

                        // A Failure is thrown rather than returned, so the catch below rolls back
                        // any SaveCore work and returns this result.
                        if (result.Result(AuditingResult.Failure))
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = adPriceBillEntity.BillNumberId,
                                Message = result.Msg,
                                Type = MsgType.OnlyInformation
                            });

                        // SplitSave commits the saved bill without posting it and returns a
                        // confirm-needed result with the provider's message in MetaData.
                        if (result.Result(AuditingResult.SplitSave))
                        {
                            DbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = adPriceBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.NeedConfirmNeedUpdate,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode),
                                MetaData = result.Msg
                            };
                        }

                        // Unlike Save, the status update here uses the transaction's context, so
                        // it is rolled back if PassCore fails.
                        var updateParams = new BillAuditUpdateDto()
                        {
                            BillnumberID = adPriceBillEntity.BillNumberId,
                            BillType = adPriceBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.Saved
                        };

                        billAuditingProvider.UpdateBillIfAudit(DbContext, updateParams);

                    }

                    //通过单据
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

            // This success result is reached only after the commit. Every early exit returns from
            // inside the using block.
            return new BillHandleResult
            {
                BillNumberid = adPriceBillEntity.BillNumberId,
                Type = MsgType.None,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public AdPriceBillOutputEntity LoadBill(long billNumberID)
        {
            // This placeholder is replaced by the queried header. When no header row exists, the
            // method throws instead of returning it.
            var result = new AdPriceBillOutputEntity();

            using (DbContext dbContext = DbContextFacotry.Create())
            {
                // Both stored procedures receive the same id and the fixed AdjustPriceBill type,
                // whatever type the caller expects.
                var param = new SqlDbParameters();
                param.Add("@BillNumberID", billNumberID);
                param.Add("@BillType", BillType.AdjustPriceBill);

                // Only the first header row is used. No row means the bill is missing, and a
                // MessageException is thrown before the details are read.
                var samplePurchaseInfo = dbContext.Query<AdPriceBillOutputEntity>("[Web_Query_AdPriceBillIndex]", param, commandType: CommandType.StoredProcedure).FirstOrDefault();

                if (samplePurchaseInfo == null)
                {
                    throw new MessageException("单据不存在");
                }

                result = samplePurchaseInfo;

                // Details come back as a list in the procedure's row order. When the bill has no
                // detail rows, Details is an empty list.
                var detailList = dbContext.Query<AdPriceBillDetailOutputEntity>("[Web_Query_AdPriceBillDetail]", param, commandType: CommandType.StoredProcedure).ToList();

                result.Details = detailList;
            }

            return result;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        private void SaveCore()
        {
            // The helper and the validator are bound to the current DbContext. SaveCore must
            // therefore run inside the using block of Save or Pass, after the transaction has
            // begun.
            BaseUtil = new BaseDomainService(DbContext);

            Validator = new AdPriceBillDomainValidator(DbContext, adPriceBillEntity);

            //验证单据
            Validator.ProcessValidation();

            // The index is written before the details, annexes and custom columns because, for a
            // new bill, BillIndexSave replaces BillNumberId -1 with the real id that those later
            // writes use.
            BillIndexSave();

            BillDetailDTSave();

            BaseUtil.SaveAnnex(adPriceBillEntity.BillType, adPriceBillEntity.FileIDList, adPriceBillEntity.BillNumberId);
            BaseUtil.CustomColumnsSave(adPriceBillEntity.BillNumberId, (int)adPriceBillEntity.BillType, adPriceBillEntity.UserDefineIndex, adPriceBillEntity.UserDefineDetail);

            //保存“提交保存时”
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(adPriceBillEntity.BillNumberId, adPriceBillEntity.BillDate, adPriceBillEntity.BillType,
                    adPriceBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 通过操作
        /// </summary>
        private void PassCore()
        {
            // A new validator is created for the post-specific checks. Pass may skip SaveCore, so
            // nothing from a save can be reused here.
            Validator = new AdPriceBillDomainValidator(DbContext, adPriceBillEntity);

            //验证单据
            Validator.PassProcessValidation();

            // BaseUtil is rebuilt because SaveCore may not have run. It is needed for SaveSeed
            // below.
            BaseUtil = new BaseDomainService(DbContext);

            // These defaults stay in place if the procedure call throws.
            var outPut = 0;
            var message = string.Empty;

            //更新
            try
            {
                var sqlParams = new SqlDbParameters();
                // The poster is the current session's EID, not the bill's Poster field.
                sqlParams.Add("@Poster", SessionManager.EID);
                sqlParams.Add("@intBillNumberID", adPriceBillEntity.BillNumberId);
                sqlParams.Add("@intBillType", (int)adPriceBillEntity.BillType);
                // The procedure reports a status code and a message through these two output
                // parameters. They are read back after Execute returns.
                sqlParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // The call is enlisted in the caller's transaction, so a failed post leaves no
                // partial changes once Pass rolls back.
                DbContext.Execute("GP_Post_Adprice", sqlParams, DbContext.Transaction, commandType: CommandType.StoredProcedure);

                outPut = sqlParams.Get<int>("@intReturn");
                message = sqlParams.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the call is passed to BillHandleResultException.ThrowError as
                // a SystemError, along with the original exception.
                BillHandleResultException.ThrowError(true, ErrorType.SystemError, ex);
            }

            // A negative code is an error. The procedure's own message is used when it is not
            // empty; otherwise the generic text carries the code, so -3 gives
            // "单据过账失败，请确认后重试！【-3】".
            if (outPut < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(message), message);

                BillHandleResultException.ThrowError(true,
                    $"单据过账失败，请确认后重试！【{outPut}】");
            }

            //保存“过账时”
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // A BillCodeCreateTime of "2" stores the code seed only once the post has
                // succeeded.
                BaseUtil.SaveSeed(adPriceBillEntity.BillNumberId, adPriceBillEntity.BillDate, adPriceBillEntity.BillType,
                    adPriceBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 保存单据索引
        /// </summary>
        private void BillIndexSave()
        {
            //新增时
            if (adPriceBillEntity.BillNumberId == -1)
            {
                // A BillNumberId of -1 marks a bill that has no index row yet. This branch inserts
                // one and reads the new id from the output parameter.
                var outPut = 0;

                try
                {
                    var sqlParams = new SqlDbParameters();
                    sqlParams.Add("@BillDate", adPriceBillEntity.BillDate);
                    sqlParams.Add("@BillCode", adPriceBillEntity.BillCode); ;
                    sqlParams.Add("@BillType", adPriceBillEntity.BillType);
                    sqlParams.Add("@EID", adPriceBillEntity.EID);
                    sqlParams.Add("@KID", adPriceBillEntity.KID);
                    sqlParams.Add("@DID", adPriceBillEntity.DID);
                    sqlParams.Add("@SID", adPriceBillEntity.SID);
                    // An empty deadline is sent as null instead of an empty string.
                    sqlParams.Add("@OutputDeadLine", string.IsNullOrEmpty(adPriceBillEntity.OutputDeadLine) ? null : adPriceBillEntity.OutputDeadLine);
                    sqlParams.Add("@Maker", adPriceBillEntity.Maker);
                    sqlParams.Add("@Reviser", adPriceBillEntity.Reviser);
                    sqlParams.Add("@Poster", adPriceBillEntity.Poster);
                    // The update time is sent as a date-only string taken from the server's local
                    // clock.
                    sqlParams.Add("@LastUpdateTime", DateTime.Now.ToString("yyyy-MM-dd"));
                    sqlParams.Add("@TotalMoney", adPriceBillEntity.TotalMoney);
                    sqlParams.Add("@NTotalMoney", adPriceBillEntity.NTotalMoney);
                    sqlParams.Add("@TotalQty", adPriceBillEntity.TotalQty);
                    sqlParams.Add("@Period", adPriceBillEntity.Period);
                    sqlParams.Add("@Explain", adPriceBillEntity.Explain);
                    sqlParams.Add("@Comment", adPriceBillEntity.Comment);
                    sqlParams.Add("@RedReason", adPriceBillEntity.RedReason);
                    // A new index row is always inserted as a draft. IfAudit carries the status
                    // set by Save or Pass.
                    sqlParams.Add("@Draft", true);
                    sqlParams.Add("@IfAudit", adPriceBillEntity.IfAudit);
                    sqlParams.Add("@RedWord", adPriceBillEntity.RedWord);
                    sqlParams.Add("@StockType", adPriceBillEntity.StockType);
                    sqlParams.Add("@AdjustPriceType", adPriceBillEntity.AdjustPriceType);
                    sqlParams.Add("@ImportType", adPriceBillEntity.ImportType);
                    sqlParams.Add("@WriteOff", adPriceBillEntity.WriteOff);
                    sqlParams.Add("@IsRevisedAfterChecked", adPriceBillEntity.IsRevisedAfterChecked);
                    sqlParams.Add("@IsAppended", adPriceBillEntity.IsAppended);
                    // The procedure returns the new bill id through this output parameter. A
                    // negative value means failure.
                    sqlParams.Add("@returnValue", 0, DbType.Int32,ParameterDirection.Output);

                    DbContext.Execute("Gp_InsertAdjustPriceIndex", sqlParams, DbContext.Transaction, commandType: CommandType.StoredProcedure);

                    outPut = sqlParams.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);

                    // A SqlException of severity class 16 that has text shows that text to the
                    // user. Other SQL errors get the generic index-creation message. Either way
                    // the error is logged first.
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

                // A negative return is reported with its code appended. For example, -2 produces a
                // message ending in " -2".
                if (outPut < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {outPut}");
                }

                // The new id is written back to the bill so that the detail rows, annexes, custom
                // columns and seed all use it. The return skips the update path.
                adPriceBillEntity.BillNumberId = outPut;

                return;
            }



            // This path updates an existing bill's index row.
            var outPut1 = 0;
            var message = string.Empty;

            //更新
            try
            {
                var sqlParams = new SqlDbParameters();
                sqlParams.Add("BillNumberId", adPriceBillEntity.BillNumberId);
                sqlParams.Add("BillDate", adPriceBillEntity.BillDate);
                sqlParams.Add("BillCode", adPriceBillEntity.BillCode);
                sqlParams.Add("BillType", adPriceBillEntity.BillType);
                sqlParams.Add("EID", adPriceBillEntity.EID);
                sqlParams.Add("KID", adPriceBillEntity.KID);
                sqlParams.Add("DID", adPriceBillEntity.DID);
                sqlParams.Add("SID", adPriceBillEntity.SID);
                sqlParams.Add("OutputDeadLine", adPriceBillEntity.OutputDeadLine);
                // On update the reviser is taken from the session. Maker, Poster, Draft, IfAudit,
                // RedWord and the other insert-only fields are not sent.
                sqlParams.Add("Reviser", SessionManager.EID);
                sqlParams.Add("TotalMoney", adPriceBillEntity.TotalMoney);
                sqlParams.Add("NTotalMoney", adPriceBillEntity.NTotalMoney);
                sqlParams.Add("TotalQty", adPriceBillEntity.TotalQty);
                sqlParams.Add("Period", adPriceBillEntity.Period);
                sqlParams.Add("Explain", adPriceBillEntity.Explain);
                sqlParams.Add("Comment", adPriceBillEntity.Comment);
                sqlParams.Add("StockType", adPriceBillEntity.StockType);
                sqlParams.Add("AdjustPriceType", adPriceBillEntity.AdjustPriceType);
                sqlParams.Add("ImportType", adPriceBillEntity.ImportType);
                // As in the post call, the status code and message come back through output
                // parameters.
                sqlParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                DbContext.Execute("Gp_UpdateAdjustPriceIndex", sqlParams, DbContext.Transaction, commandType: CommandType.StoredProcedure);

                outPut1 = sqlParams.Get<int>("@intReturn");
                message = sqlParams.Get<string>("@strMsg");
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);

                // Same error mapping as the insert: a severity-16 message reaches the user, and
                // anything else gets the generic update message.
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

            // A return of -1 means the draft is invalid or has been deleted. Any other negative
            // value gets the generic update message with its code.
            if (outPut1 < 0)
            {
                BillHandleResultException.ThrowError(outPut1 == -1,
    $"这是一张无效或者是被删除了的草稿单据，请确认后重试！");

                BillHandleResultException.ThrowError(true,
                    $"更新单据索引失败，请确认后重试！ {outPut1}");
            }

        }

        /// <summary>
        /// 保存单据明细表
        /// </summary>
        private void BillDetailDTSave()
        {
            #region 构造TVP表

            // These names are the columns of the detail table sent to GP_InsertAdPriceBillDT. The
            // DataRow indexer matches names without regard to case when there is no exact match,
            // so dr["GoodsCostOrder"] fills "GoodsCostorder".
            string[] colArr = new string[]
            {
                "BillNumberID", "Remarks", "RedWord", "PID", "ChangeAllStock", "InputCostPrice", "GoodsNumber", "ProduceDate",
                "ValidDate", "GoodsCostPrice", "GoodsCostorder", "IsInputCostPrice", "SID", "KID", "FromBillNumberID",
                "FromBillType", "FromBillID", "ItemID", "CargoId", "Qty", "UID", "FloatUID", "FloatUnitRate", "FloatQty",
                "BeforePrice", "BeforeTotal", "Adrate", "AfterPrice", "AfterTotal", "ChangeTotal", "ShowOrder", "Draft", "IsIni","BillType"
            };

            // The counter starts at 1. It links each detail's serials to its row and becomes
            // ShowOrder, so the first detail gets ShowOrder 1 and its serials are tagged 1.
            int currentOrder = 1;

            // Columns are added by name only, so every column has the default string type and each
            // value is stored as text.
            var dataTable = new DataTable();

            var serials = new List<Common.Entities.SerialEntity>();

            foreach (string item in colArr)
            {
                dataTable.Columns.Add(item);
            }

            // Rows are built in Details order. This runs after BillIndexSave, so new bills carry
            // their real BillNumberId.
            foreach (var detail in adPriceBillEntity.Details)
            {
                //处理序列号
                BaseUtil.AppendSerialToTable(serials, detail.Serial, detail.Remarks1, detail.Remarks2, adPriceBillEntity.BillNumberId,
                    currentOrder);

                DataRow dr = dataTable.NewRow();

                dr["BillNumberID"] = adPriceBillEntity.BillNumberId;
                dr["Remarks"] = detail.Remarks;
                dr["RedWord"] = detail.RedWord;
                dr["PID"] = detail.PID;
                dr["ChangeAllStock"] = detail.ChangeAllStock;
                dr["InputCostPrice"] = detail.InputCostPrice;
                dr["GoodsNumber"] = detail.GoodsNumber;
                dr["ProduceDate"] = detail.ProduceDate;
                dr["ValidDate"] = detail.ValidDate;
                // && binds tighter than ||, so the cost price is sent when Costing is 3, or when
                // Costing is 4 and the detail's CostingMethod is 3. Otherwise -1 is sent; for
                // example, Costing 4 with method 2 gives -1.
                dr["GoodsCostPrice"] = UserConfigSetting.Costing == 3 ||
                                       UserConfigSetting.Costing == 4 &&
                                       detail.CostingMethod == 3 ? detail.GoodsCostPrice : -1;
                dr["GoodsCostOrder"] = detail.GoodsCostOrder;
                dr["IsInputCostPrice"] = detail.IsInputCostPrice;
                // SID comes from the bill header, so every detail row shares it, while KID comes
                // from each detail.
                dr["SID"] = adPriceBillEntity.SID;
                dr["KID"] = detail.KID;
                dr["FromBillNumberID"] = detail.FromBillNumberID;
                dr["FromBillType"] = detail.FromBillType;
                dr["FromBillID"] = detail.FromBillID;
                dr["ItemID"] = detail.ItemID;
                dr["CargoId"] = detail.CargoId;
                dr["Qty"] = detail.Qty;
                dr["UID"] = detail.UID;
                dr["FloatUID"] = detail.FloatUID;
                dr["FloatUnitRate"] = detail.FloatUnitRate;
                dr["FloatQty"] = detail.FloatQty;
                dr["BeforePrice"] = detail.BeforePrice;
                dr["BeforeTotal"] = detail.BeforeTotal;
                // The adjustment rate is converted with ToPercentage before it is sent.
                dr["Adrate"] = detail.Adrate.ToPercentage();
                dr["AfterPrice"] = detail.AfterPrice;
                dr["AfterTotal"] = detail.AfterTotal;
                dr["ChangeTotal"] = detail.ChangeTotal;
                // The post-increment assigns the current order to this row and then advances it
                // for the next detail's serials and row.
                dr["ShowOrder"] = currentOrder++;
                // Draft is the header's flag, repeated on every row.
                dr["Draft"] = adPriceBillEntity.Draft;
                dr["IsIni"] = detail.IsIni;
                dr["BillType"] = (int) adPriceBillEntity.BillType;

                dataTable.Rows.Add(dr);
            }

            #endregion

            //插入明细表
            try
            {
                var sqlParams = new SqlDbParameters();
                // Details and serials go to the procedure in one call, inside the same transaction
                // as the index write.
                sqlParams.Add("@details", dataTable);
                sqlParams.Add("@Serials", serials.ToDataTable());

                DbContext.Execute("GP_InsertAdPriceBillDT", sqlParams, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);

                // A severity-16 SQL message is shown to the user. Other SQL errors and non-SQL
                // exceptions get the generic detail-creation message after logging.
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


    }
}
