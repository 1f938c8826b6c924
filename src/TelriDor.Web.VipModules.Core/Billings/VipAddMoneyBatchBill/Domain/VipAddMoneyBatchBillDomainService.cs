/*
 * Saves, posts and loads member stored-value batch top-up bills through stored procedures. Save
 * and Pass first read the bill's audit status in a short-lived context and turn away bills that
 * are under review. They then open a second context, store it in the IDbContext property, begin a
 * transaction and run SaveCore and, for Pass, PassCore. Both public methods set the shared
 * vipAddMoneyBatchBillEntity field, which every private helper reads, so the helpers only work
 * once one of them has set it and the context. Business failures travel as
 * BillHandleResultException, which becomes a rollback and a returned result; other exceptions are
 * rolled back and rethrown. LoadBill reads the header and detail rows by bill number.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Validation;
using TelriDor.Web.VipModules.Core.Common.Domain;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Domain
{
    /// <summary>
    /// 会员储值批次充值单--单据领域服务
    /// </summary>
    public class VipAddMoneyBatchBillDomainService : IVipAddMoneyBatchBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Context shared with the private helpers during a save or post. Save and Pass assign it
        /// in a using statement, so it is disposed when that block ends. The helpers pass its
        /// Transaction to every procedure call so that all their writes commit or roll back
        /// together.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill being handled, set by Save or Pass before any helper runs. It is the caller's
        /// object itself, so changes made here reach the caller: the reset IfAudit value, and the
        /// BillNumberId that BillIndexSave assigns to a new bill.
        /// </summary>
        protected VipAddMoneyBatchBillEntity vipAddMoneyBatchBillEntity { get; set; }

        /// <summary>
        /// Creates a fresh context for each step. The status check, the transactional save or post,
        /// the audit flag update and LoadBill each get their own context.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Helper for accounting types, custom columns and code seeds. It is rebuilt on the current
        /// IDbContext in SaveCore and PassCore, so it stays unset until one of them runs.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Validator for the current bill, rebuilt in SaveCore (save rules) and PassCore (posting
        /// rules) with the current context and entity.
        /// </summary>
        protected IVipAddMoneyBatchBillDomainValidator Validator { get; set; }

        public ILogger Logger { get; set; }

        /// <summary>
        /// Only the factory and logger are set here. The context, entity, helper and validator are
        /// all filled in per call.
        /// </summary>
        public VipAddMoneyBatchBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
            Logger = IocInstance.Log;
        }

        /// <summary>
        /// 保存单据 
        /// </summary>
        public BillHandleResult Save(VipAddMoneyBatchBillEntity entity)
        {
            #region 单据校验、保存

            if (entity == null)
            {
                // A null bill is rejected before any database work starts.
                throw new NullReferenceException(nameof(entity));
            }
            vipAddMoneyBatchBillEntity = entity;

            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            using (var db = DbContextFacotry.Create())
            {
                //判断单据是否审批中
                var queryB = new QueryBillStatusDto
                {
                    BillnumberID = vipAddMoneyBatchBillEntity.BillNumberId,
                    BillType = vipAddMoneyBatchBillEntity.BillType,
                };
                // The status is read in its own context and outside any transaction, so it
                // reflects what is already committed for this bill number and type.
                var iftype = auditingProvider.QueryBillStatus(db, queryB);
                vipAddMoneyBatchBillEntity.IfAudit = iftype;
                // A rejected bill, or one marked as needing no audit, is saved back as an original
                // draft. The reset value on the entity is what BillIndexSave writes as IfAudit.
                if (iftype == IfAuditStatus.TurnDown || iftype == IfAuditStatus.NoNeedAudit)
                {
                    vipAddMoneyBatchBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Bills waiting for audit, under audit or already approved cannot be saved again.
                // Each of these returns an error result without opening the write transaction.
                if (iftype == IfAuditStatus.WaitAudit || iftype == IfAuditStatus.Auditing)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = vipAddMoneyBatchBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{vipAddMoneyBatchBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
                if (iftype == IfAuditStatus.AuditedPass)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = vipAddMoneyBatchBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{vipAddMoneyBatchBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                    };
                }
            }


            // The context is stored in the shared property so that SaveCore and the helpers it
            // calls write inside this one transaction.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    SaveCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    IDbContext.Rollback();
                    // Validation and procedure failures arrive as BillHandleResultException. Their
                    // prepared result goes back to the caller after the rollback, so none of the
                    // index, detail or custom data is kept.
                    return e.HandleResult;
                }
                catch (Exception e)
                {
                    IDbContext.Rollback();
                    // Any other failure is rolled back first and then passed on to the caller.
                    throw e;
                }
            }

            #endregion

            #region 处理“保存后不过账” 且需要审核的单据

            //处理“保存后不过账” 且需要审核的单据
            var mapper =
                new MapperConfiguration(configExpression =>
                {
                    // The configuration maps the header onto the audit parameters and the detail
                    // type onto the detail parameter type, so AutoMapper can map the nested detail
                    // rows by matching member names.
                    configExpression.CreateMap<VipAddMoneyBatchBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<VipAddMoneyBatchBillDetailEntity, AuditingReasonDetailsParams>();
                }).CreateMapper();
            var auditingReasonParams = mapper.Map<AuditingReasonParams>(vipAddMoneyBatchBillEntity);
            // The custom field values are copied across by hand after mapping, so the audit check
            // sees the same user-defined values that CustomColumnsSave stored.
            auditingReasonParams.UserDefineIndex = vipAddMoneyBatchBillEntity.UserDefineIndex;
            auditingReasonParams.UserDefineDetail = vipAddMoneyBatchBillEntity.UserDefineDetail;
            //验证是否不过账；
            AuditingVerifyResult verifyResult =
                auditingProvider.Verify(auditingReasonParams);
            //验证无效
            if (verifyResult.Result(AuditingResult.Error))
            {
                // The audit check runs after the commit, so this error result reports the check's
                // message while the saved bill stays in the database.
                return new BillHandleResult()
                {
                    BillNumberid = vipAddMoneyBatchBillEntity.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = verifyResult.Msg
                };
            }
            //审核流程， 单据还未审核；
            if (verifyResult.Result(AuditingResult.WithAuditConfirm))
            {
                // The bill is saved but needs approval. The check's message goes back as MetaData
                // with the WithAuditConfirm type, and the audit flag is left unchanged.
                return new BillHandleResult()
                {
                    BillNumberid = vipAddMoneyBatchBillEntity.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithAuditConfirm,
                    MetaData = verifyResult.Msg,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }
            //审核流程， 单据已审核完成
            if (verifyResult.Result(AuditingResult.NotSet) || verifyResult.Result(AuditingResult.NotMatchConditions))
            {
                // When no audit rule is set or none matches, the bill is marked as needing no
                // audit. This uses a new context with no explicit transaction, separate from the
                // committed save.
                using (var DbContext = DbContextFacotry.Create())
                {
                    var upAuditStaus = new BillAuditUpdateDto
                    {
                        BillnumberID = vipAddMoneyBatchBillEntity.BillNumberId,
                        BillType = vipAddMoneyBatchBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.NoNeedAudit
                    };
                    auditingProvider.UpdateBillIfAudit(DbContext, upAuditStaus);
                }
            }
            #endregion
            // Reached for the no-audit outcomes and for any other verify result that none of the
            // checks above handled.
            return new BillHandleResult()
            {
                BillNumberid = vipAddMoneyBatchBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };


        }

        /// <summary>
        /// 单据过账
        /// </summary>
        public BillHandleResult Pass(VipAddMoneyBatchBillEntity entity)
        {
            #region 单据校验

            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            vipAddMoneyBatchBillEntity = entity;

            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // The initial draft value is always replaced by the status query below. It is declared
            // here because the transaction block later checks whether the bill was already
            // approved.
            var iftype = IfAuditStatus.OriginalDraft;

            using (var db = DbContextFacotry.Create())
            {
                //判断单据是否审批中
                var queryB = new QueryBillStatusDto
                {
                    BillnumberID = vipAddMoneyBatchBillEntity.BillNumberId,
                    BillType = vipAddMoneyBatchBillEntity.BillType,
                };
                iftype = auditingProvider.QueryBillStatus(db, queryB);
                vipAddMoneyBatchBillEntity.IfAudit = iftype;
                if (iftype == IfAuditStatus.TurnDown || iftype == IfAuditStatus.NoNeedAudit)
                {
                    vipAddMoneyBatchBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Unlike Save, Pass accepts an approved bill. Such a bill skips the audit check
                // below and goes straight to posting.
                if (iftype == IfAuditStatus.WaitAudit || iftype == IfAuditStatus.Auditing)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = vipAddMoneyBatchBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{vipAddMoneyBatchBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }

            #endregion

            #region 处理是草稿单据的过账


            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                var okResultMsg = string.Empty;
                try
                {
                    #region 保存

                    // The bill is re-saved in the posting transaction only when one of the two
                    // limit settings is on. Otherwise the posting works on the index and detail
                    // rows already in the database.
                    if (Config.LimitSetting.LIMIT_VIPCZ_BATCH_BILL ||
                        Config.LimitSetting.LIMIT_VIPCZ_BATCH_MODIFY)
                    {
                        SaveCore();
                    }

                    #endregion

                    #region 处理“保存后不过账” 且需要审核的单据

                    // Bills not yet approved go through the audit check first, using the entity as
                    // it stands after any re-save, including a BillNumberId just assigned to a new
                    // bill.
                    if (iftype != IfAuditStatus.AuditedPass)
                    {
                        //处理“保存后不过账” 且需要审核的单据
                        var mapper =
                            new MapperConfiguration(configExpression =>
                                {
                                    configExpression.CreateMap<VipAddMoneyBatchBillEntity, AuditingReasonParams>();
                                    configExpression.CreateMap<VipAddMoneyBatchBillDetailEntity, AuditingReasonDetailsParams>();
                                }
                            ).CreateMapper();
                        var auditingReasonParams = mapper.Map<AuditingReasonParams>(vipAddMoneyBatchBillEntity);
                        auditingReasonParams.UserDefineIndex = vipAddMoneyBatchBillEntity.UserDefineIndex;
                        auditingReasonParams.UserDefineDetail = vipAddMoneyBatchBillEntity.UserDefineDetail;

                        //过账验证是否不过账；
                        AuditingVerifyResult verifyResult = auditingProvider.Verify(auditingReasonParams);
                        //验证无效
                        if (verifyResult.Result(AuditingResult.Error))
                        {
                            // An audit error is thrown rather than returned, so the catch below
                            // rolls back any re-save made in this transaction.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = vipAddMoneyBatchBillEntity.BillNumberId,
                                Message = verifyResult.Msg,
                                Type = MsgType.WithError
                            });
                        }

                        //审核流程， 单据还未审核；
                        if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // The re-save is committed and the method returns before PassCore, so
                            // a bill that needs approval is stored but not posted.
                            IDbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = vipAddMoneyBatchBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = verifyResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }

                        var upAuditStaus = new BillAuditUpdateDto
                        {
                            BillnumberID = vipAddMoneyBatchBillEntity.BillNumberId,
                            BillType = vipAddMoneyBatchBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        // Any other verify outcome marks the bill as needing no audit inside the
                        // same transaction, so the flag and the posting commit or roll back
                        // together.
                        auditingProvider.UpdateBillIfAudit(IDbContext, upAuditStaus);
                    }

                    #endregion

                    // PassCore writes its result message through the ref argument. This method
                    // does not read that message afterwards.
                    PassCore(ref okResultMsg);
                    IDbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    IDbContext.Rollback();
                    // The rollback also undoes any re-save and the audit flag update made earlier
                    // in this transaction.
                    return e.HandleResult;
                }
                catch (Exception e)
                {
                    IDbContext.Rollback();
                    throw e;
                }
            }

            #endregion

            return new BillHandleResult()
            {
                BillNumberid = vipAddMoneyBatchBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }

        /// <summary>
        /// 读取数据库单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public VipAddMoneyBatchBillOutputEntity LoadBill(long billNumberID)
        {
            // This empty instance is always replaced by the header row or left behind when the
            // method throws.
            VipAddMoneyBatchBillOutputEntity entity = new VipAddMoneyBatchBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                // The same parameter set, holding only the bill number, is reused for both the
                // header and the detail procedure.
                var paramters = new SqlDbParameters();
                paramters.Add("@billNumberID", billNumberID);

                VipAddMoneyBatchBillOutputEntity voEntity = db.Query<VipAddMoneyBatchBillOutputEntity>("[Web_Stat_VIPChargeIndexQuery]", paramters, commandType: CommandType.StoredProcedure).FirstOrDefault();

                if (voEntity == null)
                {
                    // A bill number with no header row raises MessageException, and the detail
                    // query is never run.
                    throw new MessageException("单据不存在");
                }
                else
                {
                    entity = voEntity;
                }

                var voDetailEntitys = db.Query<VipAddMoneyBatchBillOutputDetailEntity>("[Web_Stat_VIPChargeBillQuery]", paramters, commandType: CommandType.StoredProcedure).ToList();

                // If the detail procedure returns no rows, the bill gets an empty detail list.
                entity.Details = voDetailEntitys;
            }


            return entity;
        }

        #region 通用方法

        /// <summary>
        /// Validation runs before any write, so a bill that fails it writes nothing. The index must
        /// be saved before the details and custom columns, because for a new bill it supplies the
        /// BillNumberId that all later writes use.
        /// </summary>
        private void SaveCore()
        {
            BaseUtil = new BaseDomainService(IDbContext);
            Validator = new VipAddMoneyBatchBillDomainValidator(IDbContext, vipAddMoneyBatchBillEntity);
            Validator.ProcessValidation();
            //创建单据索引
            BillIndexSave();

            //创建单据明细
            BillDetailDTSave();

            //保存核算类别
            BaseUtil.SaveMultAtype(vipAddMoneyBatchBillEntity.MultAType, vipAddMoneyBatchBillEntity.BillNumberId, vipAddMoneyBatchBillEntity.BillType);

            //保存自定义字段
            BaseUtil.CustomColumnsSave(vipAddMoneyBatchBillEntity.BillNumberId, (int)vipAddMoneyBatchBillEntity.BillType,
                vipAddMoneyBatchBillEntity.UserDefineIndex, vipAddMoneyBatchBillEntity.UserDefineDetail);
            // The code seed is stored at save time only when this setting is "0". PassCore stores
            // it at posting time when the setting is "2".
            if (Config.UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(vipAddMoneyBatchBillEntity.BillNumberId, vipAddMoneyBatchBillEntity.BillDate, vipAddMoneyBatchBillEntity.BillType, vipAddMoneyBatchBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 创建/更新单据索引
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberId of -1 marks a bill not yet in the database. Any other value updates
            // the existing index row.
            if (vipAddMoneyBatchBillEntity.BillNumberId == -1)
            {
                //新建单据
                var result = 0;

                try
                {
                    var sqlParams = new SqlDbParameters();
                    sqlParams.Add("BillDate", vipAddMoneyBatchBillEntity.BillDate);
                    sqlParams.Add("BillCode", vipAddMoneyBatchBillEntity.BillCode);
                    sqlParams.Add("BillType", vipAddMoneyBatchBillEntity.BillType);
                    sqlParams.Add("BID", vipAddMoneyBatchBillEntity.BID);
                    // The flag is true only when more than one accounting type is attached. For
                    // example, 2 entries give true and 1 gives false.
                    sqlParams.Add("IfMulAccount", vipAddMoneyBatchBillEntity.MultAType.Count > 1);
                    sqlParams.Add("AlertDay", vipAddMoneyBatchBillEntity.AlertDay);
                    sqlParams.Add("AID", vipAddMoneyBatchBillEntity.AID);
                    // DealBID is filled from the same BID value as the BID parameter.
                    sqlParams.Add("DealBID", vipAddMoneyBatchBillEntity.BID);
                    sqlParams.Add("EID", vipAddMoneyBatchBillEntity.EID);
                    sqlParams.Add("DID", vipAddMoneyBatchBillEntity.DID);
                    sqlParams.Add("SID", vipAddMoneyBatchBillEntity.SID);
                    sqlParams.Add("Maker", vipAddMoneyBatchBillEntity.Maker);
                    sqlParams.Add("TotalMoney", vipAddMoneyBatchBillEntity.TotalMoney);
                    sqlParams.Add("TotalInMoney", vipAddMoneyBatchBillEntity.TotalInMoney);
                    sqlParams.Add("PreferenceMoney", vipAddMoneyBatchBillEntity.PreferenceMoney);
                    sqlParams.Add("Period", vipAddMoneyBatchBillEntity.Period);
                    sqlParams.Add("Explain", vipAddMoneyBatchBillEntity.Explain);
                    sqlParams.Add("Comment", vipAddMoneyBatchBillEntity.Comment);
                    // The index is always written as a draft here. Posting is left to PassCore.
                    sqlParams.Add("Draft", true);
                    sqlParams.Add("IfAudit", vipAddMoneyBatchBillEntity.IfAudit);
                    sqlParams.Add("ImportType", vipAddMoneyBatchBillEntity.ImportType);
                    sqlParams.Add("ATID", vipAddMoneyBatchBillEntity.ATID);
                    sqlParams.Add("ARAPACID", vipAddMoneyBatchBillEntity.ARAPACID);
                    sqlParams.Add("IsCheckAccount", vipAddMoneyBatchBillEntity.IsCheckAccount);
                    sqlParams.Add("Reconciliation", vipAddMoneyBatchBillEntity.Reconciliation);

                    // The procedure reports the new bill number, or a negative code, through this
                    // output parameter.
                    sqlParams.Add("@returnValue", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                    IDbContext.Execute("Gp_InsertVIPChargeIndex", sqlParams, IDbContext.Transaction,
                        commandType: CommandType.StoredProcedure);

                    result = sqlParams.Get<int>("@returnValue");
                }
                catch (SqlException e)
                {
                    Logger.Error(e);
                    // SQL errors of severity 16 that carry text pass their own message on to the
                    // caller. Other SQL errors get the generic index-creation message.
                    if (e.Class == 16 && string.IsNullOrEmpty(e.Message) == false)
                    {
                        BillHandleResultException.ThrowError(true, e.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, $"系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception e)
                {
                    // Any other failure, including one raised while building the parameters, is
                    // logged and turned into the generic index-creation message.
                    Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                if (result < 0)
                {
                    // A negative result is reported with the code appended to the message. For
                    // example, -2 ends the message with " -2".
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {result}");
                }

                // From here on the entity carries the new bill number. The detail rows, accounting
                // types, custom columns, seed and posting all depend on this value.
                vipAddMoneyBatchBillEntity.BillNumberId = result;
            }
            else
            {
                //更新单据
                var result = 0;
                var msg = string.Empty;

                try
                {
                    var sqlParams = new SqlDbParameters();
                    sqlParams.Add("BillNumberId", vipAddMoneyBatchBillEntity.BillNumberId);
                    sqlParams.Add("BillDate", vipAddMoneyBatchBillEntity.BillDate);
                    sqlParams.Add("BillCode", vipAddMoneyBatchBillEntity.BillCode);
                    sqlParams.Add("BillType", vipAddMoneyBatchBillEntity.BillType);
                    sqlParams.Add("BID", vipAddMoneyBatchBillEntity.BID);
                    sqlParams.Add("IfMulAccount", vipAddMoneyBatchBillEntity.MultAType.Count > 1);
                    sqlParams.Add("AlertDay", vipAddMoneyBatchBillEntity.AlertDay);
                    sqlParams.Add("AID", vipAddMoneyBatchBillEntity.AID);
                    sqlParams.Add("DealBID", vipAddMoneyBatchBillEntity.BID);
                    sqlParams.Add("EID", vipAddMoneyBatchBillEntity.EID);
                    sqlParams.Add("DID", vipAddMoneyBatchBillEntity.DID);
                    sqlParams.Add("SID", vipAddMoneyBatchBillEntity.SID);
                    // An update records the current session user as Reviser. A new bill records
                    // the entity's Maker instead.
                    sqlParams.Add("Reviser", SessionManager.EID);
                    sqlParams.Add("TotalMoney", vipAddMoneyBatchBillEntity.TotalMoney);
                    sqlParams.Add("TotalInMoney", vipAddMoneyBatchBillEntity.TotalInMoney);
                    sqlParams.Add("PreferenceMoney", vipAddMoneyBatchBillEntity.PreferenceMoney);
                    sqlParams.Add("Period", vipAddMoneyBatchBillEntity.Period);
                    sqlParams.Add("Explain", vipAddMoneyBatchBillEntity.Explain);
                    sqlParams.Add("Comment", vipAddMoneyBatchBillEntity.Comment);
                    sqlParams.Add("Draft", true);
                    sqlParams.Add("IfAudit", vipAddMoneyBatchBillEntity.IfAudit);
                    sqlParams.Add("ImportType", vipAddMoneyBatchBillEntity.ImportType);
                    sqlParams.Add("ATID", vipAddMoneyBatchBillEntity.ATID);
                    sqlParams.Add("ARAPACID", vipAddMoneyBatchBillEntity.ARAPACID);
                    sqlParams.Add("IsCheckAccount", vipAddMoneyBatchBillEntity.IsCheckAccount);
                    sqlParams.Add("Reconciliation", vipAddMoneyBatchBillEntity.Reconciliation);

                    sqlParams.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                    // The procedure reports its status code here and its message in the text
                    // output below.
                    sqlParams.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);

                    IDbContext.Execute("Gp_UpdateVIPChargeIndex", sqlParams, IDbContext.Transaction,
                        commandType: CommandType.StoredProcedure);

                    result = sqlParams.Get<int>("@intReturn");
                    msg = sqlParams.Get<string>("@strMsg");
                }
                catch (SqlException e)
                {
                    Logger.Error(e);
                    if (e.Class == 16 && string.IsNullOrEmpty(e.Message) == false)
                    {
                        BillHandleResultException.ThrowError(true, e.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, $"系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }

                //更新单据索引异常判断
                if (result < 0)
                {
                    // A -1 result gets its own message about an invalid or deleted draft. Any
                    // other negative value falls to the generic update message, which carries the
                    // procedure's text.
                    BillHandleResultException.ThrowError(result == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {msg}");
                }
            }
        }

        /// <summary>
        /// 创建/更新单据明细
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names set the shape of the table passed to the detail procedure. Columns added
            // by name alone hold strings, so each value below is stored as text in the DataTable.
            string[] columns = {
                "BillNumberId",
                "BillType",
                "VIPID",
                "ExpiryDate",
                "BeforeChargeMoney",
                "AfterChargeMoney",
                "ChargeMoney",
                "TotalInMoney",
                "PreferenceMoney",
                "Draft",
                "RedWord",
                "Remarks",
                "ShowOrder",
            };

            var dt = new DataTable();
            foreach (string column in columns)
            {
                dt.Columns.Add(column);
            }

            // One row is built per detail line. If the bill has no details, an empty table is
            // still sent.
            foreach (var item in vipAddMoneyBatchBillEntity.Details)
            {
                var row = dt.NewRow();
                // Every row takes the header's bill number, which for a new bill is the one
                // BillIndexSave just assigned.
                row["BillNumberId"] = vipAddMoneyBatchBillEntity.BillNumberId;
                row["BillType"] = (int)vipAddMoneyBatchBillEntity.BillType;
                row["VIPID"] = item.VipId;
                row["ExpiryDate"] = item.ExpiryDate;
                row["BeforeChargeMoney"] = item.BeforeChargeMoney;
                row["AfterChargeMoney"] = item.AfterChargeMoney;
                row["ChargeMoney"] = item.ChargeMoney;
                row["TotalInMoney"] = item.TotalInMoney;
                row["PreferenceMoney"] = item.PreferenceMoney;

                // Draft and RedWord come from the header, so all rows share them. ShowOrder keeps
                // each line's __RowIndex.
                row["Draft"] = vipAddMoneyBatchBillEntity.Draft;
                row["RedWord"] = vipAddMoneyBatchBillEntity.RedWord;
                row["Remarks"] = item.Remarks;
                row["ShowOrder"] = item.__RowIndex;

                dt.Rows.Add(row);
            }

            var returnValue = 0;
            var msg = string.Empty;
            try
            {
                var sqlParams = new SqlDbParameters();
                // The whole table goes to the procedure as one parameter, so all detail lines are
                // written in a single call within the bill's transaction.
                sqlParams.Add("@details", dt);
                sqlParams.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                sqlParams.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);

                IDbContext.Execute("GP_InsertVipAddMoneyBatchBillDT", sqlParams, IDbContext.Transaction,
                        commandType: CommandType.StoredProcedure);

                returnValue = sqlParams.Get<int>("@intReturn");
                msg = sqlParams.Get<string>("@strMsg");
            }
            catch (SqlException e)
            {
                Logger.Error(e);
                // As with the index, SQL errors of severity 16 that carry text show their own
                // message. Other failures use the generic detail-creation message.
                if (e.Class == 16 && string.IsNullOrEmpty(e.Message) == false)
                {
                    BillHandleResultException.ThrowError(true, e.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }

            if (returnValue < 0)
            {
                // A negative return code is reported with the message the procedure returned in
                // its text output.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);
            }
        }

        /// <summary>
        /// Runs only inside Pass's transaction, after any re-save and audit handling. Posting
        /// validation runs before the posting procedure, and the helper is rebuilt for the seed
        /// step at the end.
        /// </summary>
        private void PassCore(ref string okResultMsg)
        {
            Validator = new VipAddMoneyBatchBillDomainValidator(IDbContext, vipAddMoneyBatchBillEntity);
            Validator.PassProcessValidation();
            BaseUtil = new BaseDomainService(IDbContext);

            var result = 0;
            var msg = string.Empty;

            try
            {
                var sqlParams = new SqlDbParameters();
                // The current session user is recorded as the poster.
                sqlParams.Add("@Poster", SessionManager.EID);
                sqlParams.Add("@intBillNumberID", vipAddMoneyBatchBillEntity.BillNumberId);
                sqlParams.Add("@intBillType", (int)vipAddMoneyBatchBillEntity.BillType);
                sqlParams.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                sqlParams.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);

                IDbContext.Execute("GP_POST_VipCharge", sqlParams, IDbContext.Transaction,
                       commandType: CommandType.StoredProcedure);

                result = sqlParams.Get<int>("@intReturn");
                msg = sqlParams.Get<string>("@strMsg");
            }
            catch (Exception e)
            {
                // Every exception from the posting call, including SQL errors, is wrapped and
                // recorded through ErrorType.PassError.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, e);
            }

            if (result < 0)
            {
                // A negative code is raised with the procedure's message when it returns one.
                // Otherwise the generic posting message includes the code, so -3 ends in 【-3】.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{result}】");
            }

            // The seed is stored after a successful posting only when the setting is "2". SaveCore
            // handles the "0" case, and other values store it in neither method.
            if (Config.UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(vipAddMoneyBatchBillEntity.BillNumberId, vipAddMoneyBatchBillEntity.BillDate, vipAddMoneyBatchBillEntity.BillType, vipAddMoneyBatchBillEntity.BillCode);
            }
        }

        #endregion
    }
}
