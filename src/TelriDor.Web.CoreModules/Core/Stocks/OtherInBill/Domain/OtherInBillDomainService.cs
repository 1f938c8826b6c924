/*
 * Saves, posts, imports and loads "other inbound" stock bills through stored procedures, wrapping
 * each public operation in its own database context and, except in ImportBill and the AllModify
 * pair, its own transaction. Save and Pass first read the bill's audit status on a short-lived
 * context and reject bills under audit. Both then run SaveCore, which writes the index, details,
 * attachments, quantities, custom columns and code seed. Pass additionally runs the auditing check
 * and PassCore, which calls the posting procedure. The class keeps the bill being processed and
 * the current context in instance properties, so every private step reads the state that the
 * calling public method set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using System.Data;
using Galbenia.Web;
using Galbenia.Dependency;
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.Auditing;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain
{
    /// <summary>
    ///其他入库领域服务
    /// </summary>
    public class OtherInBillDomainService : IOtherInBillDomainService, ITransientDependency
    {
        #region 属性和构造方法

        /// <summary>
        /// 数据访问上下文
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill being processed, shared by every private step. BillIndexSave writes a newly
        /// generated BillNumberId back into it, and later steps read that value.
        /// </summary>
        protected OtherInBillEntity otherInBillEntity { get; set; }

        /// <summary>
        /// Factory used to open a fresh context for status reads, transactions and LoadBill.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Recreated by SaveCore and PassCore so it is bound to whichever IDbContext is current at
        /// that moment.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Recreated on each SaveCore and PassCore call with the current context and bill.
        /// </summary>
        protected IOtherInBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Defaults to the container's log. The catch blocks in BillIndexSave and BillDetailDTSave
        /// write database failures here before turning them into bill errors.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 初始化一个<see cref="OtherInBillDomainService"/>类型的新实例
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public OtherInBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        #endregion

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(OtherInBillEntity entity)
        {
            #region 验证

            // A null bill fails before any context is opened.
            if (entity == null)
            {
                throw new NullReferenceException("OtherInBillEntity");
            }

            // Stored by reference, so changes made later, such as IfAudit and a new BillNumberId,
            // also show on the caller's object.
            otherInBillEntity = entity;

            #endregion

            // The same provider serves both the status query before saving and the Verify call
            // after the commit.
            IBillAuditingProvider auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            #region 检查单据是否可修改

            IfAuditStatus IfAudit;
            // The status is read on its own context, outside the save transaction that follows.
            using (var db = DbContextFacotry.Create())
            {
                var queryParam = new QueryBillStatusDto()
                {
                    BillnumberID = otherInBillEntity.BillNumberId,
                    BillType = otherInBillEntity.BillType
                };
                IfAudit = auditingProvider.QueryBillStatus(db, queryParam);
                otherInBillEntity.IfAudit = IfAudit;

                // A bill that needs no audit or was turned down is saved as OriginalDraft. Any
                // other status is written back exactly as queried.
                if (IfAudit == IfAuditStatus.NoNeedAudit || IfAudit == IfAuditStatus.TurnDown) {
                    otherInBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Bills in audit or waiting for audit are refused. Unlike Pass, Save also refuses
                // bills already approved.
                if (IfAudit == IfAuditStatus.Auditing || IfAudit == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = otherInBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{otherInBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
                else if (IfAudit == IfAuditStatus.AuditedPass)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = otherInBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{otherInBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                    };

                }
            }

            #endregion

            // Assigning the property lets SaveCore and its helpers use this transactional context.
            // It is disposed when the block ends.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    SaveCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Business failures from SaveCore are rolled back and returned as a result.
                    // Any other exception is rolled back and rethrown.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    IDbContext.Rollback();
                    throw;
                }
            }

            // Runs only after the commit, so the save stays committed whatever the auditing
            // verification returns below.
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<OtherInBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<OtherInBillDetailEntity, AuditingReasonDetailsParams>();
            });

            var reasonParams = config.CreateMapper().Map<AuditingReasonParams>(otherInBillEntity);

            // The user-defined header and detail values are copied by hand after mapping.
            reasonParams.UserDefineIndex = otherInBillEntity.UserDefineIndex;
            reasonParams.UserDefineDetail = otherInBillEntity.UserDefineDetail;

            AuditingVerifyResult auditingResult = auditingProvider.Verify(reasonParams);

            // An Error result is returned as an error message, but the bill data saved above stays
            // committed.
            if (auditingResult.Result(AuditingResult.Error))
            {
                return new BillHandleResult()
                {
                    BillNumberid = otherInBillEntity.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = auditingResult.Msg
                };
            }
            else if (auditingResult.Result(AuditingResult.WithAuditConfirm))
            {
                return new BillHandleResult()
                {
                    BillNumberid = otherInBillEntity.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithAuditConfirm,
                    MetaData = auditingResult.Msg,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }
            else //成功
            {
                // Only NotMatchConditions and Success mark the bill NoNeedAudit, using a separate
                // context. Any other result reaches the OK message without an update.
                if (auditingResult.Result(AuditingResult.NotMatchConditions) || auditingResult.Result(AuditingResult.Success))
                {
                    using (var db = DbContextFacotry.Create())
                    {
                        var bid = new BillAuditUpdateDto()
                        {
                            BillnumberID = otherInBillEntity.BillNumberId,
                            BillType = otherInBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        auditingProvider.UpdateBillIfAudit(db, bid);
                    }
                }
                return new BillHandleResult()
                {
                    BillNumberid = otherInBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }
        }

        /// <summary>
        /// Works inside the caller's context and opens a transaction only when none is open.
        /// Because of that, the later HasBeginTransaction checks find a transaction open, and this
        /// method commits or rolls back whichever one the context holds.
        /// </summary>
        public ResultInfo ImportBill(IDbContext dbContext, OtherInBillEntity entity)
        {
            IDbContext = dbContext;
            if (!dbContext.HasBeginTransaction()) dbContext.BeginTransaction();

            ResultInfo ri = new ResultInfo();

            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            try
            {
                // This marker reaches the index procedures as @ImportType.
                entity.ImportType = -989;
                otherInBillEntity = entity;
                SaveCore();
                // Runs the audit check procedure on the same context and transaction as the save,
                // and only after SaveCore has succeeded.
                UpdateBillAuditState(dbContext, entity);
                // The import is logged as a draft operation of type BillImport.
                RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, entity.BillCode, entity.BillDate, entity.BID, entity.EID, entity.DID, entity.TotalMoney, BillOperationType.BillImport, true);

                ri.Success("");

                if (dbContext.HasBeginTransaction()) dbContext.Commit();

                return ri;
            }
            catch (BillHandleResultException ex)
            {
                string message = ex.HandleResult.Message;
                // A message asking whether the system should generate a new bill code becomes a
                // plain "bill code duplicated, import failed" error. Any other message is passed
                // through unchanged.
                if (message.IndexOf("是否由系统自动生成新的单据编号？") > -1) //是系统自动生成新的编号引起的
                {
                    message = "单据编号重复，导入失败！";
                }

                if (dbContext.HasBeginTransaction()) dbContext.Rollback();
                ri.Error(message);
                return ri;
            }
        }

        /// <summary>
        /// 记录操作日志
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <param name="BillCode"></param>
        /// <param name="BillDate"></param>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <param name="did"></param>
        /// <param name="ntotalmoney"></param>
        /// <param name="type"></param>
        /// <param name="draft"></param>
        public void RecordBillOperationLog(Int64 BillNumberID, Int32 BillType, string BillCode, string BillDate, int bid, int eid, int did, decimal ntotalmoney, BillOperationType type, bool draft)
        {
            // The logger is resolved by name. Nothing is written if it cannot be resolved or if
            // IsWrite refuses this log.
            var logger = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            if (logger != null)
            {
                if (logger.IsWrite("BillOperationLogExecute"))
                {
                    IHashObject context = new HashObject();
                    context.Add("billnumberid", BillNumberID);
                    context.Add("billtype", BillType);
                    context.Add("billcode", BillCode);
                    context.Add("billdate", BillDate);
                    context.Add("bid", bid);
                    context.Add("eid", eid);
                    context.Add("did", did);
                    context.Add("ntotalmoney", ntotalmoney);
                    context.Add("operationtype", type);
                    // The operator is taken from the session, which can differ from the eid passed
                    // in as a bill field.
                    context.Add("operateeid", SessionManager.EID);
                    context.Add("draft", draft);
                    context.Add("ip", this.GetIP());

                    LogWrite.BillOperation(context);
                }
            }
        }

        /// <summary>
        /// Returns null when there is no current HTTP context or request, such as when the method
        /// runs outside a web request.
        /// </summary>
        private string GetIP()
        {
            if (HttpContext.Current == null) return null;

            var request = HttpContext.Current.Request;
            if (request == null) return null;

            // Sources are tried in order: the X-Forwarded-For header, then REMOTE_ADDR, then
            // UserHostAddress. Each later one is used only when the previous one is empty.
            var ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }
            string pattern = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, pattern))
            {
                return ip;
            }

            // Any missing or non-matching address is logged as the loopback address.
            return "127.0.0.1";
        }

        /// <summary>
        /// 更新单据状态
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        public void UpdateBillAuditState(IDbContext dbContext, OtherInBillEntity entity)
        {
            // Passes the bill's id, type and DID to the audit check procedure, pointed at the
            // stock index table.
            SqlDbParameters sql = new SqlDbParameters();
            sql.Add("@BillNumberId", entity.BillNumberId);
            sql.Add("@BillType", (int)entity.BillType);
            sql.Add("@DID", entity.DID);
            sql.Add("@TableName", "Bill_StockIndex");

            // The command runs on the IDbContext property with the transaction of the dbContext
            // argument. ImportBill sets both to the same context before calling.
            IDbContext.Execute("GP_BillAuditCheck", sql, dbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(OtherInBillEntity entity)
        {
            #region 验证

            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            otherInBillEntity = entity;

            #endregion

            // This initial value is always replaced by the status query below.
            IfAuditStatus IfAudit = IfAuditStatus.OriginalDraft;

            IBillAuditingProvider auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            #region 判断单据是否可审核

            using (var db = DbContextFacotry.Create())
            {
                var queryParam = new QueryBillStatusDto()
                {
                    BillnumberID = otherInBillEntity.BillNumberId,
                    BillType = otherInBillEntity.BillType
                };
                IfAudit = auditingProvider.QueryBillStatus(db, queryParam);
                otherInBillEntity.IfAudit = IfAudit;

                // Unlike Save, an approved bill is not refused here. It skips the auditing flow
                // and goes straight to posting.
                if (IfAudit == IfAuditStatus.NoNeedAudit || IfAudit == IfAuditStatus.TurnDown)
                {
                    otherInBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                if (IfAudit == IfAuditStatus.Auditing || IfAudit == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = otherInBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{otherInBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }

            #endregion

            // The save, the audit flag update and the posting all share this one transaction.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // The bill is re-saved only when one of these limit settings is on. Otherwise
                    // posting works on the bill already stored under BillNumberId.
                    if (LimitSetting.LIMIT_OTHERIN_BILL || LimitSetting.LIMIT_OTHERIN_MODIFY)
                    {
                        SaveCore();
                    }

                    #region 审核流程

                    // Approved bills skip verification, since their audit is already done.
                    if (IfAudit != IfAuditStatus.AuditedPass)
                    {
                        var config = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<OtherInBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<OtherInBillDetailEntity, AuditingReasonDetailsParams>();
                        });

                        var reasonParams = config.CreateMapper().Map<AuditingReasonParams>(otherInBillEntity);

                        reasonParams.UserDefineIndex = otherInBillEntity.UserDefineIndex;
                        reasonParams.UserDefineDetail = otherInBillEntity.UserDefineDetail;

                        AuditingVerifyResult auditingResult = auditingProvider.Verify(reasonParams);
                        if (auditingResult.Result(AuditingResult.Error))
                        {
                            // Thrown, so the catch below rolls back the save as well as the
                            // posting.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = otherInBillEntity.BillNumberId,
                                Message = auditingResult.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        else if (auditingResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // The save is committed and returned before PassCore, so the bill is
                            // stored but not posted until the audit is confirmed.
                            IDbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = otherInBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = auditingResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }
                        else
                        {
                            // For any other verification result, the bill is marked NoNeedAudit
                            // inside the same transaction before posting.
                            var document = new BillAuditUpdateDto()
                            {
                                BillnumberID = otherInBillEntity.BillNumberId,
                                BillType = otherInBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.NoNeedAudit
                            };
                            auditingProvider.UpdateBillIfAudit(IDbContext, document);
                        }

                    }

                    #endregion

                    // Posting runs only after the audit flag is settled. Any failure here rolls
                    // back the whole transaction.
                    PassCore();

                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    IDbContext.Rollback();
                    throw;
                }
            }

            return new BillHandleResult()
            {
                BillNumberid = otherInBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }

        /// <summary>
        /// 加单加载
        /// </summary>
        /// <param name="billNumberID">单据ID</param>
        /// <param name="billType">单据类型</param>
        /// <returns> 领域实体 </returns>
        public OtherInBillOutputEntity LoadBill(Int64 billNumberID, Int32 billType)
        {
            var entity = new OtherInBillOutputEntity();

            // Reads the header and its details on one context. A missing header raises
            // MessageException before the detail query runs.
            using (var db = this.DbContextFacotry.Create())
            {
                SqlDbParameters ps = new SqlDbParameters();
                ps.Add("@billNumberID", billNumberID);
                ps.Add("@billtype", billType);

                // The anonymous object's property names bind to the procedure parameters. The
                // header query receives only the bill id, while the detail query also gets the
                // type.
                var master = db.Query<OtherInBillOutputEntity>("[Web_Stat_StockBillIndexDraftQuery]", new { billNumberID }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (master == null)
                    throw new MessageException("单据不存在");
                entity = master;
                var details = db.Query<OtherInBillDetailOutputEntity>("[Web_Stat_OtherInOutBillDetailDraftQuery]", new { billNumberID, billType }, null, true, null, CommandType.StoredProcedure).ToList();
                entity.Details = details;
            }
            return entity;
        }

        #region 过程调用

        /// <summary>
        /// 保存核心
        /// </summary>
        private void SaveCore()
        {
            // Rebuilt on every call so the helpers use the context of the current transaction.
            this.BaseUtil = new BaseDomainService(IDbContext);
            this.Validator = new OtherInBillDomainValidator(this.IDbContext, this.otherInBillEntity);

            // Validation runs before any write.
            this.Validator.ProcessValidation(true, false);

            // The index must be saved first. For a new bill it replaces BillNumberId -1 with the
            // generated id, which every later step uses.
            this.BillIndexSave();
            this.BillDetailDTSave();

            this.BaseUtil.SaveAnnex(otherInBillEntity.BillType, otherInBillEntity.FileIDList, otherInBillEntity.BillNumberId);
            this.BaseUtil.SaveMultAtype(otherInBillEntity.MultAType, otherInBillEntity.BillNumberId, otherInBillEntity.BillType);

            // Quantities are processed unless IsAllModify is true and IsCoreDataModify is false.
            // For example, true/false skips this step, while false/any or true/true runs it.
            if (!otherInBillEntity.IsAllModify || ((otherInBillEntity.IsAllModify) && otherInBillEntity.IsCoreDataModify))
            {
                this.BaseUtil.BillDealQTY(false, this.otherInBillEntity.BillNumberId, this.otherInBillEntity.BillType);
            }
            BaseUtil.CustomColumnsSave(otherInBillEntity.BillNumberId, (int)otherInBillEntity.BillType, otherInBillEntity.UserDefineIndex, otherInBillEntity.UserDefineDetail);
            // When BillCodeCreateTime is "0" the code seed is saved at save time. PassCore saves
            // it instead when the setting is "2".
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(otherInBillEntity.BillNumberId, otherInBillEntity.BillDate, otherInBillEntity.BillType, otherInBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 核心单据过账
        /// </summary>
        private void PassCore()
        {
            // Validation for posting runs before BaseUtil is rebuilt and before the procedure
            // call.
            this.Validator = new OtherInBillDomainValidator(this.IDbContext, this.otherInBillEntity);

            this.Validator.PassProcessValidation();

            this.BaseUtil = new BaseDomainService(IDbContext);

            int returnValue = 0;
            string strRetrunMsg = String.Empty;
            try
            {
                SqlDbParameters sql = new SqlDbParameters();
                sql.Add("@Poster", SessionManager.EID);
                sql.Add("@intBillNumberID", otherInBillEntity.BillNumberId);
                sql.Add("@intBillType", (int)otherInBillEntity.BillType);
                sql.Add("@IsAllModify", otherInBillEntity.IsAllModify);
                // Both output parameters are read back after Execute. They stay 0 and empty if the
                // call throws.
                sql.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
                sql.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output);
                IDbContext.Execute("GP_Post_Stock", sql, IDbContext.Transaction, null, CommandType.StoredProcedure);

                returnValue = sql.Get<int>("@intReturn");
                strRetrunMsg = sql.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any failure of the posting call is reported through ThrowError as a PassError,
                // with the original exception attached.
                BillHandleResultException.ThrowError(true, TelriDor.Web.Core.Billings.Exceptions.ErrorType.PassError, ex);
            }

            #region 处理过程Return反馈

            // Only negative return codes are failures. The procedure's own message is passed
            // first, under the condition that it is not empty; a generic message follows, with the
            // code appended, such as 【-3】 for -3.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError((!string.IsNullOrEmpty(strRetrunMsg)), strRetrunMsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{returnValue}】");
            }

            #endregion

            //创建单据编号种子
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(otherInBillEntity.BillNumberId, otherInBillEntity.BillDate.ToString(), otherInBillEntity.BillType, otherInBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 单据Index保存
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberId of -1 marks a new bill, so an index row is inserted. Any other id
            // updates the existing index row.
            if (otherInBillEntity.BillNumberId == -1)//新增
            {
                int returnValue = 0;

                try
                {
                    var sql = new SqlDbParameters();
                    sql.Add("@BillDate", otherInBillEntity.BillDate);
                    sql.Add("@BillCode", otherInBillEntity.BillCode);
                    sql.Add("@BillType", otherInBillEntity.BillType);
                    sql.Add("@BID", otherInBillEntity.BID);
                    sql.Add("@DealBID", otherInBillEntity.DealBID);
                    sql.Add("@EID", otherInBillEntity.EID);
                    sql.Add("@KInID", otherInBillEntity.KInID);
                    sql.Add("@KOutID", otherInBillEntity.KOutID);
                    sql.Add("@DID", otherInBillEntity.DID);
                    sql.Add("@SID", otherInBillEntity.SID); //当前登入用户

                    sql.Add("@Maker", otherInBillEntity.Maker); //当前客户端帐户
                    sql.Add("@TotalMoney", otherInBillEntity.TotalMoney);
                    sql.Add("@TotalQty", otherInBillEntity.TotalQty);

                    sql.Add("@Period", otherInBillEntity.Period);

                    sql.Add("@Explain", otherInBillEntity.Explain);
                    sql.Add("@Comment", otherInBillEntity.Comment);

                    // New index rows are always inserted as drafts.
                    sql.Add("@Draft", true);    //1.Draft上线前全部都是0 2.都是1

                    // Carries the status set by Save or Pass, which is OriginalDraft when the
                    // queried status was NoNeedAudit or TurnDown.
                    sql.Add("@IfAudit", otherInBillEntity.IfAudit);

                    sql.Add("@OtherInOutType", otherInBillEntity.OtherInOutType);

                    sql.Add("@ImportType", otherInBillEntity.ImportType);

                    sql.Add("@ATID", otherInBillEntity.ATID);
                    sql.Add("@ARAPACID", otherInBillEntity.ARAPACID);
                    sql.Add("@IfCargo", otherInBillEntity.IfCargo);

                    // On success this output holds the id of the new index row.
                    sql.Add("@returnValue", 0, System.Data.DbType.Int32, ParameterDirection.Output);

                    sql.Add("@PrePriceNum", otherInBillEntity.PrePriceNum);

                    IDbContext.Execute("Gp_InsertStockIndex", sql, IDbContext.Transaction, null, CommandType.StoredProcedure);

                    returnValue = sql.Get<int>("@returnValue");
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    Logger.Error(ex);

                    //存储过程返回的提示信息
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

                // Negative values are errors. Otherwise the value becomes the bill id; for
                // example, a return of 1024 sets BillNumberId to 1024 for the details, serials and
                // attachments saved next.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {returnValue}");
                }
                otherInBillEntity.BillNumberId = returnValue;
            }
            else
            {
                int returnValue = 0;
                string strMsg = string.Empty;
                try
                {
                    var sql = new SqlDbParameters();
                    sql.Add("@BillNumberId", otherInBillEntity.BillNumberId);
                    sql.Add("@BillDate", otherInBillEntity.BillDate);
                    sql.Add("@BillCode", otherInBillEntity.BillCode);
                    sql.Add("@BillType", otherInBillEntity.BillType);

                    sql.Add("@EID", otherInBillEntity.EID);

                    sql.Add("@BID", otherInBillEntity.BID);
                    sql.Add("@DealBID", otherInBillEntity.DealBID);
                    sql.Add("@KInID", otherInBillEntity.KInID);
                    sql.Add("@KOutID", otherInBillEntity.KOutID);
                    sql.Add("@DID", otherInBillEntity.DID);
                    sql.Add("@SID", otherInBillEntity.SID); //当前登入用户

                    // The reviser comes from the session, not from the bill.
                    sql.Add("@Reviser", SessionManager.EID);

                    sql.Add("@TotalMoney", otherInBillEntity.TotalMoney);
                    sql.Add("@TotalQty", otherInBillEntity.TotalQty);

                    sql.Add("@Period", otherInBillEntity.Period);

                    sql.Add("@Explain", otherInBillEntity.Explain);
                    sql.Add("@Comment", otherInBillEntity.Comment);

                    sql.Add("@IfAudit", otherInBillEntity.IfAudit);

                    sql.Add("@OtherInOutType", otherInBillEntity.OtherInOutType);

                    sql.Add("@ImportType", otherInBillEntity.ImportType);

                    sql.Add("@ATID", otherInBillEntity.ATID);
                    sql.Add("@ARAPACID", otherInBillEntity.ARAPACID);

                    sql.Add("@IfCargo", otherInBillEntity.IfCargo);

                    sql.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
                    sql.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output);

                    sql.Add("@PrePriceNum", otherInBillEntity.PrePriceNum);
                    sql.Add("@IsAllModify", otherInBillEntity.IsAllModify);

                    IDbContext.Execute("Gp_UpdateStockIndex", sql, IDbContext.Transaction, null, CommandType.StoredProcedure);

                    returnValue = sql.Get<int>("@intReturn");
                    strMsg = sql.Get<string>("@strMsg");
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    Logger.Error(ex);

                    //存储过程返回的提示信息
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

                // A return of -1 gets the invalid or deleted draft message. Another negative
                // value, such as -2, gets the generic update message followed by the procedure's
                // strMsg.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {strMsg}");
                }
            }

        }

        /// <summary>
        /// 单据明细Details保存
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names are the columns of the table sent as @details. Every detail fills one
            // row.
            string[] colArr = new string[] {
                "BillNumberID"
                ,"BillType"
                ,"ID"
                ,"PID"
                ,"KID"
                ,"Remarks"

                ,"InputCostPrice"
                ,"GoodsCostOrder"

                ,"GoodsNumber"
                ,"ProduceDate"
                ,"ValidDate"
                ,"GoodsCostPrice"

                ,"IsInputCostPrice"

                ,"RedWord"
                
                ,"SID"
                
                ,"Qty"
                
                ,"Price"
                ,"Total"

                ,"IsBaseUnitID"
                
                ,"UID"
                ,"MUID"
                ,"MQty"

                ,"MUnitRate"
                ,"MUnitMsg"
                ,"MPrice"

                ,"FloatUID"
                ,"FloatUnitRate"
                ,"FloatUnitMsg"
                ,"FloatQty"

                ,"CargoID"
                ,"ItemID"

                ,"ShowOrder"

                ,"Draft"

                ,"IsIni"

                , "PBUsercodeID"
            };

            DataTable dt = new DataTable();
            List<SerialEntity> serials = new List<SerialEntity>();
            foreach (var c in colArr)
            {
                dt.Columns.Add(c);
            }
            foreach (var d in otherInBillEntity.Details)
            {
                // Serials are gathered per detail line with its row index and the bill id, which
                // for a new bill is already the generated one.
                this.BaseUtil.AppendSerialToTable(serials, d.Serial, d.Remarks1, d.Remarks2, otherInBillEntity.BillNumberId, d.__RowIndex);
                DataRow row = dt.NewRow();
                row["BillNumberID"] = otherInBillEntity.BillNumberId;
                row["BillType"] = (int)otherInBillEntity.BillType;
                row["ID"] = d.ID;
                row["PID"] = d.PID;
                row["KID"] = d.KID;
                row["Remarks"] = d.Remarks;

                row["InputCostPrice"] = d.InputCostPrice;
                row["GoodsCostOrder"] = d.GoodsCostOrder;

                row["GoodsNumber"] = d.GoodsNumber;
                row["ProduceDate"] = d.ProduceDate;
                row["ValidDate"] = d.ValidDate;
                // The entered price becomes the cost price when Costing is 3, or when Costing is 4
                // and the line's CostingMethod is 3. For example, Costing 4 with CostingMethod 1
                // stores -1.
                row["GoodsCostPrice"] = UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && d.CostingMethod == 3) ? d.Price : -1;

                row["IsInputCostPrice"] = d.IsInputCostPrice;
                row["RedWord"] = d.RedWord;
                row["SID"] = otherInBillEntity.SID;
                row["Qty"] = d.Qty;

                row["Price"] = d.Price;
                row["Total"] = d.Total;

                // Set to 1 when the line's measure unit is its base unit, and 0 otherwise.
                row["IsBaseUnitID"] = d.MUID == d.UID ? 1 : 0;

                row["UID"] = d.UID;
                row["MUID"] = d.MUID;
                row["MQty"] = d.MQty;

                row["MUnitRate"] = d.MUnitRate;
                row["MUnitMsg"] = d.MUnitMsg;
                row["MPrice"] = d.MPrice;

                row["FloatUID"] = d.FloatUID;
                row["FloatUnitRate"] = d.FloatUnitRate;
                row["FloatUnitMsg"] = d.FloatUnitMsg;
                row["FloatQty"] = d.FloatQty;

                row["CargoID"] = d.CargoID;
                row["ItemID"] = d.ItemID;

                // The line's row index doubles as its display order.
                row["ShowOrder"] = d.__RowIndex;

                // Detail rows are drafts unless the bill is saved through the IsAllModify path.
                row["Draft"] = otherInBillEntity.IsAllModify ? false : true;

                row["IsIni"] = d.IsIni;

                row["PBUsercodeID"] = d.PBUsercodeID;
                dt.Rows.Add(row);
            }

            try
            {
                var sql = new SqlDbParameters();
                sql.Add("@IsAllModify", otherInBillEntity.IsAllModify);
                sql.Add("@details", dt);
                sql.Add("@Serials", serials.ToDataTable());
                // All detail rows and serials are written in a single procedure call. The
                // IsAllModify flag travels with them.
                IDbContext.Execute("Gp_InsertOtherInOutBillDT", sql, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                Logger.Error(ex);

                //存储过程返回的提示信息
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
        /// 加单保存
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public BillHandleResult AllModifySave(OtherInBillEntity entity, IDbContext db)
        {
            #region 验证

            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            otherInBillEntity = entity;
            IDbContext = db;

            #endregion

            try
            {
                SaveCore();
            }
            catch (BillHandleResultException ex)
            {
                // A business failure is returned as a result with no rollback here. Other
                // exceptions propagate unchanged.
                return ex.HandleResult;
            }
            catch
            {
                throw;
            }

            return new BillHandleResult()
            {
                BillNumberid = otherInBillEntity.BillNumberId,
                BillCode = entity.BillCode,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };
        }

        /// <summary>
        /// 加单过账
        /// </summary>
        /// <returns></returns>
        public BillHandleResult AllModifyPass()
        {
            try
            {
                // Transaction handling is left to the caller, as in AllModifySave.
                this.PassCore();
            }
            catch (BillHandleResultException ex)
            {
                return ex.HandleResult;
            }
            catch
            {
                throw;
            }
            return new BillHandleResult()
            {
                BillNumberid = otherInBillEntity.BillNumberId,
                BillCode = otherInBillEntity.BillCode,
                Type = MsgType.WithOk,
                Message = $"编号为：{otherInBillEntity.BillCode}的单据过账成功！"
            };
        }

        #endregion
    }


}
