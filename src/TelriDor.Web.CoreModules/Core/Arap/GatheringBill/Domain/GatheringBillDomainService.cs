/*
 * Saves, posts, fully modifies, imports, loads and re-settles receipt bills in the accounts
 * receivable/payable tables, mostly through stored procedures. Each public entry point stores the
 * bill in the gatheringBillEntity property and assigns a context to the IDbContext property. It
 * then calls private helpers such as SaveCore, PassCore, RedBill and the settlement writers, which
 * read those two shared members and pass IDbContext.Transaction to every command. Audit status
 * comes from an IBillAuditingProvider resolved from the container and is read on a separate
 * connection before the write transaction opens. Helper failures are raised as
 * BillHandleResultException, which the entry points catch and turn into a BillHandleResult after
 * rolling back.
 */
using AutoMapper;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Entitys.GatheringBill;
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    /// <summary>
    /// 收款单的领域服务层（包括数据访问、业务逻辑处理等）
    /// </summary>
    public class GatheringBillDomainService : IGatheringBillDomainService, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// 数据访问层
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 当前操作的收款单实体对象
        /// </summary>
        protected GatheringBillEntity gatheringBillEntity { get; set; }

        /// <summary>
        /// 工厂类
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 领域通用服务层的对象
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 领域验证服务层的对象
        /// </summary>
        protected IGatheringBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 用于存储logger的对象
        /// </summary>
        public ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;

        /// <summary>
        /// Only the factory is injected. IDbContext is assigned by each entry point, and BaseUtil
        /// and Validator are rebuilt against that context inside the helpers, so no helper can run
        /// before an entry point has set the context and the bill.
        /// </summary>
        public GatheringBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        #region 业务

        /// <summary>
        /// 保存单据信息与明细信息
        /// </summary>
        /// <param name="entity">传入数据对象</param>
        /// <returns>返回处理结果状态</returns>
        public BillHandleResult Save(GatheringBillEntity entity)
        {
            // The null check runs before the entity is stored in the shared property, so a null
            // call leaves the previously stored bill in place.
            if (entity == null)
                throw new NullReferenceException("entity");

            // The helpers read the bill only from this property. For a new bill, BillIndexSave
            // later replaces its BillNumberId with the id the database creates, and every step
            // after SaveCore uses that new id.
            gatheringBillEntity = entity;
            // The provider resolved here is used three ways: for the status query, for
            // verification after the commit, and for the status updates that follow verification.
            var iaaiProv = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>();
            using (var dbContext = DbContextFacotry.Create())
            {
                // For a new bill, BillNumberId is still -1 at this point, so the status is queried
                // before any index row exists.
                var queryStatusDto = new TelriDor.Web.BillPublicService.Auditing.QueryBillStatusDto
                {
                    BillnumberID = this.gatheringBillEntity.BillNumberId,
                    BillType = this.gatheringBillEntity.BillType
                };
                // This context is opened without a transaction and is disposed before the write
                // transaction starts, so the query sees only what is already stored.
                var ifAuditStatus = iaaiProv.QueryBillStatus(dbContext, queryStatusDto);
                // A bill that was already approved or rejected goes back to NotApprove when it is
                // saved again, so the edited content has to pass auditing once more; any other
                // status is kept as it is.
                if (ifAuditStatus == TelriDor.Web.Models.Auditing.IfAuditStatus.NoNeedAudit || ifAuditStatus == TelriDor.Web.Models.Auditing.IfAuditStatus.TurnDown)
                {
                    this.gatheringBillEntity.IfAudit = TelriDor.Web.Models.Auditing.IfAuditStatus.OriginalDraft;
                }
                else
                {
                    this.gatheringBillEntity.IfAudit = ifAuditStatus;
                }
            }
            // The audit status is read on a separate connection before the write transaction
            // opens; the transaction starts right after the context is created so later work runs
            // on one locked connection.
            using (IDbContext = DbContextFacotry.Create())//创建事务
            {//将事务的开始前置，否则会由于数据库连接串的同步而出现锁
                // Every helper called from SaveCore passes IDbContext.Transaction, so all index,
                // detail, settlement, annex and custom-column writes commit or roll back together.
                IDbContext.BeginTransaction();
                try
                {
                    // SaveCore validates first and then writes. A validation or save failure
                    // raised as BillHandleResultException lands in the first catch below. Other
                    // exceptions land in the second.
                    SaveCore();

                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // The rollback happens before the result object is returned, so nothing from
                    // this save is kept when validation or a save procedure reports an error.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Unexpected errors are logged before the rollback and rethrown with a bare
                    // throw, which keeps the original exception and its stack trace.
                    this.Logger.Log(LogLevel.Error, ex.Message, ex);
                    IDbContext.Rollback();
                    throw;
                }
            }
            // The mapper is configured on each call. CreateMap with no member setup maps
            // properties whose names match, from the header and detail entities to the audit
            // parameter types.
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<GatheringBillEntity, TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>();
                configExpression.CreateMap<GatheringBillDetailEntity, TelriDor.Web.BillPublicService.Auditing.AuditingReasonDetailsParams>();
            });
            IMapper mapper = config.CreateMapper();
            // Mapping happens after the commit, so the parameters carry the final BillNumberId and
            // any values SaveCore wrote back to the entity.
            var auditingReasonParams = mapper.Map<TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>(gatheringBillEntity);
            // Audit verification runs only after the commit, and only when an employee and
            // department are set and the bill is not a draft or already in an audit step. A
            // verification error at this point returns Failure, but the saved data stays
            // committed.
            if (entity.EID != 0 && entity.DID != 0
                                && entity.IfAudit != TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass//草稿
                                && entity.IfAudit != TelriDor.Web.Models.Auditing.IfAuditStatus.WaitAudit
                                && entity.IfAudit != TelriDor.Web.Models.Auditing.IfAuditStatus.Auditing)
            {
                // The user-defined index and detail data are copied by hand after the mapping, so
                // verification sees the custom columns as well as the mapped fields.
                auditingReasonParams.UserDefineIndex = this.gatheringBillEntity.UserDefineIndex;
                auditingReasonParams.UserDefineDetail = this.gatheringBillEntity.UserDefineDetail;
                var vefiyResult = iaaiProv.Verify(auditingReasonParams);
                // The outcomes are tested in this order: Error, then WithAuditConfirm, then NotSet
                // or Success. An outcome that matches none of them skips every status update and
                // falls through to the plain success result at the end.
                if (vefiyResult.Result(TelriDor.Web.BillPublicService.Auditing.AuditingResult.Error))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.gatheringBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = vefiyResult.Msg
                    };
                }
                if (vefiyResult.Result(TelriDor.Web.BillPublicService.Auditing.AuditingResult.WithAuditConfirm))//送审
                {
                    // This context is new and has no transaction. The earlier commit is already
                    // done, so a failure here cannot undo the saved bill.
                    using (var dbContext = DbContextFacotry.Create())
                    {
                        // ImportType -788 with NotApprove marks a bill submitted straight from an
                        // Excel import; it is set to AuditSuccess even though verification asked
                        // for an audit.
                        if (this.gatheringBillEntity.ImportType == -788 && this.gatheringBillEntity.IfAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.OriginalDraft)//excel中直接提交，那么需要送审后需要修改成已审核状态
                        {
                            var auditUpdateDto = new TelriDor.Web.BillPublicService.Auditing.BillAuditUpdateDto
                            {
                                BillnumberID = this.gatheringBillEntity.BillNumberId,
                                BillType = this.gatheringBillEntity.BillType,
                                UpdateStatus = TelriDor.Web.Models.Auditing.IfAuditStatus.NoNeedAudit
                            };
                            iaaiProv.UpdateBillIfAudit(dbContext, auditUpdateDto);
                        }
                        // WithAuditConfirm is reported as a success with the verification message
                        // in MetaData. The bill is saved but left for auditing, and its audit
                        // status is changed only in the import case above.
                        return new BillHandleResult()
                        {
                            BillNumberid = this.gatheringBillEntity.BillNumberId,
                            State = BillHandleState.Success,
                            Type = MsgType.WithAuditConfirm,
                            MetaData = vefiyResult.Msg,
                            Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                        };
                    }
                }
                else if (vefiyResult.Result(TelriDor.Web.BillPublicService.Auditing.AuditingResult.NotSet) || vefiyResult.Result(TelriDor.Web.BillPublicService.Auditing.AuditingResult.Success))
                {
                    // NotSet or Success means no audit step is required. The bill is marked
                    // NoNeedAudit on a fresh context, outside the transaction that was already
                    // committed.
                    using (var dbContext = DbContextFacotry.Create())
                    {
                        var auditUpdateDto = new TelriDor.Web.BillPublicService.Auditing.BillAuditUpdateDto { BillnumberID = this.gatheringBillEntity.BillNumberId, BillType = this.gatheringBillEntity.BillType, UpdateStatus = TelriDor.Web.Models.Auditing.IfAuditStatus.NoNeedAudit };
                        iaaiProv.UpdateBillIfAudit(dbContext, auditUpdateDto);
                    }
                }
            }
            // This is reached when verification was skipped or ended in NotSet or Success. State
            // is left at its default here, while the audit-confirm result sets Success explicitly.
            return new BillHandleResult()
            {
                BillNumberid = this.gatheringBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 审核单据接口（此所有类型的单据均可以审核）
        /// </summary>
        /// <param name="entity">传入数据对象</param>
        /// <returns>返回处理结果状态</returns>
        public BillHandleResult Pass(GatheringBillEntity entity)
        {
            if (entity == null)
                throw new NullReferenceException("entity");
            // Pass uses the same shared property as Save. Its helpers, SaveCore and PassCore, read
            // the bill only from here.
            gatheringBillEntity = entity;
            // This default is always overwritten by the query below. After that, ifAudit holds the
            // stored status, while the entity's IfAudit may receive the reset value.
            var  ifAudit= TelriDor.Web.Models.Auditing.IfAuditStatus.OriginalDraft;
            // The audit status is read before the write transaction, and a bill that is Checking
            // or Auditing is refused before anything is written.
            var iaaiProv = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>();//单据并发审核进去计入队列 操作db获取单据状态
            using (var dbContext = DbContextFacotry.Create())
            {
                var queryStatusDto = new TelriDor.Web.BillPublicService.Auditing.QueryBillStatusDto
                {
                    BillnumberID = this.gatheringBillEntity.BillNumberId,
                    BillType = this.gatheringBillEntity.BillType
                };
                ifAudit = iaaiProv.QueryBillStatus(dbContext, queryStatusDto);
                // The entity first takes the stored status and is then reset to OriginalDraft for
                // NoNeedAudit or TurnDown, the same rule that Save applies before it writes.
                this.gatheringBillEntity.IfAudit = ifAudit;
                if (ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.NoNeedAudit || ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.TurnDown)
                {
                    this.gatheringBillEntity.IfAudit = TelriDor.Web.Models.Auditing.IfAuditStatus.OriginalDraft;
                }
                if (ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.WaitAudit || ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.Auditing)//审核中 先检索单据是否存在
                {
                    // The early return happens inside the read-only using block, so that context
                    // is disposed and no write transaction is ever opened for a refused bill.
                    return new BillHandleResult()
                    {
                        BillNumberid = this.gatheringBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", gatheringBillEntity.BillCode)
                    };
                }
            }
            using (IDbContext = DbContextFacotry.Create())//创建事务
            {
                // Saving, verification, the audit-status update and posting below all share this
                // one transaction.
                IDbContext.BeginTransaction();
                try
                {
                    // Saving before posting happens only when one of the two limit settings allows
                    // it and the caller has not set IfSkipSave; otherwise the stored draft is
                    // posted as it is.
                    if ((TelriDor.Web.Config.LimitSetting.LIMIT_GATHERING_BILL || TelriDor.Web.Config.LimitSetting.LIMIT_GATHERING_MODIFY) && !entity.IfSkipSave)
                    {
                        // When this save is skipped, PassCore posts whatever is already stored
                        // under the entity's BillNumberId. Nothing from the entity's current
                        // fields is written first.
                        SaveCore();
                    }
                    // The original status is compared here, not the reset value, so a bill that
                    // was approved before still goes through verification again.
                    if (ifAudit != TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass)
                    {
                        // The mapping is built the same way as in Save, but here it runs inside
                        // the open transaction, after the optional save.
                        var config = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<GatheringBillEntity, TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>();
                            configExpression.CreateMap<GatheringBillDetailEntity, TelriDor.Web.BillPublicService.Auditing.AuditingReasonDetailsParams>();
                        });
                        IMapper mapper = config.CreateMapper();
                        var auditingReasonParams = mapper.Map<TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>(gatheringBillEntity);
                        auditingReasonParams.UserDefineIndex = this.gatheringBillEntity.UserDefineIndex;
                        auditingReasonParams.UserDefineDetail = this.gatheringBillEntity.UserDefineDetail;
                        // Verify receives only the mapped parameters and no context, so any reads
                        // it makes are separate from this transaction.
                        var vefiyResult = iaaiProv.Verify(auditingReasonParams);
                        if (vefiyResult.Result(TelriDor.Web.BillPublicService.Auditing.AuditingResult.Error))
                        {
                            // Thrown instead of returned so the catch below rolls back the save
                            // done in this transaction.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = this.gatheringBillEntity.BillNumberId,
                                Message = vefiyResult.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        // Any outcome other than Error and WithAuditConfirm takes the else branch
                        // and marks the bill NoNeedAudit before posting.
                        if (vefiyResult.Result(TelriDor.Web.BillPublicService.Auditing.AuditingResult.WithAuditConfirm))
                        {
                            // Commits the saved draft and returns without posting; the bill is
                            // left waiting for audit, and PassCore never runs on this path.
                            IDbContext.Commit();//立即提交 防止提交后单据已出在审核状态 此时会回滚
                            return new BillHandleResult()
                            {
                                BillNumberid = this.gatheringBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = vefiyResult.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }
                        else
                        {
                            var auditUpdateDto = new TelriDor.Web.BillPublicService.Auditing.BillAuditUpdateDto { BillnumberID = this.gatheringBillEntity.BillNumberId, BillType = this.gatheringBillEntity.BillType, UpdateStatus = TelriDor.Web.Models.Auditing.IfAuditStatus.NoNeedAudit };
                            // Unlike in Save, the status update here uses the transactional
                            // context, so it is rolled back together with the save if PassCore
                            // fails afterwards.
                            iaaiProv.UpdateBillIfAudit(IDbContext, auditUpdateDto);
                        }
                    }                    
                    // PassCore runs for bills that were already AuditedPass and for bills just
                    // marked NoNeedAudit. It runs its own posting validation before it calls the
                    // posting procedure.
                    PassCore();

                    IDbContext.Commit();//提交事务
                }
                catch (BillHandleResultException ex)
                {
                    // A posting failure raised by PassCore also rolls back the NoNeedAudit update
                    // and the save done earlier in this transaction.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    this.Logger.Log(LogLevel.Error, ex.Message, ex);
                    IDbContext.Rollback();
                    throw;
                }

                // This is reached only after a successful commit, because both catch blocks above
                // either return or rethrow.
                return new BillHandleResult()
                {
                    BillNumberid = this.gatheringBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
                };
            }
        }

        /// <summary>
        /// 查询关联单据
        /// </summary>
        /// <param name="sourceBill">传入数据对象</param>
        /// <returns>返回处理结果数据</returns>
        public IList<GatheringToSourceBillEntity> QueryGatheringSourceBill(IDbContext dbContext, IList<TelriDor.Web.Models.Bill.BillIDEntity> sourceBill)
        {
            // Returns one row per source bill reference, looked up as a batch through a
            // table-valued parameter. ShowOrder holds the input position, from 0 up, so rows can
            // be matched back in order.
            IList<string> cols = new List<string>();
            // The counter numbers the rows 0, 1, 2 in input order. For example, three source bills
            // get ShowOrder 0, 1 and 2.
            int i = 0;
            string[] colsArr = { "BillType", "BillNumberID", "ID", "ShowOrder" };
            // Columns are added by name only, so each one has the default string DataType and
            // holds the string form of the value assigned to it.
            DataTable dt = new DataTable();
            foreach (var col in colsArr)
            {
                dt.Columns.Add(col);
            }
            // An empty list sends an empty table. A null list throws when the foreach starts.
            foreach (TelriDor.Web.Models.Bill.BillIDEntity model in sourceBill)
            {
                var dr = dt.NewRow();
                dr["BillType"] = model.BillType;
                dr["BillNumberID"] = model.BillNumberID;
                dr["ID"] = model.ID;
                dr["ShowOrder"] = i;
                dt.Rows.Add(dr);
                i++;
            }
            var param = new SqlDbParameters();
            // Passing the DataTable as the single @tb parameter lets the procedure resolve every
            // source bill in one round trip instead of one query per bill.
            param.Add("@tb", dt);
            // The timeout of 3600 seconds (one hour) allows for large batches.
            var queryResult = dbContext.Query<GatheringToSourceBillEntity>("Web_QueryBatchARAPSourceBill", param, commandTimeout: 3600, commandType: CommandType.StoredProcedure).ToList();
            // The caller's context is used without a transaction, and it is not disposed here, so
            // its lifetime stays with the caller.
            return queryResult;
        }

        /// <summary>
        /// 全面修改单据接口
        /// </summary>
        /// <param name="entity">传入数据对象</param>
        /// <param name="IsCruxDataModify">是否关键数据修改</param>
        /// <returns>返回处理结果数据</returns>
        public BillHandleResult AllModifyPass(GatheringBillEntity entity, bool IsCruxDataModify)
        {
            if (entity == null)
                throw new NullReferenceException("entity");
            gatheringBillEntity = entity;
            // Unlike Save and Pass, this method does not read the audit status first. Every step
            // runs directly in the write transaction opened here.
            using (IDbContext = DbContextFacotry.Create())//创建事务
            {
                IDbContext.BeginTransaction();
                try
                {
                    // A non-key change saves in place and syncs Main_ListTable. A key change
                    // reverses the posted bill, removes the reversal records and resets the bill
                    // to draft, then saves and posts again under the same BillNumberId. These
                    // steps must stay in this order and in one transaction.
                    if (!IsCruxDataModify)//非关键修改
                    {
                        SaveCore();
                        SaveOtherTableData();
                    }
                    else
                    {//关键修改
                        var BlueBillNumberId = gatheringBillEntity.BillNumberId;
                        // Gp_RedWord is given the current BillNumberId as the original bill. A
                        // nonzero return that comes with a message stops the whole modification
                        // through the catch below.
                        RedBill();//红冲
                        // This step removes the reversal rows and the original bill's settlement,
                        // custom-field and list rows, and returns the original bill to draft
                        // state. SaveCore then takes the update path and rewrites it under the
                        // same BillNumberId.
                        DeleteRedBill();//删除冲销单

                        // The id here is not -1, so BillIndexSave updates the existing index.
                        // IsAllModify also decides whether detail and settlement rows are written
                        // as drafts.
                        SaveCore();//单据保存
                        PassCore();//单据过账
                    }
                    // Runs after either branch, so reposting keeps the original post time and
                    // poster.
                    SaveOtherField();

                    // The log entry is recorded as AllModify with draft set to false. It uses the
                    // entity's values after the save, including the BillNumberId.
                    RecordBillOperationLog(gatheringBillEntity.BillNumberId, (int)gatheringBillEntity.BillType, gatheringBillEntity.BillCode, gatheringBillEntity.BillDate, gatheringBillEntity.DealBID, gatheringBillEntity.BID, gatheringBillEntity.EID, gatheringBillEntity.DID, gatheringBillEntity.NTotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.AllModify, false);
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // This bare catch rolls back and rethrows without logging, unlike the matching
                    // handlers in Save and Pass.
                    IDbContext.Rollback();
                    throw;
                }

                // The success message reports posting, even for the non-key branch, which never
                // calls PassCore.
                return new BillHandleResult()
                {
                    BillNumberid = this.gatheringBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
                };
            }
        }
        /// <summary>
        /// 删除第一次出来的错误信息(保持与老版本一致)
        /// </summary>
        /// <param name="intReturn"></param>
        /// <returns></returns>
        string GetDelErrorMsg(int intReturn)
        {
            // Each known code gets a fixed message: -4, -5 and -3 each map to one text. Every
            // other code, including 0, gives an empty string.
            if (intReturn == -4)
                return "删除失败！该单据已支付";
            else if (intReturn == -5)
                return "删除草稿失败！该单据已过账";
            else if (intReturn == -3)
                return "删除失败！含有由pos上次数据生成的零售单";
            else
                return "";
        }
        //红冲
        void RedBill()
        {
            // The output parameters are read back after Execute. intReturn starts at 0, so a
            // procedure that never sets it counts as success.
            int intReturn = 0;
            string strMsg = string.Empty;
            var db = new SqlDbParameters();
            long intBlueBillNumberID = gatheringBillEntity.BillNumberId;
            db.Add("@intBlueBillNumberID", intBlueBillNumberID);
            // The operator id comes from the session, not from the entity, so the reversal is
            // recorded against the signed-in user.
            db.Add("@intEID", SessionManager.EID);
            db.Add("@strRedReason", gatheringBillEntity.RedReason);
            // The bill type is passed on explicitly so the procedure does not fall back to its
            // default type.
            db.Add("@intBillType", (int)gatheringBillEntity.BillType);//红冲这个类型当时没传，默认收款单
            // IsAllModify is passed through so the procedure can tell a full modification apart
            // from an ordinary reversal.
            db.Add("@isAllModify", gatheringBillEntity.IsAllModify);
            db.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            db.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
            IDbContext.Execute("Gp_RedWord", param: db, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            // The casts assume Get returns the declared types for these output parameters.
            intReturn = (int)db.Get<int>("@intReturn");
            strMsg = (string)db.Get<string>("@strMsg");
            // Only a nonzero code that comes with a message stops the operation. A nonzero code
            // with an empty message is not raised, and the steps after it continue.
            if (intReturn != 0 && !string.IsNullOrEmpty(strMsg))
            {
                BillHandleResultException.ThrowError(true, strMsg);
            }
        }

        //删除冲销单(此方法暂时与Gp_RedWord红冲存储过程中删除红蓝单的部分一样)
        void DeleteRedBill()
        {
            // The query reads every reversal id linked to this original bill and bill type. Each
            // row drives one pass of the delete loop below.
            string strSQL = @"Select  redbillnumberid From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@intBillNumberID", gatheringBillEntity.BillNumberId);
            param.Add("@intBillType", (int)gatheringBillEntity.BillType);
            // Select runs inside the open transaction, so it also sees link rows written earlier
            // in this same transaction by Gp_RedWord.
            var dt = IDbContext.Select(strSQL, param, dbTransaction: IDbContext.Transaction, commandType: CommandType.Text);

            // One reversal bill is handled per pass; the custom-field, settlement and list rows of
            // the original bill are removed on each pass too, which does nothing after the first.
            foreach (IHashObject entity in dt)
            {
                // The column name matches the lowercase alias in the SELECT above.
                var redBillNumberId = entity.GetValue<Int64>("redbillnumberid");
                param = new SqlDbParameters();
                param.Add("@BillType", (int)gatheringBillEntity.BillType);
                param.Add("@RedBillNumberId", redBillNumberId);//红字ID
                param.Add("@BlueBillNumberId", gatheringBillEntity.BillNumberId);//当前单号：蓝字
                // The original bill's own index and detail rows are not deleted here. Only its
                // custom-field, settlement and list rows are removed, alongside every row of the
                // reversal bill.
                IDbContext.Execute(
                        @"DELETE Bill_ARAPIndex WHERE BillNumberId in (@RedBillNumberId) AND BillType=@BillType
                                    DELETE Bill_GatheringBill WHERE BillNumberId in (@RedBillNumberId) AND BillType = @BillType
                                    DELETE Bill_ARAPIndex_UserDefine WHERE BillNumberId in (@RedBillNumberId,@BlueBillNumberId) AND BillType = @BillType
                                    DELETE Bill_GatheringBill_UserDefine WHERE BillNumberId in (@RedBillNumberId,@BlueBillNumberId) AND BillType = @BillType
                                    DELETE Bill_CompleteTotal WHERE MoneyBillNumberID in(@RedBillNumberId,@BlueBillNumberId)
	                                DELETE Bill_CompleteGoodsTotal WHERE MoneyBillNumberID in(@RedBillNumberId,@BlueBillNumberId)
                                    DELETE Main_ListTable WHERE BillNumberId in(@RedBillNumberId,@BlueBillNumberId) AND BillType = @BillType",
                                    param, transaction: IDbContext.Transaction, commandType: CommandType.Text);
            }
            // Runs once, after the loop. It removes link rows where this bill is either the
            // original or the reversal, then resets the index to draft, not reversed and not
            // written off, with no write-off date, and resets the bill rows to draft and not
            // reversed.
            strSQL = @"DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId)
                          update dbo.Bill_ARAPIndex set Draft=1,RedWord=0,WriteOff=0,WriteOffDate=null WHERE BillNumberId = @BillNumberId
                          update dbo.Bill_GatheringBill set Draft=1,RedWord=0 WHERE BillNumberId = @BillNumberId";
            param = new SqlDbParameters();
            param.Add("@BillNumberId", gatheringBillEntity.BillNumberId);
            IDbContext.Execute(strSQL, param, transaction: IDbContext.Transaction, commandType: CommandType.Text);
        }

        //保存其他信息
        void SaveOtherField()
        {
            // Updates only the index row. Reviser, post time and poster are taken from the entity,
            // not from the session.
            var db = new SqlDbParameters();
            var builder = new StringBuilder();
            db.Add("@BillNumberId", gatheringBillEntity.BillNumberId);
            db.Add("@Reviser", gatheringBillEntity.Reviser);
            db.Add("@Posttime", gatheringBillEntity.Posttime);//保证单据的过账时间不变
            db.Add("@Poster", gatheringBillEntity.Poster);
            // BillTime is added to the SET list only when it is present, so a null BillTime never
            // overwrites the stored value.
            if (gatheringBillEntity.BillTime != null)
            {
                builder.Append(",BillTime=@BillTime");
                db.Add("@BillTime", gatheringBillEntity.BillTime);
            }
            // Only the fixed ",BillTime=@BillTime" fragment is put into the SQL text. Every value
            // is sent as a parameter, and LastUpdateTime uses the database server's clock.
            IDbContext.Execute(string.Format(@"update Bill_ARAPIndex set
LastUpdateTime=getdate(),Reviser=@Reviser,Posttime=@Posttime,Poster=@Poster{0} where BillNumberId = @BillNumberId ", builder.ToString()), db,
                transaction: IDbContext.Transaction, commandType: CommandType.Text);
        }

        /// <summary>
        /// 保存分摊明细表与生成日志表的明细
        /// </summary>
        void SaveOtherTableData()
        {
            // In the shown code this runs only for a non-key full modification. It copies
            // department, employee and bill date into the list row matching this bill id and type.
            var db = new SqlDbParameters();
            db.Add("@DID", gatheringBillEntity.DID);
            db.Add("@EID", gatheringBillEntity.EID);
            db.Add("@BillDate", gatheringBillEntity.BillDate);
            db.Add("@BillNumberId", gatheringBillEntity.BillNumberId);
            db.Add("@BillType", (int)gatheringBillEntity.BillType);
            IDbContext.Execute(@"update Main_ListTable set DID=@DID,EID=@EID,BillDate=@BillDate where BillNumberId=@BillNumberId and BillType=@BillType", db
                , transaction: IDbContext.Transaction, commandType: CommandType.Text);
        }

        /// <summary>
        /// 保存单据的相关信息
        /// </summary>
        void SaveCore()
        {
            // Both helper objects are recreated against the current context on each call, so
            // annex, seed and custom-column writes share the caller's transaction.
            BaseUtil = new BaseDomainService(IDbContext);
            //进行验证,不需要在保存规则验证中验证经手人权限及仓库权限
            //不需要在保存规则验证中验证单据受限制安全级别范围
            Validator = new GatheringBillDomainValidator(IDbContext, gatheringBillEntity);
            // Validation comes before any write, so a rejected bill leaves nothing to roll back
            // from this method.
            Validator.ProcessValidation(true, false);
            // The index must be saved before the details, because for a new bill this step creates
            // the BillNumberId that every detail and settlement row stores.
            BillIndexSave();
            BillDetailDTSave();
            //创建单据请求的其他附加表数据
            BaseUtil.SaveAnnex(gatheringBillEntity.BillType, gatheringBillEntity.FileIDList, gatheringBillEntity.BillNumberId);
            //创建单据请求的多商家数据
            BaseUtil.SaveMultAtype(gatheringBillEntity.MultAType, gatheringBillEntity.BillNumberId, gatheringBillEntity.BillType);
            // After custom columns, the serial seed is stored here only when BillCodeCreateTime is
            // "0". PassCore stores it when the setting is "2". Any other value stores it in
            // neither place.
            BaseUtil.CustomColumnsSave(gatheringBillEntity.BillNumberId, (int)gatheringBillEntity.BillType, gatheringBillEntity.UserDefineIndex, gatheringBillEntity.UserDefineDetail);
            //服务器时间在创建单据的时候存储流水号
            if (Config.UserConfigSetting.BillCodeCreateTime == "0")
                BaseUtil.SaveSeed(gatheringBillEntity.BillNumberId, gatheringBillEntity.BillDate, gatheringBillEntity.BillType, gatheringBillEntity.BillCode);
        }

        /// <summary>
        /// 导入方法
        /// </summary>
        public TelriDor.ResultInfo ImportBill(IDbContext dbContext, GatheringBillEntity entity)
        {
            TelriDor.ResultInfo result = new TelriDor.ResultInfo();
            // The caller's context becomes the shared context, so SaveCore and the other helpers
            // write through the transaction used for the import.
            IDbContext = dbContext;
            //创建事务
            if (!dbContext.HasBeginTransaction())
                dbContext.BeginTransaction();
            if (entity == null)
                throw new NullReferenceException("entity");
            try
            {
                // ImportType is set before SaveCore so the value reaches the index procedures
                // through BillIndexSave.
                entity.ImportType = -989;
                gatheringBillEntity = entity;
                SaveCore();
                // This runs after SaveCore, so the audit-check procedure receives the BillNumberId
                // of the index row that was just created or updated.
                UpdateBillAuditState(dbContext, entity);//同步审核表信息
                RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, entity.BillCode, entity.BillDate, entity.DealBID, entity.BID, entity.EID, entity.DID, entity.NTotalMoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType.BillImport, true);

                result.Success("");
                // Commit and rollback are decided by HasBeginTransaction at that moment, not by
                // whether this method was the one that started the transaction.
                if (dbContext.HasBeginTransaction())
                    dbContext.Commit();
                return result;
            }
            catch (BillHandleResultException e)
            {
                string temp = e.HandleResult.Message;
                // A duplicate-code prompt from validation cannot be answered during an import, so
                // it is turned into a plain failure message.
                if (temp.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    temp = "单据编号重复，导入失败！";
                }
                if (dbContext.HasBeginTransaction())
                    dbContext.Rollback();
                // Validation and save failures become an error result instead of an exception, so
                // the import can report them per bill.
                result.Error(temp);
                return result;
            }
            catch (Exception e)
            {
                // Other exceptions are wrapped without a rollback here, so the caller's
                // transaction is left open.
                throw new Exception("test:" + e.Message);
            }
        }
        /// <summary>
        /// 记录单据操作日志
        /// </summary>
        public void RecordBillOperationLog(Int64 BillNumberID, int BillType,
                                            string BillCode, string BillDate, int dealbid, int bid, int eid,
                                            int did, decimal ntotalmoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType type, bool draft)
        {
            // The logger is resolved by name, and nothing is written when it is missing or when
            // IsWrite returns false for that name.
            var logProv = TelriDor.Web.FrameWorks.IocInstance.Resolve<TelriDor.Web.Logger.ILoggerAction>("BillOperationLogExecute");
            if (logProv != null && logProv.IsWrite("BillOperationLogExecute"))
            {
                IHashObject param = new HashObject();
                param.Add("billnumberid", BillNumberID);
                param.Add("billtype", BillType);
                param.Add("billcode", BillCode);
                param.Add("billdate", BillDate);
                param.Add("dealbid", dealbid);
                param.Add("bid", bid);
                param.Add("eid", eid);
                param.Add("did", did);
                param.Add("ntotalmoney", ntotalmoney);
                param.Add("operationtype", type);
                // The operator is the session user, which can differ from the bill's employee
                // passed in as eid.
                param.Add("operateeid", SessionManager.EID);
                param.Add("draft", draft);
                // The IP is read at write time from the current HTTP request, and falls back to
                // the loopback address when there is none.
                param.Add("ip", GetIP());
                TelriDor.Web.Logger.LogWrite.BillOperation(param);
            }
        }
        /// <summary>
        /// 获取客户端ip地址
        /// </summary>
        /// <returns></returns>
        private string GetIP()
        {
            // Outside a web request there is no HttpContext, and an empty string is returned
            // before any header is read.
            if (HttpContext.Current == null) return string.Empty;
            HttpRequest Request = HttpContext.Current.Request;
            if (Request == null) return string.Empty;
            // Sources are tried in order: the forwarded-for header, then REMOTE_ADDR, then
            // UserHostAddress. The first non-empty value is the one validated.
            string UserIP = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(UserIP))
            {
                UserIP = Request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(UserIP))
            { UserIP = Request.UserHostAddress; }
            string patternIP = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(UserIP) && System.Text.RegularExpressions.Regex.IsMatch(UserIP, patternIP))
            {
                return UserIP;
            }
            return "127.0.0.1";
        }
        /// <summary>
        /// 同步单据的状态，主要用于草稿单据的过账，也可以应用于单据的过账
        /// </summary>
        public void UpdateBillAuditState(IDbContext dbContext, GatheringBillEntity entity)
        {
            // The procedure receives the index table name as a parameter along with the bill id,
            // type and department.
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@BillNumberId", entity.BillNumberId);
            param.Add("@BillType", (int)entity.BillType);
            param.Add("@DID", entity.DID);
            param.Add("@TableName", "Bill_ARAPIndex");
            // The command runs on the IDbContext property with the transaction of the dbContext
            // argument. In ImportBill both refer to the same context.
            IDbContext.Execute("GP_BillAuditCheck", param: param, transaction: dbContext.Transaction, commandType: CommandType.StoredProcedure);
        }
        /// <summary>
        /// 过账
        /// 调用存储过程将草稿单过账到正式库
        /// </summary>
        void PassCore()
        {
            // Posting validation runs here, before the procedure call, so a bill rejected by
            // PassProcessValidation never reaches GP_Post_ARAP.
            Validator = new GatheringBillDomainValidator(IDbContext, gatheringBillEntity);
            Validator.PassProcessValidation();
            BaseUtil = new BaseDomainService(IDbContext);
            int intReturn = 0;
            string strMsg = string.Empty;
            try
            {
                SqlDbParameters db = new SqlDbParameters();

                // The poster is the session user, not a value from the entity.
                db.Add("@Poster", SessionManager.EID);
                db.Add("@intBillNumberID", gatheringBillEntity.BillNumberId);
                db.Add("@intBillType", (int)gatheringBillEntity.BillType);
                db.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                db.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                IDbContext.Execute("GP_Post_ARAP", param: db, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                intReturn = (int)db.Get<int>("@intReturn");
                strMsg = (string)db.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure is turned into a PassError
                // BillHandleResultException, so the entry points roll back through their first
                // catch.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);

            }
            // Only negative codes count as failure, so zero or a positive code lets posting
            // continue to the serial-seed step.
            if (intReturn < 0)
            {
                // ThrowError throws only when its first argument is true, so the generic message
                // is used only when strMsg is empty.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", intReturn));
            }
            // The seed is stored at posting only when BillCodeCreateTime is "2", which keeps it
            // apart from the setting "0" path in SaveCore.
            if (Config.UserConfigSetting.BillCodeCreateTime == "2")//过账处理
                BaseUtil.SaveSeed(gatheringBillEntity.BillNumberId, gatheringBillEntity.BillDate, gatheringBillEntity.BillType, gatheringBillEntity.BillCode);
        }

        /// <summary>
        /// 加载草稿单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public GatheringBillOutputEntity LoadBill(Int64 billNumberID)
        {
            GatheringBillOutputEntity result = new GatheringBillOutputEntity();
            // This context has no transaction, and every query passes a null transaction, so
            // loading takes part in no write in progress.
            using (var dbContext = DbContextFacotry.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billNumberID", billNumberID);
                // The SqlDbParameters built above is not used; the procedures get an anonymous
                // object instead.
                var model = dbContext.Query<GatheringBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", param: new { billNumberID = billNumberID }, transaction: null, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (model == null)
                    throw new MessageException("单据不存在");
                result = model;
                // The details, per-bill settlement and per-goods settlement are loaded separately.
                // Each list can come back empty without error.
                List<GatheringBillDetailOutputEntity> details = dbContext.Query<GatheringBillDetailOutputEntity>("[Web_Stat_GatheringBillDetailDraftQuery]", param: new { billNumberID = billNumberID }, transaction: null, commandType: CommandType.StoredProcedure).ToList();
                result.Details = details;

                List<CompleteTotalByBillOutputEntity> details2 = dbContext.Query<CompleteTotalByBillOutputEntity>("[Web_Stat_CompleteTotalQuery]", param: new { billNumberID = billNumberID }, transaction: null, commandType: CommandType.StoredProcedure).ToList();
                result.BillDetails = details2;

                List<CompleteTotalByGoodsOutputEntity> details3 = dbContext.Query<CompleteTotalByGoodsOutputEntity>("[Web_Stat_CompleteGoodsTotalQuery]", param: new { billNumberID = billNumberID }, transaction: null, commandType: CommandType.StoredProcedure).ToList();
                result.GoodsDetails = details3;
            }
            return result;
        }

        /// <summary>
        /// 保存重新结算的信息
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult PassReBalance(GatheringBillEntity entity)
        {
            if (entity == null)
                throw new NullReferenceException("entity");
            // The status check and validation share this transaction with the settlement writes
            // that follow.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();

                try
                {
                    gatheringBillEntity = entity;
                    BaseUtil = new BaseDomainService(IDbContext);
                    // A false result from CheckBillStatus stops re-settlement with the
                    // reversed-bill message, before any validation runs.
                    bool flag = BaseUtil.CheckBillStatus(IDbContext, entity.BillNumberId, (int)entity.BillType);
                    if (!flag)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.gatheringBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = "单据已红冲，不能保存结算过程！",
                        };
                    }
                    Validator = new GatheringBillDomainValidator(IDbContext, gatheringBillEntity);
                    // Validation failures arrive as BillHandleResultException, are logged, and
                    // returned as the result object.
                    Validator.CheckGatheringBillReBalance();
                }
                catch (BillHandleResultException ex)
                {
                    this.Logger.Error(ex);
                    return ex.HandleResult;
                }

                try
                {
                    gatheringBillEntity = entity;
                    BaseUtil = new BaseDomainService(IDbContext);
                    // The existing settlement is undone before the new one is saved, and the log
                    // entry is written last. All three steps commit together.
                    RollBackBalance();
                    SaveBalance();
                    BalanceProcessLogSave(4);
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Only the message is carried over from the exception into a fresh result. Its
                    // other fields are not.
                    return new BillHandleResult()
                    {
                        BillNumberid = this.gatheringBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = ex.HandleResult.Message,
                    };
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    // Other exceptions are logged, and the generic re-settlement message is raised
                    // in their place.
                    BillHandleResultException.ThrowError(true, "重新结算失败，请确认后重试！");
                }
                return new BillHandleResult()
                {
                    BillNumberid = this.gatheringBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "重新结算成功！",
                };
            }
        }

        /// <summary>
        /// 保存撤销结算的信息
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult DeleteProcess(GatheringBillEntity entity)
        {
            if (entity == null)
                throw new NullReferenceException("entity");
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    gatheringBillEntity = entity;
                    BaseUtil = new BaseDomainService(IDbContext);
                    // This uses the same reversed-bill check as PassReBalance, with its own
                    // message.
                    bool flag = BaseUtil.CheckBillStatus(IDbContext, entity.BillNumberId, (int)entity.BillType);
                    if (!flag)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.gatheringBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = "单据已红冲，不能重新结算！",
                        };
                    }
                    // The log is built from the settlement data sent with the entity, and it is
                    // written before RollBackBalance removes the stored settlement.
                    BalanceProcessLogSave(3);
                    RollBackBalance();
                    IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    // Every exception, including BillHandleResultException, ends here, so the
                    // caller always receives the generic failure message.
                    BillHandleResultException.ThrowError(true, "重新结算失败，请确认后重试！");
                }

                return new BillHandleResult()
                {
                    BillNumberid = this.gatheringBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "重新结算成功！",
                };
            }
        }

        /// <summary>
        /// 保存单据索引表的信息
        /// </summary>
        void BillIndexSave()
        {
            // A BillNumberId of -1 means a new bill: the index is inserted as a draft and
            // BillNumberId is replaced by the new id. Any other value updates the existing index.
            if (gatheringBillEntity.BillNumberId == -1)//新增
            {
                int returnValue = 0;
                try
                {
                    // For a new bill, Draft is always sent as true, and the procedure returns the
                    // new id through @returnValue.
                    SqlDbParameters db = new SqlDbParameters();
                    db.Add("@BillDate", gatheringBillEntity.BillDate);
                    db.Add("@BillCode", gatheringBillEntity.BillCode);
                    db.Add("@BillType", gatheringBillEntity.BillType);
                    db.Add("@BID", gatheringBillEntity.BID);
                    db.Add("@DealBID", gatheringBillEntity.DealBID);
                    db.Add("@EID", gatheringBillEntity.EID);
                    db.Add("@DID", gatheringBillEntity.DID);
                    db.Add("@SID", gatheringBillEntity.SID);
                    db.Add("@CID", gatheringBillEntity.CID);
                    db.Add("@Rate", gatheringBillEntity.Rate);
                    db.Add("@Maker", gatheringBillEntity.Maker);
                    db.Add("@TotalMoney", gatheringBillEntity.TotalMoney);
                    db.Add("@NTotalMoney", gatheringBillEntity.NTotalMoney);
                    db.Add("@PreferenceMoney", gatheringBillEntity.PreferenceMoney);
                    db.Add("@NPreferenceMoney", gatheringBillEntity.NPreferenceMoney);
                    db.Add("@Period", gatheringBillEntity.Period);
                    db.Add("@Explain", gatheringBillEntity.Explain);
                    db.Add("@Comment", gatheringBillEntity.Comment);
                    db.Add("@Draft", true);
                    db.Add("@IfAudit", gatheringBillEntity.IfAudit);
                    db.Add("@IfYearBill", gatheringBillEntity.IfYearBill);
                    db.Add("@IsIni", gatheringBillEntity.IsIni);
                    db.Add("@SettleStyle", gatheringBillEntity.SettleStyle);
                    db.Add("@SettleState", gatheringBillEntity.SettleState);
                    db.Add("@ImportType", gatheringBillEntity.ImportType);
                    db.Add("@ATID", gatheringBillEntity.ATID);
                    db.Add("@ARAPACID", gatheringBillEntity.ARAPACID);
                    db.Add("@ChargeOffBID", gatheringBillEntity.ChargeOffBID);
                    db.Add("@ChargeOffType", gatheringBillEntity.ChargeOffType);
                    db.Add("@ChargeOffTotal", gatheringBillEntity.ChargeOffTotal);
                    db.Add("@NChargeOffTotal", gatheringBillEntity.NChargeOffTotal);
                    db.Add("@CompleteTotal", gatheringBillEntity.CompleteTotal);
                    db.Add("@NCompleteTotal", gatheringBillEntity.NCompleteTotal);
                    db.Add("@WriteOff", gatheringBillEntity.WriteOff);
                    db.Add("@IsCheckAccount", gatheringBillEntity.IsCheckAccount);
                    db.Add("@Reconciliation", gatheringBillEntity.Reconciliation);
                    db.Add("@IsAssetInit", gatheringBillEntity.IsAssetInit);
                    db.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    // The index is inserted inside the caller's transaction, so the new id
                    // disappears if any later step rolls back.
                    IDbContext.Execute("Gp_InsertARAPIndex", param: db, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    returnValue = (int)db.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    // SQL errors of severity 16 are errors raised on purpose by the procedure, so
                    // their message is shown as it is; other errors get a generic message.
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
                    // Any exception that is not a SqlException is logged and replaced with the
                    // generic index-creation message.
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative return value is an error code, and it is shown in the message. For
                // example, -2 produces a message ending in " -2".
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }
                // A non-negative return value becomes the bill's id. For example, a return of 5021
                // makes every detail and settlement row below store 5021.
                gatheringBillEntity.BillNumberId = returnValue;
            }
            else//更新
            {
                int intReturn = 0;
                string strMsg = string.Empty;
                try
                {
                    SqlDbParameters db = new SqlDbParameters();
                    db.Add("@BillNumberId", gatheringBillEntity.BillNumberId);
                    db.Add("@BillDate", gatheringBillEntity.BillDate);
                    db.Add("@BillCode", gatheringBillEntity.BillCode);
                    db.Add("@BillType", gatheringBillEntity.BillType);
                    db.Add("@BID", gatheringBillEntity.BID);
                    db.Add("@DealBID", gatheringBillEntity.DealBID);
                    db.Add("@EID", gatheringBillEntity.EID);
                    db.Add("@DID", gatheringBillEntity.DID);
                    db.Add("@SID", gatheringBillEntity.SID);
                    db.Add("@CID", gatheringBillEntity.CID);
                    db.Add("@Rate", gatheringBillEntity.Rate);
                    // On update, the reviser is the session user, while the insert branch takes
                    // Maker from the entity.
                    db.Add("@Reviser", SessionManager.EID);
                    db.Add("@TotalMoney", gatheringBillEntity.TotalMoney);
                    db.Add("@NTotalMoney", gatheringBillEntity.NTotalMoney);
                    db.Add("@PreferenceMoney", gatheringBillEntity.PreferenceMoney);
                    db.Add("@NPreferenceMoney", gatheringBillEntity.NPreferenceMoney);
                    db.Add("@Period", gatheringBillEntity.Period);
                    db.Add("@Explain", gatheringBillEntity.Explain);
                    db.Add("@Comment", gatheringBillEntity.Comment);
                    db.Add("@IfAudit", gatheringBillEntity.IfAudit);
                    db.Add("@IfYearBill", gatheringBillEntity.IfYearBill);
                    db.Add("@IsIni", gatheringBillEntity.IsIni);
                    db.Add("@SettleStyle", gatheringBillEntity.SettleStyle);
                    db.Add("@SettleState", gatheringBillEntity.SettleState);
                    db.Add("@ImportType", gatheringBillEntity.ImportType);
                    db.Add("@ATID", gatheringBillEntity.ATID);
                    db.Add("@ARAPACID", gatheringBillEntity.ARAPACID);
                    db.Add("@ChargeOffBID", gatheringBillEntity.ChargeOffBID);
                    db.Add("@ChargeOffType", gatheringBillEntity.ChargeOffType);
                    db.Add("@ChargeOffTotal", gatheringBillEntity.ChargeOffTotal);
                    db.Add("@NChargeOffTotal", gatheringBillEntity.NChargeOffTotal);
                    db.Add("@CompleteTotal", gatheringBillEntity.CompleteTotal);
                    db.Add("@NCompleteTotal", gatheringBillEntity.NCompleteTotal);
                    db.Add("@WriteOff", gatheringBillEntity.WriteOff);
                    db.Add("@IsCheckAccount", gatheringBillEntity.IsCheckAccount);
                    db.Add("@Reconciliation", gatheringBillEntity.Reconciliation);
                    // IsAllModify is sent only on update, so the procedure can tell a full
                    // modification from an edit of a draft.
                    db.Add("@IsAllModify", gatheringBillEntity.IsAllModify);
                    db.Add("@IsAssetInit", gatheringBillEntity.IsAssetInit);
                    db.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    db.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    // The update path reports its result through intReturn and strMsg instead of
                    // returning an id.
                    IDbContext.Execute("Gp_UpdateARAPIndex", param: db, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    intReturn = (int)db.Get<int>("@intReturn");
                    strMsg = (string)db.Get<string>("@strMsg");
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
                if (intReturn < 0)
                {
                    // -1 means the draft is missing or was deleted; any other negative code shows
                    // the procedure's message.
                    BillHandleResultException.ThrowError(intReturn == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", strMsg));
                }
            }
        }

        /// <summary>
        /// 保存单据明细表的信息
        /// </summary>
        void BillDetailDTSave()
        {
            #region 数据表的结构
            // The column order here is the order in which the DataTable is sent to
            // Gp_InsertGatheringBillDT.
            var cols = new string[]
            {
                "BillNumberID","AID","Remarks"//单据基础部分
                ,"TeamNo"//单据箱号部分
                ,"ID","SID","VipID","OrderBillId","OrderBillNumberID","OrderBillType"//结算关系表部分
                ,"Total","NTotal","ShowOrder"//单据分摊部分
                ,"Draft", "IsIni"
            };
            // The columns get the default string type, as in the other table builders in this
            // class.
            var dt = new DataTable();
            List<SerialEntity> serialList = new List<SerialEntity>();
            foreach (var item in cols)//新建表
            {
                dt.Columns.Add(item);
            }
            #endregion
            // One row is written per detail. An empty Details list sends an empty table, and a
            // null list throws here.
            foreach (GatheringBillDetailEntity detailEntity in gatheringBillEntity.Details)
            {
                var dr = dt.NewRow();
                // The header id is read after BillIndexSave, so a new bill's rows carry the id the
                // database just created.
                dr["BillNumberID"] = gatheringBillEntity.BillNumberId;
                dr["AID"] = detailEntity.AID;
                dr["Remarks"] = detailEntity.Remarks;
                dr["TeamNo"] = detailEntity.TeamNo;
                dr["ID"] = detailEntity.ID;
                // A detail with SID 0 takes the header SID, and a VipID of 0 is stored as -1.
                dr["SID"] = detailEntity.SID == 0 ? gatheringBillEntity.SID : detailEntity.SID; ;
                dr["VipID"] = detailEntity.VipID == 0 ? -1 : detailEntity.VipID;
                dr["OrderBillId"] = detailEntity.OrderBillId;
                dr["OrderBillNumberID"] = detailEntity.OrderBillNumberID;
                dr["OrderBillType"] = detailEntity.OrderBillType;
                dr["Total"] = detailEntity.Total;
                dr["NTotal"] = detailEntity.NTotal;
                // ShowOrder takes the detail's __RowIndex, so the stored row order follows that
                // index.
                dr["ShowOrder"] = detailEntity.__RowIndex;
                // Detail and settlement rows are stored as drafts unless this is a full
                // modification, when they are written as final right away.
                dr["Draft"] = !gatheringBillEntity.IsAllModify;
                dr["IsIni"] = gatheringBillEntity.IsIni;
                dt.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters detailsParams = new SqlDbParameters();
                detailsParams.Add("@details", dt);
                // The details are written first. The settlement rows and the log are written only
                // if this call succeeds.
                IDbContext.Execute("Gp_InsertGatheringBillDT", param: detailsParams, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                // SettleStyle 1 settles per document and 2 per item; 0 writes no settlement rows.
                // The log is always written, with HandleType -1.
                if (gatheringBillEntity.SettleStyle == 2)
                {
                    CompleteTotalByGoodsSave();
                }
                if (gatheringBillEntity.SettleStyle == 1)
                {
                    CompleteTotalByBillSave();
                }
                // The log is written after the settlement rows, with HandleType -1, on every
                // successful save.
                BalanceProcessLogSave(-1);
            }
            catch (BillHandleResultException ex)
            {
                // throw ex resets the stack trace; rethrowing keeps this exception out of the
                // generic handlers below.
                throw ex;
            }
            catch (SqlException ex)
            {
                // The same severity-16 rule as in BillIndexSave applies to detail errors.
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

        #region 存储过程

        /// <summary>
        /// 保存单据的收款单内按商品核销记录计算完成金额的分摊信息明细
        /// </summary>
        void CompleteTotalByGoodsSave()
        {
            #region 构建结构

            // One row is built per goods-level settlement entry in GoodsDetails.
            var cols = new string[]
            {
                "ID","GoodsBillNumberID","MoneyBillNumberID","InOrOut","CompleteQTY","Draft"//单据基础部分
                ,"PID","GoodsBillID","CompleteTotal","NCompleteTotal","BillType","ShowOrder","EID"
            };
            var dt = new DataTable();
            foreach (var item in cols)//新建表
            {
                dt.Columns.Add(item);
            }
            #endregion
            foreach (CompleteTotalByGoodsEntity listTableEntity in gatheringBillEntity.GoodsDetails)
            {
                var dr = dt.NewRow();
                dr["ID"] = listTableEntity.ID;
                dr["GoodsBillNumberID"] = listTableEntity.GoodsBillNumberID;
                // Every settlement row points back to this receipt bill through MoneyBillNumberID.
                dr["MoneyBillNumberID"] = gatheringBillEntity.BillNumberId;
                dr["InOrOut"] = listTableEntity.InOrOut;
                dr["CompleteQTY"] = listTableEntity.CompleteQTY;
                // Draft follows IsAllModify, the same rule used for detail rows, so a full
                // modification writes final rows right away.
                dr["Draft"] = !gatheringBillEntity.IsAllModify;
                dr["PID"] = listTableEntity.PID;
                dr["GoodsBillID"] = listTableEntity.GoodsBillID;
                dr["CompleteTotal"] = listTableEntity.CompleteTotal;
                dr["NCompleteTotal"] = listTableEntity.NCompleteTotal;
                dr["BillType"] = listTableEntity.BillType;
                dr["ShowOrder"] = listTableEntity.__RowIndex;
                dr["EID"] = listTableEntity.EID;
                dt.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters detailsParams = new SqlDbParameters();
                detailsParams.Add("@details", dt);
                IDbContext.Execute("Gp_InsertCompleteGoodsTotalDT", param: detailsParams, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                // Any failure, including a SQL error raised by the procedure, is reported with the
                // same generic message.
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 保存结算处理日志
        /// </summary>
        /// <param name="HandleType"></param>
        void BalanceProcessLogSave(int HandleType)
        {
            #region 构建结构

            var cols = new string[]
            {
                "ID","GoodsBillNumberID","MoneyBillNumberID","CompleteTotal","Draft","EID","NCompleteTotal"
                ,"GoodsBillID","BillType","ShowOrder"
            };
            var dt = new DataTable();
            foreach (var item in cols)//新建表
            {
                dt.Columns.Add(item);
            }
            #endregion
            // For per-document settlement, CompleteTotal is NCompleteTotal converted with the
            // header Rate. Basistype 0 multiplies and anything else divides: with NCompleteTotal
            // 100 and Rate 6.5 that gives 650 or about 15.38. A CID of 0 leaves the value at 0.
            if (gatheringBillEntity.SettleStyle == 1)//按单结算
            {
                // One log row is written per entry in BillDetails, with the converted amount in
                // CompleteTotal and the original amount in NCompleteTotal.
                foreach (CompleteTotalByBillEntity listTableEntity in gatheringBillEntity.BillDetails)//日志表中按结算单据金额填入
                {
                    DataRow drTemp = dt.NewRow();
                    decimal TempCompleteTotal = 0;
                    // A separate context without a transaction is opened for each row just to read
                    // the currency's basis type, so the lookup sees only committed data.
                    using (var db = DbContextFacotry.Create())
                    {
                        if (listTableEntity.CID != 0)
                        {
                            //币种转换
                            var type = db.QueryFirstOrDefault("SELECT basistype FROM Ac_Currency WHERE CId=@cid", new { cid = listTableEntity.CID });
                            // The query result is dynamic, and basistype is compared with 0 to
                            // choose multiplication or division by the header Rate.
                            if (type.basistype == 0)
                            {
                                TempCompleteTotal = listTableEntity.NCompleteTotal * gatheringBillEntity.Rate;//币种转换
                            }
                            else
                            {
                                TempCompleteTotal = listTableEntity.NCompleteTotal / gatheringBillEntity.Rate;
                            }
                        }
                    }
                    //单据类型：预付款单、余额抵冲单
                    if (listTableEntity.BillType == 181 || listTableEntity.BillType == 312)
                    {
                        // These two bill types keep NCompleteTotal unconverted, even when a CID is
                        // set and a conversion was computed above.
                        TempCompleteTotal = listTableEntity.NCompleteTotal;
                    }
                    drTemp["ID"] = listTableEntity.ID;
                    drTemp["GoodsBillNumberID"] = listTableEntity.GoodsBillNumberID;
                    drTemp["MoneyBillNumberID"] = gatheringBillEntity.BillNumberId;
                    drTemp["CompleteTotal"] = TempCompleteTotal;//此表内存的是币种转换后的金额
                    //先设置为非草稿，后面更新过账操作再恢复草稿 为了让日志表中的核销信息在临时表中可以查询到，过账那边又使用到了日志表的核销信息
                    drTemp["Draft"] = gatheringBillEntity.Draft;
                    drTemp["EID"] = listTableEntity.EID;
                    drTemp["NCompleteTotal"] = listTableEntity.NCompleteTotal;
                    drTemp["GoodsBillID"] = listTableEntity.GoodsBillID;
                    drTemp["BillType"] = listTableEntity.BillType;
                    drTemp["ShowOrder"] = listTableEntity.__RowIndex;
                    dt.Rows.Add(drTemp);
                }
            }
            // With no settlement, one log row is written per detail with zero amounts; SettleStyle
            // 2 adds no rows.
            if (gatheringBillEntity.SettleStyle == 0)//未结算
            {
                // With no settlement, the log records each detail against its linked order bill,
                // with zero amounts.
                foreach (GatheringBillDetailEntity listTableEntity in gatheringBillEntity.Details)
                {
                    DataRow drTemp = dt.NewRow();
                    drTemp["ID"] = listTableEntity.ID;
                    // An order id of -1 is written back to the entity as 0, which changes the
                    // detail itself, not only the log row.
                    if (listTableEntity.OrderBillNumberID == -1)
                        listTableEntity.OrderBillNumberID = 0;
                    // After the entity has been changed above, an order id of -1 is written to the
                    // log as 0.
                    drTemp["GoodsBillNumberID"] = listTableEntity.OrderBillNumberID;
                    drTemp["MoneyBillNumberID"] = gatheringBillEntity.BillNumberId;
                    drTemp["CompleteTotal"] = 0;
                    drTemp["Draft"] = gatheringBillEntity.Draft;
                    drTemp["EID"] = 0;//仅日志时写进去
                    drTemp["NCompleteTotal"] = 0;
                    drTemp["GoodsBillID"] = 0;
                    drTemp["BillType"] = listTableEntity.OrderBillType;
                    drTemp["ShowOrder"] = listTableEntity.__RowIndex;
                    dt.Rows.Add(drTemp);
                }
            }
            try
            {
                SqlDbParameters detailsParams = new SqlDbParameters();
                detailsParams.Add("@details", dt);
                // The operator, handle type and bill type are sent with the table, so one
                // procedure serves saving, manual re-settlement, undo and automatic re-settlement.
                detailsParams.Add("@OperatorID", SessionManager.EID);
                detailsParams.Add("@HandleType", HandleType);//-1单据保存成功回调，1-手动重新结算，3-撤销结算，4-自动重新结算
                detailsParams.Add("@BillType", (int)gatheringBillEntity.BillType);
                IDbContext.Execute("Gp_BalanceProcessLog", param: detailsParams, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                // Any failure while writing the log stops the whole save or re-settlement through
                // the caller's rollback.
                BillHandleResultException.ThrowError(true, "写入日志失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 保存单据的收款单内按单据核销收款金额的分摊信息明细
        /// </summary>
        void CompleteTotalByBillSave()
        {
            #region 构建结构
            var cols = new string[]
            {
                "ID","GoodsBillNumberID","MoneyBillNumberID","CompleteTotal","Draft","EID","NCompleteTotal"
                ,"GoodsBillID","BillType","ShowOrder"
            };
            var dt = new DataTable();
            foreach (var item in cols)//新建表
            {
                dt.Columns.Add(item);
            }
            #endregion
            // The same currency conversion as in BalanceProcessLogSave; the two must stay the same
            // so the stored amounts and the log agree.
            foreach (CompleteTotalByBillEntity listTableEntity in gatheringBillEntity.BillDetails)
            {
                // This uses the same conversion as the log rows: basis type 0 multiplies by Rate,
                // anything else divides by it, and the two special bill types stay unconverted.
                var dr = dt.NewRow();
                decimal TempCompleteTotal = 0;
                using (var db = DbContextFacotry.Create())
                {
                    if (listTableEntity.CID != 0)
                    {
                        //币种转换
                        var type = db.QueryFirstOrDefault("SELECT basistype FROM Ac_Currency WHERE CId=@cid", new { cid = listTableEntity.CID });
                        if (type.basistype == 0)
                        {
                            TempCompleteTotal = listTableEntity.NCompleteTotal * gatheringBillEntity.Rate;//币种转换

                        }
                        else
                        {
                            TempCompleteTotal = listTableEntity.NCompleteTotal / gatheringBillEntity.Rate;
                        }
                    }
                }
                //单据类型：预付款单、余额抵冲单
                if (listTableEntity.BillType == 181 || listTableEntity.BillType == 312)
                {
                    TempCompleteTotal = listTableEntity.NCompleteTotal;
                }
                dr["ID"] = listTableEntity.ID;
                dr["GoodsBillNumberID"] = listTableEntity.GoodsBillNumberID;
                dr["MoneyBillNumberID"] = gatheringBillEntity.BillNumberId;
                dr["CompleteTotal"] = TempCompleteTotal;
                // Draft follows IsAllModify here, while the log rows written for the same entries
                // use the entity's Draft flag.
                dr["Draft"] = !gatheringBillEntity.IsAllModify;
                dr["EID"] = listTableEntity.EID;
                dr["NCompleteTotal"] = listTableEntity.NCompleteTotal;
                dr["GoodsBillID"] = listTableEntity.GoodsBillID;
                dr["BillType"] = listTableEntity.BillType;
                dr["ShowOrder"] = listTableEntity.__RowIndex;
                dt.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters detailsParams = new SqlDbParameters();
                detailsParams.Add("@details", dt);
                IDbContext.Execute("Gp_InsertCompleteTotalDT", param: detailsParams, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                // Unlike the goods-level writer, this passes the exception's own message to the
                // user.
                BillHandleResultException.ThrowError(true, ex.Message);
            }
        }


        /// <summary>
        /// 撤销结算
        /// </summary>
        private void RollBackBalance()
        {
            int intReturn = 0;
            string strMsg = string.Empty;
            try
            {
                SqlDbParameters db = new SqlDbParameters();
                db.Add("@intBillNumberID", gatheringBillEntity.BillNumberId);
                // The handle type passed to the procedure is always 1 from this method.
                db.Add("@handleType", 1);
                db.Add("@intBillType", (int)gatheringBillEntity.BillType);
                db.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                db.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                IDbContext.Execute("GP_Post_HandleBalance_Re", param: db, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                intReturn = (int)db.Get<int>("@intReturn");
                strMsg = (string)db.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "重新结算失败，请确认后重试！");
            }
            // Any nonzero code counts as failure here, positive ones included, which is stricter
            // than PassCore, where only negative codes fail.
            if (intReturn != 0)
            {
                BillHandleResultException.ThrowError(true, string.Format("重新结算失败，请确认后重试！ {0}【{1}】", intReturn, strMsg));
            }
        }

        /// <summary>
        /// 重新结算
        /// </summary>
        private void SaveBalance()
        {
            int intReturn = 0;
            string strMsg = string.Empty;
            try
            {
                //每次保存这里面的结算信息，客户端传入的单据对象中用于结算为必填字段
                string strSql = @"update bill_arapindex set SettleStyle=@SettleStyle where billnumberid=@BillNumberId and billtype=@BillType ";
                // The settlement style is written to the index first, so the stored style matches
                // the one used to rebuild the settlement rows.
                SqlDbParameters settleParam = new SqlDbParameters();
                settleParam.Add("@SettleStyle", gatheringBillEntity.SettleStyle);
                settleParam.Add("@BillNumberId", gatheringBillEntity.BillNumberId);
                settleParam.Add("@BillType", (int)gatheringBillEntity.BillType);
                IDbContext.Execute(strSql, settleParam, transaction: IDbContext.Transaction, commandType: CommandType.Text);
                // With style 0, the method returns right after updating the style. No settlement
                // rows are written and GP_Post_HandleBalance is not called.
                if (gatheringBillEntity.SettleStyle == 0)
                    return;
                if (gatheringBillEntity.SettleStyle == 2)
                {
                    CompleteTotalByGoodsSave();
                }
                if (gatheringBillEntity.SettleStyle == 1)
                {
                    CompleteTotalByBillSave();
                }
                // For a style other than 0, 1 or 2, neither settlement writer runs, but the
                // balance procedure is still called.
                SqlDbParameters db = new SqlDbParameters();
                db.Add("@intBillNumberID", gatheringBillEntity.BillNumberId);
                db.Add("@intBillType", (int)gatheringBillEntity.BillType);
                db.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                db.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                IDbContext.Execute("GP_Post_HandleBalance", param: db, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                intReturn = (int)db.Get<int>("@intReturn");
                strMsg = (string)db.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "重新结算出错，请确认后重试！");
            }
            // The return code is checked after the try block. The code message includes both the
            // code and the procedure's message.
            if (intReturn != 0)
            {
                BillHandleResultException.ThrowError(true, string.Format("重新结算失败，请确认后重试！ {0}【{1}】", intReturn, strMsg));
            }
        }

        #endregion
        #endregion
    }
}
