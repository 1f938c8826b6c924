/*
 * Saves, posts, revokes the audit of, loads and approves changes to purchase bills, mostly through
 * stored procedures on a shared DbContext. The public entry points first assign the bill to the
 * BuyBillEntity property and a context to the DbContext property. They then call the private cores
 * (SaveCore, PassCore, PassAuditCore), which read both properties, so those properties must be set
 * first. Save and Pass read the current audit status on a separate connection, then open a
 * transaction for the writes. A BillHandleResultException thrown inside is rolled back and
 * returned as a result, while any other exception is rolled back and rethrown. After writing, an
 * IBillAuditingProvider verification decides whether the bill is marked as waiting for audit.
 */
using AutoMapper;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Extension;
using Galbenia.Web.Script;

using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using TelriDor.Web.Config;
using System.Data.SqlClient;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    /// <summary>
    /// 进货单领域类.
    /// </summary>
    public class BuyBillDomainService : IBuyBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Gets or sets 连接对象.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// Bill handled by the current public call. Every core method reads it, and BillIndexSave
        /// writes the newly generated BillNumberId back into it, so later steps see the final id.
        /// </summary>
        protected BuyBillEntity BuyBillEntity { get; set; }

        /// <summary>
        /// Every Create("") call opens its own context. Save and Pass use one context for the
        /// status lookup and a second one for the transactional writes.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Defaults to the container's shared log. It records SQL failures from the index and
        /// detail writes and the refusal codes from revoking an audit.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Gets or sets 保存的具体逻辑.
        /// </summary>
        protected Common.Domain.BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Gets or sets 验证的具体逻辑.
        /// </summary>
        protected IBuyBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Supplied through the constructor together with the context factory and kept for the
        /// lifetime of the instance.
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// Receives the context factory and the multi-account service from the dependency
        /// container. The DbContext, BuyBillEntity, BaseUtil and Validator properties are filled
        /// later, per call.
        /// </summary>
        public BuyBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            this.DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// 单据保存(三个种类中都用到:选单，录单，导入)
        /// </summary>
        public BillHandleResult Save(BuyBillEntity entity)
        {
            // The null check runs before any instance state changes, so a null bill leaves the
            // properties as they were.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // Stored before anything else because SaveCore, the validator and every result message
            // below read the bill through this property.
            this.BuyBillEntity = entity;

            // Resolved once per call and used twice: to read the stored audit status before the
            // save and to verify the bill after the save has committed.
            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            {
                // Starting value for initial (IsIni) bills, which skip the status lookup.
                // BillIndexSave passes it on as @IfAudit.
                this.BuyBillEntity.IfAudit = IfAuditStatus.WaitingVerify;
                // Only non-initial bills have their stored audit status read. That status decides
                // whether the save may go ahead at all.
                if (!this.BuyBillEntity.IsIni)
                {
                    // This context is disposed before the save transaction opens, so the status
                    // read is not part of the write transaction.
                    using (var dbContext = this.DbContextFacotry.Create(""))
                    {
                        var data = new QueryBillStatusDto
                        {
                            BillnumberID = this.BuyBillEntity.BillNumberId,
                            BillType = this.BuyBillEntity.BillType
                        };
                        // The stored status replaces the default, so a bill that is not refused
                        // below is written back with the status it already had.
                        var status = billAuditingProvider.QueryBillStatus(dbContext, data);
                        this.BuyBillEntity.IfAudit = status;
                        // A bill that is waiting for audit or was rejected is saved with status
                        // Invalid. Every other allowed status is kept as read.
                        if (status == IfAuditStatus.WaitingVerify || status == IfAuditStatus.Rejected)
                        {
                            this.BuyBillEntity.IfAudit = IfAuditStatus.Invalid;
                        }
                        // A bill in the middle of a modification audit is refused before any
                        // write, and an error result carrying its bill code is returned.
                        if (status == IfAuditStatus.Modifying || status == IfAuditStatus.ModifyingDraft)
                        {
                            return new BillHandleResult
                            {
                                BillNumberid = this.BuyBillEntity.BillNumberId,
                                Type = MsgType.Error,
                                Message =
                                    string.Format("编号为：{0}的单据目前正在审核，不允许此操作！",
                                        this.BuyBillEntity.BillCode)
                            };
                        }
                        // Save also refuses a bill whose modification has passed audit. Pass, by
                        // contrast, lets such a bill through and skips verification.
                        if (status == IfAuditStatus.ModifyPass)
                        {
                            return new BillHandleResult
                            {
                                BillNumberid = this.BuyBillEntity.BillNumberId,
                                Type = MsgType.Error,
                                Message =
                                    string.Format("编号为：{0}的单据已经审核通过，不允许此操作！",
                                        this.BuyBillEntity.BillCode)
                            };
                        }
                    }
                }
            }
            // Assigning the DbContext property in the using statement makes SaveCore, the
            // validator and BaseDomainService share this one context and its transaction. The
            // context is disposed at the end of the block, but the property still refers to it.
            using (this.DbContext = this.DbContextFacotry.Create(""))
            {
                // Opened before SaveCore so that the index, detail, annex, account and
                // custom-column writes commit or roll back together.
                this.DbContext.BeginTransaction();
                try
                {
                    // The index insert or update, the details and the related records are all
                    // written here. For a new bill, this is also where BillNumberId is generated.
                    this.SaveCore();

                    this.DbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    // Business failures raised through BillHandleResultException undo every write
                    // and reach the caller as a returned result instead of an exception.
                    this.DbContext.Rollback();
                    return e.HandleResult;
                }
                catch (Exception e)
                {
                    // Unexpected failures also undo the writes and are then rethrown to the
                    // caller.
                    this.DbContext.Rollback();
                    throw e;
                }
            }
            // 单据保存成功时且为修改时判断如果单据如果已经经过审核(过审核的单据在保存时会先修改为草稿)，则送审核
            if (!this.BuyBillEntity.IsIni)
            {
                // The mapper is built on every call. Both maps are declared because the bill's
                // detail collection is mapped as a nested member of AuditingReasonParams.
                var mapper = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<BuyBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<BuyBillEntityDetail, AuditingReasonDetailsParams>();
                }).CreateMapper();

                var data = mapper.Map<AuditingReasonParams>(this.BuyBillEntity);

                // Runs after the save has committed, so the outcome below only changes what is
                // returned and the bill's status, never whether the bill was saved.
                AuditingVerifyResult result = billAuditingProvider.Verify(data);
                // A failed verification returns State Failed with the verifier's message, even
                // though the saved data stays in place.
                if (result.Result(AuditingResult.Failed))
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.BuyBillEntity.BillNumberId,
                        State = BillHandleState.Failed,
                        Type = MsgType.Error,
                        Message = result.Msg
                    };
                }
                // A verification needing no audit returns success at Info level and passes the
                // verifier's message along in MetaData.
                if (result.Result(AuditingResult.NoAudit))
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.BuyBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.Info,
                        MetaData = result.Msg,
                        Message =
                            string.Format("编号为：{0}的单据保存成功！",
                                entity.BillCode)
                    };
                }
                // A verification needing an audit marks the stored bill as waiting for audit
                // through a fresh context with no explicit transaction. The method then falls
                // through to the plain success result.
                if (result.Result(AuditingResult.FieldAudit) || result.Result(AuditingResult.Audit))
                {
                    using (var dbContext = this.DbContextFacotry.Create(""))
                    {
                        var data2 = new BillAuditUpdateDto
                        {
                            BillnumberID = this.BuyBillEntity.BillNumberId,
                            BillType = this.BuyBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.WaitingVerify
                        };
                        billAuditingProvider.UpdateBillIfAudit(dbContext, data2);
                    }
                }
            }
            // Also reached for initial bills, which skip verification, and for any verification
            // outcome that none of the three checks above matched.
            return new BillHandleResult
            {
                BillNumberid = this.BuyBillEntity.BillNumberId,
                Type = MsgType.Message,
                Message =
                    string.Format("编号为：{0}的单据保存成功！",
                        entity.BillCode)
            };
        }

        /// <summary>
        /// 导入单据 Excel
        /// </summary>
        public ResultInfo ImportBill(IDbContext dbContext, BuyBillEntity entity)
        {
            // Collects the outcome for the import caller: success with an empty message, or an
            // error text.
            ResultInfo ret = new ResultInfo();
            // The caller's context is cast to the concrete DbContext, which throws
            // InvalidCastException for any other IDbContext implementation. No transaction is
            // started here: SaveCore and UpdateBillAuditState run in dbContext.Transaction, and
            // the caller commits or rolls back.
            DbContext = (DbContext)dbContext;
            // By this point the DbContext property has already been replaced with the caller's
            // context.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            try
            {
                // This fixed value is sent as @importtype when BillIndexSave writes the index row.
                entity.ImportType = -989;
                this.BuyBillEntity = entity;
                // Unlike Save, no audit status is looked up first, so IfAudit keeps whatever value
                // the imported entity carries.
                this.SaveCore();
                // Runs after SaveCore, so a new bill already has its generated BillNumberId.
                UpdateBillAuditState(dbContext, BuyBillEntity);

                //记录单据操作记录
                RecordBillOperationLog(
                     this.BuyBillEntity.BillNumberId,
                     (int)this.BuyBillEntity.BillType,
                     entity.BillCode,
                     entity.BillDate,
                     this.BuyBillEntity.DealBID,
                     this.BuyBillEntity.BID,
                     this.BuyBillEntity.EID,
                     this.BuyBillEntity.DID,
                     this.BuyBillEntity.NTotalMoney,
                     BillOperationLog.BillOperationType.ImportBill,
                     true
                 );
                // Only reached when the save, the audit update and the log write all completed
                // without throwing.
                ret.Success("");
                return ret;
            }
            catch (BillHandleResultException e)
            {
                // If the message contains the prompt asking whether the system should generate a
                // new bill number, it becomes a plain duplicate-bill-number import error. Any
                // other message is passed on unchanged. Exceptions of other types are not caught
                // and reach the caller.
                var err = e.HandleResult.Message;
                if (err.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    err = "单据编号重复，导入失败！";
                }
                ret.Error(err);
                return ret;
            }

        }

        /// <summary>
        ///    更新导入时生成的单据在审核状态
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        public void UpdateBillAuditState(IDbContext dbContext, BuyBillEntity entity)
        {
            // Sends the bill id, the bill type as an int, the DID and the index table name
            // Bill_BuyIndex to GP_BillAuditCheck.
            SqlDbParameters paramDic = new SqlDbParameters();
            paramDic.Add("@BillNumberId", entity.BillNumberId);
            paramDic.Add("@BillType", (int)entity.BillType);
            paramDic.Add("@DID", entity.DID);
            paramDic.Add("@TableName", "Bill_BuyIndex");
            // The procedure runs on the DbContext property but inside the parameter's transaction.
            // The property must therefore already hold the same context, as ImportBill ensures by
            // assigning it first.
            DbContext.Execute("GP_BillAuditCheck", paramDic, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
        }

        /// <summary>
        /// 单据过帐
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(BuyBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            this.BuyBillEntity = entity;
            // Defaults to Invalid and is overwritten by the lookup. Any value other than
            // ModifyPass sends the bill through verification before posting.
            IfAuditStatus status = IfAuditStatus.Invalid;
            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            {
                // Unlike Save, the lookup runs for initial bills too, and only a bill under
                // modification audit is refused here.
                using (var dbContext = this.DbContextFacotry.Create(""))
                {
                    var data = new QueryBillStatusDto
                    {
                        BillnumberID = this.BuyBillEntity.BillNumberId,
                        BillType = this.BuyBillEntity.BillType
                    };
                    status = billAuditingProvider.QueryBillStatus(dbContext, data);
                    this.BuyBillEntity.IfAudit = status;
                    // Same mapping as in Save: a bill waiting for audit or rejected goes forward
                    // with status Invalid.
                    if (status == IfAuditStatus.WaitingVerify || status == IfAuditStatus.Rejected)
                    {
                        this.BuyBillEntity.IfAudit = IfAuditStatus.Invalid;
                    }
                    if (status == IfAuditStatus.Modifying || status == IfAuditStatus.ModifyingDraft)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = this.BuyBillEntity.BillNumberId,
                            Type = MsgType.Error,
                            Message =
                                string.Format("编号为：{0}的单据目前正在审核，不允许此操作！",
                                    this.BuyBillEntity.BillCode)
                        };
                    }
                }
            }
            // One transaction covers the optional save, the audit status update and the posting,
            // so a failure in any of them undoes all of them.
            using (DbContext = this.DbContextFacotry.Create(""))
            {
                DbContext.BeginTransaction();
                try
                {
                    // The bill's fields are written only when either limit setting is on.
                    // Otherwise posting works from the bill as already stored under BillNumberId.
                    if (LimitSetting.LIMIT_BUY_BILL || LimitSetting.LIMIT_BUY_MODIFY)
                    {
                        this.SaveCore();
                    }
                    // A bill whose modification passed audit skips verification and the status
                    // update and goes straight to posting.
                    if (status != IfAuditStatus.ModifyPass)
                    {
                        // Same mapping as in Save, built fresh for this call.
                        var mapper = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<BuyBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<BuyBillEntityDetail, AuditingReasonDetailsParams>();
                        }).CreateMapper();

                        var data = mapper.Map<AuditingReasonParams>(this.BuyBillEntity);

                        AuditingVerifyResult result =
                            billAuditingProvider.Verify(data);
                        // Throwing rather than returning makes the catch below roll back whatever
                        // SaveCore wrote before the verifier's message is returned.
                        if (result.Result(AuditingResult.Failed))
                        {
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = this.BuyBillEntity.BillNumberId,
                                Message = result.Msg,
                                Type = MsgType.Error
                            });
                        }
                        // A verification needing no audit commits the save and returns without
                        // calling PassCore, so nothing is posted and the message reports a save.
                        if (result.Result(AuditingResult.NoAudit))
                        {
                            DbContext.Commit();
                            return new BillHandleResult
                            {
                                BillNumberid = this.BuyBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.Info,
                                MetaData = result.Msg,
                                Message =
                                    string.Format("编号为：{0}的单据保存成功！",
                                        entity.BillCode)
                            };
                        }

                        // Any other non-failed outcome marks the bill as waiting for audit within
                        // this transaction, and posting then continues.
                        var data2 = new BillAuditUpdateDto
                        {
                            BillnumberID = this.BuyBillEntity.BillNumberId,
                            BillType = this.BuyBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.WaitingVerify
                        };
                        billAuditingProvider.UpdateBillIfAudit(DbContext, data2);
                    }

                    // Posting runs in the same transaction, so a posting failure also undoes the
                    // status update and the save.
                    this.PassCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    // Business errors from validation, verification or posting roll everything
                    // back and become the returned result.
                    DbContext.Rollback();
                    return e.HandleResult;
                }
                catch (Exception e)
                {
                    DbContext.Rollback();
                    throw e;
                }
            }
            // Only reached after PassCore and the commit both succeed.
            return new BillHandleResult
            {
                BillNumberid = this.BuyBillEntity.BillNumberId,
                Type = MsgType.Message,
                Message =
                    string.Format("编号为：{0}的单据过账成功！",
                        entity.BillCode)
            };
        }

        /// <summary>
        /// 撤销审核
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult RevokeAuditBill(BuyBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // Uses a factory resolved from the container instead of the injected one. The bill is
            // not stored in BuyBillEntity, so this method does not depend on the cores' shared
            // state.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create(""))
            {
                try
                {

                    // The current session operator is sent so the procedure can check that
                    // operator against the bill.
                    SqlDbParameters pars = new SqlDbParameters();
                    pars.Add("@OperatorID", SessionManager.EID);
                    pars.Add("@BillNumberId", entity.BillNumberId);
                    pars.Add("@BillType", (int)entity.BillType);
                    // The parameters are built before the transaction is opened. The procedure's
                    // return value then drives the checks below.
                    var trans = dbContext.BeginTransaction();
                    int errorNo = dbContext.ExecuteReturnValueProcedure(
                       "GP_RevokeAuditingBill",
                       pars, trans, 999);

                    // Return code -10 means the operator is not the bill's maker, -11 means no
                    // audit submission record exists, and -12 means someone has already audited
                    // the bill. Each is logged and raised as a BillHandleResultException, which
                    // the catch below rolls back and returns.
                    if (errorNo == -10)
                    {
                        this.Logger.Error(string.Format("当前操作员不是该单据的制单人，不能撤销审核！"));
                        BillHandleResultException.ThrowError(true, string.Format("当前操作员不是本单据的制单人，不能撤销审核！"));
                    }
                    if (errorNo == -11)
                    {
                        this.Logger.Error(string.Format("此单据的审核提交记录不存在，不能撤销审核！"));
                        BillHandleResultException.ThrowError(true, string.Format("此单据的审核提交记录不存在，无法撤销审核！"));
                    }
                    if (errorNo == -12)
                    {
                        this.Logger.Error(string.Format("该单据已经有人审核了,不能撤销审核！"));
                        BillHandleResultException.ThrowError(true, string.Format("该单据已经有人审核了,不能撤销审核！"));
                    }
                    // Any other return value, including other negative ones, commits the
                    // revocation.
                    dbContext.Commit();
                    return new BillHandleResult { BillNumberid = entity.BillNumberId, Type = MsgType.Message, Message = "单据撤销审核完成！" };

                }
                catch (BillHandleResultException e)
                {
                    // Turns the refusals above into a returned result after undoing the
                    // procedure's work.
                    dbContext.Rollback();
                    return e.HandleResult;
                }
                catch (Exception e)
                {
                    // Other failures are rolled back and rethrown.
                    dbContext.Rollback();
                    throw e;
                }
            }
        }

        /// <summary>
        /// 单据加载业务
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public BuyBill_LoadBillEntity LoadBill(long billNumberID)
        {
            // This placeholder is always replaced by the query result below, or the method throws.
            BuyBill_LoadBillEntity newbuyBillEntity = new BuyBill_LoadBillEntity();

            using (var dbContext = DbContextFacotry.Create(""))
            {
                SqlDbParameters paramDic = new SqlDbParameters();
                paramDic.Add("@billNumberID", billNumberID);
                // Reads the draft header through the stored procedure, passing only billNumberID,
                // and keeps the first row.
                var newbuyBillEntity1 = dbContext.Query<BuyBill_LoadBillEntity>("[Web_Stat_BuyBillIndexDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // A missing bill stops the load with a MessageException before any details are
                // read.
                if (newbuyBillEntity1 == null)
                {
                    throw new MessageException("单据不存在");
                }
                newbuyBillEntity = newbuyBillEntity1;


                // Detail rows come from a separate procedure. An empty list is kept as it is.
                List<BuyBill_LoadBill_DetailEntity> newbuyBillEntityDetail = dbContext.Query<BuyBill_LoadBill_DetailEntity>("[Web_Stat_BuyBillDetailDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                newbuyBillEntity.Details = newbuyBillEntityDetail;
            }
            return newbuyBillEntity;
        }

        /// <summary>
        /// 加载修改审核单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public BuyBill_LoadBillEntity LoadModifyAuditBill(long billNumberID, int billType)
        {
            // This placeholder is replaced by the query result below.
            BuyBill_LoadBillEntity newbuyBillEntity = new BuyBill_LoadBillEntity();
            using (var dbContext = DbContextFacotry.Create(""))
            {
                // Dapper multi-mapping splits each header row at the BalancedForBill column:
                // earlier columns fill the bill and the rest fill ModifyAuditBillIndexState. If no
                // row is returned, the result is null and the Details assignment below throws
                // NullReferenceException.
                newbuyBillEntity = dbContext.Query<BuyBill_LoadBillEntity, ModifyAuditBillIndexState,
                    BuyBill_LoadBillEntity>("Web_Stat_BuyBillIndexAuditQuery",
                    (buyBillOutputEntity, modifyAuditBillIndexState) =>
                    {
                        buyBillOutputEntity.BillIndexState = modifyAuditBillIndexState;
                        return buyBillOutputEntity;
                    }, new { billNumberID, billType }, splitOn: "BalancedForBill", commandType: CommandType.StoredProcedure
                ).FirstOrDefault();

                // Detail rows are split the same way at BalancedForGoods, and each row's state is
                // attached as BillDetailState.
                List<BuyBill_LoadBill_DetailEntity> newbuyBillEntityDetail = dbContext.Query<BuyBill_LoadBill_DetailEntity, ModifyAuditBillDetailState, BuyBill_LoadBill_DetailEntity>("Web_Stat_BuyBillDetailAuditQuery",
                 (buyBillOutputDetailEntity, modifyAuditBillDetailState) =>
                 {
                     buyBillOutputDetailEntity.BillDetailState = modifyAuditBillDetailState;
                     return buyBillOutputDetailEntity;
                 }, new { billNumberID, billType }, splitOn: "BalancedForGoods", commandType: CommandType.StoredProcedure).ToList();
                newbuyBillEntity.Details = newbuyBillEntityDetail;
            }
            // Flags the result as the modification-audit view of the bill.
            newbuyBillEntity.ModifyAuditBill = 1;
            return newbuyBillEntity;
        }

        /// <summary>
        /// 修改审核通过
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult PassAudit(BuyBillEntity entity)
        {
            // Thrown before a context or transaction is created.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // The transaction wraps PassAuditCore. PassAuditCore itself also reads the stored
            // audit version through a separate context of its own.
            using (this.DbContext = this.DbContextFacotry.Create(""))
            {
                this.DbContext.BeginTransaction();
                try
                {
                    // Set inside the try block, but ahead of the core, which reads it through the
                    // property.
                    this.BuyBillEntity = entity;

                    this.PassAuditCore();

                    this.DbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    // Validation or write errors undo the changes and are returned as a result.
                    this.DbContext.Rollback();
                    return e.HandleResult;
                }
                catch (Exception e)
                {
                    this.DbContext.Rollback();
                    throw e;
                }
                // Returned inside the using block, after the commit, reporting a successful
                // posting.
                return new BillHandleResult { BillNumberid = this.BuyBillEntity.BillNumberId, Type = MsgType.Message, Message = "单据过账成功！" };
            }
        }

        /// <summary>
        /// 单据保存具体逻辑
        /// </summary>
        private void SaveCore()
        {
            // Both helpers are rebuilt on every save and bound to the current context and bill, so
            // they run inside whatever transaction the caller opened.
            this.BaseUtil = new BaseDomainService(this.DbContext);
            this.Validator = new BuyBillDomainValidator(this.DbContext, this.BuyBillEntity);

            // Validation runs before any write, so an exception thrown here leaves the database
            // untouched.
            this.Validator.ProcessValidation();

            // For an initial bill that already exists, its previous initial effect is removed
            // before the index and details are rewritten. A BillNumberId of -1 marks a new bill.
            if (this.BuyBillEntity.IsIni && this.BuyBillEntity.BillNumberId != -1)
            {
                this.BaseUtil.DelIniBillEffect(this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType);
            }
            // Must come first: for a new bill it replaces -1 with the generated id, and every call
            // after it is keyed by that id.
            this.BillIndexSave();
            this.BillDetailDTSave();
            this.BaseUtil.SaveAnnex(this.BuyBillEntity.BillType, this.BuyBillEntity.FileIDList, this.BuyBillEntity.BillNumberId);
            this.BaseUtil.SaveMultAtype(this.BuyBillEntity.MultAType, this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType);
            // Receives the IsIni flag together with the final id and type.
            this.BaseUtil.BillDealQTY(this.BuyBillEntity.IsIni, this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType);

            //添加自定义列
            this.BaseUtil.CustomColumnsSave(this.BuyBillEntity.BillNumberId, (int)this.BuyBillEntity.BillType, this.BuyBillEntity.UserDefineIndex, this.BuyBillEntity.UserDefineDetail);

            // With setting "0" the code seed is stored at save time. With setting "2", PassCore
            // stores it after posting instead.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillDate, this.BuyBillEntity.BillType, this.BuyBillEntity.BillCode);
            }
            //更新期初相关信息(顺序不能反,要先将单据目前的期初失效)
            if (this.BuyBillEntity.IsIni)
            {
                // Pairs with the removal above: the initial effect is applied again only after the
                // new index and details are written.
                this.BaseUtil.SaveIniBillEffect(this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType);
            }
        }

        /// <summary>
        /// 单据过账具体逻辑
        /// </summary>
        private void PassCore()
        {
            // Posting validation runs first, before the helper is rebuilt and before the posting
            // procedure is called.
            this.Validator = new BuyBillDomainValidator(this.DbContext, this.BuyBillEntity);
            this.Validator.PassProcessValidation();

            this.BaseUtil = new BaseDomainService(DbContext);
            // Stays 0 if the procedure throws, but in that case the catch below raises an error
            // before the check.
            int result = 0;
            string strMsg = string.Empty;
            try
            {
                // The operator from the session, the bill id and the type go in; a status code and
                // a message come back as output parameters.
                SqlDbParameters paramDic = new SqlDbParameters();
                paramDic.Add("@Poster", SessionManager.EID);
                paramDic.Add("@intBillNumberID", BuyBillEntity.BillNumberId);
                paramDic.Add("@intBillType", (int)BuyBillEntity.BillType);
                paramDic.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                paramDic.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // Runs in the transaction opened by Pass.
                DbContext.Execute("GP_Post_Buy", paramDic, DbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                result = paramDic.Get<int>("@intReturn");
                strMsg = paramDic.Get<string>("@strMsg");
            }
            catch (Exception e)
            {
                // Any exception from the procedure call is re-raised as a bill error of type
                // EXCEPTION carrying the original exception.
                BillHandleResultException.ThrowError(true, ErrorType.EXCEPTION, e);
            }

            // A negative code is reported with the procedure's own message when there is one. For
            // example, -3 with an empty message yields the generic posting-failure text ending in
            // 【-3】.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", result));
            }

            // Setting "2" stores the code seed only after posting succeeds.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                //最后在保存单据编号
                this.BaseUtil.SaveSeed(this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillDate, this.BuyBillEntity.BillType, this.BuyBillEntity.BillCode);
            }
            // 促销价订单执行
            this.BaseUtil.DealPromotePrice((int)this.BuyBillEntity.BillType, this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillDate, this.BuyBillEntity.BID, this.BuyBillEntity.DealBID, this.BuyBillEntity.KInID, this.BuyBillEntity.CID, this.BuyBillEntity.SID, this.BuyBillEntity.EID);
        }

        /// <summary>
        /// 保存或更新单据索引表
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberId of -1 inserts a new index row through Gp_InsertBuyIndex. Any other id
            // updates the existing row through Gp_UpdateBuyIndex.
            if (this.BuyBillEntity.BillNumberId == -1)
            {
                int newBillNumberID = 0;
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BillDate", this.BuyBillEntity.BillDate);
                    param.Add("@BillCode", this.BuyBillEntity.BillCode);
                    param.Add("@BillType", this.BuyBillEntity.BillType);
                    param.Add("@Comment", this.BuyBillEntity.Comment);
                    param.Add("@AID", this.BuyBillEntity.AID);
                    param.Add("@BID", this.BuyBillEntity.BID);
                    param.Add("@EID", this.BuyBillEntity.EID);
                    param.Add("@KInID", this.BuyBillEntity.KInID);
                    param.Add("@DID", this.BuyBillEntity.DID);
                    param.Add("@SID", this.BuyBillEntity.SID);
                    param.Add("@DealBID", this.BuyBillEntity.DealBID);
                    param.Add("@CID", this.BuyBillEntity.CID);
                    param.Add("@Rate", this.BuyBillEntity.Rate);
                    param.Add("@Maker", this.BuyBillEntity.Maker);
                    param.Add("@TotalMoney", this.BuyBillEntity.TotalMoney);
                    param.Add("@ntotalmoney", this.BuyBillEntity.NTotalMoney);
                    param.Add("@TotalInMoney", this.BuyBillEntity.TotalInMoney);
                    param.Add("@ntotalinmoney", this.BuyBillEntity.NTotalInMoney);
                    param.Add("@IniCompleteTotal", this.BuyBillEntity.IniCompleteTotal);
                    param.Add("@IniNCompleteTotal", this.BuyBillEntity.IniNCompleteTotal);
                    param.Add("@CompleteTotal", this.BuyBillEntity.CompleteTotal);
                    param.Add("@NCompleteTotal", this.BuyBillEntity.NCompleteTotal);
                    param.Add("@preferencemoney", this.BuyBillEntity.PreferenceMoney);
                    param.Add("@npreferencemoney", this.BuyBillEntity.NPreferenceMoney);
                    param.Add("@TotalQty", this.BuyBillEntity.TotalQty);
                    param.Add("@Discount", this.BuyBillEntity.Discount);
                    param.Add("@Tax", this.BuyBillEntity.Tax);
                    param.Add("@Period", this.BuyBillEntity.Period);
                    param.Add("@Explain", this.BuyBillEntity.Explain);
                    // New index rows are always created as drafts, with Maker recorded. The update
                    // branch sends Reviser instead and no Draft flag.
                    param.Add("@Draft", true);
                    param.Add("@WayBillCode", this.BuyBillEntity.WayBillcode);
                    param.Add("@ArticlesNumber", this.BuyBillEntity.ArticlesNumber);
                    param.Add("@PackWay", this.BuyBillEntity.PackWay);
                    param.Add("@CarrierUnitID", this.BuyBillEntity.CarrierUnitID);
                    param.Add("@AlertDay", this.BuyBillEntity.AlertDay);
                    param.Add("@IfAudit", this.BuyBillEntity.IfAudit);
                    param.Add("@FromBillNumberID", this.BuyBillEntity.FromBillNumberID);
                    param.Add("@FromBillType", this.BuyBillEntity.FromBillType);
                    // Flagged as multi-account when more than one account entry is present.
                    // MultAType must not be null, or Count throws.
                    param.Add("@IfMulAccount", this.BuyBillEntity.MultAType.Count > 1);
                    param.Add("@isini", this.BuyBillEntity.IsIni);
                    param.Add("@SettleStyle", this.BuyBillEntity.SettleStyle);
                    param.Add("@SettleState", this.BuyBillEntity.SettleState);
                    param.Add("@ATID", this.BuyBillEntity.ATID);
                    param.Add("@ARAPACID", this.BuyBillEntity.ARAPACID);
                    param.Add("@DeliveryAddress", this.BuyBillEntity.DeliveryAddress);
                    param.Add("@IsLend", this.BuyBillEntity.IsLend);
                    param.Add("@importtype", this.BuyBillEntity.ImportType);
                    param.Add("@DiscountMoney", this.BuyBillEntity.DiscountMoney);
                    param.Add("@NDiscountMoney", this.BuyBillEntity.NDiscountMoney);
                    param.Add("@ServiceDiscountMoney", this.BuyBillEntity.ServiceDiscountMoney);
                    param.Add("@NServiceDiscountMoney", this.BuyBillEntity.NServiceDiscountMoney);
                    param.Add("@TaxMoney", this.BuyBillEntity.TaxMoney);
                    param.Add("@NTaxMoney", this.BuyBillEntity.NTaxMoney);
                    param.Add("@PrePriceNum", this.BuyBillEntity.PrePriceNum);
                    // The procedure returns the new bill id, or a negative failure code, in this
                    // output parameter.
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    this.DbContext.Execute("Gp_InsertBuyIndex", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);

                    newBillNumberID = param.Get<int>("@returnValue");
                }
                catch (SqlException e)
                {
                    this.Logger.Error(e);
                    // A SQL error of severity 16 that carries text has that text shown to the
                    // user. Any other SQL error gets the generic index-creation message.
                    if (e.Class == 16 && !string.IsNullOrEmpty(e.Message))
                    {
                        BillHandleResultException.ThrowError(true, e.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception e)
                {
                    this.Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative id is reported together with the code, for example "创建单据索引失败，请确认后重试！
                // -2" for -2.
                if (newBillNumberID < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", newBillNumberID));
                }
                // Writes the generated id back into the bill so that the details, annexes, seed
                // and returned result all use it.
                this.BuyBillEntity.BillNumberId = newBillNumberID;
            }
            else
            {
                int result = 0;
                string strMsg = string.Empty;
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BillNumberId", this.BuyBillEntity.BillNumberId);
                    param.Add("@BillDate", this.BuyBillEntity.BillDate);
                    param.Add("@BillCode", this.BuyBillEntity.BillCode);
                    param.Add("@BillType", this.BuyBillEntity.BillType);
                    param.Add("@Comment", this.BuyBillEntity.Comment);
                    param.Add("@AID", this.BuyBillEntity.AID);
                    param.Add("@BID", this.BuyBillEntity.BID);
                    param.Add("@EID", this.BuyBillEntity.EID);
                    param.Add("@KInID", this.BuyBillEntity.KInID);
                    param.Add("@DID", this.BuyBillEntity.DID);
                    param.Add("@SID", this.BuyBillEntity.SID);
                    param.Add("@DealBID", this.BuyBillEntity.DealBID);
                    param.Add("@CID", this.BuyBillEntity.CID);
                    param.Add("@Rate", this.BuyBillEntity.Rate);
                    // The update records the current session operator as the reviser.
                    param.Add("@Reviser", SessionManager.EID);
                    param.Add("@TotalMoney", this.BuyBillEntity.TotalMoney);
                    param.Add("@ntotalmoney", this.BuyBillEntity.NTotalMoney);
                    param.Add("@TotalInMoney", this.BuyBillEntity.TotalInMoney);
                    param.Add("@ntotalinmoney", this.BuyBillEntity.NTotalInMoney);
                    param.Add("@IniCompleteTotal", this.BuyBillEntity.IniCompleteTotal);
                    param.Add("@IniNCompleteTotal", this.BuyBillEntity.IniNCompleteTotal);
                    param.Add("@CompleteTotal", this.BuyBillEntity.CompleteTotal);
                    param.Add("@NCompleteTotal", this.BuyBillEntity.NCompleteTotal);
                    param.Add("@preferencemoney", this.BuyBillEntity.PreferenceMoney);
                    param.Add("@npreferencemoney", this.BuyBillEntity.NPreferenceMoney);
                    param.Add("@TotalQty", this.BuyBillEntity.TotalQty);
                    param.Add("@Discount", this.BuyBillEntity.Discount);
                    param.Add("@Tax", this.BuyBillEntity.Tax);
                    param.Add("@Period", this.BuyBillEntity.Period);
                    param.Add("@Explain", this.BuyBillEntity.Explain);
                    param.Add("@WayBillCode", this.BuyBillEntity.WayBillcode);
                    param.Add("@ArticlesNumber", this.BuyBillEntity.ArticlesNumber);
                    param.Add("@PackWay", this.BuyBillEntity.PackWay);
                    param.Add("@CarrierUnitID", this.BuyBillEntity.CarrierUnitID);
                    param.Add("@AlertDay", this.BuyBillEntity.AlertDay);
                    param.Add("@IfAudit", this.BuyBillEntity.IfAudit);
                    param.Add("@FromBillNumberID", this.BuyBillEntity.FromBillNumberID);
                    param.Add("@FromBillType", this.BuyBillEntity.FromBillType);
                    param.Add("@IfMulAccount", this.BuyBillEntity.MultAType.Count > 1);
                    param.Add("@isini", this.BuyBillEntity.IsIni);
                    param.Add("@SettleStyle", this.BuyBillEntity.SettleStyle);
                    param.Add("@SettleState", this.BuyBillEntity.SettleState);
                    param.Add("@ATID", this.BuyBillEntity.ATID);
                    param.Add("@ARAPACID", this.BuyBillEntity.ARAPACID);
                    param.Add("@DeliveryAddress", this.BuyBillEntity.DeliveryAddress);
                    param.Add("@IsLend", this.BuyBillEntity.IsLend);
                    param.Add("@importtype", this.BuyBillEntity.ImportType);
                    param.Add("@DiscountMoney", this.BuyBillEntity.DiscountMoney);
                    param.Add("@NDiscountMoney", this.BuyBillEntity.NDiscountMoney);
                    param.Add("@ServiceDiscountMoney", this.BuyBillEntity.ServiceDiscountMoney);
                    param.Add("@NServiceDiscountMoney", this.BuyBillEntity.NServiceDiscountMoney);
                    param.Add("@TaxMoney", this.BuyBillEntity.TaxMoney);
                    param.Add("@NTaxMoney", this.BuyBillEntity.NTaxMoney);
                    param.Add("@PrePriceNum", this.BuyBillEntity.PrePriceNum);
                    // The update reports its status and message through these output parameters.
                    param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    this.DbContext.Execute("Gp_UpdateBuyIndex", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);

                    result = param.Get<int>("@intReturn");
                    strMsg = param.Get<string>("@strMsg");
                }
                catch (SqlException e)
                {
                    this.Logger.Error(e);
                    if (e.Class == 16 && !string.IsNullOrEmpty(e.Message))
                    {
                        BillHandleResultException.ThrowError(true, e.Message);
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

                // A code of -1 gets the specific message about an invalid or deleted draft. Any
                // other negative code gets the generic update failure text with the code appended.
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(result == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");

                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", result));
                }
            }
        }

        /// <summary>
        /// 保存单据明细表
        /// </summary>
        private void BillDetailDTSave()
        {
            // The names become the columns of the table-valued parameter @tb.
            // DataTable.Columns.Add(name) creates string-typed columns, so each value assigned
            // below is stored as a string.
            string[] paramNames = {
                                    "BillNumberId",
                                    "PID",
                                    "Remarks",
                                    "TeamNo",
                                    "ID",
                                    "OrderBillNumberID",
                                    "OrderBillID",
                                    "OrderBillType",
                                    "InputCostPrice",
                                    "GoodsCostOrder",
                                    "BackQty",
                                    "BackFloatQty",
                                    "GoodsNumber",
                                    "ProduceDate",
                                    "ValidDate",
                                    "IniCompleteQTY",
                                    "IniCompleteTotal",
                                    "IniNCompleteTotal",
                                    "CompleteQTY",
                                    "CompleteTotal",
                                    "NCompleteTotal",
                                    "GoodsCostPrice",
                                    "IsInputCostPrice",
                                    "KID",
                                    "SID",
                                    "FromBillNumberID",
                                    "FromBillID",
                                    "FromBillType",
                                    "ShareFee",
                                    "UID",
                                    "Qty",
                                    "Price",
                                    "NPrice",
                                    "Total",
                                    "NTotal",
                                    "Discount",
                                    "DiscountPrice",
                                    "NDiscountPrice",
                                    "DiscountTotal",
                                    "NDiscountTotal",
                                    "Tax",
                                    "TaxPrice",
                                    "NTaxPrice",
                                    "TaxTotal",
                                    "NTaxTotal",
                                    "TaxMoney",
                                    "NTaxMoney",
                                    "MUID",
                                    "IsBaseUnitID",
                                    "MQty",
                                    "MUnitRate",
                                    "MUnitMsg",
                                    "MPrice",
                                    "NMPrice",
                                    "MDiscountPrice",
                                    "NMDiscountPrice",
                                    "MTaxPrice",
                                    "NMTaxPrice",
                                    "FloatUID",
                                    "FloatUnitRate",
                                    "FloatUnitMsg",
                                    "FloatQty",
                                    "CargoID",
                                    "ItemID",
                                    "InvoiceQty",
                                    "InvoiceMoney",
                                    "NInvoiceMoney",
                                    "IsGift",
                                    "ShowOrder",
                                    "InFlowQty",
                                    "InFactQty",
                                    "Draft",
                                    "IsIni",
                                    "RedWord",
                                    "PriceSource",
                                    "AskBillNumberID",
                                    "AskBillID",
                                    "LendBillNumberID",
                                    "LendBillID",
                                    "IsService"
                    };
            // The counter starts at 1 and is advanced only when ShowOrder is set. The k-th
            // detail's serial rows and its ShowOrder therefore both get k; for example, the first
            // detail gets 1 in both.
            int i = 1;
            DataTable Table = new DataTable();
            List<SerialEntity> serialList = new List<SerialEntity>();
            foreach (string s in paramNames)
            {
                Table.Columns.Add(s);
            }
            // Details must not be null. An empty list sends an empty table.
            foreach (var detail in this.BuyBillEntity.Details)
            {
                // Serial numbers for this detail are gathered into serialList under the same bill
                // id and row index as its detail row.
                this.BaseUtil.AppendSerialToTable(serialList, detail.Serial, detail.Remarks1, detail.Remarks2, this.BuyBillEntity.BillNumberId, i);

                DataRow row = Table.NewRow();
                row["BillNumberId"] = this.BuyBillEntity.BillNumberId;
                row["PID"] = detail.PID;
                row["Remarks"] = detail.Remarks;
                row["TeamNo"] = detail.TeamNo;
                row["ID"] = detail.ID;
                row["OrderBillNumberID"] = detail.OrderBillNumberID;
                row["OrderBillID"] = detail.OrderBillID;
                row["OrderBillType"] = detail.OrderBillType;
                row["InputCostPrice"] = detail.InputCostPrice;
                row["GoodsCostOrder"] = detail.GoodsCostOrder;

                row["BackQty"] = detail.BackQty;
                row["BackFloatQty"] = detail.BackFloatQty;
                row["GoodsNumber"] = detail.GoodsNumber;
                row["ProduceDate"] = detail.ProduceDate;
                row["ValidDate"] = detail.ValidDate;
                row["IniCompleteQTY"] = detail.IniCompleteQTY;
                row["IniCompleteTotal"] = detail.IniCompleteTotal;
                row["IniNCompleteTotal"] = detail.IniNCompleteTotal;
                row["CompleteQTY"] = detail.CompleteQTY;
                row["CompleteTotal"] = detail.CompleteTotal;
                row["NCompleteTotal"] = detail.NCompleteTotal;
                // The discount price is used as goods cost when the Costing setting is 3, or when
                // it is 4 and the detail's own CostingMethod is 3. For example, Costing 4 with
                // CostingMethod 2 stores -1.
                row["GoodsCostPrice"] = (UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && detail.CostingMethod == 3)) ? detail.DiscountPrice : -1m;
                row["IsInputCostPrice"] = detail.IsInputCostPrice;
                row["KID"] = detail.KID;
                // Every row takes the SID from the bill header, not from the detail.
                row["SID"] = this.BuyBillEntity.SID;
                row["FromBillNumberID"] = detail.FromBillNumberID;
                row["FromBillID"] = detail.FromBillID;
                row["FromBillType"] = detail.FromBillType;
                row["ShareFee"] = detail.ShareFee;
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
                row["NDiscountTotal"] = detail.NDiscountTotal;
                row["Tax"] = detail.Tax;
                row["TaxPrice"] = detail.TaxPrice;
                row["NTaxPrice"] = detail.NTaxPrice;
                row["TaxTotal"] = detail.TaxTotal;
                row["NTaxTotal"] = detail.NTaxTotal;
                row["TaxMoney"] = detail.TaxMoney;
                row["NTaxMoney"] = detail.NTaxMoney;
                row["MUID"] = detail.MUID;
                // 1 when the detail's MUID equals its UID, otherwise 0.
                row["IsBaseUnitID"] = detail.MUID == detail.UID ? 1 : 0;
                row["MQty"] = detail.MQty;
                row["MUnitRate"] = detail.MUnitRate;
                row["MUnitMsg"] = detail.MUnitMsg;
                row["MPrice"] = detail.MPrice;
                row["NMPrice"] = detail.NMPrice;
                row["MDiscountPrice"] = detail.MDiscountPrice;
                row["NMDiscountPrice"] = detail.NMDiscountPrice;
                row["MTaxPrice"] = detail.MTaxPrice;
                row["NMTaxPrice"] = detail.NMTaxPrice;
                row["FloatUID"] = detail.FloatUID;
                row["FloatUnitRate"] = detail.FloatUnitRate;
                row["FloatUnitMsg"] = detail.FloatUnitMsg;
                row["FloatQty"] = detail.FloatQty;
                row["CargoID"] = detail.CargoID;
                row["ItemID"] = detail.ItemID;
                row["InvoiceQty"] = detail.InvoiceQty;
                row["InvoiceMoney"] = detail.InvoiceMoney;
                row["NInvoiceMoney"] = detail.NInvoiceMoney;
                row["IsGift"] = detail.IsGift;
                // The post-increment gives consecutive display orders 1, 2, 3 in list order.
                row["ShowOrder"] = i++;
                row["InFlowQty"] = detail.InFlowQty;
                row["InFactQty"] = detail.InFactQty;
                // Rows are always written as drafts with RedWord 0. IsIni follows the bill header.
                row["Draft"] = true;
                row["IsIni"] = this.BuyBillEntity.IsIni;
                row["RedWord"] = 0;
                row["PriceSource"] = detail.PriceSource;
                row["AskBillNumberID"] = detail.AskBillNumberID;
                row["AskBillID"] = detail.AskBillID;
                row["LendBillNumberID"] = detail.LendBillNumberID;
                row["LendBillID"] = detail.LendBillID;
                row["IsService"] = detail.IsService;
                Table.Rows.Add(row);
            }
            try
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@tb", Table);
                // Every detail row and every serial row are sent in a single procedure call,
                // inside the caller's transaction.
                pars.Add("@Serials", serialList.ToDataTable());
                this.DbContext.Execute("GP_InsertBuyBillDT", pars, this.DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException e)
            {
                this.Logger.Error(e);
                // Same mapping as in the index writes: severity 16 SQL errors with text are shown
                // as they are, other failures get the generic detail-creation message.
                if (e.Class == 16 && !string.IsNullOrEmpty(e.Message))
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
                this.Logger.Error(e);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Copies completion totals from the stored audit version into the submitted bill. Only
        /// existing rows (ID &gt; 0) that have a stored row with the same ID are changed; new rows
        /// keep their submitted values. outDateBill.Details must not be null.
        /// </summary>
        private void ResetCompleteTotal(BuyBill_LoadBillEntity outDateBill)
        {
            this.BuyBillEntity.CompleteTotal = outDateBill.CompleteTotal;
            this.BuyBillEntity.NCompleteTotal = outDateBill.NCompleteTotal;

            var currentGoods = this.BuyBillEntity.Details.Where(x => x.ID > 0);
            foreach (BuyBillEntityDetail item in currentGoods)
            {
                var datelinedetail = outDateBill.Details.FirstOrDefault(x => x.ID == item.ID);
                if (datelinedetail != null)
                {
                    item.CompleteQTY = datelinedetail.CompleteQTY;
                    item.CompleteTotal = datelinedetail.CompleteTotal;
                    item.NCompleteTotal = datelinedetail.NCompleteTotal;
                }
            }
        }

        /// <summary>
        /// For each existing detail row, reads the stock cost recorded for this bill, type and row
        /// inside the current transaction, issuing one query per row.
        /// </summary>
        private void HandleCostPrice()
        {
            var currentGoods = this.BuyBillEntity.Details.Where(x => x.ID > 0);
            foreach (BuyBillEntityDetail item in currentGoods)
            {
                SqlDbParameters paramDic = new SqlDbParameters();
                paramDic.Add("@BillNumberID", this.BuyBillEntity.BillNumberId);
                paramDic.Add("@BillType", this.BuyBillEntity.BillType);
                paramDic.Add("@ID", item.ID);
                dynamic costPrice = DbContext.QueryFirstOrDefault("SELECT CostPrice FROM Main_InOutStockTable WHERE BillNumberID=@BillNumberID AND ID=@ID AND BillType=@BillType", paramDic, DbContext.Transaction);

                // A missing row or a zero cost keeps the submitted InputCostPrice. For example, a
                // stored cost of 12.5 replaces it, while 0 leaves it unchanged.
                if (!(costPrice == null || costPrice.GetValue<decimal>("costprice") == 0m))
                {
                    item.InputCostPrice = (decimal)costPrice.GetValue<decimal>("costprice");
                }
            }
        }

        /// <summary>
        /// 修改审核通过
        /// </summary>
        private void PassAuditCore()
        {
            // Rebuilt on the transaction's context so that the writes below join it.
            this.BaseUtil = new BaseDomainService(this.DbContext);
            this.Validator = new BuyBillDomainValidator(this.DbContext, this.BuyBillEntity);
            // The first validation pass runs before the stored version is loaded.
            this.Validator.BeforeProcessAuditValidation();

            // LoadModifyAuditBill opens its own context, so this read happens outside the
            // transaction. It throws if the bill has no stored row.
            var outDateBill = this.LoadModifyAuditBill(this.BuyBillEntity.BillNumberId, (int)this.BuyBillEntity.BillType);
            // The totals are reset and the cost prices reloaded before ProcessAuditValidation, so
            // the validation sees the adjusted bill.
            this.ResetCompleteTotal(outDateBill);

            this.HandleCostPrice();

            this.Validator.ProcessAuditValidation(outDateBill);

            // Rewrites the index, details and account entries. Unlike SaveCore, it does not save
            // annexes, quantity handling or custom columns, and it does not touch the initial
            // effect.
            this.BillIndexSave();
            this.BillDetailDTSave();
            this.BaseUtil.SaveMultAtype(this.BuyBillEntity.MultAType, this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType);
            // Setting "0" stores the code seed here as well, as SaveCore does.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillDate, this.BuyBillEntity.BillType, this.BuyBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 记录单据操作日志
        /// </summary>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, long dealbid, long bid, long eid, long did, decimal ntotalmoney, BillOperationLog.BillOperationType type, bool draft)
        {
            // Resolved by name. The log is written only when an action is registered and that
            // action reports it may write under the same key.
            var loggerAction = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            if (loggerAction != null && loggerAction.IsWrite("BillOperationLogExecute"))
            {
                // The entry uses lowercase keys. The operating employee is taken from the session,
                // not from the parameters.
                IDictionary<string, object> log = new HashObject();
                log.Add("billnumberid", BillNumberID);
                log.Add("billtype", BillType);
                log.Add("billcode", BillCode);
                log.Add("billdate", BillDate);
                log.Add("dealbid", dealbid);
                log.Add("bid", bid);
                log.Add("eid", eid);
                log.Add("did", did);
                log.Add("ntotalmoney", ntotalmoney);
                log.Add("operationtype", type);
                log.Add("operateeid", SessionManager.EID);
                log.Add("draft", draft);
                // The client address comes from GetIP, which may be an empty string when there is
                // no current HTTP request.
                log.Add("ip", GetIP());
                LogWrite.BillOperation(log);
            }
        }

        /// <summary>
        /// 获取客户端IP
        /// </summary>
        private string GetIP()
        {
            // Outside an HTTP request there is no context, and an empty string is returned.
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }
            HttpRequest request = HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }
            // Sources are tried in order: the X-Forwarded-For header, then REMOTE_ADDR, then
            // UserHostAddress. Each is used only if the one before it was empty.
            string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }
            string pattern = "^((2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.){3}(2[0-4]\\d|25[0-5]|[01]?\\d\\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, pattern))
            {
                return ip;
            }
            // An empty or non-matching address from the request becomes the loopback text, whereas
            // the absence of a request yields an empty string.
            return "127.0.0.1";
        }
    }
}
