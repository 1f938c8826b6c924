/*
 * Saves and posts retail return bills inside database transactions, and both operations first
 * check the bill's current audit status. Save and Pass read that status through the resolved
 * auditing provider in a short-lived context. They then open a second context, store it in the
 * DbContext property and begin a transaction. The private helpers SaveCore, PassCore,
 * BillIndexSave and BillDetailDTSave all work through that shared DbContext and the shared
 * retailBackBillEntity, so they can only run inside that scope. BillIndexSave must run before
 * BillDetailDTSave, because a new bill's number is assigned there and copied into every detail
 * row. A BillHandleResultException raised inside the transaction rolls it back and becomes the
 * returned result, while other exceptions roll back and propagate.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain
{
    /// <summary>
    /// Keeps per-call state in instance properties (the entity, the open context, the helper
    /// service and the validator), so every public call reassigns them before the private helpers
    /// read them.
    /// </summary>
    public class RetailBackBillDomainService : IRetailBackBillDomainService, ITransientDependency
    {
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// Defaults to the container's log but can be replaced; only the catch blocks in
        /// BillIndexSave and BillDetailDTSave write to it.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Assigned by the using statements in Save and Pass and disposed when they end; every
        /// helper passes DbContext.Transaction so its commands join the open transaction.
        /// </summary>
        protected DbContext DbContext { get; set; }
        /// <summary>
        /// The bill of the current Save or Pass call; BillIndexSave writes the newly assigned
        /// BillNumberId back into it, and later steps read that number.
        /// </summary>
        protected RetailBackBillEntity retailBackBillEntity { get; set; }

        /// <summary>
        /// Each Create call yields a separate context: Save may use three (status check,
        /// transaction, audit update) and Pass uses two.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        public RetailBackBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            this.DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }
        /// <summary>
        /// 保存业务对象
        /// </summary>
        public BillHandleResult Save(RetailBackBillEntity entity)
        {
            // Rejects a null bill before any state is changed or any context is opened.
            if (entity == null) throw new NullReferenceException("entity");
            retailBackBillEntity = entity;
            // The auditing provider is resolved on each call and serves the status query, Verify
            // and UpdateBillIfAudit.
            var stockHandle = IocInstance.Resolve<IBillAuditingProvider>();

            using (var db = DbContextFacotry.Create())
            {
                // The status is read in its own context, which is disposed before the
                // transactional context is created.
                var queryBillStatusDto = new QueryBillStatusDto { BillnumberID = retailBackBillEntity.BillNumberId, BillType = retailBackBillEntity.BillType };
                var result = stockHandle.QueryBillStatus(db, queryBillStatusDto);
                retailBackBillEntity.IfAudit = result;
                // VerifyRefused and WaitForCorrect are reset to NoAudit on the entity, so
                // BillIndexSave stores NoAudit for a bill sent back for correction; every other
                // status is kept as read.
                if (result == IfAuditStatus.VerifyRefused || result == IfAuditStatus.WaitForCorrect)
                {
                    retailBackBillEntity.IfAudit = IfAuditStatus.NoAudit;
                }
                // A bill waiting for or under verification cannot be changed; the warning names it
                // by BillCode.
                if (result == IfAuditStatus.WaitForVerify || result == IfAuditStatus.Verifying)
                {
                    return
                        new BillHandleResult()
                        {
                            BillNumberid = retailBackBillEntity.BillNumberId,
                            Type = MsgType.Warn,
                            Message = $"编号为：{retailBackBillEntity.BillCode}的单据目前正在审核，不允许此操作！",
                        };
                }
                else if (result == IfAuditStatus.Passed)
                {
                    // Unlike Pass, Save also refuses a bill whose audit has already passed.
                    return
                        new BillHandleResult()
                        {
                            BillNumberid = retailBackBillEntity.BillNumberId,
                            Type = MsgType.Warn,
                            Message = $"编号为：{retailBackBillEntity.BillCode}的单据已经审核通过，不允许此操作！",
                        };
                }
            }

            // Assigning the property here makes this context visible to SaveCore and the helpers
            // it calls.
            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    // All writes happen before the commit, so any failure inside SaveCore leaves
                    // nothing stored.
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Helpers report expected failures as BillHandleResultException; after
                    // rollback its HandleResult is returned as the outcome instead of propagating.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Unexpected exceptions also roll back, then propagate to the caller
                    // unchanged.
                    DbContext.Rollback();
                    throw;
                }
                // Verification runs only after the commit, so the saved bill stays stored even
                // when Verify reports Error. A new mapper configuration is built on every call,
                // mapping the bill and its detail type onto the auditing parameter types.
                var handleAuditParam = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<RetailBackBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<RetailBackBillDetailEntity, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(retailBackBillEntity);
                var verifyResult = stockHandle.Verify(handleAuditParam);
                // An Error from Verify returns HandleIndexHMainSaveError together with Verify's
                // own message.
                if (verifyResult.Result(AuditingResult.Error))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = retailBackBillEntity.BillNumberId,
                        State = BillHandleState.HandleIndexHMainSaveError,
                        Type = MsgType.Warn,
                        Message = verifyResult.Msg,
                    };
                }
                // NotNeedAudit counts as success; Verify's message travels as MetaData under the
                // WarnWithMetaData type.
                if (verifyResult.Result(AuditingResult.NotNeedAudit))
                {
                    return
                        new BillHandleResult()
                        {
                            BillNumberid = retailBackBillEntity.BillNumberId,
                            State = BillHandleState.Success,
                            Type = MsgType.WarnWithMetaData,
                            MetaData = verifyResult.Msg,
                            Message = $"编号为：{entity.BillCode}的单据保存成功！"
                        };
                }
                else if (verifyResult.Result(AuditingResult.Refused) || verifyResult.Result(AuditingResult.Success))
                {
                    // For Refused or Success, the status is set to VerifyRefused through a fresh
                    // context without a transaction, and the generic success message below
                    // follows.
                    using (var dbcontext = DbContextFacotry.Create())
                    {
                        var updateDto = new BillAuditUpdateDto { BillnumberID = retailBackBillEntity.BillNumberId, BillType = retailBackBillEntity.BillType, UpdateStatus = IfAuditStatus.VerifyRefused };
                        stockHandle.UpdateBillIfAudit(dbcontext, updateDto);
                    }
                }
                // Reached for every Verify outcome other than Error and NotNeedAudit.
                return
                    new BillHandleResult()
                    {
                        BillNumberid = retailBackBillEntity.BillNumberId,
                        Type = MsgType.Success,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！"
                    };

            }
        }
        /// <summary>
        /// 过账
        /// </summary>
        public BillHandleResult Pass(RetailBackBillEntity entity)
        {
            // Rejects a null bill before any state is changed or any context is opened.
            if (entity == null) throw new NullReferenceException("RetailBackBillEntity");
            retailBackBillEntity = entity;
            // Keeps the status read below, because it later decides whether verification runs
            // before posting.
            var ifAudit = IfAuditStatus.NoAudit;
            var stockHandle = IocInstance.Resolve<IBillAuditingProvider>();

            using (var db = DbContextFacotry.Create())
            {
                //判断下是否已存在单据，且已经进入审核环节
                var queryBillStatusDto = new QueryBillStatusDto { BillnumberID = retailBackBillEntity.BillNumberId, BillType = retailBackBillEntity.BillType };
                ifAudit = stockHandle.QueryBillStatus(db, queryBillStatusDto);
                retailBackBillEntity.IfAudit = ifAudit;
                // As in Save, a bill sent back for correction is stored as NoAudit.
                if (ifAudit == IfAuditStatus.VerifyRefused || ifAudit == IfAuditStatus.WaitForCorrect)
                {
                    retailBackBillEntity.IfAudit = IfAuditStatus.NoAudit;
                }
                // Bills waiting for or under verification are refused. A Passed bill is not
                // refused here; it skips verification below and goes straight to posting.
                if (ifAudit == IfAuditStatus.WaitForVerify || ifAudit == IfAuditStatus.Verifying)
                {
                    return
                        new BillHandleResult()
                        {
                            BillNumberid = retailBackBillEntity.BillNumberId,
                            Type = MsgType.Warn,
                            Message = $"编号为：{retailBackBillEntity.BillCode}的单据目前正在审核，不允许此操作！",
                        };
                }
            }

            // Collects the text that PassCore appends (procedure message and points-account
            // check); it is added to the final success message.
            var tempMsgManage = string.Empty;
            // db and the DbContext property refer to the same context, so helpers and this block
            // share one transaction.
            using (var db = DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    // If either limit switch is on, the whole bill is saved again (index, details,
                    // annex, accounts, custom columns) before posting.
                    if (LimitSetting.LIMIT_RETAIL_BACK_BILL || LimitSetting.LIMIT_RETAIL_BACK_MODIFY)
                        SaveCore();
                    // If both switches are off, only the details are rewritten and quantities
                    // dealt with; the stored index is left as it is. BaseUtil is created here
                    // because SaveCore, which would create it, does not run.
                    if (!LimitSetting.LIMIT_RETAIL_BACK_BILL && !LimitSetting.LIMIT_RETAIL_BACK_MODIFY)
                    {
                        BaseUtil = new BaseDomainService(DbContext);
                        BillDetailDTSave();
                        BaseUtil.BillDealQTY(false, retailBackBillEntity.BillNumberId, retailBackBillEntity.BillType);
                    }


                    // Verification is skipped only for a bill whose audit has already passed.
                    if (ifAudit != IfAuditStatus.Passed)
                    {
                        var handleAuditParam = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<RetailBackBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<RetailBackBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper().Map<AuditingReasonParams>(retailBackBillEntity);
                        var verifyResult = stockHandle.Verify(handleAuditParam);
                        // An Error is thrown rather than returned, so the catch below rolls back
                        // the detail writes already made in this transaction.
                        if (verifyResult.Result(AuditingResult.Error))
                        {
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = retailBackBillEntity.BillNumberId,
                                Message = verifyResult.Msg,
                                Type = MsgType.Warn
                            });
                        }
                        // NotNeedAudit commits the saved changes and returns without calling
                        // PassCore, so the bill is saved but not posted.
                        if (verifyResult.Result(AuditingResult.NotNeedAudit))
                        {
                            DbContext.Commit();
                            return
                                new BillHandleResult()
                                {
                                    BillNumberid = retailBackBillEntity.BillNumberId,
                                    State = BillHandleState.Success,
                                    Type = MsgType.WarnWithMetaData,
                                    MetaData = verifyResult.Msg,
                                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                                };
                        }
                        else
                        {
                            // Any other outcome marks the bill VerifyRefused inside the same
                            // transaction, so the mark is rolled back together with the rest if
                            // posting fails.
                            var updateDto = new BillAuditUpdateDto { BillnumberID = retailBackBillEntity.BillNumberId, BillType = retailBackBillEntity.BillType, UpdateStatus = IfAuditStatus.VerifyRefused };
                            stockHandle.UpdateBillIfAudit(DbContext, updateDto);
                        }
                    }

                    // Posting runs last, after saving and verification, and may add text to
                    // tempMsgManage.
                    PassCore(ref tempMsgManage);
                    // The commit covers the save, the audit status update and the posting as one
                    // unit.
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

            // The success text is followed by "\n" and the collected messages. If PassCore added
            // "\nX", the message ends with two line breaks before X; if it added nothing, it ends
            // with a single "\n".
            return
                new BillHandleResult()
                {
                    BillNumberid = retailBackBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = $"编号为：{entity.BillCode}的单据过账成功！" + "\n" + tempMsgManage
                };
        }

        /// <summary>
        /// Recreated around each context (in SaveCore, PassCore or the save branch of Pass), so it
        /// always wraps the current DbContext.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Recreated for each validation pass with the current context and bill.
        /// </summary>
        protected IRetailBackBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 保存核心
        /// </summary>
        private void SaveCore()
        {
            // The order matters: validation precedes any write, and the index is saved before the
            // details so that a new bill's BillNumberId exists when detail rows copy it.
            BaseUtil = new BaseDomainService(DbContext);
            Validator = new RetailBackBillDomainValidator(DbContext, retailBackBillEntity);

            // Runs before any write, so a failed check leaves nothing stored.
            Validator.ProcessValidation();
            BillIndexSave();
            BillDetailDTSave();
            // Annex, multi-account and custom-column writes all use the BillNumberId, which
            // BillIndexSave may just have replaced.
            BaseUtil.SaveAnnex(retailBackBillEntity.BillType, retailBackBillEntity.FileIDList, retailBackBillEntity.BillNumberId);
            BaseUtil.SaveMultAtype(retailBackBillEntity.MultAType, retailBackBillEntity.BillNumberId, retailBackBillEntity.BillType);
            // Called with false, as in the save branch of Pass.
            BaseUtil.BillDealQTY(false, retailBackBillEntity.BillNumberId, retailBackBillEntity.BillType);
            BaseUtil.CustomColumnsSave(retailBackBillEntity.BillNumberId, (int)retailBackBillEntity.BillType, retailBackBillEntity.UserDefineIndex, retailBackBillEntity.UserDefineDetail);
            // With setting "0" the code seed is stored at save time; with "2" it is stored at
            // posting time in PassCore instead.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(retailBackBillEntity.BillNumberId, retailBackBillEntity.BillDate, retailBackBillEntity.BillType, retailBackBillEntity.BillCode);
            }
        }
        /// <summary>
        /// 过账核心
        /// </summary>
        private void PassCore(ref string okResultMsg)
        {
            // The posting checks run with a fresh validator, even when SaveCore has just validated
            // the bill for saving.
            Validator = new RetailBackBillDomainValidator(DbContext, retailBackBillEntity);
            Validator.PassProcessValidation();

            BaseUtil = new BaseDomainService(DbContext);

            // Draft bills do not touch the original sale. For other bills, each detail that refers
            // to an original retail line adds its returned quantities to that line's returned
            // totals.
            if (!retailBackBillEntity.Draft)
            {
                foreach (var item in retailBackBillEntity.Details)
                {
                    if (item.OldBillNumberId != 0)
                    {
                        // ISNULL treats a missing total as zero. For example, an original line
                        // with BackQty 2 and a detail returning Qty 3 ends with BackQty 5;
                        // BackFloatQty is handled the same way.
                        const string updateSql = "UPDATE Bill_retailBill SET BackQty=ISNULL(BackQty,0)+@qty,BackFloatQty=ISNULL(BackFloatQty,0)+@floatqty WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid ";
                        var para = new SqlDbParameters();
                        para.Add("@qty", item.Qty);
                        para.Add("@floatqty", item.FloatQty);
                        para.Add("@oldbillnumberid", item.OldBillNumberId);
                        para.Add("@oldid", item.OldBillID);
                        DbContext.Execute(updateSql, para, DbContext.Transaction);
                    }
                }
            }

            var result = 0;
            var outMsg = string.Empty;
            try
            {
                // The posting procedure receives the current user as Poster and reports through
                // the @intReturn and @strMsg output parameters, read back after the call.
                var para = new SqlDbParameters();
                para.Add("@Poster", SessionManager.EID);
                para.Add("@intBillNumberID", retailBackBillEntity.BillNumberId);
                para.Add("@intBillType", (int)retailBackBillEntity.BillType);
                para.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                para.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                DbContext.Execute("GP_Post_Retail", para, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                result = para.Get<int>("@intReturn");
                outMsg = para.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call is handed to ThrowError as a SqlFramError.
                BillHandleResultException.ThrowError(true, ErrorType.SqlFramError, ex);
            }
            // A negative return code is a failure. The procedure's own message is used when it is
            // not empty; otherwise the generic text shows the code, e.g. 【-3】.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(outMsg), outMsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{result}】");
            }

            // With setting "2" the code seed is stored only once posting has succeeded.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(retailBackBillEntity.BillNumberId, retailBackBillEntity.BillDate, retailBackBillEntity.BillType, retailBackBillEntity.BillCode);
            }


            // Promotion prices are dealt with only for bills without a member card (VipId zero or
            // negative).
            if (retailBackBillEntity.VipId <= 0)
            {
                BaseUtil.DealPromotePrice((int)retailBackBillEntity.BillType, retailBackBillEntity.BillNumberId, retailBackBillEntity.BillDate, retailBackBillEntity.BID,
                       retailBackBillEntity.DealBID, retailBackBillEntity.KInID, retailBackBillEntity.CID, retailBackBillEntity.SID, retailBackBillEntity.EID);
            }

            #region 积分账户
            // For member bills, a non-empty procedure message is appended after a line break, and
            // CheckVipJF may append further text through the same reference.
            if (retailBackBillEntity.VipId > 0)
            {
                if (outMsg != "")
                {
                    okResultMsg = okResultMsg + "\n" + outMsg;
                }
                BaseUtil.CheckVipJF(retailBackBillEntity.VipId, retailBackBillEntity.MultAType, ref okResultMsg);
            }
            #endregion
        }

        #region 加载单据
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <returns></returns>
        public RetailBackBill_LoadBillOutputEntity LoadBill(long billNumberID)
        {

            // If the main query finds no row, MessageException is thrown, so the empty instance
            // created here is never returned.
            var tempReturn = new RetailBackBill_LoadBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                var parama = new SqlDbParameters();
                parama.Add("@billNumberID", billNumberID);
                // The main row and the details are read by two stored procedures on the same
                // context; only the first row of the main query is used.
                var main = db.Query<RetailBackBill_LoadBillOutputEntity>("[Web_Stat_RetailBillIndexDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (main == null)
                    throw new MessageException("单据不存在");
                tempReturn = main;
                // The detail list replaces Details on the loaded main row.
                var details = db.Query<RetailBackBillOutputDetailEntity>("[Web_Stat_RetailBackBillDetailDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure)
                           .ToList();
                tempReturn.Details = details;
            }
            return tempReturn;
        }
        #endregion

        #region BillIndexSave BillDetailDTSave
        private void BillIndexSave()
        {

            // A BillNumberId of -1 marks a new bill: the index is inserted and the procedure's
            // returned number becomes the bill's number; any other value updates the existing
            // index.
            if (retailBackBillEntity.BillNumberId == -1)
            {
                int returnValue = 0;
                try
                {
                    var parama = new SqlDbParameters();
                    parama.Add("@BillDate", retailBackBillEntity.BillDate);
                    parama.Add("@BillCode", retailBackBillEntity.BillCode);
                    parama.Add("@BillType", retailBackBillEntity.BillType);
                    // A bill counts as multi-account when more than one account entry is present,
                    // e.g. two entries give true and one gives false.
                    parama.Add("@IfMulAccount", retailBackBillEntity.MultAType.Count > 1);
                    parama.Add("@AID", retailBackBillEntity.AID);
                    parama.Add("@BID", retailBackBillEntity.BID);
                    parama.Add("@DealBID", retailBackBillEntity.DealBID);
                    parama.Add("@EID", retailBackBillEntity.EID);
                    parama.Add("@KInID", retailBackBillEntity.KInID);
                    parama.Add("@DID", retailBackBillEntity.DID);
                    parama.Add("@SID", retailBackBillEntity.SID);
                    parama.Add("@CID", retailBackBillEntity.CID);
                    parama.Add("@Rate", retailBackBillEntity.Rate);
                    parama.Add("@Maker", retailBackBillEntity.Maker);
                    parama.Add("@TotalMoney", retailBackBillEntity.TotalMoney);
                    parama.Add("@NTotalMoney", retailBackBillEntity.NTotalMoney);
                    parama.Add("@DiscountMoney", retailBackBillEntity.DiscountMoney);
                    parama.Add("@NDiscountMoney", retailBackBillEntity.NDiscountMoney);
                    parama.Add("@ServiceDiscountMoney", retailBackBillEntity.ServiceDiscountMoney);
                    parama.Add("@NServiceDiscountMoney", retailBackBillEntity.NServiceDiscountMoney);
                    parama.Add("@TaxMoney", retailBackBillEntity.TaxMoney);
                    parama.Add("@NTaxMoney", retailBackBillEntity.NTaxMoney);
                    parama.Add("@TotalInMoney", retailBackBillEntity.TotalInMoney);
                    parama.Add("@NTotalInMoney", retailBackBillEntity.NTotalInMoney);
                    parama.Add("@NChange", retailBackBillEntity.NChange);
                    parama.Add("@Change", retailBackBillEntity.Change);
                    parama.Add("@PreferenceMoney", retailBackBillEntity.PreferenceMoney);
                    parama.Add("@NPreferenceMoney", retailBackBillEntity.NPreferenceMoney);
                    parama.Add("@TotalQty", retailBackBillEntity.TotalQty);
                    parama.Add("@Discount", retailBackBillEntity.Discount);
                    parama.Add("@Tax", retailBackBillEntity.Tax);
                    parama.Add("@Period", retailBackBillEntity.Period);
                    parama.Add("@Explain", retailBackBillEntity.Explain);
                    parama.Add("@Comment", retailBackBillEntity.Comment);
                    // New indexes are always inserted as drafts, whatever the entity's Draft flag
                    // says.
                    parama.Add("@Draft", true);
                    // Carries the status chosen in Save or Pass, e.g. NoAudit for a bill that was
                    // sent back for correction.
                    parama.Add("@IfAudit", retailBackBillEntity.IfAudit);
                    parama.Add("@PrePriceNum", retailBackBillEntity.PrePriceNum);

                    parama.Add("@IsInvoiceRefer", retailBackBillEntity.IsInvoiceRefer);
                    parama.Add("@InvoiceMoney", retailBackBillEntity.InvoiceMoney);
                    parama.Add("@NInvoiceMoney", retailBackBillEntity.NInvoiceMoney);
                    parama.Add("@IsFromPos", retailBackBillEntity.IsFromPos);
                    parama.Add("@ImportType", retailBackBillEntity.ImportType);
                    parama.Add("@ATID", retailBackBillEntity.ATID);
                    parama.Add("@ARAPACID", retailBackBillEntity.ARAPACID);
                    parama.Add("@VipCardID", retailBackBillEntity.VipId);
                    // The output parameter carries the new BillNumberId, or a negative code on
                    // failure.
                    parama.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    DbContext.Execute("Gp_InsertRetailIndex", parama, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    returnValue = parama.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // A SQL error of severity 16 with a message passes that message through; any
                    // other failure is replaced by a generic index-creation message.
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

                // A negative result is reported with its code appended to the message.
                if (returnValue < 0) BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {returnValue}");
                // All later steps in SaveCore (details, annex, accounts, seed) read this number.
                retailBackBillEntity.BillNumberId = returnValue;
            }
            else
            {
                // The update path records the current session user as Reviser rather than the
                // entity's Maker, and also sends KOutID, which the insert does not.
                int returnValue = 0;
                string outMsg = string.Empty;
                try
                {
                    var parama = new SqlDbParameters();
                    parama.Add("@BillNumberId", retailBackBillEntity.BillNumberId);
                    parama.Add("@BillDate", retailBackBillEntity.BillDate);
                    parama.Add("@BillCode", retailBackBillEntity.BillCode);
                    parama.Add("@BillType", retailBackBillEntity.BillType);
                    parama.Add("@IfMulAccount", retailBackBillEntity.MultAType.Count > 1);
                    parama.Add("@AID", retailBackBillEntity.AID);
                    parama.Add("@BID", retailBackBillEntity.BID);
                    parama.Add("@DealBID", retailBackBillEntity.DealBID);
                    parama.Add("@EID", retailBackBillEntity.EID);
                    parama.Add("@KOutID", retailBackBillEntity.KOutID);
                    parama.Add("@KInID", retailBackBillEntity.KInID);
                    parama.Add("@DID", retailBackBillEntity.DID);
                    parama.Add("@SID", retailBackBillEntity.SID);
                    parama.Add("@CID", retailBackBillEntity.CID);
                    parama.Add("@Rate", retailBackBillEntity.Rate);
                    parama.Add("@Reviser", SessionManager.EID);
                    parama.Add("@TotalMoney", retailBackBillEntity.TotalMoney);
                    parama.Add("@NTotalMoney", retailBackBillEntity.NTotalMoney);
                    parama.Add("@DiscountMoney", retailBackBillEntity.DiscountMoney);
                    parama.Add("@NDiscountMoney", retailBackBillEntity.NDiscountMoney);
                    parama.Add("@ServiceDiscountMoney", retailBackBillEntity.ServiceDiscountMoney);
                    parama.Add("@NServiceDiscountMoney", retailBackBillEntity.NServiceDiscountMoney);
                    parama.Add("@TaxMoney", retailBackBillEntity.TaxMoney);
                    parama.Add("@NTaxMoney", retailBackBillEntity.NTaxMoney);
                    parama.Add("@TotalInMoney", retailBackBillEntity.TotalInMoney);
                    parama.Add("@NTotalInMoney", retailBackBillEntity.NTotalInMoney);
                    parama.Add("@NChange", retailBackBillEntity.NChange);
                    parama.Add("@Change", retailBackBillEntity.Change);
                    parama.Add("@PreferenceMoney", retailBackBillEntity.PreferenceMoney);
                    parama.Add("@NPreferenceMoney", retailBackBillEntity.NPreferenceMoney);
                    parama.Add("@TotalQty", retailBackBillEntity.TotalQty);
                    parama.Add("@Discount", retailBackBillEntity.Discount);
                    parama.Add("@Tax", retailBackBillEntity.Tax);
                    parama.Add("@Period", retailBackBillEntity.Period);
                    parama.Add("@Explain", retailBackBillEntity.Explain);
                    parama.Add("@Comment", retailBackBillEntity.Comment);
                    parama.Add("@IfAudit", retailBackBillEntity.IfAudit);
                    parama.Add("@PrePriceNum", retailBackBillEntity.PrePriceNum);
                    parama.Add("@IsInvoiceRefer", retailBackBillEntity.IsInvoiceRefer);
                    parama.Add("@InvoiceMoney", retailBackBillEntity.InvoiceMoney);
                    parama.Add("@NInvoiceMoney", retailBackBillEntity.NInvoiceMoney);
                    parama.Add("@IsFromPos", retailBackBillEntity.IsFromPos);
                    parama.Add("@ImportType", retailBackBillEntity.ImportType);
                    parama.Add("@ATID", retailBackBillEntity.ATID);
                    parama.Add("@ARAPACID", retailBackBillEntity.ARAPACID);
                    parama.Add("@VipCardID", retailBackBillEntity.VipId);
                    parama.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parama.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    DbContext.Execute("Gp_UpdateRetailIndex", parama, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    returnValue = parama.Get<int>("@intReturn");
                    outMsg = parama.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // SQL errors are handled as in the insert path, with an update-specific
                    // fallback message.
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

                // Of the negative return codes, only -1 is passed to ThrowError as a true
                // condition, with the invalid-or-deleted-draft message.
                if (returnValue < 0)
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
            }
        }
        private void BillDetailDTSave()
        {
            // The names must match the columns expected by the table-valued @details parameter of
            // Gp_InsertRetailBackBillDT. Each column is added by name only, so it holds strings
            // and values are converted when assigned.
            var columns = new[] { "BillNumberID", "PID", "Remarks", "ID", "TeamNo", "IsInputCostPrice", "InputCostPrice", "GoodsCostOrder", "GoodsNumber",
                                            "ProduceDate","ValidDate", "GoodsCostPrice","GoodsCostTotal", "CostPrice", "SID", "Qty", "UID", "Price", "NPrice", "Total", "NTotal", "Discount", "DiscountPrice",
                                            "NDiscountPrice", "DiscountTotal", "NDiscountTotal", "Tax", "TaxPrice", "NTaxPrice", "TaxTotal", "NTaxTotal", "TaxMoney", "NTaxMoney",
                                            "MUID", "IsBaseUnitID","MQty", "MUnitRate", "MUnitMsg", "MPrice", "NMPrice", "MDiscountPrice", "NMDiscountPrice", "MTaxPrice",
                                            "NMTaxPrice", "FloatUID", "FloatUnitRate", "FloatUnitMsg", "FloatQty", "CargoID", "ItemID", "InvoiceQty", "InvoiceFloatQty",
                                            "InvoiceMoney", "NInvoiceMoney", "IsGift", "OldBillID", "OldBillNumberId", "OldBillType", "PosID", "ReferCostPrice","PriceStyle",
                                            "IfPromotion", "PriceSource", "ShowOrder", "Draft", "RedWord", "KID", "EID", "IsService", "CostPriceSource" };
            // Line numbers start at 1 and are shared by a detail's row, its serials and its
            // promotions, because the appenders get the value before it is incremented.
            var noShowOrder = 1;
            var detailsDT = new DataTable();
            var serials = new List<SerialEntity>();
            var promotions = new List<PromotionEntity>();
            foreach (var column in columns)
            {
                detailsDT.Columns.Add(column);
            }
            foreach (var detail in retailBackBillEntity.Details)
            {
                // The remaining-quantity check runs only for details that refer to an original
                // bill, and only when the QtySaleBack setting is on.
                if (detail.OldBillNumberId > 0 && UserConfigSetting.QtySaleBack)
                {
                    // The row is found only if enough quantity remains on the original line. For
                    // example, with Qty 10 and BackQty 7 only 3 remain, so returning 4 finds no
                    // row.
                    const string sql = "SELECT ISNULL(Qty,0) AS Qty FROM Bill_RetailBill WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid AND (ISNULL(Qty,0)-ISNULL(BackQty,0))>=@qty AND (ISNULL(FloatQty,0)-ISNULL(BackFloatQty,0))>=@floatqty";
                    var param = new SqlDbParameters();
                    param.Add("@qty", detail.Qty);
                    param.Add("@floatqty", detail.FloatQty);
                    param.Add("@oldbillnumberid", detail.OldBillNumberId);
                    param.Add("@oldid", detail.OldBillID);
                    var o = DbContext.Query(sql, param, DbContext.Transaction).FirstOrDefault();
                    // A missing row is reported only when the bill is a draft.
                    BillHandleResultException.ThrowError(o == null && retailBackBillEntity.Draft, "按单退货的商品数量不能大于原零售单的商品数量！");
                }

                BaseUtil.AppendSerialToTable(serials, detail.Serial, detail.Remarks1, detail.Remarks2, retailBackBillEntity.BillNumberId, noShowOrder);
                BaseUtil.AppendPromotionToTable(promotions, detail.PromotionIDs, retailBackBillEntity.BillNumberId, noShowOrder);
                var row = detailsDT.NewRow();
                row["BillNumberID"] = retailBackBillEntity.BillNumberId;
                row["PID"] = detail.PID;
                row["Remarks"] = detail.Remarks;
                row["ID"] = detail.ID;
                row["TeamNo"] = detail.TeamNo;
                row["IsInputCostPrice"] = detail.IsInputCostPrice;
                row["InputCostPrice"] = detail.InputCostPrice;
                row["GoodsCostOrder"] = detail.GoodsCostOrder;
                row["GoodsNumber"] = detail.GoodsNumber;
                row["ProduceDate"] = detail.ProduceDate;
                row["ValidDate"] = detail.ValidDate;
                // The cost price is kept when Costing is 1 or 3, or when it is 4 and the item's
                // CostingMethod is 1 or 3; otherwise -1 is stored. For example, Costing 4 with
                // method 2 gives -1.
                row["GoodsCostPrice"] = UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && (detail.CostingMethod == 3 || detail.CostingMethod == 1)) ? detail.GoodsCostPrice : -1;
                row["GoodsCostTotal"] = detail.GoodsCostTotal;
                row["CostPrice"] = detail.CostPrice;
                // A detail without its own SID (value 0) takes the header's SID.
                row["SID"] = detail.SID == 0 ? retailBackBillEntity.SID : detail.SID;
                row["Qty"] = detail.Qty;
                row["UID"] = detail.UID;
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
                // Marks whether the line's MUID equals its UID, stored as 1 or 0.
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
                row["InvoiceFloatQty"] = detail.InvoiceFloatQty;
                row["InvoiceMoney"] = detail.InvoiceMoney;
                row["NInvoiceMoney"] = detail.NInvoiceMoney;
                row["IsGift"] = detail.IsGift ? 1 : 0;
                row["OldBillID"] = detail.OldBillID;
                row["OldBillNumberId"] = detail.OldBillNumberId;
                row["OldBillType"] = detail.OldBillType;
                row["PosID"] = detail.PosID;
                row["ReferCostPrice"] = detail.ReferCostPrice;
                row["PriceStyle"] = detail.PriceStyle;
                row["IfPromotion"] = detail.IfPromotion;
                row["PriceSource"] = detail.PriceSource;
                // Consumes the current number and advances it for the next detail, e.g. the first
                // detail gets 1 and the second 2.
                row["ShowOrder"] = noShowOrder++;
                // Every row copies the header's Draft and RedWord flags, so detail rows match the
                // bill's state.
                row["Draft"] = retailBackBillEntity.Draft;
                row["RedWord"] = retailBackBillEntity.RedWord;
                row["KID"] = detail.KID;
                row["EID"] = detail.EID;
                row["IsService"] = detail.IsService;
                row["CostPriceSource"] = detail.CostPriceSource;
                detailsDT.Rows.Add(row);
            }
            try
            {
                var parama = new SqlDbParameters();
                // Details, serials and promotions go to one procedure call in the open
                // transaction, so all of them are stored or none are.
                parama.Add("@details", detailsDT);
                parama.Add("@Serials", serials.ToDataTable());
                parama.Add("@promotions", promotions.ToDataTable());
                DbContext.Execute("Gp_InsertRetailBackBillDT", parama, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // SQL errors of severity 16 with a message pass that message through; other
                // failures get a generic detail-creation message.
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
    }
}
