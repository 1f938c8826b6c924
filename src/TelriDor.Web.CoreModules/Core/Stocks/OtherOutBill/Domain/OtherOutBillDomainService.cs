/*
 * Saves, posts, imports and loads "other out" stock bills by running a chain of stored procedures
 * through one shared database context. Save and Pass first read the bill's audit status in a
 * short-lived context and refuse bills under audit. They then run SaveCore (validation, index row,
 * detail rows, attachments, quantities, custom columns, code seed) inside a transaction and use
 * the auditing provider's Verify result to choose the reply and whether to mark the bill as
 * needing no audit. Pass also runs PassCore, which calls the posting procedure. SaveCore and
 * PassCore read the bill and context from instance properties, so every entry point must set both
 * before they run.
 */
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Validation;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using TelriDor;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using System.Text.RegularExpressions;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain
{
    /// <summary>
    /// Keeps the current bill, context, helper and validator in properties that the private steps
    /// read, so calls on one instance must not overlap.
    /// </summary>
    public class OtherOutBillDomainService : IOtherOutBillDomainService, ITransientDependency
    {       

        /// <summary>
        /// Context shared by SaveCore, PassCore, BillIndexSave, BillDetailDTSave and
        /// UpdateBillAuditState. Save and Pass assign it in a using statement, while ImportBill and
        /// AllModifySave store the caller's context here.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill being processed. Save, Pass, ImportBill and AllModifySave assign it, and
        /// BillIndexSave writes a newly created BillNumberId back into it.
        /// </summary>
        protected OtherOutBillEntity otherOutBillEntity { get; set; }

        /// <summary>
        /// Creates a fresh context for each status query, transaction and status update in Save and
        /// Pass, and for LoadBill.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Defaults to the container's shared log and is used to record database errors before they
        /// are turned into bill results.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;

        /// <summary>
        /// Rebuilt on the current IDbContext at the start of SaveCore and in PassCore, so it always
        /// works in the context of the running operation.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Replaced with a new validator for the current bill in both SaveCore and PassCore.
        /// </summary>
        protected IOtherOutBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Only stores the factory; the context, bill, helper and validator are set later by
        /// whichever operation runs.
        /// </summary>
        public OtherOutBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Saves the bill as a draft and reports business errors as a result instead of throwing.
        /// The audit status is read first, and bills under audit or already passed are refused
        /// before any write. A null entity throws at once.
        /// </summary>
        public TelriDor.Web.Core.Billings.BillHandleResult Save(OtherOutBillEntity entity)
        {
            if (entity == null) throw new NullReferenceException("entity");
            this.otherOutBillEntity = entity;
            //业务逻辑层校验放到此处
            IBillAuditingProvider provider = IocInstance.Resolve<IBillAuditingProvider>("");
            // This context lives only for the status check and is disposed before the save
            // transaction opens.
            using (var dbContext = DbContextFacotry.Create())
            {
                var auditquery = new QueryBillStatusDto
                {
                    BillnumberID = otherOutBillEntity.BillNumberId,
                    BillType = otherOutBillEntity.BillType
                };
                var billstatus = provider.QueryBillStatus(dbContext, auditquery);
                // The status read here, after the reset below, reaches the index procedure through
                // its @IfAudit parameter.
                otherOutBillEntity.IfAudit  = billstatus;
                //如果单据状态是“已审核”“未通过”，将单据状态设置为“未审核”
                if (billstatus == IfAuditStatus.NoNeedAudit || billstatus == IfAuditStatus.TurnDown)
                {
                    otherOutBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Example: a bill in WaitAudit gets this error and nothing is written.
                if (billstatus == IfAuditStatus.Auditing || billstatus == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = otherOutBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", otherOutBillEntity.BillCode)
                    };
                }
                else if (billstatus == IfAuditStatus.AuditedPass)
                {
                    // A passed bill can't be re-saved here, whereas Pass accepts it and only skips
                    // verification.
                    return new BillHandleResult
                    {
                        BillNumberid = otherOutBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", otherOutBillEntity.BillCode)
                    };
                }
            }
            // Assigns the shared property so SaveCore and every step under it run inside this
            // transaction.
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
                    // Business failures raised as BillHandleResultException are rolled back and
                    // their result is returned; any other exception is rethrown after the
                    // rollback.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    IDbContext.Rollback();
                    throw;
                }
            }
            // The save is already committed here, so the verification below never undoes it; it
            // only picks the reply and the audit status. A new mapping configuration for the bill
            // and its detail type is built on each call.
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<OtherOutBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<OtherOutBillDetailEntity, AuditingReasonDetailsParams>();
            });
            AuditingReasonParams paramsDto = config.CreateMapper().Map<AuditingReasonParams>(otherOutBillEntity);
            // The user-defined index and detail fields are copied by hand after the mapping.
            paramsDto.UserDefineIndex = otherOutBillEntity.UserDefineIndex;
            paramsDto.UserDefineDetail = otherOutBillEntity.UserDefineDetail;
            AuditingVerifyResult verifyResult = provider.Verify(paramsDto);
            //审核期间受影响数量为-1，表示该单据的业务类型及单据类型无审核规则
            if (verifyResult.Result(AuditingResult.Error))
            {
                // An Error result is reported as an error even though the draft stays saved.
                return new BillHandleResult()
                {
                    BillNumberid = otherOutBillEntity.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = verifyResult.Msg
                };
            }
            else if (verifyResult.Result(AuditingResult.WithAuditConfirm))
            {
                // For WithAuditConfirm the save counts as a success, and the provider's message is
                // handed back in MetaData.
                return new BillHandleResult()
                {
                    BillNumberid = otherOutBillEntity.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithAuditConfirm,
                    MetaData = verifyResult.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                };
            }
            else
            {
                //当前影响数量为0，表示该单据没有匹配审核规则，则单据状态为“已审核”，若影响数量大于0，则继续流程（审核规则数量减1）
                if (verifyResult.Result(AuditingResult.NotMatchConditions) ||
                   verifyResult.Result(AuditingResult.Success))
                {
                    // Bills that match no rule or pass verification are marked NoNeedAudit in a
                    // separate context, outside the committed transaction; any other result keeps
                    // the status that was saved.
                    using (var db = DbContextFacotry.Create())
                    {
                        var bid = new BillAuditUpdateDto
                        {
                            BillnumberID = otherOutBillEntity.BillNumberId,
                            BillType = otherOutBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        var doo = bid;
                        provider.UpdateBillIfAudit(db, doo);
                    }
                }
                // Reached for every verification result other than Error and WithAuditConfirm.
                return new BillHandleResult()
                {
                    BillNumberid = otherOutBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                };
            }
        }

        /// <summary>
        /// Re-saves the bill when the limit settings allow it, then verifies and posts it in one
        /// transaction. Unlike Save, an already passed bill is not refused: it skips verification
        /// and goes straight to posting. A null entity throws at once.
        /// </summary>
        public TelriDor.Web.Core.Billings.BillHandleResult Pass(OtherOutBillEntity entity)
        {
            if (entity == null) throw new NullReferenceException("entity");
            this.otherOutBillEntity = entity;
            //业务逻辑层校验
            IfAuditStatus billstatus = IfAuditStatus.OriginalDraft;
            IBillAuditingProvider provider = IocInstance.Resolve<IBillAuditingProvider>("");
            using (var dbContext = DbContextFacotry.Create())
            {
                var auditquery = new QueryBillStatusDto
                {
                    BillnumberID = otherOutBillEntity.BillNumberId,
                    BillType = otherOutBillEntity.BillType
                };
                // The local keeps the status as read, so the AuditedPass check below still sees it
                // after the entity's copy is reset.
                billstatus = provider.QueryBillStatus(dbContext, auditquery);
                otherOutBillEntity.IfAudit = billstatus;
                //如果单据状态是“已审核”“未通过”，将单据状态设置为“未审核”
                if (billstatus == IfAuditStatus.NoNeedAudit || billstatus == IfAuditStatus.TurnDown)
                {
                    otherOutBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                if (billstatus == IfAuditStatus.Auditing || billstatus == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = otherOutBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", otherOutBillEntity.BillCode)
                    };
                }
            }
            // Same shared-context assignment as in Save; the status-read context above is already
            // disposed.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    //审核及审核通过，执行过账操作
                    if (LimitSetting.LIMIT_OTHEROUT_BILL || LimitSetting.LIMIT_OTHEROUT_MODIFY)
                    {
                        // The bill is re-saved only when either limit flag is set; otherwise the
                        // stored draft is posted, and the entity only feeds verification and the
                        // posting parameters.
                        SaveCore();
                    }
                    //单据状态不是“审核通过”时，执行审核校验
                    if (billstatus != IfAuditStatus.AuditedPass)
                    {
                        var config = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<OtherOutBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<OtherOutBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        AuditingReasonParams paramsDto = config.CreateMapper().Map<AuditingReasonParams>(otherOutBillEntity);
                        paramsDto.UserDefineIndex = otherOutBillEntity.UserDefineIndex;
                        paramsDto.UserDefineDetail = otherOutBillEntity.UserDefineDetail;
                        AuditingVerifyResult verifyResult = provider.Verify(paramsDto);
                        // Throwing instead of returning lets the catch below roll back any re-save
                        // before the error result goes back.
                        if (verifyResult.Result(AuditingResult.Error))
                        {
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = otherOutBillEntity.BillNumberId,
                                Message = verifyResult.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        else if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // Commits the re-save and returns without posting, so the bill stays
                            // unposted.
                            IDbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = otherOutBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = verifyResult.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };

                        }
                        //修改单据审核状态为“已审核”
                        var dto = new BillAuditUpdateDto
                        {
                            BillnumberID = otherOutBillEntity.BillNumberId,
                            BillType = otherOutBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        var dow = dto;
                        // Unlike Save, this status update joins the transaction and is rolled back
                        // if posting fails.
                        provider.UpdateBillIfAudit(IDbContext, dow);
                    }
                    // Posting runs last, so a posting failure also rolls back the re-save and the
                    // status update.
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
            // Reached only after a commit that included posting.
            return new BillHandleResult()
            {
                BillNumberid = otherOutBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 单据导入
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResultInfo ImportBill(IDbContext dbContext, OtherOutBillEntity entity)
        {
            // Stores the caller's context so SaveCore and UpdateBillAuditState run in it; a
            // transaction is started only if the caller has none.
            this.IDbContext = dbContext;
            if (!dbContext.HasBeginTransaction())
            {
                dbContext.BeginTransaction();
            }
            ResultInfo resultInfo = new ResultInfo();
            if (entity == null) throw new NullReferenceException("entity");
            try
            {
                // Marks the bill with this import type before saving; the value reaches the index
                // procedure's @ImportType parameter.
                entity.ImportType = -989;
                this.otherOutBillEntity = entity;
                SaveCore();
                // Runs after SaveCore so the check sees the written index and detail rows and, for
                // a new bill, the BillNumberId it was given.
                UpdateBillAuditState(dbContext, entity);
                // Logged with draft set to true and the bill's own EID, BID and DID.
                RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, entity.BillCode, entity.BillDate, entity.BID, entity.EID, entity.DID, entity.TotalMoney, BillOperationType.BillImport, true);
                resultInfo.Success("");
                // Commits whatever transaction the context holds, including one the caller began
                // before passing it in.
                if (dbContext.HasBeginTransaction())
                    dbContext.Commit();
                return resultInfo;
            }
            catch (BillHandleResultException ex)
            {
                string message = ex.HandleResult.Message;
                // A duplicate-code message that asks whether to generate a new bill number is
                // replaced by "duplicate bill number, import failed". Exceptions of other types
                // are not caught here and reach the caller.
                if (message.IndexOf("是否由系统自动生成新的单据编号？") > -1) message = "单据编号重复，导入失败！";
                if (dbContext.HasBeginTransaction())
                    dbContext.Rollback();
                resultInfo.Error(message);
                return resultInfo;
            }
        }
        /// <summary>
        /// 单据操作记录
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <param name="BillCode"></param>
        /// <param name="BillDate"></param>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <param name="did"></param>
        /// <param name="ntotalmoney"></param>
        /// <param name="type">BillOperationType</param>
        /// <param name="draft">是否是草稿</param>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, int bid, int eid, int did, decimal ntotalmoney, BillOperationType type, bool draft)
        {
            // Resolved by name on each call. Nothing is written when no logger is registered or
            // its IsWrite check for this name is false.
            ILoggerAction logAction = TelriDor.Web.FrameWorks.IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            if (logAction != null && logAction.IsWrite("BillOperationLogExecute"))
            {
                IHashObject obj = new HashObject();

                obj.Add("billnumberid", BillNumberID);
                obj.Add("billtype", BillType);
                obj.Add("billcode", BillCode);
                obj.Add("billdate", BillDate);
                obj.Add("bid", bid);
                obj.Add("eid", eid);
                obj.Add("did", did);
                obj.Add("ntotalmoney", ntotalmoney);
                obj.Add("operationtype", type);
                // The operator comes from the session, while eid is the bill's own EID argument.
                obj.Add("operateeid", SessionManager.EID);
                obj.Add("draft", draft);
                // The address comes from GetIP: null outside a request, otherwise a valid IPv4
                // address or 127.0.0.1.
                obj.Add("ip", GetIP());
                TelriDor.Web.Logger.LogWrite.BillOperation(obj);
            }
        }
        /// <summary>
        /// Finds the client address for the operation log, trying the forwarded header, then the
        /// connection's address, then UserHostAddress.
        /// </summary>
        private string GetIP()
        {
            var request = HttpContext.Current?.Request;
            // Outside an HTTP request the logged IP is null.
            if (request == null)
                return null;

            string ipString = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (String.IsNullOrEmpty(ipString))
            {
                ipString = request.ServerVariables["REMOTE_ADDR"];
            }

            if (String.IsNullOrEmpty(ipString))
            {
                ipString = request.UserHostAddress;
            }

            //验证是否是IP格式
            string REGEX_IP_ADDRESS = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            // Only a single dotted IPv4 address passes, with each part from 0 to 255. A forwarded
            // list of two addresses joined by a comma, or any IPv6 address, fails and falls back
            // to 127.0.0.1.
            if (!String.IsNullOrEmpty(ipString) && Regex.IsMatch(ipString, REGEX_IP_ADDRESS))
            {
                return ipString;
            }
            else
            {
                return "127.0.0.1";
            }
        }

        /// <summary>
        /// 更新单据审核状态
        /// </summary>
        /// <param name="entity"></param>
        public void UpdateBillAuditState(IDbContext dbContext, OtherOutBillEntity entity)
        {
            #region SQLDBParameters

            // Runs the audit check procedure for this bill against the stock index table.
            var dbParams = new SqlDbParameters();
            dbParams.Add("@BillNumberId", entity.BillNumberId);
            dbParams.Add("@BillType", (int)entity.BillType);
            dbParams.Add("@DID", entity.DID);
            dbParams.Add("@TableName", "Bill_StockIndex");

            #endregion SQLDBParameters

            // Executes through the IDbContext property but passes the argument's transaction, so
            // the property must already hold the same context; ImportBill sets it before calling.
            IDbContext.Execute("GP_BillAuditCheck", dbParams, dbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
        }

        /// <summary>
        /// Reads a draft bill and its details in a new context and throws MessageException when no
        /// index row exists.
        /// </summary>
        public OtherOutBillOutputEntity LoadBill(long billNumberID, int billType)
        {
            OtherOutBillOutputEntity entity = new OtherOutBillOutputEntity();
            using (var dbContext = DbContextFacotry.Create())
            {
                var param = new SqlDbParameters();
                param.Add("@billNumberID", billNumberID);
                param.Add("@billtype", billType);
                // @billNumberID and @billtype are built into param above, but the queries use the
                // anonymous objects. If no index row comes back, the bill is reported missing.
                var billIndex = dbContext.Query<OtherOutBillOutputEntity>("[Web_Stat_StockBillIndexDraftQuery]", new { nbillnumberid = billNumberID },
                     commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (billIndex == null)
                    throw new MessageException("单据不存在");
                entity = billIndex;
                // Details are queried by number and type; when there are none the list is empty,
                // not null.
                var details = dbContext.Query<OtherOutBillDetailOutputEntity>("[Web_Stat_OtherInOutBillDetailDraftQuery]", new { nbillnumberid = billNumberID, billtype = billType },
                        commandType: System.Data.CommandType.StoredProcedure).ToList();
                entity.Details = details;
            }
            return entity;
        }

        #region validate

        /// <summary>
        /// Writes the whole draft in the current transaction: validation, index row, details with
        /// serials, attachments, accounts, quantities, custom columns, code seed, then the stock
        /// check.
        /// </summary>
        private void SaveCore()
        {
            // Both helpers are built on the current IDbContext, so the caller must set it, with a
            // transaction, before calling.
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            this.Validator = new OtherOutBillDomainValidator(this.IDbContext, otherOutBillEntity);
            // Validation runs before this bill's first write.
            this.Validator.ProcessValidation(true, false);
            // Must come before the other steps: for a new bill it replaces BillNumberId -1 with
            // the created id, which every later step passes on.
            BillIndexSave();
            BillDetailDTSave();
            BaseUtil.SaveAnnex(otherOutBillEntity.BillType, otherOutBillEntity.FileIDList,otherOutBillEntity.BillNumberId);
            BaseUtil.SaveMultAtype(otherOutBillEntity.MultAType, otherOutBillEntity.BillNumberId, otherOutBillEntity.BillType);
            //禁止恢复为初始化并且单据没有返写
            if (!otherOutBillEntity.IsAllModify || (otherOutBillEntity.IsAllModify && otherOutBillEntity.IsCoreDataModify))
            {
                // Skipped only when IsAllModify is true and IsCoreDataModify is false. Example:
                // IsAllModify false always runs it, and IsAllModify true with changed core data
                // runs it too.
                BaseUtil.BillDealQTY(false, otherOutBillEntity.BillNumberId, otherOutBillEntity.BillType);
            }
            BaseUtil.CustomColumnsSave(otherOutBillEntity.BillNumberId, (int)otherOutBillEntity.BillType, otherOutBillEntity.UserDefineIndex, otherOutBillEntity.UserDefineDetail);

            //单据编号
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The code seed is saved at save time only when BillCodeCreateTime is "0";
                // PassCore handles "2".
                BaseUtil.SaveSeed(otherOutBillEntity.BillNumberId, otherOutBillEntity.BillDate, otherOutBillEntity.BillType, otherOutBillEntity.BillCode);
            }
            if (otherOutBillEntity.IsImport == false)
            {
                //导入时不要判断库存
                if (otherOutBillEntity.IsCoreDataModify)
                {
                    // Virtual stock is checked after all writes, and only for non-import saves
                    // whose core data changed.
                    this.Validator.CheckVirtualStock();
                }
            }
        }

        /// <summary>
        /// Posts the bill through GP_Post_Stock in the current transaction after the pass
        /// validation. Any exception from the call becomes a PassError, and a negative return code
        /// fails the post.
        /// </summary>
        private void PassCore()
        {
            //生成完整性校验类
            this.Validator = new OtherOutBillDomainValidator(this.IDbContext, otherOutBillEntity);
            //过账时完整性校验必须通过
            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            int intReturn = 0;
            string strMsg = string.Empty;
            try
            {
                #region SQLDBParameters

                var dbParams = new SqlDbParameters();
                // The poster is the session's employee, not the bill's EID.
                dbParams.Add("@Poster", SessionManager.EID);
                dbParams.Add("@intBillNumberID", otherOutBillEntity.BillNumberId);
                dbParams.Add("@intBillType", (int)otherOutBillEntity.BillType);
                dbParams.Add("@IsAllModify", otherOutBillEntity.IsAllModify);
                dbParams.Add("@intReturn", 0, dbType: System.Data.DbType.Int32, direction: ParameterDirection.Output);
                dbParams.Add("@strMsg", string.Empty, dbType: System.Data.DbType.String, direction: ParameterDirection.Output);

                #endregion SQLDBParameters

                IDbContext.Execute("GP_Post_Stock", dbParams, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                intReturn = dbParams.Get<int>("@intReturn"); strMsg = dbParams.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Wraps any failure of the call, SQL errors included, as a PassError bill
                // exception.
                BillHandleResultException.ThrowError(true, TelriDor.Web.Core.Billings.Exceptions.ErrorType.PassError, ex);
            }
            if (intReturn < 0)
            {
                // A negative code reports the procedure's message when there is one, otherwise a
                // generic message with the code; example: -3 yields 【-3】.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", intReturn));

            }
            //单据编号--过账后生成
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // The code seed is saved after posting only when BillCodeCreateTime is "2".
                BaseUtil.SaveSeed(otherOutBillEntity.BillNumberId, otherOutBillEntity.BillDate.ToString(), otherOutBillEntity.BillType, otherOutBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 恢复为初始化的保存
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public BillHandleResult AllModifySave(OtherOutBillEntity entity, IDbContext db)
        {
            // Runs SaveCore in the caller's context without starting, committing or rolling back a
            // transaction; the caller owns all three.
            if (entity == null) throw new NullReferenceException("entity");
            this.otherOutBillEntity = entity;
            /************单据保存操作，需要注意逻辑性*****************/
            IDbContext = db;
            try
            {
                SaveCore();
            }
            catch (BillHandleResultException ex)
            {
                // Business errors come back as the result, and nothing is rolled back here.
                return ex.HandleResult;
            }
            catch (System.Exception)
            {
                throw;
            }
            return new BillHandleResult()
            {
                BillNumberid = otherOutBillEntity.BillNumberId,
                BillCode = entity.BillCode,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// Posts with the bill and context left by an earlier call such as AllModifySave, so it
        /// must follow a call that set both. Transaction handling is left to the caller.
        /// </summary>
        public BillHandleResult AllModifyPass()
        {
            try
            {
                PassCore();
            }
            catch (BillHandleResultException ex)
            {
                return ex.HandleResult;
            }
            catch (System.Exception)
            {
                throw;
            }
            return new BillHandleResult()
            {
                BillNumberid = otherOutBillEntity.BillNumberId,
                BillCode = otherOutBillEntity.BillCode,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", otherOutBillEntity.BillCode)
            };
        }

        #region BillIndex SAVE
        /// <summary>
        /// Inserts or updates the bill's index row; a BillNumberId of -1 marks a new bill.
        /// </summary>
        private void BillIndexSave()
        {
            if (otherOutBillEntity.BillNumberId == -1)
            {
                int intReturn = 0;
                try
                {
                    #region SQLDBParameters
                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@BillDate", otherOutBillEntity.BillDate);
                    dbParams.Add("@BillCode", otherOutBillEntity.BillCode);
                    dbParams.Add("@BillType", otherOutBillEntity.BillType);
                    dbParams.Add("@BID", otherOutBillEntity.BID);
                    dbParams.Add("@DealBID", otherOutBillEntity.DealBID);
                    dbParams.Add("@EID", otherOutBillEntity.EID);
                    dbParams.Add("@KInID", otherOutBillEntity.KInID);
                    dbParams.Add("@KOutID", otherOutBillEntity.KOutID);
                    dbParams.Add("@DID", otherOutBillEntity.DID);
                    dbParams.Add("@SID", otherOutBillEntity.SID);
                    dbParams.Add("@Maker", otherOutBillEntity.Maker);
                    dbParams.Add("@TotalMoney", otherOutBillEntity.TotalMoney);
                    dbParams.Add("@TotalQty", otherOutBillEntity.TotalQty);
                    dbParams.Add("@Period", otherOutBillEntity.Period);
                    dbParams.Add("@Explain", otherOutBillEntity.Explain);
                    dbParams.Add("@Comment", otherOutBillEntity.Comment);
                    // New index rows are always created as drafts, with the bill's Maker recorded.
                    dbParams.Add("@Draft", true);
                    dbParams.Add("@IfAudit", otherOutBillEntity.IfAudit);
                    dbParams.Add("@OtherInOutType", otherOutBillEntity.OtherInOutType);
                    dbParams.Add("@ImportType", otherOutBillEntity.ImportType);
                    dbParams.Add("@ATID", otherOutBillEntity.ATID);
                    dbParams.Add("@ARAPACID", otherOutBillEntity.ARAPACID);

                    dbParams.Add("@IfCargo", otherOutBillEntity.IfCargo);
                    // The procedure returns the new bill's id here, or a negative code on failure.
                    dbParams.Add("@returnValue", 0, dbType: System.Data.DbType.Int32, direction: ParameterDirection.Output);
                    #endregion SQLDBParameters

                    IDbContext.Execute("Gp_InsertStockIndex", dbParams, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    intReturn = dbParams.Get<int>("@returnValue");
                }
                catch (SqlException sqlex)
                {
                    this.Logger.Error(sqlex);
                    // For severity-16 errors with a message, the database's own text is shown;
                    // other SQL errors get a generic message.
                    if (sqlex.Class == 16 && !string.IsNullOrEmpty(sqlex.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // Example: a return of 57 becomes the bill's BillNumberId, while -2 fails with the
                // code in the message.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", intReturn));
                }
                else
                {
                    otherOutBillEntity.BillNumberId = intReturn;
                }
            }
            else
            {
                int intReturn = 0;
                string strMsg = string.Empty;
                try
                {
                    #region SQLDBParameters
                    var dbParams = new SqlDbParameters();
                    dbParams.Add("@BillNumberId", otherOutBillEntity.BillNumberId);
                    dbParams.Add("@BillDate", otherOutBillEntity.BillDate);
                    dbParams.Add("@BillCode", otherOutBillEntity.BillCode);
                    dbParams.Add("@BillType", otherOutBillEntity.BillType);
                    dbParams.Add("@EID", otherOutBillEntity.EID);
                    dbParams.Add("@BID", otherOutBillEntity.BID);
                    dbParams.Add("@DealBID", otherOutBillEntity.DealBID);
                    dbParams.Add("@KInID", otherOutBillEntity.KInID);
                    dbParams.Add("@KOutID", otherOutBillEntity.KOutID);
                    dbParams.Add("@DID", otherOutBillEntity.DID);
                    dbParams.Add("@SID", otherOutBillEntity.SID);
                    // The reviser comes from the session, not from the bill.
                    dbParams.Add("@Reviser", SessionManager.EID);
                    dbParams.Add("@TotalMoney", otherOutBillEntity.TotalMoney);
                    dbParams.Add("@TotalQty", otherOutBillEntity.TotalQty);
                    dbParams.Add("@Period", otherOutBillEntity.Period);
                    dbParams.Add("@Explain", otherOutBillEntity.Explain);
                    dbParams.Add("@Comment", otherOutBillEntity.Comment);
                    dbParams.Add("@IfAudit", otherOutBillEntity.IfAudit);
                    dbParams.Add("@OtherInOutType", otherOutBillEntity.OtherInOutType);

                    dbParams.Add("@ImportType", otherOutBillEntity.ImportType);
                    dbParams.Add("@ATID", otherOutBillEntity.ATID);
                    dbParams.Add("@ARAPACID", otherOutBillEntity.ARAPACID);
                    dbParams.Add("@IfCargo", otherOutBillEntity.IfCargo);
                    dbParams.Add("@intReturn", 0, dbType: System.Data.DbType.Int32, direction: ParameterDirection.Output);
                    dbParams.Add("@strMsg", string.Empty, dbType: System.Data.DbType.String, direction: ParameterDirection.Output);

                    // Tells the update procedure whether this is an IsAllModify save, the same
                    // flag the detail save and posting receive.
                    dbParams.Add("@IsAllModify", otherOutBillEntity.IsAllModify);

                    #endregion SQLDBParameters
                    IDbContext.Execute("Gp_UpdateStockIndex", dbParams, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    intReturn = dbParams.Get<int>("@intReturn");
                    strMsg = dbParams.Get<string>("@strMsg");
                }
                catch (SqlException sqlex)
                {
                    this.Logger.Error(sqlex);
                    // Same severity-16 rule as the insert branch.
                    if (sqlex.Class == 16 && !string.IsNullOrEmpty(sqlex.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }

                if (intReturn < 0)
                {
                    // A return of -1 reports an invalid or deleted draft; any other negative
                    // return reports strMsg.
                    BillHandleResultException.ThrowError(intReturn == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(
                      true, string.Format("更新单据索引失败，请确认后重试！ {0}", strMsg));

                }
            }
        }
        #endregion

        /// <summary>
        /// Sends all detail rows and their serial numbers to Gp_InsertOtherInOutBillDT in one call,
        /// as two tables, using the transaction in the shared context.
        /// </summary>
        private void BillDetailDTSave()
        {
            // The array fixes the table's column order. DataTable.Columns.Add with only a name
            // creates string columns, so each value is stored as text.
            var columns = new string[] {
                "BillNumberID","BillType","ID","PID","KID","Remarks", "InputCostPrice", "GoodsCostOrder", "GoodsNumber",
                "ProduceDate", "ValidDate", "GoodsCostPrice", "IsInputCostPrice", "RedWord","SID",
                "Qty","Price","Total",
                "IsBaseUnitID","UID","MUID","MQty","MUnitRate","MUnitMsg","MPrice",
                "FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty","CargoID",
                "ItemID","ShowOrder","Draft","IsIni","PBUsercodeID"
            };
            var dataTable = new DataTable();

            List<SerialEntity> serialList = new List<SerialEntity>();
            foreach (var col in columns)
            {
                dataTable.Columns.Add(col);
            }
            // An empty Details list still sends an empty detail table.
            foreach (var item in this.otherOutBillEntity.Details)
            {
                //序列号
                BaseUtil.AppendSerialToTable(serialList, item.Serial, item.Remarks1, item.Remarks2, otherOutBillEntity.BillNumberId, item.__RowIndex);
                //明细
                DataRow row = dataTable.NewRow();
                // Uses the id set by BillIndexSave, so a new bill's rows carry its freshly created
                // number.
                row["BillNumberID"] = otherOutBillEntity.BillNumberId;
                row["BillType"] = (int)otherOutBillEntity.BillType;
                row["ID"] = item.ID;
                row["PID"] = item.PID;
                row["KID"] = item.KID;
                row["Remarks"] = item.Remarks;
                row["InputCostPrice"] = item.InputCostPrice;
                row["GoodsCostOrder"] = item.GoodsCostOrder;
                row["GoodsNumber"] = item.GoodsNumber;
                row["ProduceDate"] = item.ProduceDate;
                row["ValidDate"] = item.ValidDate;
                // The entered cost price is kept only when Costing is 3, or Costing is 4 and the
                // item's method is 3; otherwise -1 is sent. Example: Costing 4 with method 1 gives
                // -1.
                row["GoodsCostPrice"] = (UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && item.CostingMethod == 3)) ? item.GoodsCostPrice : -1;
                row["IsInputCostPrice"] = item.IsInputCostPrice;
                row["RedWord"] = item.RedWord;
                // Every row takes the bill's SID, not a per-item value.
                row["SID"] = otherOutBillEntity.SID;//门店
                row["Qty"] = item.Qty;
                row["Price"] = item.Price;
                row["Total"] = item.Total;
                // 1 when the item's MUID equals its UID, else 0.
                row["IsBaseUnitID"] = (item.MUID == item.UID) ? 1 : 0;
                row["UID"] = item.UID;
                row["MUID"] = item.MUID;
                row["MQty"] = item.MQty;
                row["MUnitRate"] = item.MUnitRate;
                row["MUnitMsg"] = item.MUnitMsg;
                row["MPrice"] = item.MPrice;
                row["FloatUID"] = item.FloatUID;
                row["FloatUnitRate"] = item.FloatUnitRate;
                row["FloatUnitMsg"] = item.FloatUnitMsg;
                row["FloatQty"] = item.FloatQty;
                row["CargoID"] = item.CargoID;
                row["ItemID"] = item.ItemID;
                // Display order comes from each detail's row index.
                row["ShowOrder"] = item.__RowIndex;
                // Rows are saved as drafts except during an IsAllModify save.
                row["Draft"] = !otherOutBillEntity.IsAllModify;
                row["IsIni"] = item.IsIni;
                row["PBUsercodeID"] = item.PBUsercodeID;
                dataTable.Rows.Add(row);
            }
            try
            {
                var dbParams = new SqlDbParameters();
                dbParams.Add("@IsAllModify", otherOutBillEntity.IsAllModify);
                dbParams.Add("@details", dataTable);
                // Serials gathered for every detail in the loop above go in as a second table in
                // the same call.
                dbParams.Add("@Serials", serialList.ToDataTable());
                IDbContext.Execute("Gp_InsertOtherInOutBillDT", dbParams, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException sqlex)
            {
                this.Logger.Error(sqlex);
                // Same severity-16 rule as the index save: the database's text or a generic
                // detail-creation message.
                if (sqlex.Class == 16 && !string.IsNullOrEmpty(sqlex.Message))
                {
                    BillHandleResultException.ThrowError(true, sqlex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
        #endregion
    }
}
