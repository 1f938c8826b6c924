/*
 * Saves purchase orders and runs the steps that follow a save. Save writes one order inside a
 * transaction through SaveCore, then audits it. When the audit result allows it, Save generates a
 * deposit bill and may post that bill as a payment or prepayment bill. SaveCore writes the index
 * row, the detail rows and a chain of write-backs: order state, ordered quantity, request, QC
 * reject, QC and PQ done flags, annexes, account sets, custom columns, seeds and promote prices.
 * Save, BatchGenerateSave, GenBill and ImportBill each set the IDbContext and buyOrderBillEntity
 * fields before calling SaveCore, because the private steps take no arguments and read both
 * fields. The remaining public methods load orders for editing, printing or generating other
 * bills, and record operation logs.
 */
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.CommonModules.Selectors.Service;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.PreSettlePayBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCRejectBill.Domain;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Validation;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
    /// <summary>
    /// 采购订单保存
    /// 　　1. SaveCore 保存基础
    ///     1.1     BillIndexSave单据主表
    ///     1.2     BillDetailDTSave单据明细
    ///     1.3     BillDealOrderQTY更新订单（已定货量）
    ///     1.4     WriteBuyRequestPlanState更新请购(已计划量)
    ///     1.5     WriteBuyQCRejectState更新qc退货订单
    ///     1.6     保存附件、多账套、自定义项
    /// 　　2 . 保存后走审核，审核通过后生成订金单据
    /// </summary>
    public class BuyOrderBillDomainService : IBuyOrderBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Shared logger for index, detail and posting failures. Logger.Error returns an id, and
        /// several catch blocks put that id into the message shown to the user so a report can be
        /// traced to the log entry.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;

        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        ///     数据库上下文
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The order currently being saved. The entry points assign it before each SaveCore call,
        /// and every private save step reads ids, dates and lines from it. The new id produced by
        /// BillIndexSave reaches the later steps only through this field.
        /// </summary>
        protected BuyOrderBillEntity buyOrderBillEntity { get; set; }

        /// <summary>
        /// Source of every new connection. The load methods open and dispose their own contexts
        /// from it, and the save entry points assign the context they create to IDbContext.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt by SaveCore around the current IDbContext. It handles the annex, account-set,
        /// custom column, seed and promote price writes for the current order.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Rebuilt by SaveCore for each order, so it always validates the order held in
        /// buyOrderBillEntity and queries through the current context.
        /// </summary>
        protected IBuyOrderBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Used only by WriteBuyRequestPlanState, which passes it the id and type of the order just
        /// saved.
        /// </summary>
        protected IAskPriceBillDomainService _iaskPriceBillDomainService { get; set; }

        /// <summary>
        /// Used only by WriteBuyRequestPlanState, which passes it the shared context and the whole
        /// current order.
        /// </summary>
        protected IBuyRequestBillDomainService _ibuyRequestBillDomainService { get; set; }


        /// <summary>
        /// Only stores the dependencies. IDbContext stays null until an entry point assigns it, so
        /// the private save steps work only inside Save, BatchGenerateSave, GenBill or ImportBill.
        /// </summary>
        public BuyOrderBillDomainService(IDbContextFactory dbContextFacotry, TelriDor.Web.BillPublicService.MultipleAccount.MultipleAccountAsBillService _multAccountAsBillService , IAskPriceBillDomainService askPriceBillDomainService  , IBuyRequestBillDomainService buyRequestBillDomainService)
        {
            DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
            _iaskPriceBillDomainService = askPriceBillDomainService;
            _ibuyRequestBillDomainService = buyRequestBillDomainService;
        }

        /// <summary>
        /// Reads the stored IsGoodsBillRefer for the order, matching on id and bill type, through
        /// the given connection. The value is read as an int and only exactly 1 gives true.
        /// </summary>
        private bool getIsGoodsBillrefer(IDbContext conn, BuyOrderBillEntity entity)
        {
            var script =
                @"SELECT IsGoodsBillRefer  FROM Bill_OrderIndex where BillNumberId=@billnumberid  AND Billtype=@billtype";
            var sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@billnumberid", entity.BillNumberId);
            sqlParameters.Add("@billtype", entity.BillType);
            // Runs on the read-only connection that Save opens before the transactional save.
            var count = conn.ExecuteSingle<int>(script, sqlParameters, conn.Transaction);
            // Any stored value other than 1 counts as not referenced.
            return count == 1;
        }

        #region 写入
        /// <summary>
        /// 采购订单保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(BuyOrderBillEntity entity)
        {
            // A null order is rejected before any connection is opened.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // Shared instance state; every private save step reads the current order from here.
            buyOrderBillEntity = entity;
            // Starts from the flag sent by the client. For a new order, whose id is not positive,
            // the flag stays as sent. The flag matters only for deciding whether a NoNeedAudit
            // status is reset below.
            bool isGoodsBillRefer = buyOrderBillEntity.IsGoodsBillRefer;
            // The default for a new order. With no stored status to read, a new order is saved as
            // OriginalDraft.
            var ifAudit = IfAuditStatus.OriginalDraft;
            // Resolved from the container once. It is reused for the status query, the Verify call
            // and the status update after the save.
            var billAuditingProvider = Web.FrameWorks.IocInstance.Resolve<IBillAuditingProvider>();
            // This first connection only reads the stored flag and status. It is disposed before
            // the transactional save opens its own connection.
            using (var conn = DbContextFacotry.Create())
            {
                // Only an existing order has stored flags and a stored audit status to read.
                if (entity.BillNumberId > 0)
                {
                    
                    // For existing orders the stored flag replaces the one sent by the client.
                    isGoodsBillRefer= getIsGoodsBillrefer(conn, entity);
                    //影响单据审核状态的字段：供应商、供应链、是否有来源单据、合计金额（正负）、单据日期
                    var parameter = new QueryBillStatusDto
                    {
                        BillnumberID = buyOrderBillEntity.BillNumberId,
                        BillType = buyOrderBillEntity.BillType
                    };
                    // The stored audit status, not the one on the entity, is the starting point
                    // for the status the save writes.
                    ifAudit = billAuditingProvider.QueryBillStatus(conn, parameter);

                    
                }

                //单据保存的时候，就去获取本单据的状态，如果获取到的状态是修改未审或者已审，那么保存单据之后的状态改为未审，保存成功之后，走审核临外挂，根据临外挂的情况，做相应修改
                buyOrderBillEntity.IfAudit = ifAudit;
                // Reset rule: a "modified, not audited" order always goes back to NotAudited. An
                // Audited order goes back only when no goods bill references it. A referenced
                // Audited order keeps its status through the save.
                if (ifAudit == IfAuditStatus.TurnDown|| (!isGoodsBillRefer && ifAudit == IfAuditStatus.NoNeedAudit))
                {
                    // Example: an order stored as TurnDown is saved as OriginalDraft. An order
                    // stored as NoNeedAudit whose stored IsGoodsBillRefer is 0 is also reset. If
                    // that flag is 1, the order keeps NoNeedAudit.
                    buyOrderBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
            }
            // The field is set as well as the local, because SaveCore and every helper it calls
            // read IDbContext and so share this connection and its transaction.
            using (var conn = IDbContext = DbContextFacotry.Create())
            {
                try
                {
                    // The index, detail, write-back and custom field writes made by SaveCore all
                    // run in this one transaction, so a failure in any step leaves no part of the
                    // order behind.
                    IDbContext.BeginTransaction();
                    try
                    {
                        // For a new order, SaveCore replaces the BillNumberId of -1 with the
                        // generated id. The audit parameters and the returned result both use that
                        // id.
                        SaveCore();
                        IDbContext.Commit();
                    }
                    catch (BillHandleResultException bre)
                    {
                        // Validation and procedure errors arrive as BillHandleResultException. The
                        // caller gets the result prepared inside the exception, and auditing is
                        // skipped because the method returns here.
                        IDbContext.Rollback();
                        return bre.HandleResult;
                    }
                    catch (Exception e)
                    {
                        // Any other failure is rolled back and rethrown to the caller.
                        IDbContext.Rollback();
                        throw e;
                    }
                }
                finally
                {
                    conn?.Dispose();
                }
            }
            //保存订单之后走审核，通过审核之后（自动审核或者审核通过），生成对应订金单据（预付或者付款）
            var msg = string.Format("编号为：{0}的单据保存成功！", buyOrderBillEntity.Billcode);
            // Auditing runs unless the saved status is AutoAudited, Reject or BusinessAuditing. In
            // those cases only the save message is returned.
            if (buyOrderBillEntity.IfAudit != IfAuditStatus.AuditedPass && buyOrderBillEntity.IfAudit != IfAuditStatus.WaitAudit && buyOrderBillEntity.IfAudit != IfAuditStatus.Auditing)
            {

                // Registers both a header map and a detail map. The detail map lets AutoMapper
                // convert collections of BuyOrderBillDetailEntity into AuditingReasonDetailsParams
                // while mapping the header.
                var mapConfig = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<BuyOrderBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<BuyOrderBillDetailEntity, AuditingReasonDetailsParams>();
                });
                var mapper = mapConfig.CreateMapper();
                // The mapping copies matching properties. User-defined fields are assigned
                // explicitly after it.
                var auditParameter = mapper.Map<AuditingReasonParams>(buyOrderBillEntity);
                auditParameter.UserDefineIndex = buyOrderBillEntity.UserDefineIndex;
                auditParameter.UserDefineDetail = buyOrderBillEntity.UserDefineDetail;
                
                // Verify evaluates the audit rules against the committed order. The result is then
                // tested flag by flag: Error first, then WithAuditConfirm, then the two pass
                // cases.
                var auditResult = billAuditingProvider.Verify(auditParameter);
                //不通过
                if (auditResult.Result(AuditingResult.Error))
                {
                    // The order stays saved and committed. Only the returned result reports the
                    // error, with the audit message appended to the save message.
                    return new BillHandleResult
                    {
                        BillNumberid = buyOrderBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = msg + string.Format("\n审核结果:{0}", auditResult.Msg)
                    };
                }
                //需要人工审核
                if (auditResult.Result(AuditingResult.WithAuditConfirm))
                {
                    // A manual audit is needed. Success is returned with the audit text in
                    // MetaData for the client to confirm, and no deposit bill is generated.
                    return new BillHandleResult
                    {
                        BillNumberid = buyOrderBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = auditResult.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", buyOrderBillEntity.Billcode)
                    };
                }
                // Filled only by the pass branch below.
                BillHandleResult genDepositResult = null;
                //通过
                if (auditResult.Result(AuditingResult.NotMatchConditions) || auditResult.Result(AuditingResult.NotSet))
                {
                    // A separate connection without a transaction, because the order is already
                    // committed.
                    using (IDbContext conn = DbContextFacotry.Create())
                    {

                        // Writes NoNeedAudit as the stored status for this order id and type.
                        var audit = new BillAuditUpdateDto()
                        {
                            BillnumberID = buyOrderBillEntity.BillNumberId,
                            BillType = buyOrderBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        // Runs before GenerateDepositBill, whose eligibility query reads the
                        // stored status.
                        billAuditingProvider.UpdateBillIfAudit(conn, audit);
                    }
                    // The Audited status is written before the deposit bill is generated, because
                    // the deposit query filters on the stored ifaudit value.
                    genDepositResult = GenerateDepositBill(buyOrderBillEntity.BillNumberId, buyOrderBillEntity.BillType);
                    // Brings the in-memory status in line with the stored one after the deposit
                    // attempt.
                    buyOrderBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;
                }

                // A deposit bill counts as created only when the type is Default, the id is
                // positive and a bill code came back. So the -999 case and every permission
                // refusal end here.
                if (genDepositResult.Type == MsgType.WithOk && genDepositResult.BillNumberid > 0 && !string.IsNullOrEmpty(genDepositResult.Message))
                {
                    // For a generated deposit bill, the result's Message holds that bill's code,
                    // so the user sees which bill was linked to the order.
                    msg += "\n" + string.Format("订金生成关联单据:{0}", genDepositResult.Message);
                    //是否自动过账
                    try
                    {
                        // Posting errors are caught here, so a failed post leaves the order and
                        // deposit bill in place and only extends the message.
                        if (UserConfigSetting.AllowAutoPostBuy)
                        {
                            // It stays 0 when neither branch posts, and then no voucher status is
                            // written.
                            int finBillType = 0;
                            // The auto-create item setting picks the bill kind: 0 posts a payment
                            // bill, anything else a prepayment bill. Each kind also needs its pass
                            // permission.
                            if (UserConfigSetting.AllowAutoCreatBuyItem == 0 &&
                                LimitSetting.LIMIT_PAY_PASS)//付款单
                            {
                                // Posting uses the id of the deposit bill just generated, not the
                                // order id. A failure surfaces only as an exception, which the
                                // catch blocks below turn into message text.
                                AutoPostPaymentBill(genDepositResult.BillNumberid);
                                // This value becomes the bill type passed to the voucher status
                                // update, and each posting branch sets its own value.
                                finBillType = 66;
                            }
                            else if (UserConfigSetting.AllowAutoCreatBuyItem != 0
                                     && LimitSetting.LIMIT_PREPAY_PASS)//预付款单
                            {
                                // The same AllowAutoCreatBuyItem setting chose the bill kind in
                                // GenerateDepositBill, so this branch posts the kind of bill that
                                // was generated.
                                AutoPostPrePayBill(genDepositResult.BillNumberid);
                                finBillType = 190;
                            }
                            //单据自动过账后，回写生成凭证的状态：
                            if (finBillType > 0 && UserConfigSetting.Finance)
                            {
                                // The deposit bill's id and the posted bill type are passed as a
                                // hash. The voucher status update runs only when a posting branch
                                // ran and the Finance setting is on.
                                HashObject postingPara = new HashObject
                                {
                                    {"billnumberid", genDepositResult.BillNumberid},
                                    {"billtype", finBillType}
                                };
                                var credenceService = new CredenceService();
                                credenceService.UpdateCredenceStatus(postingPara);
                            }
                        }
                    }
                    catch (BillHandleResultException bre)
                    {
                        // A posting failure is appended after the linked-bill text. The result
                        // below still reports WithOk, because the order and the deposit bill
                        // already exist.
                        msg += string.Format("\n订单生单自动过账失败:{0}", bre.HandleResult.Message);
                    }
                    catch (Exception e)
                    {
                        // Unexpected posting errors are logged, and only the returned exception id
                        // is shown to the user.
                        string exceptionId = this.Logger.Error(e);
                        msg += string.Format("\n订单生单自动过账失败,异常ID:{0}", exceptionId);
                    }
                }
            }
            // Reached after auditing is skipped for the status, or after a pass with or without a
            // deposit bill. BillNumberid is the id that SaveCore assigned.
            return new BillHandleResult
            {
                BillNumberid = buyOrderBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = msg
            };
        }
        #endregion 写入
        /// <summary>
        /// 采购订单批量生单
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="billOperationType">单据类型，用于单据日志中记录操作类型</param>
        /// <returns></returns>
        public BillBatchHandleResult BatchGenerateSave(IList<BuyOrderBillEntity> entity, BillOperationType billOperationType = BillOperationType.BatchGenBill)
        {
            // The whole batch shares one transaction. Any failure rolls back every order and
            // returns an empty id list with the error message.
            if (entity == null)
            {
                // A null list is rejected. An empty list commits an empty transaction and returns
                // success with no ids and no codes.
                throw new NullReferenceException("entity");
            }
            // The local and the field name the same context, so SaveCore and UpdateBillAuditState
            // both run in the batch transaction.
            using (var conn = IDbContext = DbContextFacotry.Create())
            {
                try
                {
                    IDbContext.BeginTransaction();
                    try
                    {
                        // Ids and codes are collected in input order and returned only after the
                        // commit.
                        IList<long> billnumberids = new List<long>();
                        IList<string> billcodes = new List<string>();
                        foreach (var item in entity)
                        {
                            // Each order in turn becomes the shared current order, and every step
                            // in this iteration reads it from the field.
                            buyOrderBillEntity = item;
                            // Each order goes through the full save sequence. An exception from
                            // any order stops the loop, and the writes of earlier orders are
                            // rolled back with it.
                            SaveCore();
                            //将原单据（采购询价或采购请购）的自定义项复制到新生成的单据上来,从采购询价生成的单据就不再复制单据的自定义项至新单据上来
                            if (buyOrderBillEntity.FromBillType != BillType.PRICEQUERY_VCHTYPE)
                            {
                                // Relies on SaveCore having set the new BillNumberId and written
                                // the detail rows, because the detail copy joins the new lines to
                                // their source lines.
                                this.BatchGenerateCopyUserDefine();
                            }

                            billnumberids.Add(buyOrderBillEntity.BillNumberId);
                            billcodes.Add(string.Format("【{0}】", item.Billcode));
                            // The audit check procedure runs per order, inside the batch
                            // transaction.
                            UpdateBillAuditState(buyOrderBillEntity);
                            // The log call is not given the batch context. The operation type
                            // comes from the parameter and draft is passed as true.
                            this.RecordBillOperationLog(buyOrderBillEntity.BillNumberId, (int)buyOrderBillEntity.BillType, item.Billcode,
                                            item.BillDate, buyOrderBillEntity.DealBID, buyOrderBillEntity.BID, buyOrderBillEntity.EID, buyOrderBillEntity.DID, buyOrderBillEntity.NTotalMoney, billOperationType, true);
                        }
                        // Commits once, after every order in the list has been saved.
                        IDbContext.Commit();
                        // Bill codes are returned in 【】 brackets for display.
                        return new BillBatchHandleResult
                        {
                            BillNumberid = billnumberids,
                            Message = "",
                            State = BillHandleState.Success,
                            MetaData = billcodes
                        };
                    }
                    catch (BillHandleResultException bre)
                    {
                        IDbContext.Rollback();
                        // No ids or codes are returned, even for orders saved before the failing
                        // one, because their writes were rolled back.
                        return new BillBatchHandleResult
                        {
                            BillNumberid = new List<long>(),
                            Message = bre.HandleResult.Message,
                            State = BillHandleState.Error
                        };
                    }
                    catch (Exception e)
                    {
                        IDbContext.Rollback();
                        // Unlike Save, an unexpected error is not rethrown here. Its message
                        // becomes the result message.
                        return new BillBatchHandleResult
                        {
                            BillNumberid = new List<long>(),
                            Message = e.Message,
                            State = BillHandleState.Error
                        };
                    }
                }
                finally
                {
                    conn?.Dispose();
                }
            }
        }

      

        #region 后续处理
        ///更新订单状态，如果订单未使用或者已经使用完成将订单状态更改至未使用或者已使用,经销（2017年7月24日 修改为从存储过程处理）
        public void UpdateOrderState(long billnumberid, int billtype)
        {
            // Runs on the shared IDbContext and its transaction, so the field must already be set.
            // SaveCore calls this after the detail rows are written.
            var sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@intBillNumberID", billnumberid);
            sqlParameters.Add("@intBillType", billtype);
            IDbContext.Execute("GP_AuditingCheckOrderState", sqlParameters, IDbContext.Transaction, null,
                CommandType.StoredProcedure);
        }

        /// <summary>
        /// 更新单据的审核状态
        /// </summary>
        public void UpdateBillAuditState(BuyOrderBillEntity entity)
        {
            // Uses the shared context. The batch entry points call this after each SaveCore so the
            // check sees the rows just saved. The department id and the index table name are
            // passed along with the id and type.
            var parameters = new SqlDbParameters();
            parameters.Add("@BillNumberId", entity.BillNumberId);
            parameters.Add("@BillType", (int)entity.BillType);
            parameters.Add("@DID", entity.DID);
            parameters.Add("@TableName", "Bill_OrderIndex");
            IDbContext.Execute("GP_BillAuditCheck", parameters, IDbContext.Transaction,
                commandType: CommandType.StoredProcedure);
        }

        #endregion 后续处理


        #region 查询
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public BuyOrderBillOutputEntity LoadBill(long billNumberID)
        {
            // This instance is replaced by the loaded one, so it is never returned itself.
            var outputEntity = new BuyOrderBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                // This throws MessageException when the index row is missing. Both the index and
                // the details are queried as BillType.Order.
                outputEntity = LoadBillDataSoure(billNumberID, outputEntity, db);
            }
            return outputEntity;
        }

        /// <summary>
        /// 批量打印
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public BuyOrderBillOutputEntity BacthPrintBill(long billNumberID, IDbContext db)
        {
            // This uses the caller's context and leaves it open.
            var outputEntity = new BuyOrderBillOutputEntity();
            // Shares the loading logic with LoadBill. Only the ownership of the context differs.
            outputEntity = LoadBillDataSoure(billNumberID, outputEntity, db);
            return outputEntity;
        }

        private BuyOrderBillOutputEntity LoadBillDataSoure(long billNumberID, BuyOrderBillOutputEntity outputEntity, IDbContext db)
        {
            #region 单据主信息
            var parameters = new SqlDbParameters();
            parameters.Add("@billNumberID", billNumberID);
            // Only the first row returned by the index procedure is used.
            var rvm = db.Query<BuyOrderBillOutputEntity>("Web_GetOrderIndex", new
            {
                BillNumberId = billNumberID,
                BillType = BillType.BUYORDER_VCHTYPE
            }, commandType: CommandType.StoredProcedure).FirstOrDefault();
            // A missing order is reported as MessageException, and the detail query does not run.
            if (rvm == null) throw new MessageException("单据不存在");
            outputEntity = rvm;
            // The detail rows come from a second procedure with the same id and type. They are
            // attached as a list, which is empty when the procedure returns no rows.
            var detailRvm = db.Query<BuyOrderBillOutputDetailEntity>("Web_GetOrderbill", new
            {
                BillNumberId = billNumberID,
                BillType = BillType.BUYORDER_VCHTYPE
            }, commandType: CommandType.StoredProcedure).ToList();
            outputEntity.Details = detailRvm;
            #endregion 单据明细信息

            return outputEntity;
        }

        public List<BuyOrderBillOutputDetailEntity> LoadBillDetails(long billNumberID)
        {
            // Opens and disposes its own context.
            using (var conn = DbContextFacotry.Create())
            {


                // Uses the same procedure and arguments as the detail part of LoadBillDataSoure
                // but skips the index check, so an unknown id gives an empty list instead of an
                // exception.
                return conn.Query<BuyOrderBillOutputDetailEntity>("Web_GetOrderbill", new
                {
                    BillNumberId = billNumberID,
                    BillType = BillType.BUYORDER_VCHTYPE
                }, commandType: CommandType.StoredProcedure).ToList();
            }
        }
        #endregion 查询

        #region 保存核心

        ///SaveCore核心基础
        ///1.1     BillIndexSave单据主表
        ///1.2     BillDetailDTSave单据明细
        ///1.3     BillDealOrderQTY更新订单（已定货量）
        ///1.4     WriteBuyRequestPlanState更新请购(已计划量)
        ///1.5     WriteBuyQCRejectState更新qc退货订单
        ///1.6     保存附件、多账套、自定义项
        private void SaveCore()
        {
            // Both are rebuilt on every call so that, in batch loops, they bind to the current
            // entity and the current context.
            BaseUtil = new BaseDomainService(this.IDbContext);
            // Built with the current order, so in a batch each order is validated on its own
            // values.
            Validator = new BuyOrderBillDomainValidator(this.IDbContext, this.buyOrderBillEntity);
            // This runs before validation, so the request and price records are adjusted before
            // the new values are checked.
            BeforSaveHandle();
            // An exception from validation stops SaveCore before the index row is written. The
            // caller's rollback then undoes only the changes made by BeforSaveHandle.
            Validator.ProcessValidation(true, false);
            // Must run before the detail save, because a new order gets its id here.
            BillIndexSave();
            // Writes the detail rows keyed by the id that BillIndexSave just settled.
            BillDetailDTSave();
            // Recomputes the header IsStop flag from the detail rows written above.
            AfterSaveHandle();

            // The order state procedure reads the detail rows, so it must follow BillDetailDTSave.
            UpdateOrderState(buyOrderBillEntity.BillNumberId, (int)buyOrderBillEntity.BillType);

             // Saves the attached files listed in FileIDList against the final order id.
             BaseUtil.SaveAnnex(buyOrderBillEntity.BillType, buyOrderBillEntity.FileIDList,
                buyOrderBillEntity.BillNumberId);
            // Saves the account-set list. Its count also fed the IfMulAccount parameter of the
            // index save.
            BaseUtil.SaveMultAtype(buyOrderBillEntity.MultAType, buyOrderBillEntity.BillNumberId,
                buyOrderBillEntity.BillType);
            // Adjusts ordered quantity through the order-quantity procedure. This is skipped
            // unless virtual stock is enabled.
            BillDealOrderQTY(buyOrderBillEntity.BillNumberId,(int)buyOrderBillEntity.BillType);
            // These two write-backs update source request, price query and QC reject bills. Both
            // run only when at least one line names a source bill.
            WriteBuyRequestPlanState();
            WriteBuyQCRejectState();
            // QC and then PQ done flags are recomputed from the write-back table after the detail
            // rows exist.
            this.WriteOrderIndexIsQCDone();
            this.WriteOrderIndexIsPQDone();
            // Saves header and line custom field values for the current order.
            BaseUtil.CustomColumnsSave(buyOrderBillEntity.BillNumberId, (int)buyOrderBillEntity.BillType, buyOrderBillEntity.UserDefineIndex,
                buyOrderBillEntity.UserDefineDetail);
            // A number seed is recorded only for code-creation settings "0" and "2". Other
            // settings do not take a seed here.
            if (UserConfigSetting.BillCodeCreateTime == "0" || UserConfigSetting.BillCodeCreateTime == "2")  //用户首次进入录单界面就计一个单据编码／保存时再计一个单号
            {
                // The seed is recorded with the order id, date, type and code.
                BaseUtil.SaveSeed(buyOrderBillEntity.BillNumberId, buyOrderBillEntity.BillDate.ToString(), buyOrderBillEntity.BillType,
                    buyOrderBillEntity.Billcode);
            }
            // Runs last, after all other rows for this order are written, with the order's date
            // and the header ids for supplier, deal supplier, stock, currency, S and employee.
            BaseUtil.DealPromotePrice((int)buyOrderBillEntity.BillType, buyOrderBillEntity.BillNumberId, buyOrderBillEntity.BillDate, buyOrderBillEntity.BID,
                buyOrderBillEntity.DealBID, buyOrderBillEntity.KID, buyOrderBillEntity.CID, buyOrderBillEntity.SID, buyOrderBillEntity.EID);
        }



        /// 1创建订单摘要
        /// 1.1数据检查
        /// 1.2订单摘要新增或修改
        private void BillIndexSave()
        {
            

            // Only -1 takes the insert path. Any other id, including 0, is sent to
            // Gp_UpdateOrderIndex.
            if (buyOrderBillEntity.BillNumberId == -1)
            {
                // Every catch block below reports an error, so the negative check that follows
                // sees only the output of a procedure call that completed.
                int returnval = 0;
                #region  新增
                try
                {
                    var sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("@AID ", buyOrderBillEntity.AID);
                    sqlParameters.Add("@BID", buyOrderBillEntity.BID);
                    sqlParameters.Add("@EID", buyOrderBillEntity.EID);
                    sqlParameters.Add("@KID", buyOrderBillEntity.KID);
                    sqlParameters.Add("@SID", buyOrderBillEntity.SID);
                    sqlParameters.Add("@BillDate", buyOrderBillEntity.BillDate);
                    // An empty reach date is sent as null. A null reach date passes through as
                    // null as well.
                    sqlParameters.Add("@ReachDate",
                       (buyOrderBillEntity.ReachDate == "") ? null : buyOrderBillEntity.ReachDate);
                    sqlParameters.Add("@Billcode", buyOrderBillEntity.Billcode);
                    sqlParameters.Add("@Billtype", buyOrderBillEntity.BillType);
                    sqlParameters.Add("@TotalMoney", buyOrderBillEntity.TotalMoney);
                    sqlParameters.Add("@NTotalMoney", buyOrderBillEntity.NTotalMoney);
                    sqlParameters.Add("@TotalQty", buyOrderBillEntity.TotalQty);
                    sqlParameters.Add("@Period", buyOrderBillEntity.Period);
                    sqlParameters.Add("@Comment", buyOrderBillEntity.Comment);
                    sqlParameters.Add("@Explain", buyOrderBillEntity.Explain);
                    sqlParameters.Add("@Maker", buyOrderBillEntity.Maker);
                    sqlParameters.Add("@Discount", buyOrderBillEntity.Discount);
                    sqlParameters.Add("@Tax", buyOrderBillEntity.Tax);
                    // A new index row always starts with BillStatus 0.
                    sqlParameters.Add("@BillStatus", 0);
                    sqlParameters.Add("@WayMode", buyOrderBillEntity.WayMode);
                    sqlParameters.Add("@WayBillCode", buyOrderBillEntity.WayBillCode);
                    sqlParameters.Add("@ArticlesNumber", buyOrderBillEntity.ArticlesNumber);
                    sqlParameters.Add("@PackWay", buyOrderBillEntity.PackWay);
                    sqlParameters.Add("@CarrierUnitID", buyOrderBillEntity.CarrierUnitID);
                    sqlParameters.Add("@DID", buyOrderBillEntity.DID);
                    sqlParameters.Add("@Deposit", buyOrderBillEntity.Deposit);
                    sqlParameters.Add("@NDeposit", buyOrderBillEntity.NDeposit);
                    sqlParameters.Add("@CID", buyOrderBillEntity.CID);
                    sqlParameters.Add("@Rate", buyOrderBillEntity.Rate);
                    sqlParameters.Add("@DealBID", buyOrderBillEntity.DealBID);
                    // Received money totals start at 0 on insert. The update path sends the
                    // entity's TotalinMoney values instead.
                    sqlParameters.Add("@TotalinMoney", 0);
                    sqlParameters.Add("@NTotalinMoney", 0);
                    // True only when more than one account set is attached. MultAType must be
                    // non-null.
                    sqlParameters.Add("@IfMulAccount", buyOrderBillEntity.MultAType.Count > 1);
                    sqlParameters.Add("@PrePriceNum", buyOrderBillEntity.PrePriceNum);
                    sqlParameters.Add("@importtype", buyOrderBillEntity.ImportType);

                    sqlParameters.Add("@PreferenceMoney", buyOrderBillEntity.PreferenceMoney);
                    sqlParameters.Add("@NPreferenceMoney", buyOrderBillEntity.NPreferenceMoney);
                    // Output parameter holding the procedure result. A negative value is an error
                    // code, and any other value becomes the new order id.
                    sqlParameters.Add("@returnValue", 0, System.Data.DbType.Int32, ParameterDirection.Output);

                    // Runs inside the caller's transaction, so a later failure in SaveCore also
                    // removes this index row.
                    IDbContext.Execute("Gp_InsertOrderIndex", sqlParameters, IDbContext.Transaction, null,
                        CommandType.StoredProcedure);

                    returnval = sqlParameters.Get<int>("@returnValue");

                }
                catch (SqlException sqlex)
                {
                    this.Logger.Error(sqlex);
                    // Severity 16 errors raised by the procedure carry a user-facing message, so
                    // it is shown as is. Any other SQL error is replaced by the generic text.
                    if (sqlex.Class == 16 && !string.IsNullOrEmpty(sqlex.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建订单索引失败，请确认后重试！");
                    }
                }
                catch (Exception e)
                {
                    // Errors that are not SQL errors are logged and replaced by the generic
                    // creation message.
                    this.Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "系统创建订单索引失败，请确认后重试！");
                }

                // A negative procedure result aborts the save through BillHandleResultException,
                // which rolls back the whole transaction in the caller.
                if (returnval < 0)
                {
                    // The code is appended to the message. For example, a result of -3 gives the
                    // generic text followed by " -3".
                    BillHandleResultException.ThrowError(true, $"创建订单索引失败，请确认后重试！ {returnval}");
                }
                // The new id replaces -1 on the entity. BillDetailDTSave and every later step in
                // SaveCore key their rows on it, so index save must stay first.
                buyOrderBillEntity.BillNumberId = returnval;
                #endregion
            }
            else
            {
                //1.2.2
                int returnval = 0;
                #region 修改
                try
                {
                    var sqlParameters = new SqlDbParameters();
                    // The update targets the existing id. Unlike the insert, it sends the session
                    // employee as reviser and sends no Maker or BillStatus.
                    sqlParameters.Add("@BillNumberId", buyOrderBillEntity.BillNumberId);
                    sqlParameters.Add("@BID", buyOrderBillEntity.BID);
                    sqlParameters.Add("@EID", buyOrderBillEntity.EID);
                    sqlParameters.Add("@KID", buyOrderBillEntity.KID);
                    sqlParameters.Add("@BillDate", buyOrderBillEntity.BillDate);
                    sqlParameters.Add("@BillCode", buyOrderBillEntity.Billcode);
                    sqlParameters.Add("@BillType", (int)buyOrderBillEntity.BillType);
                    sqlParameters.Add("@TotalMoney", buyOrderBillEntity.TotalMoney);
                    sqlParameters.Add("@NTotalMoney", buyOrderBillEntity.NTotalMoney);
                    sqlParameters.Add("@TotalQty", buyOrderBillEntity.TotalQty);
                    sqlParameters.Add("@Period", buyOrderBillEntity.Period);
                    sqlParameters.Add("@Explain", buyOrderBillEntity.Explain);
                    // Same reach date rule as on insert.
                    sqlParameters.Add("@ReachDate",
                        (buyOrderBillEntity.ReachDate == "") ? null : buyOrderBillEntity.ReachDate);
                    sqlParameters.Add("@Comment", buyOrderBillEntity.Comment);
                    sqlParameters.Add("@Reviser", SessionManager.EID);
                    sqlParameters.Add("@Tax", buyOrderBillEntity.Tax);
                    sqlParameters.Add("@WayMode", buyOrderBillEntity.WayMode);
                    sqlParameters.Add("@WayBillCode", buyOrderBillEntity.WayBillCode);
                    sqlParameters.Add("@ArticlesNumber", buyOrderBillEntity.ArticlesNumber);
                    sqlParameters.Add("@PackWay", buyOrderBillEntity.PackWay);
                    sqlParameters.Add("@CarrierUnitID", buyOrderBillEntity.CarrierUnitID);
                    sqlParameters.Add("@DID", buyOrderBillEntity.DID);
                    sqlParameters.Add("@SID", buyOrderBillEntity.SID);
                    sqlParameters.Add("@Deposit", buyOrderBillEntity.Deposit);
                    sqlParameters.Add("@NDeposit", buyOrderBillEntity.NDeposit);
                    sqlParameters.Add("@CId", buyOrderBillEntity.CID);
                    sqlParameters.Add("@Rate", buyOrderBillEntity.Rate);
                    sqlParameters.Add("@DEALBID", buyOrderBillEntity.DealBID);
                    sqlParameters.Add("@Discount", buyOrderBillEntity.Discount);
                    sqlParameters.Add("@AID", buyOrderBillEntity.AID);
                    // Received totals come from the entity, so an update stores whatever in-money
                    // values the client sent back.
                    sqlParameters.Add("@TotalInMoney", buyOrderBillEntity.TotalinMoney);
                    sqlParameters.Add("@NTotalInMoney", buyOrderBillEntity.NTotalinMoney);
                    sqlParameters.Add("@IfMulAccount", buyOrderBillEntity.MultAType.Count > 1);
                    sqlParameters.Add("@PrePriceNum", buyOrderBillEntity.PrePriceNum);
                    sqlParameters.Add("@importtype", buyOrderBillEntity.ImportType);

                    sqlParameters.Add("@PreferenceMoney", buyOrderBillEntity.PreferenceMoney);
                    sqlParameters.Add("@NPreferenceMoney", buyOrderBillEntity.NPreferenceMoney);
                    // Same output contract as the insert, but here the value is only checked for a
                    // negative code. A successful update leaves BillNumberId unchanged.
                    sqlParameters.Add("@returnValue", 0, System.Data.DbType.Int32, ParameterDirection.Output);

                    IDbContext.Execute("Gp_UpdateOrderIndex", sqlParameters, IDbContext.Transaction, null,
                        CommandType.StoredProcedure);

                    returnval = sqlParameters.Get<int>("@returnValue");
                }
                catch (SqlException sqlex)
                {
                    // Same translation rule as the insert path, with a fallback text specific to
                    // updates.
                    this.Logger.Error(sqlex);
                    if (sqlex.Class == 16 && !string.IsNullOrEmpty(sqlex.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新订单索引失败，请确认后重试！");
                    }
                }
                catch (Exception e)
                {
                    this.Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "系统更新订单索引失败，请确认后重试！");
                }

                if (returnval < 0)
                {
                    // -6 and -7 get their own messages. Any other negative code falls through to
                    // the generic update failure.
                    BillHandleResultException.ThrowError(returnval == -6, $"该订单已被中止，请确认后重试！");
                    // The checks run in order, and the first whose condition holds ends the save
                    // with its message.
                    BillHandleResultException.ThrowError(returnval == -7,
                        $"这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新订单索引失败，请确认后重试！");
                }

                #endregion
            }
        }



        /// <summary>
        ///创建订单明细
        /// </summary>
        /// <returns></returns>
        private void BillDetailDTSave()
        {
            // Column names for the TbType_Order table-valued parameter. SQL Server maps DataTable
            // columns to a table type by position, so this order must match the column order of
            // the table type.
            string[] fieldArray =
        {
                "BillNumberID",
                "BillType",
                "BillDate",
                "ID",
                "PID",
                "KID",
                "SID",
                "UID",
                "Qty",
                "AllotQty",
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
                "ReachDate",
                "ReachQty",
                "ReachFloatQty",
                "ReachDiscountTotal",
                "ReachNDiscountTotal",
                "ReachTaxTotal",
                "ReachNTaxTotal",
                "ReferQty",
                "Remarks",
                "CargoID",
                "FromBillNumberID",
                "FromBillID",
                "FromBillType",
                "ItemID",
                "GoodsCostPrice",
                "GoodsCostOrder",
                "GoodsNumber",
                "ProduceDate",
                "ValidDate",
                "IsGift",
                "IsService",
                "IsStop",
                "IsGoodsBillRefer",
                "IsDone",
                "IsAllotDone",
                "PriceSource",
                "StopReason",
                "ShowOrder",
                "PriceDetailID",
                "PriceRuleID",
                "ReferCostPrice",
                "DelayType",
                "DelayDay",
                "DelayDate",
                "CanAlert",
                "IfPromotion",
                "BomType",
                "PBUsercodeID",
                "TotalFee",
                "NTotalFee",
                "PQType",
                "PQRatio"
            };
            // Columns added by name alone get the string type, so every value assigned below is
            // held in its string form.
            var dt = new DataTable();

            var detailsJoinDataTable = new DataTable();
            string[] headList = { "BillNumberID", "BillType" };
            foreach (string column in headList)
            {
                detailsJoinDataTable.Columns.Add(column);
            }
            foreach (string column in fieldArray)
            {
                dt.Columns.Add(column);
            }
            //采购查询是否需要质量管理
            string script = @"SELECT value from Sys_Userconfig WHERE ConfigName='allowbuyqc'";
            // No parameters are needed because the config name is fixed in the query text.
            var sqlParameters = new SqlDbParameters();
            // Read inside the save transaction. Only the first row is used.
            IHashObject row = IDbContext.SelectFirstRow(script, sqlParameters, IDbContext.Transaction);
            // Stays 0 when the config row is missing, which the PQ columns below treat as QC off.
            int allowtbuyqc = 0;
            if (row != null)
                allowtbuyqc = row.GetValue<int>("value");

            #region 传入后台部分
            // One row per detail line. An order with no lines sends an empty table to the
            // procedure.
            foreach (var item in buyOrderBillEntity.Details)
            {
                DataRow dr = detailsJoinDataTable.NewRow();
                dr["BillNumberID"] = buyOrderBillEntity.BillNumberId;
                dr["BillType"] = (int)buyOrderBillEntity.BillType;
                detailsJoinDataTable.Rows.Add(dr);
                // DateTime.Parse throws FormatException on an unparsable date. Because this runs
                // before the try below, such an error is not turned into the detail-save message.
                DateTime delaydate = string.IsNullOrEmpty(item.DelayDate)
                    ? DateTime.MinValue
                    : DateTime.Parse(item.DelayDate);
                // The row is filled field by field and added to the table only once it is
                // complete.
                DataRow dri = dt.NewRow();
                {
                    dri["BillNumberID"] = buyOrderBillEntity.BillNumberId;
                    dri["BillType"] = (int)buyOrderBillEntity.BillType;
                    dri["BillDate"] = buyOrderBillEntity.BillDate;
                    dri["ID"] = item.ID;
                    dri["PID"] = item.PID;
                    dri["KID"] = item.KID;
                    // SID and BillDate come from the header, so every line stores the same values.
                    dri["SID"] = buyOrderBillEntity.SID;
                    dri["UID"] = item.UID;
                    dri["Qty"] = item.Qty;
                    // AllotQty and IsAllotDone start at 0 on every save, whatever values the line
                    // carried.
                    dri["AllotQty"] = 0;
                    dri["Price"] = item.Price;
                    dri["NPrice"] = item.NPrice;
                    dri["Total"] = item.Total;
                    dri["NTotal"] = item.NTotal;
                    dri["Discount"] = item.Discount;
                    dri["DiscountPrice"] = item.DiscountPrice;
                    dri["NDiscountPrice"] = item.NDiscountPrice;
                    dri["DiscountTotal"] = item.DiscountTotal;
                    dri["NDiscountTotal"] = item.NDiscountTotal;
                    dri["Tax"] = item.Tax;
                    dri["TaxPrice"] = item.TaxPrice;
                    dri["NTaxPrice"] = item.NTaxPrice;
                    dri["TaxTotal"] = item.TaxTotal;
                    dri["NTaxTotal"] = item.NTaxTotal;
                    dri["TaxMoney"] = item.TaxMoney;
                    dri["NTaxMoney"] = item.NTaxMoney;
                    dri["MUID"] = item.MUID;
                    // 1 when the line's unit is the base unit, otherwise 0.
                    dri["IsBaseUnitID"] =item.MUID== item.UID?1:0;
                    dri["MQty"] = item.MQty;
                    dri["MUnitRate"] = item.MUnitRate;
                    dri["MUnitMsg"] = item.MUnitMsg;
                    dri["MPrice"] = item.MPrice;
                    dri["NMPrice"] = item.NMPrice;
                    dri["MDiscountPrice"] = item.MDiscountPrice;
                    dri["NMDiscountPrice"] = item.NMDiscountPrice;
                    dri["MTaxPrice"] = item.MTaxPrice;
                    dri["NMTaxPrice"] = item.NMTaxPrice;
                    dri["FloatUID"] = item.FloatUID;
                    dri["FloatUnitRate"] = item.FloatUnitRate;
                    dri["FloatUnitMsg"] = item.FloatUnitMsg;
                    dri["FloatQty"] = item.FloatQty;
                    // A missing or empty reach date becomes null. Otherwise it is stored as a short
                    // date string.
                    dri["ReachDate"] = string.IsNullOrEmpty(item.ReachDate) ? null : DateTime.Parse(item.ReachDate).ToShortDateString();
                    dri["ReachQty"] = item.ReachQty;
                    dri["ReachFloatQty"] = item.ReachFloatQty;
                    dri["ReachDiscountTotal"] = item.ReachDiscountTotal;
                    dri["ReachNDiscountTotal"] = item.ReachNDiscountTotal;
                    dri["ReachTaxTotal"] = item.ReachTaxTotal;
                    dri["ReachNTaxTotal"] = item.ReachNTaxTotal;
                    dri["ReferQty"] = item.ReferQty;
                    dri["Remarks"] = item.Remarks;
                    dri["CargoID"] = item.CargoID;
                    dri["FromBillNumberID"] = item.FromBillNumberID;
                    dri["FromBillID"] = item.FromBillID;
                    // The source type enum is stored as its int value.
                    dri["FromBillType"] = (int)item.FromBillType;
                    dri["ItemID"] = item.ItemID;
                    // The line price is used as cost only under costing method 3, or under method
                    // 4 for items that use method 3. Otherwise the cost is -1.
                    dri["GoodsCostPrice"] = (UserConfigSetting.Costing == 3 ||
                                             (UserConfigSetting.Costing == 4 && item.CostingMethod == 3))
                        ? item.DiscountPrice
                        : -1;
                    dri["GoodsCostOrder"] = item.GoodsCostOrder;
                    dri["GoodsNumber"] = item.GoodsNumber;
                    dri["ProduceDate"] = item.ProduceDate;
                    dri["ValidDate"] = item.ValidDate;
                    dri["IsGift"] = item.IsGift;
                    dri["IsService"] = item.IsService;
                    dri["IsStop"] = item.IsStop;
                    dri["IsGoodsBillRefer"] = item.IsGoodsBillRefer;
                    dri["IsAllotDone"] = 0;
                    dri["IsDone"] = item.IsDone;
                    dri["PriceSource"] = item.PriceSource;
                    dri["StopReason"] = item.StopReason;
                    // Keeps the client's row order.
                    dri["ShowOrder"] = item.__RowIndex;
                    dri["PriceRuleID"] = item.PriceRuleID;
                    dri["PriceDetailID"] = item.PriceDetailID;
                    dri["ReferCostPrice"] = item.ReferCostPrice;
                    // A DelayType 2 line whose reach date is later than its delay date has its
                    // delay cleared. DelayType and DelayDay become 0, DelayDate null and CanAlert
                    // false. For example, reach date the 5th and delay date the 3rd clears it. An
                    // empty DelayDate becomes DateTime.MinValue, so any reach date clears it.
                    dri["DelayType"] = (item.DelayType == 2 && !string.IsNullOrEmpty(item.ReachDate) && DateTime.Parse(item.ReachDate) > delaydate)
                        ? 0
                        : item.DelayType;
                    // Uses the same clearing condition as DelayType. A cleared line stores a
                    // DelayDay of 0.
                    dri["DelayDay"] = (item.DelayType == 2 && !string.IsNullOrEmpty(item.ReachDate) && DateTime.Parse(item.ReachDate) > delaydate)
                        ? 0
                        : item.DelayDay;
                    // An uncleared line keeps its DelayDate string as sent, and an empty string
                    // becomes null.
                    dri["DelayDate"] = (item.DelayType == 2 && !string.IsNullOrEmpty(item.ReachDate) && DateTime.Parse(item.ReachDate) > delaydate)
                        ? null
                        : (string.IsNullOrEmpty(item.DelayDate) ? null : item.DelayDate);
                    // CanAlert is true only when the delay is not cleared and the line's own
                    // CanAlert is true.
                    dri["CanAlert"] = !(item.DelayType == 2 && !string.IsNullOrEmpty(item.ReachDate) &&
                                        DateTime.Parse(item.ReachDate) > delaydate) && item.CanAlert;
                    // IfPromotion, BomType and both fee totals are always sent as 0.
                    dri["IfPromotion"] = 0;
                    dri["BomType"] = 0;
                    dri["PBUsercodeID"] = item.PBUsercodeID;
                    dri["TotalFee"] = 0;
                    dri["NTotalFee"] = 0;
                    // With buy QC off, or the config row absent, PQ type and ratio are forced to
                    // 0.
                    dri["PQType"] = allowtbuyqc == 0 ? 0 : item.PQType;
                    // Follows the same QC setting as PQType. For example, with allowbuyqc 1 a
                    // ratio of 50 is kept, and with 0 it becomes 0.
                    dri["PQRatio"] = allowtbuyqc == 0 ? 0 : item.PQRatio;

                    dt.Rows.Add(dri);
                }
            }

            #endregion
            try
            {
                //处理从销售请购单变化而来的销售订单
               var beforeSaleIDTable = GetDelBeforeFromSaleID(dt);
                // The same id, type and table are also passed to GetDelBeforeFromSaleID on the
                // line above, before this write.
                var saveParameters = new SqlDbParameters();
                saveParameters.Add("@billNumberId", buyOrderBillEntity.BillNumberId);
                saveParameters.Add("@billType", (int)buyOrderBillEntity.BillType);
                saveParameters.Add("@BillDate", buyOrderBillEntity.BillDate);
                saveParameters.Add("@details", dt, "TbType_Order");

                // Writes all detail rows in one call with the whole table, inside the save
                // transaction. The sale-order status update on the next line takes the table
                // captured before this write.
                IDbContext.Execute("Gp_UpdateOrderBillDT", saveParameters, IDbContext.Transaction, null,
                    CommandType.StoredProcedure);
                //处理销售订单的订单跟踪 与订单状态
                UpdateSaleOrderStatus(beforeSaleIDTable);
            }
            catch (SqlException sqlex)
            {
                this.Logger.Error(sqlex);
                // Same translation rule as the index save: severity 16 messages are shown, and
                // anything else gets the detail failure text.
                if (sqlex.Class == 16 && !string.IsNullOrEmpty(sqlex.Message))
                {
                    BillHandleResultException.ThrowError(true, sqlex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建订单明细失败，请确认后重试！");
                }
            }
            catch (Exception e)
            {
                // The exception id in the message lets the user's report be matched to the log.
                var exceptionId= this.Logger.Error(e);
                BillHandleResultException.ThrowError(true, "创建订单明细失败，请确认后重试！异常ID:"+exceptionId);
            }
          
        }
        /// <summary>
        /// Runs its query procedure in the save transaction with the new detail table and returns
        /// the result set as a DataTable. BillDetailDTSave only forwards that table to
        /// UpdateSaleOrderStatus.
        /// </summary>
        private DataTable GetDelBeforeFromSaleID(DataTable dt)
        {
            var sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@billNumberId", buyOrderBillEntity.BillNumberId);
            sqlParameters.Add("@billType", (int)buyOrderBillEntity.BillType);
            sqlParameters.Add("@details", dt, "TbType_Order");
            var beforedSaleIDTable = IDbContext.QueryDataTable("Web_QueryBuyOrderIDList_DelBefore", sqlParameters, IDbContext.Transaction, null,
                    CommandType.StoredProcedure);
            return beforedSaleIDTable;
        }
        /// <summary>
        /// Sends the table as the Tb_SaleOrderIDList table type. The columns of the result set from
        /// GetDelBeforeFromSaleID must therefore match that type by position.
        /// </summary>
        private void UpdateSaleOrderStatus(DataTable dt)
        {
            var sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@saleDetails", dt, "Tb_SaleOrderIDList");
            IDbContext.Execute("Gp_BuyOrderWithUpdateSaleOrderState", sqlParameters, IDbContext.Transaction, null,
                CommandType.StoredProcedure);
        }

        /// <summary>
        /// Called by SaveCore after the detail rows and the order state are written, with the type
        /// as int.
        /// </summary>
        private void BillDealOrderQTY(long billnumberid, int billtype)
        {
            // Ordered quantity is adjusted only with virtual stock on, always with the "+" effect.
            if (UserConfigSetting.isVirtualStock)
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@BillNumberID", billnumberid);
                sqlParameters.Add("@BillType", billtype);
                sqlParameters.Add("@EffectFlag", "+");
                IDbContext.Execute("GP_Deal_OrderQTY", sqlParameters, this.IDbContext.Transaction, null,
                    CommandType.StoredProcedure);
            }
        }



        /// <summary>
        /// 保存是否存在由XXX单生成的单据表识至请购单或采购询价
        /// </summary>
        private void WriteBuyRequestPlanState()
        {
            // Only lines whose source id, source bill and source type are all positive count as
            // referenced. An order with none skips both write-backs.
            if (buyOrderBillEntity.Details.Any(a => a.FromBillID > 0 && a.FromBillNumberID > 0 && (int)a.FromBillType > 0))
            {
                // The request service gets the shared context and the whole order, so its writes
                // join the save transaction.
                _ibuyRequestBillDomainService.WriteDetailPlanState(this.IDbContext, buyOrderBillEntity);
                // The price query service gets only the order id and type, with the shared
                // context.
                _iaskPriceBillDomainService.WriteBuyDataState(this.IDbContext, buyOrderBillEntity.BillNumberId, buyOrderBillEntity.BillType);

            }

        }

        /// <summary>
        /// 保存是否存在由XXX单生成至QC退货订单
        /// </summary>
        private void WriteBuyQCRejectState()
        {
            // Same reference test as the request write-back. An order whose lines all lack a
            // source skips the reject updates.
            if (buyOrderBillEntity.Details.Any(a => a.FromBillID > 0 && a.FromBillNumberID > 0 && (int)a.FromBillType > 0))
            {
                var head = new List<BuyQCRejectBillEntity>();
                var details = new List<BuyQCRejectBillDetailEntity>();

                // Lines are grouped by source bill, source type and source line. Two lines from
                // one reject line with Qty 3 and 5 write OrderReachQty 8. The value is set, not
                // added to what is stored.
                var groupDetail = buyOrderBillEntity.Details.GroupBy(s => new { FromBillNumberID = s.FromBillNumberID, FromBillType = s.FromBillType, FromBillID = s.FromBillID });

                foreach (var ss in groupDetail)
                {
                    // One detail update per group, keyed by source bill, source type and source
                    // line id. The quantities are the sums over the group.
                    details.Add(new BuyQCRejectBillDetailEntity
                    {
                        BillNumberID = ss.Key.FromBillNumberID,
                        BillType = ss.Key.FromBillType,
                        ID = ss.Key.FromBillID,
                        OrderReachQty = ss.Sum(a => a.Qty),
                        OrderReachFloatQty = ss.Sum(a => a.FloatQty),
                        IsBillRefer = true
                    }) ;
                    // The header entry carries only the key and the refer flag.
                    head.Add(new BuyQCRejectBillEntity
                    {
                        BillNumberID = ss.Key.FromBillNumberID,
                        BillType = ss.Key.FromBillType,
                        IsBillRefer = true
                    });
                }

                // The header list holds one entry per source line, so one reject bill can appear
                // several times. Each entry sets the same IsBillRefer value on the same bill.
                this.IDbContext.UpdateableRange(head, this.IDbContext.Transaction)
                    .UpdateColumns(a => new
                    {
                        IsBillRefer = a.IsBillRefer
                    })
                    .WhereColumns(a => new
                    {
                        BillNumberID = a.BillNumberID,
                        BillType = a.BillType
                    })
                    .Execute();


                // Line updates match on bill, type and line id, so each affected reject line is
                // overwritten with the totals this order now carries.
                this.IDbContext.UpdateableRange(details, this.IDbContext.Transaction)
                    .UpdateColumns(a => new
                    {
                        OrderReachQty = a.OrderReachQty,
                        OrderReachFloatQty = a.OrderReachFloatQty,
                        IsBillRefer = a.IsBillRefer
                    })
                    .WhereColumns(a => new
                    {
                        BillNumberID = a.BillNumberID,
                        BillType = a.BillType,
                        ID = a.ID
                    })
                    .Execute();
            }

        }

        /// <summary>
        /// 当前单据是否已经全部检测完成
        /// </summary>
        private void WriteOrderIndexIsQCDone()
        {
            // A line is QC-done when QCReachQty is non-zero and at least its Qty, and only PQType
            // 1 or 2 lines are checked. The header is done only when every such line is, so with 3
            // lines and 2 done it stays 0. With no such lines the left join gives NULL, which
            // becomes 0. IsQCBillRefer is 1 once any QC bill names this order.
            string sql
                    = @"
                
                UPDATE a
                SET IsQCDone=CASE WHEN  ISNULL(A.QCReachQty,0)<>0 AND ISNULL(A.QCReachQty,0)>=ISNULL(B.Qty,0) THEN 1 ELSE 0 END
                FROM Bill_OrderWriteBack a
                INNER JOIN Bill_OrderBill b
                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND a.BillID=b.ID
                WHERE a.BillNumberID=@intBillNumberID AND a.BillType=@intBillType
                AND b.PQType in (1,2) 


                UPDATE a
                SET IsQCDone = ISNULL(b.IsQCDone,0),IsQCBillRefer=CASE WHEN ISNULL(c.OrderBillNumberID,0)>0 THEN 1 ELSE 0 END
                FROM dbo.Bill_OrderIndex a 
                LEFT JOIN 
                (
	                SELECT a.BillNumberID,a.BillType,CASE WHEN COUNT(*) = SUM(ISNULL(b.IsQCDone,0)) THEN 1 ELSE 0 END IsQCDone
	                FROM Bill_OrderBill a 
	                LEFT JOIN Bill_OrderWriteBack b ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND b.BillID=a.ID 
	                WHERE a.BillNumberID=@intBillNumberID AND a.BillType=@intBillType
	                AND a.PQType in (1,2) 
	                GROUP BY a.BillNumberID,a.BillType
                ) b 
                ON a.BillNumberID = b.BillNumberID AND a.BillType = b.BillType
				LEFT JOIN
				(
					SELECT DISTINCT a.OrderBillNumberID,a.OrderBillType
					FROM Bill_BuyQCBill a
					WHERE a.OrderBillNumberID=@intBillNumberID AND a.OrderBillType=@intBillType
				) c
				ON a.BillNumberID=c.OrderBillNumberID AND a.Billtype=c.OrderBillType
                WHERE a.BillNumberID=@intBillNumberID AND a.BillType=@intBillType
            ";
            // The parameter names match the @int names used in the SQL text.
            var sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@intBillNumberID", buyOrderBillEntity.BillNumberId);
            sqlParameters.Add("@intBillType", (int)buyOrderBillEntity.BillType);
            // Both statements run as one batch inside the save transaction. The line flags must be
            // written first, because the header query aggregates them.
            IDbContext.Execute(sql, sqlParameters, IDbContext.Transaction);
        }

        /// <summary>
        /// 当前单据是否已经全部检测完成
        /// </summary>
        private void WriteOrderIndexIsPQDone()
        {
            // Both header flags are cleared first, so IsPQBillRefer ends as 1 only when write-back
            // rows exist after this save. The line and header done flags follow the same rule as
            // QC, using PQReachQty.
            string sql
                    = @"
                    --先都处理为0
                    UPDATE a
                    SET IsPQDone=0,IsPQBillRefer=0
                    FROM Bill_OrderIndex a
                    WHERE a.BillNumberID=@intBillNumberID AND a.BillType=@intBillType

                    UPDATE a
                    SET IsPQDone = CASE WHEN ISNULL(A.PQReachQty,0)<>0 AND ISNULL(A.PQReachQty,0)>=ISNULL(B.Qty,0) THEN 1 ELSE 0 END
                    FROM Bill_OrderWriteBack a
                    INNER JOIN Bill_OrderBill b
                    ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND a.BillID=b.ID
                    WHERE a.BillNumberID=@intBillNumberID AND a.BillType=@intBillType
                    AND b.PQType in (1,2) 


                  
                    UPDATE a
                    SET IsPQDone = ISNULL(b.IsPQDone,0)
                    FROM dbo.Bill_OrderIndex a 
                    LEFT JOIN 
                    (
	                    SELECT a.BillNumberID,a.BillType,CASE WHEN COUNT(*) = SUM(ISNULL(b.IsPQDone,0)) THEN 1 ELSE 0 END IsPQDone
	                    FROM Bill_OrderBill a 
	                    LEFT JOIN Bill_OrderWriteBack b ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType AND b.BillID=a.ID 
	                    WHERE a.BillNumberID=@intBillNumberID AND a.BillType=@intBillType
	                    AND a.PQType IN (1,2) 
	                    GROUP BY a.BillNumberID,a.BillType
                    ) b 
                    ON a.BillNumberID = b.BillNumberID AND a.BillType = b.BillType
                    WHERE a.BillNumberID=@intBillNumberID AND a.BillType=@intBillType

                    
                   
                    --处理IsPQBillRefer已完成
                    UPDATE a
                    SET IsPQBillRefer=1
                    FROM Bill_OrderIndex a
                    WHERE a.BillNumberID=@intBillNumberID AND a.BillType=@intBillType
                    AND EXISTS(
	                    SELECT b.BillNumberID
	                    FROM Bill_OrderWriteBack b
	                    WHERE b.BillNumberID=a.BillNumberID AND b.BillType=a.BillType
                    )
                    

                ";
            // Uses the same parameters as the QC update.
            var sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@intBillNumberID", buyOrderBillEntity.BillNumberId);
            sqlParameters.Add("@intBillType", (int)buyOrderBillEntity.BillType);
            // The header done flag is computed from the line flags set by the second statement, so
            // the statement order inside the batch matters.
            IDbContext.Execute(sql, sqlParameters, IDbContext.Transaction);
        }
        #endregion

        #region 相关单据生成
        /// <summary>
        /// 生成采购预付单或者采购付款单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public BillHandleResult GenerateDepositBill(long billnumberid, BillType billtype)
        {
            // Starts as WithError with no message. Each early return hands back this state, so an
            // order with no deposit, or with the setting off, yields WithError and an empty
            // message.
            BillHandleResult result = new BillHandleResult();
            result.Type = MsgType.WithError;
            string sqlmessage = "";
            int returnval = 0;
            string returnbillcode = "";
            object row = null;
            // This overwrites the shared IDbContext field. It must not run while a SaveCore
            // transaction on this instance is still open; Save calls it only after commit.
            using (var conn = IDbContext = DbContextFacotry.Create())
            {
                //Billtype IN (301) 取消原来作业判断条件，可新改变成是否超期订单
                string sql = "SELECT BillNumberID FROM dbo.Bill_OrderIndex WHERE BillNumberID=@BillNumberID And Deposit<>0 And NDeposit<>0 And ifaudit in (1,4)";
                // Only the id is matched here. The bill type argument is used for the branches
                // below.
                var parameter = new SqlDbParameters();
                parameter.Add("@BillNumberID", billnumberid);
                // Only the presence of a row matters. The order qualifies when Deposit and
                // NDeposit are both non-zero and the stored ifaudit is one of the two listed
                // values.
                row = IDbContext.QueryFirstOrDefault(sql, parameter, IDbContext.Transaction);
            }
            // Example: an order with Deposit 100 and NDeposit 0 returns here with the WithError
            // result.
            if (row == null)
                return result;

            // Orders need the auto-create setting on. Combin bills have no such switch here.
            if ((int)billtype == BillType.BUYORDER_VCHTYPE.ToInt() && !UserConfigSetting.AllowAutoCreatBuy) return result;

            // Buy orders choose between payment and prepayment bills, and combination orders
            // choose between gathering and pre-gathering bills.
            if ((int)billtype == BillType.BUYORDER_VCHTYPE.ToInt())
            {
                // Setting 0 makes a payment bill, otherwise a prepayment bill. A missing entry
                // permission returns a Warning with the reason.
                sqlmessage = UserConfigSetting.AllowAutoCreatBuyItem == 0 ? "付款单" : "预付款单";
                // The same setting picks the bill kind here and in Save's posting step, so the
                // generated bill and the posting branch stay matched.
                if (UserConfigSetting.AllowAutoCreatBuyItem == 0 && !LimitSetting.LIMIT_PAY_BILL)   //付款单
                {
                    result.Message = "\n因没有付款单录入权限，无法自动生单";
                    return result;
                }
                if (UserConfigSetting.AllowAutoCreatBuyItem != 0 && !LimitSetting.LIMIT_PREPAY_BILL) //预付款单
                {
                    result.Message = "\n因没有预付款单录入权限，无法自动生单！";
                    return result;
                }
            }
            else if ((int)billtype == BillType.COMBINATION_ORDERBILL_VCHTYPE.ToInt())
            {
                // Combination orders use their own setting and the gathering-bill permissions.
                sqlmessage = UserConfigSetting.AllowAutoCreatCombinItem == 0 ? "收款单" : "预收款单";
                if (UserConfigSetting.AllowAutoCreatCombinItem == 0 &&
                    !LimitSetting.LIMIT_GATHERING_BILL) //收款单
                {
                    result.Message = "\n因没有收款单录入权限，无法自动生单！";
                    return result;
                }
                if (UserConfigSetting.AllowAutoCreatCombinItem != 0 &&
                    !LimitSetting.LIMIT_PREGATHER_BILL) //预收款单
                {
                    result.Message = "\n因没有预收款单录入权限，无法自动生单！";
                    return result;
                }
            }
            // A fresh context with no transaction, so the procedure commits on its own.
            IDbContext = DbContextFacotry.Create();
            // IDbContext still refers to this context after the block disposes it. Any later use
            // of the field on this instance needs a new context.
            using (var conn = IDbContext)
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@nBillID", billnumberid);
                parameters.Add("@nBillType", (int)billtype);
                // Output parameters that receive the new bill's id and code.
                parameters.Add("@intReturnID", returnval, System.Data.DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strReturnBillCode", returnbillcode, System.Data.DbType.String, ParameterDirection.Output);
                // The session employee is recorded as the operator of the generated bill.
                parameters.Add("@OperatorID", SessionManager.EID);
                IDbContext.Execute("GP_OrderBill_CreateBill", parameters, IDbContext.Transaction, null,
                    CommandType.StoredProcedure);
                // Output values are read back by name without the @ prefix.
                returnbillcode = parameters.Get<string>("strReturnBillCode");
                // A value of 0 or below means no bill id was produced.
                returnval = parameters.Get<int>("intReturnID");
            }
            // Example: a return of 1234 gives WithOk, the returned code as Message and 1234 as
            // BillNumberid.
            if (returnval > 0)
            {
                result.Type = MsgType.WithOk;
                result.Message = returnbillcode;
                result.BillNumberid = returnval;
            }
            // -999 from the procedure is reported as Default with an empty message. The check in
            // Save then skips both the "linked bill" text and auto-posting for it.
            if (returnval == -999)
            {
                // Any other value of 0 or below keeps the initial WithError result with no
                // message.
                result.Type = MsgType.WithOk;
                result.Message = "";
                result.BillNumberid = returnval;
            }
            return result;
        }

        #region 自动生成付款单
        /// <summary>
        /// 根据订单自动生成付款单或者预付款单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        public BillHandleResult AutoPostPaymentBill(long billnumberid)
        {
            // Loads the draft payment bill for the given bill id on its own connection, outside
            // any order transaction.
            using (var conn = DbContextFacotry.Create())
            {
                // Built directly with the factory, not resolved from the container, unlike the
                // prepayment path.
                var domainservice = new PaymentBillDomainService(this.DbContextFacotry);
                //加载付款单
                var paybillInput = conn.Query<PaymentBillInput>("[Web_Stat_ArApBillIndexDraftQuery]", new
                {
                    BillNumberId = billnumberid
                }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                //付款单明细
                var detailInput = conn.Query<PaymentBillDetailInput>("[Web_Stat_PayBillDetailDraftQuery]", new
                {
                    BillNumberId = billnumberid
                }, commandType: CommandType.StoredProcedure).ToList();
                // The header, the lines and the two settled-total lists are all loaded with the
                // same bill id.
                paybillInput.Details = detailInput;
                //源单已结算验证
                var completetotalbillinput = conn.Query<CompleteTotalByBillInput>("[Web_Stat_CompleteTotalQuery]", new
                {
                    BillNumberId = billnumberid
                }, commandType: CommandType.StoredProcedure).ToList();
                paybillInput.billDetails = completetotalbillinput;
                //货品结算验证
                var completetotalgoodsinput = conn.Query<CompleteTotalByGoodsInput>(
                    "[Web_Stat_CompleteGoodsTotalQuery]", new
                    {
                        BillNumberId = billnumberid
                    }, commandType: CommandType.StoredProcedure).ToList();
                paybillInput.GoodsDetails = completetotalgoodsinput;
                #region  验证

                // The validators are resolved from the container on each call.
                var headValidator = Web.FrameWorks.IocInstance.Resolve<PaymentBillHeaderValidator>();
                var detailValidator = Web.FrameWorks.IocInstance.Resolve<PaymentBillDetailValidator>();
                var billDefineValidator = Web.FrameWorks.IocInstance.Resolve<BillDefineValidator>();

                // Maps the loaded input DTOs, including the detail and settled-total lists, onto
                // the entity types that Pass takes.
                var mapConfig = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<PaymentBillInput, PaymentBillEntity>();
                    configExpression.CreateMap<CompleteTotalByBillInput, CompleteTotalByBillEntity>();
                    configExpression.CreateMap<CompleteTotalByGoodsInput, CompleteTotalByGoodsEntity>();
                    configExpression.CreateMap<PaymentBillDetailInput, PaymentBillDetailEntity>();

                });
                var mapper = mapConfig.CreateMapper();
                // Mapped before validation. The header and detail validators check the input, and
                // the custom field validator checks the mapped entity.
                var paybillEntity = mapper.Map<PaymentBillEntity>(paybillInput);
                

                //不代表最终的是否草稿单，最终是否草稿单由pass 接口中决定
                paybillEntity.Draft = false;
                // Validators run on the input DTO. The first error is thrown as
                // BillHandleResultException, which Save turns into message text.
                var validationResults = headValidator.Validate(paybillInput);
                //验证不通过
                if (validationResults != null && validationResults.Any())
                {
                    // Only the first error message is reported, and the later validators do not
                    // run.
                    throw new BillHandleResultException(validationResults[0].ErrorMessage);
                }

                var detailValidationResult = detailValidator.Validate(paybillInput);
                //验证不通过
                if (detailValidationResult != null && detailValidationResult.Any())
                {
                    throw new BillHandleResultException(detailValidationResult[0].ErrorMessage);
                }

                var userDefineValidationResult = billDefineValidator.Validate(paybillEntity);
                //验证不通过
                if (userDefineValidationResult != null && userDefineValidationResult.Any())
                {
                    throw new BillHandleResultException(userDefineValidationResult[0].ErrorMessage);
                }

                #endregion 验证
                //标识为转单表识
                paybillInput.Draft = true;//付款单过账时，跳过保存，直接过账，避免出现死锁
                // Both skip flags are set on the mapped entity, which is the object passed to
                // Pass.
                paybillEntity.IfSkipAudit = true;
                paybillEntity.IfSkipSave = true;
                //不需要进行保存和审核直接进行过账
                return domainservice.Pass(paybillEntity);
            }
        }
        #endregion
        #region 自动生成预付单
        /// <summary>
        /// 根据订单自动生成预付单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        public BillResultOutput AutoPostPrePayBill(long billnumberid)
        {
            // Loads the draft prepayment bill on its own connection.
            using (var conn = DbContextFacotry.Create())
            {
                // Resolved from the container, unlike the payment path, which constructs its
                // service.
                var domainservice = Web.FrameWorks.IocInstance.Resolve<PreSettlePayBillAppService>();

                //加载付款单
                var paybillInput = conn.Query<PreSettlePayBillInput>("[Web_Stat_ArApBillIndexDraftQuery]", new
                {
                    BillNumberId = billnumberid
                }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                var detailInput = conn.Query<PreSettlePayBillInputDetail>("[Web_Stat_PreBillDetailDraftQuery]", new
                {
                    BillNumberId = billnumberid
                }, commandType: CommandType.StoredProcedure).ToList();
                // No settled-total lists are loaded here. The input DTO is validated and passed on
                // without mapping.
                paybillInput.Details = detailInput;
                //不需要审核
                paybillInput.IfSkipAudit = true;
                #region  验证

                var headValidator = Web.FrameWorks.IocInstance.Resolve<PreSettlePayBillHeaderValidator>();
                var detailValidator = Web.FrameWorks.IocInstance.Resolve<PreSettlePayBillDetailValidator>();
                var billDefineValidator = Web.FrameWorks.IocInstance.Resolve<BillDefineValidator>();

                //不代表最终的是否草稿单，最终是否草稿单由pass 接口中决定
                paybillInput.Draft = false;
                // All three validators take the same input object, and only the first error of
                // each is reported.
                var validationResults = headValidator.Validate(paybillInput);
                //验证不通过
                if (validationResults != null && validationResults.Any())
                {
                    throw new BillHandleResultException(validationResults[0].ErrorMessage);
                }

                var detailValidationResult = detailValidator.Validate(paybillInput);
                //验证不通过
                if (detailValidationResult != null && detailValidationResult.Any())
                {
                    throw new BillHandleResultException(detailValidationResult[0].ErrorMessage);
                }

                var userDefineValidationResult = billDefineValidator.Validate(paybillInput);
                //验证不通过
                if (userDefineValidationResult != null && userDefineValidationResult.Any())
                {
                    throw new BillHandleResultException(userDefineValidationResult[0].ErrorMessage);
                }

                #endregion 验证
                //标识为转单表识
                paybillInput.Draft = true;//付款单过账时，跳过保存，直接过账，避免出现死锁
                // The skip flags are set on the input itself, which is the object passed to Pass.
                paybillInput.IfSkipSave = true;
                //不需要进行保存和审核直接进行过账
                return domainservice.Pass(paybillInput);
            }
        }
        #endregion
        #endregion 相关单据生成
        #region 用于销售订单调拨单等生单时加载订单
        /// <summary>
        /// 查询订单用于生单，支持多单合并
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public OrdersQueryEntity LoadBill(OrderQueryInput input)
        {
            // Opens and disposes its own context, separate from any save.
            using (var db = DbContextFacotry.Create())
            {
                // Reads one order header with display names joined in. BillType comes from the
                // user-define row, so it is null when that row is missing.
                var sql = @"
                            SELECT
                                    boi.BID
                                    ,B.FullName AS BFullName
                                    ,boi.EID
                                    ,E.FullName AS EFullName
                                    ,boi.KID
                                    ,K.FullName AS KFullName
                                    ,boi.SID
                                    ,S.FullName AS SFullName
                                    ,boi.DealBID
                                    ,dealb.FullName AS DealBName
                                    ,boi.CID
                                    ,C.FullName AS CFullName
                                    ,boi.DID
                                    ,D.FullName AS DFullName
                                    ,boi.Comment
                                    ,boi.Explain
                                    ,boi.Rate
                                    ,boi.IsGoodsBillRefer
                                    ,boi.IsMoneyBillRefer
                                    ,boi.IsDone
                                    , boiud.BillType
                                    ,boi.vipid
                                    ,vc.VipCardCode as vipcardno
                                    ,vc. DiscountType as vipcardkl
                                    ,NPreferenceMoney 
                                    ,FeePayType
                                    ,Discount
                                    ,Tax
                                FROM dbo.Bill_OrderIndex boi
                                LEFT JOIN (
                                                SELECT vc.ID, vc.VipCardCode,vc.VipCardTypeID,vt.DiscountType
                                                FROM Bas_VipCard  vc INNER JOIN  Bas_VipCardType vt  ON vc.VipCardTypeID=vt.VipCardTypeID)  vc ON vc.id=boi.VIPID
                                LEFT JOIN dbo.Bas_BType B ON boi.BID = B.BID
                                LEFT JOIN dbo.Bas_BType_Assist g ON boi.BID = g.BID
                                LEFT JOIN dbo.Bas_Employee E ON boi.EID = E.EID
                                LEFT JOIN dbo.Bas_Stock K ON boi.KID = K.KID
                                LEFT JOIN dbo.Bas_SType S ON boi.SID = S.SID
                                LEFT JOIN dbo.Bas_BType dealb ON boi.DealBID = dealb.BID
                                LEFT JOIN dbo.Bas_Department D ON boi.DID = D.DID
                                LEFT JOIN dbo.Ac_Currency C ON boi.CID = C.CId
                                LEFT JOIN dbo.Bill_OrderIndex_UserDefine boiud ON boi.BillNumberId = boiud.BillNumberID AND boi.Billtype = boiud.BillType
                                WHERE boi.BillNumberId = @BillNumberId AND boi.Billtype = @OrderBillType";


                var parameters = new SqlDbParameters();
                parameters.Add("@billnumberid", input.BillNumberId);
                parameters.Add("@OrderBillType", input.OrderBillType);

                // Gives the first matching row or null. The next lines read its KId and DealBID,
                // so the id and type must name an existing order.
                var order = db.Query<OrdersQueryEntity>(sql, parameters).FirstOrDefault();

                // A positive KId or DealBId in the input overrides the order's own stock and
                // supplier for the detail query.
                var inputKid = input.KId > 0 ? input.KId : order.KId;
                // Example: input DealBId 0 with an order supplier of 7 queries the details for
                // supplier 7.
                var inputDEALBId = input.DealBId > 0 ? input.DealBId : order.DealBID;
                #region 从明细中查询支持按照单据编号查询
                // Details are loaded only when ids are given. With an empty Ids list the detail
                // query does not run.
                if (input.Ids.Count > 0)
                {
                    // The ids are passed to the procedure as one comma-joined string.
                    string ids = String.Join(",", input.Ids);
                    #region 表身查询
                    var detailParameters = new SqlDbParameters();
                    detailParameters.Add("@OrderBillType", input.OrderBillType);
                    detailParameters.Add("@billtype", input.BillType);
                    detailParameters.Add("@ids", ids);
                    detailParameters.Add("@kid", inputKid);
                    detailParameters.Add("@dealBId", inputDEALBId);
                    detailParameters.Add("@OperatorID", SessionManager.EID);
                    // The procedure also receives the chosen stock, the chosen deal supplier and
                    // the session employee.
                    var details = db.Query<OrdersQueryDetailsEntity>("Gp_LoadUpBill_OrderBillDetails", detailParameters, commandType: CommandType.StoredProcedure).ToList();
                    foreach (var item in details)
                    {
                        // Lines whose supplier differs from the target supplier get that
                        // supplier's product code. It is filled only when exactly one row matches;
                        // zero or several matches clear all five fields.
                        if (item.BID != inputDEALBId)
                        {
                            string sqlt = @"select _id,pbusercode,pbfullname,pbtype,pbstandard from dbo.Bas_PType_PBUsercode where bid = @bid and pid = @pid ";
                            SqlDbParameters pt=new SqlDbParameters();
                            pt.Add("@bid", inputDEALBId);
                            pt.Add("@pid", item.PID);

                            // One query per line whose supplier differs from the target, run on
                            // the same connection.
                            IHashObjectList row = db.Select(sqlt,pt);
                            if (row .Count== 1)
                            {
                                item.PBUsercode = row[0].GetValue<string>("pbusercode");
                                item.PBFullname = row[0].GetValue<string>("pbfullname");
                                item.PBType = row[0].GetValue<string>("pbtype");
                                item.PBStandard = row[0].GetValue<string>("pbstandard");
                                item.PBUsercodeID = row[0].GetValue<int>("_id");
                            }
                            else
                            {
                                item.PBUsercode = "";
                                item.PBFullname = "";
                                item.PBType = "";
                                item.PBStandard = "";
                                item.PBUsercodeID = 0;
                            }
                        }
                    }

                    // The adjusted details replace the order's detail list.
                    order.Details = details;
                    #endregion 表身查询
                }
                #endregion 从明细中查询支持按照单据编号查询
                return order;
            }
        }
        #endregion
        #region 单据明细日志

        /// <summary>
        /// 记录用户的操作行为，进行审计跟踪
        /// </summary>
        /// <returns></returns>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <param name="BillCode"></param>
        /// <param name="BillDate"></param>
        /// <param name="type"></param>
        /// <param name="draft"></param>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, int dealbid, int bid, int eid, int did, decimal ntotalmoney, BillOperationType type, bool draft)
        {
            // A separate context from the container's factory wraps the call. The caller's context
            // is not passed in.
            using (var conn = Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //未开启该日志时，直接返回。
                var action = Web.FrameWorks.IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
                // Nothing is logged unless the logger action resolves and reports this log as
                // enabled.
                if ((action != null) && action.IsWrite("BillOperationLogExecute"))
                {
                    // Fields are gathered into a hash with lower-case keys. operateeid is the
                    // session employee, while eid is the order's employee.
                    var form = new HashObject();
                    form.Add("billnumberid", BillNumberID);
                    form.Add("billtype", BillType);
                    form.Add("billcode", BillCode);
                    form.Add("billdate", BillDate);
                    form.Add("dealbid", dealbid);
                    form.Add("bid", bid);
                    form.Add("eid", eid);
                    form.Add("did", did);
                    form.Add("ntotalmoney", ntotalmoney);
                    form.Add("operationtype", type);
                    form.Add("operateeid", SessionManager.EID);
                    form.Add("draft", draft);
                    //查询并设置IP,用于记录操作的终端IP
                    form.Add("ip",GetIP());

                    // Written only when the check above passes.
                    LogWrite.BillOperation(form);

                }
            }
        }

        private string GetIP()
        {
            // Outside a web request there is no address to read, so an empty string is logged.
            if (System.Web.HttpContext.Current == null)
                return String.Empty;
            var request = System.Web.HttpContext.Current.Request;
            if (request == null)
                return String.Empty;
            // The address comes from the forwarded header first, then REMOTE_ADDR, then
            // UserHostAddress. Only a single dotted IPv4 address is kept. A comma list or an IPv6
            // value is logged as 127.0.0.1.
            string result = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(result))
            {
                result = request.ServerVariables["REMOTE_ADDR"];
            }

            if (string.IsNullOrEmpty(result))
            {
                result = request.UserHostAddress;
            }

            // Requires four dot-separated octets, each from 0 to 255. A value with an octet above
            // 255 fails and is replaced.
            string rx = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(result) && System.Text.RegularExpressions.Regex.IsMatch(result, rx))
            {
                return result;
            }
            return "127.0.0.1";
        }

        #endregion
        #region 导入单据
        
        private void BeforSaveHandle()
        {
            // Called by SaveCore before validation. The delete service gets the shared context, so
            // its request and price adjustments join the save transaction, and the bill id is cast
            // to int for it.
            var deleService = new BillDeleteService();
            int returnval = 0;
            string sqlmessage = string.Empty;

            // The sqlmessage and returnval outputs are not read after this call.
            deleService.RequestAndPriceHandle(this.buyOrderBillEntity.BillType, (int)this.buyOrderBillEntity.BillNumberId,
                this.buyOrderBillEntity.Billcode, this.IDbContext, ref sqlmessage, ref returnval);

            //当单据删除的时候，保存客户待定价记录档案数据
            if (this.buyOrderBillEntity.BillNumberId > 0)
            {
                // Only an existing order has stored lines to deduct, so a new order with id -1
                // skips this. Each line goes with its id, product, price, quantity and discount
                // total, plus the header's deal supplier, and the last argument is false.
                var service = new BtypeRecordAppService();
                service.BtypeRecordByPidDeduction(this.buyOrderBillEntity.BillNumberId, this.buyOrderBillEntity.BillType, this.buyOrderBillEntity.BillDate,
                    this.buyOrderBillEntity.Details.Select(a => new BtypeRemenberByPidDto
                    {
                        BillID = a.ID,
                        DealBID = this.buyOrderBillEntity.DealBID,
                        DiscountMoney = a.DiscountTotal,
                        PID = a.PID,
                        Price = a.Price,
                        Qty = a.Qty
                    }).ToList(), false);
            }
        }
        /// <summary>
        /// 生成订单
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillBatchHandleResult GenBill(IDbContext db, IList<BuyOrderBillEntity> entity)
        {
            // A null list is rejected before the caller's context is touched.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // The using disposes the caller's context at the end, so db must not be used after
            // GenBill returns.
            using (var conn = IDbContext = db)
            {
                try
                {
                    // The transaction is started only when the caller has not started one. Commit
                    // and rollback run on whichever transaction is open, including a caller's.
                    if (!IDbContext.HasBeginTransaction())
                        IDbContext.BeginTransaction();
                    try
                    {
                        IList<long> billnumberids = new List<long>();
                        IList<string> billcodes = new List<string>();
                        // Unlike BatchGenerateSave, custom fields are not copied from source
                        // bills, and the log type is always BatchGenBill.
                        foreach (BuyOrderBillEntity item in entity)
                        {
                            buyOrderBillEntity = item;
                            // Each order runs the full save sequence in the shared transaction.
                            this.SaveCore();

                            billnumberids.Add(buyOrderBillEntity.BillNumberId);
                            billcodes.Add($"【{item.Billcode}】");
                            // Runs per order, before the next order replaces the shared entity.
                            UpdateBillAuditState(buyOrderBillEntity);
                            this.RecordBillOperationLog(buyOrderBillEntity.BillNumberId, (int)buyOrderBillEntity.BillType, item.Billcode,
                                item.BillDate, buyOrderBillEntity.DealBID, buyOrderBillEntity.BID, buyOrderBillEntity.EID, buyOrderBillEntity.DID,
                                buyOrderBillEntity.NTotalMoney, BillOperationType.BatchGenBill, true);

                        }
                        if (IDbContext.HasBeginTransaction())
                            IDbContext.Commit();
                        // Codes are returned in 【】 brackets, as in BatchGenerateSave.
                        return new BillBatchHandleResult
                        {
                            BillNumberid = billnumberids,
                            Message = "",
                            State = BillHandleState.Success,
                            MetaData = billcodes
                        };
                    }
                    catch (BillHandleResultException bre)
                    {
                        if (IDbContext.HasBeginTransaction())
                            IDbContext.Rollback();
                        return new BillBatchHandleResult
                        {
                            BillNumberid = new List<long>(),
                            Message = bre.HandleResult.Message,
                            State = BillHandleState.Error
                        };
                    }
                    catch (Exception e)
                    {
                        if (IDbContext.HasBeginTransaction())
                            IDbContext.Rollback();
                        // An unexpected error becomes a plain result message and is not rethrown.
                        return new BillBatchHandleResult
                        {
                            BillNumberid = new List<long>(),
                            Message = e.Message,
                            State = BillHandleState.Error
                        };
                    }
                }
                finally
                {
                    conn?.Dispose();
                }
            }
        }
        /// <summary>
        /// 批量导入单据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResultInfo ImportBill(IDbContext dbContext,BuyOrderBillEntity entity)
        {
            // A transaction is always ensured here, because import requires one whatever the
            // caller passed in.
            this.IDbContext = dbContext;
            // EXCEL批量导入时 必须要有事务，但业务数据传递了数据库上下文实例过来，无法判断没有事物，所以 这里无条件的开启了事物
            if (!dbContext.HasBeginTransaction())
                dbContext.BeginTransaction();
            // Filled by Success or Error below, and returned in both cases.
            ResultInfo result = new ResultInfo();
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            try
            {
                // This marks the order as imported. The value reaches both index procedures as
                // @importtype.
                entity.ImportType = -989;
                buyOrderBillEntity = entity;
                // Only BillHandleResultException is caught below. Any other exception propagates
                // to the caller, which owns the context.
                SaveCore();
                // Uses the overload that takes the context explicitly.
                UpdateBillAuditState(dbContext, entity);
                this.RecordBillOperationLog(buyOrderBillEntity.BillNumberId, (int)buyOrderBillEntity.BillType, entity.Billcode,
                    entity.BillDate, buyOrderBillEntity.DealBID, buyOrderBillEntity.BID, buyOrderBillEntity.EID, buyOrderBillEntity.DID,
                    buyOrderBillEntity.NTotalMoney, BillOperationType.BillImport, true);
                // Success is recorded before the commit, with an empty message.
                result.Success("");
                if (dbContext.HasBeginTransaction())
                    dbContext.Commit();
                return result;
            }
            catch (BillHandleResultException bre)
            {
                //错误信息可能是单据编号重复信息，需要返回一个更佳明确的提醒
                string returnMsg = bre.HandleResult.Message;
                // The duplicate-code prompt asks whether to generate a new number, which an import
                // cannot answer. So it is replaced by a plain failure message.
                if (returnMsg.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    // Example: a duplicate-code message containing the prompt becomes the fixed
                    // duplicate failure text. Any other message is passed through unchanged.
                    returnMsg = "单据编号重复，导入失败！";
                }
                if (dbContext.HasBeginTransaction())
                    dbContext.Rollback();
                result.Error(returnMsg);
                return result;
            }
        }

        /// <summary>
        /// 更新单据的审核状态
        /// </summary>
        public void UpdateBillAuditState(IDbContext dbContext, BuyOrderBillEntity entity)
        {
            // Same procedure and arguments as the other overload.
            var parameters = new SqlDbParameters();
            parameters.Add("@BillNumberId", entity.BillNumberId);
            parameters.Add("@BillType", (int)entity.BillType);
            parameters.Add("@DID", entity.DID);
            parameters.Add("@TableName", "Bill_OrderIndex");
            // Executes on the IDbContext field with the transaction of the passed context.
            // ImportBill sets the field to that same context first, so both refer to one
            // connection.
            IDbContext.Execute("GP_BillAuditCheck", parameters, dbContext.Transaction,
                commandType: CommandType.StoredProcedure);
        }
        #endregion
        
        #region 保存后处理
        //2018年8月28日 修改采购订单保存后更稳定主表是否停止的字段值（根据明细上是否也有是否停止字段表头调整成有一行明细为停止则这个数据运送更稳定为停止）
        private void AfterSaveHandle()
        {
            // Reads the current id and type, so it must run after the detail rows are written.
            var sqlParameters = new SqlDbParameters();
            // IsStop is 1 only when every line is stopped. With no lines SUM is NULL, the
            // comparison is unknown and the result is 0.
            string sqlStatement = @"update dbo.Bill_OrderIndex set 
                                IsStop=(select case when count(*)=sum(case when IsStop=1 then 1 else 0 end) then 1 else 0 end from dbo.Bill_OrderBill where billnumberid=@BillNumberID and billtype=@BillType)  
                                where billnumberid=@BillNumberID and billtype=@BillType;";
            sqlParameters.Add("@BillNumberID", buyOrderBillEntity.BillNumberId);
            sqlParameters.Add("@BillType", buyOrderBillEntity.BillType);
            // Example: three lines with two stopped gives 0, and all three stopped gives 1.
            IDbContext.Execute(sqlStatement, sqlParameters, IDbContext.Transaction);
        }

        /// <summary>
        /// 将原单据上的自定义项值复制到新的单据的自定义项上面
        /// </summary>
        private void BatchGenerateCopyUserDefine()
        {
            // The index copy takes the header's FromBillNumberID and FromBillType. The detail copy
            // maps each source line to the new line that references it. The three split lists
            // filter independently, so a row matches any combination of the listed ids, types and
            // bill numbers.
            string sql = string.Format(@"insert into {0} 
                       select @billnumberid as BillNumberID,@billtype as BillType,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from {1} where billnumberid=@frombillnumberid and billtype=@frombilltype;

                       insert into {2} 
                       select @billnumberid as BillNumberID,@billtype as BillType,c.ID,0,UD1,UD2,UD3,UD4,UD5,UD6,UD7,UD8,UD9,UD10,UD11,UD12,UD13,UD14,UD15,UD16,UD17,UD18,UD19,UD20,UD21,UD22,UD23,UD24,UD25,UD26,UD27,UD28,UD29,UD30,UD31,UD32,UD33,UD34,UD35,UD36,UD37,UD38,UD39,UD40,UD41,UD42,UD43,UD44,UD45,UD46,UD47,UD48,UD49,UD50 
                       from {3} a
                       inner join {4} b on a.Billnumberid=b.billnumberid and a.billtype=b.billtype and a.id=b.id
                       inner join (select * from {5} where billnumberid=@billnumberid and billtype=@billtype) c on c.frombillnumberid=b.billnumberid and c.frombilltype=b.billtype and c.frombillid=b.id
                       where a.id in (select a from dbo.f_split(@frombillids,',')) and a.billtype in (select a from dbo.f_split(@frombilltypes,',')) and a.billnumberid in (select a from dbo.f_split(@frombillnumberids,','));",
                         BillTypeOfTable.GetUserdefineIndexTable(this.buyOrderBillEntity.BillType),
                         BillTypeOfTable.GetUserdefineIndexTable(this.buyOrderBillEntity.FromBillType),
                         BillTypeOfTable.GetUserDefineDetailTable(this.buyOrderBillEntity.BillType),
                         BillTypeOfTable.GetUserDefineDetailTable(this.buyOrderBillEntity.FromBillType),
                         BillTypeOfTable.GetDetailTable(this.buyOrderBillEntity.FromBillType),
                         BillTypeOfTable.GetDetailTable(this.buyOrderBillEntity.BillType)
                );
            IDbContext.Execute(sql, new
            {
                billnumberid = this.buyOrderBillEntity.BillNumberId,
                billtype = this.buyOrderBillEntity.BillType.ToInt(),
                frombillnumberid = this.buyOrderBillEntity.FromBillNumberID,
                frombilltype = this.buyOrderBillEntity.FromBillType.ToInt(),
                frombillids = string.Join(",", this.buyOrderBillEntity.Details.Select(a => a.FromBillID)),
                frombillnumberids = string.Join(",", this.buyOrderBillEntity.Details.Select(a => a.FromBillNumberID)),
                frombilltypes = string.Join(",", this.buyOrderBillEntity.Details.Select(a => a.FromBillType.ToInt())),
            }, this.IDbContext.Transaction);
        }
        #endregion
    }
}
