/*
 * Saves, posts and loads sale goods exchange bills, whose lines are split into outgoing rows
 * (InOrOut 1, DetailsOut) and incoming rows (InOrOut 0, DetailsIn). Save and Pass each store the
 * bill in the saleGoodsExchangeBillEntity property and check its audit status through
 * IBillAuditingProvider. They then open a context into the IDbContext property and run SaveCore,
 * plus PassCore for Pass, inside one transaction. The private steps all read that entity and the
 * current IDbContext, so they only work after a public method has set both. Failures surfacing as
 * BillHandleResultException become a rollback and a returned BillHandleResult; other exceptions
 * roll back and propagate.
 */
namespace TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain
{
    using Galbenia.Dependency;
    using Common.Domain;
    using Common.Entities;
    using Config;
    using DbConnection;
    using TelriDor;
    using TelriDor.Web.BillPublicService.Auditing;
    using TelriDor.Web.BillPublicService.Common;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.CoreModules.Core.Common.Domain;
    using TelriDor.Web.CoreModules.Core.Common.Entities;
    using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;
    using TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Validation;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Models.Auditing;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Per-call state lives in properties rather than locals, so an instance carries one bill at a
    /// time: Save, Pass and BatchAutoGenerateData each overwrite the entity and the IDbContext
    /// property before any private step reads them.
    /// </summary>
    public class SaleGoodsExchangeBillDomainService : ISaleGoodsExchangeBillDomainService, ITransientDependency
    {
        #region Fields

        /// <summary>
        /// 当前操作的实体.
        /// </summary>
        protected SaleGoodsExchangeBillEntity saleGoodsExchangeBillEntity { get; set; }

        private MultipleAccountAsBillService multAccountAsBillService;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The factory opens a fresh context for each unit of work: a short-lived one for each
        /// audit status query or status update, and one transactional context per save or pass. The
        /// price response service is used after posting and by BatchAutoGenerateData.
        /// </summary>
        public SaleGoodsExchangeBillDomainService(
            IDbContextFactory dbContextFacotry,
            MultipleAccountAsBillService _multAccountAsBillService,
            IPriceResponseBillDomainService priceResponseBillDomainService)
        {
            this.DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
            this._ipriceResponseBillDomainService = priceResponseBillDomainService;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// 获取或设置上下文的实例
        /// </summary>
        /// <value>
        /// The database context.
        /// </value>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// Gets the database context factory.
        /// </summary>
        /// <value>
        /// The database context factory.
        /// </value>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 用于定义基础逻辑类
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 获取或设置售货属性（结果本单据结果）领域服务
        /// </summary>
        protected IPriceResponseBillDomainService _ipriceResponseBillDomainService { get; set; }

        /// <summary>
        /// 获取或设置单据对象验证服务
        /// </summary>
        protected ISaleGoodsExchangeBillDomainValidator Validator { get; set; }

        #endregion Properties

        /// <summary>
        /// 获取该服务使用的日志记录器
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Stores a bill as a draft and returns the outcome instead of throwing for business
        /// failures. Non-opening bills (IsIni false) are checked against their current audit status
        /// first and refused while under audit or after approval. After the save commits, they are
        /// run through the audit rules, whose verdict picks the reply. Opening bills skip both
        /// audit steps and keep IfAudit at NoNeedAudit.
        /// </summary>
        public BillHandleResult Save(SaleGoodsExchangeBillEntity entity)
        {
            if (entity == null)
            {
                // A null entity is rejected before any database work, so none of this instance's
                // state changes.
                throw new NullReferenceException(nameof(SaleGoodsExchangeBillEntity));
            }

            this.saleGoodsExchangeBillEntity = entity;

            // The auditing provider is resolved by an empty name on every call; it serves both the
            // status check before the save and the rule verification after it.
            var auditProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            // This default is only kept by opening bills, which never reach the status query
            // below; it is the value BillIndexSave then writes as @IfAudit.
            this.saleGoodsExchangeBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;

            if (!this.saleGoodsExchangeBillEntity.IsIni)
            {
                // The status is read on its own connection, outside the save transaction, and that
                // connection is disposed before the transaction opens.
                using (IDbContext Connection = DbContextFacotry.Create())
                {
                    QueryBillStatusDto queryParam = new QueryBillStatusDto()
                    {
                        BillnumberID = this.saleGoodsExchangeBillEntity.BillNumberId,
                        BillType = this.saleGoodsExchangeBillEntity.BillType
                    };

                    var status = auditProvider.QueryBillStatus(Connection, queryParam);

                    this.saleGoodsExchangeBillEntity.IfAudit = status;
                    // A bill that needs no audit, or one marked Auditing, is written back as
                    // OriginalDraft; any other status is kept on the entity as read.
                    if (status == IfAuditStatus.NoNeedAudit || status == IfAuditStatus.Auditing)
                    {
                        this.saleGoodsExchangeBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }

                    // Bills in Auditing or WaitAudit are refused with WithError and the bill code,
                    // and nothing is written.
                    if (status == IfAuditStatus.Auditing || status == IfAuditStatus.WaitAudit)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.saleGoodsExchangeBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", saleGoodsExchangeBillEntity.BillCode)
                        };
                    }
                    else if (status == IfAuditStatus.AuditedPass)
                    {
                        // Unlike Pass, which lets an approved bill through and only skips
                        // re-verification, Save refuses an AuditedPass bill outright.
                        return new BillHandleResult()
                        {
                            BillNumberid = this.saleGoodsExchangeBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", saleGoodsExchangeBillEntity.BillCode)
                        };
                    }
                }
            }

            // The using assigns the new context to the IDbContext property, which SaveCore and
            // every step it calls read; the property still points at the disposed context after
            // this block.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // SaveCore may insert the index and replace BillNumberId on the entity;
                    // everything after this block, including the audit parameters and the returned
                    // result, uses that id.
                    SaveCore();

                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A business failure raised inside the save arrives here with a ready result;
                    // rolling back first undoes everything written in this transaction before that
                    // result is returned.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Any other exception also undoes the transaction but is rethrown unchanged.
                    IDbContext.Rollback();
                    throw;
                }
            }

            // Audit rules run only after the draft is committed, so a rule error below is reported
            // while the saved draft stays in the database.
            if (!this.saleGoodsExchangeBillEntity.IsIni)
            {
                // Header totals plus one entry per outgoing line (Details) and per incoming line
                // (SourceDetails) are copied for the rule check; __RowIndex is copied alongside,
                // the same value BillDetailDTSave stores as ShowOrder.
                var param = new AuditingReasonParams
                {
                    BID = this.saleGoodsExchangeBillEntity.BID,
                    DealBID = this.saleGoodsExchangeBillEntity.DealBID,
                    BillNumberId = this.saleGoodsExchangeBillEntity.BillNumberId,
                    BillType = this.saleGoodsExchangeBillEntity.BillType,
                    DID = this.saleGoodsExchangeBillEntity.DID,
                    DiscountMoney = this.saleGoodsExchangeBillEntity.DiscountMoney,
                    PreferenceMoney = this.saleGoodsExchangeBillEntity.PreferenceMoney,
                    SID = this.saleGoodsExchangeBillEntity.SID,
                    TotalInMoney = this.saleGoodsExchangeBillEntity.TotalInMoney,
                    TotalMoney = this.saleGoodsExchangeBillEntity.TotalMoney,
                    TotalQty = this.saleGoodsExchangeBillEntity.TotalQty,
                    IsIni = this.saleGoodsExchangeBillEntity.IsIni,
                    Details = this.saleGoodsExchangeBillEntity.DetailsOut.Select(a => new AuditingReasonDetailsParams()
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
                        __RowIndex = a.__RowIndex,
                    }).ToList(),
                    SourceDetails = this.saleGoodsExchangeBillEntity.DetailsIn.Select(a => new AuditingReasonDetailsParams()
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
                        __RowIndex = a.__RowIndex,
                    }).ToList(),
                    UserDefineIndex = this.saleGoodsExchangeBillEntity.UserDefineIndex,
                    UserDefineDetail = this.saleGoodsExchangeBillEntity.UserDefineDetail
                };

                // Result is queried for each outcome in turn, Error first, then WithAuditConfirm,
                // then NotSet or NotMatchConditions, so the first match decides the reply; an
                // outcome matching none of them falls through to the plain success result.
                var auditingResult = auditProvider.Verify(param);
                if (auditingResult.Result(AuditingResult.Error))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.saleGoodsExchangeBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = auditingResult.Msg
                    };
                }
                // WithAuditConfirm is reported as a success whose type is WithAuditConfirm,
                // carrying the rule output in MetaData, and IfAudit is left as saved.
                if (auditingResult.Result(AuditingResult.WithAuditConfirm))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.saleGoodsExchangeBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = auditingResult.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };
                }
                else if (auditingResult.Result(AuditingResult.NotSet) || auditingResult.Result(AuditingResult.NotMatchConditions))
                {
                    // When no rule is set or none matches, the bill is marked NoNeedAudit on a
                    // separate short-lived connection, outside the already committed transaction.
                    using (IDbContext Connection = DbContextFacotry.Create())
                    {
                        BillAuditUpdateDto dt = new BillAuditUpdateDto()
                        {
                            BillnumberID = this.saleGoodsExchangeBillEntity.BillNumberId,
                            BillType = this.saleGoodsExchangeBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit,
                        };

                        auditProvider.UpdateBillIfAudit(Connection, dt);
                    }
                }
            }

            // Reached by opening bills, by bills marked NoNeedAudit above, and by any verdict not
            // tested above; the message uses the caller's entity BillCode.
            return new BillHandleResult()
            {
                BillNumberid = this.saleGoodsExchangeBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// Posts a bill inside one transaction. Depending on the limit settings it first saves the
        /// whole bill or only refreshes its details, then verifies audit rules and runs the posting
        /// procedure. Unlike Save, everything after the status query, including the audit status
        /// update, shares that transaction, so an audit rule error undoes the save work as well.
        /// </summary>
        public BillHandleResult Pass(SaleGoodsExchangeBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            this.saleGoodsExchangeBillEntity = entity;

            // The status is kept here as read, before the OriginalDraft substitution below, so the
            // later check can tell an already approved bill from one that still needs rule
            // verification.
            IfAuditStatus passStatus = IfAuditStatus.OriginalDraft;

            var auditProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            using (IDbContext Connection = DbContextFacotry.Create())
            {
                QueryBillStatusDto queryParam = new QueryBillStatusDto()
                {
                    BillnumberID = this.saleGoodsExchangeBillEntity.BillNumberId,
                    BillType = this.saleGoodsExchangeBillEntity.BillType
                };

                var status = auditProvider.QueryBillStatus(Connection, queryParam);
                passStatus = status;
                this.saleGoodsExchangeBillEntity.IfAudit = status;
                // Same substitution as in Save: NoNeedAudit or Auditing becomes OriginalDraft on
                // the entity, which is what SaveCore writes as @IfAudit if it runs.
                if (status == IfAuditStatus.NoNeedAudit || status == IfAuditStatus.Auditing)
                {
                    this.saleGoodsExchangeBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }

                // Only bills under audit are refused here; an AuditedPass bill continues and
                // simply skips verification later.
                if (status == IfAuditStatus.Auditing || status == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.saleGoodsExchangeBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", saleGoodsExchangeBillEntity.BillCode)
                    };
                }
            }

            // From here on, every step shares this transactional context through the IDbContext
            // property.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();

                try
                {
                    // BaseUtil must exist before the branches below because BillDetailDTSave and
                    // BillDealQTY use it when SaveCore is not run; SaveCore replaces it with a new
                    // instance on the same context.
                    this.BaseUtil = new BaseDomainService(IDbContext);

                    // If either limit setting is on, the full SaveCore runs: index, details,
                    // attachments, accounts, quantities, custom columns and seed.
                    if (LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_BILL || LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_MODIFY)
                    {
                        this.SaveCore();
                    }

                    // This test is the exact complement of the one above, so one of the two
                    // branches always runs. Here only the detail rows and BillDealQTY are redone,
                    // and BillNumberId must already name a stored bill, because nothing in this
                    // branch assigns one.
                    if (!LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_BILL && !LimitSetting.LIMIT_SALE_GOODS_EXCHANGE_MODIFY)
                    {
                        this.BillDetailDTSave();

                        this.BaseUtil.BillDealQTY(
                            this.saleGoodsExchangeBillEntity.IsIni,
                            this.saleGoodsExchangeBillEntity.BillNumberId,
                            this.saleGoodsExchangeBillEntity.BillType);
                    }

                    // Verification is skipped only for a bill whose audit had already passed;
                    // every other status goes through the same rule parameters as in Save.
                    if (passStatus != IfAuditStatus.AuditedPass)
                    {
                        var param = new AuditingReasonParams
                        {
                            BID = this.saleGoodsExchangeBillEntity.BID,
                            DealBID = this.saleGoodsExchangeBillEntity.DealBID,
                            BillNumberId = this.saleGoodsExchangeBillEntity.BillNumberId,
                            BillType = this.saleGoodsExchangeBillEntity.BillType,
                            DID = this.saleGoodsExchangeBillEntity.DID,
                            DiscountMoney = this.saleGoodsExchangeBillEntity.DiscountMoney,
                            PreferenceMoney = this.saleGoodsExchangeBillEntity.PreferenceMoney,
                            SID = this.saleGoodsExchangeBillEntity.SID,
                            TotalInMoney = this.saleGoodsExchangeBillEntity.TotalInMoney,
                            TotalMoney = this.saleGoodsExchangeBillEntity.TotalMoney,
                            TotalQty = this.saleGoodsExchangeBillEntity.TotalQty,
                            Details = this.saleGoodsExchangeBillEntity.DetailsOut.Select(a => new AuditingReasonDetailsParams()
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
                                __RowIndex = a.__RowIndex,
                            }).ToList(),
                            SourceDetails = this.saleGoodsExchangeBillEntity.DetailsIn.Select(a => new AuditingReasonDetailsParams()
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
                                __RowIndex = a.__RowIndex,
                            }).ToList(),
                            IsIni = this.saleGoodsExchangeBillEntity.IsIni,
                            UserDefineIndex = this.saleGoodsExchangeBillEntity.UserDefineIndex,
                            UserDefineDetail = this.saleGoodsExchangeBillEntity.UserDefineDetail
                        };

                        var result = auditProvider.Verify(param);
                        if (result.Result(AuditingResult.Error))
                        {
                            // The result is thrown rather than returned, so the catch below rolls
                            // back the save work of this transaction before handing it back.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = this.saleGoodsExchangeBillEntity.BillNumberId,
                                Message = result.Msg,
                                Type = MsgType.WithError,
                            });
                        }
                        else if (result.Result(AuditingResult.WithAuditConfirm))
                        {
                            // When confirmation is needed, the save work is committed but PassCore
                            // and AfterPassHandle are not run, so the bill is not posted while the
                            // reply reports success with the rule output in MetaData.
                            IDbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = this.saleGoodsExchangeBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = result.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }
                        else
                        {
                            // Unlike Save, this branch covers every verdict other than Error and
                            // WithAuditConfirm, and it marks the bill NoNeedAudit on the
                            // transaction's context, so the change commits or rolls back together
                            // with the posting.
                            BillAuditUpdateDto dt = new BillAuditUpdateDto()
                            {
                                BillnumberID = this.saleGoodsExchangeBillEntity.BillNumberId,
                                BillType = this.saleGoodsExchangeBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.NoNeedAudit,
                            };

                            auditProvider.UpdateBillIfAudit(this.IDbContext, dt);
                        }
                    }

                    // PassCore and AfterPassHandle run in the same transaction after the audit
                    // step, so a failure in either also undoes the save and the audit status
                    // update.
                    this.PassCore();
                    this.AfterPassHandle();

                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    IDbContext.Rollback();
                    throw;
                }

                // Only reached after the commit above; every rollback path has already returned
                // from a catch block.
                return new BillHandleResult()
                {
                    BillNumberid = this.saleGoodsExchangeBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
                };
            }
        }

        /// <summary>
        /// 主要逻辑方法
        /// 1、验证，验证直接逻辑不通过则有异常；引导性逻辑不通过则返回结果，被外部程序处理
        /// 2、保存基本信息
        /// 3、处理特殊逻辑
        /// 4、保存单据明细
        /// </summary>
        private void SaveCore()
        {
            // Both helpers are rebuilt on each call from the current IDbContext and entity, so
            // they work inside this transaction and on this bill.
            this.BaseUtil = new BaseDomainService(IDbContext);
            this.Validator = new SaleGoodsExchangeBillDomainValidator(IDbContext, this.saleGoodsExchangeBillEntity);

            // For an opening bill that already exists (BillNumberId not -1), its earlier opening
            // effect is removed before validation and the rewrite, and SaveIniBillEffect near the
            // end applies it again from the new data. A new opening bill (-1) has nothing to
            // remove.
            if (saleGoodsExchangeBillEntity.IsIni && !(this.saleGoodsExchangeBillEntity.BillNumberId == -1))
            {
                //期初
                //不同的单据有不同的处理方式
                BaseUtil.DelIniBillEffect(this.saleGoodsExchangeBillEntity.BillNumberId, this.saleGoodsExchangeBillEntity.BillType);
            }

            // Validation runs before the index or detail rows are written, so a failing check
            // leaves the stored bill unchanged once the transaction rolls back.
            Validator.ProcessValidation(true, false);

            // This must run before BillIndexSave: it acts only when BillNumberId is above zero,
            // and for a new bill the id is still -1 here until BillIndexSave replaces it.
            this.BeforSaveHandle();

            // BillIndexSave sets BillNumberId for a new bill, and every later step, including the
            // detail rows, attachments and seed, is keyed on that id.
            this.BillIndexSave();
            this.BillDetailDTSave();

            // Attachments, multiple accounts, quantity handling and custom columns are written
            // after the details, each keyed by bill id and type.
            this.BaseUtil.SaveAnnex(
                this.saleGoodsExchangeBillEntity.BillType,
                this.saleGoodsExchangeBillEntity.FileIDList,
                this.saleGoodsExchangeBillEntity.BillNumberId);

            this.BaseUtil.SaveMultAtype(
                this.saleGoodsExchangeBillEntity.MultAType,
                this.saleGoodsExchangeBillEntity.BillNumberId,
                this.saleGoodsExchangeBillEntity.BillType);

            this.BaseUtil.BillDealQTY(
                this.saleGoodsExchangeBillEntity.IsIni,
                this.saleGoodsExchangeBillEntity.BillNumberId,
                this.saleGoodsExchangeBillEntity.BillType);

            this.BaseUtil.CustomColumnsSave(
                this.saleGoodsExchangeBillEntity.BillNumberId,
                (int)this.saleGoodsExchangeBillEntity.BillType,
                this.saleGoodsExchangeBillEntity.UserDefineIndex,
                this.saleGoodsExchangeBillEntity.UserDefineDetail);

            // The bill code seed is saved here only when BillCodeCreateTime is "0". PassCore saves
            // it when the setting is "2", and any other value saves it in neither place.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(
                    this.saleGoodsExchangeBillEntity.BillNumberId,
                    this.saleGoodsExchangeBillEntity.BillDate,
                    this.saleGoodsExchangeBillEntity.BillType,
                    this.saleGoodsExchangeBillEntity.BillCode);
            }

            if (saleGoodsExchangeBillEntity.IsIni)
            {
                BaseUtil.SaveIniBillEffect(this.saleGoodsExchangeBillEntity.BillNumberId, this.saleGoodsExchangeBillEntity.BillType);
            }

            // The virtual stock check runs last, after every row is written in the open
            // transaction, so it sees the bill as saved.
            this.Validator.ValidateVirtualStockAfterSave();
        }

        /// <summary>
        /// 过账操作
        /// 1、其他处理
        /// 2、过账逻辑
        /// 3、过账后处理数据
        /// </summary>
        private void PassCore()
        {
            // A new validator is built even when SaveCore already made one, so posting checks
            // always use the current context and entity; PassProcessValidation runs before the
            // posting procedure.
            Validator = new SaleGoodsExchangeBillDomainValidator(IDbContext, this.saleGoodsExchangeBillEntity);
            Validator.PassProcessValidation();

            this.BaseUtil = new BaseDomainService(IDbContext);

            var postResult = 0;
            var postMessage = string.Empty;

            try
            {
                // GP_Post_Sale receives the session employee as poster and reports back through
                // @intReturn and @strMsg, which are read only after Execute returns.
                SqlDbParameters postParameter = new SqlDbParameters();
                postParameter.Add("@Poster", SessionManager.EID);
                postParameter.Add("@intBillNumberID", saleGoodsExchangeBillEntity.BillNumberId);
                postParameter.Add("@intBillType", (int)saleGoodsExchangeBillEntity.BillType);
                postParameter.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                postParameter.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                this.IDbContext.Execute("GP_Post_Sale", postParameter, commandType: CommandType.StoredProcedure);

                postResult = postParameter.Get<int>("@intReturn");
                postMessage = postParameter.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call is handed to ThrowError tagged
                // ErrorType.PassError.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // A negative return code means failure. The procedure's own message is offered first,
            // but only when it is non-empty. The second call always carries the numeric code: for
            // example, -3 with an empty message yields text ending in 【-3】. Zero or positive codes
            // continue.
            if (postResult < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(postMessage), postMessage);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", postResult));
            }


            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(
                    this.saleGoodsExchangeBillEntity.BillNumberId,
                    this.saleGoodsExchangeBillEntity.BillDate,
                    this.saleGoodsExchangeBillEntity.BillType,
                    this.saleGoodsExchangeBillEntity.BillCode);
            }

            // Promotion price handling runs after a successful post and uses only header values
            // (BID, DealBID, KOutID, CID, SID, EID), not the detail lines.
            this.BaseUtil.DealPromotePrice(
                (int)this.saleGoodsExchangeBillEntity.BillType,
                this.saleGoodsExchangeBillEntity.BillNumberId,
                this.saleGoodsExchangeBillEntity.BillDate,
                this.saleGoodsExchangeBillEntity.BID,
                this.saleGoodsExchangeBillEntity.DealBID,
                this.saleGoodsExchangeBillEntity.KOutID,
                this.saleGoodsExchangeBillEntity.CID,
                this.saleGoodsExchangeBillEntity.SID,
                this.saleGoodsExchangeBillEntity.EID);
        }

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="billNumberID">标识</param>
        public SaleGoodsExchangeBillOutputEntity LoadBill(long billNumberID)
        {
            SaleGoodsExchangeBillOutputEntity item = new SaleGoodsExchangeBillOutputEntity();

            using (IDbContext Connection = DbContextFacotry.Create())
            {
                SqlDbParameters paraIndex = new SqlDbParameters();
                paraIndex.Add("@billNumberID", billNumberID);

                // The index is read with the anonymous billNumberID parameter and only the first
                // row is used; when no row comes back, MessageException is thrown, so the caller
                // never receives an empty bill.
                var mainTable = Connection.Query<SaleGoodsExchangeBillOutputEntity>("[Web_Stat_SaleBillIndexDraftQuery]", new
                {
                    billNumberID,
                }, commandType: CommandType.StoredProcedure).FirstOrDefault();

                if (mainTable == null)
                {
                    throw new MessageException("单据不存在");
                }
                else
                {
                    item = mainTable;
                }

                // One query returns incoming and outgoing lines together. They are split by
                // InOrOut, 0 into DetailsIn and 1 into DetailsOut, the same codes BillDetailDTSave
                // writes, and a row with any other value lands in neither list.
                var details = Connection.Query<SaleGoodsExchangeBillOutputDetailEntity>(
                     "[Web_Stat_SaleGoodsExchangeBillDetailDraftQuery]",
                     new { billNumberID }, commandType: CommandType.StoredProcedure).ToList();

                item.DetailsIn = details.Where(k => k.InOrOut.Equals(0)).ToList();
                item.DetailsOut = details.Where(k => k.InOrOut.Equals(1)).ToList();
            }

            return item;
        }

        /// <summary>
        /// Stores the caller's context in IDbContext and does not dispose it. The bill itself is
        /// loaded by LoadBatchBill on its own connection from the factory, not on db, and only
        /// WriteSaleData runs on the caller's context.
        /// </summary>
        public void BatchAutoGenerateData(long billNumberID, IDbContext db)
        {
            this.IDbContext = db;
            this.saleGoodsExchangeBillEntity = this.LoadBatchBill(billNumberID);

            _ipriceResponseBillDomainService.WriteSaleData(
                this.IDbContext,
                this.saleGoodsExchangeBillEntity.BillNumberId,
                this.saleGoodsExchangeBillEntity.BillType);
        }

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="billNumberID">标识</param>
        public SaleGoodsExchangeBillEntity LoadBatchBill(long billNumberID)
        {
            // Runs the same two queries as LoadBill, but maps them to SaleGoodsExchangeBillEntity
            // and SaleGoodsExchangeBillDetailEntity instead of the output types; it opens and
            // disposes its own connection.
            SaleGoodsExchangeBillEntity item = new SaleGoodsExchangeBillEntity();
            using (IDbContext Connection = DbContextFacotry.Create())
            {
                SqlDbParameters paraIndex = new SqlDbParameters();
                paraIndex.Add("@billNumberID", billNumberID);

                var mainTable = Connection.Query<SaleGoodsExchangeBillEntity>("[Web_Stat_SaleBillIndexDraftQuery]", new
                {
                    billNumberID,
                }, commandType: CommandType.StoredProcedure).FirstOrDefault();

                if (mainTable == null)
                {
                    throw new MessageException("单据不存在");
                }
                else
                {
                    item = mainTable;
                }

                //主表明细
                var details = Connection.Query<SaleGoodsExchangeBillDetailEntity>(
                    "[Web_Stat_SaleGoodsExchangeBillDetailDraftQuery]",
                    new { billNumberID }, commandType: CommandType.StoredProcedure).ToList();

                item.DetailsIn = details.Where(k => k.InOrOut.Equals(0)).ToList();
                item.DetailsOut = details.Where(k => k.InOrOut.Equals(1)).ToList();
            }

            return item;
        }

        private void BillIndexSave()
        {
            // BillNumberId -1 marks a new bill and takes the insert path; any other value,
            // including 0, is treated as an existing bill and updated.
            if (saleGoodsExchangeBillEntity.BillNumberId == -1)
            {
                //新增
                var returnValue = 0;
                try
                {
                    SqlDbParameters paraIndex = new SqlDbParameters();
                    paraIndex.Add("@BillDate", saleGoodsExchangeBillEntity.BillDate);
                    paraIndex.Add("@BillCode", saleGoodsExchangeBillEntity.BillCode);
                    paraIndex.Add("@BillType", saleGoodsExchangeBillEntity.BillType);
                    paraIndex.Add("@Comment", saleGoodsExchangeBillEntity.Comment);
                    paraIndex.Add("@AID", saleGoodsExchangeBillEntity.AID);
                    paraIndex.Add("@BID", saleGoodsExchangeBillEntity.BID);
                    paraIndex.Add("@EID", saleGoodsExchangeBillEntity.EID);
                    paraIndex.Add("@KInID", saleGoodsExchangeBillEntity.KInID);
                    paraIndex.Add("@KOutID", saleGoodsExchangeBillEntity.KOutID);
                    paraIndex.Add("@DID", saleGoodsExchangeBillEntity.DID);
                    paraIndex.Add("@SID", saleGoodsExchangeBillEntity.SID);
                    paraIndex.Add("@DealBID", saleGoodsExchangeBillEntity.DealBID);
                    paraIndex.Add("@CID", saleGoodsExchangeBillEntity.CID);
                    paraIndex.Add("@Rate", saleGoodsExchangeBillEntity.Rate);
                    paraIndex.Add("@Maker", saleGoodsExchangeBillEntity.Maker);
                    paraIndex.Add("@TotalMoney", saleGoodsExchangeBillEntity.TotalMoney);
                    paraIndex.Add("@ntotalmoney", saleGoodsExchangeBillEntity.NTotalMoney);
                    paraIndex.Add("@TotalInMoney", saleGoodsExchangeBillEntity.TotalInMoney);
                    paraIndex.Add("@ntotalinmoney", saleGoodsExchangeBillEntity.NTotalInMoney);
                    paraIndex.Add("@IniCompleteTotal", saleGoodsExchangeBillEntity.IniCompleteTotal);
                    paraIndex.Add("@IniNCompleteTotal", saleGoodsExchangeBillEntity.IniNCompleteTotal);
                    paraIndex.Add("@CompleteTotal", saleGoodsExchangeBillEntity.CompleteTotal);
                    paraIndex.Add("@NCompleteTotal", saleGoodsExchangeBillEntity.NCompleteTotal);
                    paraIndex.Add("@preferencemoney", saleGoodsExchangeBillEntity.PreferenceMoney);
                    paraIndex.Add("@npreferencemoney", saleGoodsExchangeBillEntity.NPreferenceMoney);
                    paraIndex.Add("@TotalQty", saleGoodsExchangeBillEntity.TotalQty);
                    paraIndex.Add("@Discount", saleGoodsExchangeBillEntity.Discount);
                    paraIndex.Add("@Tax", saleGoodsExchangeBillEntity.Tax);
                    paraIndex.Add("@Period", saleGoodsExchangeBillEntity.Period);
                    paraIndex.Add("@Explain", saleGoodsExchangeBillEntity.Explain);
                    // New index rows are always inserted as drafts; Maker comes from the entity
                    // here, while the update path records the session employee as Reviser instead.
                    paraIndex.Add("@Draft", true);

                    paraIndex.Add("@WayBillCode", saleGoodsExchangeBillEntity.WayBillcode);
                    paraIndex.Add("@ArticlesNumber", saleGoodsExchangeBillEntity.ArticlesNumber);
                    paraIndex.Add("@PackWay", saleGoodsExchangeBillEntity.PackWay);
                    paraIndex.Add("@CarrierUnitID", saleGoodsExchangeBillEntity.CarrierUnitID);
                    paraIndex.Add("@AlertDay", saleGoodsExchangeBillEntity.AlertDay);
                    paraIndex.Add("@IfAudit", saleGoodsExchangeBillEntity.IfAudit);

                    paraIndex.Add("@FromBillNumberID", saleGoodsExchangeBillEntity.FromBillNumberID);
                    paraIndex.Add("@FromBillType", saleGoodsExchangeBillEntity.FromBillType);
                    // IfMulAccount is true only with more than one account entry: two entries give
                    // true, while one or none give false.
                    paraIndex.Add("@IfMulAccount", saleGoodsExchangeBillEntity.MultAType.Count > 1);
                    paraIndex.Add("@isini", saleGoodsExchangeBillEntity.IsIni);
                    paraIndex.Add("@SettleStyle", saleGoodsExchangeBillEntity.SettleStyle);
                    paraIndex.Add("@SettleState", saleGoodsExchangeBillEntity.SettleState);
                    paraIndex.Add("@ATID", saleGoodsExchangeBillEntity.ATID);
                    paraIndex.Add("@ARAPACID", saleGoodsExchangeBillEntity.ARAPACID);
                    paraIndex.Add("@DeliveryAddress", saleGoodsExchangeBillEntity.DeliveryAddress);
                    paraIndex.Add("@IsLend", saleGoodsExchangeBillEntity.IsLend);
                    paraIndex.Add("@importtype", saleGoodsExchangeBillEntity.ImportType);
                    paraIndex.Add("@DiscountMoney", saleGoodsExchangeBillEntity.DiscountMoney);
                    paraIndex.Add("@NDiscountMoney", saleGoodsExchangeBillEntity.NDiscountMoney);
                    paraIndex.Add("@ServiceDiscountMoney", saleGoodsExchangeBillEntity.ServiceDiscountMoney);
                    paraIndex.Add("@NServiceDiscountMoney", saleGoodsExchangeBillEntity.NServiceDiscountMoney);
                    paraIndex.Add("@TaxMoney", saleGoodsExchangeBillEntity.TaxMoney);
                    paraIndex.Add("@NTaxMoney", saleGoodsExchangeBillEntity.NTaxMoney);
                    paraIndex.Add("@PrePriceNum", saleGoodsExchangeBillEntity.PrePriceNum);
                    // @returnValue carries the new bill id back; it is read as an int and then
                    // stored in BillNumberId.
                    paraIndex.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_InsertSaleIndex", paraIndex, commandType: CommandType.StoredProcedure);
                    returnValue = paraIndex.Get<int>("@returnValue");
                }
                catch (System.Data.SqlClient.SqlException sqlEx)
                {
                    this.Logger.Error(sqlEx);
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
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
                // A negative value is a failure code and is reported with its number; for example,
                // -2 gives a message ending in -2. Zero is not rejected here and is stored as the
                // id.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }

                // From here on the entity carries the database id, so the detail rows, serials and
                // later steps are written under it.
                this.saleGoodsExchangeBillEntity.BillNumberId = returnValue;
            }
            else
            {
                //update
                var returnValue = 0;
                var strMsg = string.Empty;

                try
                {
                    SqlDbParameters paraIndex = new SqlDbParameters();
                    paraIndex.Add("@BillNumberID", saleGoodsExchangeBillEntity.BillNumberId);
                    paraIndex.Add("@BillDate", saleGoodsExchangeBillEntity.BillDate);
                    paraIndex.Add("@BillCode", saleGoodsExchangeBillEntity.BillCode);
                    paraIndex.Add("@BillType", saleGoodsExchangeBillEntity.BillType);
                    paraIndex.Add("@Comment", saleGoodsExchangeBillEntity.Comment);
                    paraIndex.Add("@AID", saleGoodsExchangeBillEntity.AID);
                    paraIndex.Add("@BID", saleGoodsExchangeBillEntity.BID);
                    paraIndex.Add("@EID", saleGoodsExchangeBillEntity.EID);
                    paraIndex.Add("@KInID", saleGoodsExchangeBillEntity.KInID);
                    paraIndex.Add("@KOutID", saleGoodsExchangeBillEntity.KOutID);
                    paraIndex.Add("@DID", saleGoodsExchangeBillEntity.DID);
                    paraIndex.Add("@SID", saleGoodsExchangeBillEntity.SID);
                    paraIndex.Add("@DealBID", saleGoodsExchangeBillEntity.DealBID);
                    paraIndex.Add("@CID", saleGoodsExchangeBillEntity.CID);
                    paraIndex.Add("@Rate", saleGoodsExchangeBillEntity.Rate);
                    // Reviser comes from the session, not the entity; @isAllModify is passed as 0,
                    // and the outcome comes back through @intReturn and @strMsg.
                    paraIndex.Add("@Reviser", SessionManager.EID);
                    paraIndex.Add("@TotalMoney", saleGoodsExchangeBillEntity.TotalMoney);
                    paraIndex.Add("@ntotalmoney", saleGoodsExchangeBillEntity.NTotalMoney);
                    paraIndex.Add("@TotalInMoney", saleGoodsExchangeBillEntity.TotalInMoney);
                    paraIndex.Add("@ntotalinmoney", saleGoodsExchangeBillEntity.NTotalInMoney);
                    paraIndex.Add("@IniCompleteTotal", saleGoodsExchangeBillEntity.IniCompleteTotal);
                    paraIndex.Add("@IniNCompleteTotal", saleGoodsExchangeBillEntity.IniNCompleteTotal);
                    paraIndex.Add("@CompleteTotal", saleGoodsExchangeBillEntity.CompleteTotal);
                    paraIndex.Add("@NCompleteTotal", saleGoodsExchangeBillEntity.NCompleteTotal);
                    paraIndex.Add("@preferencemoney", saleGoodsExchangeBillEntity.PreferenceMoney);
                    paraIndex.Add("@npreferencemoney", saleGoodsExchangeBillEntity.NPreferenceMoney);
                    paraIndex.Add("@TotalQty", saleGoodsExchangeBillEntity.TotalQty);
                    paraIndex.Add("@Discount", saleGoodsExchangeBillEntity.Discount);
                    paraIndex.Add("@Tax", saleGoodsExchangeBillEntity.Tax);
                    paraIndex.Add("@Period", saleGoodsExchangeBillEntity.Period);
                    paraIndex.Add("@Explain", saleGoodsExchangeBillEntity.Explain);

                    paraIndex.Add("@WayBillCode", saleGoodsExchangeBillEntity.WayBillcode);
                    paraIndex.Add("@ArticlesNumber", saleGoodsExchangeBillEntity.ArticlesNumber);
                    paraIndex.Add("@PackWay", saleGoodsExchangeBillEntity.PackWay);
                    paraIndex.Add("@CarrierUnitID", saleGoodsExchangeBillEntity.CarrierUnitID);
                    paraIndex.Add("@AlertDay", saleGoodsExchangeBillEntity.AlertDay);
                    paraIndex.Add("@IfAudit", saleGoodsExchangeBillEntity.IfAudit);
                    paraIndex.Add("@FromBillNumberID", saleGoodsExchangeBillEntity.FromBillNumberID);
                    paraIndex.Add("@FromBillType", saleGoodsExchangeBillEntity.FromBillType);

                    paraIndex.Add("@IfMulAccount", saleGoodsExchangeBillEntity.MultAType.Count > 1);
                    paraIndex.Add("@isini", saleGoodsExchangeBillEntity.IsIni);
                    paraIndex.Add("@SettleStyle", saleGoodsExchangeBillEntity.SettleStyle);
                    paraIndex.Add("@SettleState", saleGoodsExchangeBillEntity.SettleState);
                    paraIndex.Add("@ATID", saleGoodsExchangeBillEntity.ATID);
                    paraIndex.Add("@ARAPACID", saleGoodsExchangeBillEntity.ARAPACID);
                    paraIndex.Add("@DeliveryAddress", saleGoodsExchangeBillEntity.DeliveryAddress);
                    paraIndex.Add("@IsLend", saleGoodsExchangeBillEntity.IsLend);
                    paraIndex.Add("@importtype", saleGoodsExchangeBillEntity.ImportType);
                    paraIndex.Add("@DiscountMoney", saleGoodsExchangeBillEntity.DiscountMoney);
                    paraIndex.Add("@NDiscountMoney", saleGoodsExchangeBillEntity.NDiscountMoney);
                    paraIndex.Add("@ServiceDiscountMoney", saleGoodsExchangeBillEntity.ServiceDiscountMoney);
                    paraIndex.Add("@NServiceDiscountMoney", saleGoodsExchangeBillEntity.NServiceDiscountMoney);
                    paraIndex.Add("@TaxMoney", saleGoodsExchangeBillEntity.TaxMoney);
                    paraIndex.Add("@NTaxMoney", saleGoodsExchangeBillEntity.NTaxMoney);
                    paraIndex.Add("@PrePriceNum", saleGoodsExchangeBillEntity.PrePriceNum);
                    paraIndex.Add("@isAllModify", 0);
                    paraIndex.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    paraIndex.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    IDbContext.Execute("Gp_UpdateSaleIndex", paraIndex, commandType: CommandType.StoredProcedure);
                    returnValue = paraIndex.Get<int>("@intReturn");
                    strMsg = paraIndex.Get<string>("@strMsg");
                }
                catch (System.Data.SqlClient.SqlException sqlEx)
                {
                    this.Logger.Error(sqlEx);
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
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

                // Code -1 gets the dedicated invalid-or-deleted-draft message; any other negative
                // code reports the procedure's @strMsg instead of the number.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", strMsg));
                }
            }
        }

        private void BillDetailDTSave()
        {
            // These names define the columns of the table handed to both Gp_SaleGoodsExchangeCheck
            // and Gp_InsertSaleGoodsExchangeBillDT. A column added here needs a value set in both
            // loops below, or its cell stays DBNull.
            string[] arrField = {
                "BillNumberId","InOrOut","PID","ID","CostPrice","Remarks","InputCostPrice","GoodsCostOrder","GoodsNumber","ProduceDate","ValidDate"
                ,"GoodsCostPrice","IsInputCostPrice","IniCompleteQTY","IniCompleteTotal","IniNCompleteTotal","CompleteQTY","CompleteTotal","NCompleteTotal","KID","SID","UID","Qty"
                ,"Price","NPrice","Total","NTotal","Discount","DiscountPrice","NDiscountPrice","DiscountTotal","NDiscountTotal","Tax","TaxPrice","NTaxPrice","TaxTotal","NTaxTotal"
                ,"TaxMoney","NTaxMoney","MUID","IsBaseUnitID","MQty","MUnitRate","MUnitMsg","MPrice","NMPrice","MDiscountPrice","NMDiscountPrice","MTaxPrice","NMTaxPrice","FloatUID","FloatUnitRate","FloatUnitMsg"
                ,"FloatQty","CargoID","ItemID","InvoiceQty","InvoiceMoney","NInvoiceMoney","IsGift","ReferCostPrice","PriceStyle","OldBillID","OldBillNumberID","OldBillType","EID","ShowOrder"
                ,"Draft","IsIni","RedWord","PriceSource","IsService","PriceDetailID","PriceRuleID","CostPriceSource","PBUsercodeID"
            };

            // Columns are added by name only, so each takes the DataTable default type of string,
            // and every value is stored in string form.
            DataTable dt = new DataTable();
            // Serial entries for both directions collect into one list, which is sent as a second
            // table alongside the details.
            var serialInOutList = new List<SerialInOutEntity>();

            foreach (string str in arrField)
            {
                dt.Columns.Add(str);
            }

            //出库
            foreach (var entity in saleGoodsExchangeBillEntity.DetailsOut)
            {
                // Serials of an outgoing line are tagged with direction 1, matching InOrOut, and
                // keyed by bill id and the line's __RowIndex.
                BaseUtil.AppendSerialToTable(serialInOutList, entity.Serial, entity.Remarks1, entity.Remarks2, saleGoodsExchangeBillEntity.BillNumberId, entity.__RowIndex, 1);

                DataRow row = dt.NewRow();
                // BillNumberId must already be final here. That holds in SaveCore because
                // BillIndexSave runs first; in Pass without SaveCore, it is the id the caller
                // supplied.
                row["BillNumberId"] = saleGoodsExchangeBillEntity.BillNumberId;
                row["InOrOut"] = 1;
                row["PID"] = entity.PID;
                row["ID"] = entity.ID;
                row["CostPrice"] = entity.CostPrice;
                row["Remarks"] = entity.Remarks;
                row["InputCostPrice"] = entity.InputCostPrice;
                row["GoodsCostOrder"] = entity.GoodsCostOrder;
                row["GoodsNumber"] = entity.GoodsNumber;
                row["ProduceDate"] = entity.ProduceDate;
                row["ValidDate"] = entity.ValidDate;
                // The entered goods cost is kept only when Costing is 1 or 3, or when Costing is 4
                // and the line's CostingMethod is 1 or 3; otherwise -1 is written. For example,
                // Costing 4 with CostingMethod 2 writes -1, while Costing 3 keeps GoodsCostPrice
                // whatever the method.
                row["GoodsCostPrice"] = (UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3
                || (UserConfigSetting.Costing == 4 && (entity.CostingMethod == 3 || entity.CostingMethod == 1)))
                    ? entity.GoodsCostPrice : -1;
                row["IsInputCostPrice"] = entity.IsInputCostPrice;
                row["IniCompleteQTY"] = entity.IniCompleteQTY;
                row["IniCompleteTotal"] = entity.IniCompleteTotal;
                row["IniNCompleteTotal"] = entity.IniNCompleteTotal;
                row["CompleteQTY"] = entity.CompleteQTY;
                row["CompleteTotal"] = entity.CompleteTotal;
                row["NCompleteTotal"] = entity.NCompleteTotal;
                row["KID"] = entity.KID;
                // SID is taken from the header, so every line carries the bill's SID whatever the
                // line object holds.
                row["SID"] = this.saleGoodsExchangeBillEntity.SID;
                row["UID"] = entity.UID;
                row["Qty"] = entity.Qty;
                row["Price"] = entity.Price;
                row["NPrice"] = entity.NPrice;
                row["Total"] = entity.Total;
                row["NTotal"] = entity.NTotal;
                row["Discount"] = entity.Discount;
                row["DiscountPrice"] = entity.DiscountPrice;
                row["NDiscountPrice"] = entity.NDiscountPrice;
                row["DiscountTotal"] = entity.DiscountTotal;
                row["NDiscountTotal"] = entity.NDiscountTotal;
                row["Tax"] = entity.Tax;
                row["TaxPrice"] = entity.TaxPrice;
                row["NTaxPrice"] = entity.NTaxPrice;
                row["TaxTotal"] = entity.TaxTotal;
                row["NTaxTotal"] = entity.NTaxTotal;
                row["TaxMoney"] = entity.TaxMoney;
                row["NTaxMoney"] = entity.NTaxMoney;
                row["MUID"] = entity.MUID;
                row["IsBaseUnitID"] = entity.MUID == entity.UID ? 1 : 0;
                row["MQty"] = entity.MQty;
                row["MUnitRate"] = entity.MUnitRate;
                row["MUnitMsg"] = entity.MUnitMsg;
                row["MPrice"] = entity.MPrice;
                row["NMPrice"] = entity.NMPrice;
                row["MDiscountPrice"] = entity.MDiscountPrice;
                row["NMDiscountPrice"] = entity.NMDiscountPrice;
                row["MTaxPrice"] = entity.MTaxPrice;
                row["NMTaxPrice"] = entity.NMTaxPrice;
                row["FloatUID"] = entity.FloatUID;
                row["FloatUnitRate"] = entity.FloatUnitRate;
                row["FloatUnitMsg"] = entity.FloatUnitMsg;
                row["FloatQty"] = entity.FloatQty;
                row["CargoID"] = entity.CargoID;
                row["ItemID"] = entity.ItemID;
                row["InvoiceQty"] = entity.InvoiceQty;
                row["InvoiceMoney"] = entity.InvoiceMoney;
                row["NInvoiceMoney"] = entity.NInvoiceMoney;
                row["IsGift"] = entity.IsGift;
                row["ReferCostPrice"] = entity.ReferCostPrice;
                row["PriceStyle"] = entity.PriceStyle;
                row["OldBillID"] = entity.OldBillID;
                row["OldBillNumberID"] = entity.OldBillNumberID;
                row["OldBillType"] = entity.OldBillType;
                row["EID"] = entity.EID;
                // ShowOrder keeps the grid order through __RowIndex, the same index the serials
                // are keyed by; rows written here always have Draft true and RedWord 0.
                row["ShowOrder"] = entity.__RowIndex;
                row["Draft"] = true;
                row["IsIni"] = saleGoodsExchangeBillEntity.IsIni;
                row["RedWord"] = 0;
                row["PriceSource"] = entity.PriceSource;
                row["IsService"] = entity.IsService;
                row["PriceDetailID"] = entity.PriceDetailID;
                row["PriceRuleID"] = entity.PriceRuleID;
                row["CostPriceSource"] = entity.CostPriceSource;
                row["PBUsercodeID"] = entity.PBUsercodeID;
                dt.Rows.Add(row);
            }

            //入库
            foreach (var entity in saleGoodsExchangeBillEntity.DetailsIn)
            {
                // Incoming lines repeat the outgoing mapping, with InOrOut and the serial
                // direction set to 0; both loops must change together when a column is added or
                // altered.
                BaseUtil.AppendSerialToTable(serialInOutList, entity.Serial, entity.Remarks1, entity.Remarks2, saleGoodsExchangeBillEntity.BillNumberId, entity.__RowIndex, 0);

                DataRow row = dt.NewRow();
                row["BillNumberId"] = saleGoodsExchangeBillEntity.BillNumberId;
                row["InOrOut"] = 0;
                row["PID"] = entity.PID;
                row["ID"] = entity.ID;
                row["CostPrice"] = entity.CostPrice;
                row["Remarks"] = entity.Remarks;
                row["InputCostPrice"] = entity.InputCostPrice;
                row["GoodsCostOrder"] = entity.GoodsCostOrder;
                row["GoodsNumber"] = entity.GoodsNumber;
                row["ProduceDate"] = entity.ProduceDate;
                row["ValidDate"] = entity.ValidDate;
                row["GoodsCostPrice"] = (UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3
                || (UserConfigSetting.Costing == 4 && (entity.CostingMethod == 3 || entity.CostingMethod == 1)))
                    ? entity.GoodsCostPrice : -1;
                row["IsInputCostPrice"] = entity.IsInputCostPrice;
                row["IniCompleteQTY"] = entity.IniCompleteQTY;
                row["IniCompleteTotal"] = entity.IniCompleteTotal;
                row["IniNCompleteTotal"] = entity.IniNCompleteTotal;
                row["CompleteQTY"] = entity.CompleteQTY;
                row["CompleteTotal"] = entity.CompleteTotal;
                row["NCompleteTotal"] = entity.NCompleteTotal;
                row["KID"] = entity.KID;
                row["SID"] = this.saleGoodsExchangeBillEntity.SID;
                row["UID"] = entity.UID;
                row["Qty"] = entity.Qty;
                row["Price"] = entity.Price;
                row["NPrice"] = entity.NPrice;
                row["Total"] = entity.Total;
                row["NTotal"] = entity.NTotal;
                row["Discount"] = entity.Discount;
                row["DiscountPrice"] = entity.DiscountPrice;
                row["NDiscountPrice"] = entity.NDiscountPrice;
                row["DiscountTotal"] = entity.DiscountTotal;
                row["NDiscountTotal"] = entity.NDiscountTotal;
                row["Tax"] = entity.Tax;
                row["TaxPrice"] = entity.TaxPrice;
                row["NTaxPrice"] = entity.NTaxPrice;
                row["TaxTotal"] = entity.TaxTotal;
                row["NTaxTotal"] = entity.NTaxTotal;
                row["TaxMoney"] = entity.TaxMoney;
                row["NTaxMoney"] = entity.NTaxMoney;
                row["MUID"] = entity.MUID;
                row["IsBaseUnitID"] = entity.MUID == entity.UID;
                row["MQty"] = entity.MQty;
                row["MUnitRate"] = entity.MUnitRate;
                row["MUnitMsg"] = entity.MUnitMsg;
                row["MPrice"] = entity.MPrice;
                row["NMPrice"] = entity.NMPrice;
                row["MDiscountPrice"] = entity.MDiscountPrice;
                row["NMDiscountPrice"] = entity.NMDiscountPrice;
                row["MTaxPrice"] = entity.MTaxPrice;
                row["NMTaxPrice"] = entity.NMTaxPrice;
                row["FloatUID"] = entity.FloatUID;
                row["FloatUnitRate"] = entity.FloatUnitRate;
                row["FloatUnitMsg"] = entity.FloatUnitMsg;
                row["FloatQty"] = entity.FloatQty;
                row["CargoID"] = entity.CargoID;
                row["ItemID"] = entity.ItemID;
                row["InvoiceQty"] = entity.InvoiceQty;
                row["InvoiceMoney"] = entity.InvoiceMoney;
                row["NInvoiceMoney"] = entity.NInvoiceMoney;
                row["IsGift"] = entity.IsGift;
                row["ReferCostPrice"] = entity.ReferCostPrice;
                row["PriceStyle"] = entity.PriceStyle;
                row["OldBillID"] = entity.OldBillID;
                row["OldBillNumberID"] = entity.OldBillNumberID;
                row["OldBillType"] = entity.OldBillType;
                row["EID"] = entity.EID;
                row["ShowOrder"] = entity.__RowIndex;
                row["Draft"] = true;
                row["IsIni"] = saleGoodsExchangeBillEntity.IsIni;
                row["RedWord"] = 0;
                row["PriceSource"] = entity.PriceSource;
                row["IsService"] = entity.IsService;
                row["PriceDetailID"] = entity.PriceDetailID;
                row["PriceRuleID"] = entity.PriceRuleID;
                row["CostPriceSource"] = entity.CostPriceSource;
                row["PBUsercodeID"] = entity.PBUsercodeID;
                dt.Rows.Add(row);
            }

            // The check sees the full set of rows before anything is inserted. Its first result is
            // read as a string and parsed as an integer, and a value above zero rejects the bill
            // with the quantity message: "3" rejects, "0" passes. No row gives null and passes. A
            // non-numeric value makes int.Parse throw a FormatException, which is not a
            // BillHandleResultException.
            string warningMsg = IDbContext.QueryFirstOrDefault<string>("Gp_SaleGoodsExchangeCheck", new { details = dt }, commandType: CommandType.StoredProcedure);

            BillHandleResultException.ThrowError(
                    warningMsg != null && int.Parse(warningMsg.ToString()) > 0,
                    "按单换货的的入库商品数量不能大于原销售出库单的商品数量");

            try
            {
                // Details and serials go to the database in one procedure call, inside the
                // caller's transaction.
                SqlDbParameters paraDt = new SqlDbParameters();
                paraDt.Add("@details", dt);
                paraDt.Add("@Serials", serialInOutList.ToDataTable());

                IDbContext.Execute("Gp_InsertSaleGoodsExchangeBillDT", paraDt, commandType: CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException sqlEx)
            {
                // Error handling mirrors BillIndexSave: each error is logged first, severity 16
                // messages pass through, and everything else becomes the generic detail failure
                // text.
                this.Logger.Error(sqlEx);
                if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                {
                    BillHandleResultException.ThrowError(true, sqlEx.Message);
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

        /// <summary>
        /// 过账以后需要执行的动作
        /// </summary>
        private void AfterPassHandle()
        {
            // Both writes use the posting transaction's context, so they commit or roll back with
            // the posting; WriteSaleData is the same call BatchAutoGenerateData makes outside a
            // pass.
            _ipriceResponseBillDomainService.WriteSaleData(IDbContext, this.saleGoodsExchangeBillEntity.BillNumberId, this.saleGoodsExchangeBillEntity.BillType);
            //增加 往来客户往来客户往来科目记录
            BtypeRecordAppService svr = new BtypeRecordAppService();
            // The partner record is made from the bill's id, type and date, with the remaining two
            // arguments passed as null and false.
            svr.BtypeRecordByPid(
                this.saleGoodsExchangeBillEntity.BillNumberId,
                this.saleGoodsExchangeBillEntity.BillType,
                this.saleGoodsExchangeBillEntity.BillDate,
                null,
                false,
                this.IDbContext);
        }

        /// <summary>
        /// 单据保存前需要处理的逻辑
        /// </summary>
        private void BeforSaveHandle()
        {
            // Runs only for bills already stored (id above zero); SaveCore calls it before
            // BillIndexSave, so a new bill with id -1 skips it.
            if (this.saleGoodsExchangeBillEntity.BillNumberId > 0)
            {
                //更新 往来支扣科目记录,先处理，之前存在则删除
                BtypeRecordAppService svr = new BtypeRecordAppService();
                // Only outgoing lines are passed, each with its line ID, PID, Qty, Price and
                // DiscountTotal as DiscountMoney, plus the header DealBID on every entry; incoming
                // lines add nothing.
                svr.BtypeRecordByPidDeduction(
                    this.saleGoodsExchangeBillEntity.BillNumberId,
                    this.saleGoodsExchangeBillEntity.BillType,
                    this.saleGoodsExchangeBillEntity.BillDate,
                    this.saleGoodsExchangeBillEntity.DetailsOut.Select(a => new TelriDor.Web.BillPublicService.Common.Dto.BtypeRemenberByPidDto()
                    {
                        BillID = a.ID,
                        DealBID = this.saleGoodsExchangeBillEntity.DealBID,
                        DiscountMoney = a.DiscountTotal,
                        PID = a.PID,
                        Price = a.Price,
                        Qty = a.Qty
                    }).ToList(),
                    false,
                    this.IDbContext);
            }
        }
    }
}
