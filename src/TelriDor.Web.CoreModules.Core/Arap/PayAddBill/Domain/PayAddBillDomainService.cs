/*
 * Saves and posts pay-add bills, doing the writes inside one database transaction and checking
 * with an auditing provider before and after them. Save and Pass both put the entity in
 * payAddBillEntity and read the bill's current audit status on a short-lived context. They then
 * open the shared DbContext transaction, in which SaveCore writes the header through
 * BillIndexSave, the detail rows through BillDetailDTSave, and the annex, account type and custom
 * column data. Pass then runs PassCore, which calls the posting procedure. A
 * BillHandleResultException rolls the transaction back and comes back as a BillHandleResult, while
 * any other exception rolls back and propagates; because the entity and the context live in
 * instance properties, one instance must not serve overlapping calls.
 */
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models.Auditing;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain
{
    public class PayAddBillDomainService : IPayAddBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Context of the current Save or Pass transaction. SaveCore, PassCore, BillIndexSave and
        /// BillDetailDTSave all run their commands on it and its Transaction, so it must be created
        /// and have a transaction begun before any of them is called.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being processed, set at the start of Save or Pass and read by every private
        /// step. BillIndexSave writes a newly inserted BillNumberId back into it, and the later
        /// steps rely on that id.
        /// </summary>
        protected PayAddBillEntity payAddBillEntity { get; set; }

        /// <summary>
        /// Source of every context this class opens: the shared transactional one, and the
        /// short-lived ones used for status queries, audit updates and loading.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt over the current DbContext in SaveCore and PassCore, so its writes join the open
        /// transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        protected IPayAddBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Defaults to the container's log; the SQL catch blocks log each exception here before
        /// turning it into a bill error.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public PayAddBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(PayAddBillEntity entity)
        {
            // A null entity is rejected before any database work starts.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            payAddBillEntity = entity;
            var auditingService = IocInstance.Resolve<IBillAuditingProvider>();
            // Starting audit state. For bills with IsIni set, no status is queried, so the header
            // is written with Wait.
            payAddBillEntity.IfAudit = IfAuditStatus.Wait;
            //验证单据是否待审核
            if (!payAddBillEntity.IsIni)
            {
                // The status lookup uses its own context, which is disposed before the save
                // transaction opens.
                using (DbContext db = DbContextFacotry.Create())
                {
                    var queryParams = new QueryBillStatusDto
                    {
                        BillnumberID = payAddBillEntity.BillNumberId,
                        BillType = payAddBillEntity.BillType,
                    };
                    var result = auditingService.QueryBillStatus(db, queryParams);
                    // The queried status is kept unless a branch below replaces it or stops the
                    // save.
                    payAddBillEntity.IfAudit = result;
                    // Wait and Cancel let the save go on, with the stored status reset to Audit.
                    if (result == IfAuditStatus.Wait || result == IfAuditStatus.Cancel)
                    {
                        //不处理继续处理
                        payAddBillEntity.IfAudit = IfAuditStatus.Audit;
                    }

                    // Check and AuditIng mean the bill is under audit, so the save is refused
                    // before anything is written.
                    if (result == IfAuditStatus.Check || result == IfAuditStatus.AuditIng)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = payAddBillEntity.BillNumberId,
                            Type = MsgType.Error,
                            Message = $"编号为：{payAddBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                        };
                    }
                    // A bill already approved (Yes) is likewise refused.
                    if (result == IfAuditStatus.Yes)
                    {
                        //已经审核
                        return new BillHandleResult()
                        {
                            BillNumberid = payAddBillEntity.BillNumberId,
                            Type = MsgType.Error,
                            Message = $"编号为：{payAddBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                        };
                    }
                }
            }

            // Assigned to the property rather than a local so that SaveCore and its helpers share
            // this context and its transaction.
            DbContext = DbContextFacotry.Create();
            try
            {
                DbContext.BeginTransaction();
                try
                {
                    // SaveCore's writes persist only through this Commit; a failure inside it
                    // leaves them to the rollback in the catch blocks.
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException resultExecption)
                {
                    // A business error carried by BillHandleResultException is rolled back and
                    // returned as the result instead of being thrown.
                    DbContext.Rollback();
                    var result = resultExecption.HandleResult;
                    return result;
                }
                catch
                {
                    // Any other exception is rolled back and rethrown unchanged.
                    DbContext.Rollback();
                    throw;
                }
            }
            finally { DbContext?.Dispose(); }

            //验证是否审核
            if (!payAddBillEntity.IsIni)
            {
                // After the commit, bills without IsIni go to the auditing provider. The mapper,
                // rebuilt on each call, copies the header and detail properties into the reason
                // objects that Verify takes.
                var mapperConfig = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<PayAddBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<PayAddBillDetailEntity, AuditingReasonDetailsParams>();
                });
                var mapper = mapperConfig.CreateMapper();
                var reason = mapper.Map<AuditingReasonParams>(payAddBillEntity);
                // Verify runs after the commit, so whatever it reports, the saved draft stays in
                // the database.
                var result = auditingService.Verify(reason);
                // VerifyFail is reported with State VALIDATE_ERR and the provider's message.
                if (result.Result(AuditingResult.VerifyFail))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = payAddBillEntity.BillNumberId,
                        State = BillHandleState.VALIDATE_ERR,
                        Type = MsgType.Error,
                        Message = result.Msg
                    };
                }

                // Success returns a dialog result that carries the provider's message in MetaData.
                if (result.Result(AuditingResult.Success))
                {
                    //不需要审核
                    return new BillHandleResult()
                    {
                        BillNumberid = payAddBillEntity.BillNumberId,
                        State = BillHandleState.SUC,
                        Type = MsgType.Dialog,
                        MetaData = result.Msg,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！"
                    };
                }
                // For NoAduit and NoKJAduit, the bill's audit flag is set back to Wait on a fresh
                // context, outside the committed save transaction. Control then falls through to
                // the plain success result.
                if (result.Result(AuditingResult.NoAduit) || result.Result(AuditingResult.NoKJAduit))
                {
                    using (DbContext db = DbContextFacotry.Create())
                    {
                        var auditUpdate = new BillAuditUpdateDto()
                        {
                            BillnumberID = payAddBillEntity.BillNumberId,
                            BillType = payAddBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.Wait
                        };
                        auditingService.UpdateBillIfAudit(db, auditUpdate);
                    }
                }
            }

            // Reached by IsIni bills and by any Verify outcome not handled above. entity and
            // payAddBillEntity are the same object here, so the BillCode shown is the saved one.
            return new BillHandleResult()
            {
                BillNumberid = payAddBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };
        }

        /// <summary>
        /// 保存并过账
        /// </summary>
        /// <param name="entity">单据实体</param>
        /// <returns></returns>
        public BillHandleResult Pass(PayAddBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            payAddBillEntity = entity;
            // Placeholder only; the query below overwrites it before it is read.
            IfAuditStatus status = IfAuditStatus.Audit;//初始化状态
            var auditingService = IocInstance.Resolve<IBillAuditingProvider>();
            using (DbContext db = DbContextFacotry.Create())
            {
                var queryParams = new QueryBillStatusDto
                {
                    BillnumberID = payAddBillEntity.BillNumberId,
                    BillType = payAddBillEntity.BillType,
                };
                // Unlike Save, Pass queries the status even for IsIni bills.
                status = auditingService.QueryBillStatus(db, queryParams);
                payAddBillEntity.IfAudit = status;
                //验证单据是否待审核
                if (status == IfAuditStatus.Wait || status == IfAuditStatus.Cancel)
                {
                    //不处理继续处理
                    payAddBillEntity.IfAudit = IfAuditStatus.Audit;
                }
                // Bills under audit are refused. An approved bill (Yes) is not refused here; it
                // skips re-verification below and goes straight to posting.
                if (status == IfAuditStatus.Check || status == IfAuditStatus.AuditIng)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = payAddBillEntity.BillNumberId,
                        Type = MsgType.Error,
                        Message = $"编号为：{payAddBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }
            // The shared context now holds one transaction covering the optional save, the audit
            // update and the posting.
            DbContext = DbContextFacotry.Create();
            try
            {
                DbContext.BeginTransaction();
                try
                {
                    // SaveCore runs only when either limit setting is true. Otherwise the entity's
                    // current values go straight to verification and posting without being
                    // rewritten here.
                    if (LimitSetting.LIMIT_PAY_ADD_BILL || LimitSetting.LIMIT_PAY_ADD_MODIFY)
                    {
                        SaveCore();
                    }
                    //防止已经审核的单据不需从新验证
                    if (status != IfAuditStatus.Yes)
                    {
                        //验证是否审核
                        var mapperConfig = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<PayAddBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<PayAddBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        var mapper = mapperConfig.CreateMapper();
                        var reason = mapper.Map<AuditingReasonParams>(payAddBillEntity);
                        // Verify sees the entity after SaveCore, so a new bill already carries the
                        // BillNumberId returned by the insert.
                        var result = auditingService.Verify(reason);
                        if (result.Result(AuditingResult.VerifyFail))
                        {
                            // Throwing here instead of returning sends control to the catch below,
                            // which rolls back the writes SaveCore made in this transaction.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = payAddBillEntity.BillNumberId,
                                Message = result.Msg,
                                Type = MsgType.Error
                            });
                        }

                        // On Success the transaction is committed and the method returns without
                        // running PassCore, so the posting procedure is not called in this case.
                        if (result.Result(AuditingResult.Success))
                        {
                            //不需要审核
                            DbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = payAddBillEntity.BillNumberId,
                                State = BillHandleState.SUC,
                                Type = MsgType.Dialog,
                                MetaData = result.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }


                        // Any other outcome marks the bill Wait inside this same transaction.
                        // Save, by contrast, does this on a separate context.
                        var auditUpdate = new BillAuditUpdateDto()
                        {
                            BillnumberID = payAddBillEntity.BillNumberId,
                            BillType = payAddBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.Wait
                        };
                        auditingService.UpdateBillIfAudit(DbContext, auditUpdate);
                    }
                    // Posting runs for approved bills and for the fall-through case above. Its
                    // failures surface as BillHandleResultException and undo everything in the
                    // transaction.
                    PassCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException resultExecption)
                {
                    DbContext.Rollback();
                    var result = resultExecption.HandleResult;
                    return result;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }
            finally { DbContext?.Dispose(); }

            // Success is reported only after the commit and the dispose in finally.
            return new BillHandleResult()
            {
                BillNumberid = payAddBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }

        /// <summary>
        /// 载入单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public PayAddBillOutputEntity LoadBill(Int64 billNumberID)
        {
            // Placeholder that is replaced by the header row. A missing header throws
            // MessageException instead of returning an empty bill.
            PayAddBillOutputEntity outputEntity = new PayAddBillOutputEntity();
            using (DbContext db = DbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);
                // Only the first row the procedure returns is used; FirstOrDefault yields null
                // when it returns none.
                var index = db.Query<PayAddBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", parameters, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (index == null)
                {
                    throw new MessageException("单据不存在");
                }
                outputEntity = index;

                // The same parameters object, holding only @billNumberID, serves the detail query,
                // whose rows are typed AddebtBillDetailOutputEntity.
                var details = db.Query<AddebtBillDetailOutputEntity>("[Web_Stat_AddebtBillDetailDraftQuery]", parameters, commandType: CommandType.StoredProcedure).ToList();
                outputEntity.Details = details;
            }
            return outputEntity;
        }

        /// <summary>
        /// 保存核心方法
        /// </summary>
        private void SaveCore()
        {
            // A fresh helper and validator are bound to the current transactional DbContext and
            // entity, and validation runs before any write.
            BaseUtil = new BaseDomainService(DbContext);
            //单据验证
            Validator = new PayAddBillDomainValidator(DbContext, payAddBillEntity);
            Validator.ProcessValidation();

            // For an IsIni bill that already exists, its earlier effect is removed before
            // rewriting and re-applied by SaveIniBillEffect at the end. A new bill (-1) has no
            // effect to remove.
            if (payAddBillEntity.IsIni && payAddBillEntity.BillNumberId != -1L)
            {
                BaseUtil.DelIniBillEffect(payAddBillEntity.BillNumberId, payAddBillEntity.BillType);
            }

            // BillIndexSave must come first. For a new bill it replaces the -1 BillNumberId with
            // the inserted id, which the detail, annex, account type, custom column, seed and
            // effect calls all use.
            BillIndexSave();

            BillDetailDTSave();

            BaseUtil.SaveAnnex(payAddBillEntity.BillType, payAddBillEntity.FileIDList, payAddBillEntity.BillNumberId);

            BaseUtil.SaveMultAtype(payAddBillEntity.MultAType, payAddBillEntity.BillNumberId, payAddBillEntity.BillType);

            BaseUtil.CustomColumnsSave(payAddBillEntity.BillNumberId, (int)payAddBillEntity.BillType, payAddBillEntity.UserDefineIndex, payAddBillEntity.UserDefineDetail);

            //保存种子
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The code seed is stored at save time only when BillCodeCreateTime is "0".
                // PassCore stores it under "2", and with any other value neither method stores it.
                BaseUtil.SaveSeed(payAddBillEntity.BillNumberId, payAddBillEntity.BillDate, payAddBillEntity.BillType, payAddBillEntity.BillCode);
            }

            if (payAddBillEntity.IsIni)
            {
                BaseUtil.SaveIniBillEffect(payAddBillEntity.BillNumberId, payAddBillEntity.BillType);
            }
        }

        /// <summary>
        /// 过账的时候核心方法
        /// </summary>
        private void PassCore()
        {
            //验证是否按顺序过账
            Validator = new PayAddBillDomainValidator(DbContext, payAddBillEntity);
            // The posting validator runs before the procedure, on the same context as the rest of
            // the transaction.
            Validator.PassProcessValidation();
            BaseUtil = new BaseDomainService(DbContext);
            int returnValue = 0;
            string returnStrMsg = string.Empty;
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // The poster is the session's EID, not the bill's EID.
                parameters.Add("@Poster", SessionManager.EID);
                parameters.Add("@intBillNumberID", payAddBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)payAddBillEntity.BillType);
                // GP_Post_ARAP reports its outcome through these two output parameters, which are
                // read back after the call.
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                DbContext.Execute("GP_Post_ARAP", parameters, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                returnValue = parameters.Get<int>("@intReturn");
                returnStrMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call is turned into a bill error of type
                // VALIDATE_ERR.
                BillHandleResultException.ThrowError(true, ErrorType.VALIDATE_ERR, ex);
            }

            // A negative return means failure. The procedure's own message is used when it sent
            // one; otherwise a generic message ends with the code, so -2 gives a message ending in
            // 【-2】.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(returnStrMsg), returnStrMsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{returnValue}】");
            }

            //保存种子
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // The seed is saved here only after a successful post and only when
                // BillCodeCreateTime is "2".
                BaseUtil.SaveSeed(payAddBillEntity.BillNumberId, payAddBillEntity.BillDate, payAddBillEntity.BillType, payAddBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 主表保存
        /// </summary>
        private void BillIndexSave()
        {
            // The header's CompleteTotal and NCompleteTotal are sums over the details, not values
            // taken from the entity. For example, details of 100 and 50.5 give the header 150.5,
            // and an empty Details list gives 0.
            decimal completeTotal = 0;
            decimal nuCompleteTotal = 0;

            foreach (var item in payAddBillEntity.Details)
            {
                completeTotal += item.CompleteTotal;
                nuCompleteTotal += item.NCompleteTotal;
            }

            // A BillNumberId of -1 marks a new bill, which is inserted; any other value updates
            // the existing header.
            if (payAddBillEntity.BillNumberId == -1L)
            {
                int intReturn = 0;
                //执行插入方法
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", payAddBillEntity.BillDate);
                    parameters.Add("@BillCode", payAddBillEntity.BillCode);
                    parameters.Add("@BillType", payAddBillEntity.BillType);
                    parameters.Add("@BID", payAddBillEntity.BID);
                    parameters.Add("@DealBID", payAddBillEntity.DealBID);
                    parameters.Add("@EID", payAddBillEntity.EID);
                    parameters.Add("@DID", payAddBillEntity.DID);
                    parameters.Add("@SID", payAddBillEntity.SID);
                    parameters.Add("@CID", payAddBillEntity.CID);
                    parameters.Add("@Rate", payAddBillEntity.Rate);
                    parameters.Add("@Maker", payAddBillEntity.Maker);
                    parameters.Add("@TotalMoney", payAddBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", payAddBillEntity.NTotalMoney);
                    parameters.Add("@PreferenceMoney", payAddBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", payAddBillEntity.NPreferenceMoney);
                    parameters.Add("@Period", payAddBillEntity.Period);
                    parameters.Add("@Explain", payAddBillEntity.Explain);
                    parameters.Add("@Comment", payAddBillEntity.Comment);
                    // New headers are always inserted as drafts.
                    parameters.Add("@Draft", true);
                    // IfAudit is the status settled earlier in Save or Pass.
                    parameters.Add("@IfAudit", payAddBillEntity.IfAudit);
                    parameters.Add("@IfYearBill", payAddBillEntity.IfYearBill);
                    parameters.Add("@IsIni", payAddBillEntity.IsIni);
                    parameters.Add("@SettleStyle", payAddBillEntity.SettleStyle);
                    parameters.Add("@SettleState", payAddBillEntity.SettleState);
                    parameters.Add("@ImportType", payAddBillEntity.ImportType);
                    parameters.Add("@ATID", payAddBillEntity.ATID);
                    parameters.Add("@ARAPACID", payAddBillEntity.ARAPACID);
                    parameters.Add("@ChargeOffBID", payAddBillEntity.ChargeOffBID);
                    parameters.Add("@ChargeOffType", payAddBillEntity.ChargeOffType);
                    parameters.Add("@ChargeOffTotal", payAddBillEntity.ChargeOffTotal);
                    parameters.Add("@NChargeOffTotal", payAddBillEntity.NChargeOffTotal);
                    parameters.Add("@CompleteTotal", completeTotal);
                    parameters.Add("@NCompleteTotal", nuCompleteTotal);
                    parameters.Add("@WriteOff",payAddBillEntity.WriteOff);
                    parameters.Add("@IsCheckAccount", payAddBillEntity.IsCheckAccount);
                    parameters.Add("@Reconciliation", payAddBillEntity.Reconciliation);
                    // The insert returns the new bill id in this output parameter.
                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    DbContext.Execute("Gp_InsertARAPIndex", parameters, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    intReturn = parameters.Get<int>("@returnValue");
                }
                catch (System.Data.SqlClient.SqlException sqlex)
                {
                    Logger.Error(sqlex);
                    // SQL errors of severity 16, the level commonly raised by RAISERROR for user
                    // errors, pass their own message through; other failures get a generic
                    // message. Both are logged first.
                    if (sqlex.Class == 16 && !string.IsNullOrEmpty(sqlex.Message))
                        BillHandleResultException.ThrowError(true, sqlex.Message);
                    else
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative id signals failure, and the code is included in the message.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {intReturn}");
                }
                // Storing the returned id here is what lets the detail rows and other writes
                // attach to the new bill; the return then skips the update branch.
                payAddBillEntity.BillNumberId = intReturn;
                return;
            }
            else
            {
                Int32 returnValue = 0;
                string returnStrMsg = string.Empty;
                //更新
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberId", payAddBillEntity.BillNumberId);
                    parameters.Add("@BillDate", payAddBillEntity.BillDate);
                    parameters.Add("@BillCode", payAddBillEntity.BillCode);
                    parameters.Add("@BillType", payAddBillEntity.BillType);
                    parameters.Add("@BID", payAddBillEntity.BID);
                    parameters.Add("@DealBID", payAddBillEntity.DealBID);
                    parameters.Add("@EID", payAddBillEntity.EID);
                    parameters.Add("@DID", payAddBillEntity.DID);
                    parameters.Add("@SID", payAddBillEntity.SID);
                    parameters.Add("@CID", payAddBillEntity.CID);
                    parameters.Add("@Rate", payAddBillEntity.Rate);
                    // Updates record the session's EID as reviser, while inserts record the
                    // entity's Maker.
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalMoney", payAddBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", payAddBillEntity.NTotalMoney);
                    parameters.Add("@PreferenceMoney", payAddBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", payAddBillEntity.NPreferenceMoney);
                    parameters.Add("@Period", payAddBillEntity.Period);
                    parameters.Add("@Explain", payAddBillEntity.Explain);
                    parameters.Add("@Comment", payAddBillEntity.Comment);
                    parameters.Add("@IfAudit", payAddBillEntity.IfAudit);
                    parameters.Add("@IfYearBill", payAddBillEntity.IfYearBill);
                    parameters.Add("@IsIni", payAddBillEntity.IsIni);
                    parameters.Add("@SettleStyle", payAddBillEntity.SettleStyle);
                    parameters.Add("@SettleState", payAddBillEntity.SettleState);
                    parameters.Add("@ImportType", payAddBillEntity.ImportType);
                    parameters.Add("@ATID", payAddBillEntity.ATID);
                    parameters.Add("@ARAPACID", payAddBillEntity.ARAPACID);
                    parameters.Add("@ChargeOffBID", payAddBillEntity.ChargeOffBID);
                    parameters.Add("@ChargeOffType", payAddBillEntity.ChargeOffType);
                    parameters.Add("@ChargeOffTotal", payAddBillEntity.ChargeOffTotal);
                    parameters.Add("@NChargeOffTotal", payAddBillEntity.NChargeOffTotal);
                    parameters.Add("@CompleteTotal", completeTotal);
                    parameters.Add("@NCompleteTotal", nuCompleteTotal);
                    parameters.Add("@WriteOff", payAddBillEntity.WriteOff);
                    parameters.Add("@IsCheckAccount", payAddBillEntity.IsCheckAccount);
                    parameters.Add("@Reconciliation", payAddBillEntity.Reconciliation);
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    DbContext.Execute("Gp_UpdateARAPIndex", parameters, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@intReturn");
                    returnStrMsg = parameters.Get<string>("@strMsg");
                }
                catch (System.Data.SqlClient.SqlException sqlex)
                {
                    Logger.Error(sqlex);
                    if (sqlex.Class == 16 && !string.IsNullOrEmpty(sqlex.Message))
                        BillHandleResultException.ThrowError(true, sqlex.Message);
                    else
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                // -1 means the draft is invalid or has been deleted, and it gets its own message.
                // Any other negative value, such as -4, produces the generic message ending in -4.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {returnValue}");
                }

            }
        }

        /// <summary>
        /// Writes all detail rows of the bill in one call, passed as a DataTable. It must run after
        /// BillIndexSave so that the BillNumberID column holds the real id.
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names and their order define the columns of the table sent as @details.
            string[] columnsName = new string[]
                {
                "BillNumberID", "Remarks", "BID", "RedWord", "TeamNo","SID",
	            "Total", "NTotal", "CompleteTotal", "NCompleteTotal", "IniCompleteTotal",
                "IniNCompleteTotal", "ChargeOffTotal", "NChargeOffTotal",
                "ShowOrder", "AlertDay", "IfStopMoney", "Draft",
                "IsIni", "Billtype"
                };

            // ShowOrder numbers rows from 1 in Details order, so three details get 1, 2 and 3.
            int showOrder = 1;
            DataTable addebtBillDetails = new DataTable();
            foreach (string columnName in columnsName)
            {
                // Columns are added without a type, so DataTable treats each as a string column
                // and converts the assigned values to text.
                addebtBillDetails.Columns.Add(columnName);
            }

            foreach (var item in payAddBillEntity.Details)
            {
                DataRow dr = addebtBillDetails.NewRow();
                dr["BillNumberID"] = payAddBillEntity.BillNumberId;
                dr["Remarks"] = item.Remarks;
                dr["BID"] = item.BID;
                dr["RedWord"] = item.RedWord;
                dr["TeamNo"] = item.TeamNo;
                // SID, Draft, IsIni and Billtype come from the header, so every row shares them.
                dr["SID"] = payAddBillEntity.SID;
                dr["Total"] = item.Total;
                dr["NTotal"] = item.NTotal;
                dr["CompleteTotal"] = item.CompleteTotal;
                dr["NCompleteTotal"] = item.NCompleteTotal;
                dr["IniCompleteTotal"] = item.IniCompleteTotal;
                dr["IniNCompleteTotal"] = item.IniNCompleteTotal;
                dr["ChargeOffTotal"] = item.ChargeOffTotal;
                dr["NChargeOffTotal"] = item.NChargeOffTotal;
                dr["ShowOrder"] = showOrder++;
                dr["AlertDay"] = item.AlertDay;
                dr["IfStopMoney"] = item.IfStopMoney;
                dr["Draft"] = true;
                dr["IsIni"] = payAddBillEntity.IsIni;
                dr["Billtype"] = (int)payAddBillEntity.BillType;
                addebtBillDetails.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@details", addebtBillDetails);
                // The procedure is called even when Details is empty, with a table of no rows.
                DbContext.Execute("Gp_InsertAdDebtBillDT", parameters, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException sqlex)
            {
                // Same severity-16 handling as the header writes, with a detail-specific fallback
                // message.
                Logger.Error(sqlex);
                if (sqlex.Class == 16 && !string.IsNullOrEmpty(sqlex.Message))
                    BillHandleResultException.ThrowError(true, sqlex.Message);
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
