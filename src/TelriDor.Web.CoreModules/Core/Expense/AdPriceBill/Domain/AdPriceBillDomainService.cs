/*
 * Saves, posts and loads price-adjustment bills through stored procedures, with an audit provider
 * deciding whether a bill may change and whether it needs approval. Save and Pass each read the
 * bill's audit status through a short-lived context, then open a transactional context that they
 * store in the IDbContext property. SaveCore, PassCore, BillIndexSave and BillDetailDTSave all
 * write through that property, so they share the one transaction. The bill being handled lives in
 * adPriceBillEntity and every helper reads it; BillIndexSave writes a newly assigned id back into
 * it before the details, annexes and audit data use that id. A BillHandleResultException becomes a
 * returned BillHandleResult after rollback, while any other exception is rethrown after rollback.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Domain
{
    /// <summary>
    /// Registered as a transient dependency; an instance keeps per-call state in its properties, so
    /// each Save or Pass replaces the bill and context left by the previous call on the same
    /// instance.
    /// </summary>
    public class AdPriceBillDomainService : IAdPriceBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Set by Save and Pass to the context that owns the open transaction; SaveCore, PassCore
        /// and the index and detail writers read it instead of taking a parameter, so they may run
        /// only after one of those assignments.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill being saved or posted; when BillIndexSave inserts a new bill it replaces
        /// BillNumberId with the new id, and every later step relies on that updated value.
        /// </summary>
        protected AdPriceBillEntity adPriceBillEntity { get; set; }

        /// <summary>
        /// The only injected dependency; every context in this class, transactional or not, is
        /// created from it.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt by SaveCore and PassCore on the current IDbContext; BillDetailDTSave uses it, so
        /// it must run after SaveCore has created it.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Recreated with the current bill and context before each validation, so it always checks
        /// the bill it was built with.
        /// </summary>
        protected IAdPriceBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Only the factory is injected; the validator and base service are created, and the audit
        /// provider resolved, when an operation runs.
        /// </summary>
        public AdPriceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 调价单保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(AdPriceBillEntity entity)
        {
            if (entity == null) { throw new NullReferenceException("entity"); }
            adPriceBillEntity = entity;
            // The audit provider is resolved from the container here rather than injected, and
            // this one instance serves the status check, the verification and the final status
            // update.
            IBillAuditingProvider auditingSrv = IocInstance.Resolve<IBillAuditingProvider>();
            // The status is read through its own context, which is disposed before the save
            // transaction starts, so the check takes no part in that transaction.
            using (IDbContext dbSave = DbContextFacotry.Create())
            {
                QueryBillStatusDto bill = new QueryBillStatusDto { BillnumberID = adPriceBillEntity.BillNumberId, BillType = adPriceBillEntity.BillType };
                IfAuditStatus ifAuditStatus = auditingSrv.QueryBillStatus(dbSave, bill);
                // The queried status is copied onto the bill and reset to OriginalDraft for
                // NoNeedAudit or TurnDown; BillIndexSave sends this value as @IfAudit only when it
                // inserts a new bill.
                adPriceBillEntity.IfAudit = ifAuditStatus;
                if (ifAuditStatus == IfAuditStatus.NoNeedAudit || ifAuditStatus == IfAuditStatus.TurnDown)
                {
                    adPriceBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Bills under audit, waiting for audit or already approved are refused with an
                // error result here, before any transaction is opened.
                if (ifAuditStatus == IfAuditStatus.Auditing || ifAuditStatus == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = adPriceBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{adPriceBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
                if (ifAuditStatus == IfAuditStatus.AuditedPass)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = adPriceBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{adPriceBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                    };
                }
            }
            // The chained assignment puts the new context into the IDbContext property as well as
            // the local, which is how SaveCore and the writers it calls share this transaction.
            using (IDbContext db = IDbContext = DbContextFacotry.Create())
            {
                db.BeginTransaction();
                try
                {
                    //开始创建
                    SaveCore();
                    // The commit happens only after the index, details, annexes, custom columns
                    // and any code seed have all been written.
                    db.Commit();
                }
                catch (BillHandleResultException handleResultEx)
                {
                    // A BillHandleResultException carries a ready result; the whole save is rolled
                    // back and that result is returned rather than thrown.
                    db.Rollback();
                    return handleResultEx.HandleResult;
                }
                catch
                {
                    // Any other exception rolls back and propagates to the caller unchanged.
                    db.Rollback();
                    throw;
                }
            }
            // The mapping configuration is built on each call and maps the bill and its detail
            // entities onto the audit parameter types, so the verifier sees the id that
            // BillIndexSave assigned.
            var mapperConfiguration = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<AdPriceBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<AdPriceBillDetailEntity, AuditingReasonDetailsParams>();
            });
            var mapper = mapperConfiguration.CreateMapper();
            var auditEntity = mapper.Map<AuditingReasonParams>(adPriceBillEntity);
            // The two custom-field values are set directly after mapping, so they hold the bill's
            // values whatever the mapper produced for them.
            auditEntity.UserDefineIndex = adPriceBillEntity.UserDefineIndex;
            auditEntity.UserDefineDetail = adPriceBillEntity.UserDefineDetail;
            // Verification runs only after the save transaction has committed, so its outcome can
            // shape just the returned result and the later status update.
            var auditResult = auditingSrv.Verify(auditEntity);
            // The result Error fails the call, but the draft saved above stays committed.
            if (auditResult.Result(AuditingResult.Error))
            {
                return new BillHandleResult()
                {
                    BillNumberid = adPriceBillEntity.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = auditResult.Msg
                };
            }
            // WithAuditConfirm returns a WithAuditConfirm-type message carrying the verifier's metadata, and
            // it leaves the stored status untouched.
            if (auditResult.Result(AuditingResult.WithAuditConfirm))
            {
                return new BillHandleResult()
                {
                    BillNumberid = adPriceBillEntity.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithAuditConfirm,
                    MetaData = auditResult.Msg,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }
            //保存成功后一定要更改状态,可能需要检查是否审核过一次
            if (auditResult.Result(AuditingResult.NotSet) || auditResult.Result(AuditingResult.NotMatchConditions))
            {
                // For NotSet or NotMatchConditions, the stored status is set to NoNeedAudit in a new context.
                // This happens after the save transaction has committed, so it is not part of that
                // transaction.
                using (var db = DbContextFacotry.Create())
                {
                    var bills = new BillAuditUpdateDto { BillnumberID = adPriceBillEntity.BillNumberId, BillType = adPriceBillEntity.BillType, UpdateStatus = IfAuditStatus.NoNeedAudit };
                    auditingSrv.UpdateBillIfAudit(db, bills);
                }
            }
            // Results other than Error, WithAuditConfirm, NotSet and NotMatchConditions reach this
            // point with the stored status unchanged and a plain success message.
            return new BillHandleResult()
            {
                BillNumberid = adPriceBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };
        }

        /// <summary>
        /// 调价单过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(Core.Expense.AdPriceBill.Domain.AdPriceBillEntity entity)
        {
            if (entity == null) { throw new NullReferenceException("entity"); }
            adPriceBillEntity = entity;

            // As in Save, the transactional context is also stored in IDbContext so SaveCore and
            // PassCore write through it.
            using (var db = IDbContext = DbContextFacotry.Create())
            {
                db.BeginTransaction();
                try
                {
                    // The initial OriginalDraft is always replaced by the queried status below;
                    // the variable is declared out here so the checks after the inner using block
                    // can read it.
                    IfAuditStatus ifAuditStatus = IfAuditStatus.OriginalDraft;
                    IBillAuditingProvider auditingSrv = IocInstance.Resolve<IBillAuditingProvider>();
                    // The status check uses a second, separate context opened while the
                    // transaction on db is already active.
                    using (IDbContext dbSave = DbContextFacotry.Create())
                    {
                        QueryBillStatusDto bill = new QueryBillStatusDto { BillnumberID = adPriceBillEntity.BillNumberId, BillType = adPriceBillEntity.BillType };
                        ifAuditStatus = auditingSrv.QueryBillStatus(dbSave, bill);
                        adPriceBillEntity.IfAudit = ifAuditStatus;
                        if (ifAuditStatus == IfAuditStatus.NoNeedAudit || ifAuditStatus == IfAuditStatus.TurnDown)
                        {
                            adPriceBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                        }
                        // Only Auditing and WaitAudit are refused here; unlike Save, an
                        // AuditedPass bill is let through and goes straight to posting. This
                        // return comes before anything has been written in the transaction.
                        if (ifAuditStatus == IfAuditStatus.Auditing || ifAuditStatus == IfAuditStatus.WaitAudit)
                        {
                            return new BillHandleResult()
                            {
                                BillNumberid = adPriceBillEntity.BillNumberId,
                                Type = MsgType.WithError,
                                Message = $"编号为：{adPriceBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                            };
                        }
                    }
                    //修改核减限制是否打开，打开是，编辑的时候，此时结切换成未审核状态，过账的时候如果走审核流程没有保存调价单，需要在此进行保存
                    if (LimitSetting.LIMIT_CHANGE_PRICE_BILL || LimitSetting.LIMIT_CHANGE_PRICE_MODIFY)
                    {
                        // The re-save runs inside the posting transaction, so a later verification
                        // error or posting failure rolls it back together with the post.
                        SaveCore();
                    }
                    // An approved bill skips verification and the status update entirely.
                    if (ifAuditStatus != IfAuditStatus.AuditedPass)
                    {
                        // Same mapping as in Save; when SaveCore did not run above, the bill is
                        // verified exactly as it was passed in.
                        var mapperConfiguration = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<AdPriceBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<AdPriceBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        var mapper = mapperConfiguration.CreateMapper();
                        var auditEntity = mapper.Map<AuditingReasonParams>(adPriceBillEntity);
                        auditEntity.UserDefineIndex = adPriceBillEntity.UserDefineIndex;
                        auditEntity.UserDefineDetail = adPriceBillEntity.UserDefineDetail;
                        var auditResult = auditingSrv.Verify(auditEntity);
                        // Unlike Save, a verification error here throws, so the catch below rolls
                        // back any re-save as well and returns the carried result.
                        if (auditResult.Result(AuditingResult.Error))
                        {
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = adPriceBillEntity.BillNumberId,
                                Message = auditResult.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        if (auditResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // With WithAuditConfirm, the bill is committed, including any re-save,
                            // but it is not posted. The caller gets a WithAuditConfirm-type result instead.
                            db.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = adPriceBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = auditResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }
                        //保存成功后一定要更改状态,可能需要检查是否审核过一次
                        {
                            // Every other verification result marks the bill NoNeedAudit before it is
                            // posted. This uses the transaction context, so the change rolls back
                            // if posting fails.
                            BillAuditUpdateDto bills = new BillAuditUpdateDto { BillnumberID = adPriceBillEntity.BillNumberId, BillType = adPriceBillEntity.BillType, UpdateStatus = IfAuditStatus.NoNeedAudit };
                            // IDbContext here is the same object as db, which is why the status
                            // change shares the posting transaction.
                            auditingSrv.UpdateBillIfAudit(IDbContext, bills);
                        }
                    }
                    //开始过账
                    PassCore();
                    db.Commit();
                }
                catch (BillHandleResultException pEx)
                {
                    // Failures raised as BillHandleResultException, whether from verification,
                    // validation or posting, roll back every write made in this call, including
                    // the re-save and the NoNeedAudit status.
                    db.Rollback();
                    return pEx.HandleResult;
                }
                catch
                {
                    db.Rollback();
                    throw;
                }
            }
            // Reached only after a successful commit; the returns inside the using block bypass
            // it.
            return new BillHandleResult()
            {
                BillNumberid = adPriceBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }

        /// <summary>
        /// 获取调价单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public AdPriceBillOutputEntity LoadBill(long billNumberID)
        {
            // The empty instance is replaced by the queried index row, or the method throws before
            // returning it.
            var bill = new AdPriceBillOutputEntity();
            using (var dbLoad = DbContextFacotry.Create())
            {
                // One parameter set, with the bill type fixed to the price-change type instead of
                // taken from the caller, feeds both the index and the detail procedures.
                var dp = new SqlDbParameters()
                    .Add("@BillNumberID", billNumberID)
                    .Add("@BillType", BillType.CHANGE_PRICE_VCHTYPE);
                var adPriceBillOutputEntity = dbLoad.Query<AdPriceBillOutputEntity>(
                    "[Web_Query_AdPriceBillIndex]", dp, null, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // A missing index row becomes a MessageException and the details are never
                // queried; an index with no detail rows yields an empty Details list.
                if (adPriceBillOutputEntity == null) { throw new MessageException("单据不存在"); }
                bill = adPriceBillOutputEntity;
                List<AdPriceBillDetailOutputEntity> billDts = dbLoad.Query<AdPriceBillDetailOutputEntity>(
                    "[Web_Query_AdPriceBillDetail]", dp, null, commandType: CommandType.StoredProcedure).ToList();
                bill.Details = billDts;
            }
            return bill;
        }
        #region 数据基类相关操作

        /// <summary>
        /// 调价单保存核心
        /// </summary>
        void SaveCore()
        {
            //先实例化各个子模块
            BaseUtil = new BaseDomainService(IDbContext);
            // Both helpers are built on the transactional IDbContext, which Save or Pass must have
            // set first; validation runs before any write, so nothing is stored for a bill that
            // fails it.
            Validator = new AdPriceBillDomainValidator(IDbContext, adPriceBillEntity);
            {
                //验证
                Validator.ProcessValidation(true, false);
            }
            // The index must be written before the details, because for a new bill BillIndexSave
            // assigns the BillNumberId that the detail rows, annexes, custom columns and seed all
            // use.
            BillIndexSave();
            BillDetailDTSave();
            BaseUtil.SaveAnnex(adPriceBillEntity.BillType, adPriceBillEntity.FileIDList, adPriceBillEntity.BillNumberId);
            BaseUtil.CustomColumnsSave(adPriceBillEntity.BillNumberId, (int)adPriceBillEntity.BillType,
                adPriceBillEntity.UserDefineIndex, adPriceBillEntity.UserDefineDetail);
            //检查是否是首次放弃保存，首次放弃保存需要新建单据编码
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The seed is saved here only when BillCodeCreateTime is "0", while PassCore
                // handles "2", so a single setting value never triggers both, even when Pass runs
                // SaveCore and PassCore together.
                BaseUtil.SaveSeed(adPriceBillEntity.BillNumberId, adPriceBillEntity.BillDate,
                    adPriceBillEntity.BillType, adPriceBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 调价单过账核心
        /// </summary>
        void PassCore()
        {
            //先实例化各个子模块
            Validator = new AdPriceBillDomainValidator(IDbContext, adPriceBillEntity);
            {
                //审核
                Validator.PassProcessValidation();
            }
            // The validator is built and run before BaseUtil here, and BaseUtil is recreated on
            // the current context, so posting does not depend on SaveCore having run earlier in
            // the call.
            BaseUtil = new BaseDomainService(IDbContext);
            int result = 0;
            string msg = string.Empty;
            try
            {
                // The poster is the current session's EID, not the Poster stored on the bill; the
                // procedure reports its outcome through @intReturn and @strMsg.
                var dp = new SqlDbParameters()
                .Add("@Poster", SessionManager.EID)
                .Add("@intBillNumberID", adPriceBillEntity.BillNumberId)
                .Add("@intBillType", (int)adPriceBillEntity.BillType)
                .Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output)
                .Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // Runs on the open transaction, so the post commits or rolls back together with
                // everything else written in Pass.
                IDbContext.Execute("GP_Post_Adprice", dp, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                result = dp.Get<int>("@intReturn");
                msg = dp.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the call or from reading the outputs goes to ThrowError as a
                // PassError together with the original exception.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // A negative return is a failure: the procedure's own message is used when it supplied
            // one, otherwise a generic message with the code, so a return of -3 with an empty
            // message gives text ending in 【-3】.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{result}】");
            }
            //取方案检查单据是过账时修改完成，还是过账时修改编码，调价单过账的时候需要用日期获取编码，即使首次放弃保存过，也不能影响过账
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // With BillCodeCreateTime "2" the code seed is saved at posting time, using the
                // bill's date, regardless of what happened at save time.
                BaseUtil.SaveSeed(adPriceBillEntity.BillNumberId, adPriceBillEntity.BillDate,
                    adPriceBillEntity.BillType, adPriceBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 调价单索引表创建
        /// </summary>
        void BillIndexSave()
        {
            // A BillNumberId of -1 marks a bill with no index row yet, which is inserted; any
            // other value updates the existing row.
            if (adPriceBillEntity.BillNumberId == -1)
            {
                int result = 0;
                //新增
                try
                {
                    // A new index row is always written as a draft, with today's date as a
                    // yyyy-MM-dd string for LastUpdateTime; an empty OutputDeadLine is sent as
                    // null, and Maker, Reviser and Poster come from the bill itself.
                    var dp = new SqlDbParameters()
                    .Add("@BillDate", adPriceBillEntity.BillDate)
                    .Add("@BillCode", adPriceBillEntity.BillCode)
                    .Add("@BillType", adPriceBillEntity.BillType)
                    .Add("@EID", adPriceBillEntity.EID)
                    .Add("@KID", adPriceBillEntity.KID)
                    .Add("@DID", adPriceBillEntity.DID)
                    .Add("@SID", adPriceBillEntity.SID)
                    .Add("@OutputDeadLine", string.IsNullOrEmpty(adPriceBillEntity.OutputDeadLine) ? null : adPriceBillEntity.OutputDeadLine)
                    .Add("@Maker", adPriceBillEntity.Maker)
                    .Add("@Reviser", adPriceBillEntity.Reviser)
                    .Add("@Poster", adPriceBillEntity.Poster)
                    .Add("@LastUpdateTime", DateTime.Now.ToString("yyyy-MM-dd"))
                    .Add("@TotalMoney", adPriceBillEntity.TotalMoney)
                    .Add("@NTotalMoney", adPriceBillEntity.NTotalMoney)
                    .Add("@TotalQty", adPriceBillEntity.TotalQty)
                    .Add("@Period", adPriceBillEntity.Period)
                    .Add("@Explain", adPriceBillEntity.Explain)
                    .Add("@Comment", adPriceBillEntity.Comment)
                    .Add("@RedReason", adPriceBillEntity.RedReason)
                    .Add("@Draft", true)
                    .Add("@IfAudit", adPriceBillEntity.IfAudit)
                    .Add("@RedWord", adPriceBillEntity.RedWord)
                    .Add("@StockType", adPriceBillEntity.StockType)
                    .Add("@AdjustPriceType", adPriceBillEntity.AdjustPriceType)
                    .Add("@ImportType", adPriceBillEntity.ImportType)
                    .Add("@WriteOff", adPriceBillEntity.WriteOff)
                    .Add("@IsRevisedAfterChecked", adPriceBillEntity.IsRevisedAfterChecked)
                    .Add("@IsAppended", adPriceBillEntity.IsAppended)
                    .Add("@PrePriceNum", adPriceBillEntity.PrePriceNum)
                    .Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output)
                    .Add("@adjusttype", adPriceBillEntity.AdjustType);
                    // @returnValue carries the id of the new row, or a negative value when the
                    // insert fails.
                    IDbContext.Execute("Gp_InsertAdjustPriceIndex", dp, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    result = dp.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    // A SqlException of severity 16 with a message passes that message to the user
                    // unchanged; any other database error gets a generic index-creation message.
                    Logger.Error(ex);
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, $"系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    // This clause sees only non-SQL exceptions, because in C# an exception thrown
                    // from the SqlException handler above is never caught by a sibling catch of
                    // the same try.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, $"系统创建单据索引失败，请确认后重试！");
                }
                // A negative id fails the save with the code appended to the message, so -2 gives
                // text ending in -2.
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {result}");
                }
                // From here on the bill carries its real id, which BillDetailDTSave, the annex and
                // custom-column writes and the later audit steps all use.
                adPriceBillEntity.BillNumberId = result;
            }
            else
            {
                int result = 0;
                string msg = string.Empty;
                //修改
                try
                {
                    // The update records the current session's EID as reviser and, unlike the
                    // insert, sends OutputDeadLine as it is and leaves Maker, Poster, Draft and
                    // IfAudit out of the call.
                    var dp = new SqlDbParameters()
                    .Add("BillNumberId", adPriceBillEntity.BillNumberId)
                    .Add("BillDate", adPriceBillEntity.BillDate)
                    .Add("BillCode", adPriceBillEntity.BillCode)
                    .Add("BillType", adPriceBillEntity.BillType)
                    .Add("EID", adPriceBillEntity.EID)
                    .Add("KID", adPriceBillEntity.KID)
                    .Add("DID", adPriceBillEntity.DID)
                    .Add("SID", adPriceBillEntity.SID)
                    .Add("OutputDeadLine", adPriceBillEntity.OutputDeadLine)
                    .Add("Reviser", SessionManager.EID)
                    .Add("TotalMoney", adPriceBillEntity.TotalMoney)
                    .Add("NTotalMoney", adPriceBillEntity.NTotalMoney)
                    .Add("TotalQty", adPriceBillEntity.TotalQty)
                    .Add("Period", adPriceBillEntity.Period)
                    .Add("Explain", adPriceBillEntity.Explain)
                    .Add("Comment", adPriceBillEntity.Comment)
                    .Add("StockType", adPriceBillEntity.StockType)
                    .Add("AdjustPriceType", adPriceBillEntity.AdjustPriceType)
                    .Add("ImportType", adPriceBillEntity.ImportType)
                    .Add("@PrePriceNum", adPriceBillEntity.PrePriceNum)
                    .Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output)
                    .Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output)
                    .Add("@adjusttype", adPriceBillEntity.AdjustType);
                    IDbContext.Execute("Gp_UpdateAdjustPriceIndex", dp, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    result = dp.Get<int>("@intReturn");
                    // @strMsg is read so the procedure's text can be appended to the generic
                    // failure message below.
                    msg = dp.Get<string>("@strMsg");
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
                        BillHandleResultException.ThrowError(true, $"系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, $"系统更新单据索引失败，请确认后重试！");
                }
                if (result < 0)
                {
                    // The first call is conditioned on result == -1, the invalid or deleted draft
                    // case; any other negative value, such as -2, goes on to the generic message
                    // with the procedure's text appended.
                    BillHandleResultException.ThrowError(result == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {msg}");
                }
            }
        }

        /// <summary>
        /// 调价单明细保存
        /// </summary>
        void BillDetailDTSave()
        {
            //数据项分组
            string[] filterColumns = new string[] {"BillNumberID","Remarks","RedWord","PID","ChangeAllStock","InputCostPrice","GoodsNumber","ProduceDate","ValidDate",
                "GoodsCostPrice","GoodsCostorder","IsInputCostPrice","SID","KID","FromBillNumberID","FromBillType","FromBillID","ItemID","CargoId","Qty","UID","FloatUID",
                "FloatUnitRate","FloatQty","BeforePrice","BeforeTotal","Adrate","AfterPrice","AfterTotal","ChangeTotal","ShowOrder","Draft","IsIni","BillType"};

            // Columns are added in the order of the filterColumns array with no declared type, so
            // that order fixes the column layout of the table sent to the procedure, and each
            // value is held in string form.
            DataTable detailsTable = new DataTable();
            // Serial entries for all details are collected here and sent as a second table next to
            // the details.
            List<SerialEntity> entities = new List<SerialEntity>();
            //将数组转换为单独的列
            foreach (string s in filterColumns)
            {
                detailsTable.Columns.Add(s);
            }
            foreach (AdPriceBillDetailEntity detail in adPriceBillEntity.Details)
            {
                // Each detail's serial data is tagged with the bill id and its __RowIndex, the
                // same index that is written as ShowOrder below.
                BaseUtil.AppendSerialToTable(entities,
                    detail.Serial, detail.Remarks1, detail.Remarks2, adPriceBillEntity.BillNumberId, detail.__RowIndex);
                DataRow row = detailsTable.NewRow();
                // This is the id after BillIndexSave, so a new bill's details point to the freshly
                // inserted index row.
                row["BillNumberID"] = adPriceBillEntity.BillNumberId;
                row["Remarks"] = detail.Remarks;
                row["RedWord"] = detail.RedWord;
                row["PID"] = detail.PID;
                row["ChangeAllStock"] = detail.ChangeAllStock;
                row["InputCostPrice"] = detail.InputCostPrice;
                row["GoodsNumber"] = detail.GoodsNumber;
                row["ProduceDate"] = detail.ProduceDate;
                row["ValidDate"] = detail.ValidDate;
                // The cost price is kept only when Costing is 3, or Costing is 4 and the detail's
                // CostingMethod is 3; otherwise -1 is stored, so Costing 4 with CostingMethod 1
                // gives -1.
                row["GoodsCostPrice"] =
                    (UserConfigSetting.Costing == 3
                        || (UserConfigSetting.Costing == 4
                            && detail.CostingMethod == 3))
                        ? detail.GoodsCostPrice
                        : -1;
                row["GoodsCostOrder"] = detail.GoodsCostOrder;
                row["IsInputCostPrice"] = detail.IsInputCostPrice;
                // SID is taken from the bill header for every row, while KID comes from each
                // detail.
                row["SID"] = adPriceBillEntity.SID;
                row["KID"] = detail.KID;
                row["FromBillNumberID"] = detail.FromBillNumberID;
                row["FromBillType"] = detail.FromBillType;
                row["FromBillID"] = detail.FromBillID;
                row["ItemID"] = detail.ItemID;
                //调价单明细存的是详细货位id不是根据批号查出来的唯一货位id,现要求批号进价存码0，先进先出法存码0，别的先真实存
                row["CargoId"] =
                    (detail.CostingMethod == 2
                        || detail.CostingMethod == 0)
                        ? 0
                        : detail.CargoId;
                // Following the rule above, a detail with CostingMethod 0 or 2 gets CargoId 0
                // whatever it carried, while CostingMethod 1 keeps its own value.
                row["Qty"] = detail.Qty;
                row["UID"] = detail.UID;
                row["FloatUID"] = detail.FloatUID;
                row["FloatUnitRate"] = detail.FloatUnitRate;
                row["FloatQty"] = detail.FloatQty;
                row["BeforePrice"] = detail.BeforePrice;
                row["BeforeTotal"] = detail.BeforeTotal;
                // The adjustment rate is passed through ToPercentage before storage instead of
                // being stored as entered.
                row["Adrate"] = detail.Adrate.ToPercentage();
                row["AfterPrice"] = detail.AfterPrice;
                row["AfterTotal"] = detail.AfterTotal;
                row["ChangeTotal"] = detail.ChangeTotal;
                row["ShowOrder"] = detail.__RowIndex;
                // Draft comes from the bill here, whereas a newly inserted index row is always
                // written with Draft true.
                row["Draft"] = adPriceBillEntity.Draft;
                row["IsIni"] = detail.IsIni;
                row["BillType"] = (int)adPriceBillEntity.BillType;
                detailsTable.Rows.Add(row);
            }
            try
            {
                // Both tables go to one procedure call on the open transaction; with no details an
                // empty table is still sent.
                var costingLogs = new SqlDbParameters()
                .Add("@details", detailsTable)
                .Add("@Serials", entities.ToDataTable());
                IDbContext.Execute("GP_InsertAdPriceBillDT", costingLogs, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // Error handling matches BillIndexSave: a severity-16 message reaches the user as
                // it is, and anything else becomes a generic detail-creation message.
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, $"创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, $"创建单据明细失败，请确认后重试！");
            }
        }
        #endregion
    }
}
