/*
 * Saves, loads and posts a goods-exchange sales bill whose lines are held in an incoming list and
 * an outgoing list. Save and Pass first read the bill's audit state through the resolved
 * IBillAuditingProvider. They then open a DbContext, keep it in the DbContext property under one
 * transaction, and run SaveCore and, for Pass, PassCore. Those reach BillIndexSave and
 * BillDetailDTSave through the shared saleGoodsExchangeBillEntity and DbContext properties. A
 * BillHandleResultException raised inside the transaction is rolled back and returned as the
 * call's result; any other exception is rolled back and rethrown. LoadBill reads a stored bill
 * through two stored procedures and splits its lines by direction.
 */
#region

using Galbenia;
using Galbenia.Dependency;
using global::TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Core;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

#endregion

namespace TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain
{
    /// <summary>
    ///     销售货物单
    /// </summary>
    public class SaleGoodsExchangeBillDomainService : ISaleGoodsExchangeBillDomainService, ITransientDependency
    {
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// Only the context factory and the account service come in here; DbContext, BaseUtil and
        /// Validator stay unset until Save or Pass opens a context and the private helpers create
        /// them against it.
        /// </summary>
        public SaleGoodsExchangeBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }


        /// <summary>
        /// Holds the context of the current Save or Pass call, assigned in their using statements.
        /// SaveCore, PassCore, BillIndexSave and BillDetailDTSave all execute on it and pass its
        /// Transaction, so they must only run inside one of those blocks.
        /// </summary>
        protected DbContext DbContext { get; set; }
        /// <summary>
        /// The bill being handled by the current Save or Pass call. Each call overwrites it.
        /// BillIndexSave writes the new BillNumberId back into it, and the later steps read that
        /// value.
        /// </summary>
        protected SaleGoodsExchangeBillEntity saleGoodsExchangeBillEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Defaults to the container's log. It is used to record database exceptions before they
        /// are turned into bill messages.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        ///     基本的存储过程
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        ///     【校验】销售单验证
        /// </summary>
        protected ISaleGoodsExchangeBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public TelriDor.Web.Core.Billings.BillHandleResult Save(SaleGoodsExchangeBillEntity entity)
        {
            // A null entity is rejected before any database work or audit lookup. It throws
            // NullReferenceException with the type name as its message.
            if (entity == null)
            {
                throw new NullReferenceException("SaleGoodsExchangeBillEntity");
            }

            // Stored in instance state so that SaveCore and its helpers can read the same entity
            // without parameters.
            saleGoodsExchangeBillEntity = entity;
            var auditingProvider = TelriDor.Web.FrameWorks.IocInstance.Resolve<IBillAuditingProvider>();

            // This is the default audit flag written through BillIndexSave's @IfAudit parameter.
            // Initial bills (IsIni) skip the lookup below and keep this value.
            saleGoodsExchangeBillEntity.IfAudit = IfAuditStatus.UnAudit;
            // Initial bills bypass both the audit-state check here and the post-save verification
            // further down.
            if (!saleGoodsExchangeBillEntity.IsIni)
            {
                using (var context = DbContextFacotry.Create())
                {
                    var queryParam = new QueryBillStatusDto
                    {
                        BillnumberID = saleGoodsExchangeBillEntity.BillNumberId,
                        BillType = saleGoodsExchangeBillEntity.BillType
                    };
                    // The stored audit state decides whether saving may go on. The entity then
                    // carries that state, or a mapped one, into the index row.
                    var billIfAudit = auditingProvider.QueryBillStatus(context, queryParam);
                    saleGoodsExchangeBillEntity.IfAudit = billIfAudit;
                    // A refused or never-submitted bill is written back as NotAudit. For example,
                    // a queried RefuseToPass is saved with IfAudit = NotAudit, while any other
                    // state not returned below is kept as queried.
                    if (billIfAudit == IfAuditStatus.RefuseToPass || billIfAudit == IfAuditStatus.UnAudit)
                    {
                        saleGoodsExchangeBillEntity.IfAudit = IfAuditStatus.NotAudit;
                    }

                    // A bill currently in single or batch audit gets a warning result, and nothing
                    // has been written to the database at this point.
                    if (billIfAudit == IfAuditStatus.UnderAudit || billIfAudit == IfAuditStatus.InBatchAudit)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = saleGoodsExchangeBillEntity.BillNumberId,
                            Type = MsgType.WARNING,
                            Message = $"编号为：{saleGoodsExchangeBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                        };
                    }

                    // Save also refuses a bill that has already passed audit. Pass handles that
                    // state differently: it posts without verification.
                    if (billIfAudit == IfAuditStatus.Passed)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = saleGoodsExchangeBillEntity.BillNumberId,
                            Type = MsgType.WARNING,
                            Message = $"编号为：{saleGoodsExchangeBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                        };
                    }
                }
            }

            // Assigning the property rather than a local lets every private helper reach the same
            // context and transaction. The using statement disposes it when the block ends.
            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    // All index, detail, annex, account, quantity, custom-column and serial-seed
                    // writes commit or roll back together.
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A BillHandleResultException carries a prepared result, for example a
                    // validation or stored-procedure message. That result is returned in place of
                    // a success message.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }

            // Verification runs after the commit. A warning returned below therefore reports on a
            // bill whose data is already saved.
            if (!saleGoodsExchangeBillEntity.IsIni)
            {
                var entityModel = new AuditingReasonParams
                {
                    BID = saleGoodsExchangeBillEntity.BID,
                    DealBID = saleGoodsExchangeBillEntity.DealBID,
                    BillNumberId = saleGoodsExchangeBillEntity.BillNumberId,
                    BillType = saleGoodsExchangeBillEntity.BillType,
                    DID = saleGoodsExchangeBillEntity.DID,
                    DiscountMoney = saleGoodsExchangeBillEntity.DiscountMoney,
                    PreferenceMoney = saleGoodsExchangeBillEntity.PreferenceMoney,
                    SID = saleGoodsExchangeBillEntity.SID,
                    TotalInMoney = saleGoodsExchangeBillEntity.TotalInMoney,
                    TotalMoney = saleGoodsExchangeBillEntity.TotalMoney,
                    TotalQty = saleGoodsExchangeBillEntity.TotalQty,
                    IsIni = saleGoodsExchangeBillEntity.IsIni,
                    Details = new List<AuditingReasonDetailsParams>()
                };
                // Only header totals and parties are passed. Details is always an empty list here.
                var verifyResult = auditingProvider.Verify(entityModel);
                // A failed verification produces a warning result with the verifier's message, and
                // State is set to Warning.
                if (verifyResult.Result(AuditingResult.VerifyFailed))
                {
                    return new BillHandleResult
                    {
                        BillNumberid = saleGoodsExchangeBillEntity.BillNumberId,
                        State = BillHandleState.Warning,
                        Type = MsgType.WARNING,
                        Message = verifyResult.Msg
                    };
                }

                // A Normal verification outcome returns a success state and puts the verifier's
                // message in MetaData. It skips the audit-status update below.
                if (verifyResult.Result(AuditingResult.Normal))
                {
                    return new BillHandleResult
                    {
                        BillNumberid = saleGoodsExchangeBillEntity.BillNumberId,
                        State = BillHandleState.Succ,
                        Type = MsgType.ERROR,
                        MetaData = verifyResult.Msg,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！"
                    };
                }

                // 如果是草稿单据或者任务单中的改单操作，则更新单据状态为从未审核过
                if (verifyResult.Result(AuditingResult.IsDraft) || verifyResult.Result(AuditingResult.NotAudit))
                {
                    // A fresh context without a transaction is used because the save context is
                    // already disposed. Draft or NotAudit outcomes reset the stored audit flag to
                    // UnAudit.
                    using (var context = DbContextFacotry.Create())
                    {
                        var queryParam = new BillAuditUpdateDto
                        {
                            BillnumberID = saleGoodsExchangeBillEntity.BillNumberId,
                            BillType = saleGoodsExchangeBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.UnAudit
                        };
                        auditingProvider.UpdateBillIfAudit(context, queryParam);
                    }
                }
            }

            // Reached for initial bills and for verification outcomes other than VerifyFailed and
            // Normal.
            return new BillHandleResult
            {
                BillNumberid = saleGoodsExchangeBillEntity.BillNumberId,
                Type = MsgType.NOMAL,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };
        }

        /// <summary>
        /// 批量导入过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public TelriDor.Web.Core.Billings.BillHandleResult Pass(SaleGoodsExchangeBillEntity entity)
        {
            if (entity == null)
            {
                // Same guard as Save: a null entity fails before the audit lookup.
                throw new NullReferenceException("entity");
            }

            saleGoodsExchangeBillEntity = entity;

            // The NotAudit default is always replaced by the queried state before it is used.
            var ifAudited = IfAuditStatus.NotAudit;
            var auditingProvider = TelriDor.Web.FrameWorks.IocInstance.Resolve<IBillAuditingProvider>();

            using (var context = DbContextFacotry.Create())
            {
                var queryParam = new QueryBillStatusDto
                {
                    BillnumberID = saleGoodsExchangeBillEntity.BillNumberId,
                    BillType = saleGoodsExchangeBillEntity.BillType
                };
                ifAudited = auditingProvider.QueryBillStatus(context, queryParam);
                saleGoodsExchangeBillEntity.IfAudit = ifAudited;
                // Same mapping as Save. The raw queried value stays in ifAudited, and that raw
                // value decides below whether verification runs.
                if (ifAudited == IfAuditStatus.RefuseToPass || ifAudited == IfAuditStatus.UnAudit)
                {
                    saleGoodsExchangeBillEntity.IfAudit = IfAuditStatus.NotAudit;
                }

                // Only in-progress audits are refused here. A Passed bill is not rejected, and its
                // verification step is skipped.
                if (ifAudited == IfAuditStatus.UnderAudit || ifAudited == IfAuditStatus.InBatchAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = saleGoodsExchangeBillEntity.BillNumberId,
                        Type = MsgType.WARNING,
                        Message = $"编号为：{saleGoodsExchangeBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }

            // The save and the posting share this one transaction, so a posting failure also
            // undoes the rewritten bill data.
            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    // With either limit setting on, the full save path runs, including validation.
                    // With both off, only the lines are rewritten and the quantities recalculated,
                    // so the header is not saved again.
                    if (LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_BILL || LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_MODIFY)
                    {
                        SaveCore();
                    }

                    if (!LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_BILL && !LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_MODIFY)
                    {
                        // BaseUtil must be created before BillDetailDTSave, which calls
                        // BaseUtil.AppendSerialToTable. BillIndexSave does not run on this path,
                        // so the detail rows use the BillNumberId the entity already holds.
                        BaseUtil = new BaseDomainService(DbContext);
                        BillDetailDTSave();
                        BaseUtil.BillDealQTY(saleGoodsExchangeBillEntity.IsIni,
                            saleGoodsExchangeBillEntity.BillNumberId, saleGoodsExchangeBillEntity.BillType);
                    }

                    #region 初审或终审并审核不同过

                    // Bills that already passed audit go straight to posting.
                    if (ifAudited != IfAuditStatus.Passed)
                    {
                        var entityModel = new AuditingReasonParams
                        {
                            BID = saleGoodsExchangeBillEntity.BID,
                            DealBID = saleGoodsExchangeBillEntity.DealBID,
                            BillNumberId = saleGoodsExchangeBillEntity.BillNumberId,
                            BillType = saleGoodsExchangeBillEntity.BillType,
                            DID = saleGoodsExchangeBillEntity.DID,
                            DiscountMoney = saleGoodsExchangeBillEntity.DiscountMoney,
                            PreferenceMoney = saleGoodsExchangeBillEntity.PreferenceMoney,
                            SID = saleGoodsExchangeBillEntity.SID,
                            TotalInMoney = saleGoodsExchangeBillEntity.TotalInMoney,
                            TotalMoney = saleGoodsExchangeBillEntity.TotalMoney,
                            TotalQty = saleGoodsExchangeBillEntity.TotalQty,
                            Details = new List<AuditingReasonDetailsParams>(),
                            IsIni = saleGoodsExchangeBillEntity.IsIni
                        };
                        var verifyResult = auditingProvider.Verify(entityModel);
                        if (verifyResult.Result(AuditingResult.VerifyFailed))
                        {
                            // Unlike Save, a failed verification is thrown inside the transaction.
                            // The catch below rolls back everything written so far and returns
                            // this result.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = saleGoodsExchangeBillEntity.BillNumberId,
                                Message = verifyResult.Msg,
                                Type = MsgType.WARNING
                            });
                        }

                        if (verifyResult.Result(AuditingResult.Normal))
                        {
                            // A Normal outcome commits the saved data and returns before PassCore
                            // runs, so the bill is stored but not posted.
                            DbContext.Commit();
                            return new BillHandleResult
                            {
                                BillNumberid = saleGoodsExchangeBillEntity.BillNumberId,
                                State = BillHandleState.Succ,
                                Type = MsgType.ERROR,
                                MetaData = verifyResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }

                        var queryParam = new BillAuditUpdateDto
                        {
                            BillnumberID = saleGoodsExchangeBillEntity.BillNumberId,
                            BillType = saleGoodsExchangeBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.UnAudit
                        };
                        // This status reset uses the posting transaction, so it is rolled back
                        // together with a failed PassCore.
                        auditingProvider.UpdateBillIfAudit(DbContext, queryParam);
                    }

                    #endregion

                    // Posting runs last, after the bill data and audit status are written in this
                    // same transaction.
                    PassCore();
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

                // This is the result when posting completes and commits. The early returns above
                // cover audit warnings and Normal verification.
                return new BillHandleResult
                {
                    BillNumberid = saleGoodsExchangeBillEntity.BillNumberId,
                    Type = MsgType.NOMAL,
                    Message = $"编号为：{entity.BillCode}的单据过账成功！"
                };
            }
        }

        /// <summary>
        /// 保存核心逻辑
        /// </summary>
        private void SaveCore()
        {
            // Fresh helper and validator instances are bound to the current DbContext on each
            // call, so they never hold a disposed context from an earlier call.
            BaseUtil = new BaseDomainService(DbContext);
            Validator = new SaleGoodsExchangeBillDomainValidator(DbContext, saleGoodsExchangeBillEntity);

            // 初始化把初始化的数据先清除
            if (saleGoodsExchangeBillEntity.IsIni && saleGoodsExchangeBillEntity.BillNumberId != -1)
            {
                // Only an existing initial bill has stored effects to clear; a BillNumberId of -1
                // marks a new bill. The clearing happens inside the transaction, so a later
                // validation failure rolls it back.
                BaseUtil.DelIniBillEffect(saleGoodsExchangeBillEntity.BillNumberId,
                    saleGoodsExchangeBillEntity.BillType);
            }

            // Validation runs before any index or detail write.
            Validator.ProcessValidation();
            // The index is written first because, for a new bill, it assigns the BillNumberId that
            // every following call and the detail rows are keyed on.
            BillIndexSave();
            BillDetailDTSave();
            // Annexes, multi-account types, quantities and custom columns are all saved under the
            // bill id and type settled by BillIndexSave.
            BaseUtil.SaveAnnex(saleGoodsExchangeBillEntity.BillType, saleGoodsExchangeBillEntity.FileIDList,
                saleGoodsExchangeBillEntity.BillNumberId);
            BaseUtil.SaveMultAtype(saleGoodsExchangeBillEntity.MultAType, saleGoodsExchangeBillEntity.BillNumberId,
                saleGoodsExchangeBillEntity.BillType);
            BaseUtil.BillDealQTY(saleGoodsExchangeBillEntity.IsIni, saleGoodsExchangeBillEntity.BillNumberId,
                saleGoodsExchangeBillEntity.BillType);
            BaseUtil.CustomColumnsSave(saleGoodsExchangeBillEntity.BillNumberId,
                (int)saleGoodsExchangeBillEntity.BillType,
                saleGoodsExchangeBillEntity.UserDefineIndex, saleGoodsExchangeBillEntity.UserDefineDetail);
            if (UserConfigSetting.BillCodeCreateTime == "0") // 单据保存时流水
            {
                BaseUtil.SaveSeed(saleGoodsExchangeBillEntity.BillNumberId, saleGoodsExchangeBillEntity.BillDate,
                    saleGoodsExchangeBillEntity.BillType,
                    saleGoodsExchangeBillEntity.BillCode);
            }

            //初始化账户类型和账户额度保存
            if (saleGoodsExchangeBillEntity.IsIni)
            {
                // Initial-bill effects are written again only after the index and details exist.
                // This mirrors the clearing at the start.
                BaseUtil.SaveIniBillEffect(saleGoodsExchangeBillEntity.BillNumberId,
                    saleGoodsExchangeBillEntity.BillType);
            }

            // The virtual-stock check comes last so it sees the rows written by this save. A
            // failure there still rolls back the whole save.
            Validator.ValidateVirtualStockAfterSave();
        }

        private void PassCore()
        {
            // Posting validation uses its own validator instance over the same entity and context.
            // It runs before any back-quantity update.
            Validator = new SaleGoodsExchangeBillDomainValidator(DbContext, saleGoodsExchangeBillEntity);
            Validator.PassProcessValidation();
            BaseUtil = new BaseDomainService(DbContext);
            // For non-draft bills, each incoming line that points to a source row adds its
            // quantities to that row's BackQty and BackFloatQty.
            if (!saleGoodsExchangeBillEntity.Draft)
            {
                foreach (var detail in saleGoodsExchangeBillEntity.DetailsIn)
                {
                    // OldBillNumberID 0 means the line has no source bill, so nothing is updated
                    // for it.
                    if (detail.OldBillNumberID != 0)
                    {
                        var tablename = string.Empty;
                        // The table name comes from one of two fixed literals: OldBillType 11
                        // selects bill_SaleBill, and any other type selects bill_RetailBill. Only
                        // the quantities and ids are parameters.
                        if (detail.OldBillType == 11)
                            tablename = "bill_SaleBill";
                        else
                            tablename = "bill_RetailBill";
                        // ISNULL treats a missing back quantity as zero. For example, a source row
                        // with BackQty NULL and a line Qty of 3 ends with BackQty 3, and a second
                        // line of 2 on the same row brings it to 5.
                        var sql = string.Format(
                            "UPDATE {0} SET BackQty=ISNULL(BackQty,0)+@qty,BackFloatQty=ISNULL(BackFloatQty,0)+@floatqty WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid ",
                            tablename);
                        var parameter = new SqlDbParameters();
                        parameter.Add("@qty", detail.Qty);
                        parameter.Add("@floatqty", detail.FloatQty);
                        parameter.Add("@oldbillnumberid", detail.OldBillNumberID);
                        parameter.Add("@oldid", detail.OldBillID);
                        DbContext.Execute(sql, parameter, DbContext.Transaction);
                    }
                }
            }

            // The return code starts at 0, so it only counts as a failure once the posting
            // procedure sets it negative.
            var result = 0;
            var intErrNumber = string.Empty;
            try
            {
                var parameter = new SqlDbParameters();
                // The poster is the session's employee, not the EID stored on the bill.
                parameter.Add("@Poster", SessionManager.EID);
                parameter.Add("@intBillNumberID", saleGoodsExchangeBillEntity.BillNumberId);
                parameter.Add("@intBillType", (int)saleGoodsExchangeBillEntity.BillType);
                parameter.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameter.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // GP_Post_Sale reports through the @intReturn and @strMsg output parameters, which
                // are read right after execution.
                DbContext.Execute("GP_Post_Sale", parameter, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                result = parameter.Get<int>("@intReturn");
                intErrNumber = parameter.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call, not only SqlException, is reported with
                // ErrorType.SqlException.
                BillHandleResultException.ThrowError(true, ErrorType.SqlException, ex);
            }

            // A negative code is reported with the procedure's message when it returns one.
            // Otherwise a generic message carries the code: a return of -3 with an empty @strMsg
            // gives a message ending in 【-3】.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(intErrNumber), intErrNumber);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{result}】");
            }

            if (UserConfigSetting.BillCodeCreateTime ==
                "2") // 单据过账时流水
            {
                BaseUtil.SaveSeed(saleGoodsExchangeBillEntity.BillNumberId, saleGoodsExchangeBillEntity.BillDate,
                    saleGoodsExchangeBillEntity.BillType,
                    saleGoodsExchangeBillEntity.BillCode);
            }

            // Promotion-price handling runs only after posting succeeds. It receives the bill's
            // type, id, date, parties and outgoing warehouse.
            BaseUtil.DealPromotePrice((int)saleGoodsExchangeBillEntity.BillType,
                saleGoodsExchangeBillEntity.BillNumberId,
                saleGoodsExchangeBillEntity.BillDate, saleGoodsExchangeBillEntity.BID,
                saleGoodsExchangeBillEntity.DealBID,
                saleGoodsExchangeBillEntity.KOutID, saleGoodsExchangeBillEntity.CID, saleGoodsExchangeBillEntity.SID,
                saleGoodsExchangeBillEntity.EID);
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public SaleGoodsExchangeBillOutputEntity LoadBill(long billNumberID)
        {
            // Loading uses its own context without a transaction and does not touch the instance
            // state used by Save and Pass.
            var saleGoodsExchangeBillOutput = new SaleGoodsExchangeBillOutputEntity();
            using (var context = DbContextFacotry.Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@billNumberID", billNumberID);
                // The header procedure is called with an anonymous parameter object. A missing
                // bill raises MessageException instead of returning an empty entity.
                var engity = context
                    .Query<SaleGoodsExchangeBillOutputEntity>("[Web_Stat_SaleBillIndexDraftQuery]", new { billNumberID },
                        null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (engity == null)
                {
                    throw new MessageException("单据不存在");
                }

                saleGoodsExchangeBillOutput = engity;
                var mulDetails = context.Query<SaleGoodsExchangeBillOutputDetailEntity>(
                    "[Web_Stat_SaleGoodsExchangeBillDetailDraftQuery]", new { billNumberID }, null, true, null,
                    CommandType.StoredProcedure).ToList();
                // The lines come back in one list and are split by InOrOut: 0 goes to DetailsIn
                // and 1 to DetailsOut. A row with any other value lands in neither list.
                saleGoodsExchangeBillOutput.DetailsIn = mulDetails.Where(k => k.InOrOut.Equals(0)).ToList();
                saleGoodsExchangeBillOutput.DetailsOut = mulDetails.Where(k => k.InOrOut.Equals(1)).ToList();
            }

            return saleGoodsExchangeBillOutput;
        }

        /// <summary>
        /// Inserts or updates the bill header, chosen by whether BillNumberId is -1. Database
        /// errors become bill messages through BillHandleResultException.ThrowError.
        /// </summary>
        private void BillIndexSave()
        {
            if (saleGoodsExchangeBillEntity.BillNumberId == -1) //新增的单
            {
                // This holds the procedure's @returnValue, which becomes the new BillNumberId.
                var result = 0;
                try
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@BillDate", saleGoodsExchangeBillEntity.BillDate);
                    parameter.Add("@BillCode", saleGoodsExchangeBillEntity.BillCode);
                    parameter.Add("@BillType", saleGoodsExchangeBillEntity.BillType);
                    parameter.Add("@Comment", saleGoodsExchangeBillEntity.Comment);
                    parameter.Add("@AID", saleGoodsExchangeBillEntity.AID);
                    parameter.Add("@BID", saleGoodsExchangeBillEntity.BID);
                    parameter.Add("@EID", saleGoodsExchangeBillEntity.EID);
                    parameter.Add("@KInID", saleGoodsExchangeBillEntity.KInID);
                    parameter.Add("@KOutID", saleGoodsExchangeBillEntity.KOutID);
                    parameter.Add("@DID", saleGoodsExchangeBillEntity.DID);
                    parameter.Add("@SID", saleGoodsExchangeBillEntity.SID);
                    parameter.Add("@DealBID", saleGoodsExchangeBillEntity.DealBID);
                    parameter.Add("@CID", saleGoodsExchangeBillEntity.CID);
                    parameter.Add("@Rate", saleGoodsExchangeBillEntity.Rate);
                    parameter.Add("@Maker", saleGoodsExchangeBillEntity.Maker);
                    parameter.Add("@TotalMoney", saleGoodsExchangeBillEntity.TotalMoney);
                    parameter.Add("@ntotalmoney", saleGoodsExchangeBillEntity.NTotalMoney);
                    parameter.Add("@TotalInMoney", saleGoodsExchangeBillEntity.TotalInMoney);
                    parameter.Add("@ntotalinmoney", saleGoodsExchangeBillEntity.NTotalInMoney);
                    parameter.Add("@IniCompleteTotal", saleGoodsExchangeBillEntity.IniCompleteTotal);
                    parameter.Add("@IniNCompleteTotal", saleGoodsExchangeBillEntity.IniNCompleteTotal);
                    parameter.Add("@CompleteTotal", saleGoodsExchangeBillEntity.CompleteTotal);
                    parameter.Add("@NCompleteTotal", saleGoodsExchangeBillEntity.NCompleteTotal);
                    parameter.Add("@preferencemoney", saleGoodsExchangeBillEntity.PreferenceMoney);
                    parameter.Add("@npreferencemoney", saleGoodsExchangeBillEntity.NPreferenceMoney);
                    parameter.Add("@TotalQty", saleGoodsExchangeBillEntity.TotalQty);
                    parameter.Add("@Discount", saleGoodsExchangeBillEntity.Discount);
                    parameter.Add("@Tax", saleGoodsExchangeBillEntity.Tax);
                    parameter.Add("@Period", saleGoodsExchangeBillEntity.Period);
                    parameter.Add("@Explain", saleGoodsExchangeBillEntity.Explain);
                    // New headers are always inserted as drafts here. Posting is a separate step
                    // in PassCore.
                    parameter.Add("@Draft", true);
                    parameter.Add("@WayBillCode", saleGoodsExchangeBillEntity.WayBillcode);
                    parameter.Add("@ArticlesNumber", saleGoodsExchangeBillEntity.ArticlesNumber);
                    parameter.Add("@PackWay", saleGoodsExchangeBillEntity.PackWay);
                    parameter.Add("@CarrierUnitID", saleGoodsExchangeBillEntity.CarrierUnitID);
                    parameter.Add("@AlertDay", saleGoodsExchangeBillEntity.AlertDay);
                    // IfAudit carries the value set by Save or Pass from the audit lookup.
                    parameter.Add("@IfAudit", saleGoodsExchangeBillEntity.IfAudit);
                    parameter.Add("@FromBillNumberID", saleGoodsExchangeBillEntity.FromBillNumberID);
                    parameter.Add("@FromBillType", saleGoodsExchangeBillEntity.FromBillType);
                    // The multi-account flag depends on the count of account types: two entries
                    // give true, and one or none give false.
                    parameter.Add("@IfMulAccount", saleGoodsExchangeBillEntity.MultAType.Count > 1);
                    parameter.Add("@isini", saleGoodsExchangeBillEntity.IsIni);
                    parameter.Add("@SettleStyle", saleGoodsExchangeBillEntity.SettleStyle);
                    parameter.Add("@SettleState", saleGoodsExchangeBillEntity.SettleState);
                    parameter.Add("@ATID", saleGoodsExchangeBillEntity.ATID);
                    parameter.Add("@ARAPACID", saleGoodsExchangeBillEntity.ARAPACID);
                    parameter.Add("@DeliveryAddress", saleGoodsExchangeBillEntity.DeliveryAddress);
                    parameter.Add("@IsLend", saleGoodsExchangeBillEntity.IsLend);
                    parameter.Add("@importtype", saleGoodsExchangeBillEntity.ImportType);
                    parameter.Add("@DiscountMoney", saleGoodsExchangeBillEntity.DiscountMoney);
                    parameter.Add("@NDiscountMoney", saleGoodsExchangeBillEntity.NDiscountMoney);
                    parameter.Add("@ServiceDiscountMoney", saleGoodsExchangeBillEntity.ServiceDiscountMoney);
                    parameter.Add("@NServiceDiscountMoney", saleGoodsExchangeBillEntity.NServiceDiscountMoney);
                    parameter.Add("@TaxMoney", saleGoodsExchangeBillEntity.TaxMoney);
                    parameter.Add("@NTaxMoney", saleGoodsExchangeBillEntity.NTaxMoney);
                    parameter.Add("@PrePriceNum", saleGoodsExchangeBillEntity.PrePriceNum);
                    parameter.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    // The insert procedure runs inside the caller's transaction, so the header is
                    // discarded if a later step fails.
                    DbContext.Execute("Gp_InsertSaleIndex", parameter, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    result = parameter.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // A severity-16 SqlException, the level commonly used by RAISERROR for user
                    // errors, has its own message shown. Other SQL errors get a generic message
                    // about creating the index.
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

                // A negative return is reported together with the code, for example "... 重试！ -2"
                // for -2.
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {result}");
                }

                // From here on the entity holds the assigned id. The detail rows and every later
                // SaveCore call use it.
                saleGoodsExchangeBillEntity.BillNumberId = result;
            }
            else
            {
                // The update procedure reports through @intReturn and @strMsg. @strMsg is read
                // here but not used for the error message.
                var intReturn = 0;
                var strMsg = string.Empty;
                try
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@BillNumberID", saleGoodsExchangeBillEntity.BillNumberId);
                    parameter.Add("@BillDate", saleGoodsExchangeBillEntity.BillDate);
                    parameter.Add("@BillCode", saleGoodsExchangeBillEntity.BillCode);
                    parameter.Add("@BillType", saleGoodsExchangeBillEntity.BillType);
                    parameter.Add("@Comment", saleGoodsExchangeBillEntity.Comment);
                    parameter.Add("@AID", saleGoodsExchangeBillEntity.AID);
                    parameter.Add("@BID", saleGoodsExchangeBillEntity.BID);
                    parameter.Add("@EID", saleGoodsExchangeBillEntity.EID);
                    parameter.Add("@KInID", saleGoodsExchangeBillEntity.KInID);
                    parameter.Add("@KOutID", saleGoodsExchangeBillEntity.KOutID);
                    parameter.Add("@DID", saleGoodsExchangeBillEntity.DID);
                    parameter.Add("@SID", saleGoodsExchangeBillEntity.SID);
                    parameter.Add("@DealBID", saleGoodsExchangeBillEntity.DealBID);
                    parameter.Add("@CID", saleGoodsExchangeBillEntity.CID);
                    parameter.Add("@Rate", saleGoodsExchangeBillEntity.Rate);
                    // Updates record the session employee as reviser, while inserts pass the
                    // entity's Maker.
                    parameter.Add("@Reviser", SessionManager.EID);
                    parameter.Add("@TotalMoney", saleGoodsExchangeBillEntity.TotalMoney);
                    parameter.Add("@ntotalmoney", saleGoodsExchangeBillEntity.NTotalMoney);
                    parameter.Add("@TotalInMoney", saleGoodsExchangeBillEntity.TotalInMoney);
                    parameter.Add("@ntotalinmoney", saleGoodsExchangeBillEntity.NTotalInMoney);
                    parameter.Add("@IniCompleteTotal", saleGoodsExchangeBillEntity.IniCompleteTotal);
                    parameter.Add("@IniNCompleteTotal", saleGoodsExchangeBillEntity.IniNCompleteTotal);
                    parameter.Add("@CompleteTotal", saleGoodsExchangeBillEntity.CompleteTotal);
                    parameter.Add("@NCompleteTotal", saleGoodsExchangeBillEntity.NCompleteTotal);
                    parameter.Add("@preferencemoney", saleGoodsExchangeBillEntity.PreferenceMoney);
                    parameter.Add("@npreferencemoney", saleGoodsExchangeBillEntity.NPreferenceMoney);
                    parameter.Add("@TotalQty", saleGoodsExchangeBillEntity.TotalQty);
                    parameter.Add("@Discount", saleGoodsExchangeBillEntity.Discount);
                    parameter.Add("@Tax", saleGoodsExchangeBillEntity.Tax);
                    parameter.Add("@Period", saleGoodsExchangeBillEntity.Period);
                    parameter.Add("@Explain", saleGoodsExchangeBillEntity.Explain);
                    parameter.Add("@WayBillCode", saleGoodsExchangeBillEntity.WayBillcode);
                    parameter.Add("@ArticlesNumber", saleGoodsExchangeBillEntity.ArticlesNumber);
                    parameter.Add("@PackWay", saleGoodsExchangeBillEntity.PackWay);
                    parameter.Add("@CarrierUnitID", saleGoodsExchangeBillEntity.CarrierUnitID);
                    parameter.Add("@AlertDay", saleGoodsExchangeBillEntity.AlertDay);
                    parameter.Add("@IfAudit", saleGoodsExchangeBillEntity.IfAudit);
                    parameter.Add("@FromBillNumberID", saleGoodsExchangeBillEntity.FromBillNumberID);
                    parameter.Add("@FromBillType", saleGoodsExchangeBillEntity.FromBillType);
                    parameter.Add("@IfMulAccount", saleGoodsExchangeBillEntity.MultAType.Count > 1);
                    parameter.Add("@isini", saleGoodsExchangeBillEntity.IsIni);
                    parameter.Add("@SettleStyle", saleGoodsExchangeBillEntity.SettleStyle);
                    parameter.Add("@SettleState", saleGoodsExchangeBillEntity.SettleState);
                    parameter.Add("@ATID", saleGoodsExchangeBillEntity.ATID);
                    parameter.Add("@ARAPACID", saleGoodsExchangeBillEntity.ARAPACID);
                    parameter.Add("@DeliveryAddress", saleGoodsExchangeBillEntity.DeliveryAddress);
                    parameter.Add("@IsLend", saleGoodsExchangeBillEntity.IsLend);
                    parameter.Add("@importtype", saleGoodsExchangeBillEntity.ImportType);
                    parameter.Add("@DiscountMoney", saleGoodsExchangeBillEntity.DiscountMoney);
                    parameter.Add("@NDiscountMoney", saleGoodsExchangeBillEntity.NDiscountMoney);
                    parameter.Add("@ServiceDiscountMoney", saleGoodsExchangeBillEntity.ServiceDiscountMoney);
                    parameter.Add("@NServiceDiscountMoney", saleGoodsExchangeBillEntity.NServiceDiscountMoney);
                    parameter.Add("@TaxMoney", saleGoodsExchangeBillEntity.TaxMoney);
                    parameter.Add("@NTaxMoney", saleGoodsExchangeBillEntity.NTaxMoney);
                    parameter.Add("@PrePriceNum", saleGoodsExchangeBillEntity.PrePriceNum);
                    parameter.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameter.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    DbContext.Execute("Gp_UpdateSaleIndex", parameter, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    intReturn = parameter.Get<int>("@intReturn");
                    strMsg = parameter.Get<string>("@strMsg");
                }
                catch (SqlException ex)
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

                if (intReturn < 0)
                {
                    // A return of -1 gets its own message about an invalid or deleted draft. Any
                    // other negative value gets a generic message with the code.
                    BillHandleResultException.ThrowError(intReturn == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {intReturn}");
                }
            }
        }

        /// <summary>
        /// Flattens both line lists into one DataTable plus a serial list. A check procedure must
        /// accept the table before the insert procedure writes them under the current BillNumberId.
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names are both the DataTable columns and the keys used by the row assignments
            // below. Assigning a key missing from this list makes DataRow's indexer throw.
            var cols = new[]
            {
                "BillNumberId", "InOrOut", "PID", "ID", "CostPrice", "Remarks", "InputCostPrice", "GoodsCostOrder",
                "GoodsNumber", "ProduceDate", "ValidDate", "GoodsCostPrice", "IsInputCostPrice", "IniCompleteQTY",
                "IniCompleteTotal", "IniNCompleteTotal", "CompleteQTY", "CompleteTotal", "NCompleteTotal", "KID", "SID",
                "UID", "Qty", "Price", "NPrice", "Total", "NTotal", "Discount", "DiscountPrice", "NDiscountPrice", "DiscountTotal",
                "NDiscountTotal", "Tax", "TaxPrice", "NTaxPrice", "TaxTotal", "NTaxTotal", "TaxMoney", "NTaxMoney",
                "MUID", "IsBaseUnitID", "MQty", "MUnitRate", "MUnitMsg", "MPrice", "NMPrice", "MDiscountPrice",
                "NMDiscountPrice", "MTaxPrice", "NMTaxPrice", "FloatUID", "FloatUnitRate", "FloatUnitMsg", "FloatQty",
                "CargoID", "ItemID", "InvoiceQty", "InvoiceMoney", "NInvoiceMoney", "IsGift", "ReferCostPrice",
                "PriceStyle", "OldBillID", "OldBillNumberID", "OldBillType", "EID", "ShowOrder", "Draft", "IsIni",
                "RedWord", "PriceSource", "IsService", "PriceDetailID", "PriceRuleID", "CostPriceSource"
            };
            // This is the display order shared by each row's ShowOrder and its serials. It
            // restarts for the incoming list.
            int serialOrder = 1;
            DataTable dataSource = new DataTable();
            List<SerialInOutEntity> serials = new List<SerialInOutEntity>();
            foreach (var t in cols)
            {
                // Columns added by name alone are string-typed, so every value below is stored as
                // its string form in the table passed to the procedures.
                dataSource.Columns.Add(t);
            }

            //内存数据转为ADO.net数据
            foreach (var detail in saleGoodsExchangeBillEntity.DetailsOut)
            {
                // Serials are collected with the same order number as the row they belong to, and
                // with the direction flag 1 for outgoing lines.
                BaseUtil.AppendSerialToTable(serials, detail.Serial, detail.Remarks1, detail.Remarks2,
                    saleGoodsExchangeBillEntity.BillNumberId, serialOrder, 1);
                var row = dataSource.NewRow();
                row["BillNumberId"] = saleGoodsExchangeBillEntity.BillNumberId;
                row["InOrOut"] = 1;
                row["PID"] = detail.PID;
                row["ID"] = detail.ID;
                row["CostPrice"] = detail.CostPrice;
                row["Remarks"] = detail.Remarks;
                row["InputCostPrice"] = detail.InputCostPrice;
                row["GoodsCostOrder"] = detail.GoodsCostOrder;
                row["GoodsNumber"] = detail.GoodsNumber;
                row["ProduceDate"] = detail.ProduceDate;
                row["ValidDate"] = detail.ValidDate;
                // The entered goods cost price is kept only when Costing is 1 or 3, or when
                // Costing is 4 and the line's CostingMethod is 1 or 3; otherwise -1 is stored. For
                // example, Costing 4 with CostingMethod 2 stores -1.
                row["GoodsCostPrice"] = UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3 ||
                                        (UserConfigSetting.Costing == 4 && (detail.CostingMethod == 3 ||
                                                                            detail.CostingMethod == 1))
                    ? detail.GoodsCostPrice
                    : -1;
                row["IsInputCostPrice"] = detail.IsInputCostPrice;
                row["IniCompleteQTY"] = detail.IniCompleteQTY;
                row["IniCompleteTotal"] = detail.IniCompleteTotal;
                row["IniNCompleteTotal"] = detail.IniNCompleteTotal;
                row["CompleteQTY"] = detail.CompleteQTY;
                row["CompleteTotal"] = detail.CompleteTotal;
                row["NCompleteTotal"] = detail.NCompleteTotal;
                row["KID"] = detail.KID;
                // The warehouse SID comes from the header, not from the line.
                row["SID"] = saleGoodsExchangeBillEntity.SID;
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
                // Outgoing rows store 1 when the line's MUID equals its base UID and 0 otherwise.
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
                row["ReferCostPrice"] = detail.ReferCostPrice;
                row["PriceStyle"] = detail.PriceStyle;
                row["OldBillID"] = detail.OldBillID;
                row["OldBillNumberID"] = detail.OldBillNumberID;
                row["OldBillType"] = detail.OldBillType;
                row["EID"] = detail.EID;
                // Post-increment gives the first outgoing row ShowOrder 1 and advances the counter
                // for the next row and its serials.
                row["ShowOrder"] = serialOrder++;
                row["Draft"] = true;
                row["IsIni"] = saleGoodsExchangeBillEntity.IsIni;
                row["RedWord"] = 0;
                row["PriceSource"] = detail.PriceSource;
                row["IsService"] = detail.IsService;
                row["PriceDetailID"] = detail.PriceDetailID;
                row["PriceRuleID"] = detail.PriceRuleID;
                row["CostPriceSource"] = detail.CostPriceSource;
                dataSource.Rows.Add(row);
            }

            // Incoming lines number their rows and serials from 1 again. Rows are then told apart
            // by InOrOut 0.
            serialOrder = 1;
            foreach (var detail in saleGoodsExchangeBillEntity.DetailsIn)
            {
                BaseUtil.AppendSerialToTable(serials, detail.Serial, detail.Remarks1, detail.Remarks2,
                    saleGoodsExchangeBillEntity.BillNumberId, serialOrder, 0);
                var row = dataSource.NewRow();
                row["BillNumberId"] = saleGoodsExchangeBillEntity.BillNumberId;
                row["InOrOut"] = 0;
                row["PID"] = detail.PID;
                row["ID"] = detail.ID;
                row["CostPrice"] = detail.CostPrice;
                row["Remarks"] = detail.Remarks;
                row["InputCostPrice"] = detail.InputCostPrice;
                row["GoodsCostOrder"] = detail.GoodsCostOrder;
                row["GoodsNumber"] = detail.GoodsNumber;
                row["ProduceDate"] = detail.ProduceDate;
                row["ValidDate"] = detail.ValidDate;
                row["GoodsCostPrice"] = UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3 ||
                                        (UserConfigSetting.Costing == 4 && (detail.CostingMethod == 3 ||
                                                                            detail.CostingMethod == 1))
                    ? detail.GoodsCostPrice
                    : -1;
                row["IsInputCostPrice"] = detail.IsInputCostPrice;
                row["IniCompleteQTY"] = detail.IniCompleteQTY;
                row["IniCompleteTotal"] = detail.IniCompleteTotal;
                row["IniNCompleteTotal"] = detail.IniNCompleteTotal;
                row["CompleteQTY"] = detail.CompleteQTY;
                row["CompleteTotal"] = detail.CompleteTotal;
                row["NCompleteTotal"] = detail.NCompleteTotal;
                row["KID"] = detail.KID;
                row["SID"] = saleGoodsExchangeBillEntity.SID;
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
                row["IsBaseUnitID"] = detail.MUID == detail.UID;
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
                row["ReferCostPrice"] = detail.ReferCostPrice;
                row["PriceStyle"] = detail.PriceStyle;
                row["OldBillID"] = detail.OldBillID;
                row["OldBillNumberID"] = detail.OldBillNumberID;
                row["OldBillType"] = detail.OldBillType;
                row["EID"] = detail.EID;
                row["ShowOrder"] = serialOrder++;
                row["Draft"] = true;
                row["IsIni"] = saleGoodsExchangeBillEntity.IsIni;
                row["RedWord"] = 0;
                row["PriceSource"] = detail.PriceSource;
                row["IsService"] = detail.IsService;
                row["PriceDetailID"] = detail.PriceDetailID;
                row["PriceRuleID"] = detail.PriceRuleID;
                row["CostPriceSource"] = detail.CostPriceSource;
                dataSource.Rows.Add(row);
            }

            //批量保存整理过的DataTable
            var count = DbContext.QueryFirstOrDefault<string>("Gp_SaleGoodsExchangeCheck",
                new { details = dataSource }, DbContext.Transaction, null, CommandType.StoredProcedure);
            // A positive count stops the save with the message that incoming quantities may not
            // exceed the original sale's quantities. Nothing has been inserted at that point.
            BillHandleResultException.ThrowError((count != null && int.Parse(count.ToString()) > 0),
                "按单换货的的入库商品数量不能大于原销售出库单的商品数量");
            try
            {
                var parameter = new SqlDbParameters();
                // Details and serials are written in one procedure call, so both go through or
                // fail inside the caller's transaction.
                parameter.Add("@details", dataSource);
                parameter.Add("@Serials", serials.ToDataTable());
                DbContext.Execute("Gp_InsertSaleGoodsExchangeBillDT", parameter, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // Error handling follows the index save: severity-16 messages are shown as-is, and
                // any other failure gets a generic message about creating the details.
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
    }
}
