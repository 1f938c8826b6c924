/*
 * Saves and posts retail return bills to the database, and loads them back for display or batch
 * printing. Save and Pass first read the bill's audit status in a short-lived context and stop
 * early for bills under audit (Save also stops for approved ones). They then open a second
 * context, kept in IDbContext with an open transaction, which SaveCore, BillIndexSave,
 * BillDetailDTSave and PassCore all write through. Those private steps also read the bill from
 * retailBackBillEntity, so they only work after Save or Pass has set both. A
 * BillHandleResultException rolls the transaction back and becomes the method's return value,
 * while any other exception rolls back and propagates. Once the data is written, the bill is
 * mapped to audit parameters and verified, and the result decides whether to return an audit
 * confirmation or mark the bill as needing no audit.
 */
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Validation;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain
{
    public class RetailBackBillDomainService : IRetailBackBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Used only by the index and detail saves, which log each database failure before turning
        /// it into a bill error.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        private MultipleAccountAsBillService multAccountAsBillService;

        public RetailBackBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// Transactional context for the current Save or Pass call. Every private write step passes
        /// it and its Transaction, so it must be created and BeginTransaction called before
        /// SaveCore, BillDetailDTSave or PassCore run.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// Bill being processed, set at the start of Save and Pass and changed along the way
        /// (IfAudit, and BillNumberId for a new bill). Because it lives on the instance, a second
        /// call on the same instance replaces it.
        /// </summary>
        protected RetailBackBillEntity retailBackBillEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Recreated around IDbContext before each use, so it always wraps the context of the
        /// current call.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        protected IRetailBackBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Returns a BillHandleResult for every outcome the code expects: status refusals,
        /// validation or database errors raised as BillHandleResultException, verification errors,
        /// audit confirmation, or success. Only unexpected exceptions propagate.
        /// </summary>
        public BillHandleResult Save(RetailBackBillEntity entity)
        {
            if (entity == null)
            {
                throw new System.NullReferenceException(nameof(entity));
            }
            this.retailBackBillEntity = entity;
            IBillAuditingProvider _auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            // The status read uses its own context, which is disposed before the write transaction
            // opens, so this read is not part of that transaction.
            using (var dbContext = DbContextFacotry.Create())
            {
                var queryParams = new QueryBillStatusDto()
                {
                    BillnumberID = retailBackBillEntity.BillNumberId,
                    BillType = retailBackBillEntity.BillType
                };
                var isAuditabled = _auditingProvider.QueryBillStatus(dbContext, queryParams);
                // The stored status is copied onto the bill and becomes the @IfAudit that
                // BillIndexSave writes. A rejected (TurnDown) or NoNeedAudit bill is reset to
                // OriginalDraft, so a rejected bill saved again goes back to draft.
                this.retailBackBillEntity.IfAudit = isAuditabled;
                if (isAuditabled == IfAuditStatus.TurnDown || isAuditabled == IfAuditStatus.NoNeedAudit)
                {
                    this.retailBackBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Bills waiting for audit or under audit are refused with an error result before
                // anything is written. Approved bills are refused just below, and every other
                // status falls through to the save.
                if (isAuditabled == IfAuditStatus.Auditing || isAuditabled == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = entity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{entity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
                if (isAuditabled == IfAuditStatus.AuditedPass)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = entity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{entity.BillCode}的单据已经审核通过，不允许此操作！"
                    };
                }
            }

            // Assigned to the field before the using block so the private steps see the same
            // context; the using disposes it when the method returns.
            this.IDbContext = DbContextFacotry.Create();
            using (this.IDbContext)
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    this.SaveCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException bilhex)
                {
                    this.IDbContext.Rollback();
                    return bilhex.HandleResult;
                }
                catch
                {
                    this.IDbContext.Rollback();
                    throw;
                }
                // Verification runs only after the commit, so every result below, Error included,
                // is returned with the bill already saved. The mapping configuration is rebuilt on
                // each call and covers the header and detail entity types.
                var configCopy = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<RetailBackBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<RetailBackBillDetailEntity, AuditingReasonDetailsParams>();
                });
                var mapperCopy = configCopy.CreateMapper();
                var auditParams = mapperCopy.Map<AuditingReasonParams>(this.retailBackBillEntity);
                // The user-defined header and detail values are copied onto the mapped parameters
                // explicitly after mapping.
                auditParams.UserDefineIndex = this.retailBackBillEntity.UserDefineIndex;
                auditParams.UserDefineDetail = this.retailBackBillEntity.UserDefineDetail;
                var verifyResult = _auditingProvider.Verify(auditParams);

                // Returns the verifier's message with State Error. The committed save is not
                // undone here.
                if (verifyResult.Result(AuditingResult.Error))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.retailBackBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = verifyResult.Msg
                    };
                }
                // Success state with the verifier's message in MetaData so the caller can ask for
                // audit confirmation. The audit status is left as BillIndexSave wrote it.
                if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.retailBackBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = verifyResult.Msg,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！"
                    };
                }
                // When no audit rule is set or none matches, the bill is marked NoNeedAudit in a
                // fresh context after the commit. Any other result leaves the written status and
                // falls through to the plain OK result.
                if (verifyResult.Result(AuditingResult.NotSet)
                    || verifyResult.Result(AuditingResult.NotMatchConditions))
                {
                    using (var db = DbContextFacotry.Create())
                    {
                        var updateParams = new BillAuditUpdateDto()
                        {
                            BillnumberID = this.retailBackBillEntity.BillNumberId,
                            BillType = this.retailBackBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        _auditingProvider.UpdateBillIfAudit(db, updateParams);
                    }
                }
                return new BillHandleResult()
                {
                    BillNumberid = this.retailBackBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！"
                };
            }
        }

        /// <summary>
        /// Posts a return bill. Depending on the limit flags it first saves the whole bill or only
        /// rewrites its details, then verifies audit, then posts through PassCore, all in one
        /// transaction. Unlike Save, a verification error also rolls back the written data.
        /// </summary>
        public BillHandleResult Pass(RetailBackBillEntity entity)
        {
            if (entity == null)
            {
                throw new System.NullReferenceException(nameof(RetailBackBillEntity));
            }
            this.retailBackBillEntity = entity;
            // Holds the stored status as read, before the OriginalDraft reset below changes the
            // entity, so the later verification check works from the status in the database.
            var oldIfAudit = IfAuditStatus.OriginalDraft;
            var _auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            using (var dbContext = DbContextFacotry.Create())
            {
                var queryParams = new QueryBillStatusDto()
                {
                    BillnumberID = this.retailBackBillEntity.BillNumberId,
                    BillType = this.retailBackBillEntity.BillType
                };
                var isAuditabled = oldIfAudit = _auditingProvider.QueryBillStatus(dbContext, queryParams);
                this.retailBackBillEntity.IfAudit = isAuditabled;
                if (isAuditabled == IfAuditStatus.TurnDown || isAuditabled == IfAuditStatus.NoNeedAudit)
                {
                    this.retailBackBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Unlike Save, AuditedPass is not refused here: an approved bill can be posted,
                // and it skips the audit verification further down.
                if (isAuditabled == IfAuditStatus.Auditing || isAuditabled == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = entity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{entity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }
            string resultMsg = string.Empty;
            this.IDbContext = DbContextFacotry.Create();
            using (this.IDbContext)
            {
                this.IDbContext.BeginTransaction();
                // Needed before the branch below, because the path that calls BillDetailDTSave
                // directly never goes through SaveCore, and BillDetailDTSave uses BaseUtil.
                this.BaseUtil = new BaseDomainService(IDbContext);
                try
                {
                    // The second test is the negation of the first, so exactly one branch runs.
                    // With either limit flag set, the full SaveCore runs with validation and index
                    // save. With both clear, only the details are rewritten and quantities
                    // recomputed under the bill's existing BillNumberId, with no index save to
                    // issue a new one.
                    if (LimitSetting.LIMIT_RETAIL_BACK_BILL || LimitSetting.LIMIT_RETAIL_BACK_MODIFY)
                    {
                        this.SaveCore();
                    }
                    if (!LimitSetting.LIMIT_RETAIL_BACK_BILL
                        && !LimitSetting.LIMIT_RETAIL_BACK_MODIFY)
                    {
                        BillDetailDTSave();
                        BaseUtil = new BaseDomainService(IDbContext);
                        BaseUtil.BillDealQTY(false, retailBackBillEntity.BillNumberId, retailBackBillEntity.BillType);
                    }
                    // Only bills that were not already approved are verified. An approved bill
                    // goes straight to posting.
                    if (oldIfAudit != IfAuditStatus.AuditedPass)
                    {
                        var configCopy = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<RetailBackBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<RetailBackBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        var mapperCopy = configCopy.CreateMapper();
                        var auditParams = mapperCopy.Map<AuditingReasonParams>(this.retailBackBillEntity);
                        auditParams.UserDefineIndex = this.retailBackBillEntity.UserDefineIndex;
                        auditParams.UserDefineDetail = this.retailBackBillEntity.UserDefineDetail;
                        var verifyResult = _auditingProvider.Verify(auditParams);

                        if (verifyResult.Result(AuditingResult.Error))
                        {
                            // Thrown rather than returned, so the catch below rolls back
                            // everything this transaction has written.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = this.retailBackBillEntity.BillNumberId,
                                Message = verifyResult.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        // Commits what has been saved so far and returns without calling PassCore,
                        // so the bill is saved but not posted until the caller confirms.
                        if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            this.IDbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = this.retailBackBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = verifyResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }
                        // Any result other than Error or WithAuditConfirm marks the bill
                        // NoNeedAudit inside the same transaction, so the mark is rolled back if
                        // posting fails.
                        var updateParams = new BillAuditUpdateDto()
                        {
                            BillnumberID = this.retailBackBillEntity.BillNumberId,
                            BillType = this.retailBackBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        _auditingProvider.UpdateBillIfAudit(this.IDbContext, updateParams);
                    }
                    // resultMsg starts empty and only gains text on the VIP path of PassCore.
                    PassCore(ref resultMsg);
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException bilhex)
                {
                    this.IDbContext.Rollback();
                    return bilhex.HandleResult;
                }
                catch
                {
                    this.IDbContext.Rollback();
                    throw;
                }
            }
            // The success text is followed by a newline and resultMsg, which may be empty.
            return new BillHandleResult()
            {
                BillNumberid = retailBackBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据过账成功！" + "\n" + resultMsg
            };
        }

        /// <summary>
        /// Runs with the transaction already open. The order matters: validation before any write,
        /// then the index, which issues the BillNumberId for a new bill, then the details and the
        /// rest, which all key on that id.
        /// </summary>
        private void SaveCore()
        {

            this.BaseUtil = new BaseDomainService(this.IDbContext);
            this.Validator = new RetailBackBillDomainValidator(this.IDbContext, retailBackBillEntity);
            // Validation comes before any write, so a validation failure leaves nothing for the
            // rollback to undo from this step.
            this.Validator.ProcessValidation(true, false);

            this.BillIndexSave();
            this.BillDetailDTSave();
            this.BaseUtil.SaveAnnex(retailBackBillEntity.BillType, retailBackBillEntity.FileIDList, retailBackBillEntity.BillNumberId);
            this.BaseUtil.SaveMultAtype(retailBackBillEntity.MultAType, retailBackBillEntity.BillNumberId, retailBackBillEntity.BillType);
            this.BaseUtil.BillDealQTY(false, retailBackBillEntity.BillNumberId, retailBackBillEntity.BillType);
            this.BaseUtil.CustomColumnsSave(retailBackBillEntity.BillNumberId, (int)retailBackBillEntity.BillType, retailBackBillEntity.UserDefineIndex, retailBackBillEntity.UserDefineDetail);

            // A BillCodeCreateTime of "0" stores the bill code seed at save time, and "2" stores
            // it in PassCore after posting. Any other value stores it in neither place.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(retailBackBillEntity.BillNumberId, retailBackBillEntity.BillDate, retailBackBillEntity.BillType, retailBackBillEntity.BillCode);
            }
        }

        /// <summary>
        /// Validates for posting, runs the posting procedure in the open transaction, then handles
        /// the code seed and either promotion prices or VIP points. okResultMsg collects the
        /// messages that Pass appends to its success text.
        /// </summary>
        private void PassCore(ref string okResultMsg)
        {
            this.Validator = new RetailBackBillDomainValidator(this.IDbContext, retailBackBillEntity);
            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(IDbContext);

            int returnValue = 0;
            string strMsg = string.Empty;
            try
            {
                var param = new SqlDbParameters();
                // The poster is the session user, not the bill's EID.
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", retailBackBillEntity.BillNumberId);
                param.Add("@intBillType", (int)retailBackBillEntity.BillType);
                param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                this.IDbContext.Execute("GP_Post_Retail", param, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                returnValue = param.Get<int>("@intReturn");
                strMsg = param.Get<string>("@strMsg");
            }
            catch (System.Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // A negative code fails the post with the procedure's own message if it gave one.
            // Otherwise it uses the generic message with the code appended, for example -3 with an
            // empty message ends in 【-3】.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{returnValue}】");
            }
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(retailBackBillEntity.BillNumberId, retailBackBillEntity.BillDate, retailBackBillEntity.BillType, retailBackBillEntity.BillCode);
            }
            // A VipId of 0 or less takes the promotion price path. A VipId above 0 takes the VIP
            // path below, so exactly one of the two runs.
            if (!(retailBackBillEntity.VipId > 0))
            {
                this.BaseUtil.DealPromotePrice((int)retailBackBillEntity.BillType, retailBackBillEntity.BillNumberId, retailBackBillEntity.BillDate, retailBackBillEntity.BID, retailBackBillEntity.DealBID, retailBackBillEntity.KInID, retailBackBillEntity.CID, retailBackBillEntity.SID, retailBackBillEntity.EID);
            }
            if (retailBackBillEntity.VipId > 0)
            {
                // The procedure's message reaches the caller only for VIP bills. On the promotion
                // path it is not added to okResultMsg.
                if (strMsg != string.Empty) okResultMsg += "\n" + strMsg;
                this.BaseUtil.CheckVipJF(retailBackBillEntity.VipId, retailBackBillEntity.MultAType, ref okResultMsg);
            }

        }

        /// <summary>
        /// Opens and disposes its own context for a single load.
        /// </summary>
        public RetailBackBill_LoadBillOutputEntity LoadBill(long billNumberID)
        {
            RetailBackBill_LoadBillOutputEntity ret = new RetailBackBill_LoadBillOutputEntity();
            using (var db = this.DbContextFacotry.Create())
            {
                ret = LoadBillDataSoure(billNumberID, ret, db);
            }
            return ret;
        }

        /// <summary>
        /// Uses the caller's context and leaves it open, so one connection can serve many bills in
        /// a batch.
        /// </summary>
        public RetailBackBill_LoadBillOutputEntity BacthPrintBill(long billNumberID, IDbContext db)
        {
            RetailBackBill_LoadBillOutputEntity ret = new RetailBackBill_LoadBillOutputEntity();

            ret = LoadBillDataSoure(billNumberID, ret, db);

            return ret;
        }

        /// <summary>
        /// The outputEntity argument is replaced by the queried master row, so callers must use the
        /// return value rather than the object they passed in.
        /// </summary>
        private RetailBackBill_LoadBillOutputEntity LoadBillDataSoure(long billNumberID, RetailBackBill_LoadBillOutputEntity outputEntity, IDbContext db)
        {
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@billNumberID", billNumberID);
            var inputEntity = new
            {
                BillNumberID = billNumberID
            };
            // Only the first row of the master query is used, and an empty result throws
            // MessageException.
            var retailBackBillMaster = db.Query<RetailBackBill_LoadBillOutputEntity>("[Web_Stat_RetailBillIndexDraftQuery]",
                inputEntity, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
            if (retailBackBillMaster == null) throw new MessageException("单据不存在");
            outputEntity = retailBackBillMaster;
            // The detail query takes the same BillNumberID argument and is enumerated by ToList
            // below, while db is still open.
            var billDetailLists = from t in db.Query<RetailBackBillOutputDetailEntity>("[Web_Stat_RetailBackBillDetailDraftQuery]",
                                  inputEntity, commandType: System.Data.CommandType.StoredProcedure)
                                  select t;
            outputEntity.Details = billDetailLists.ToList();
            return outputEntity;
        }

        /// <summary>
        /// 保存单据索引
        /// </summary>
        private void BillIndexSave()
        {
            // A BillNumberId of -1 marks a bill that has no index row yet and is inserted. Any
            // other id updates the existing index.
            if (retailBackBillEntity.BillNumberId == -1)
            {
                int returnValue = 0;

                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BillDate", retailBackBillEntity.BillDate);
                    param.Add("@BillCode", retailBackBillEntity.BillCode);
                    param.Add("@BillType", retailBackBillEntity.BillType);
                    // True only for more than one account entry: two entries send true, one sends
                    // false.
                    param.Add("@IfMulAccount", retailBackBillEntity.MultAType.Count > 1);
                    param.Add("@AID", retailBackBillEntity.AID);
                    param.Add("@BID", retailBackBillEntity.BID);
                    param.Add("@DealBID", retailBackBillEntity.DealBID);
                    param.Add("@EID", retailBackBillEntity.EID);
                    param.Add("@KInID", retailBackBillEntity.KInID);
                    param.Add("@DID", retailBackBillEntity.DID);
                    param.Add("@SID", retailBackBillEntity.SID);
                    param.Add("@CID", retailBackBillEntity.CID);
                    param.Add("@Rate", retailBackBillEntity.Rate);
                    param.Add("@Maker", retailBackBillEntity.Maker);
                    param.Add("@TotalMoney", retailBackBillEntity.TotalMoney);
                    param.Add("@NTotalMoney", retailBackBillEntity.NTotalMoney);
                    param.Add("@DiscountMoney", retailBackBillEntity.DiscountMoney);
                    param.Add("@NDiscountMoney", retailBackBillEntity.NDiscountMoney);
                    param.Add("@ServiceDiscountMoney", retailBackBillEntity.ServiceDiscountMoney);
                    param.Add("@NServiceDiscountMoney", retailBackBillEntity.NServiceDiscountMoney);
                    param.Add("@TaxMoney", retailBackBillEntity.TaxMoney);
                    param.Add("@NTaxMoney", retailBackBillEntity.NTaxMoney);
                    param.Add("@TotalInMoney", retailBackBillEntity.TotalInMoney);
                    param.Add("@NTotalInMoney", retailBackBillEntity.NTotalInMoney);
                    param.Add("@NChange", retailBackBillEntity.NChange);
                    param.Add("@Change", retailBackBillEntity.Change);
                    param.Add("@PreferenceMoney", retailBackBillEntity.PreferenceMoney);
                    param.Add("@NPreferenceMoney", retailBackBillEntity.NPreferenceMoney);
                    param.Add("@TotalQty", retailBackBillEntity.TotalQty);
                    param.Add("@Discount", retailBackBillEntity.Discount);
                    param.Add("@Tax", retailBackBillEntity.Tax);
                    param.Add("@Period", retailBackBillEntity.Period);
                    param.Add("@Explain", retailBackBillEntity.Explain);
                    param.Add("@Comment", retailBackBillEntity.Comment);
                    // The insert always creates the index as a draft.
                    param.Add("@Draft", true);
                    param.Add("@IfAudit", retailBackBillEntity.IfAudit);
                    param.Add("@PrePriceNum", retailBackBillEntity.PrePriceNum);
                    param.Add("@IsInvoiceRefer", retailBackBillEntity.IsInvoiceRefer);
                    param.Add("@InvoiceMoney", retailBackBillEntity.InvoiceMoney);
                    param.Add("@NInvoiceMoney", retailBackBillEntity.NInvoiceMoney);
                    param.Add("@IsFromPos", retailBackBillEntity.IsFromPos);
                    param.Add("@ImportType", retailBackBillEntity.ImportType);
                    param.Add("@ATID", retailBackBillEntity.ATID);
                    param.Add("@ARAPACID", retailBackBillEntity.ARAPACID);
                    param.Add("@VipCardID", retailBackBillEntity.VipId);
                    // On success this output is the new bill's id. A negative value is treated as
                    // failure below.
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_InsertRetailIndex", param, this.IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    returnValue = param.Get<int>("@returnValue");
                }
                catch (SqlException sqx)
                {
                    this.Logger.Error(sqx);
                    // A severity 16 error with text, the level SQL Server THROW uses, is shown to
                    // the user as is. Other SQL errors and any other exception get the generic
                    // index-creation message, and all of them are logged.
                    if (sqx.Class == 16 && !string.IsNullOrEmpty(sqx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqx.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (System.Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {returnValue}");
                }

                // Writing the new id back is what lets BillDetailDTSave, SaveAnnex, SaveMultAtype
                // and the other steps in SaveCore key on the real bill.
                retailBackBillEntity.BillNumberId = returnValue;
            }
            else
            {
                // The update sends the existing id and KOutID, which the insert does not. Its
                // reviser is the session user, while the insert sends the bill's own Maker.
                int returnValue = 0;
                string strMsg = string.Empty;

                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BillNumberId", retailBackBillEntity.BillNumberId);
                    param.Add("@BillDate", retailBackBillEntity.BillDate);
                    param.Add("@BillCode", retailBackBillEntity.BillCode);
                    param.Add("@BillType", retailBackBillEntity.BillType);
                    param.Add("@IfMulAccount", retailBackBillEntity.MultAType.Count > 1);
                    param.Add("@AID", retailBackBillEntity.AID);
                    param.Add("@BID", retailBackBillEntity.BID);
                    param.Add("@DealBID", retailBackBillEntity.DealBID);
                    param.Add("@EID", retailBackBillEntity.EID);
                    param.Add("@KOutID", retailBackBillEntity.KOutID);
                    param.Add("@KInID", retailBackBillEntity.KInID);
                    param.Add("@DID", retailBackBillEntity.DID);
                    param.Add("@SID", retailBackBillEntity.SID);
                    param.Add("@CID", retailBackBillEntity.CID);
                    param.Add("@Rate", retailBackBillEntity.Rate);
                    param.Add("@Reviser", SessionManager.EID);
                    param.Add("@TotalMoney", retailBackBillEntity.TotalMoney);
                    param.Add("@NTotalMoney", retailBackBillEntity.NTotalMoney);
                    param.Add("@DiscountMoney", retailBackBillEntity.DiscountMoney);
                    param.Add("@NDiscountMoney", retailBackBillEntity.NDiscountMoney);
                    param.Add("@ServiceDiscountMoney", retailBackBillEntity.ServiceDiscountMoney);
                    param.Add("@NServiceDiscountMoney", retailBackBillEntity.NServiceDiscountMoney);
                    param.Add("@TaxMoney", retailBackBillEntity.TaxMoney);
                    param.Add("@NTaxMoney", retailBackBillEntity.NTaxMoney);
                    param.Add("@TotalInMoney", retailBackBillEntity.TotalInMoney);
                    param.Add("@NTotalInMoney", retailBackBillEntity.NTotalInMoney);
                    param.Add("@NChange", retailBackBillEntity.NChange);
                    param.Add("@Change", retailBackBillEntity.Change);
                    param.Add("@PreferenceMoney", retailBackBillEntity.PreferenceMoney);
                    param.Add("@NPreferenceMoney", retailBackBillEntity.NPreferenceMoney);
                    param.Add("@TotalQty", retailBackBillEntity.TotalQty);
                    param.Add("@Discount", retailBackBillEntity.Discount);
                    param.Add("@Tax", retailBackBillEntity.Tax);
                    param.Add("@Period", retailBackBillEntity.Period);
                    param.Add("@Explain", retailBackBillEntity.Explain);
                    param.Add("@Comment", retailBackBillEntity.Comment);
                    param.Add("@IfAudit", retailBackBillEntity.IfAudit);
                    param.Add("@PrePriceNum", retailBackBillEntity.PrePriceNum);
                    param.Add("@IsInvoiceRefer", retailBackBillEntity.IsInvoiceRefer);
                    param.Add("@InvoiceMoney", retailBackBillEntity.InvoiceMoney);
                    param.Add("@NInvoiceMoney", retailBackBillEntity.NInvoiceMoney);
                    param.Add("@IsFromPos", retailBackBillEntity.IsFromPos);
                    param.Add("@ImportType", retailBackBillEntity.ImportType);
                    param.Add("@ATID", retailBackBillEntity.ATID);
                    param.Add("@ARAPACID", retailBackBillEntity.ARAPACID);
                    param.Add("@VipCardID", retailBackBillEntity.VipId);
                    // Unlike the insert, the update reports a result code and a message from the
                    // procedure.
                    param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_UpdateRetailIndex", param, this.IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    returnValue = param.Get<int>("@intReturn");
                    strMsg = param.Get<string>("@strMsg");
                }
                catch (SqlException sqx)
                {
                    this.Logger.Error(sqx);
                    if (sqx.Class == 16 && !string.IsNullOrEmpty(sqx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqx.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (System.Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }

                if (returnValue < 0)
                {
                    // -1 (invalid or deleted draft) has its own message. Other negative values
                    // use the procedure's message if it gave one, else the generic one.
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, !string.IsNullOrEmpty(strMsg) ? strMsg : $"系统更新单据索引失败，请确认后重试！【{returnValue}】");
                }
            }
        }
        /// <summary>
        /// 保存单据明细表
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names and their order make up the table sent as @details. A new detail field
            // needs a name here and an assignment in the loop below.
            string[] columns = {
                          "BillNumberID",
                          "PID",
                          "Remarks",
                          "ID",
                          "TeamNo",
                          "IsInputCostPrice",
                          "InputCostPrice",
                          "GoodsCostOrder",
                          "GoodsNumber",
                          "ProduceDate",
                          "ValidDate",
                          "GoodsCostPrice",
                          "GoodsCostTotal",
                          "CostPrice",
                          "SID",
                          "Qty",
                          "UID",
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
                          "InvoiceFloatQty",
                          "InvoiceMoney",
                          "NInvoiceMoney",
                          "IsGift",
                          "OldBillID",
                          "OldBillNumberId",
                          "OldBillType",
                          "PosID",
                          "ReferCostPrice",
                          "PriceStyle",
                          "IfPromotion",
                          "PriceSource",
                          "ShowOrder",
                          "Draft",
                          "RedWord",
                          "KID",
                          "EID",
                          "IsService",
                          "CostPriceSource",
                          "PBUsercodeID"
            };
            // Columns added by name alone are string-typed, so each value set below is stored in
            // that column type.
            var detailTable = new System.Data.DataTable();
            List<SerialEntity> Serials = new List<SerialEntity>();
            List<PromotionEntity> Promotions = new List<PromotionEntity>();
            foreach (var column in columns)
            {
                detailTable.Columns.Add(column);
            }
            // QtySaleBack is read through a new context from the container, outside the bill's
            // transaction, and stays 0 when the setting row is missing.
            var qtySaleBack = 0;
            using (var configDb = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var configRow = configDb.SelectFirstRow(@"
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='QtySaleBack'
                                ");
                if (configRow != null) qtySaleBack = configRow.GetValue<int>("value");
            }

            foreach (var detail in retailBackBillEntity.Details)
            {
                // With QtySaleBack 1, a line returned against an original retail bill must not
                // exceed what is left on the original line, for both Qty and FloatQty. For
                // example, an original Qty of 10 with BackQty 7 leaves 3: returning 3 finds the
                // row, returning 4 finds none.
                if (detail.OldBillNumberId > 0 && qtySaleBack == 1)
                {
                    var rowCount = this.IDbContext.Query("SELECT ISNULL(Qty,0) AS Qty FROM Bill_RetailBill WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid AND (ISNULL(Qty,0)-ISNULL(BackQty,0))>=@qty AND (ISNULL(FloatQty,0)-ISNULL(BackFloatQty,0))>=@floatqty", new SqlDbParameters()
                    {
                        { "@qty", detail.Qty },
                        { "@floatqty", detail.FloatQty },
                        { "@oldbillnumberid",detail.OldBillNumberId},
                        { "@oldid",detail.OldBillID }
                    }, this.IDbContext.Transaction).FirstOrDefault();
                    // A missing row fails only when the bill is a draft. A non-draft bill skips
                    // the check's error.
                    BillHandleResultException.ThrowError(rowCount == null && retailBackBillEntity.Draft, "按单退货的商品数量不能大于原零售单的商品数量！");
                }
                // Serial rows are keyed by bill id and the detail's __RowIndex, the same index
                // written to ShowOrder below.
                BaseUtil.AppendSerialToTable(Serials, detail.Serial, detail.Remarks1, detail.Remarks2, retailBackBillEntity.BillNumberId, detail.__RowIndex);
                BaseUtil.AppendPromotionToTable(Promotions, detail.PromotionIDs, retailBackBillEntity.BillNumberId, detail.__RowIndex);
                var row = detailTable.NewRow();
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
                // The cost price is kept when Costing is 1 or 3, or when Costing is 4 and the
                // line's CostingMethod is 1 or 3. Otherwise -1 is written. For example, Costing 4
                // with CostingMethod 2 writes -1, and Costing 4 with CostingMethod 1 keeps the
                // price.
                row["GoodsCostPrice"] = !(UserConfigSetting.Costing != 1 && UserConfigSetting.Costing != 3 && (UserConfigSetting.Costing != 4 || detail.CostingMethod != 3 && detail.CostingMethod != 1)) ? detail.GoodsCostPrice : -1;
                row["GoodsCostTotal"] = detail.GoodsCostTotal;
                row["CostPrice"] = detail.CostPrice;
                // A line with SID 0 falls back to the bill's SID.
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
                // 1 when the line's MUID equals its UID, otherwise 0.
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
                row["ShowOrder"] = detail.__RowIndex;
                // Draft and RedWord come from the bill header, so every line carries the same
                // values.
                row["Draft"] = retailBackBillEntity.Draft;
                row["RedWord"] = retailBackBillEntity.RedWord;
                row["KID"] = detail.KID;
                row["EID"] = detail.EID;
                row["IsService"] = detail.IsService;
                row["CostPriceSource"] = detail.CostPriceSource;
                row["PBUsercodeID"] = detail.PBUsercodeID;
                detailTable.Rows.Add(row);
            }
            try
            {
                var param = new SqlDbParameters();
                // All detail rows and all collected serials go to the procedure in one call,
                // inside the bill's transaction.
                param.Add("@details", detailTable);
                param.Add("@Serials", Serials.ToDataTable());
                this.IDbContext.Execute("Gp_InsertRetailBackBillDT", param, this.IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (SqlException sqx)
            {
                this.Logger.Error(sqx);
                if (sqx.Class == 16 && !string.IsNullOrEmpty(sqx.Message))
                {
                    BillHandleResultException.ThrowError(true, sqx.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (System.Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }
}
