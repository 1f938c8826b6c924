/*
 * Saves and posts stock bills whose details are split into outgoing lines (InOrOut 1) and incoming
 * lines (InOrOut 0), and loads such bills or bill templates for display. Save and Pass first read
 * the bill's audit status through an auditing provider taken from the container, then open a
 * transactional context held in the DbContext property. SaveCore validates, writes the index and
 * detail rows through stored procedures, and updates annexes, quantities, custom columns and code
 * seeds; PassCore runs the posting procedure. Errors meant for the user travel as
 * BillHandleResultException, which Save and Pass catch, roll back and turn into the returned
 * result. The bill and the context live in instance properties shared by the private helpers, so
 * one instance works on one bill at a time, and the helpers rely on Save or Pass having set both
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Validation;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Util;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Stocks.AssemblyBill.Domain;
using Galbenia.Dependency;
using System.Xml.Serialization;
using TelriDor.Web.Core.Billings.Exceptions;
using System.Data;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain
{
    /// <summary>
    /// 组装拆卸单据领域
    /// </summary>
    public class PacketBillDomainService : Core.Stocks.PacketBill.Domain.IPacketBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Defaults to the container's log; the index and detail helpers log database exceptions
        /// here before turning them into user messages.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        #region Dependency Injection

        /// <summary>
        /// Assigned by the using statements in Save and Pass so that SaveCore, PassCore and the
        /// helpers share one open transaction; once those blocks end it still refers to the
        /// disposed context.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being handled, set at the start of Save and Pass. BillIndexSave writes a newly
        /// generated BillNumberID back into it, so every later step (details, annex, seeds, audit
        /// calls, returned result) sees the real id.
        /// </summary>
        protected TelriDor.Web.CoreModules.Core.Stocks.PacketBill.PacketBillEntity packetBillEntity { get; set; }

        /// <summary>
        /// 环境上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 公共方法
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 单据验证
        /// </summary>
        protected IPacketBillDomainValidator Validator { get; set; }

        #endregion

        /// <summary>
        /// Only the context factory is injected; BaseUtil and Validator are rebuilt on every save
        /// or post over the context open at that moment.
        /// </summary>
        public PacketBillDomainService(IDbContextFactory dbContextFacotry)

        {
            this.DbContextFacotry = dbContextFacotry;
        }

       

        #region Implementation of IPacketBillDomainService

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity">单据实体</param>
        /// <returns>处理结果</returns>
        public BillHandleResult Save(TelriDor.Web.CoreModules.Core.Stocks.PacketBill.PacketBillEntity entity)
        {
            // A null bill is rejected before any state is touched.
            if (entity == null)
                throw new System.NullReferenceException("entity");

            packetBillEntity = entity;

            // The auditing provider is resolved per call and used both for the status check before
            // the transaction and for verification after it.
            var auditing = IocInstance.Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>();

            // Opening bills (IsIni) skip the status lookup and keep NeedlessAudit; other bills
            // overwrite it with the stored status below. The value is later sent as @IfAudit to
            // the index procedures.
            packetBillEntity.IfAudit = IfAuditStatus.NeedlessAudit;
            if (!packetBillEntity.IsIni)
            {
                // The status is read on its own short-lived context, outside the save transaction.
                using (var context = DbContextFacotry.Create())
                {
                    var query = new BillPublicService.Auditing.QueryBillStatusDto
                    {
                        BillnumberID = packetBillEntity.BillNumberID,
                        BillType = packetBillEntity.BillType
                    };
                    var currentAuditStatus = auditing.QueryBillStatus(context, query);

                    packetBillEntity.IfAudit = currentAuditStatus;
                    // A cancelled or no-audit status is stored back as NotAudit, so the re-saved
                    // index goes in as not yet audited.
                    if (currentAuditStatus == IfAuditStatus.UnPass || currentAuditStatus == IfAuditStatus.NeedlessAudit)
                    {
                        //取消审核、不审核都是未审核状态
                        packetBillEntity.IfAudit = IfAuditStatus.NotAudit;
                    }
                    // A bill in review or voided cannot be saved; the error is returned before any
                    // transaction is opened. Both cases give the same in-review message.
                    if (currentAuditStatus == IfAuditStatus.Checking || currentAuditStatus == IfAuditStatus.Void)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = packetBillEntity.BillNumberID,
                            Type = MsgType.Error,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", packetBillEntity.BillCode),
                        };
                    }
                    // An approved bill cannot be saved either, unlike Pass, which lets an approved
                    // bill through to posting.
                    if (currentAuditStatus == IfAuditStatus.Pass)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = packetBillEntity.BillNumberID,
                            Type = MsgType.Error,
                            Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", packetBillEntity.BillCode),
                        };
                    }
                }
            }

            // Assigning the property rather than a local is what lets SaveCore and the helpers
            // reach this context and its transaction.
            using (DbContext = DbContextFacotry.Create())
            {
                // The helpers pass DbContext.Transaction to each stored procedure, so the index,
                // details and related writes commit or roll back together.
                DbContext.BeginTransaction();
                try
                {
                    // SaveCore may throw BillHandleResultException from validation or from any
                    // helper that wraps a database error.
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException explicitException)
                {
                    // Expected failures carry a ready BillHandleResult; the whole save is undone
                    // and that result is returned rather than thrown.
                    DbContext.Rollback();
                    return explicitException.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other failure is undone and then rethrown to the caller.
                    DbContext.Rollback();
                    throw ex;
                }
            }
            //存储审核记录
            if (!packetBillEntity.IsIni)
            {
                // Verification runs after the commit, so the bill stays saved whatever the
                // outcome; the outcome only shapes the response and the stored audit status.
                var result = auditing.Verify(new BillPublicService.Auditing.AuditingReasonParams()
                {
                    BID = 0,
                    DealBID = 0,
                    BillNumberId = packetBillEntity.BillNumberID,
                    BillType = packetBillEntity.BillType,
                    DiscountMoney = 0,
                    DID = packetBillEntity.DID,
                    PreferenceMoney = 0,
                    SID = packetBillEntity.SID,
                    TotalInMoney = 0,
                    TotalMoney = packetBillEntity.TotalMoney,
                    TotalQty = packetBillEntity.TotalQty,
                    IsIni = packetBillEntity.IsIni,
                    Details = new List<AuditingReasonDetailsParams>()
                });
                // Verification failed on a bill that is already saved, so the state is
                // PartialSuccess and the provider's message is shown.
                if (result.Result(AuditingResult.VerifyFailed))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = packetBillEntity.BillNumberID,
                        State = BillHandleState.PartialSuccess,
                        Type = MsgType.Error,
                        Message = result.Msg
                    };
                }
                // This outcome returns a success with MsgType.Json, carrying the provider's
                // message as MetaData for the client and the usual saved text as Message.
                if (result.Result(AuditingResult.PartialSuccessThenVerify))
                {

                    return new BillHandleResult()
                    {
                        BillNumberid = packetBillEntity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.Json,
                        MetaData = result.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };

                }
                // When the outcome is submit, or verify-or-submit, the stored audit status is set
                // to NeedlessAudit on a fresh context; any other outcome leaves the status as
                // saved.
                if (result.Result(AuditingResult.VerifyOrSubmit) || result.Result(AuditingResult.Submit))
                {
                    using (var context = DbContextFacotry.Create())
                    {
                        var selectColumns = new BillPublicService.Auditing.BillAuditUpdateDto()
                        {
                            BillnumberID = packetBillEntity.BillNumberID,
                            BillType = packetBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NeedlessAudit
                        };
                        auditing.UpdateBillIfAudit(context, selectColumns);
                    }
                }
            }
            // Opening bills and unmatched verification outcomes both reach this plain success.
            return new BillHandleResult()
            {
                BillNumberid = packetBillEntity.BillNumberID,
                Type = MsgType.Success,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 过账单据
        /// </summary>
        /// <param name="entity">单据实体</param>
        /// <returns>处理结果</returns>
        public BillHandleResult Pass(TelriDor.Web.CoreModules.Core.Stocks.PacketBill.PacketBillEntity entity)
        {
            // Same null guard as Save.
            if (entity == null)
                throw new System.NullReferenceException("entity");

            packetBillEntity = entity;

            // This holds the raw stored status. Later only the Pass value matters, because it
            // skips verification.
            var ifAudit = IfAuditStatus.NotAudit;
            var auditing = IocInstance.Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>();
            // As in Save, the status is read outside the posting transaction.
            using (var context = DbContextFacotry.Create())
            {
                var query = new BillPublicService.Auditing.QueryBillStatusDto
                {
                    BillnumberID = packetBillEntity.BillNumberID,
                    BillType = packetBillEntity.BillType
                };
                ifAudit = auditing.QueryBillStatus(context, query);
                packetBillEntity.IfAudit = ifAudit;
                // Only the entity's copy is mapped to NotAudit; ifAudit keeps the raw value for
                // the check against Pass below.
                if (ifAudit == IfAuditStatus.UnPass || ifAudit == IfAuditStatus.NeedlessAudit)
                {
                    //取消审核、不审核都是未审核状态
                    packetBillEntity.IfAudit = IfAuditStatus.NotAudit;
                }
                // Only in-review and voided bills are refused. An approved bill goes on to posting
                // without another verification.
                if (ifAudit == IfAuditStatus.Checking || ifAudit == IfAuditStatus.Void)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = packetBillEntity.BillNumberID,
                        Type = MsgType.Error,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", packetBillEntity.BillCode),
                    };
                }
            }
            // This context is shared by SaveCore, the audit status update and PassCore, so all of
            // them commit or roll back together.
            using (this.DbContext = this.DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    // If either LIMIT setting is on, the bill is saved again inside the posting
                    // transaction before posting. Otherwise posting works from the rows already
                    // stored under BillNumberID.
                    var saveBeforePost = LimitSetting.LIMIT_PRODUCT_BILL || LimitSetting.LIMIT_PRODUCT_MODIFY;
                    if (saveBeforePost)
                    {
                        this.SaveCore();
                    }
                    if (ifAudit != IfAuditStatus.Pass)
                    {
                        // Unlike Save, verification runs inside the transaction, so a failure can
                        // still undo the save made just above.
                        var result = auditing.Verify(new BillPublicService.Auditing.AuditingReasonParams()
                        {
                            BID = 0,
                            DealBID = 0,
                            BillNumberId = packetBillEntity.BillNumberID,
                            BillType = packetBillEntity.BillType,
                            DiscountMoney = 0,
                            DID = packetBillEntity.DID,
                            PreferenceMoney = 0,
                            SID = packetBillEntity.SID,
                            TotalInMoney = 0,
                            TotalMoney = packetBillEntity.TotalMoney,
                            TotalQty = packetBillEntity.TotalQty,
                            Details = new List<AuditingReasonDetailsParams>(),
                            IsIni = packetBillEntity.IsIni,
                        });
                        // This is thrown rather than returned so that the catch below rolls back
                        // the save and the result reaches the caller.
                        if (result.Result(AuditingResult.VerifyFailed))
                        {
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = packetBillEntity.BillNumberID,
                                Message = result.Msg,
                                Type = MsgType.Error
                            });
                        }
                        // For this outcome the save, if one ran, is committed and the method
                        // returns without posting; the message reports a save, not a post.
                        if (result.Result(AuditingResult.PartialSuccessThenVerify))
                        {
                            DbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = packetBillEntity.BillNumberID,
                                State = BillHandleState.Success,
                                Type = MsgType.Json,
                                MetaData = result.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }
                        //保存审核状态
                        var selectColumns = new BillPublicService.Auditing.BillAuditUpdateDto()
                        {
                            BillnumberID = packetBillEntity.BillNumberID,
                            BillType = packetBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NeedlessAudit
                        };
                        // The NeedlessAudit status is written on the transaction context, so it is
                        // rolled back if PassCore fails.
                        auditing.UpdateBillIfAudit(DbContext, selectColumns);
                    }
                    // PassCore must follow the save and the status update; the posting procedure
                    // then sees the rows written earlier in this transaction.
                    PassCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException explicitException)
                {
                    // Any expected failure, from verification, the save or posting, undoes the
                    // whole transaction and returns the carried result.
                    DbContext.Rollback();
                    return explicitException.HandleResult;
                }
                catch
                {
                    // Other failures roll back and rethrow the original exception.
                    DbContext.Rollback();
                    throw;
                }
            }
            // Reached only after PassCore and the commit both succeed.
            return new BillHandleResult()
            {
                BillNumberid = packetBillEntity.BillNumberID,
                Type = MsgType.Success,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }

        /// <summary>
        ///载入单据
        /// </summary>
        /// <param name="billNumberID">单据BillNumberID</param>
        /// <returns>单据</returns>
        public PacketBillOutputEntity LoadBill(long billNumberID)
        {
            // This empty instance is replaced by the query result; it is never returned when the
            // bill is missing.
            PacketBillOutputEntity permit = new PacketBillOutputEntity();
            using (DbContext context = DbContextFacotry.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);

                // The index row comes from a stored procedure; if several rows come back, only the
                // first is used.
                var view = context.Query<PacketBillOutputEntity>("[Web_Stat_StockBillIndexDraftQuery]", new { billNumberID = billNumberID }, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();

                // An unknown billNumberID ends in a MessageException rather than a null return.
                if (view == null)
                {
                    throw new MessageException("单据不存在");
                }

                permit = view;
                // One procedure returns all lines, and they are split by InOrOut: 0 goes to
                // DetailsIn and 1 to DetailsOut. Lines with any other value appear in neither
                // list.
                var details = context.Query<PacketBillOutputDetailEntity>("[Web_Stat_PacketBillDetailDraftQuery]", new { billNumberID = billNumberID }, commandType: System.Data.CommandType.StoredProcedure).ToList();
                // For example, lines with InOrOut 0, 1, 0 give two incoming lines and one outgoing
                // line, each keeping its order from the query.
                permit.DetailsIn = details.Where((k) => k.InOrOut.Equals(0)).ToList();
                permit.DetailsOut = details.Where((k) => k.InOrOut.Equals(1)).ToList();
            }

            return permit;



        }
      
     
        /// <summary>
        /// 组装拆卸绑定模板处理
        /// </summary>
        /// <param name="inputPlanQty">表格输入计划数量</param>
        /// <param name="assemblyType">组装拆卸类型</param>
        /// <param name="packetModelIDs">模板ID</param>
        /// <returns>单据</returns>
        public PacketBillOutputEntity BindPacketModel(decimal? inputPlanQty, int assemblyType, List<int> packetModelIDs)
        {
            // As in LoadBill, this is replaced by the header row or the method throws.
            PacketBillOutputEntity permit = new PacketBillOutputEntity();
            using (DbContext context = DbContextFacotry.Create())
            {
                // The header comes from the first template id only, together with the session EID
                // and assemblyType. An empty id list passes 0, because FirstOrDefault on an int
                // list gives 0.
                var result = context.Query<PacketBillOutputEntity>("[Web_Stat_BindPacketModelIndexQuery]", new { packetModelID = packetModelIDs.FirstOrDefault(), EID = SessionManager.EID, assemblyType = assemblyType }, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                // No header row means the template could not be resolved, which surfaces as a
                // MessageException.
                if (result == null)
                {
                    throw new MessageException("获取组装拆卸模板错误！");
                }

                permit = result;

                // Details cover every template id, passed as one comma-joined string (ids 3 and 7
                // become "3,7"). A missing planned quantity is sent as 0.
                var details = context.Query<PacketBillOutputDetailEntity>("[Web_Stat_BindPacketModelDetailQuery]", new { packetModelIDs = string.Join(",", packetModelIDs), planQty = inputPlanQty ?? 0m, assemblyType = assemblyType }, commandType: System.Data.CommandType.StoredProcedure).ToList();
                // The split by InOrOut matches LoadBill: 0 is incoming and 1 is outgoing.
                permit.DetailsIn = details.Where((k) => k.InOrOut.Equals(0)).ToList();
                permit.DetailsOut = details.Where((k) => k.InOrOut.Equals(1)).ToList();
            }

            return permit;



        }
        #region 私有方法

        /// <summary>
        /// 保存单据
        /// </summary>
        private void SaveCore()
        {
            // Both helpers are bound to the context Save or Pass has open, so they must be rebuilt
            // here rather than kept from an earlier call.
            this.BaseUtil = new TelriDor.Web.CoreModules.Core.Common.Domain.BaseDomainService(this.DbContext);
            // The validator gets the current bill and context and is reused after the writes for
            // the stock check.
            this.Validator = new PacketBillDomainValidator(DbContext, packetBillEntity);

            // Validation runs before any write.
            this.Validator.ProcessValidation();                                   //验证
            // The index has to be written before the details. For a new bill it replaces
            // BillNumberID -1 with the generated id, and the detail rows, serials, annex and later
            // calls all use that id.
            this.BillIndexSave();                                            //单据索引           
            // Needs BaseUtil, which is set above, to build the serial rows.
            this.BillDetailDTSave();

            // Annex files, quantities and custom columns are stored under the final BillNumberID.
            this.BaseUtil.SaveAnnex(packetBillEntity.BillType, packetBillEntity.FileIDList, packetBillEntity.BillNumberID);
            this.BaseUtil.BillDealQTY(false, packetBillEntity.BillNumberID, packetBillEntity.BillType);
            this.BaseUtil.CustomColumnsSave(packetBillEntity.BillNumberID, (int)packetBillEntity.BillType, packetBillEntity.UserDefineIndex, packetBillEntity.UserDefineDetail);
            //保存单据后生成单据种子
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // A code-seed setting of "0" stores the seed at save time; "2" stores it in
                // PassCore after posting instead.
                this.BaseUtil.SaveSeed(packetBillEntity.BillNumberID, packetBillEntity.BillDate, packetBillEntity.BillType, packetBillEntity.BillCode);
            }

            var modified = this.packetBillEntity.ModifyAuditBill;


            //校验保存后的虚库存
            this.Validator.ValidateVirtualStockAfterSave();

        }

        /// <summary>
        /// 过账单据
        /// </summary>
        private void PassCore()
        {
            // The validator is rebuilt here because Pass may post without SaveCore having run in
            // this transaction.
            this.Validator = new PacketBillDomainValidator(DbContext, packetBillEntity);
            //调用存储过程前的验证
            this.Validator.PassProcessValidation();
            // BaseUtil is rebuilt here for the same reason, since the seed step below needs it.
            this.BaseUtil = new TelriDor.Web.CoreModules.Core.Common.Domain.BaseDomainService(this.DbContext);

            // These stay 0 and empty if the procedure throws; that path is converted into a
            // BillHandleResultException in the catch below.
            int result = 0;
            var msg = string.Empty;
            try
            {
                var paramters = new SqlDbParameters();
                // The poster recorded is the session's EID, not the bill's own EID.
                paramters.Add("@Poster", SessionManager.EID);
                paramters.Add("@intBillNumberID", packetBillEntity.BillNumberID);
                paramters.Add("@intBillType", (int)packetBillEntity.BillType);
                // The return code and message are output parameters, read back after the call.
                paramters.Add("@intReturn", 0, dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);
                paramters.Add("@strMsg", string.Empty, dbType: System.Data.DbType.String, direction: System.Data.ParameterDirection.Output);
                // Posting runs on the shared transaction, so a failure here also undoes any save
                // made earlier in Pass.
                DapperExtensions.Execute(DbContext, "GP_Post_Stock", paramters, commandType: System.Data.CommandType.StoredProcedure, transaction: DbContext.Transaction);

                result = paramters.Get<int>("@intReturn");
                msg = paramters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Every exception from the posting call becomes a BillHandleResultException of
                // type P2presbilly, keeping the original exception.
                BillHandleResultException.ThrowError(true, Web.Core.Billings.Exceptions.ErrorType.P2presbilly, ex);
            }
            // A negative code is an error. The first call is conditioned on a non-empty procedure
            // message, and the second always fires, so an empty message with code -3 gives the
            // generic text ending in 【-3】.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", result));
            }
            //过账单据后生成单据种子
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // A code-seed setting of "2" stores the seed only once posting has succeeded.
                this.BaseUtil.SaveSeed(packetBillEntity.BillNumberID, packetBillEntity.BillDate, packetBillEntity.BillType, packetBillEntity.BillCode);
            }

        }

        /// <summary>
        /// 单据索引存储
        /// </summary>
        private void BillIndexSave()
        {
            // BillNumberID -1 marks a bill not yet stored, which leads to an insert; any other id
            // updates the existing index. After the insert, the returned identity replaces -1 on
            // the entity.
            if (packetBillEntity.BillNumberID == -1)
            {
                int result = 0;
                try
                {
                    var paramters = new SqlDbParameters();
                    paramters.Add("@BillDate", packetBillEntity.BillDate);
                    paramters.Add("@BillCode", packetBillEntity.BillCode);
                    paramters.Add("@BillType", packetBillEntity.BillType);
                    paramters.Add("@EID", packetBillEntity.EID);
                    paramters.Add("@KInID", packetBillEntity.KInID);
                    paramters.Add("@KOutID", packetBillEntity.KOutID);
                    paramters.Add("@DID", packetBillEntity.DID);
                    paramters.Add("@SID", packetBillEntity.SID);
                    paramters.Add("@Maker", packetBillEntity.Maker);
                    paramters.Add("@TotalMoney", packetBillEntity.TotalMoney);
                    paramters.Add("@TotalQty", packetBillEntity.TotalQty);
                    paramters.Add("@Period", packetBillEntity.Period);
                    paramters.Add("@Explain", packetBillEntity.Explain);
                    paramters.Add("@Comment", packetBillEntity.Comment);
                    // The index is always written as a draft here; posting is left to
                    // GP_Post_Stock.
                    paramters.Add("@Draft", true);
                    paramters.Add("@IfAudit", packetBillEntity.IfAudit);
                    paramters.Add("@ImportType", packetBillEntity.ImportType);
                    paramters.Add("@ATID", packetBillEntity.ATID);
                    paramters.Add("@PacketDiff", packetBillEntity.PacketDiff);//差异成本
                    // On success this output carries the new identity value; a negative value
                    // signals failure.
                    paramters.Add("@returnValue", 0, dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);
                    DapperExtensions.Execute(DbContext, "Gp_InsertStockIndex", paramters, commandType: System.Data.CommandType.StoredProcedure, transaction: DbContext.Transaction);

                    result = paramters.Get<int>("@returnValue");
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    Logger.Error(ex);
                    // SQL errors of severity class 16 that carry a message are shown to the user
                    // as they are; any other database error gets the generic index-creation
                    // message. Both are logged first.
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

                // A negative identity is refused, so -2 gives the failure text followed by -2, and
                // the id is never overwritten with it.
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", result));
                }


                //执行成功，返回标识列的值
                packetBillEntity.BillNumberID = result;
            }
            else
            {
                // The update branch reports through @intReturn and @strMsg, unlike the insert.
                int result = 0;
                string returnMessage = string.Empty;
                try
                {
                    var paramters = new SqlDbParameters();
                    paramters.Add("@BillNumberId", packetBillEntity.BillNumberID);
                    paramters.Add("@BillDate", packetBillEntity.BillDate);
                    paramters.Add("@BillCode", packetBillEntity.BillCode);
                    paramters.Add("@BillType", packetBillEntity.BillType);
                    paramters.Add("@EID", packetBillEntity.EID);
                    paramters.Add("@KInID", packetBillEntity.KInID);
                    paramters.Add("@KOutID", packetBillEntity.KOutID);
                    paramters.Add("@DID", packetBillEntity.DID);
                    paramters.Add("@SID", packetBillEntity.SID);
                    // The reviser is taken from the session, while the insert records the bill's
                    // own Maker.
                    paramters.Add("@Reviser", SessionManager.EID);
                    paramters.Add("@TotalMoney", packetBillEntity.TotalMoney);
                    paramters.Add("@TotalQty", packetBillEntity.TotalQty);
                    paramters.Add("@Period", packetBillEntity.Period);
                    paramters.Add("@Explain", packetBillEntity.Explain);
                    paramters.Add("@Comment", packetBillEntity.Comment);
                    paramters.Add("@IfAudit", packetBillEntity.IfAudit);
                    paramters.Add("@ImportType", packetBillEntity.ImportType);
                    paramters.Add("@ATID", packetBillEntity.ATID);
                    // IfCargo is always sent as 0 from this path.
                    paramters.Add("@IfCargo", 0);
                    paramters.Add("@PacketDiff", packetBillEntity.PacketDiff);

                    paramters.Add("@intReturn", 0, dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);
                    paramters.Add("@strMsg", string.Empty, dbType: System.Data.DbType.String, direction: System.Data.ParameterDirection.Output);
                    DapperExtensions.Execute(DbContext, "Gp_UpdateStockIndex", paramters, commandType: System.Data.CommandType.StoredProcedure, transaction: DbContext.Transaction);

                    result = paramters.Get<int>("@intReturn");
                    returnMessage = paramters.Get<string>("@strMsg");
                }
                catch (System.Data.SqlClient.SqlException ex)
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

                if (result < 0)
                {
                    // A code of -1 means the draft is invalid or deleted. Any other negative code
                    // gets the generic update message with the code, and @strMsg is not shown.
                    BillHandleResultException.ThrowError(result == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", result));
                }

            }
        }

        /// <summary>
        /// 单据详细明细存储
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names become the columns of the table passed as @details. Rows for both
            // directions share this one table, told apart by InOrOut.
            var columns = new string[]  {"BillNumberID","PID","InOrOut","Remarks","InputCostPrice","GoodsCostOrder","GoodsNumber","ProduceDate","ValidDate",
                                        "GoodsCostPrice","IsInputCostPrice","KID","SID","CostPrice","Qty",
                                        "CostTotal","UID","MUID","FloatUID","FloatUnitRate","FloatQty","MUnitRate","MQty",
                                        "CargoID","ItemID","RedWord", "ShowOrder","Draft","BillType","Price","Total"};

            // ShowOrder counts from 1 within each direction and is reset before the incoming
            // lines. With two outgoing and three incoming lines, they are numbered 1,2 and 1,2,3.
            var showOrder = 1;
            DataTable dt = new DataTable();
            List<SerialInOutEntity> serialDt = new List<SerialInOutEntity>();

            for (int i = 0; i < columns.Length; i++)
            {
                dt.Columns.Add(columns[i]);
            }
            // Outgoing lines are added first, each with InOrOut 1.
            packetBillEntity.DetailsOut.ForEach(detail =>
            {

                // Unless the costing condition below holds, -1 is written to GoodsCostPrice.
                int costPrice = -1;
                // The serial rows take the current showOrder before it is incremented below, plus
                // a direction flag (1 for out), which ties them to this detail line.
                BaseUtil.AppendSerialToTable(serialDt, detail.Serial, detail.Remarks1, detail.Remarks2, packetBillEntity.BillNumberID, showOrder, 1);
                var row = dt.NewRow();
                row["BillNumberID"] = packetBillEntity.BillNumberID;
                row["PID"] = detail.PID;
                row["InOrOut"] = 1;
                row["Remarks"] = detail.Remarks;
                row["InputCostPrice"] = detail.InputCostPrice;
                row["GoodsCostOrder"] = detail.GoodsCostOrder;
                row["GoodsNumber"] = detail.GoodsNumber;
                row["ProduceDate"] = detail.ProduceDate;
                row["ValidDate"] = detail.ValidDate;
                // The entered GoodsCostPrice is kept only when the Costing setting is 3, or when
                // it is 4 and the line's CostingMethod is 3; otherwise the column gets -1.
                row["GoodsCostPrice"] = UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && detail.CostingMethod == 3) ? detail.GoodsCostPrice : (decimal?)costPrice;
                row["IsInputCostPrice"] = detail.IsInputCostPrice;
                row["KID"] = detail.KID;
                row["SID"] = packetBillEntity.SID;
                row["CostPrice"] = detail.CostPrice;
                row["Qty"] = detail.Qty;
                row["CostTotal"] = detail.CostTotal;
                row["UID"] = detail.UID;
                row["MUID"] = detail.MUID;
                row["FloatUID"] = detail.FloatUID;
                row["FloatUnitRate"] = detail.FloatUnitRate;
                row["FloatQty"] = detail.FloatQty;
                row["MUnitRate"] = detail.MUnitRate;
                row["MQty"] = detail.MQty;
                row["CargoID"] = detail.CargoID;
                row["ItemID"] = detail.ItemID;
                row["RedWord"] = detail.RedWord;
                row["ShowOrder"] = showOrder++;
                row["Draft"] = true;
                row["BillType"] = (int)this.packetBillEntity.BillType;
                // Outgoing lines carry a fixed Price of -1 and a Total of 0; their cost goes in
                // through CostPrice and CostTotal.
                row["Price"] = -1m;
                row["Total"] = 0m;


                dt.Rows.Add(row);

            });

            showOrder = 1;
            // Incoming lines follow with InOrOut 0, and their serials get direction flag 0.
            packetBillEntity.DetailsIn.ForEach(detail =>
            {
                int costPrice = -1;
                BaseUtil.AppendSerialToTable(serialDt, detail.Serial, detail.Remarks1, detail.Remarks2, packetBillEntity.BillNumberID, showOrder, 0);
                var row = dt.NewRow();
                row["BillNumberID"] = packetBillEntity.BillNumberID;
                row["PID"] = detail.PID;
                row["InOrOut"] = 0;
                row["Remarks"] = detail.Remarks;
                row["InputCostPrice"] = detail.InputCostPrice;
                row["GoodsCostOrder"] = detail.GoodsCostOrder;
                row["GoodsNumber"] = detail.GoodsNumber;
                row["ProduceDate"] = detail.ProduceDate;
                row["ValidDate"] = detail.ValidDate;
                // For incoming lines, the entered Price feeds GoodsCostPrice under the same
                // costing condition, and also CostPrice, with Total as CostTotal.
                row["GoodsCostPrice"] = UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && detail.CostingMethod == 3) ? detail.Price : (decimal?)costPrice;
                row["IsInputCostPrice"] = detail.IsInputCostPrice;
                row["KID"] = detail.KID;
                row["SID"] = packetBillEntity.SID;
                row["CostPrice"] = detail.Price;
                row["Qty"] = detail.Qty;
                row["CostTotal"] = detail.Total;
                row["UID"] = detail.UID;
                row["MUID"] = detail.MUID;
                row["FloatUID"] = detail.FloatUID;
                row["FloatUnitRate"] = detail.FloatUnitRate;
                row["FloatQty"] = detail.FloatQty;
                row["MUnitRate"] = detail.MUnitRate;
                row["MQty"] = detail.MQty;
                row["CargoID"] = detail.CargoID;
                row["ItemID"] = detail.ItemID;
                row["RedWord"] = detail.RedWord;
                row["ShowOrder"] = showOrder++;
                row["Draft"] = true;
                row["BillType"] = (int)this.packetBillEntity.BillType;
                row["Price"] = detail.Price;
                row["Total"] = detail.Total;

                dt.Rows.Add(row);

            });


            try
            {
                // All detail rows and all serial rows go to the database in a single procedure
                // call on the shared transaction.
                var paramters = new SqlDbParameters();
                paramters.Add("@details", dt);
                paramters.Add("@serials", serialDt.ToDataTable());
                DapperExtensions.Execute(DbContext, "GP_InsertPacketBillDT", paramters, commandType: System.Data.CommandType.StoredProcedure, transaction: DbContext.Transaction);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                Logger.Error(ex);
                // Database errors are handled as in BillIndexSave: a severity-16 message reaches
                // the user, and anything else gets the generic detail-creation message.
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

        #endregion
    }
}
