/*
 * Saves, loads and post-processes sale order bills in the ERP database. Save checks the stored
 * audit state on one connection and refuses bills under review or already approved. It then runs
 * SaveCore inside a transaction on a second connection, and after the commit runs audit
 * verification, which may mark the bill as needing audit. SaveCore validates, writes the order
 * index, bulk-writes the detail rows, and then handles attachments, accounts, virtual-stock
 * quantities, custom columns, the code seed and promotion prices, in that order. The DbContext,
 * saleOrderBillEntity, BaseUtil and Validator properties are instance state shared by these steps,
 * so one instance must not run two saves at once.
 */
using AutoMapper;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.DevExpress.Extensions;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain
{
    /// <summary>
    /// Registered as a transient dependency. Save and ImportBill replace all the per-save state on
    /// each call, and the other public methods open their own connections.
    /// </summary>
    public class SaleOrderBillDomainService : ISaleOrderBillDomainService, ITransientDependency
    {
        /// <summary>
        /// The connection that SaveCore and its helpers write through. Save, ImportBill and
        /// GenerateDepositBill assign it before use. Each helper passes its Transaction to every
        /// command so that all writes join the transaction the caller opened.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill currently being saved. OrderIndexSave writes the database-assigned BillNumberId
        /// back into it, so the detail rows, attachments and audit mapping that follow all see the
        /// real id instead of -1.
        /// </summary>
        protected SaleOrder_SaveBillEntity saleOrderBillEntity { get; set; }
        /// <summary>
        /// Creates a fresh ERP connection. Each public method opens its own connection through it
        /// and disposes it with a using block.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt at the start of every SaveCore over the current DbContext, so it always writes
        /// through the connection of the save in progress.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Rebuilt per save with the current connection and bill. SaveCore uses it before the
        /// writes and, outside imports, again after them.
        /// </summary>
        protected ISaleOrderBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Defaults to the container's shared log. Failures in Save and the index, detail and SQL
        /// steps are written here before they are rethrown or converted.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Used only by LoadBill(long) to fill MultAType; the save path goes through
        /// BaseUtil.SaveMultAtype instead.
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// Only the factory and the multiple-account service are injected. The base service and
        /// validator need a live connection, so SaveCore builds them itself.
        /// </summary>
        public SaleOrderBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// Reads the stored IsGoodsBillRefer flag for this bill id and type, and returns true only
        /// when the stored value is exactly 1.
        /// </summary>
        private bool getIsGoodsBillrefer(DbContext conn, SaleOrder_SaveBillEntity entity)
        {
            var sql = @"SELECT IsGoodsBillRefer  FROM Bill_OrderIndex where BillNumberId=@billnumberid  AND Billtype=@billtype";
            var param = new SqlDbParameters();
            param.Add("@billnumberid", entity.BillNumberId);
            param.Add("@billtype", entity.BillType);
            return conn.ExecuteSingle<int>(0, sql, param) == 1 ? true : false;
        }

        /// <summary>
        /// Returns an error result for bills that are approved, under review, or referenced while
        /// an audit configuration applies. Returns the HandleResult of any
        /// BillHandleResultException raised during the save. Otherwise the returned result depends
        /// on the audit verification that runs after the commit.
        /// </summary>
        public BillHandleResult Save(SaleOrder_SaveBillEntity entity)
        {
            // Rejects a missing bill before any state is touched. Note that this throws
            // NullReferenceException rather than ArgumentNullException.
            if (entity == null) { throw new NullReferenceException(nameof(entity)); }
            this.saleOrderBillEntity = entity;

            // This value from the client is overwritten a few lines later by the stored flag, so
            // the database always decides whether the bill counts as referenced.
            var isGoodsBillRefer = this.saleOrderBillEntity.IsGoodsBillRefer;
            // Default for new bills, because the status query below is skipped when the id is
            // negative.
            var auditstatus = IfAuditStatus.初始态;


            // Resolved once and used twice: for the status check before the save and for Verify
            // and UpdateBillIfAudit after the commit.
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // Read-only pre-checks on a short-lived connection, closed before the write
            // transaction starts so that no transaction stays open while the audit providers are
            // queried.
            using (DbContext db = this.DbContextFacotry.Create(ConnectionType.ERP库))
            {
                isGoodsBillRefer = getIsGoodsBillrefer(db, entity);
                var queryParams = new QueryBillStatusDto { BillnumberID = this.saleOrderBillEntity.BillNumberId, BillType = this.saleOrderBillEntity.BillType };
                // A new bill arrives with id -1 and has no stored status, so it keeps the initial
                // state.
                if (this.saleOrderBillEntity.BillNumberId >= 0)
                {
                    auditstatus = auditingProvider.QueryBillStatus(db, queryParams);

                }
                // The stored status is copied onto the bill so that the save and the audit mapping
                // work with the database's value rather than the client's.
                this.saleOrderBillEntity.IfAudit = auditstatus;
                // An approved bill cannot be saved again. The method returns before any write and
                // before the second connection opens.
                if (auditstatus == IfAuditStatus.匹配审核方案)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = saleOrderBillEntity.BillNumberId,
                        Type = MsgType.error,
                        Message = $"编号为：{saleOrderBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                    };
                }
                // A bill that is submitted or resubmitted for review is locked the same way.
                if (auditstatus == IfAuditStatus.提交审核 || auditstatus == IfAuditStatus.再次提交审核)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = saleOrderBillEntity.BillNumberId,
                        Type = MsgType.error,
                        Message = $"编号为：{saleOrderBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
                // Both cases reset the bill to the initial state. For example, an unreferenced
                // bill stored with 下次需要审核 is saved as if it were a fresh draft and gets verified
                // again after the commit.
                if (auditstatus == IfAuditStatus.不需审核 || (!isGoodsBillRefer && auditstatus == IfAuditStatus.下次需要审核))
                {
                    this.saleOrderBillEntity.IfAudit = IfAuditStatus.初始态;
                }

                // A referenced bill waiting for its next audit may only be saved when no audit
                // configuration matches its bill type and DID. In that case it keeps 下次需要审核
                // instead of being reset.
                if (isGoodsBillRefer && (auditstatus == IfAuditStatus.下次需要审核))
                {
                    var auditingProvider1 = IocInstance.Resolve<IAuditingProvider>();
                    var auditingReason = auditingProvider1.QueryBillReasonsList(new AuditingConfiguationParams { BillType = this.saleOrderBillEntity.BillType, DID = this.saleOrderBillEntity.DID });
                    // A null result or an AuditingID of 0 or less means that no configuration
                    // matched, so the save continues.
                    if (auditingReason?.AuditingID > 0)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = saleOrderBillEntity.BillNumberId,
                            Type = MsgType.error,
                            Message = $"编号为：{saleOrderBillEntity.BillCode}的单据已经被引用且存在审核条件，不允许保存！"
                        };
                    }

                    this.saleOrderBillEntity.IfAudit = IfAuditStatus.下次需要审核;
                }
            }
            // Assigned to the DbContext property rather than a local variable, because every
            // SaveCore helper reads this.DbContext. The using block disposes it once the commit or
            // rollback finishes.
            using (DbContext = this.DbContextFacotry.Create(ConnectionType.ERP库))
            {
                try
                {
                    // Every write in SaveCore shares this one transaction, so a failure in any
                    // step rolls back the index, the details and all the side tables together.
                    DbContext.BeginTransaction();

                    SaveCore();

                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Helpers report business errors by throwing this exception through
                    // ThrowError. It is turned into a normal result after the rollback, so the
                    // caller sees a message instead of an exception.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged, rolled back and rethrown to the caller. This
                    // includes a date string in a detail row that fails to parse.
                    this.Logger.Error(ex);
                    DbContext.Rollback();
                    throw ex;
                }
            }

            var msg = $"编号为：{saleOrderBillEntity.BillCode}的单据保存成功！";

            // Builds an AutoMapper configuration on every call and maps the bill and its detail
            // lines to the audit parameter types by matching property names. The mapping uses the
            // saved id and the IfAudit value set above.
            var reasonParams = new Mapper(new MapperConfiguration(configExpression =>
            {
                //将单据转化为审核单据参数类
                configExpression.CreateMap<SaleOrder_SaveBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<SaleOrderBillDetailEntity, AuditingReasonDetailsParams>();
            })).Map<AuditingReasonParams>(this.saleOrderBillEntity);

            // Verification runs after the commit. The bill stays saved whatever the result, which
            // is why the outcome below says it succeeded while reporting a verification error.
            var verifyResults = auditingProvider.Verify(reasonParams);
            // If verification itself failed, the result reports a successful save together with
            // the verification message, and State SuccessCloseWindow tells the caller the window
            // may close.
            if (verifyResults.Result(AuditingResult.执行异常))
            {
                return new BillHandleResult
                {
                    BillNumberid = saleOrderBillEntity.BillNumberId,
                    State = BillHandleState.SuccessCloseWindow,
                    Type = MsgType.error,
                    Message = msg + $"\n审核结果:{verifyResults.Msg}"
                };
            }
            // When review should continue, the caller gets a confirm-type result with the
            // verification message in MetaData and the save message in Message.
            if (verifyResults.Result(AuditingResult.继续审核))
            {
                return new BillHandleResult
                {
                    BillNumberid = saleOrderBillEntity.BillNumberId,
                    State = BillHandleState.CloseWindow,
                    Type = MsgType.confirm,
                    MetaData = verifyResults.Msg,
                    Message = msg
                };
            }
            // When the bill passes or matches an audit scheme, the stored bill and the in-memory
            // entity are both marked 下次需要審核 on a new connection outside the committed transaction.
            if (verifyResults.Result(AuditingResult.通过审核) || verifyResults.Result(AuditingResult.匹配审核方案))
            {
                using (DbContext db = this.DbContextFacotry.Create(ConnectionType.ERP库))
                {
                    var param = new BillAuditUpdateDto { BillnumberID = saleOrderBillEntity.BillNumberId, BillType = saleOrderBillEntity.BillType, UpdateStatus = IfAuditStatus.下次需要审核 };
                    auditingProvider.UpdateBillIfAudit(db, param);
                }
                this.saleOrderBillEntity.IfAudit = IfAuditStatus.下次需要审核;
            }



            // Reached when verification returns none of the checked outcomes, or after the bill
            // was marked for its next audit.
            return new BillHandleResult
            {
                BillNumberid = saleOrderBillEntity.BillNumberId,
                Type = MsgType.success,
                Message = msg
            };

        }

        /// <summary>
        /// Loads an order header with display names joined from the base tables. Detail rows are
        /// added only when the caller lists ids.
        /// </summary>
        public OrdersQueryEntity LoadBill(OrderQueryInput input)
        {
            using (DbContext db = this.DbContextFacotry.Create(ConnectionType.ERP库))
            {
                var sql = $@"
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

                var param = new SqlDbParameters();
                param.Add("@billnumberid", input.BillNumberId);
                param.Add("@OrderBillType", input.OrderBillType);
                // FirstOrDefault yields null when no order matches this id and type.
                var result = db.Query<OrdersQueryEntity>(sql, param).FirstOrDefault();
                // Caller values win when positive, otherwise the stored ones are used. For
                // example, input.KId 0 with a stored KId of 12 sends 12 to the procedure.
                var kid = input.KId > 0 ? input.KId : result.KId;
                var dealbid = input.DealBId > 0 ? input.DealBId : result.DealBID;

                // With no ids the header is returned without Details.
                if (input.Ids.Count <= 0)
                {
                    return result;
                }

                // The procedure receives the ids as one comma-separated string. For example, ids 3
                // and 7 become "3,7".
                var ids = string.Join(",", input.Ids);
                var param1 = new SqlDbParameters();
                param1.Add("@OrderBillType", input.OrderBillType);
                param1.Add("@billtype", input.BillType);
                param1.Add("@ids", ids);
                param1.Add("@kid", kid);
                param1.Add("@dealBId", dealbid);
                // The current session's employee id is passed as the operator.
                param1.Add("@OperatorID", SessionManager.EID);

                var detailsresult = db.Query<OrdersQueryDetailsEntity>("Gp_LoadUpBill_OrderBillDetails", param1, null, true, null, CommandType.StoredProcedure).ToList();

                result.Details = detailsresult;
                return result;
            }
        }

        /// <summary>
        /// Loads a stored sale order with its account lines and details. The bill type is fixed to
        /// SALEORDER_VCHTYPE whatever the stored bill holds.
        /// </summary>
        public SaleOrder_LoadBillOutputEntity LoadBill(long billNumberID)
        {
            var result = new SaleOrder_LoadBillOutputEntity();
            using (DbContext db = this.DbContextFacotry.Create(ConnectionType.ERP库))
            {
                var result1 = db.Query<SaleOrder_LoadBillOutputEntity>("Web_GetOrderIndex", new { billNumberID = billNumberID, billType = BillType.SALEORDER_VCHTYPE }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                // A missing bill raises MessageException instead of returning an empty result.
                if (result1 == null)
                {
                    throw new MessageException("单据不存在");
                }
                // The stored boolean is sent as 1 or 0 together with the bill's account, id and
                // type.
                var multAccountParam = new MultipleAccountQueryParams { AId = result1.AID, BillnumberId = result1.BillNumberID, BillType = (int)result1.BillType, IfMulAccount = result1.IfMulAccount ? 1 : 0 };
                result1.MultAType = this.multAccountAsBillService.GetAtypeDetails(db, multAccountParam);
                result = result1;

                // LoadBillDetails opens its own second connection while this one is still open.
                result.Details = this.LoadBillDetails(billNumberID);
            }
            return result;
        }

        /// <summary>
        /// Returns all detail rows from the Web_GetOrderbill procedure for this id, with the bill
        /// type fixed to SALEORDER_VCHTYPE.
        /// </summary>
        public List<SaleOrder_LoadBillOutputDetailEntity> LoadBillDetails(long billNumberID)
        {
            using (DbContext db = this.DbContextFacotry.Create(ConnectionType.ERP库))
            {
                return db.Query<SaleOrder_LoadBillOutputDetailEntity>("Web_GetOrderbill", new { billNumberID = billNumberID, billType = BillType.SALEORDER_VCHTYPE }, null, true, null, CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Saves an imported bill through the caller's context and transaction. Nothing here
        /// begins, commits or rolls back, so the caller owns the transaction and must discard it
        /// when this returns an error.
        /// </summary>
        public ResultInfo ImportBill(IDbContext dbContext, SaleOrder_SaveBillEntity entity)
        {
            var res = new ResultInfo();
            // The interface is cast to the concrete DbContext because SaveCore's helpers read this
            // property. Any other IDbContext implementation throws InvalidCastException here.
            DbContext = (DbContext)dbContext;
            // The context is assigned before this null check, so it stays set even when the bill
            // is missing.
            if (entity == null) { throw new NullReferenceException(nameof(entity)); }
            try
            {
                // Passed to the index procedures as @importtype on both insert and update.
                entity.ImportType = -989;
                this.saleOrderBillEntity = entity;

                this.SaveCore();

                // Runs the audit check only after SaveCore, when BillNumberId holds the assigned
                // id.
                UpdateBillAuditState(dbContext, entity);

                // Logged as an import with the draft flag set, using the id and totals from the
                // saved bill.
                this.RecordBillOperationLog(this.saleOrderBillEntity.BillNumberId, (int)this.saleOrderBillEntity.BillType, entity.BillCode, entity.BillDate, this.saleOrderBillEntity.DealBID, this.saleOrderBillEntity.BID, this.saleOrderBillEntity.EID, this.saleOrderBillEntity.DID, this.saleOrderBillEntity.NTotalMoney, BillOperationType.导入, true);
                res.Success("");
                return res;
            }
            catch (BillHandleResultException ex)
            {
                var err = ex.HandleResult.Message;
                // The duplicate-code message that asks whether to generate a new code is replaced
                // with a fixed message saying the code is duplicated and the import failed.
                if (err.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    err = "单据编号重复，导入失败！";
                }
                res.Error(err);
                return res;
            }
        }

        /// <summary>
        /// Runs GP_BillAuditCheck against Bill_OrderIndex for this bill's id, type and DID.
        /// </summary>
        public void UpdateBillAuditState(IDbContext dbContext, SaleOrder_SaveBillEntity entity)
        {
            var param = new SqlDbParameters();
            param.Add("@BillNumberId", entity.BillNumberId);
            param.Add("@BillType", (int)entity.BillType);
            param.Add("@DID", entity.DID);
            param.Add("@TableName", "Bill_OrderIndex");//更新Bill_BillIndex或者Bill_OrderIndex
            // Executes on this.DbContext but enlists the transaction of the context passed in. The
            // two are the same object when called from ImportBill.
            this.DbContext.Execute("GP_BillAuditCheck", param, dbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Order matters here. Validation runs before any write, and OrderIndexSave runs before the
        /// detail rows and side tables because it sets BillNumberId for new bills. Each step throws
        /// on failure, and the caller's transaction undoes the earlier steps.
        /// </summary>
        private void SaveCore()
        {
            this.BaseUtil = new BaseDomainService(DbContext);
            this.Validator = new SaleOrderBillDomainValidator(DbContext, this.saleOrderBillEntity);
            this.Validator.ProcessValidation();

            this.OrderIndexSave();
            this.BillDetailDTSave();
            this.BaseUtil.SaveAnnex(this.saleOrderBillEntity.BillType, this.saleOrderBillEntity.FileIDList, this.saleOrderBillEntity.BillNumberId);
            this.BaseUtil.SaveMultAtype(this.saleOrderBillEntity.MultAType, this.saleOrderBillEntity.BillNumberId, this.saleOrderBillEntity.BillType);


            // Updates the ordered quantities only when virtual stock is enabled. This runs after
            // the details are stored, so the procedure can read them.
            this.BillDealOrderQTY(this.saleOrderBillEntity.BillNumberId, (int)this.saleOrderBillEntity.BillType);
            this.BaseUtil.CustomColumnsSave(this.saleOrderBillEntity.BillNumberId, (int)this.saleOrderBillEntity.BillType, this.saleOrderBillEntity.UserDefineIndex, this.saleOrderBillEntity.UserDefineDetail);
            // The code seed is saved only when the bill-code creation setting is "0" or "2".
            if (UserConfigSetting.BillCodeCreateTime == "0" || UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(this.saleOrderBillEntity.BillNumberId, this.saleOrderBillEntity.BillDate, this.saleOrderBillEntity.BillType, this.saleOrderBillEntity.BillCode);
            }

            this.BaseUtil.DealPromotePrice((int)this.saleOrderBillEntity.BillType, this.saleOrderBillEntity.BillNumberId, this.saleOrderBillEntity.BillDate, this.saleOrderBillEntity.BID, this.saleOrderBillEntity.DealBID, this.saleOrderBillEntity.KID, this.saleOrderBillEntity.CID, this.saleOrderBillEntity.SID, this.saleOrderBillEntity.EID);
            // The virtual-stock check after saving is skipped when IsImport is 1.
            if (this.saleOrderBillEntity.IsImport != 1)
            {
                this.Validator.ValidateVirtualStockAfterSave();
            }
        }

        /// <summary>
        /// An id of -1 inserts a new index row and takes the id from the procedure's output. Any
        /// other id updates the existing row.
        /// </summary>
        private void OrderIndexSave()
        {
            if (this.saleOrderBillEntity.BillNumberId == -1)//新增
            {
                int returnValue = 0;
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BID", this.saleOrderBillEntity.BID);
                    param.Add("@EID", this.saleOrderBillEntity.EID);
                    param.Add("@KID", this.saleOrderBillEntity.KID);
                    param.Add("@BillDate", this.saleOrderBillEntity.BillDate);
                    param.Add("@BillCode", this.saleOrderBillEntity.BillCode);
                    param.Add("@BillType", (int)this.saleOrderBillEntity.BillType);
                    param.Add("@TotalMoney", this.saleOrderBillEntity.TotalMoney);
                    param.Add("@NTotalMoney", this.saleOrderBillEntity.NTotalMoney);
                    param.Add("@TotalQty", this.saleOrderBillEntity.TotalQty);
                    param.Add("@Period", this.saleOrderBillEntity.Period);
                    param.Add("@Explain", this.saleOrderBillEntity.Explain);
                    // An empty ReachDate is sent as null. A null value passes through unchanged.
                    param.Add("@ReachDate", this.saleOrderBillEntity.ReachDate == "" ? null : this.saleOrderBillEntity.ReachDate);
                    param.Add("@Comment", this.saleOrderBillEntity.Comment);
                    param.Add("@Maker", this.saleOrderBillEntity.Maker);
                    param.Add("@Tax", this.saleOrderBillEntity.Tax);
                    // New orders start with BillStatus 0 and zero received money. The update
                    // branch sends the bill's own received totals instead.
                    param.Add("@BillStatus", 0);
                    param.Add("@WayMode", this.saleOrderBillEntity.WayMode);
                    param.Add("@WayBillCode", this.saleOrderBillEntity.WayBillCode);
                    param.Add("@ArticlesNumber", this.saleOrderBillEntity.ArticlesNumber);
                    param.Add("@PackWay", this.saleOrderBillEntity.PackWay);
                    param.Add("@CarrierUnitID", this.saleOrderBillEntity.CarrierUnitID);
                    param.Add("@DID", this.saleOrderBillEntity.DID);
                    param.Add("@SID", this.saleOrderBillEntity.SID);
                    param.Add("@Deposit", this.saleOrderBillEntity.Deposit);
                    param.Add("@NDeposit", this.saleOrderBillEntity.NDeposit);
                    param.Add("@CId", this.saleOrderBillEntity.CID);
                    param.Add("@Rate", this.saleOrderBillEntity.Rate);
                    param.Add("@DEALBID", this.saleOrderBillEntity.DealBID);
                    param.Add("@Discount", this.saleOrderBillEntity.Discount);
                    param.Add("@AID", this.saleOrderBillEntity.AID);
                    param.Add("@TotalInMoney", 0);
                    param.Add("@NTotalInMoney", 0);
                    param.Add("@VipCardID", this.saleOrderBillEntity.VipId);
                    // The bill is flagged as multi-account only when it has more than one account
                    // line, so one line counts as single-account.
                    param.Add("@IfMulAccount", this.saleOrderBillEntity.MultAType.Count > 1);
                    param.Add("@PrePriceNum", this.saleOrderBillEntity.PrePriceNum);
                    param.Add("@importtype", this.saleOrderBillEntity.ImportType);
                    // The procedure reports the new id, or a negative failure code, through this
                    // output parameter.
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.DbContext.Execute("Gp_InsertOrderIndex", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = param.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, $"{ex.Message}");
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, $"系统创建订单索引失败，请确认后重试！");
                    }

                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, $"系统创建订单索引失败，请确认后重试！");
                }

                // A negative code means the insert failed. The code is appended to the message.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建订单索引失败，请确认后重试！ {returnValue}");
                }

                // The assigned id is written back so that the detail rows and later steps use it.
                this.saleOrderBillEntity.BillNumberId = returnValue;
            }
            else//更新
            {
                int returnValue = 0;
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BillNumberId", this.saleOrderBillEntity.BillNumberId);
                    param.Add("@BID", this.saleOrderBillEntity.BID);
                    param.Add("@EID", this.saleOrderBillEntity.EID);
                    param.Add("@KID", this.saleOrderBillEntity.KID);
                    param.Add("@BillDate", this.saleOrderBillEntity.BillDate);
                    param.Add("@BillCode", this.saleOrderBillEntity.BillCode);
                    param.Add("@BillType", (int)this.saleOrderBillEntity.BillType);
                    param.Add("@TotalMoney", this.saleOrderBillEntity.TotalMoney);
                    param.Add("@NTotalMoney", this.saleOrderBillEntity.NTotalMoney);
                    param.Add("@TotalQty", this.saleOrderBillEntity.TotalQty);
                    param.Add("@Period", this.saleOrderBillEntity.Period);
                    param.Add("@Explain", this.saleOrderBillEntity.Explain);
                    param.Add("@ReachDate", this.saleOrderBillEntity.ReachDate == "" ? null : this.saleOrderBillEntity.ReachDate);
                    param.Add("@Comment", this.saleOrderBillEntity.Comment);
                    // Updates record the session's employee as reviser instead of sending the
                    // bill's Maker.
                    param.Add("@Reviser", SessionManager.EID);
                    param.Add("@Tax", this.saleOrderBillEntity.Tax);
                    param.Add("@WayMode", this.saleOrderBillEntity.WayMode);
                    param.Add("@WayBillCode", this.saleOrderBillEntity.WayBillCode);
                    param.Add("@ArticlesNumber", this.saleOrderBillEntity.ArticlesNumber);
                    param.Add("@PackWay", this.saleOrderBillEntity.PackWay);
                    param.Add("@CarrierUnitID", this.saleOrderBillEntity.CarrierUnitID);
                    param.Add("@DID", this.saleOrderBillEntity.DID);
                    param.Add("@SID", this.saleOrderBillEntity.SID);
                    param.Add("@Deposit", this.saleOrderBillEntity.Deposit);
                    param.Add("@NDeposit", this.saleOrderBillEntity.NDeposit);
                    param.Add("@CId", this.saleOrderBillEntity.CID);
                    param.Add("@Rate", this.saleOrderBillEntity.Rate);
                    param.Add("@DEALBID", this.saleOrderBillEntity.DealBID);
                    param.Add("@Discount", this.saleOrderBillEntity.Discount);
                    param.Add("@AID", this.saleOrderBillEntity.AID);
                    param.Add("@TotalInMoney", this.saleOrderBillEntity.TotalInMoney);
                    param.Add("@NTotalInMoney", this.saleOrderBillEntity.NTotalInMoney);
                    param.Add("@IfMulAccount", this.saleOrderBillEntity.MultAType.Count > 1);
                    param.Add("@VipCardID", this.saleOrderBillEntity.VipId);
                    param.Add("@importtype", this.saleOrderBillEntity.ImportType);
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.DbContext.Execute("Gp_UpdateOrderIndex", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = param.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, $"{ex.Message}");
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, $"系统更新订单索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, $"系统更新订单索引失败，请确认后重试！");
                }

                // ThrowError throws only when its first argument is true. So -6 and -7 get their
                // own messages, and any other negative code falls through to the generic one with
                // the code attached.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -6, $"该订单已被中止，请确认后重试！ {{0}}");
                    BillHandleResultException.ThrowError(returnValue == -7, $"这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新订单索引失败，请确认后重试！ {returnValue}");
                }
            }

        }
        /// <summary>
        /// Copies every detail line into a DataTable and sends all of them in one call to
        /// Gp_UpdateOrderBillDT as a table parameter.
        /// </summary>
        private void BillDetailDTSave()
        {
            var columnsName = new string[] {
                "BillNumberID","BillType","BillDate","ID","PID","KID","SID","UID","Qty","AllotQty","Price","NPrice","Total","NTotal","Discount","DiscountPrice","NDiscountPrice","DiscountTotal",
                "NDiscountTotal","Tax","TaxPrice","NTaxPrice","TaxTotal","NTaxTotal","TaxMoney","NTaxMoney","MUID","IsBaseUnitID","MQty","MUnitRate","MUnitMsg","MPrice","NMPrice","MDiscountPrice","NMDiscountPrice",
                "MTaxPrice","NMTaxPrice","FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty","ReachDate","ReachQty","ReachFloatQty","ReachDiscountTotal","ReachNDiscountTotal","ReachTaxTotal","ReachNTaxTotal",
                "ReferQty","Remarks","CargoID","FromBillNumberID","FromBillID","FromBillType","RequestBillNumberID","RequestBillID","AskBillNumberID","AskBillID","ItemID","GoodsCostPrice","GoodsCostOrder",
                "GoodsNumber","ProduceDate","ValidDate","IsGift","IsService","IsStop","IsGoodsBillRefer","IsDone","IsAllotDone","PriceSource","StopReason","ShowOrder","PriceDetailID","PriceRuleID","ReferCostPrice","DelayType","DelayDay","DelayDate","CanAlert","IfPromotion","BomType"

            };



            // ShowOrder numbers the lines from 1 in list order, so the stored order follows the
            // client's list.
            int showOrder = 1;  // 显示顺序
            // Columns added by name alone have the string type, so each value below is stored as
            // its string form.
            DataTable dtCopy = new DataTable();
            foreach (var item in columnsName)
            {
                dtCopy.Columns.Add(item);
            }


            foreach (var item in this.saleOrderBillEntity.Details)                   // 循环明细项
            {
                // An empty DelayDate becomes DateTime.MinValue, so any given reach date counts as
                // later. This parse happens outside the try block, so a bad date escapes to the
                // caller's handler instead of becoming a business error.
                DateTime delayDate = string.IsNullOrEmpty(item.DelayDate) ? DateTime.MinValue : DateTime.Parse(item.DelayDate);
                var row = dtCopy.NewRow();
                row["BillNumberID"] = this.saleOrderBillEntity.BillNumberId;
                row["BillType"] = (int)this.saleOrderBillEntity.BillType;
                row["BillDate"] = this.saleOrderBillEntity.BillDate;
                row["ID"] = item.ID;
                row["PID"] = item.PID;
                row["KID"] = item.KID;
                row["SID"] = this.saleOrderBillEntity.SID;
                row["UID"] = item.UID;
                row["Qty"] = item.Qty;
                row["AllotQty"] = item.AllotQty;
                row["Price"] = item.Price;
                row["NPrice"] = item.NPrice;
                row["Total"] = item.Total;
                row["NTotal"] = item.NTotal;
                row["Discount"] = item.Discount; ;
                row["DiscountPrice"] = item.DiscountPrice;
                row["NDiscountPrice"] = item.NDiscountPrice;
                row["DiscountTotal"] = item.DiscountTotal;
                row["NDiscountTotal"] = item.NDiscountTotal;
                row["Tax"] = item.Tax;
                row["TaxPrice"] = item.TaxPrice;
                row["NTaxPrice"] = item.NTaxPrice;
                row["TaxTotal"] = item.TaxTotal;
                row["NTaxTotal"] = item.NTaxTotal;
                row["TaxMoney"] = item.TaxMoney;
                row["NTaxMoney"] = item.NTaxMoney;
                row["MUID"] = item.MUID;
                // Set to 1 when the line's MUID equals its UID, and 0 otherwise.
                row["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                row["MQty"] = item.MQty;
                row["MUnitRate"] = item.MUnitRate;
                row["MUnitMsg"] = item.MUnitMsg;
                row["MPrice"] = item.MPrice;
                row["NMPrice"] = item.NMPrice;
                row["MDiscountPrice"] = item.MDiscountPrice;
                row["NMDiscountPrice"] = item.NMDiscountPrice;
                row["MTaxPrice"] = item.MTaxPrice;
                row["NMTaxPrice"] = item.NMTaxPrice;
                // A null FloatUID is stored as 0.
                row["FloatUID"] = item.FloatUID == null ? 0 : item.FloatUID;
                row["FloatUnitRate"] = item.FloatUnitRate;
                row["FloatUnitMsg"] = item.FloatUnitMsg;
                row["FloatQty"] = item.FloatQty;
                // An empty reach date is stored as null. Otherwise it is parsed and rewritten as a
                // short date string in the current culture.
                row["ReachDate"] = item.ReachDate == "" ? null : DateTime.Parse(item.ReachDate).ToShortDateString();
                row["ReachQty"] = item.ReachQty;
                row["ReachFloatQty"] = item.ReachFloatQty;
                row["ReachDiscountTotal"] = item.ReachDiscountTotal;
                row["ReachNDiscountTotal"] = item.ReachNDiscountTotal;
                row["ReachTaxTotal"] = item.ReachTaxTotal;
                row["ReachNTaxTotal"] = item.ReachNTaxTotal;
                row["ReferQty"] = item.ReferQty;
                row["Remarks"] = item.Remarks;
                row["CargoID"] = item.CargoID;
                row["FromBillNumberID"] = item.FromBillNumberID;
                row["FromBillID"] = item.FromBillID;
                row["FromBillType"] = (int)item.FromBillType;
                row["RequestBillNumberID"] = item.RequestBillNumberID;
                row["RequestBillID"] = item.RequestBillID;
                row["AskBillNumberID"] = item.AskBillNumberID;
                row["AskBillID"] = item.AskBillID;
                row["ItemID"] = item.ItemID;
                // A cost price is kept only when Costing is 3, or when Costing is 4 and the line's
                // CostingMethod is 3. Every other case stores -1.
                row["GoodsCostPrice"] = UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && item.CostingMethod == 3) ? item.GoodsCostPrice : -1;//串号成本问题
                row["GoodsCostOrder"] = item.GoodsCostOrder;
                row["GoodsNumber"] = item.GoodsNumber;
                row["ProduceDate"] = item.ProduceDate;
                row["ValidDate"] = item.ValidDate;
                row["IsGift"] = item.IsGift;
                row["IsService"] = item.IsService;
                row["IsStop"] = item.IsStop;
                row["IsGoodsBillRefer"] = item.IsGoodsBillRefer;
                row["IsDone"] = item.IsDone;
                row["IsAllotDone"] = item.IsAllotDone;
                row["PriceSource"] = item.PriceSource;
                row["StopReason"] = item.StopReason;
                row["ShowOrder"] = showOrder++;
                row["PriceRuleID"] = item.PriceRuleID;
                row["PriceDetailID"] = item.PriceDetailID;
                row["ReferCostPrice"] = item.ReferCostPrice;
                // For DelayType 2, a reach date after the delay date clears the delay. Example:
                // delay date on day 5 and reach date on day 10 give DelayType 0, DelayDay 0, a
                // null DelayDate and CanAlert false. With an empty DelayDate this applies whenever a reach date is given.
                row["DelayType"] = (item.DelayType == 2 && !string.IsNullOrEmpty(item.ReachDate) && DateTime.Parse(item.ReachDate) > delayDate) ? 0 : item.DelayType;
                // The same condition is repeated for DelayDay, DelayDate and CanAlert, so the four
                // delay columns must change together.
                row["DelayDay"] = (item.DelayType == 2 && !string.IsNullOrEmpty(item.ReachDate) && DateTime.Parse(item.ReachDate) > delayDate) ? 0 : item.DelayDay;
                // When no delay clearing applies, an empty DelayDate is still stored as null
                // rather than as an empty string.
                row["DelayDate"] = (item.DelayType == 2 && !string.IsNullOrEmpty(item.ReachDate) && DateTime.Parse(item.ReachDate) > delayDate) ? null : (string.IsNullOrEmpty(item.DelayDate) ? null : item.DelayDate);
                row["CanAlert"] = (item.DelayType == 2 && !string.IsNullOrEmpty(item.ReachDate) && DateTime.Parse(item.ReachDate) > delayDate) ? false : item.CanAlert;
                row["IfPromotion"] = item.IfPromotion;
                row["BomType"] = item.BomType;
                dtCopy.Rows.Add(row);
            }

            // Only the procedure call is guarded. Its SQL errors follow the same severity-16 rule
            // as the index writes.
            try
            {
                var param = new SqlDbParameters();
                param.Add("@billNumberId", this.saleOrderBillEntity.BillNumberId);
                param.Add("@billType", (int)this.saleOrderBillEntity.BillType);
                param.Add("@BillDate", this.saleOrderBillEntity.BillDate);
                param.Add("@details", dtCopy);
                this.DbContext.Execute("Gp_UpdateOrderBillDT", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                this.Logger.Error(ex);
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, $"{ex.Message}");
                }
                else
                {
                    BillHandleResultException.ThrowError(true, $"创建订单明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, $"创建订单明细失败，请确认后重试！");
            }
        }
        /// <summary>
        /// Applies this bill's ordered quantities with effect flag "+" inside the save transaction,
        /// and only when virtual stock is enabled.
        /// </summary>
        private void BillDealOrderQTY(long billnumberid, int billtype)
        {
            if (UserConfigSetting.isVirtualStock)  // 如果启用虚仓，则需调用
            {
                var param = new SqlDbParameters();
                param.Add("@BillNumberID", billnumberid);
                param.Add("@BillType", billtype);
                param.Add("@EffectFlag", "+");
                this.DbContext.Execute("GP_Deal_OrderQTY", param, this.DbContext.Transaction, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Creates a deposit bill from an order. The result starts as an error with no message, and
        /// every early return hands it back unchanged, with a message only when a permission is
        /// missing.
        /// </summary>
        public BillHandleResult GenerateDepositBill(long billnumberid, BillType billtype)
        {
            BillHandleResult result = new BillHandleResult();
            result.Type = MsgType.error;
            int creatrid = 0;
            string billCode = "";
            object dep;
            // The order qualifies only when it has a nonzero Deposit and its IfAudit is 1 or 4.
            // This check runs on its own short connection.
            using (DbContext = this.DbContextFacotry.Create(ConnectionType.ERP库))
            {
                var sqlDep = @"SELECT BillNumberID FROM dbo.Bill_OrderIndex WHERE BillNumberID=@billnumberid And Deposit<>0 AND IfAudit IN(1,4) ";
                var paramDep = new SqlDbParameters();
                paramDep.Add("@billnumberid", billnumberid);
                dep = DbContext.QueryFirstOrDefault(sqlDep, paramDep);
            }
            if (dep == null) { return result; }

            // Each bill type can be turned off by its own setting. Other bill types skip these
            // settings and the permission checks that follow.
            if ((int)billtype == (int)BillType.组合销售单 && !UserConfigSetting.AllowAutoCreatCombin) { return result; }
            if ((int)billtype == (int)BillType.SALEORDER_VCHTYPE && !UserConfigSetting.AllowAutoCreatSale) { return result; }
            if ((int)billtype == (int)BillType.SALEORDER_VCHTYPE)
            {
                // For sale orders, an item setting of 0 requires the gathering-bill permission,
                // and any other value requires the pre-gathering permission.
                if (UserConfigSetting.AllowAutoCreatSaleItem == 0 && !Config.LimitSetting.LIMIT_GATHERING_BILL)
                {
                    result.Message = "\n因没有收款单录入权限，无法自动生单！";
                    return result;
                }
                if (UserConfigSetting.AllowAutoCreatSaleItem != 0 && !Config.LimitSetting.LIMIT_PREGATHER_BILL)
                {
                    result.Message = "\n因没有预收款单录入权限，无法自动生单！";
                    return result;
                }
            }
            // Combination sale bills follow the same rule with their own item setting.
            if ((int)billtype == (int)BillType.组合销售单)
            {
                if (UserConfigSetting.AllowAutoCreatCombinItem == 0 && !Config.LimitSetting.LIMIT_GATHERING_BILL)
                {
                    result.Message = "\n因没有收款单录入权限，无法自动生单！";
                    return result;
                }
                if (UserConfigSetting.AllowAutoCreatCombinItem != 0 && !Config.LimitSetting.LIMIT_PREGATHER_BILL)
                {
                    result.Message = "\n因没有预收款单录入权限，无法自动生单！";
                    return result;
                }
            }

            // This DbContext is a new connection, and no transaction is begun on it here.
            using (DbContext = this.DbContextFacotry.Create(ConnectionType.ERP库))
            {
                //GP_OrderBill_CreateBill（订单生成定金单）
                var param = new SqlDbParameters();
                param.Add("@nBillID", billnumberid);
                param.Add("@intReturnID", creatrid, DbType.Int32, ParameterDirection.Output);
                param.Add("@strReturnBillCode", "", DbType.String, ParameterDirection.Output);
                param.Add("@OperatorID", SessionManager.EID);
                DbContext.Execute("GP_OrderBill_CreateBill", param, DbContext.Transaction, null, CommandType.StoredProcedure);//在事务上下文中执行指定的命令
                // The procedure returns the new bill's code and id through its two output
                // parameters.
                billCode = param.Get<string>("strReturnBillCode");
                creatrid = param.Get<int>("intReturnID");
            }

            // A positive id is a success, and the new code becomes the message.
            if (creatrid > 0)
            {
                result.Type = MsgType.success;
                result.Message = billCode;
                result.BillNumberid = Convert.ToInt32(creatrid);
            }
            // -999 is also treated as success, with an empty message. Any other non-positive id
            // keeps the error result.
            if (creatrid == -999)
            {
                result.Type = MsgType.success;
                result.Message = "";
                result.BillNumberid = Convert.ToInt32(creatrid);
            }
            return result;
        }

        /// <summary>
        /// Returns the code and id of the first order index with a detail line whose
        /// FromBillNumberID is this bill. The result comes from SelectFirstRow, so only one match
        /// is returned even when several exist.
        /// </summary>
        public IHashObject ExistsGenerateBuyOrderBill(long billnumberID)
        {

            var sql = @"SELECT i.BillCode,i.BillNumberID FROM Bill_OrderBill b INNER JOIN Bill_OrderIndex i ON b.BillNumberID=i.BillNumberId  where b.FromBillNumberID=@billnumberid";
            var param = new SqlDbParameters();
            param.Add("@billnumberid", billnumberID);
            using (DbContext db = this.DbContextFacotry.Create(ConnectionType.ERP库))
            {
                return db.SelectFirstRow(sql, param);

            }
        }

        /// <summary>
        /// Writes one bill-operation log entry. Operator and IP come from the session and the
        /// request, not from the arguments.
        /// </summary>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, long dealbid, long bid, long eid, long did, decimal ntotalmoney, BillOperationType type, bool draft)
        {
            var logger = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            // Nothing is written when the named logger cannot be resolved or when its IsWrite
            // check for that name returns false.
            if (logger != null && logger.IsWrite("BillOperationLogExecute"))
            {
                var execute = new HashObject();
                execute.Add("billnumberid", BillNumberID);
                execute.Add("billtype", BillType);
                execute.Add("billcode", BillCode);
                execute.Add("billdate", BillDate);
                execute.Add("dealbid", dealbid);
                execute.Add("bid", bid);
                execute.Add("eid", eid);
                execute.Add("did", did);
                execute.Add("ntotalmoney", ntotalmoney);
                execute.Add("operationtype", type);
                execute.Add("operateeid", SessionManager.EID);
                execute.Add("draft", draft);
                execute.Add("ip", GetIP());
                LogWrite.BillOperation(execute);
            }
        }

        private string GetIP()
        {
            if (HttpContext.Current == null)
            {
                return string.Empty;
            }
            var request = HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }
            // The forwarded header is tried first, then REMOTE_ADDR, then UserHostAddress. Each
            // later source is used only when the one before it is empty.
            var ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }
            string ips = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, ips))
            {
                return ip;
            }
            return "127.0.0.1";
        }
    }
}
