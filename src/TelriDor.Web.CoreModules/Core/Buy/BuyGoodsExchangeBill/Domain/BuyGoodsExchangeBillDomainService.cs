/*
 * Saves, posts and loads buy goods-exchange bills. Each bill's detail rows are split into an
 * outgoing set (InOrOut 1, DetailsOut) and an incoming set (InOrOut 0, DetailsIn). Save and Pass
 * first read the bill's audit status through IBillAuditingProvider, then store the bill and a
 * fresh context in instance properties and run SaveCore inside one transaction; SaveCore validates
 * and writes the index, details, annexes, accounts, custom columns and code seed. Pass then
 * verifies auditing rules, posts through GP_Post_Buy in PassCore, runs follow-up writes in
 * AfterPassHandle, commits, and refreshes a cache in AfterPassCommitHandle. The private steps read
 * the bill and context from shared properties, so those must be set first, and BillIndexSave must
 * run before any step that uses the bill's number.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Config.BaseInfoCache.Ptype;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Validation;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain
{
    /// <summary>
    /// Keeps per-operation state in properties: the current bill, its context, the helper and the
    /// validator. Each Save, Pass or BatchAutoGenerateData call overwrites them, and the private
    /// steps depend on those values being set by the entry point that called them.
    /// </summary>
    public class BuyGoodsExchangeBillDomainService : IBuyGoodsExchangeBillDomainService, ITransientDependency
    {
        private MultipleAccountAsBillService multAccountAsBillService;
        /// <summary>
        /// BillIndexSave and BillDetailDTSave log database exceptions here before turning them into
        /// bill errors.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Context of the running transaction. Save and Pass assign it inside their using block,
        /// and BatchAutoGenerateData takes it from the caller. Every private step passes its
        /// Transaction to the procedures it runs. Once the using block ends, it still refers to the
        /// disposed context until the next call replaces it.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill being processed. For a new bill, BillIndexSave writes the assigned BillNumberID
        /// back into it, so later steps and the audit parameters see the real number instead of -1.
        /// </summary>
        protected BuyGoodsExchange_SaveBillEntity buyGoodsExchangeEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Created from IDbContext in SaveCore and PassCore, and lazily in AfterPassHandle, so it
        /// always works on the context of the current operation.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        protected IBuyRequestBillDomainService _ibuyRequestBillDomainService { get; set; }
        protected IAskPriceBillDomainService _iaskPriceBillDomainService { get; set; }

        /// <summary>
        /// Rebuilt with the current context and bill at the start of SaveCore and PassCore, so it
        /// never carries state from an earlier call.
        /// </summary>
        protected IBuyGoodsExchangeBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Only stores dependencies. The context, helper and validator are created per operation,
        /// not here.
        /// </summary>
        public BuyGoodsExchangeBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService, IBuyRequestBillDomainService buyRequestBillDomainService, IAskPriceBillDomainService askPriceBillDomainService)
        {
            this.DbContextFacotry = dbContextFacotry;
            this.multAccountAsBillService = _multAccountAsBillService;
            _ibuyRequestBillDomainService = buyRequestBillDomainService;
            _iaskPriceBillDomainService = askPriceBillDomainService;
        }

        /// <summary>
        /// 保存草稿和初始化
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(BuyGoodsExchange_SaveBillEntity entity)
        {
            // Rejects a null bill before it becomes shared state that every later step reads.
            if (entity == null) throw new NullReferenceException("entity");
            this.buyGoodsExchangeEntity = entity;

            // 初始化新建的草稿单据状态
            this.buyGoodsExchangeEntity.IfAudit = IfAuditStatus.OriginalDraft;
            // Resolved from the container on each call. The same provider serves the status query,
            // the rule verification and the status update below.
            IBillAuditingProvider provider = IocInstance.Resolve<IBillAuditingProvider>();

            // Initial (IsIni) bills skip the status check and keep the OriginalDraft status set
            // above. Other bills have their current stored status read first, and that status is
            // what BillIndexSave later writes into the header.
            if (!this.buyGoodsExchangeEntity.IsIni)
            {
                using (IDbContext context = this.DbContextFacotry.Create())
                {
                    QueryBillStatusDto queryBillStatus = new QueryBillStatusDto()
                    {
                        BillnumberID = this.buyGoodsExchangeEntity.BillNumberID,
                        BillType = this.buyGoodsExchangeEntity.BillType
                    };
                    // Read in a short-lived context of its own, outside the save transaction, so a
                    // refusal below never opens a transaction.
                    IfAuditStatus curBillStatus = provider.QueryBillStatus(context, queryBillStatus);
                    this.buyGoodsExchangeEntity.IfAudit = curBillStatus;

                    // A turned-down bill is saved back as an original draft, so editing it
                    // restarts review. Any status not refused below is kept exactly as queried.
                    if (curBillStatus == IfAuditStatus.OriginalDraft || curBillStatus == IfAuditStatus.TurnDown)
                    {
                        this.buyGoodsExchangeEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }

                    // Bills waiting for review or under review cannot be changed. The result is
                    // returned with an error type and no state, and nothing is written.
                    if (curBillStatus == IfAuditStatus.Auditing || curBillStatus == IfAuditStatus.WaitAudit)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.buyGoodsExchangeEntity.BillCode)
                        };
                    }

                    // An approved bill is also refused here. Pass, by contrast, lets it through
                    // and only skips re-auditing.
                    if (curBillStatus == IfAuditStatus.AuditedPass)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", this.buyGoodsExchangeEntity.BillCode)
                        };
                    }
                }
            }

            // All saving runs in one transaction, so the index, details, annexes and other writes
            // in SaveCore succeed or fail together.
            using (IDbContext context = this.DbContextFacotry.Create())
            {
                // Must be assigned before SaveCore, which reads the context from this property
                // rather than from a parameter.
                this.IDbContext = context;
                // Every procedure call in the private steps passes IDbContext.Transaction, so they
                // all join this transaction rather than committing on their own.
                this.IDbContext.BeginTransaction();
                try
                {
                    this.SaveCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A BillHandleResultException carries a ready user-facing result. The
                    // transaction is undone and that result is returned instead of the exception
                    // propagating.
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception)
                {
                    // Any other exception also rolls back, but it is rethrown unchanged for the
                    // caller to handle.
                    this.IDbContext.Rollback();
                    throw;
                }
            }
            //单据非初始化需要进行审单操作，在此为审单锁单准备数据（保存提交需要组合结果集所以需要事物外添加）
            if (!this.buyGoodsExchangeEntity.IsIni)
            {
                // These parameters are built after commit, so BillNumberID is already the number
                // BillIndexSave assigned to a new bill, not -1.
                AuditingReasonParams param = new AuditingReasonParams();
                param.BID = this.buyGoodsExchangeEntity.BID;
                param.DealBID = this.buyGoodsExchangeEntity.DealBID;
                param.BillNumberId = this.buyGoodsExchangeEntity.BillNumberID;
                param.BillType = this.buyGoodsExchangeEntity.BillType;
                param.DID = this.buyGoodsExchangeEntity.DID;
                param.DiscountMoney = this.buyGoodsExchangeEntity.DiscountMoney;
                param.PreferenceMoney = this.buyGoodsExchangeEntity.PreferenceMoney;
                param.SID = this.buyGoodsExchangeEntity.SID;
                param.TotalInMoney = this.buyGoodsExchangeEntity.TotalInMoney;
                param.TotalMoney = this.buyGoodsExchangeEntity.TotalMoney;
                param.TotalQty = this.buyGoodsExchangeEntity.TotalQty;
                param.IsIni = this.buyGoodsExchangeEntity.IsIni;
                // Outgoing rows are passed as Details and incoming rows as SourceDetails. Each row
                // keeps its ID and __RowIndex along with its prices, quantity, discount and price
                // source.
                param.Details = this.buyGoodsExchangeEntity.DetailsOut.Select(a => new AuditingReasonDetailsParams
                {
                    ID = a.ID,
                    Discount = a.Discount,
                    DiscountPrice = a.DiscountPrice,
                    Fullname = a.FullName,
                    IsGift = a.IsGift,
                    KID = a.KID,
                    MDiscountPrice = a.MDiscountPrice,
                    MPrice = a.MPrice,
                    MTaxPrice = a.MTaxPrice,
                    MUID = a.MUID,
                    PID = a.PID,
                    Qty = a.Qty,
                    PriceSource = a.PriceSource,
                    __RowIndex = a.__RowIndex
                }).ToList();
                param.SourceDetails = this.buyGoodsExchangeEntity.DetailsIn.Select(a => new AuditingReasonDetailsParams
                {
                    ID = a.ID,
                    Discount = a.Discount,
                    DiscountPrice = a.DiscountPrice,
                    Fullname = a.FullName,
                    IsGift = a.IsGift,
                    KID = a.KID,
                    MDiscountPrice = a.MDiscountPrice,
                    MPrice = a.MPrice,
                    MTaxPrice = a.MTaxPrice,
                    MUID = a.MUID,
                    PID = a.PID,
                    Qty = a.Qty,
                    PriceSource = a.PriceSource,
                    __RowIndex = a.__RowIndex
                }).ToList();

                // Custom columns are read from the entity argument, which is the same object
                // stored in buyGoodsExchangeEntity.
                param.UserDefineIndex = entity.UserDefineIndex;
                param.UserDefineDetail = entity.UserDefineDetail;

                // Verification runs after the save has committed. An Error result below therefore
                // returns an error while the saved draft stays in the database with its status
                // unchanged.
                AuditingVerifyResult result = provider.Verify(param);
                if (result.Result(AuditingResult.Error))
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = result.Msg
                    };
                }
                // WithAuditConfirm returns a success state with the provider's message in
                // MetaData, and the bill status is not updated.
                if (result.Result(AuditingResult.WithAuditConfirm))
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = result.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };
                }
                // On success the bill moves to Auditing through a new context with no explicit
                // transaction, so this update stands on its own, apart from the committed save.
                if (result.Result(AuditingResult.Success) || result.Result(AuditingResult.Success))
                {
                    using (IDbContext context = this.DbContextFacotry.Create())
                    {
                        BillAuditUpdateDto update = new BillAuditUpdateDto()
                        {
                            BillnumberID = this.buyGoodsExchangeEntity.BillNumberID,
                            BillType = this.buyGoodsExchangeEntity.BillType,
                            UpdateStatus = IfAuditStatus.Auditing
                        };
                        provider.UpdateBillIfAudit(context, update);
                    }
                }
            }
            // Reached for initial bills, after a successful verification, and for any verification
            // result not handled above.
            return new BillHandleResult
            {
                BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 草稿过账 初始化单据过账
        /// </summary>
        /// <returns></returns>
        public BillHandleResult Pass(BuyGoodsExchange_SaveBillEntity entity)
        {
            if (entity == null) throw new NullReferenceException("entity");
            this.buyGoodsExchangeEntity = entity;
            // The raw stored status is kept here and later decides whether auditing is skipped.
            // Only the entity's copy is normalised to OriginalDraft.
            IfAuditStatus ifAudit = IfAuditStatus.OriginalDraft;
            IBillAuditingProvider provider = IocInstance.Resolve<IBillAuditingProvider>();
            // Unlike Save, the status is checked for initial bills too, in a context of its own
            // outside the posting transaction.
            using (IDbContext context = this.DbContextFacotry.Create())
            {
                QueryBillStatusDto queryBillStatus = new QueryBillStatusDto()
                {
                    BillnumberID = this.buyGoodsExchangeEntity.BillNumberID,
                    BillType = this.buyGoodsExchangeEntity.BillType
                };
                ifAudit = provider.QueryBillStatus(context, queryBillStatus);
                this.buyGoodsExchangeEntity.IfAudit = ifAudit;

                if (ifAudit == IfAuditStatus.OriginalDraft || ifAudit == IfAuditStatus.TurnDown)
                {
                    this.buyGoodsExchangeEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }

                // Only bills waiting for review or under review are refused. An approved bill
                // continues and is posted without being audited again.
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.buyGoodsExchangeEntity.BillCode)
                    };
                }
            }
            using (IDbContext context = this.DbContextFacotry.Create())
            {
                // Set before any step runs, because SaveCore, PassCore and AfterPassHandle all
                // read the context from this property.
                this.IDbContext = context;
                this.IDbContext.BeginTransaction();
                try
                {
                    // The bill is re-saved only when one of these LimitSetting flags is on.
                    // Otherwise the stored bill is posted as is, so the entity must already carry
                    // a valid BillNumberID.
                    if (LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_BILL || LimitSetting.LIMIT_BUY_GOODS_EXCHANGE_MODIFY)
                    {
                        this.SaveCore();
                    }
                    //审核通过状态不需要走审核
                    if (ifAudit != IfAuditStatus.AuditedPass)
                    {
                        // Built like the parameters in Save, except that the detail rows here
                        // carry no ID. This runs inside the transaction, after any re-save.
                        AuditingReasonParams param = new AuditingReasonParams();
                        param.BID = this.buyGoodsExchangeEntity.BID;
                        param.DealBID = this.buyGoodsExchangeEntity.DealBID;
                        param.BillNumberId = this.buyGoodsExchangeEntity.BillNumberID;
                        param.BillType = this.buyGoodsExchangeEntity.BillType;
                        param.DID = this.buyGoodsExchangeEntity.DID;
                        param.DiscountMoney = this.buyGoodsExchangeEntity.DiscountMoney;
                        param.PreferenceMoney = this.buyGoodsExchangeEntity.PreferenceMoney;
                        param.SID = this.buyGoodsExchangeEntity.SID;
                        param.TotalInMoney = this.buyGoodsExchangeEntity.TotalInMoney;
                        param.TotalMoney = this.buyGoodsExchangeEntity.TotalMoney;
                        param.TotalQty = this.buyGoodsExchangeEntity.TotalQty;
                        param.Details = this.buyGoodsExchangeEntity.DetailsOut.Select(a => new AuditingReasonDetailsParams
                        {
                            Discount = a.Discount,
                            DiscountPrice = a.DiscountPrice,
                            Fullname = a.FullName,
                            IsGift = a.IsGift,
                            KID = a.KID,
                            MDiscountPrice = a.MDiscountPrice,
                            MPrice = a.MPrice,
                            MTaxPrice = a.MTaxPrice,
                            MUID = a.MUID,
                            PID = a.PID,
                            Qty = a.Qty,
                            PriceSource = a.PriceSource,
                            __RowIndex = a.__RowIndex
                        }).ToList();
                        param.SourceDetails = this.buyGoodsExchangeEntity.DetailsIn.Select(a => new AuditingReasonDetailsParams
                        {
                            Discount = a.Discount,
                            DiscountPrice = a.DiscountPrice,
                            Fullname = a.FullName,
                            IsGift = a.IsGift,
                            KID = a.KID,
                            MDiscountPrice = a.MDiscountPrice,
                            MPrice = a.MPrice,
                            MTaxPrice = a.MTaxPrice,
                            MUID = a.MUID,
                            PID = a.PID,
                            Qty = a.Qty,
                            PriceSource = a.PriceSource,
                            __RowIndex = a.__RowIndex

                        }).ToList();
                        param.IsIni = this.buyGoodsExchangeEntity.IsIni;
                        param.UserDefineIndex = entity.UserDefineIndex;
                        param.UserDefineDetail = entity.UserDefineDetail;

                        // Verification runs inside the transaction, so an Error result below also
                        // undoes the re-save made above.
                        AuditingVerifyResult result = provider.Verify(param);

                        if (result.Result(AuditingResult.Error))
                        {
                            // Thrown rather than returned so the catch block rolls back and hands
                            // this result to the caller.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                                Message = result.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        if (result.Result(AuditingResult.WithAuditConfirm))
                        {
                            // WithAuditConfirm commits what SaveCore wrote but returns before
                            // posting. The bill stays unposted and keeps its stored status.
                            this.IDbContext.Commit();
                            return new BillHandleResult
                            {
                                BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = result.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }
                        // Set in the same transaction as the posting, so if PassCore or
                        // AfterPassHandle later fails, this status change rolls back with
                        // everything else.
                        BillAuditUpdateDto update = new BillAuditUpdateDto()
                        {
                            BillnumberID = this.buyGoodsExchangeEntity.BillNumberID,
                            BillType = this.buyGoodsExchangeEntity.BillType,
                            UpdateStatus = IfAuditStatus.Auditing
                        };
                        provider.UpdateBillIfAudit(this.IDbContext, update);
                    }
                    // Order matters. The post comes first, then the follow-up writes in the same
                    // transaction, then the commit, and only after that the cache refresh in
                    // AfterPassCommitHandle, which reads the committed data.
                    this.PassCore();
                    this.AfterPassHandle();
                    this.IDbContext.Commit();
                    this.AfterPassCommitHandle();
                }
                catch (BillHandleResultException ex)
                {
                    // Covers errors from verification, validation, posting and the follow-up
                    // writes alike: everything since BeginTransaction is undone and the carried
                    // result is returned.
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception)
                {
                    // Unexpected failures roll back and propagate unchanged.
                    this.IDbContext.Rollback();
                    throw;
                }
            }

            // Reached only after a full post and commit. The message uses the bill code supplied
            // by the caller.
            return new BillHandleResult
            {
                BillNumberid = this.buyGoodsExchangeEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = "编号为：" + entity.BillCode + "的单据过账成功！"
            };
        }

        /// <summary>
        /// 草稿保存 初始化单据保存
        /// </summary>
        private void SaveCore()
        {
            // The helper and validator are rebuilt on every save so that they use the context of
            // this transaction and see the current bill.
            this.BaseUtil = new BaseDomainService(this.IDbContext);

            this.Validator = new BuyGoodsExchangeBillDomainValidator(IDbContext, buyGoodsExchangeEntity);

            // 如果是初始化单据修改，那么需要先还原原始单据的效果 草稿不需要处理
            if (this.buyGoodsExchangeEntity.IsIni && this.buyGoodsExchangeEntity.BillNumberID != -1)
            {
                // For an edited initial bill (BillNumberID not -1), the earlier effect is removed
                // first. SaveIniBillEffect at the end then applies it again from the new data.
                this.BaseUtil.DelIniBillEffect(this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillType);
            }

            // 数据验证
            this.Validator.ProcessValidation(true, false);

            // 保存前处理
            this.BeforSaveHandle();

            // 数据方法保存
            this.BillIndexSave();
            // 保存明细
            this.BillDetailDTSave();

            // 保存附件
            this.BaseUtil.SaveAnnex(this.buyGoodsExchangeEntity.BillType, this.buyGoodsExchangeEntity.FileIDList, this.buyGoodsExchangeEntity.BillNumberID);

            //保存多账户
            this.BaseUtil.SaveMultAtype(this.buyGoodsExchangeEntity.MultAType, this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillType);

            // 单据生成下游单据 或者 单据关闭解除绑定
            this.BaseUtil.BillDealQTY(this.buyGoodsExchangeEntity.IsIni, this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillType);

            // 保存自定义栏位
            this.BaseUtil.CustomColumnsSave(this.buyGoodsExchangeEntity.BillNumberID, (int)this.buyGoodsExchangeEntity.BillType, this.buyGoodsExchangeEntity.UserDefineIndex,
                this.buyGoodsExchangeEntity.UserDefineDetail);

            //保存单据种子
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // With BillCodeCreateTime "0" the bill-code seed is stored at save time, and
                // PassCore does the same for "2". Any other value stores no seed in either method.
                this.BaseUtil.SaveSeed(this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillDate, this.buyGoodsExchangeEntity.BillType, this.buyGoodsExchangeEntity.BillCode);
            }

            // Applied after the index, details and other data are saved, so it works from the new
            // rows and the final BillNumberID.
            if (this.buyGoodsExchangeEntity.IsIni)
            {
                this.BaseUtil.SaveIniBillEffect(this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillType);
            }

            // Runs last, after every row is written, so the check sees the saved quantities inside
            // the still-open transaction.
            this.Validator.ValidateVirtualStockAfterSave();
        }

        /// <summary>
        /// 过账逻辑
        /// </summary>
        private void PassCore()
        {
            // Post-time validation uses a validator rebuilt on the current context, even when
            // SaveCore already created one in this transaction.
            this.Validator = new BuyGoodsExchangeBillDomainValidator(IDbContext, buyGoodsExchangeEntity);
            this.Validator.PassProcessValidation();

            this.BaseUtil = new BaseDomainService(this.IDbContext);

            // retVal and retMsg are filled only by the procedure's output parameters. If Execute
            // throws, the catch hands the failure to ThrowError as a PassError.
            int retVal = 0;
            string retMsg = string.Empty;
            try
            {
                SqlDbParameters ps = new SqlDbParameters();
                // The poster recorded is the session user, not the bill's EID.
                ps.Add("@Poster", SessionManager.EID);
                ps.Add("@intBillNumberID", buyGoodsExchangeEntity.BillNumberID);
                ps.Add("@intBillType", (int)buyGoodsExchangeEntity.BillType);
                // Output parameters carry the procedure's status code and message, read back after
                // Execute returns.
                ps.Add("@intReturn", 0, DbType.Int32, direction: ParameterDirection.Output);
                ps.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
                IDbContext.Execute("GP_Post_Buy", ps, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                retVal = ps.Get<int>("@intReturn");
                retMsg = ps.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // A negative code means the post failed. The procedure's own message is used when
            // present; otherwise the generic message shows the code, so -3 appears as 【-3】.
            if (retVal < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(retMsg), retMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", retVal));
            }

            // Bills numbered at posting time store their code seed only after GP_Post_Buy has
            // returned a non-negative code.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillDate, this.buyGoodsExchangeEntity.BillType, this.buyGoodsExchangeEntity.BillCode);
            }

            //处理过期降价
            BaseUtil.DealPromotePrice((int)buyGoodsExchangeEntity.BillType, buyGoodsExchangeEntity.BillNumberID, buyGoodsExchangeEntity.BillDate, buyGoodsExchangeEntity.BID, buyGoodsExchangeEntity.DealBID, buyGoodsExchangeEntity.KInID, buyGoodsExchangeEntity.CID, buyGoodsExchangeEntity.SID, buyGoodsExchangeEntity.EID);
        }

        /// <summary>
        /// Reads a bill for display. The first header row comes from the draft index query, then
        /// all detail rows from one detail query are split by InOrOut: 0 into DetailsIn and 1 into
        /// DetailsOut. Rows with any other value are dropped. Throws MessageException when no
        /// header row is found. It opens and disposes its own context.
        /// </summary>
        public BuyGoodsExchange_LoadBillEntity LoadBill(long billNumberID)
        {
            BuyGoodsExchange_LoadBillEntity model = new BuyGoodsExchange_LoadBillEntity();

            using (IDbContext context = this.DbContextFacotry.Create())
            {
                SqlDbParameters ps = new SqlDbParameters();
                ps.Add("@billNumberID", billNumberID);
                model =
                    context.Query<BuyGoodsExchange_LoadBillEntity>("[Web_Stat_BuyBillIndexDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure)
                      .FirstOrDefault();
                if (model == null) throw new MessageException("单据不存在");

                // One query returns both sides, and InOrOut decides which list each row lands in.
                var dts = context.Query<BuyGoodsExchange_LoadBillEntity_Detail>("[Web_Stat_BuyGoodsExchangeBillDetailDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                model.DetailsIn = dts.Where(d => d.InOrOut == 0).ToList();
                model.DetailsOut = dts.Where(d => d.InOrOut == 1).ToList();
            }

            return model;
        }

        /// <summary>
        /// Runs the request and ask-price follow-up writes for an already stored bill on the
        /// caller's context, which is not disposed here. These are the same two writes
        /// AfterPassHandle makes first, without the record and price steps. The bill itself is read
        /// through a separate context in LoadBatchBill.
        /// </summary>
        public void BatchAutoGenerateData(long billNumberID, IDbContext db)
        {
            // Stored as shared state, replacing whatever an earlier call left in these properties.
            IDbContext = db;
            this.buyGoodsExchangeEntity = LoadBatchBill(billNumberID);
            _ibuyRequestBillDomainService.WriteDetail(IDbContext, this.buyGoodsExchangeEntity);
            _iaskPriceBillDomainService.WriteBuyData(IDbContext, this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillType);
        }

        /// <summary>
        /// Runs the same two queries as LoadBill, split the same way by InOrOut, but maps the rows
        /// into the save entity types so the result can go to the follow-up services. It uses its
        /// own context, not IDbContext.
        /// </summary>
        public BuyGoodsExchange_SaveBillEntity LoadBatchBill(long billNumberID)
        {
            BuyGoodsExchange_SaveBillEntity model = new BuyGoodsExchange_SaveBillEntity();

            using (IDbContext context = this.DbContextFacotry.Create())
            {
                SqlDbParameters ps = new SqlDbParameters();
                ps.Add("@billNumberID", billNumberID);
                model =
                    context.Query<BuyGoodsExchange_SaveBillEntity>("[Web_Stat_BuyBillIndexDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure)
                      .FirstOrDefault();
                if (model == null) throw new MessageException("单据不存在");

                var dts = context.Query<BuyGoodsExchange_SaveBillEntityDetail>("[Web_Stat_BuyGoodsExchangeBillDetailDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                model.DetailsIn = dts.Where(d => d.InOrOut == 0).ToList();
                model.DetailsOut = dts.Where(d => d.InOrOut == 1).ToList();
            }

            return model;
        }

        /// <summary>
        /// 保存单据索引表
        /// </summary>
        private void BillIndexSave()
        {
            // BillNumberID = -1 为新增， 其他为修改
            if (this.buyGoodsExchangeEntity.BillNumberID == -1)
            {
                // Insert path: Gp_InsertBuyIndex creates the header and returns the new number in
                // @returnValue.
                int retVal = 0;
                try
                {
                    SqlDbParameters ps = new SqlDbParameters();
                    ps.Add("@BillDate", this.buyGoodsExchangeEntity.BillDate);
                    ps.Add("@BillCode", this.buyGoodsExchangeEntity.BillCode);
                    ps.Add("@BillType", this.buyGoodsExchangeEntity.BillType);
                    ps.Add("@Comment", this.buyGoodsExchangeEntity.Comment);
                    ps.Add("@AID", this.buyGoodsExchangeEntity.AID);
                    ps.Add("@BID", this.buyGoodsExchangeEntity.BID);
                    ps.Add("@EID", this.buyGoodsExchangeEntity.EID);
                    ps.Add("@KInID", this.buyGoodsExchangeEntity.KInID);
                    ps.Add("@KOutID", this.buyGoodsExchangeEntity.KOutID);
                    ps.Add("@DID", this.buyGoodsExchangeEntity.DID);
                    ps.Add("@SID", this.buyGoodsExchangeEntity.SID);
                    ps.Add("@DealBID", this.buyGoodsExchangeEntity.DealBID);
                    ps.Add("@CID", this.buyGoodsExchangeEntity.CID);
                    ps.Add("@Rate", this.buyGoodsExchangeEntity.Rate);
                    // The maker comes from the bill. The update path records the session user as
                    // Reviser instead.
                    ps.Add("@Maker", this.buyGoodsExchangeEntity.Maker);

                    ps.Add("@TotalMoney", this.buyGoodsExchangeEntity.TotalMoney);
                    ps.Add("@ntotalmoney", this.buyGoodsExchangeEntity.NTotalMoney);
                    ps.Add("@TotalInMoney", this.buyGoodsExchangeEntity.TotalInMoney);
                    ps.Add("@ntotalinmoney", this.buyGoodsExchangeEntity.NTotalInMoney);
                    ps.Add("@IniCompleteTotal", this.buyGoodsExchangeEntity.IniCompleteTotal);
                    ps.Add("@IniNCompleteTotal", this.buyGoodsExchangeEntity.IniNCompleteTotal);
                    ps.Add("@CompleteTotal", this.buyGoodsExchangeEntity.CompleteTotal);
                    ps.Add("@NCompleteTotal", this.buyGoodsExchangeEntity.NCompleteTotal);
                    ps.Add("@preferencemoney", this.buyGoodsExchangeEntity.PreferenceMoney);
                    ps.Add("@npreferencemoney", this.buyGoodsExchangeEntity.NPreferenceMoney);
                    ps.Add("@TotalQty", this.buyGoodsExchangeEntity.TotalQty);
                    ps.Add("@Discount", this.buyGoodsExchangeEntity.Discount);
                    ps.Add("@Tax", this.buyGoodsExchangeEntity.Tax);
                    ps.Add("@Period", this.buyGoodsExchangeEntity.Period);
                    ps.Add("@Explain", this.buyGoodsExchangeEntity.Explain);
                    // New headers are always written as drafts. Posting happens only through Pass.
                    ps.Add("@Draft", true);

                    ps.Add("@WayBillCode", this.buyGoodsExchangeEntity.WayBillcode);
                    ps.Add("@ArticlesNumber", this.buyGoodsExchangeEntity.ArticlesNumber);
                    ps.Add("@PackWay", this.buyGoodsExchangeEntity.PackWay);
                    ps.Add("@CarrierUnitID", this.buyGoodsExchangeEntity.CarrierUnitID);
                    ps.Add("@AlertDay", this.buyGoodsExchangeEntity.AlertDay);
                    // Writes the status that Save or Pass set before SaveCore: OriginalDraft for
                    // initial, new or turned-down bills, otherwise the stored status.
                    ps.Add("@IfAudit", this.buyGoodsExchangeEntity.IfAudit);
                    ps.Add("@FromBillNumberID", this.buyGoodsExchangeEntity.FromBillNumberID);
                    ps.Add("@FromBillType", this.buyGoodsExchangeEntity.FromBillType);
                    // True only with two or more accounts. A bill with a single account passes
                    // false.
                    ps.Add("@IfMulAccount", (this.buyGoodsExchangeEntity.MultAType.Count > 1));
                    ps.Add("@isini", this.buyGoodsExchangeEntity.IsIni);

                    ps.Add("@SettleStyle", this.buyGoodsExchangeEntity.SettleStyle);
                    ps.Add("@SettleState", this.buyGoodsExchangeEntity.SettleState);
                    ps.Add("@ATID", this.buyGoodsExchangeEntity.ATID);
                    ps.Add("@ARAPACID", this.buyGoodsExchangeEntity.ARAPACID);

                    ps.Add("@DeliveryAddress", this.buyGoodsExchangeEntity.DeliveryAddress);
                    ps.Add("@IsLend", this.buyGoodsExchangeEntity.IsLend);
                    ps.Add("@importtype", this.buyGoodsExchangeEntity.ImportType);
                    ps.Add("@DiscountMoney", this.buyGoodsExchangeEntity.DiscountMoney);
                    ps.Add("@NDiscountMoney", this.buyGoodsExchangeEntity.NDiscountMoney);
                    ps.Add("@ServiceDiscountMoney", this.buyGoodsExchangeEntity.ServiceDiscountMoney);

                    ps.Add("@NServiceDiscountMoney", this.buyGoodsExchangeEntity.NServiceDiscountMoney);
                    //==========重报表相关，所有加字段都必须加入
                    ps.Add("@TaxMoney", this.buyGoodsExchangeEntity.TaxMoney);
                    ps.Add("@NTaxMoney", this.buyGoodsExchangeEntity.NTaxMoney);
                    ps.Add("@PrePriceNum", this.buyGoodsExchangeEntity.PrePriceNum);

                    ps.Add("@returnValue", 0, DbType.Int32, direction: ParameterDirection.Output);
                    IDbContext.Execute("Gp_InsertBuyIndex", ps, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    retVal = ps.Get<int>("@returnValue");

                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // SQL Server severity 16 is the usual level of user-raised errors, so such
                    // messages are shown as they are and anything else gets the generic text. The
                    // BillHandleResultException raised in this catch is not caught by the catch
                    // below.
                    this.Logger.Error(ex);

                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                        BillHandleResultException.ThrowError(true, ex.Message);
                    else
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                catch (Exception ex1)
                {
                    // Non-SQL failures are logged and always reported with the generic
                    // index-creation message.
                    this.Logger.Error(ex1);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative code means the insert was refused, and the code itself is shown in
                // the message.
                if (retVal < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", retVal));
                }

                // From here on every step uses the new number. The rest of SaveCore and the audit
                // parameters in Save depend on this write-back.
                this.buyGoodsExchangeEntity.BillNumberID = retVal;
            }
            else
            {
                // Update path: Gp_UpdateBuyIndex rewrites the existing header and reports a code
                // and a message.
                int retVal = 0;
                string retMsg = string.Empty;
                try
                {
                    SqlDbParameters ps = new SqlDbParameters();
                    ps.Add("@BillNumberId", this.buyGoodsExchangeEntity.BillNumberID);
                    ps.Add("@BillDate", this.buyGoodsExchangeEntity.BillDate);
                    ps.Add("@BillCode", this.buyGoodsExchangeEntity.BillCode);
                    ps.Add("@BillType", this.buyGoodsExchangeEntity.BillType);
                    ps.Add("@Comment", this.buyGoodsExchangeEntity.Comment);
                    ps.Add("@AID", this.buyGoodsExchangeEntity.AID);
                    ps.Add("@BID", this.buyGoodsExchangeEntity.BID);
                    ps.Add("@EID", this.buyGoodsExchangeEntity.EID);
                    ps.Add("@KInID", this.buyGoodsExchangeEntity.KInID);
                    ps.Add("@KOutID", this.buyGoodsExchangeEntity.KOutID);
                    ps.Add("@DID", this.buyGoodsExchangeEntity.DID);
                    ps.Add("@SID", this.buyGoodsExchangeEntity.SID);
                    ps.Add("@DealBID", this.buyGoodsExchangeEntity.DealBID);
                    ps.Add("@CID", this.buyGoodsExchangeEntity.CID);
                    ps.Add("@Rate", this.buyGoodsExchangeEntity.Rate);
                    // The session user is recorded as reviser, and the original maker is not sent
                    // again.
                    ps.Add("@Reviser", SessionManager.EID);
                    ps.Add("@TotalMoney", this.buyGoodsExchangeEntity.TotalMoney);
                    ps.Add("@ntotalmoney", this.buyGoodsExchangeEntity.NTotalMoney);
                    ps.Add("@TotalInMoney", this.buyGoodsExchangeEntity.TotalInMoney);
                    ps.Add("@ntotalinmoney", this.buyGoodsExchangeEntity.NTotalInMoney);
                    ps.Add("@IniCompleteTotal", this.buyGoodsExchangeEntity.IniCompleteTotal);
                    ps.Add("@IniNCompleteTotal", this.buyGoodsExchangeEntity.IniNCompleteTotal);
                    ps.Add("@CompleteTotal", this.buyGoodsExchangeEntity.CompleteTotal);
                    ps.Add("@NCompleteTotal", this.buyGoodsExchangeEntity.NCompleteTotal);
                    ps.Add("@preferencemoney", this.buyGoodsExchangeEntity.PreferenceMoney);
                    ps.Add("@npreferencemoney", this.buyGoodsExchangeEntity.NPreferenceMoney);
                    ps.Add("@TotalQty", this.buyGoodsExchangeEntity.TotalQty);
                    ps.Add("@Discount", this.buyGoodsExchangeEntity.Discount);
                    ps.Add("@Tax", this.buyGoodsExchangeEntity.Tax);
                    ps.Add("@Period", this.buyGoodsExchangeEntity.Period);
                    ps.Add("@Explain", this.buyGoodsExchangeEntity.Explain);

                    ps.Add("@WayBillCode", this.buyGoodsExchangeEntity.WayBillcode);
                    ps.Add("@ArticlesNumber", this.buyGoodsExchangeEntity.ArticlesNumber);
                    ps.Add("@PackWay", this.buyGoodsExchangeEntity.PackWay);
                    ps.Add("@CarrierUnitID", this.buyGoodsExchangeEntity.CarrierUnitID);
                    ps.Add("@AlertDay", this.buyGoodsExchangeEntity.AlertDay);
                    ps.Add("@IfAudit", this.buyGoodsExchangeEntity.IfAudit);
                    ps.Add("@FromBillNumberID", this.buyGoodsExchangeEntity.FromBillNumberID);
                    ps.Add("@FromBillType", this.buyGoodsExchangeEntity.FromBillType);
                    ps.Add("@IfMulAccount", (this.buyGoodsExchangeEntity.MultAType.Count > 1));
                    ps.Add("@isini", this.buyGoodsExchangeEntity.IsIni);

                    ps.Add("@SettleStyle", this.buyGoodsExchangeEntity.SettleStyle);
                    ps.Add("@SettleState", this.buyGoodsExchangeEntity.SettleState);
                    ps.Add("@ATID", this.buyGoodsExchangeEntity.ATID);
                    ps.Add("@ARAPACID", this.buyGoodsExchangeEntity.ARAPACID);

                    ps.Add("@DeliveryAddress", this.buyGoodsExchangeEntity.DeliveryAddress);
                    ps.Add("@IsLend", this.buyGoodsExchangeEntity.IsLend);
                    ps.Add("@importtype", this.buyGoodsExchangeEntity.ImportType);
                    ps.Add("@DiscountMoney", this.buyGoodsExchangeEntity.DiscountMoney);
                    ps.Add("@NDiscountMoney", this.buyGoodsExchangeEntity.NDiscountMoney);
                    ps.Add("@ServiceDiscountMoney", this.buyGoodsExchangeEntity.ServiceDiscountMoney);

                    ps.Add("@NServiceDiscountMoney", this.buyGoodsExchangeEntity.NServiceDiscountMoney);
                    ps.Add("@TaxMoney", this.buyGoodsExchangeEntity.TaxMoney);
                    ps.Add("@NTaxMoney", this.buyGoodsExchangeEntity.NTaxMoney);
                    ps.Add("@PrePriceNum", this.buyGoodsExchangeEntity.PrePriceNum);
                    ps.Add("@isAllModify", 0);

                    ps.Add("@intReturn", 0, DbType.Int32, direction: ParameterDirection.Output);
                    ps.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
                    IDbContext.Execute("Gp_UpdateBuyIndex", ps, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    retVal = ps.Get<int>("@intReturn");
                    retMsg = ps.Get<string>("@strMsg");
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // Same severity rule as the insert path: severity 16 messages are shown as
                    // they are, others get the generic update text.
                    this.Logger.Error(ex);
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                        BillHandleResultException.ThrowError(true, ex.Message);
                    else
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                catch (Exception ex1)
                {
                    this.Logger.Error(ex1);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                // -1 is singled out as an invalid or deleted draft. Other negative codes report
                // the procedure's own message.
                if (retVal < 0)
                {
                    BillHandleResultException.ThrowError(retVal == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", retMsg));
                }
            }
        }

        /// <summary>
        /// 保存明细表
        /// </summary>
        private void BillDetailDTSave()
        {
            // Stored as GoodsCostPrice when the costing setting does not call for a row cost
            // price.
            int jec = -1;
            // This column list and its order define the table passed as @tb to both the check and
            // the insert procedures, so a change here has to match what those procedures expect.
            string[] columns = {
                       "BillNumberID", "InOrOut", "PID", "Remarks", "RedWord", "TeamNo",
                        "ID", "InputCostPrice", "GoodsCostOrder", "GoodsNumber", "ProduceDate",
                        "ValidDate", "GoodsCostPrice", "IsInputCostPrice","IniCompleteQTY", "IniCompleteTotal", "IniNCompleteTotal", "CompleteQTY", "CompleteTotal", "NCompleteTotal",
                              "KID","SID", "CostPrice", "UID", "Qty", "Price", "NPrice", "Total", "NTotal", "Discount", "DiscountPrice", "NDiscountPrice", "DiscountTotal",
                              "NDiscountTotal", "Tax", "TaxPrice", "NTaxPrice", "TaxTotal", "NTaxTotal", "TaxMoney", "NTaxMoney","MUID", "IsBaseUnitID", "MQty", "MUnitRate",
                              "MUnitMsg", "MPrice", "NMPrice", "MDiscountPrice", "NMDiscountPrice", "MTaxPrice", "NMTaxPrice",
                              "FloatUID", "FloatUnitRate", "FloatUnitMsg", "FloatQty", "CargoID", "ItemID", "InvoiceQty", "InvoiceFloatQty", "InvoiceMoney", "NInvoiceMoney",
                              "IsGift","OldBillID","OldBillNumberID","OldBillType",
                              "ShowOrder", "Draft", "IsIni","PriceSource","IsService","PBUsercodeID"};
            // Columns are added by name only, so they take the DataTable default type of string.
            var tb = new DataTable();
            // Serial numbers from both sides are gathered into one list and sent with the rows in
            // a single call.
            List<SerialInOutEntity> serialsInOut = new List<SerialInOutEntity>();
            foreach (var col in columns)
            {
                tb.Columns.Add(col);
            }

            // Outgoing rows go in first because the check after this loop must see only them.
            foreach (var od in this.buyGoodsExchangeEntity.DetailsOut)
            {
                // The last argument is the side flag, 1 here and 0 for incoming rows, matching
                // InOrOut.
                BaseUtil.AppendSerialToTable(serialsInOut, od.Serial, od.Remarks1, od.Remarks2, this.buyGoodsExchangeEntity.BillNumberID, od.__RowIndex, 1);

                var row = tb.NewRow();
                row["BillNumberID"] = this.buyGoodsExchangeEntity.BillNumberID;
                row["InOrOut"] = 1;
                row["PID"] = od.PID;
                row["Remarks"] = od.Remarks;
                row["RedWord"] = this.buyGoodsExchangeEntity.RedWord;
                row["TeamNo"] = od.TeamNo;
                row["ID"] = od.ID;
                row["InputCostPrice"] = od.InputCostPrice;
                row["GoodsCostOrder"] = od.GoodsCostOrder;
                row["GoodsNumber"] = od.GoodsNumber;
                row["ProduceDate"] = od.ProduceDate;
                row["ValidDate"] = od.ValidDate;
                // The row cost price is kept only when Costing is 3, or when Costing is 4 and the
                // row's CostingMethod is 3; otherwise -1 is stored. Costing 4 with CostingMethod 2
                // therefore gives -1.
                row["GoodsCostPrice"] = UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && od.CostingMethod == 3) ? od.GoodsCostPrice : (decimal?)jec;
                row["IsInputCostPrice"] = od.IsInputCostPrice;
                row["IniCompleteQTY"] = od.IniCompleteQTY;
                row["IniCompleteTotal"] = od.IniCompleteTotal;
                row["IniNCompleteTotal"] = od.IniNCompleteTotal;
                row["CompleteQTY"] = od.CompleteQTY;
                row["CompleteTotal"] = od.CompleteTotal;
                row["NCompleteTotal"] = od.NCompleteTotal;
                row["KID"] = od.KID;
                row["SID"] = this.buyGoodsExchangeEntity.SID;
                row["CostPrice"] = od.CostPrice;
                row["UID"] = od.UID;
                row["Qty"] = od.Qty;
                row["Price"] = od.Price;
                row["NPrice"] = od.NPrice;
                row["Total"] = od.Total;
                row["NTotal"] = od.NTotal;
                row["Discount"] = od.Discount;
                row["DiscountPrice"] = od.DiscountPrice;
                row["NDiscountPrice"] = od.NDiscountPrice;
                row["DiscountTotal"] = od.DiscountTotal;
                row["NDiscountTotal"] = od.NDiscountTotal;
                row["Tax"] = od.Tax;
                row["TaxPrice"] = od.TaxPrice;
                row["NTaxPrice"] = od.NTaxPrice;
                row["TaxTotal"] = od.TaxTotal;
                row["NTaxTotal"] = od.NTaxTotal;
                row["TaxMoney"] = od.TaxMoney;
                row["NTaxMoney"] = od.NTaxMoney;
                row["MUID"] = od.MUID;
                // 1 when MUID equals UID, else 0.
                row["IsBaseUnitID"] = od.MUID == od.UID ? 1 : 0;
                row["MQty"] = od.MQty;
                row["MUnitRate"] = od.MUnitRate;
                row["MUnitMsg"] = od.MUnitMsg;
                row["MPrice"] = od.MPrice;
                row["NMPrice"] = od.NMPrice;
                row["MDiscountPrice"] = od.MDiscountPrice;
                row["NMDiscountPrice"] = od.NMDiscountPrice;
                row["MTaxPrice"] = od.MTaxPrice;
                row["NMTaxPrice"] = od.NMTaxPrice;
                row["FloatUID"] = od.FloatUID;
                row["FloatUnitRate"] = od.FloatUnitRate;
                row["FloatUnitMsg"] = od.FloatUnitMsg;
                row["FloatQty"] = od.FloatQty;
                row["CargoID"] = od.CargoID;
                row["ItemID"] = od.ItemID;
                row["InvoiceQty"] = od.InvoiceQty;
                row["InvoiceFloatQty"] = od.InvoiceFloatQty;
                row["InvoiceMoney"] = od.InvoiceMoney;
                row["NInvoiceMoney"] = od.NInvoiceMoney;
                row["IsGift"] = od.IsGift;
                row["OldBillID"] = od.OldBillID;
                row["OldBillNumberID"] = od.OldBillNumberID;
                row["OldBillType"] = od.OldBillType;
                // ShowOrder stores the row's __RowIndex, the same index passed with its serials.
                row["ShowOrder"] = od.__RowIndex;
                row["Draft"] = this.buyGoodsExchangeEntity.Draft;
                row["IsIni"] = this.buyGoodsExchangeEntity.IsIni;
                row["PriceSource"] = od.PriceSource;
                row["IsService"] = od.IsService;
                row["PBUsercodeID"] = od.PBUsercodeID;
                tb.Rows.Add(row);
            }
            // At this point tb holds only outgoing rows. The returned string is parsed as an
            // integer, and any value above 0 stops the save with a message that outgoing
            // quantities exceed those of the original purchase receipt. A null result passes.
            var isExits = IDbContext.QueryFirstOrDefault<string>(
                 "Gp_BuyGoodsExchangeCheck",
                 new { tb = tb },
                 transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            BillHandleResultException.ThrowError(isExits != null && (int.Parse(isExits.ToString()) > 0), "按单换货的的出库商品数量不能大于原采购入库单的商品数量");

            // Incoming rows are appended after the check, so the insert receives both sides in one
            // table while the check saw only the outgoing side.
            foreach (var id in this.buyGoodsExchangeEntity.DetailsIn)
            {
                BaseUtil.AppendSerialToTable(serialsInOut, id.Serial, id.Remarks1, id.Remarks2, this.buyGoodsExchangeEntity.BillNumberID, id.__RowIndex, 0);

                var row = tb.NewRow();
                row["BillNumberID"] = this.buyGoodsExchangeEntity.BillNumberID;
                row["InOrOut"] = 0;
                row["PID"] = id.PID;
                row["Remarks"] = id.Remarks;
                row["RedWord"] = this.buyGoodsExchangeEntity.RedWord;
                row["TeamNo"] = id.TeamNo;
                row["ID"] = id.ID;
                row["InputCostPrice"] = id.InputCostPrice;
                row["GoodsCostOrder"] = id.GoodsCostOrder;
                row["GoodsNumber"] = id.GoodsNumber;
                row["ProduceDate"] = id.ProduceDate;
                row["ValidDate"] = id.ValidDate;
                // For incoming rows the cost price written is the row's DiscountPrice, not
                // GoodsCostPrice, under the same costing condition.
                row["GoodsCostPrice"] = UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && id.CostingMethod == 3) ? id.DiscountPrice : jec;
                row["IsInputCostPrice"] = id.IsInputCostPrice;
                row["IniCompleteQTY"] = id.IniCompleteQTY;
                row["IniCompleteTotal"] = id.IniCompleteTotal;
                row["IniNCompleteTotal"] = id.IniNCompleteTotal;
                row["CompleteQTY"] = id.CompleteQTY;
                row["CompleteTotal"] = id.CompleteTotal;
                row["NCompleteTotal"] = id.NCompleteTotal;
                row["KID"] = id.KID;
                row["SID"] = this.buyGoodsExchangeEntity.SID;
                row["CostPrice"] = id.CostPrice;
                row["UID"] = id.UID;
                row["Qty"] = id.Qty;
                row["Price"] = id.Price;
                row["NPrice"] = id.NPrice;
                row["Total"] = id.Total;
                row["NTotal"] = id.NTotal;
                row["Discount"] = id.Discount;
                row["DiscountPrice"] = id.DiscountPrice;
                row["NDiscountPrice"] = id.NDiscountPrice;
                row["DiscountTotal"] = id.DiscountTotal;
                row["NDiscountTotal"] = id.NDiscountTotal;
                row["Tax"] = id.Tax;
                row["TaxPrice"] = id.TaxPrice;
                row["NTaxPrice"] = id.NTaxPrice;
                row["TaxTotal"] = id.TaxTotal;
                row["NTaxTotal"] = id.NTaxTotal;
                row["TaxMoney"] = id.TaxMoney;
                row["NTaxMoney"] = id.NTaxMoney;
                row["MUID"] = id.MUID;
                row["IsBaseUnitID"] = id.MUID == id.UID ? 1 : 0;
                row["MQty"] = id.MQty;
                row["MUnitRate"] = id.MUnitRate;
                row["MUnitMsg"] = id.MUnitMsg;
                row["MPrice"] = id.MPrice;
                row["NMPrice"] = id.NMPrice;
                row["MDiscountPrice"] = id.MDiscountPrice;
                row["NMDiscountPrice"] = id.NMDiscountPrice;
                row["MTaxPrice"] = id.MTaxPrice;
                row["NMTaxPrice"] = id.NMTaxPrice;
                row["FloatUID"] = id.FloatUID;
                row["FloatUnitRate"] = id.FloatUnitRate;
                row["FloatUnitMsg"] = id.FloatUnitMsg;
                row["FloatQty"] = id.FloatQty;
                row["CargoID"] = id.CargoID;
                row["ItemID"] = id.ItemID;
                row["InvoiceQty"] = id.InvoiceQty;
                row["InvoiceFloatQty"] = id.InvoiceFloatQty;
                row["InvoiceMoney"] = id.InvoiceMoney;
                row["NInvoiceMoney"] = id.NInvoiceMoney;
                row["IsGift"] = id.IsGift;
                row["OldBillID"] = id.OldBillID;
                row["OldBillNumberID"] = id.OldBillNumberID;
                row["OldBillType"] = id.OldBillType;
                row["ShowOrder"] = id.__RowIndex;
                row["Draft"] = this.buyGoodsExchangeEntity.Draft;
                row["IsIni"] = this.buyGoodsExchangeEntity.IsIni;
                row["PriceSource"] = id.PriceSource;
                row["IsService"] = id.IsService;
                row["PBUsercodeID"] = id.PBUsercodeID;
                tb.Rows.Add(row);
            }

            try
            {
                SqlDbParameters ps = new SqlDbParameters();
                ps.Add("@tb", tb);
                ps.Add("@Serials", serialsInOut.ToDataTable());
                // Rows and serials are written in one procedure call inside the bill's
                // transaction.
                IDbContext.Execute("Gp_InsertBuyGoodsExchangeBillDT", ps, transaction: IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // Same handling as the index save: severity 16 messages pass through, and other
                // failures get the generic detail-creation text.
                this.Logger.Error(ex);

                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    BillHandleResultException.ThrowError(true, ex.Message);
                else
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
            catch (Exception ex1)
            {
                this.Logger.Error(ex1);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 保存前处理
        /// </summary>
        private void BeforSaveHandle()
        {
            // Only existing bills (BillNumberID > 0) run this. A new bill still holds -1 here,
            // because BillIndexSave runs after this step.
            if (this.buyGoodsExchangeEntity.BillNumberID > 0)
            {
                BtypeRecordAppService bra = new BtypeRecordAppService();
                // Built from the incoming rows only, with null DiscountTotal, Price or Qty counted
                // as 0M, so a row with no Price sends 0. It runs in the save transaction through
                // IDbContext.
                bra.BtypeRecordByPidDeduction(this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillType, this.buyGoodsExchangeEntity.BillDate,
                    this.buyGoodsExchangeEntity.DetailsIn.Select(a => new BtypeRemenberByPidDto
                    {
                        BillID = a.ID,
                        DealBID = this.buyGoodsExchangeEntity.DealBID,
                        DiscountMoney = a.DiscountTotal ?? 0M,
                        PID = a.PID,
                        Price = a.Price ?? 0M,
                        Qty = a.Qty ?? 0M
                    }).ToList(),
                    false, this.IDbContext);
            }
        }

        /// <summary>
        /// 存储过程后处理
        /// </summary>
        private void AfterPassHandle()
        {
            // Runs inside the posting transaction after GP_Post_Buy, so a failure here rolls back
            // the post as well.
            this._ibuyRequestBillDomainService.WriteDetail(IDbContext, this.buyGoodsExchangeEntity);
            this._iaskPriceBillDomainService.WriteBuyData(IDbContext, this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillType);

            BtypeRecordAppService bra = new BtypeRecordAppService();
            // Passes no row list, unlike the call made before saving.
            bra.BtypeRecordByPid(this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillType, this.buyGoodsExchangeEntity.BillDate, null, false, IDbContext);
            // In the Pass flow PassCore has already set BaseUtil. The check covers the case where
            // it has not been set.
            if (BaseUtil == null)
                BaseUtil = new BaseDomainService(IDbContext);
            BaseUtil.BuyBillUpdatePtypePreSalePrice(this.buyGoodsExchangeEntity.BillNumberID, this.buyGoodsExchangeEntity.BillType);
        }

        /// <summary>
        /// 过账提交后处理
        /// </summary>
        private void AfterPassCommitHandle()
        {
            // Runs after commit, only for this bill type and when buybillpassautoupdatesaleprice
            // is "1", so the refresh follows the price update committed from AfterPassHandle.
            if (this.buyGoodsExchangeEntity.BillType == TelriDor.Web.Models.BillType.BUYGOODS_EXCHANGE_VCHTYPE
                && UserConfigSetting.buybillpassautoupdatesaleprice == "1")
                PtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
        }
    }
}
