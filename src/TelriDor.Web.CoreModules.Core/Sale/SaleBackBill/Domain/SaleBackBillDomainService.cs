/*
 * Saves, posts, loads and imports sales return bills by calling stored procedures through a
 * database context kept in the DbContext property. Save and Pass first check the bill's audit
 * state. They then run SaveCore inside their own transaction: BillIndexSave writes the header,
 * BillDetailDTSave writes the lines, and further calls save attachments, accounts, BillDealQTY and
 * custom columns. Pass then runs PassCore, which adds the returned quantities to the original sale
 * or retail lines and calls the posting procedure. ImportBill, AllModifySave and AllModifyPass
 * work in a context the caller supplies, and AllModifyPass posts whatever entity and context
 * AllModifySave left set. User-facing errors travel as BillHandleResultException and become a
 * BillHandleResult.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;
using Galbenia.Dependency;
using System;
using TelriDor;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain
{
    /// <summary>
    /// 销售退货单领域服务
    /// </summary>
    public class SaleBackBillDomainService : ISaleBackBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 多账户。
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService = null;

        #region 属性

        /// <summary>
        /// 数据操作上下文
        /// </summary>
        protected IDbContext DbContext { get; set; }

        /// <summary>
        /// 标准销售退货单领域实体
        /// </summary>
        protected SaleBackBillEntity SaleBackBillEntity { get; set; }

        /// <summary>
        /// 数据库操作上下文创建工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry
        {
            // Read-only: it is set once in the constructor. Save, Pass and LoadBill open
            // short-lived contexts from it, while the other entry points use a context handed in
            // by the caller.
            get;
        }

        /// <summary>
        /// 日志记录器
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 通用领域服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 验证器(用于审核通过和单据删除验证)
        /// </summary>
        protected ISaleBackBillDomainValidator Validator { get; set; }

        #endregion 属性

        #region 构造

        /// <summary>
        /// 初始化实体
        /// </summary>
        /// <param name="dbContextFacotry">数据库操作上下文创建工厂</param>
        /// <param name="_multAccountAsBillService">多账户。</param>
        public SaleBackBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            // Every context this class opens for itself comes from this factory, so the factory
            // decides how connections are created for Save, Pass and LoadBill.
            DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }

        #endregion 构造

        #region 保存

        /// <summary>
        /// 保存。
        /// </summary>
        /// <param name="entity">实体。</param>
        /// <returns></returns>
        public BillHandleResult Save(SaleBackBillEntity entity)
        {
            // The null check runs before any instance state is touched, so a null entity leaves
            // SaleBackBillEntity and DbContext as they were.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The bill is kept on the instance because SaveCore, BillIndexSave and
            // BillDetailDTSave read it from this property instead of a parameter. BillIndexSave
            // also writes a newly assigned BillNumberId back into it.
            SaleBackBillEntity = entity;

            IBillAuditingProvider billAudit = IocInstance.Resolve<IBillAuditingProvider>();
            // IfAudit starts as NoNeedAudit. For initialization bills (IsIni) the status query
            // below is skipped, so this is the value BillIndexSave passes as @IfAudit.
            SaleBackBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;

            // Initialization bills skip both the audit-status gate here and the audit verification
            // that follows the save.
            if (!SaleBackBillEntity.IsIni)
            {
                // This separate context is used only to read the current audit status, without a
                // transaction. It is disposed before the saving transaction opens.
                using (var dbContext = DbContextFacotry.Create())
                {
                    var queryStatus = new QueryBillStatusDto
                    {
                        BillnumberID = SaleBackBillEntity.BillNumberId,
                        BillType = SaleBackBillEntity.BillType
                    };

                    var billStatus = billAudit.QueryBillStatus(dbContext, queryStatus);
                    // The queried status is copied onto the entity so that the header save stores
                    // it, except for the remapping just below.
                    SaleBackBillEntity.IfAudit = billStatus;

                    // NoNeedAudit and TurnDown are both stored back as OriginalDraft, so a
                    // rejected bill returns to draft when it is saved again. Any other status
                    // keeps the queried value unless a check below stops the save.
                    if (billStatus == IfAuditStatus.NoNeedAudit || billStatus == IfAuditStatus.TurnDown)
                    {
                        SaleBackBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }

                    // A bill under review (Auditing or WaitAudit) or one already approved
                    // (AuditedPass) cannot be saved. These results return before any transaction
                    // opens, and they leave State unset.
                    if (billStatus == IfAuditStatus.Auditing || billStatus == IfAuditStatus.WaitAudit)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = SaleBackBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = $"编号为：{SaleBackBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                        };
                    }

                    if (billStatus == IfAuditStatus.AuditedPass)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = SaleBackBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = $"编号为：{SaleBackBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                        };
                    }
                }
            }

            // The context goes into the DbContext property, not a local, because SaveCore and its
            // helpers send every command through that property and its Transaction.
            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();

                try
                {
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // BillHandleResultException already carries a result meant for the user, so it
                    // is returned after the rollback instead of being rethrown. Any other
                    // exception rolls back and propagates unchanged.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }

            // Audit verification runs only after the commit, so every outcome below reports on a
            // bill that is already stored. An Error result does not undo the save.
            if (!SaleBackBillEntity.IsIni)
            {
                // AutoMapper copies the header to AuditingReasonParams and the lines to
                // AuditingReasonDetailsParams by matching member names. The configuration is
                // rebuilt on every call.
                IMapper mapper = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SaleBackBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<SaleBackBillDetailEntity, AuditingReasonDetailsParams>();
                }).CreateMapper();

                var reasonParams = mapper.Map<AuditingReasonParams>(SaleBackBillEntity);
                var verifyResult = billAudit.Verify(reasonParams);

                // On Error, the verifier's message is returned with State Error. On
                // WithAuditConfirm, the save counts as a success and the verifier's message goes
                // in MetaData for the caller to present.
                if (verifyResult.Result(AuditingResult.Error))
                {
                    return new BillHandleResult
                    {
                        BillNumberid = SaleBackBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = verifyResult.Msg
                    };
                }
                else if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                {
                    return new BillHandleResult
                    {
                        BillNumberid = SaleBackBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = verifyResult.Msg,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！"
                    };
                }
                else if (verifyResult.Result(AuditingResult.NotSet) || verifyResult.Result(AuditingResult.NotMatchConditions))
                {
                    // When no audit rule is set or none matches, the stored status is overwritten
                    // with NoNeedAudit in a new context, outside the committed save. Any other
                    // result keeps the status that BillIndexSave wrote.
                    using (var dbContext = DbContextFacotry.Create())
                    {
                        var updateAudit = new BillAuditUpdateDto
                        {
                            BillnumberID = SaleBackBillEntity.BillNumberId,
                            BillType = SaleBackBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        billAudit.UpdateBillIfAudit(dbContext, updateAudit);
                    }
                }
            }

            // This result is reached on plain success, for initialization bills, and after the
            // NotSet or NotMatchConditions update.
            return new BillHandleResult
            {
                BillNumberid = SaleBackBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };
        }

        #endregion 保存

        #region 过账

        /// <summary>
        /// 过账。
        /// </summary>
        /// <param name="entity">实体。</param>
        /// <returns></returns>
        public BillHandleResult Pass(SaleBackBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // As in Save, the entity is shared through the instance property, and PassCore later
            // reads VipId, Details and the header fields from it.
            SaleBackBillEntity = entity;
            // Starts as OriginalDraft and is replaced by the queried status. That status later
            // decides whether audit verification runs inside the posting transaction.
            IfAuditStatus billStatus = IfAuditStatus.OriginalDraft;
            IBillAuditingProvider billAudit = IocInstance.Resolve<IBillAuditingProvider>();

            // Unlike Save, this status query also runs for initialization bills.
            using (var dbContext = DbContextFacotry.Create())
            {
                var queryStatus = new QueryBillStatusDto
                {
                    BillnumberID = SaleBackBillEntity.BillNumberId,
                    BillType = SaleBackBillEntity.BillType
                };

                billStatus = billAudit.QueryBillStatus(dbContext, queryStatus);
                SaleBackBillEntity.IfAudit = billStatus;

                if (billStatus == IfAuditStatus.NoNeedAudit || billStatus == IfAuditStatus.TurnDown)
                {
                    SaleBackBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }

                // Only bills under review are rejected here. An AuditedPass bill may still be
                // posted, and it then skips the verification step inside the transaction.
                if (billStatus == IfAuditStatus.Auditing || billStatus == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = SaleBackBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{SaleBackBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }

            // Collects extra text from PassCore, such as the posting procedure's message for VIP
            // bills and the points check. That text is appended to the success message.
            string okResultMsg = string.Empty;
            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();

                try
                {

                    // The two LimitSetting conditions are complementary, so exactly one branch
                    // runs. With either flag on, SaveCore rewrites the header and the lines. With
                    // both off, only the lines and BillDealQTY are rewritten, and the header row
                    // is not touched.
                    if (LimitSetting.LIMIT_SALE_BACK_BILL || LimitSetting.LIMIT_SALE_BACK_MODIFY)
                    {
                        //保存单据
                        SaveCore();
                    }


                    if (!LimitSetting.LIMIT_SALE_BACK_BILL && !LimitSetting.LIMIT_SALE_BACK_MODIFY)
                    {
                        // SaveCore normally creates BaseUtil, so this branch creates it itself.
                        // BillDetailDTSave needs it for the serial and promotion rows.
                        BaseUtil = new BaseDomainService(DbContext);
                        BillDetailDTSave();
                        BaseUtil.BillDealQTY(SaleBackBillEntity.IsIni, SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillType);//处理欠货数量
                    }

                    // Unlike Save, verification runs inside the transaction here. An Error throws,
                    // and the rollback then also removes the data rewritten above.
                    if (billStatus != IfAuditStatus.AuditedPass)
                    {
                        IMapper mapper = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<SaleBackBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<SaleBackBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper();

                        var reasonParams = mapper.Map<AuditingReasonParams>(SaleBackBillEntity);
                        var verifyResult = billAudit.Verify(reasonParams);
                        if (verifyResult.Result(AuditingResult.Error))
                        {
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = SaleBackBillEntity.BillNumberId,
                                Message = verifyResult.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        else if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // WithAuditConfirm commits the rewritten bill but returns before
                            // PassCore, so the bill is saved but not posted. The verifier's
                            // message is passed to the caller in MetaData.
                            DbContext.Commit();
                            return new BillHandleResult
                            {
                                BillNumberid = SaleBackBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = verifyResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }
                        else
                        {
                            // Any other verification result marks the bill NoNeedAudit in the same
                            // transaction, so this status change rolls back if posting fails.
                            var updateAudit = new BillAuditUpdateDto
                            {
                                BillnumberID = SaleBackBillEntity.BillNumberId,
                                BillType = SaleBackBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.NoNeedAudit
                            };
                            billAudit.UpdateBillIfAudit(DbContext, updateAudit);
                        }
                    }

                    // Posting runs last, after the saved data and the audit status are already in
                    // the transaction. A BillHandleResultException from PassCore rolls all of it
                    // back.
                    PassCore(ref okResultMsg);
                    //提交事务。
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

            // okResultMsg may begin with a newline of its own. For example, a procedure message
            // "X" on a VIP bill makes the text end in two newlines followed by "X".
            return new BillHandleResult
            {
                BillNumberid = SaleBackBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据过账成功！" + "\n" + okResultMsg
            };
        }

        #endregion 过账

        /// <summary>
        /// 按单据编号读取单据草稿。
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <returns></returns>
        public SaleBackBillOutputEntity LoadBill(long billNumberID)
        {
            // The context is created and disposed here. BacthPrintBill uses the same loader but
            // leaves the caller's context open.
            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                return LoadBillDataSource(billNumberID, dbContext);
            }
        }

        /// <summary>
        /// 批量打印：在调用方的数据库上下文中读取单据草稿。
        /// </summary>
        public SaleBackBillOutputEntity BacthPrintBill(long billNumberID, IDbContext conn)
        {
            return LoadBillDataSource(billNumberID, conn);
        }

        /// <summary>
        /// Reads the header and the lines through two stored procedures and returns them as one
        /// output entity. It neither opens nor ends a transaction, so it works in any context it is
        /// given.
        /// </summary>
        private SaleBackBillOutputEntity LoadBillDataSource(long billNumberID, IDbContext dbContext)
        {
            SaleBackBillOutputEntity dtOutput = new SaleBackBillOutputEntity();
            {
                SqlDbParameters para = new SqlDbParameters();
                para.Add("@billNumberID", billNumberID);

                // Only the first header row is used. If there is no row, MessageException is
                // thrown before the detail query runs.
                dtOutput = dbContext.Query<SaleBackBillOutputEntity>("[Web_Stat_SaleBillIndexDraftQuery]",
                         new
                         {
                             billNumberID = billNumberID
                         }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();//读取单据表头

                if (dtOutput == null)
                {
                    throw new MessageException("单据不存在");
                }

                // The lines are queried only once the header is known to exist, and they keep the
                // order the procedure returns.
                dtOutput.Details = dbContext.Query<SaleBackBillOutputDetailEntity>("[Web_Stat_SaleBackBillDetailDraftQuery]",
                         new
                         {
                             billNumberID = billNumberID
                         }, null, true, null, CommandType.StoredProcedure).ToList();//读取单据明细
                // A stored AlertDay of 9999 is returned to callers as null. Any other value, such
                // as 30, passes through unchanged.
                dtOutput.AlertDay = dtOutput.AlertDay == 9999 ? (int?)null : dtOutput.AlertDay;
            }
            return dtOutput;
        }

        /// <summary>
        /// 导入单据：在调用方的数据库上下文和事务中保存，随后检查审核状态并记录操作日志。
        /// </summary>
        public ResultInfo ImportBill(IDbContext dbContext, SaleBackBillEntity entity)
        {
            var result = new ResultInfo();
            // The caller's context becomes the shared DbContext that SaveCore and the header and
            // detail saves use.
            DbContext = dbContext;
            // A transaction is begun only if the caller has not begun one. The commit or rollback
            // below acts on whichever transaction is open, including one the caller started.
            if (!dbContext.HasBeginTransaction()) dbContext.BeginTransaction();
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            try
            {
                // Marks the bill as imported. BillIndexSave passes ImportType to both the insert
                // and the update procedure.
                entity.ImportType = (int)ImportTypeEnum.BillImport;
                SaleBackBillEntity = entity;
                SaveCore();
                // These calls run after SaveCore so that the audit state and the operation log use
                // the BillNumberId that BillIndexSave may have just assigned.
                new CommonDomainService().UpdateBillAuditState(dbContext, entity.BillNumberId, entity.BillType, entity.DID);
                BillOperationLogHandler.RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, "Bill_SaleIndex", true, BillOperationType.BillImport, dbContext);
                result.Success("");
                if (dbContext.HasBeginTransaction()) dbContext.Commit();
                return result;
            }
            catch (BillHandleResultException ex)
            {
                // Only BillHandleResultException is turned into an error result. Any other
                // exception reaches the caller without a rollback from this method.
                string message = ex.HandleResult.Message;
                // An import cannot answer the prompt for a new bill code, so it fails as a
                // duplicate code.
                if (message.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    message = "单据编号重复，导入失败！";
                }
                if (dbContext.HasBeginTransaction()) dbContext.Rollback();
                result.Error(message);
                return result;
            }
        }

        /// <summary>
        /// 批量过账后，在调用方的上下文中回写报价单的销售数据。
        /// </summary>
        public void BatchAutoGenerateData(long billNumberID, IDbContext db)
        {
            // The bill is loaded only to read its BillType, which WriteSaleData needs along with
            // the number. A missing bill raises MessageException from the loader before any write.
            var bill = LoadBillDataSource(billNumberID, db);
            IocInstance.Resolve<IPriceResponseBillDomainService>().WriteSaleData(db, billNumberID, (BillType)bill.BillType);
        }

        /// <summary>
        /// 全面修改保存：在调用方的上下文和事务中保存，不提交也不回滚。
        /// </summary>
        public BillHandleResult AllModifySave(SaleBackBillEntity entity, IDbContext db)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // Both the entity and the caller's context stay on the instance for AllModifyPass. No
            // transaction is begun, committed or rolled back here; the caller owns it.
            SaleBackBillEntity = entity;
            DbContext = db;
            try
            {
                SaveCore();
            }
            catch (BillHandleResultException ex)
            {
                // The error result is returned without a rollback, leaving the caller to decide
                // about its open transaction. Exceptions of other types propagate.
                return ex.HandleResult;
            }
            return new BillHandleResult
            {
                BillNumberid = SaleBackBillEntity.BillNumberId,
                BillCode = entity.BillCode,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };
        }

        /// <summary>
        /// 全面修改过账：过账 AllModifySave 留下的单据和上下文。
        /// </summary>
        public BillHandleResult AllModifyPass()
        {
            // Must run on the same instance after AllModifySave, because it posts the
            // SaleBackBillEntity and DbContext that call left set. Like AllModifySave, it never
            // commits or rolls back.
            string okResultMsg = string.Empty;
            try
            {
                PassCore(ref okResultMsg);
            }
            catch (BillHandleResultException ex)
            {
                return ex.HandleResult;
            }
            return new BillHandleResult
            {
                BillNumberid = SaleBackBillEntity.BillNumberId,
                BillCode = SaleBackBillEntity.BillCode,
                Type = MsgType.WithOk,
                Message = $"编号为：{SaleBackBillEntity.BillCode}的单据过账成功！" + "\n" + okResultMsg
            };
        }

        #region 保存核心

        /// <summary>
        /// 保存核心
        /// </summary>
        private void SaveCore()
        {
            // A new BaseDomainService and a new validator are built on each call, so they bind to
            // whichever DbContext the public entry point set. Validation runs before any write in
            // this method.
            BaseUtil = new BaseDomainService(DbContext);
            Validator = new SaleBackBillDomainValidator(DbContext, SaleBackBillEntity);

            //进行数据合法性验证
            Validator.ProcessValidation(true, false);

            // An initialization bill that already exists (BillNumberId other than -1) first has
            // the effects of its earlier save removed; a new one has nothing to undo.
            // SaveIniBillEffect at the end applies them again from the new data.
            if (SaleBackBillEntity.IsIni && SaleBackBillEntity.BillNumberId != -1L)
            {
                BaseUtil.DelIniBillEffect(SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillType);//删除之前初始化单据的影响
            }

            // The header must be saved before everything else. For a new bill, BillIndexSave
            // replaces BillNumberId -1 with the number the insert returns, and the lines,
            // attachments, accounts and custom columns are all keyed on that number.
            BillIndexSave();
            BillDetailDTSave();
            BaseUtil.SaveAnnex(SaleBackBillEntity.BillType, SaleBackBillEntity.FileIDList, SaleBackBillEntity.BillNumberId);
            BaseUtil.SaveMultAtype(SaleBackBillEntity.MultAType, SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillType);
            BaseUtil.BillDealQTY(SaleBackBillEntity.IsIni, SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillType);//处理欠货数量
            BaseUtil.CustomColumnsSave(SaleBackBillEntity.BillNumberId, (int)SaleBackBillEntity.BillType, SaleBackBillEntity.UserDefineIndex, SaleBackBillEntity.UserDefineDetail);//自定义栏目

            // The bill-code seed is written at save time only when BillCodeCreateTime is "0".
            // PassCore writes it after posting when the setting is "2". Any other value writes it
            // in neither place.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillDate, SaleBackBillEntity.BillType, SaleBackBillEntity.BillCode);
            }

            if (SaleBackBillEntity.IsIni)
            {
                // Runs last, so the initialization effects are computed from the header and lines
                // just written.
                BaseUtil.SaveIniBillEffect(SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillType);//处理初始化单据影响
            }
        }

        #endregion 保存核心

        #region 过账核心

        /// <summary>
        /// 过账核心
        /// </summary>
        private void PassCore(ref string okResultMsg)
        {
            // PassCore needs SaleBackBillEntity and DbContext to be set and a transaction to be
            // open, because every command here passes DbContext.Transaction.
            Validator = new SaleBackBillDomainValidator(DbContext, SaleBackBillEntity);

            Validator.PassProcessValidation();

            BaseUtil = new BaseDomainService(DbContext);

            // Returned quantities go onto the original lines only for non-draft bills. For
            // example, an original sale line with Qty 10 and BackQty 3, returned with Qty 2, ends
            // with BackQty 5; a null BackQty counts as 0.
            if (!SaleBackBillEntity.Draft)
            {
                foreach (SaleBackBillDetailEntity item in SaleBackBillEntity.Details)
                {
                    // Lines with OldBillNumberID 0 were not entered against an original bill and
                    // are skipped. An OldBillType equal to SALE_VCHTYPE selects bill_SaleBill, and
                    // every other value selects bill_RetailBill.
                    if (item.OldBillNumberID != 0)
                    {
                        string oldBillTable;
                        if (item.OldBillType == (int)BillType.SALE_VCHTYPE)
                        {
                            oldBillTable = "bill_SaleBill";
                        }
                        else
                        {
                            oldBillTable = "bill_RetailBill";
                        }

                        // Only the table name is formatted into the text, and it is one of the two
                        // fixed names chosen above. Quantities and ids are sent as parameters.
                        string sql = string.Format("UPDATE {0} SET BackQty=ISNULL(BackQty,0)+@qty,BackFloatQty=ISNULL(BackFloatQty,0)+@floatqty WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid ", oldBillTable);

                        var para = new SqlDbParameters();
                        para.Add("@qty", item.Qty);
                        para.Add("@floatqty", item.FloatQty);
                        para.Add("@oldbillnumberid", item.OldBillNumberID);
                        para.Add("@oldid", item.OldBillID);

                        this.DbContext.Execute(sql, para, DbContext.Transaction);//更新退货计数
                    }
                }
            }

            int resultID = 0;
            string strMsg = string.Empty;

            try
            {
                SqlDbParameters para = new SqlDbParameters();
                // The poster is the current session user, not the EID stored on the bill.
                para.Add("@Poster", SessionManager.EID);
                para.Add("@intBillNumberID", SaleBackBillEntity.BillNumberId);
                para.Add("@intBillType", (int)SaleBackBillEntity.BillType);
                para.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                para.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                // GP_Post_Sale posts the bill inside the same transaction and reports through the
                // @intReturn and @strMsg output parameters. Any exception from the call goes to
                // ThrowError with ErrorType.PassError.
                DbContext.Execute("GP_Post_Sale", para, DbContext.Transaction, null, CommandType.StoredProcedure);
                resultID = para.Get<int>("@intReturn");
                strMsg = para.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // A negative return fails the post. The procedure's own message is raised when it has
            // one; otherwise a generic message ends with the code, so -3 gives 【-3】. Zero or a
            // positive value continues.
            if (resultID < 0)
            {
                BillHandleResultException.ThrowError(string.IsNullOrEmpty(strMsg) == false, strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", resultID));
            }

            // This is the other half of the seed rule in SaveCore: with BillCodeCreateTime "2",
            // the code seed is recorded only once posting has succeeded.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillDate, SaleBackBillEntity.BillType, SaleBackBillEntity.BillCode);
            }

            // Bills without a VIP card (VipId 0 or less) go through DealPromotePrice. Bills with a
            // card instead report the procedure message and the points check, so strMsg never
            // reaches the user for a non-VIP bill.
            if (SaleBackBillEntity.VipId <= 0)
            {
                BaseUtil.DealPromotePrice((int)SaleBackBillEntity.BillType, SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillDate, SaleBackBillEntity.BID, SaleBackBillEntity.DealBID, SaleBackBillEntity.KInID, SaleBackBillEntity.CID, SaleBackBillEntity.SID, SaleBackBillEntity.EID);//调整商品特价
            }


            if (SaleBackBillEntity.VipId > 0)
            {
                if (strMsg != "")
                {
                    okResultMsg = okResultMsg + "\n" + strMsg;
                }

                // CheckVipJF may add to okResultMsg through ref, and that text ends up in the
                // success message built by Pass or AllModifyPass.
                BaseUtil.CheckVipJF(SaleBackBillEntity.VipId, SaleBackBillEntity.MultAType, ref okResultMsg);
            }
        }

        #endregion 过账核心

        #region 单据索引保存

        /// <summary>
        /// 保存单据索引
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberId of -1 means the header does not exist yet and is inserted. Any other
            // value updates the existing header.
            if (SaleBackBillEntity.BillNumberId == -1L)
            {
                int resultID = 0;
                string strMsg = string.Empty;

                try
                {
                    SqlDbParameters para = new SqlDbParameters();
                    para.Add("@BillDate", SaleBackBillEntity.BillDate);
                    para.Add("@BillCode", SaleBackBillEntity.BillCode);
                    para.Add("@BillType", SaleBackBillEntity.BillType);
                    para.Add("@Comment", SaleBackBillEntity.Comment);
                    para.Add("@AID", SaleBackBillEntity.AID);
                    para.Add("@BID", SaleBackBillEntity.BID);
                    para.Add("@EID", SaleBackBillEntity.EID);
                    para.Add("@KInID", SaleBackBillEntity.KInID);
                    para.Add("@DID", SaleBackBillEntity.DID);
                    para.Add("@SID", SaleBackBillEntity.SID);
                    para.Add("@DealBID", SaleBackBillEntity.DealBID);
                    para.Add("@CID", SaleBackBillEntity.CID);
                    para.Add("@Rate", SaleBackBillEntity.Rate);
                    para.Add("@Maker", SaleBackBillEntity.Maker);
                    para.Add("@TotalMoney", SaleBackBillEntity.TotalMoney);
                    para.Add("@ntotalmoney", SaleBackBillEntity.NTotalMoney);
                    para.Add("@TotalInMoney", SaleBackBillEntity.TotalInMoney);
                    para.Add("@ntotalinmoney", SaleBackBillEntity.NTotalInMoney);
                    para.Add("@IniCompleteTotal", SaleBackBillEntity.IniCompleteTotal);
                    para.Add("@IniNCompleteTotal", SaleBackBillEntity.IniNCompleteTotal);
                    para.Add("@CompleteTotal", SaleBackBillEntity.CompleteTotal);
                    para.Add("@NCompleteTotal", SaleBackBillEntity.NCompleteTotal);
                    para.Add("@preferencemoney", SaleBackBillEntity.PreferenceMoney);
                    para.Add("@npreferencemoney", SaleBackBillEntity.NPreferenceMoney);
                    para.Add("@TotalQty", SaleBackBillEntity.TotalQty);
                    para.Add("@Discount", SaleBackBillEntity.Discount);
                    para.Add("@Tax", SaleBackBillEntity.Tax);
                    para.Add("@Period", 0);
                    para.Add("@Explain", SaleBackBillEntity.Explain);
                    // A new header is always inserted as a draft. Waybill, article number,
                    // carrier, cost-sale, lend flag and delivery address start empty or zero
                    // whatever the entity holds, while the update branch writes the entity's
                    // values for them.
                    para.Add("@Draft", true);
                    para.Add("@WayBillCode", string.Empty);
                    para.Add("@ArticlesNumber", string.Empty);
                    para.Add("@PackWay", SaleBackBillEntity.PackWay ?? string.Empty);
                    para.Add("@CarrierUnitID", 0);
                    para.Add("@AlertDay", SaleBackBillEntity.AlertDay);
                    para.Add("@IfAudit", (int)SaleBackBillEntity.IfAudit);
                    para.Add("@VipCardID", SaleBackBillEntity.VipId);
                    para.Add("@FromBillNumberID", SaleBackBillEntity.FromBillNumberID);
                    para.Add("@FromBillType", SaleBackBillEntity.FromBillType);
                    para.Add("@CostSale", 0);
                    // IfMulAccount is true only when more than one account is listed, so a single
                    // entry gives false.
                    para.Add("@IfMulAccount", SaleBackBillEntity.MultAType.Count > 1);
                    para.Add("@isini", SaleBackBillEntity.IsIni);
                    para.Add("@SettleStyle", SaleBackBillEntity.SettleStyle);
                    para.Add("@SettleState", SaleBackBillEntity.SettleState);
                    para.Add("@ARAPACID", SaleBackBillEntity.ARAPACID);
                    para.Add("@ATID", SaleBackBillEntity.Atid);
                    para.Add("@DeliveryAddress", string.Empty);
                    para.Add("@IsLend", 0);
                    para.Add("@importtype", SaleBackBillEntity.ImportType);
                    para.Add("@DiscountMoney", SaleBackBillEntity.DiscountMoney);
                    para.Add("@NDiscountMoney", SaleBackBillEntity.NDiscountMoney);
                    para.Add("@ServiceDiscountMoney", SaleBackBillEntity.ServiceDiscountMoney);
                    para.Add("@NServiceDiscountMoney", SaleBackBillEntity.NServiceDiscountMoney);
                    para.Add("@TaxMoney", SaleBackBillEntity.TaxMoney);
                    para.Add("@NTaxMoney", SaleBackBillEntity.NTaxMoney);
                    para.Add("@PrePriceNum", SaleBackBillEntity.PrePriceNum);
                    para.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);


                    // The insert procedure returns the new header number in @returnValue.
                    DbContext.Execute("Gp_InsertSaleIndex", para, DbContext.Transaction, null, CommandType.StoredProcedure);
                    resultID = para.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    // A SqlException of severity class 16 that carries a message is shown to the
                    // user as is. Other database errors, and non-SQL exceptions, get the generic
                    // message. An exception thrown inside a catch clause leaves the method and is
                    // not caught by the next clause.
                    this.Logger.Error(ex);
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
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative number is a failure code and is put into the message. Any other value
                // becomes the bill's BillNumberId, which all later save steps use.
                if (resultID < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {resultID}");
                }

                SaleBackBillEntity.BillNumberId = resultID;
            }
            else
            {
                int result = 0;
                string resultMessage = string.Empty;

                try
                {
                    SqlDbParameters para = new SqlDbParameters();
                    para.Add("@BillNumberId", SaleBackBillEntity.BillNumberId);
                    para.Add("@BillDate", SaleBackBillEntity.BillDate);
                    para.Add("@BillCode", SaleBackBillEntity.BillCode);
                    para.Add("@BillType", SaleBackBillEntity.BillType);
                    para.Add("@Comment", SaleBackBillEntity.Comment);
                    para.Add("@AID", SaleBackBillEntity.AID);
                    para.Add("@BID", SaleBackBillEntity.BID);
                    para.Add("@EID", SaleBackBillEntity.EID);
                    para.Add("@KInID", SaleBackBillEntity.KInID);
                    para.Add("@DID", SaleBackBillEntity.DID);
                    para.Add("@SID", SaleBackBillEntity.SID);
                    para.Add("@DealBID", SaleBackBillEntity.DealBID);
                    para.Add("@CID", SaleBackBillEntity.CID);
                    para.Add("@Rate", SaleBackBillEntity.Rate);
                    // The update records the session user as reviser, while the insert records the
                    // entity's Maker.
                    para.Add("@Reviser", SessionManager.EID);
                    para.Add("@TotalMoney", SaleBackBillEntity.TotalMoney);
                    para.Add("@ntotalmoney", SaleBackBillEntity.NTotalMoney);
                    para.Add("@TotalInMoney", SaleBackBillEntity.TotalInMoney);
                    para.Add("@ntotalinmoney", SaleBackBillEntity.NTotalInMoney);
                    para.Add("@IniCompleteTotal", SaleBackBillEntity.IniCompleteTotal);
                    para.Add("@IniNCompleteTotal", SaleBackBillEntity.IniNCompleteTotal);
                    para.Add("@CompleteTotal", SaleBackBillEntity.CompleteTotal);
                    para.Add("@NCompleteTotal", SaleBackBillEntity.NCompleteTotal);
                    para.Add("@preferencemoney", SaleBackBillEntity.PreferenceMoney);
                    para.Add("@npreferencemoney", SaleBackBillEntity.NPreferenceMoney);
                    para.Add("@TotalQty", SaleBackBillEntity.TotalQty);
                    para.Add("@Discount", SaleBackBillEntity.Discount);
                    para.Add("@Tax", SaleBackBillEntity.Tax);
                    para.Add("@Period", 0);
                    para.Add("@Explain", SaleBackBillEntity.Explain);
                    para.Add("@WayBillCode", SaleBackBillEntity.WayBillcode);
                    para.Add("@ArticlesNumber", SaleBackBillEntity.ArticlesNumber);
                    para.Add("@PackWay", SaleBackBillEntity.PackWay);
                    para.Add("@CarrierUnitID", SaleBackBillEntity.CarrierUnitID);
                    para.Add("@AlertDay", SaleBackBillEntity.AlertDay);
                    para.Add("@IfAudit", SaleBackBillEntity.IfAudit);
                    para.Add("@VipCardID", SaleBackBillEntity.VipId);
                    para.Add("@FromBillNumberID", SaleBackBillEntity.FromBillNumberID);
                    para.Add("@FromBillType", SaleBackBillEntity.FromBillType);
                    para.Add("@CostSale", SaleBackBillEntity.CostSale);
                    para.Add("@IfMulAccount", SaleBackBillEntity.MultAType.Count > 1);
                    para.Add("@isini", SaleBackBillEntity.IsIni);
                    para.Add("@SettleStyle", SaleBackBillEntity.SettleStyle);
                    para.Add("@SettleState", SaleBackBillEntity.SettleState);
                    para.Add("@ARAPACID", SaleBackBillEntity.ARAPACID);
                    para.Add("@ATID", SaleBackBillEntity.Atid);
                    para.Add("@DeliveryAddress", SaleBackBillEntity.DeliveryAddress);
                    para.Add("@IsLend", SaleBackBillEntity.IsLend);
                    para.Add("@importtype", SaleBackBillEntity.ImportType);
                    para.Add("@DiscountMoney", SaleBackBillEntity.DiscountMoney);
                    para.Add("@NDiscountMoney", SaleBackBillEntity.NDiscountMoney);
                    para.Add("@ServiceDiscountMoney", SaleBackBillEntity.ServiceDiscountMoney);
                    para.Add("@NServiceDiscountMoney", SaleBackBillEntity.NServiceDiscountMoney);
                    para.Add("@TaxMoney", SaleBackBillEntity.TaxMoney);
                    para.Add("@NTaxMoney", SaleBackBillEntity.NTaxMoney);
                    para.Add("@PrePriceNum", SaleBackBillEntity.PrePriceNum);
                    para.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    para.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    DbContext.Execute("Gp_UpdateSaleIndex", para, DbContext.Transaction, null, CommandType.StoredProcedure);
                    result = para.Get<int>("@intReturn");
                    resultMessage = para.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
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
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }

                // A return of -1 gets its own message about an invalid or deleted draft. Other
                // negative codes, such as -2, reach the generic message with the code.
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(result == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {result}");
                }
            }
        }

        #endregion 单据索引保存

        #region 单据明细保存

        private void BillDetailDTSave()
        {
            // These names set both the column order of the table-valued parameter and the keys
            // used below. The columns are created without a type, so the DataTable stores every
            // value as a string. The lookup "IsService" finds the "isservice" column because
            // DataTable falls back to a case-insensitive match.
            string[] fieldArray = new string[]{
                "BillNumberID", "PID", "Remarks", "ID", "TeamNo", "OldBillNumberID", "OldBillType", "OldBillID",
                "CostPrice", "InputCostPrice", "IsInputCostPrice", "GoodsCostOrder", "GoodsNumber", "ProduceDate", "ValidDate",
                "GoodsCostPrice", "GoodsCostTotal", "IniCompleteQTY", "IniCompleteTotal", "IniNCompleteTotal",
                "CompleteQTY", "CompleteTotal", "NCompleteTotal", "KID", "SID", "FromBillNumberID", "FromBillID", "FromBillType", "UID", "Qty", "Price",
                "NPrice", "Total", "NTotal", "Discount", "DiscountPrice", "NDiscountPrice", "DiscountTotal", "NDiscountTotal",
                "Tax", "TaxPrice", "NTaxPrice", "TaxTotal", "NTaxTotal", "TaxMoney", "NTaxMoney", "MUID", "IsBaseUnitID", "MQty", "MUnitRate",
                "MUnitMsg", "MPrice", "NMPrice", "MDiscountPrice", "NMDiscountPrice",
                "MTaxPrice", "NMTaxPrice", "FloatUID", "FloatUnitRate", "FloatUnitMsg", "FloatQty", "CargoID", "ItemID", "InvoiceQty",
                "InvoiceFloatQty", "InvoiceMoney", "NInvoiceMoney", "EID", "IsGift", "ReferCostPrice", "PriceSource", "PriceStyle", "IfPromotion",
                "ShowOrder", "Draft", "IsIni", "RedWord", "isservice", "CostPriceSource"
            };
            // A 1-based line counter shared by the serial rows, the promotion rows and ShowOrder,
            // so all three agree for each line.
            int index = 1;

            DataTable table = new DataTable();
            List<SerialEntity> serialEntityList = new List<SerialEntity>();//批次数据

            List<PromotionEntity> PromotionEntityList = new List<PromotionEntity>();//促销数据

            foreach (string field in fieldArray)
            {
                table.Columns.Add(field);
            }

            // If Details is empty, no rows are added, but the procedure call below still runs.
            foreach (SaleBackBillDetailEntity detail in SaleBackBillEntity.Details)
            {
                #region 验证原单据存量

                // The remaining-quantity check against the original bill runs only when
                // QtySaleBack is on and the line refers to an original bill (OldBillNumberID above
                // 0).
                if (detail.OldBillNumberID > 0 && UserConfigSetting.QtySaleBack)
                {
                    string oldBillTable;
                    string oldBillGoodsCategory;
                    if (detail.OldBillType == (int)BillType.SALE_VCHTYPE)
                    {
                        oldBillTable = "bill_SaleBill";
                        oldBillGoodsCategory = "销售出库单";
                    }
                    else
                    {
                        oldBillTable = "bill_RetailBill";
                        oldBillGoodsCategory = "零售单";
                    }

                    // The query returns a row only when both remaining quantities cover the
                    // return. For example, an original Qty 10 with BackQty 4 leaves 6, so
                    // returning 7 finds no row and the save fails, while returning 6 passes.
                    // FloatQty is tested the same way.
                    string vaildOldQtySql = string.Format("SELECT ISNULL(Qty,0) AS Qty FROM {0} WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid AND (ISNULL(Qty,0)-ISNULL(BackQty,0))>=@qty AND (ISNULL(FloatQty,0)-ISNULL(BackFloatQty,0))>=@floatqty",
                        oldBillTable);

                    var para = new SqlDbParameters();
                    para.Add("@qty", detail.Qty);
                    para.Add("@floatqty", detail.FloatQty);
                    para.Add("@oldbillnumberid", detail.OldBillNumberID);
                    para.Add("@oldid", detail.OldBillID);

                    var result = DbContext.Query(vaildOldQtySql, para, DbContext.Transaction).FirstOrDefault();

                    BillHandleResultException.ThrowError(
                        result == null,
                        $"按单退货的商品数量不能大于原{oldBillGoodsCategory}的商品数量！"
                        );
                }
                #endregion

                // Serial and promotion rows are added before ShowOrder increments index, so they
                // carry the same line number as this row.
                BaseUtil.AppendSerialToTable(serialEntityList, detail.Serial, detail.Remarks1, detail.Remarks2, SaleBackBillEntity.BillNumberId, index);
                BaseUtil.AppendPromotionToTable(PromotionEntityList, detail.PromotionIDs, SaleBackBillEntity.BillNumberId, index);

                DataRow row = table.NewRow();
                // Every row uses the header's current BillNumberId. Within SaveCore, BillIndexSave
                // has already replaced -1 with the new number.
                row["BillNumberID"] = SaleBackBillEntity.BillNumberId;
                row["PID"] = detail.PID;
                row["Remarks"] = detail.Remarks;
                row["ID"] = detail.ID;
                row["TeamNo"] = detail.TeamNo;
                row["OldBillNumberID"] = detail.OldBillNumberID;
                row["OldBillType"] = detail.OldBillType;
                row["OldBillID"] = detail.OldBillID;
                row["CostPrice"] = detail.CostPrice;
                row["InputCostPrice"] = detail.InputCostPrice;
                row["IsInputCostPrice"] = detail.IsInputCostPrice;
                row["GoodsCostOrder"] = detail.GoodsCostOrder;
                row["GoodsNumber"] = detail.GoodsNumber;
                row["ProduceDate"] = detail.ProduceDate;
                row["ValidDate"] = detail.ValidDate;
                // The cost price is sent for Costing 1 or 3, or for Costing 4 when the line's
                // CostingMethod is 1 or 3; otherwise -1 is sent. For example, Costing 4 with
                // CostingMethod 2 gives -1, while Costing 3 sends GoodsCostPrice whatever the
                // line's method.
                row["GoodsCostPrice"] = UserConfigSetting.Costing == 1
                                                                    || UserConfigSetting.Costing == 3
                                                                    || (UserConfigSetting.Costing == 4
                                                                    &&
                                                                      (detail.CostingMethod == 3
                                                                        || detail.CostingMethod == 1)
                                                                      )
                                                                    ? detail.GoodsCostPrice
                                                                    : -1;
                row["GoodsCostTotal"] = detail.GoodsCostTotal;
                row["IniCompleteQTY"] = detail.IniCompleteQTY;
                row["IniCompleteTotal"] = detail.IniCompleteTotal;
                row["IniNCompleteTotal"] = detail.IniNCompleteTotal;
                row["CompleteQTY"] = detail.CompleteQTY;
                row["CompleteTotal"] = detail.CompleteTotal;
                row["NCompleteTotal"] = detail.NCompleteTotal;
                row["KID"] = detail.KID;
                // SID is taken from the header, not from the line.
                row["SID"] = SaleBackBillEntity.SID;
                row["FromBillNumberID"] = detail.FromBillNumberID;
                row["FromBillID"] = detail.FromBillID;
                row["FromBillType"] = detail.FromBillType;
                row["UID"] = detail.UID;
                row["Qty"] = detail.Qty;
                row["Price"] = detail.Price;
                row["NPrice"] = detail.NPrice;
                row["Total"] = detail.Total;
                row["NTotal"] = detail.NTotal;
                row["Discount"] = detail.Discount;
                row["DiscountPrice"] = detail.DiscountPrice;
                row["NDiscountPrice"] = detail.NDiscountPrice;
                row["DiscountTotal"] = detail.DiscountTotal;
                row["MUnitRate"] = detail.MUnitRate;
                row["NDiscountTotal"] = detail.NDiscountTotal;
                row["Tax"] = detail.Tax;
                row["TaxPrice"] = detail.TaxPrice;
                row["MTaxPrice"] = detail.MTaxPrice;
                row["NTaxPrice"] = detail.NTaxPrice;
                row["TaxTotal"] = detail.TaxTotal;
                row["NTaxTotal"] = detail.NTaxTotal;
                row["TaxMoney"] = detail.TaxMoney;
                row["NTaxMoney"] = detail.NTaxMoney;
                row["MUID"] = detail.MUID;
                // Set to 1 when the line's MUID equals its UID, and 0 otherwise.
                row["IsBaseUnitID"] = detail.MUID == detail.UID ? 1 : 0;
                row["MQty"] = detail.MQty;
                row["MUnitMsg"] = detail.MUnitMsg;
                row["MPrice"] = detail.MPrice;
                row["NMPrice"] = detail.NMPrice;
                row["MDiscountPrice"] = detail.MDiscountPrice;
                row["NMDiscountPrice"] = detail.NMDiscountPrice;
                row["NMTaxPrice"] = detail.NMTaxPrice;
                row["FloatUID"] = detail.FloatUID;
                row["FloatUnitRate"] = detail.FloatUnitRate;
                row["FloatUnitMsg"] = detail.FloatUnitMsg;
                row["FloatQty"] = detail.FloatQty;
                row["CargoID"] = detail.CargoID;
                row["ItemID"] = detail.ItemID;
                row["InvoiceQty"] = detail.InvoiceQty;
                row["InvoiceFloatQty"] = detail.InvoiceFloatQty;
                row["InvoiceMoney"] = detail.InvoiceMoney;
                row["NInvoiceMoney"] = detail.NInvoiceMoney;
                row["EID"] = detail.EID;
                row["IsGift"] = detail.IsGift ? 1 : 0;
                row["ReferCostPrice"] = detail.ReferCostPrice;
                row["PriceSource"] = detail.PriceSource;
                row["PriceStyle"] = detail.PriceStyle;
                row["IfPromotion"] = detail.IfPromotion;
                // ShowOrder follows the order of Details starting at 1, and the post-increment
                // advances the counter for the next line.
                row["ShowOrder"] = index++;
                // Lines are always written as drafts here, whatever the header's Draft value.
                row["Draft"] = 1;
                row["IsIni"] = SaleBackBillEntity.IsIni;
                row["RedWord"] = detail.RedWord;
                row["IsService"] = detail.IsService;
                row["CostPriceSource"] = detail.CostPriceSource;

                table.Rows.Add(row);
            }

            try
            {
                SqlDbParameters para = new SqlDbParameters();
                // The detail, serial and promotion tables reach Gp_InsertSaleBackBillDT in a
                // single call, inside the current transaction.
                para.Add("@details", table);
                para.Add("@Serials", serialEntityList.ToDataTable());//批次集合
                para.Add("@promotions", PromotionEntityList.ToDataTable());//促销集合

                DbContext.Execute("Gp_InsertSaleBackBillDT", para, DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                // Errors follow the same rule as the header save. A class 16 SqlException with
                // text reaches the user as is, and everything else gets the generic detail
                // message.
                this.Logger.Error(ex);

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
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        #endregion 单据明细保存
    }
}
