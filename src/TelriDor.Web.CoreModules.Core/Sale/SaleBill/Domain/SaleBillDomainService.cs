/*
 * Saves, posts and loads sales bills through SQL Server stored procedures, wrapping each write in
 * a transaction opened from the injected context factory. The public entry points (Save, Pass,
 * PassAudit, ImportBill, SaveBeforePromoteData) first assign the shared SaleBillEntity and
 * DbContext properties. They then call private cores, which build a validator and a
 * BaseDomainService over that same context, so every write joins one transaction. The header is
 * inserted or updated first, because it yields the BillNumberId that the detail, serial and
 * promotion DataTables and the follow-up BaseUtil calls all depend on. An auditing provider
 * resolved from the container reads the audit status before a write and verifies the bill
 * afterwards, deciding whether the result is an error, a finished bill or a bill marked for audit.
 * Business failures travel as BillHandleResultException and become BillHandleResult values after
 * rollback, while other exceptions are rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    /// <summary>
    /// 销售业务操作实现域服务
    /// </summary>
    public class SaleBillDomainService : ISaleBillDomainService, ITransientDependency
    {
        #region Attributes and Properties

        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// 数据实体
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 单据实体
        /// </summary>
        protected SaleBillEntity SaleBillEntity { get; set; }

        /// <summary>
        /// 初始化数据库访问工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 初始化 单据操作公共域服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 初始化 d操作验证器
        /// </summary>
        protected ISaleBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 操作日志
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 初始化业务操作实现域服务
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        /// <param name="_multAccountAsBillService"></param>
        public SaleBillDomainService(IDbContextFactory dbContextFacotry,
            MultipleAccountAsBillService _multAccountAsBillService)
        {
            // Each public operation creates its own contexts from this factory inside using
            // blocks, so the service keeps no open connection between calls and relies on the
            // entry point to set DbContext before any helper runs.
            this.DbContextFacotry = dbContextFacotry;
            this.multAccountAsBillService = _multAccountAsBillService;
        }

        #endregion

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity">单据实体</param>
        /// <returns></returns>
        public BillHandleResult Save(SaleBillEntity entity)
        {
            // A null bill is rejected before SaleBillEntity or any context is assigned, so no
            // shared state is left half-set.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // SaleBillEntity is the shared state every private helper reads and writes. It must be
            // set before SaveCore, and helpers write back into it; BillIndexSave, for example,
            // stores a new BillNumberId on it.
            this.SaleBillEntity = entity;

            //获取审核数据状态,保存之前检查初始化数据是否已经复核过
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>(string.Empty);
            // IfAudit defaults to CLOSED. Initial-balance bills (IsIni true) skip the status
            // lookup below, so they are saved with this value.
            this.SaleBillEntity.IfAudit = IfAuditStatus.CLOSED;
            if (this.SaleBillEntity.IsIni == false)
            {
                // The status lookup uses a short-lived context outside the save transaction, so it
                // reads the committed state of the bill before anything is written.
                using (var dbContext = this.DbContextFacotry.Create(string.Empty))
                {
                    var queryParamsDto = new QueryBillStatusDto()
                    {
                        BillnumberID = this.SaleBillEntity.BillNumberId,
                        BillType = this.SaleBillEntity.BillType
                    };
                    var ifAuditStatus = auditingProvider.QueryBillStatus(dbContext, queryParamsDto);
                    this.SaleBillEntity.IfAudit = ifAuditStatus;
                    // A CLOSED or FAIL bill is reopened as ASM for this save. Any status not
                    // handled by the two checks below keeps the looked-up value and is written to
                    // the header as @IfAudit.
                    if (ifAuditStatus == IfAuditStatus.CLOSED || ifAuditStatus == IfAuditStatus.FAIL)
                    {
                        this.SaleBillEntity.IfAudit = IfAuditStatus.ASM;
                    }

                    // PENDING and AUDITING both stop the save here with an error result, before
                    // any transaction is opened, so nothing is written.
                    if (ifAuditStatus == IfAuditStatus.PENDING || ifAuditStatus == IfAuditStatus.AUDITING)
                    {
                        //是审核中状态
                        return new BillHandleResult()
                        {
                            BillNumberid = this.SaleBillEntity.BillNumberId,
                            Type = MsgType.ERROR,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！",
                                this.SaleBillEntity.BillCode)
                        };
                    }

                    // A bill already audited as PASS can't be saved again through Save. Pass, in
                    // contrast, lets PASS through and only skips verification.
                    if (ifAuditStatus == IfAuditStatus.PASS)
                    {
                        //已经审核完毕
                        return new BillHandleResult()
                        {
                            BillNumberid = this.SaleBillEntity.BillNumberId,
                            Type = MsgType.ERROR,
                            Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！",
                                this.SaleBillEntity.BillCode)
                        };
                    }
                }
            }

            //否则可以继续处理

            using (this.DbContext = this.DbContextFacotry.Create(string.Empty))
            {
                //开始事务
                this.DbContext.BeginTransaction();
                //核心方法
                try
                {
                    // The context goes into the DbContext property, not a local, because SaveCore
                    // and the index and detail helpers all run their commands through that
                    // property and its transaction. The using block disposes it when Save returns
                    // on any path below.
                    this.SaveCore();
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Business failures raised by the validator or the helpers are rolled back,
                    // and the result they carry is returned to the caller instead of being thrown.
                    this.DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception also rolls back the whole save, including header, lines
                    // and annexes, and is then rethrown to the caller.
                    this.DbContext.Rollback();
                    throw ex;
                }


                // Verification runs only after the commit, so the mapped parameters carry the
                // final BillNumberId, which is newly assigned on a first save. Initial-balance
                // bills skip this block and fall through to the plain success result.
                if (!this.SaleBillEntity.IsIni)
                {
                    // A fresh AutoMapper configuration maps the header and, through the detail
                    // map, its lines into the auditing parameters. The configuration is rebuilt on
                    // every call.
                    var auditingReasonParams =
                        new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<SaleBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<SaleBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper().Map<SaleBillEntity, AuditingReasonParams>(this.SaleBillEntity);
                    var verifyResult = auditingProvider.Verify(auditingReasonParams);
                    // An ERROR verdict returns State ERROR with the provider's message as the text
                    // shown to the user.
                    if (verifyResult.Result(AuditingResult.ERROR))
                    {
                        //生产环境非法，单据草稿都无法保存，因为需要作废然后重新开单
                        return new BillHandleResult()
                        {
                            BillNumberid = this.SaleBillEntity.BillNumberId,
                            State = BillHandleState.ERROR,
                            Type = MsgType.ERROR,
                            Message = verifyResult.Msg
                        };
                    }

                    // NoNeedAuditing returns the NOPRINT state and NOPRINTSUCCESS type, with the
                    // provider's message passed along as MetaData, and leaves IfAudit as it was
                    // saved.
                    if (verifyResult.Result(AuditingResult.NoNeedAuditing))
                    {
                        //保存过账
                        return new BillHandleResult()
                        {
                            BillNumberid = this.SaleBillEntity.BillNumberId,
                            State = BillHandleState.NOPRINT,
                            Type = MsgType.NOPRINTSUCCESS,
                            MetaData = verifyResult.Msg,
                            Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                        };
                    }


                    //保存未审核 更改状态
                    if (verifyResult.Result(AuditingResult.NeedFlowAuditing) ||
                        verifyResult.Result(AuditingResult.NeedSpecialAuditing))
                    {
                        // Flow or special auditing sets the bill's IfAudit to CLOSED through
                        // another separate context, after the save's own transaction has
                        // committed.
                        using (var dbContext = this.DbContextFacotry.Create(string.Empty))
                        {
                            var dto = new BillAuditUpdateDto()
                            {
                                BillnumberID = this.SaleBillEntity.BillNumberId,
                                BillType = this.SaleBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.CLOSED
                            };
                            auditingProvider.UpdateBillIfAudit(dbContext, dto);
                        }
                    }
                }

                // This result is reached for initial-balance bills, after the CLOSED update above,
                // and for any verdict other than the four checked.
                return new BillHandleResult()
                {
                    BillNumberid = this.SaleBillEntity.BillNumberId,
                    Type = MsgType.SUCCESS,
                    Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                };
            }
        }

        /// <summary>
        /// 导入处理逻辑 暂用单据默认过账逻辑 导入要求流程审核生效
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        public ResultInfo ImportBill(IDbContext dbContext, SaleBillEntity entity)
        {
            // The method runs inside the caller's context and transaction. It never begins,
            // commits or rolls back, so the caller decides the outcome of the whole import.
            var result = new ResultInfo();
            // The helpers need the concrete DbContext type. The as-cast gives null for any other
            // IDbContext implementation.
            this.DbContext = dbContext as DbContext;
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            try
            {
                // ImportType is fixed to -989 before saving and reaches the header procedure as
                // @importtype.
                entity.ImportType = -989;
                this.SaleBillEntity = entity;
                this.SaveCore();
                //保存后放到过帐 更新单据的审核状态
                this.UpdateBillAuditState(dbContext, entity);
                // The log entry records an Audit operation with draft true, using the saved header
                // values and the session user.
                this.RecordBillOperationLog(this.SaleBillEntity.BillNumberId, (int) this.SaleBillEntity.BillType,
                    entity.BillCode, entity.BillDate, this.SaleBillEntity.DealBID, this.SaleBillEntity.BID,
                    this.SaleBillEntity.EID, this.SaleBillEntity.DID, this.SaleBillEntity.NTotalMoney,
                    BillOperationLog.BillOperationType.Audit, true);
                result.Success("");
                return result;
            }
            catch (BillHandleResultException ex)
            {
                // Only BillHandleResultException is turned into an error result here; any other
                // exception reaches the caller, which owns the transaction.
                var msg = ex.HandleResult.Message;
                // A message containing the prompt that offers an automatic new bill number is
                // replaced with a fixed duplicate-code failure. Every other message is passed
                // through as it is.
                if (msg.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    msg = "单据编号重复，导入失败！";
                }

                result.Error(msg);
                return result;
            }
        }

        /// <summary>
        /// 修改单据状态
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public void UpdateBillAuditState(IDbContext dbContext, SaleBillEntity entity)
        {
            // GP_BillAuditCheck runs for the Bill_SaleIndex table through the DbContext property,
            // but with the transaction of the context passed in. The property must already hold a
            // context, which ImportBill sets before calling this.
            var parameters = new SqlDbParameters();
            parameters.Add("@BillNumberId", entity.BillNumberId);
            parameters.Add("@BillType", (int) entity.BillType);
            parameters.Add("@DID", entity.DID);
            parameters.Add("@TableName", "Bill_SaleIndex");
            this.DbContext.Execute("GP_BillAuditCheck", parameters, dbContext.Transaction,
                commandTypes: CommandType.StoredProcedure);
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="entity">单据对象</param>
        /// <returns></returns>
        public BillHandleResult Pass(SaleBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            this.SaleBillEntity = entity;
            // The local ifAuditStatus keeps the raw looked-up value, while SaleBillEntity.IfAudit
            // may be remapped to ASM. The local later decides whether verification runs.
            var ifAuditStatus = IfAuditStatus.ASM;

            //保存之前检查初始化数据是否已经复核过
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>(string.Empty);
            // The status read uses its own context outside the posting transaction, as in Save.
            using (var dbContext = this.DbContextFacotry.Create(string.Empty))
            {
                var queryParamsDto = new QueryBillStatusDto()
                {
                    BillnumberID = this.SaleBillEntity.BillNumberId,
                    BillType = this.SaleBillEntity.BillType
                };
                ifAuditStatus = auditingProvider.QueryBillStatus(dbContext, queryParamsDto);
                this.SaleBillEntity.IfAudit = ifAuditStatus;
                if (ifAuditStatus == IfAuditStatus.CLOSED || ifAuditStatus == IfAuditStatus.FAIL)
                {
                    this.SaleBillEntity.IfAudit = IfAuditStatus.ASM;
                }

                // Only PENDING and AUDITING block posting. Unlike Save, a PASS bill continues and
                // later skips verification.
                if (ifAuditStatus == IfAuditStatus.PENDING || ifAuditStatus == IfAuditStatus.AUDITING)
                {
                    //是审核中状态
                    return new BillHandleResult()
                    {
                        BillNumberid = this.SaleBillEntity.BillNumberId,
                        Type = MsgType.ERROR,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！",
                            this.SaleBillEntity.BillCode)
                    };
                }
            }

            // strmsg gathers extra text from PassCore for the success message. Only VIP bills add
            // to it.
            string strmsg = string.Empty;
            using (this.DbContext = this.DbContextFacotry.Create(string.Empty))
            {
                this.DbContext.BeginTransaction();
                //核心方法
                try
                {
                    // The bill is re-saved before posting only when one of these limit settings is
                    // on. Otherwise the stored version is posted as it stands, and PassCore builds
                    // its own validator and BaseUtil.
                    if (LimitSetting.LIMIT_SALE_BILL || LimitSetting.LIMIT_SALE_MODIFY)
                    {
                        this.SaveCore();
                    }

                    //当单据不等于完成时 进入过账流程
                    if (ifAuditStatus != IfAuditStatus.PASS)
                    {
                        //适应场景 无需联动审核的情况下 过账保存并过账 需要重检
                        var auditingReasonParams =
                            new MapperConfiguration(configExpression =>
                            {
                                configExpression.CreateMap<SaleBillEntity, AuditingReasonParams>();
                                configExpression.CreateMap<SaleBillDetailEntity, AuditingReasonDetailsParams>();
                            }).CreateMapper().Map<SaleBillEntity, AuditingReasonParams>(this.SaleBillEntity);
                        // Verification runs inside the open transaction, after the optional
                        // re-save, so a failure here can still undo that save.
                        var verifyResult = auditingProvider.Verify(auditingReasonParams);

                        // An ERROR verdict is thrown rather than returned, so the catch below
                        // rolls back the re-save done in this transaction.
                        if (verifyResult.Result(AuditingResult.ERROR))
                        {
                            //需要强制回滚单据先前保存的内容
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = this.SaleBillEntity.BillNumberId,
                                Message = verifyResult.Msg,
                                Type = MsgType.ERROR
                            });
                        }

                        // NoNeedAuditing commits whatever was re-saved and returns NOPRINT
                        // straight away. PassCore and the posting procedure don't run in this
                        // case.
                        if (verifyResult.Result(AuditingResult.NoNeedAuditing))
                        {
                            this.DbContext.Commit();
                            //保存过账
                            return new BillHandleResult()
                            {
                                BillNumberid = this.SaleBillEntity.BillNumberId,
                                State = BillHandleState.NOPRINT,
                                Type = MsgType.NOPRINTSUCCESS,
                                MetaData = verifyResult.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }

                        // Every other verdict, including flow and special auditing, sets IfAudit
                        // to CLOSED inside the same transaction and then falls through to posting.
                        var dto = new BillAuditUpdateDto()
                        {
                            BillnumberID = this.SaleBillEntity.BillNumberId,
                            BillType = this.SaleBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.CLOSED
                        };
                        auditingProvider.UpdateBillIfAudit(this.DbContext, dto);
                    }


                    // Posting runs for PASS bills and for any verdict except ERROR and
                    // NoNeedAuditing. The ref argument collects VIP-related messages for the
                    // success text.
                    this.PassCore(ref strmsg);

                    // Commit happens only after PassCore, so a failed post also undoes the re-save
                    // and the IfAudit update.
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    this.DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    this.DbContext.Rollback();
                    throw ex;
                }

                // strmsg is appended after a newline; for bills without a VIP card it stays empty,
                // leaving only the trailing newline.
                return new BillHandleResult()
                {
                    BillNumberid = this.SaleBillEntity.BillNumberId,
                    Type = MsgType.SUCCESS,
                    Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode) + "\n" + strmsg
                };
            }
        }


        /// <summary>
        /// 特殊审核过账
        /// </summary>
        /// <param name="entity">单据对象</param>
        /// <returns></returns>
        public BillHandleResult PassAudit(SaleBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // PassAudit does no audit-status lookup or verification. It only runs PassAuditCore
            // inside its own transaction.
            using (this.DbContext = this.DbContextFacotry.Create(string.Empty))
            {
                this.DbContext.BeginTransaction();
                //核心方法
                try
                {
                    this.SaleBillEntity = entity;
                    // PassAuditCore rewrites the stored header and lines of the bill within this
                    // transaction. Any failure it raises rolls back every rewrite.
                    this.PassAuditCore();
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    this.DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    this.DbContext.Rollback();
                    throw ex;
                }

                return new BillHandleResult()
                {
                    BillNumberid = this.SaleBillEntity.BillNumberId,
                    Type = MsgType.SUCCESS,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！"
                };
            }
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <returns></returns>
        public SaleBill_LoadBillOutputEntity LoadBill(long billNumberID)
        {
            var result = new SaleBill_LoadBillOutputEntity();
            // Only billNumberID is sent to the draft query, as an anonymous object.
            using (var dbContext = this.DbContextFacotry.Create(string.Empty))
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);
                parameters.Add("@BillType", BillType.SaleIndex);
                var outBill = dbContext
                    .Query<SaleBill_LoadBillOutputEntity>("[Web_Stat_SaleBillIndexDraftQuery]",
                        new {billNumberID},
                        commandTypes: CommandType.StoredProcedure)
                    .FirstOrDefault();
                // A missing header raises MessageException instead of returning an empty entity,
                // so callers never see a bill without details.
                if (outBill == null)
                {
                    throw new MessageException("单据不存在");
                }

                result = outBill;

                // The detail lines come from a second procedure on the same context and replace
                // the Details list.
                var outDetail = dbContext
                    .Query<SaleBillOutputDetailEntity>("[Web_Stat_SaleBillDetailDraftQuery]",
                        new {billNumberID},
                        commandTypes: CommandType.StoredProcedure).ToList();
                result.Details = outDetail;
            }

            return result;
        }

        /// <summary>
        /// 加载促销前单据
        /// </summary>
        /// <param name="BeforePromoBillnumberID">促销前单据编号</param>
        /// <returns></returns>
        public SaleBill_LoadBillOutputEntity LoadBeforePromoBill(long BeforePromoBillnumberID)
        {
            var result = new SaleBill_LoadBillOutputEntity();
            // This loads the snapshot stored by SaveBeforePromoteData under its own id, sent as
            // billNumberID to both procedures.
            using (var dbContext = this.DbContextFacotry.Create(string.Empty))
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", BeforePromoBillnumberID);
                parameters.Add("@BillType", BillType.SaleIndex);
                result = dbContext
                    .Query<SaleBill_LoadBillOutputEntity>("[Web_Stat_LoadBeforePromoSaleBillQuery]",
                        new {billNumberID = BeforePromoBillnumberID},
                        commandTypes: CommandType.StoredProcedure)
                    .FirstOrDefault();

                var outDetail = dbContext
                    .Query<SaleBillOutputDetailEntity>(
                        "[Web_Stat_LoadBeforePromoSaleBillDetailDraftQuery]",
                        new {billNumberID = BeforePromoBillnumberID},
                        commandTypes: CommandType.StoredProcedure).ToList();

                result.Details = outDetail;
            }

            return result;
        }

        /// <summary>
        /// 加载修改审核单据
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public SaleBill_LoadBillOutputEntity LoadModifyAuditBill(long billNumberID, int billType)
        {
            var result = new SaleBill_LoadBillOutputEntity();
            // The method opens its own context. When PassAuditCore calls it, the read happens
            // outside that transaction and returns the stored state from before the rewrite.
            using (var dbContext = this.DbContextFacotry.Create(string.Empty))
            {
                // Multi-mapping splits each header row at the BalancedForBill column. Columns
                // before it fill the output entity, columns from it onward fill
                // ModifyAuditBillIndexState, and the lambda attaches that state to the entity.
                var outBill = dbContext.Query<SaleBill_LoadBillOutputEntity, ModifyAuditBillIndexState,
                        SaleBill_LoadBillOutputEntity>("Web_Stat_SaleBillIndexAuditQuery", (saleBillOutputEntity,
                            modifyAuditBillIndexState) =>
                        {
                            saleBillOutputEntity.BillIndexState = modifyAuditBillIndexState;
                            return saleBillOutputEntity;
                        },
                        new {billNumberID, billType},
                        splitOn: "BalancedForBill", commandTypes: CommandType.StoredProcedure).FirstOrDefault();

                result = outBill;

                var queryDetail = @"Web_Stat_SaleBillDetailAuditQuery";

                // Detail rows split the same way at BalancedForGoods, so each line carries its own
                // ModifyAuditBillDetailState.
                var outDetail = dbContext.Query<SaleBillOutputDetailEntity, ModifyAuditBillDetailState,
                        SaleBillOutputDetailEntity>(queryDetail, (saleBillOutputDetailEntity,
                            modifyAuditBillDetailState) =>
                        {
                            saleBillOutputDetailEntity.BillDetailState = modifyAuditBillDetailState;
                            return saleBillOutputDetailEntity;
                        }, new {billNumberID, billType},
                        splitOn: "BalancedForGoods", commandTypes: CommandType.StoredProcedure).ToList();

                result.Details = outDetail;
            }

            // ModifyAuditBill is set to 1 on every result returned from here, marking it as loaded
            // for audit modification.
            result.ModifyAuditBill = 1;
            return result;
        }

        /// <summary>
        /// 保存核心
        /// </summary>
        private void SaveCore()
        {
            // BaseUtil and Validator are rebuilt over the current DbContext on each call, so all
            // their commands share its transaction.
            this.BaseUtil = new BaseDomainService(this.DbContext);
            this.Validator = new SaleBillDomainValidator(this.DbContext, this.SaleBillEntity);
            //如果是初始化单据且单据Id不为-1  先删除原单据对于的初始化影响
            this.Validator.ProcessValidation();
            // An existing initial-balance bill (id other than -1) has its previous effect removed
            // first. SaveIniBillEffect below applies the effect again once the new lines are
            // stored.
            if (this.SaleBillEntity.IsIni && this.SaleBillEntity.BillNumberId != -1)
            {
                this.BaseUtil.DelIniBillEffect(this.SaleBillEntity.BillNumberId, this.SaleBillEntity.BillType);
            }

            // The header must be written first: for a new bill (-1) it assigns the BillNumberId
            // that every later call here uses.
            this.BillIndexSave();
            this.BillDetailDTSave();
            // Annexes, multiple accounts, dealer quantities and custom columns are all keyed by
            // the BillNumberId just settled.
            this.BaseUtil.SaveAnnex(this.SaleBillEntity.BillType, this.SaleBillEntity.FileIDList,
                this.SaleBillEntity.BillNumberId);
            this.BaseUtil.SaveMultAtype(this.SaleBillEntity.MultAType, this.SaleBillEntity.BillNumberId,
                this.SaleBillEntity.BillType);


            //处理往来单位相关信息
            this.BaseUtil.BillDealQTY(this.SaleBillEntity.IsIni, this.SaleBillEntity.BillNumberId,
                this.SaleBillEntity.BillType);
            this.BaseUtil.CustomColumnsSave(this.SaleBillEntity.BillNumberId, (int) this.SaleBillEntity.BillType,
                this.SaleBillEntity.UserDefineIndex, this.SaleBillEntity.UserDefineDetail);

            // Promotion history cleanup receives both the sale bill id and the pre-promotion
            // snapshot id.
            this.BaseUtil.DoCleanPromoHisData(this.SaleBillEntity.BillNumberId,
                this.SaleBillEntity.BeforePromoteBillnumberId, this.SaleBillEntity.BillType);

            // With BillCodeCreateTime "0" the code seed is stored at save time. PassCore stores it
            // at posting for "2", and any other value stores it in neither place.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(this.SaleBillEntity.BillNumberId, this.SaleBillEntity.BillDate,
                    this.SaleBillEntity.BillType, this.SaleBillEntity.BillCode);
            }

            if (this.SaleBillEntity.IsIni)
            {
                this.BaseUtil.SaveIniBillEffect(this.SaleBillEntity.BillNumberId, this.SaleBillEntity.BillType);
            }

            // The virtual stock check runs after all writes but inside the same transaction, so a
            // failure rolls back the whole save. Bills with IsImport 1 skip it.
            if (this.SaleBillEntity.IsImport != 1)
            {
                this.Validator.ValidateVirtualStockAfterSave();
            }
        }

        /// <summary>
        /// 过账核心
        /// </summary>
        /// <param name="okResultMsg"></param>
        private void PassCore(ref string okResultMsg)
        {
            // A fresh validator is built over the current context and runs the posting checks
            // before the procedure.
            this.Validator = new SaleBillDomainValidator(this.DbContext, this.SaleBillEntity);
            this.Validator.PassProcessValidation();

            this.BaseUtil = new BaseDomainService(this.DbContext);
            //存储过程过账
            var returnValue = 0;
            var strReturnMsg = string.Empty;
            try
            {
                // GP_Post_Sale posts the bill under the session user as @Poster. It reports a
                // status code and a message through output parameters that are read after Execute.
                var parametersPost = new SqlDbParameters();
                parametersPost.Add("@Poster", SessionManager.EID);
                parametersPost.Add("@intBillNumberID", this.SaleBillEntity.BillNumberId);
                parametersPost.Add("@intBillType", (int) this.SaleBillEntity.BillType);
                parametersPost.Add("@intReturn", 0, dbType: DbType.Int32,
                    direction: ParameterDirection.Output);
                parametersPost.Add("@strMsg", string.Empty, dbType: DbType.String,
                    direction: ParameterDirection.Output);
                this.DbContext.Execute("GP_Post_Sale", parametersPost, this.DbContext.Transaction,
                    commandTypes: CommandType.StoredProcedure);
                returnValue = parametersPost.Get<int>("@intReturn");
                strReturnMsg = parametersPost.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call becomes a BillHandleResultException of
                // type LogErrorUIObvious, so Pass rolls back and returns it.
                BillHandleResultException.ThrowError(true, ErrorType.LogErrorUIObvious, ex);
            }

            // A negative code fails the post. The procedure's message is used when it is
            // non-empty; otherwise the generic text ends with the code, so -3 gives
            // "单据过账失败，请确认后重试！【-3】".
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strReturnMsg), strReturnMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", returnValue));
            }

            // Seed storage at posting time applies only when BillCodeCreateTime is "2", after a
            // successful post.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(this.SaleBillEntity.BillNumberId, this.SaleBillEntity.BillDate,
                    this.SaleBillEntity.BillType, this.SaleBillEntity.BillCode);
            }

            // Bills with no VIP card (VipId 0 or negative) go through promotion-price handling.
            // VIP bills take the points check below instead, so exactly one of the two branches
            // runs.
            if (this.SaleBillEntity.VipId <= 0)
            {
                this.BaseUtil.DealPromotePrice((int) this.SaleBillEntity.BillType, this.SaleBillEntity.BillNumberId,
                    this.SaleBillEntity.BillDate,
                    this.SaleBillEntity.BID,
                    this.SaleBillEntity.DealBID,
                    this.SaleBillEntity.KOutID,
                    this.SaleBillEntity.CID,
                    this.SaleBillEntity.SID,
                    this.SaleBillEntity.EID);
            }

            if (this.SaleBillEntity.VipId > 0)
            {
                // Only VIP bills pass the procedure's message on. It is joined to okResultMsg with
                // a newline before CheckVipJF adds its own text.
                if (strReturnMsg != "")
                {
                    okResultMsg = okResultMsg + "\n" + strReturnMsg;
                }

                this.BaseUtil.CheckVipJF(this.SaleBillEntity.VipId, this.SaleBillEntity.MultAType, ref okResultMsg);
            }
        }

        /// <summary>
        /// 过账核心
        /// </summary>
        private void PassAuditCore()
        {
            this.BaseUtil = new BaseDomainService(this.DbContext);
            this.Validator = new SaleBillDomainValidator(this.DbContext, this.SaleBillEntity);
            // This path uses the audit-specific validations instead of ProcessValidation, with one
            // check before the stored bill is loaded and one after.
            this.Validator.BeforeProcessAuditValidation();
            // The stored state is loaded before any write, so ResetCompleteTotal and
            // ProcessAuditValidation compare against the bill as it was.
            var outDateBill = this.LoadModifyAuditBill(this.SaleBillEntity.BillNumberId,
                (int) this.SaleBillEntity.BillType);
            // The header and line completion totals are taken from storage, so the rewrite keeps
            // the stored values instead of the submitted ones.
            this.ResetCompleteTotal(outDateBill);
            //特殊处理 成本价处理
            this.HandleCostPrice();
            this.Validator.ProcessAuditValidation(outDateBill);

            // Unlike SaveCore, this path skips annexes, dealer quantities, promotion cleanup,
            // initial-balance effects and the virtual stock check.
            this.BillIndexSave();
            this.BillDetailDTSave();
            this.BaseUtil.SaveMultAtype(this.SaleBillEntity.MultAType, this.SaleBillEntity.BillNumberId,
                this.SaleBillEntity.BillType);
            this.BaseUtil.CustomColumnsSave(this.SaleBillEntity.BillNumberId, (int) this.SaleBillEntity.BillType,
                this.SaleBillEntity.UserDefineIndex, this.SaleBillEntity.UserDefineDetail);


            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(this.SaleBillEntity.BillNumberId, this.SaleBillEntity.BillDate,
                    this.SaleBillEntity.BillType, this.SaleBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 验证单据促销过滤单据参数
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult DoPromoCheckFilter(SaleBillEntity entity)
        {
            try
            {
                this.SaleBillEntity = entity;
                // No context is opened here. The validator is built over whatever DbContext the
                // instance already holds, with no transaction begun by this method.
                this.Validator = new SaleBillDomainValidator(this.DbContext, this.SaleBillEntity);
                Validator.DoPromoCheckFilter();
            }
            catch (BillHandleResultException ex)
            {
                // Validation failures come back as their carried result, with no rollback on this
                // path.
                return ex.HandleResult;
            }
            catch (Exception ex)
            {
                this.DbContext.Rollback();
                throw ex;
            }

            return new BillHandleResult()
            {
                BillNumberid = this.SaleBillEntity.BillNumberId,
                Type = MsgType.SUCCESS,
                Message = "验证通过！"
            };
        }

        public BillHandleResult SaveBeforePromoteData(SaleBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The snapshot is written in its own transaction, apart from the sale bill itself.
            using (this.DbContext = this.DbContextFacotry.Create(string.Empty))
            {
                this.DbContext.BeginTransaction();
                try
                {
                    this.SaleBillEntity = entity;
                    this.BaseUtil = new BaseDomainService(this.DbContext);
                    // The snapshot header is inserted first, because its new id, stored in
                    // BeforePromoteBillnumberId, tags every snapshot line and the custom columns.
                    this.BeforePromoBillIndexSave();
                    this.BeforePromoBillDetailDTSave();
                    this.BaseUtil.CustomColumnsBeforePromoSave(this.SaleBillEntity.BeforePromoteBillnumberId,
                        (int) this.SaleBillEntity.BillType,
                        this.SaleBillEntity.UserDefineIndex, this.SaleBillEntity.UserDefineDetail);
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    this.DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    this.DbContext.Rollback();
                    throw ex;
                }

                // MetaData returns the snapshot id so the caller can link the snapshot to the sale
                // bill. BillNumberid may have been changed from -1 to 0 by the index save.
                return new BillHandleResult()
                {
                    BillNumberid = this.SaleBillEntity.BillNumberId,
                    Type = MsgType.SUCCESS,
                    Message = "单据保存成功！",
                    MetaData = this.SaleBillEntity.BeforePromoteBillnumberId
                };
            }
        }

        public void DoDeletePromoBillHis(long beforePromoBillnumberID)
        {
            // The cleanup runs on a fresh context with no transaction. It passes 0 as the sale
            // bill id, so only the snapshot id identifies the history to remove.
            using (var dbContext = this.DbContextFacotry.Create(string.Empty))
            {
                this.BaseUtil = new BaseDomainService(dbContext);
                this.BaseUtil.DoCleanPromoHisData(0, beforePromoBillnumberID, BillType.SaleIndex);
            }
        }

        /// <summary>
        /// 单据索引保存
        /// </summary>
        private void BillIndexSave()
        {
            // -1 marks a bill that was never stored. It goes through the insert procedure, which
            // returns the new id; any other id updates the existing header.
            if (this.SaleBillEntity.BillNumberId == -1)
            {
                var returnValue = 0;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", this.SaleBillEntity.BillDate);
                    parameters.Add("@BillCode", this.SaleBillEntity.BillCode);
                    parameters.Add("@BillType", this.SaleBillEntity.BillType);
                    parameters.Add("@Comment", this.SaleBillEntity.Comment);
                    parameters.Add("@AID", this.SaleBillEntity.AID);
                    parameters.Add("@BID", this.SaleBillEntity.BID);
                    parameters.Add("@EID", this.SaleBillEntity.EID);
                    parameters.Add("@KOutID", this.SaleBillEntity.KOutID);
                    parameters.Add("@DID", this.SaleBillEntity.DID);
                    parameters.Add("@SID", this.SaleBillEntity.SID);
                    parameters.Add("@DealBID", this.SaleBillEntity.DealBID);
                    parameters.Add("@CID", this.SaleBillEntity.CID);
                    parameters.Add("@Rate", this.SaleBillEntity.Rate);
                    parameters.Add("@Maker", this.SaleBillEntity.Maker);
                    parameters.Add("@TotalMoney", this.SaleBillEntity.TotalMoney);
                    parameters.Add("@ntotalmoney", this.SaleBillEntity.NTotalMoney);
                    parameters.Add("@TotalInMoney", this.SaleBillEntity.TotalInMoney);
                    parameters.Add("@ntotalinmoney", this.SaleBillEntity.NTotalInMoney);
                    parameters.Add("@IniCompleteTotal", this.SaleBillEntity.IniCompleteTotal);
                    parameters.Add("@IniNCompleteTotal", this.SaleBillEntity.IniNCompleteTotal);
                    parameters.Add("@CompleteTotal", this.SaleBillEntity.CompleteTotal);
                    parameters.Add("@NCompleteTotal", this.SaleBillEntity.NCompleteTotal);
                    parameters.Add("@preferencemoney", this.SaleBillEntity.PreferenceMoney);
                    parameters.Add("@npreferencemoney", this.SaleBillEntity.NPreferenceMoney);
                    parameters.Add("@TotalQty", this.SaleBillEntity.TotalQty);
                    parameters.Add("@Discount", this.SaleBillEntity.Discount);
                    parameters.Add("@Tax", this.SaleBillEntity.Tax);
                    parameters.Add("@Period", this.SaleBillEntity.Period);
                    parameters.Add("@Explain", this.SaleBillEntity.Explain);
                    // New headers are always inserted as drafts; posting is a separate step
                    // handled by PassCore.
                    parameters.Add("@Draft", true);
                    parameters.Add("@WayBillCode", this.SaleBillEntity.WayBillcode);
                    parameters.Add("@ArticlesNumber", this.SaleBillEntity.ArticlesNumber);
                    parameters.Add("@PackWay", this.SaleBillEntity.PackWay);
                    parameters.Add("@CarrierUnitID", this.SaleBillEntity.CarrierUnitID);
                    parameters.Add("@AlertDay", this.SaleBillEntity.AlertDay);
                    parameters.Add("@IfAudit", this.SaleBillEntity.IfAudit);
                    parameters.Add("@VipCardID", this.SaleBillEntity.VipId);
                    parameters.Add("@FromBillNumberID", this.SaleBillEntity.FromBillNumberID);
                    parameters.Add("@FromBillType", this.SaleBillEntity.FromBillType);
                    parameters.Add("@CostSale", this.SaleBillEntity.CostSale);
                    // @IfMulAccount is true only with two or more settlement accounts, so a single
                    // account gives false.
                    parameters.Add("@IfMulAccount", this.SaleBillEntity.MultAType.Count > 1);
                    parameters.Add("@isini", this.SaleBillEntity.IsIni);
                    parameters.Add("@SettleStyle", this.SaleBillEntity.SettleStyle);
                    parameters.Add("@SettleState", this.SaleBillEntity.SettleState);
                    parameters.Add("@ARAPACID", this.SaleBillEntity.ARAPACID);
                    parameters.Add("@ATID", this.SaleBillEntity.Atid);
                    parameters.Add("@DeliveryAddress", this.SaleBillEntity.DeliveryAddress);
                    parameters.Add("@IsLend", this.SaleBillEntity.IsLend);
                    parameters.Add("@importtype", this.SaleBillEntity.ImportType);
                    parameters.Add("@DiscountMoney", this.SaleBillEntity.DiscountMoney);
                    parameters.Add("@NDiscountMoney", this.SaleBillEntity.NDiscountMoney);
                    parameters.Add("@ServiceDiscountMoney", this.SaleBillEntity.ServiceDiscountMoney);
                    parameters.Add("@NServiceDiscountMoney", this.SaleBillEntity.NServiceDiscountMoney);
                    parameters.Add("@TaxMoney", this.SaleBillEntity.TaxMoney);
                    parameters.Add("@NTaxMoney", this.SaleBillEntity.NTaxMoney);
                    parameters.Add("@PrePriceNum", this.SaleBillEntity.PrePriceNum);
                    parameters.Add("@BeforePromoBillnumberID", this.SaleBillEntity.BeforePromoteBillnumberId);
                    parameters.Add("@returnValue", 0, dbType: DbType.Int32,
                        direction: ParameterDirection.Output);
                    this.DbContext.Execute("Gp_InsertSaleIndex", parameters, this.DbContext.Transaction,
                        commandTypes: CommandType.StoredProcedure);
                    // The output @returnValue carries the new id, or a negative code on failure.
                    returnValue = parameters.Get<int>("@returnValue");
                }
                catch (SqlException sqlEx)
                {
                    this.Logger.Error(sqlEx);
                    // SQL errors of severity 16 with a message show that message to the user.
                    // Other SQL errors and non-SQL exceptions get a generic text, and both are
                    // logged first.
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
                    else
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative id means the insert failed, and the code is appended to the message,
                // for example "创建单据索引失败，请确认后重试！ -2".
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true,
                        string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }

                // The returned int becomes BillNumberId and replaces -1 for every later step in
                // the same call.
                this.SaleBillEntity.BillNumberId = returnValue;
            }
            else
            {
                var returnValue = 0;
                var msg = string.Empty;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberId", this.SaleBillEntity.BillNumberId);
                    parameters.Add("@BillDate", this.SaleBillEntity.BillDate);
                    parameters.Add("@BillCode", this.SaleBillEntity.BillCode);
                    parameters.Add("@BillType", this.SaleBillEntity.BillType);
                    parameters.Add("@Comment", this.SaleBillEntity.Comment);
                    parameters.Add("@AID", this.SaleBillEntity.AID);
                    parameters.Add("@BID", this.SaleBillEntity.BID);
                    parameters.Add("@EID", this.SaleBillEntity.EID);
                    parameters.Add("@KOutID", this.SaleBillEntity.KOutID);
                    parameters.Add("@DID", this.SaleBillEntity.DID);
                    parameters.Add("@SID", this.SaleBillEntity.SID);
                    parameters.Add("@DealBID", this.SaleBillEntity.DealBID);
                    parameters.Add("@CID", this.SaleBillEntity.CID);
                    parameters.Add("@Rate", this.SaleBillEntity.Rate);
                    // Updates record the session user as reviser, and Maker is not sent, so the
                    // header keeps its original maker.
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalMoney", this.SaleBillEntity.TotalMoney);
                    parameters.Add("@ntotalmoney", this.SaleBillEntity.NTotalMoney);
                    parameters.Add("@TotalInMoney", this.SaleBillEntity.TotalInMoney);
                    parameters.Add("@ntotalinmoney", this.SaleBillEntity.NTotalInMoney);
                    parameters.Add("@IniCompleteTotal", this.SaleBillEntity.IniCompleteTotal);
                    parameters.Add("@IniNCompleteTotal", this.SaleBillEntity.IniNCompleteTotal);
                    parameters.Add("@CompleteTotal", this.SaleBillEntity.CompleteTotal);
                    parameters.Add("@NCompleteTotal", this.SaleBillEntity.NCompleteTotal);
                    parameters.Add("@preferencemoney", this.SaleBillEntity.PreferenceMoney);
                    parameters.Add("@npreferencemoney", this.SaleBillEntity.NPreferenceMoney);
                    parameters.Add("@TotalQty", this.SaleBillEntity.TotalQty);
                    parameters.Add("@Discount", this.SaleBillEntity.Discount);
                    parameters.Add("@Tax", this.SaleBillEntity.Tax);
                    parameters.Add("@Period", this.SaleBillEntity.Period);
                    parameters.Add("@Explain", this.SaleBillEntity.Explain);
                    parameters.Add("@WayBillCode", this.SaleBillEntity.WayBillcode);
                    parameters.Add("@ArticlesNumber", this.SaleBillEntity.ArticlesNumber);
                    parameters.Add("@PackWay", this.SaleBillEntity.PackWay);
                    parameters.Add("@CarrierUnitID", this.SaleBillEntity.CarrierUnitID);
                    parameters.Add("@AlertDay", this.SaleBillEntity.AlertDay);
                    parameters.Add("@IfAudit", this.SaleBillEntity.IfAudit);
                    parameters.Add("@VipCardID", this.SaleBillEntity.VipId);
                    parameters.Add("@FromBillNumberID", this.SaleBillEntity.FromBillNumberID);
                    parameters.Add("@FromBillType", this.SaleBillEntity.FromBillType);
                    parameters.Add("@CostSale", this.SaleBillEntity.CostSale);
                    parameters.Add("@IfMulAccount", this.SaleBillEntity.MultAType.Count > 1);
                    parameters.Add("@isini", this.SaleBillEntity.IsIni);
                    parameters.Add("@SettleStyle", this.SaleBillEntity.SettleStyle);
                    parameters.Add("@SettleState", this.SaleBillEntity.SettleState);
                    parameters.Add("@ARAPACID", this.SaleBillEntity.ARAPACID);
                    parameters.Add("@ATID", this.SaleBillEntity.Atid);
                    parameters.Add("@DeliveryAddress", this.SaleBillEntity.DeliveryAddress);
                    parameters.Add("@IsLend", this.SaleBillEntity.IsLend);
                    parameters.Add("@importtype", this.SaleBillEntity.ImportType);
                    parameters.Add("@DiscountMoney", this.SaleBillEntity.DiscountMoney);
                    parameters.Add("@NDiscountMoney", this.SaleBillEntity.NDiscountMoney);
                    parameters.Add("@ServiceDiscountMoney", this.SaleBillEntity.ServiceDiscountMoney);
                    parameters.Add("@NServiceDiscountMoney", this.SaleBillEntity.NServiceDiscountMoney);
                    parameters.Add("@TaxMoney", this.SaleBillEntity.TaxMoney);
                    parameters.Add("@NTaxMoney", this.SaleBillEntity.NTaxMoney);
                    parameters.Add("@PrePriceNum", this.SaleBillEntity.PrePriceNum);
                    parameters.Add("@intReturn", 0, dbType: DbType.Int32,
                        direction: ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, dbType: DbType.String,
                        direction: ParameterDirection.Output);
                    this.DbContext.Execute("Gp_UpdateSaleIndex", parameters, this.DbContext.Transaction,
                        commandTypes: CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@intReturn");
                    msg = parameters.Get<string>("@strMsg");
                }
                catch (SqlException sqlEx)
                {
                    this.Logger.Error(sqlEx);
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
                    else
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }

                // On update, -1 means the draft is invalid or deleted. Any other negative code
                // gets a generic message that includes the code.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1,
                        "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true,
                        string.Format("更新单据索引失败，请确认后重试！ {0}", returnValue));
                }
            }
        }

        private void BillDetailDTSave()
        {
            // These column names must match what Gp_InsertSaleBillDT reads. Columns.Add(name)
            // creates string-typed columns, so every value is stored in string form, and a name
            // missing here makes the row indexer below throw.
            var detailColumns = new string[]
            {
                "BillNumberID", "PID", "Qty", "Price", "Discount", "DiscountPrice", "Total", "TaxPrice",
                "TaxTotal", "Remarks", "OrderBillNumberID", "OrderBillID", "OrderBillType",
                "IsBaseUnitID", "InputCostPrice", "GoodsCostOrder", "GoodsNumber", "ProduceDate", "ValidDate",
                "GoodsCostPrice", "IniCompleteQTY", "IniCompleteTotal", "IniNCompleteTotal", "CompleteQTY",
                "CompleteTotal", "NCompleteTotal", "IsInputCostPrice", "Tax", "DiscountTotal", "KID",
                "SID", "TaxMoney", "NPrice", "NTotal", "NDiscountPrice", "NDiscountTotal",
                "NTaxPrice", "NTaxTotal", "NTaxMoney", "CargoId", "UID", "FloatUID", "FloatQty",
                "FloatUnitRate", "FloatUnitMsg", "MUID", "MQty", "MUnitRate", "MUnitMsg", "MPrice",
                "MDiscountPrice", "MTaxPrice", "NMPrice", "NMDiscountPrice", "NMTaxPrice", "ItemId",
                "InvoiceQty", "InvoiceMoney", "NInvoiceMoney", "PriceSource", "IsGift", "IfPromotion",
                "ReferCostPrice", "PriceStyle", "LendBillID", "LendBillNumberID", "ID", "ShowOrder",
                "EID", "IsService", "PriceDetailID", "PriceRuleID", "IsIni"
            };
            // showOrder starts at 1 and links each line to its serials and promotions.
            var showOrder = 1;
            var detailTable = new DataTable();
            var serials = new List<SerialEntity>();
            var promotions = new List<PromotionEntity>();
            foreach (var item in detailColumns)
            {
                detailTable.Columns.Add(item);
            }

            foreach (var item in this.SaleBillEntity.Details)
            {
                // Serials and promotions are tagged with the current showOrder before the row's
                // post-increment, so the first line's extras carry 1, the second's carry 2, and so
                // on.
                this.BaseUtil.AppendSerialToTable(serials, item.Serial, item.Remarks1, item.Remarks2,
                    this.SaleBillEntity.BillNumberId, showOrder);
                this.BaseUtil.AppendPromotionToTable(promotions, item.PromotionIDs, this.SaleBillEntity.BillNumberId,
                    showOrder);
                var row = detailTable.NewRow();
                // BillNumberId is the id set by BillIndexSave, so for a new bill this method must
                // run after the header save.
                row["BillNumberID"] = this.SaleBillEntity.BillNumberId;
                row["PID"] = item.PID;
                row["Qty"] = item.Qty;
                row["Price"] = item.Price;
                row["Discount"] = item.Discount;
                row["DiscountPrice"] = item.DiscountPrice;
                row["Total"] = item.Total;
                row["TaxPrice"] = item.TaxPrice;
                row["TaxTotal"] = item.TaxTotal;
                row["Remarks"] = item.Remarks;
                row["OrderBillNumberID"] = item.OrderBillNumberID;
                row["OrderBillID"] = item.OrderBillID;
                row["OrderBillType"] = item.OrderBillType;
                // IsBaseUnitID is 1 when the line's unit equals MUID, and 0 otherwise.
                row["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                row["InputCostPrice"] = item.InputCostPrice;
                row["GoodsCostOrder"] = item.GoodsCostOrder;
                row["GoodsNumber"] = item.GoodsNumber;
                row["ProduceDate"] = item.ProduceDate;
                row["ValidDate"] = item.ValidDate;
                // GoodsCostPrice is kept only when Costing is 3, or when Costing is 4 and the
                // line's CostingMethod is 3. Every other case sends -1.
                row["GoodsCostPrice"] = (UserConfigSetting.Costing == 3
                                         || (UserConfigSetting.Costing == 4
                                             && item.CostingMethod == 3))
                    ? item.GoodsCostPrice
                    : -1;
                row["IniCompleteQTY"] = item.IniCompleteQTY;
                row["IniCompleteTotal"] = item.IniCompleteTotal;
                row["IniNCompleteTotal"] = item.IniNCompleteTotal;
                row["CompleteQTY"] = item.CompleteQTY;
                row["CompleteTotal"] = item.CompleteTotal;
                row["NCompleteTotal"] = item.NCompleteTotal;
                row["IsInputCostPrice"] = item.IsInputCostPrice;
                row["Tax"] = item.Tax;
                row["DiscountTotal"] = item.DiscountTotal;
                row["KID"] = item.KID;
                // SID comes from the header, not the line, so every row carries the bill's value.
                row["SID"] = this.SaleBillEntity.SID;
                row["TaxMoney"] = item.TaxMoney;
                row["NPrice"] = item.NPrice;
                row["NTotal"] = item.NTotal;
                row["NDiscountPrice"] = item.NDiscountPrice;
                row["NDiscountTotal"] = item.NDiscountTotal;
                row["NTaxPrice"] = item.NTaxPrice;
                row["NTaxTotal"] = item.NTaxTotal;
                row["NTaxMoney"] = item.NTaxMoney;
                row["CargoId"] = item.CargoID;
                row["UID"] = item.UID;
                row["FloatUID"] = item.FloatUID;
                row["FloatQty"] = item.FloatQty;
                row["FloatUnitRate"] = item.FloatUnitRate;
                row["FloatUnitMsg"] = item.FloatUnitMsg;
                row["MUID"] = item.MUID;
                row["MQty"] = item.MQty;
                row["MUnitRate"] = item.MUnitRate;
                row["MUnitMsg"] = item.MUnitMsg;
                row["MPrice"] = item.MPrice;
                row["MDiscountPrice"] = item.MDiscountPrice;
                row["MTaxPrice"] = item.MTaxPrice;
                row["NMPrice"] = item.NMPrice;
                row["NMDiscountPrice"] = item.NMDiscountPrice;
                row["NMTaxPrice"] = item.NMTaxPrice;
                row["ItemId"] = item.ItemId;
                row["InvoiceQty"] = item.InvoiceQty;
                row["InvoiceMoney"] = item.InvoiceMoney;
                row["NInvoiceMoney"] = item.NInvoiceMoney;
                row["PriceSource"] = item.PriceSource;
                row["IsGift"] = item.IsGift ? 1 : 0;
                row["IfPromotion"] = item.IfPromotion;
                row["ReferCostPrice"] = item.ReferCostPrice;
                row["PriceStyle"] = item.PriceStyle;
                row["LendBillID"] = item.LendBillId;
                row["LendBillNumberID"] = item.LendBillNumberId;
                row["ID"] = item.ID;
                row["ShowOrder"] = showOrder++;
                row["EID"] = item.EID;
                row["IsService"] = item.IsService;
                row["PriceDetailID"] = item.PriceDetailID;
                row["PriceRuleID"] = item.PriceRuleID;
                // IsIni is also taken from the header, so all lines share the bill's
                // initial-balance flag.
                row["IsIni"] = this.SaleBillEntity.IsIni;
                detailTable.Rows.Add(row);
            }

            try
            {
                var parameters = new SqlDbParameters();
                // Lines, serials and promotions go to the procedure in one call, so they are
                // inserted together within the caller's transaction.
                parameters.Add("@details", detailTable);
                parameters.Add("@serials", serials.ToDataTable());
                parameters.Add("@promotions", promotions.ToDataTable());

                this.DbContext.Execute("Gp_InsertSaleBillDT", parameters, this.DbContext.Transaction,
                    commandTypes: CommandType.StoredProcedure);
            }
            catch (SqlException sqlEx)
            {
                this.Logger.Error(sqlEx);
                // Error mapping matches BillIndexSave: a severity 16 SQL message is shown as it
                // is, and anything else gets the generic detail-failure text after logging.
                if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    BillHandleResultException.ThrowError(true, sqlEx.Message);
                else
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        private void BeforePromoBillIndexSave()
        {
            var returnValue = 0;
            try
            {
                // -1 is sent as 0, and the entity's BillNumberId stays 0 afterwards, which is what
                // SaveBeforePromoteData then returns.
                if (this.SaleBillEntity.BillNumberId == -1)
                {
                    this.SaleBillEntity.BillNumberId = 0;
                }

                var parameters = new SqlDbParameters();
                parameters.Add("@BillCode", this.SaleBillEntity.BillCode);
                parameters.Add("@BillType", this.SaleBillEntity.BillType);
                parameters.Add("@SaleBillnumberId", this.SaleBillEntity.BillNumberId);
                parameters.Add("@returnValue", 0, dbType: DbType.Int32,
                    direction: ParameterDirection.Output);
                this.DbContext.Execute("Gp_InsertBeforePromoSaleIndex", parameters, this.DbContext.Transaction,
                    commandTypes: CommandType.StoredProcedure);
                returnValue = parameters.Get<int>("@returnValue");
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                // Every exception, SQL or not, maps to the same generic text here, with no
                // severity check.
                BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
            }

            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(true,
                    string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
            }

            // The new snapshot id goes into BeforePromoteBillnumberId for the detail save and the
            // custom columns that follow.
            this.SaleBillEntity.BeforePromoteBillnumberId = returnValue;
        }

        private void BeforePromoBillDetailDTSave()
        {
            // This column set is narrower than the one in BillDetailDTSave. It has no
            // GoodsCostOrder, initial completion columns, price rule columns or IsIni, and it
            // names the completion columns in lower case.
            var detailColumns = new string[]
            {
                "BillNumberID", "PID", "Qty", "Price", "Discount", "DiscountPrice", "Total", "TaxPrice",
                "TaxTotal", "Remarks", "OrderBillNumberID", "OrderBillID", "OrderBillType",
                "IsBaseUnitID", "InputCostPrice", "GoodsNumber", "ProduceDate", "ValidDate",
                "GoodsCostPrice", "IsInputCostPrice", "Tax", "DiscountTotal", "KID",
                "SID", "TaxMoney", "NPrice", "NTotal", "NDiscountPrice", "NDiscountTotal",
                "NTaxPrice", "NTaxTotal", "NTaxMoney", "CargoId", "UID", "FloatUID", "FloatQty",
                "FloatUnitRate", "FloatUnitMsg", "MUID", "MQty", "MUnitRate", "MUnitMsg", "MPrice",
                "MDiscountPrice", "MTaxPrice", "NMPrice", "NMDiscountPrice", "NMTaxPrice", "ItemId",
                "completeqty", "completetotal", "ncompletetotal", "InvoiceQty", "InvoiceMoney",
                "NInvoiceMoney", "PriceSource", "IsGift", "IfPromotion", "ReferCostPrice", "PriceStyle",
                "LendBillID", "LendBillNumberID", "ID", "ShowOrder", "EID", "IsService"
            };
            var showOrder = 1;
            var detailTable = new DataTable();
            var serials = new List<SerialEntity>();
            foreach (var item in detailColumns)
            {
                detailTable.Columns.Add(item);
            }

            foreach (var item in this.SaleBillEntity.Details)
            {
                // Serials are keyed by the snapshot id. Promotions are not collected for the
                // snapshot.
                this.BaseUtil.AppendSerialToTable(serials, item.Serial, item.Remarks1, item.Remarks2,
                    this.SaleBillEntity.BeforePromoteBillnumberId, showOrder);
                var row = detailTable.NewRow();
                row["BillNumberID"] = this.SaleBillEntity.BeforePromoteBillnumberId;
                row["PID"] = item.PID;
                row["Qty"] = item.Qty;
                row["Price"] = item.Price;
                row["Discount"] = item.Discount;
                row["DiscountPrice"] = item.DiscountPrice;
                row["Total"] = item.Total;
                row["TaxPrice"] = item.TaxPrice;
                row["TaxTotal"] = item.TaxTotal;
                row["Remarks"] = item.Remarks;
                row["OrderBillNumberID"] = item.OrderBillNumberID;
                row["OrderBillID"] = item.OrderBillID;
                row["OrderBillType"] = item.OrderBillType;
                row["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                row["InputCostPrice"] = item.InputCostPrice;
                row["GoodsNumber"] = item.GoodsNumber;
                row["ProduceDate"] = item.ProduceDate;
                row["ValidDate"] = item.ValidDate;
                // The cost price is copied as it is, without the costing-mode rule used for the
                // sale bill.
                row["GoodsCostPrice"] = item.GoodsCostPrice;
                row["IsInputCostPrice"] = item.IsInputCostPrice;
                row["Tax"] = item.Tax;
                row["DiscountTotal"] = item.DiscountTotal;
                row["KID"] = item.KID;
                row["SID"] = this.SaleBillEntity.SID;
                row["TaxMoney"] = item.TaxMoney;
                row["NPrice"] = item.NPrice;
                row["NTotal"] = item.NTotal;
                row["NDiscountPrice"] = item.NDiscountPrice;
                row["NDiscountTotal"] = item.NDiscountTotal;
                row["NTaxPrice"] = item.NTaxPrice;
                row["NTaxTotal"] = item.NTaxTotal;
                row["NTaxMoney"] = item.NTaxMoney;
                row["CargoId"] = item.CargoID;
                row["UID"] = item.UID;
                row["FloatUID"] = item.FloatUID;
                row["FloatQty"] = item.FloatQty;
                row["FloatUnitRate"] = item.FloatUnitRate;
                row["FloatUnitMsg"] = item.FloatUnitMsg;
                row["MUID"] = item.MUID;
                row["MQty"] = item.MQty;
                row["MUnitRate"] = item.MUnitRate;
                row["MUnitMsg"] = item.MUnitMsg;
                row["MPrice"] = item.MPrice;
                row["MDiscountPrice"] = item.MDiscountPrice;
                row["MTaxPrice"] = item.MTaxPrice;
                row["NMPrice"] = item.NMPrice;
                row["NMDiscountPrice"] = item.NMDiscountPrice;
                row["NMTaxPrice"] = item.NMTaxPrice;
                row["ItemId"] = item.ItemId;
                row["completeqty"] = item.CompleteQTY;
                row["completetotal"] = item.CompleteTotal;
                row["ncompletetotal"] = item.NCompleteTotal;
                row["InvoiceQty"] = item.InvoiceQty;
                row["InvoiceMoney"] = item.InvoiceMoney;
                row["NInvoiceMoney"] = item.NInvoiceMoney;
                row["PriceSource"] = item.PriceSource;
                row["IsGift"] = item.IsGift ? 1 : 0;
                row["IfPromotion"] = item.IfPromotion;
                row["ReferCostPrice"] = item.ReferCostPrice;
                row["PriceStyle"] = item.PriceStyle;
                row["LendBillID"] = item.LendBillId;
                row["LendBillNumberID"] = item.LendBillNumberId;
                row["ID"] = item.ID;
                row["ShowOrder"] = showOrder++;
                row["EID"] = item.EID;
                row["IsService"] = item.IsService;
                detailTable.Rows.Add(row);
            }

            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@details", detailTable);
                parameters.Add("@serials", serials.ToDataTable());
                this.DbContext.Execute("Gp_InsertBeforePromoSaleBillDT", parameters, this.DbContext.Transaction,
                    commandTypes: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        private void ResetCompleteTotal(SaleBill_LoadBillOutputEntity outDateBill)
        {
            // Header completion totals are overwritten with the stored values before any line is
            // touched.
            this.SaleBillEntity.CompleteTotal = outDateBill.CompleteTotal;
            this.SaleBillEntity.NCompleteTotal = outDateBill.NCompleteTotal;
            // Only lines with a positive ID already exist in storage. These are matched by ID and
            // get the stored completion values, while new lines and IDs missing from the stored
            // bill keep the submitted ones.
            foreach (var item in this.SaleBillEntity.Details.Where(x => x.ID > 0))
            {
                var outDateDetail = outDateBill.Details.FirstOrDefault(x => x.ID == item.ID);
                if (outDateDetail != null)
                {
                    item.CompleteQTY = outDateDetail.CompleteQty;
                    item.CompleteTotal = outDateDetail.CompleteTotal;
                    item.NCompleteTotal = outDateDetail.NCompleteTotal;
                }
            }
        }

        private void HandleCostPrice()
        {
            foreach (var item in this.SaleBillEntity.Details.Where(item => item.ID > 0))
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@BillNumberID", this.SaleBillEntity.BillNumberId);
                parameters.Add("@BillType", this.SaleBillEntity.BillType);
                parameters.Add("@ID", item.ID);
                // The recorded cost for each existing line is read from Main_InOutStockTable
                // within the transaction, matched by bill id, type and line ID.
                dynamic inOut = this.DbContext.QueryFirstOrDefault(
                    "SELECT CostPrice FROM Main_InOutStockTable WHERE BillNumberID=@BillNumberID AND ID=@ID AND BillType=@BillType",
                    parameters, this.DbContext.Transaction);
                // A found nonzero cost, for example 12.50, replaces InputCostPrice. A missing row
                // or a cost of 0 leaves the submitted value.
                if (!(inOut == null || inOut.GetValue<decimal>("costprice") == 0m))
                {
                    item.InputCostPrice = inOut.GetValue<decimal>("costprice");
                }
            }
        }

        /// <summary>
        /// 记录用户操作日志
        /// </summary>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate,
            long dealbid, long bid,
            long eid,
            long did, decimal ntotalmoney, BillOperationLog.BillOperationType type, bool draft)
        {
            // The log is written only when the logger action resolves and reports
            // BillOperationLogExecute enabled; otherwise nothing is logged.
            var action = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            if (action != null && action.IsWrite("BillOperationLogExecute"))
            {
                var json = new HashObject();
                json.Add("billnumberid", BillNumberID);
                json.Add("billtype", BillType);
                json.Add("billcode", BillCode);
                json.Add("billdate", BillDate);
                json.Add("dealbid", dealbid);
                json.Add("bid", bid);
                json.Add("eid", eid);
                json.Add("did", did);
                json.Add("ntotalmoney", ntotalmoney);
                json.Add("operationtype", type);
                // operateeid is always the session user, while the eid parameter is the bill's own
                // value passed by the caller.
                json.Add("operateeid", SessionManager.EID);
                json.Add("draft", draft);
                json.Add("ip", this.GetIP());
                LogWrite.BillOperation(json);
            }
        }

        private string GetIP()
        {
            // Outside an HTTP request there is no current context, and the IP is empty.
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }

            var request = HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }

            // The sources are tried in order: X-Forwarded-For first, then REMOTE_ADDR, then
            // UserHostAddress, each only if the previous one was empty.
            var ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }

            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }

            // Only a dotted IPv4 value with four parts of 0 to 255 is accepted. IPv6 values, a
            // comma-separated forwarded chain, or a part such as 256 all fall through to the
            // loopback address.
            var regex = "^((2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.){3}(2[0-4]\\d|25[0-5]|[01]?\\d\\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, regex))
            {
                return ip;
            }

            return "127.0.0.1";
        }
    }
}
