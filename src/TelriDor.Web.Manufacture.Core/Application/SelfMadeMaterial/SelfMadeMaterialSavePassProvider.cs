/*
 * Saves, checks, audits and posts self-made material requisition bills, and also builds them from
 * a posted completion receipt. A normal save passes through the inherited pipeline hooks.
 * PrepareData fills header defaults, the comment and the totals, SaveBefore_CommonValidator adds
 * the virtual stock check, and AuditValidation and SubmitAudit handle the audit status. SaveCore
 * writes the bill with its custom columns, attachments and code seed, and PassCore posts it by
 * clearing drafts, updating task bills, moving stock and posting serials. AutoGenerateMaterBill
 * and AllModifyAutoGenerateMaterBill load a receipt, group its products by warehouse into one
 * requisition each, and then save and post each requisition inside the caller's transaction. The
 * full-modify hooks keep ## temp tables named with Table_Suffix, which hold the old rows and the
 * post time while the bill is reversed and posted again.
 */
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial
{
    using AutoMapper;
    using Galbenia.AutoMappers;
    using Galbenia.Dependency;
    using Galbenia.Web.Script;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.BillPublicService.AppServices;
    using TelriDor.Web.BillPublicService.AttachFiles;
    using TelriDor.Web.BillPublicService.Auditing;
    using TelriDor.Web.BillPublicService.BillCodes;
    using TelriDor.Web.BillPublicService.CommonDomain;
    using TelriDor.Web.BillPublicService.GetProcedureMaterial;
    using TelriDor.Web.BillPublicService.PassVch;
    using TelriDor.Web.BillPublicService.Serial;
    using TelriDor.Web.BillPublicService.UserDefine;
    using TelriDor.Web.BillPublicService.UserDefine.Dto;
    using TelriDor.Web.BillPublicService.UserDefine.Entity;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.Core.Billings.GoodsStocks;
    using TelriDor.Web.Core.BusinessLog;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Logger.BillOperationLog;
    using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial.LoadBill;
    using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
    using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
    using TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Auditing;
    using TelriDor.Web.Models.Bill;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using DbType = System.Data.DbType;
    using System.Linq;
    using System.Threading.Tasks;
    using JalviTec.ORM;

    /// <summary>
    /// Plugs requisition steps into the inherited save and post pipeline, typed on the requisition
    /// DTO and its index entity. Members used here but not declared in this class, such as
    /// userConfig, session, dbFactory, configuration, indexPassValidator and Table_Suffix, are
    /// inherited. Two public entry points generate requisitions from a receipt, inside a
    /// transaction that the caller owns.
    /// </summary>
    public class SelfMadeMaterialSavePassProvider :
        SelfMadeBaseBillPassVchProvider<SelfMadeMaterialBillIndexDto, Bill_SelfMadeMaterialIndex_Entity>, IPerThreadDependency
    {
        /// <summary>
        /// Domain service used for three things: the actual database save in SaveCore, the pre-post
        /// check in PassCore, and the task material quantity write after posting.
        /// </summary>
        protected readonly ISelfMadeMaterialDoMainService domainService;

        /// <summary>
        /// Used only while posting. It clears draft flags on the three requisition tables, updates
        /// the linked task bills and posts serial numbers. When the pass request says so, it takes
        /// the full-modify serial path.
        /// </summary>
        private ISelfMadeBillPassService selfMadelPass;

        /// <summary>
        /// Built once per provider in the constructor. SaveCore, DealChecke and GetBillCode reach
        /// the maker lookup, the custom column manager, the attachment service and the bill code
        /// manager through it.
        /// </summary>
        private BillAppUtils billAppUtils;

        /// <summary>
        /// The base constructor has already run when this body starts, so the inherited logger,
        /// defineManager, dbFactory and session can be read here.
        /// </summary>
        public SelfMadeMaterialSavePassProvider(
            IBillPassVchConfiguration passVchConfiguration,
            IDbContextFactory factory,
            ISelfMadeMaterialDoMainService domainService,
            IBillIndexPassValidation indexPassValidator,
            TelriDor.Web.BillPublicService.PassVch.ISelfMadeBillPassService selfmadelPass)
            : base(passVchConfiguration, factory, indexPassValidator)
        {
            this.domainService = domainService;
            // BillAppUtils gets the inherited logger, defineManager, dbFactory and session, so it
            // works under the same session as this provider.
            billAppUtils = new BillAppUtils(logger, defineManager, dbFactory, session);
            selfMadelPass = selfmadelPass;
            // This sets IsDraftQty on the shared configuration object, so every user of that
            // object sees the change.
            passVchConfiguration.Settings.IsDraftQty = true;
        }

        /// <summary>
        /// The requisition's virtual stock check runs after the inherited common validation and
        /// uses the same database context.
        /// </summary>
        protected override void SaveBefore_CommonValidator(IDbContext dbContext, SelfMadeMaterialBillIndexDto input)
        {
            base.SaveBefore_CommonValidator(dbContext, input);

            CheckVirtualStock(dbContext, input);
        }

        /// <summary>
        /// Builds one stock request row per detail and passes the rows to CommonDomainValidator,
        /// but only when every filter passes. Virtual stock must be switched on, the bill type and
        /// the draft state must both be listed, there must be at least one detail, and the input
        /// must not ask to skip. If any filter fails, the method returns without touching the
        /// database.
        /// </summary>
        private void CheckVirtualStock(IDbContext dbContext, SelfMadeMaterialBillIndexDto indexDto)
        {
            var commonDomainValidator = new CommonDomainValidator(dbContext);
            var details = indexDto.Details;
            if (userConfig.IsVirtualStock)
            {
                // The setting is a comma list, compared as text with the bill type's integer
                // value. For example, with "5,7" and a bill type whose value is 7, "7" is found
                // and the check goes on. Split does not trim, so an entry written as " 7" would
                // not match.
                if (userConfig.VirtualStockBillType.Split(',').Contains(((int)indexDto.BillType).ToString()))
                {
                    // Draft is inverted before the lookup: a posting save is looked up as "1" and
                    // a draft as "0". DraftPosting lists which of the two are checked.
                    if (userConfig.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(indexDto.Draft)).ToString()) && details != null && details.Count > 0 && !indexDto.SkipVirtualStock)
                    {
                        // The rows keep the order of the details. Each row carries the warehouse,
                        // product, batch and cargo keys together with the quantity.
                        var virtualInputs = new List<VirtualStockEntity>();
                        foreach (var item in details)
                        {
                            // A null or empty date or goods number is sent as an empty string.
                            // Unit is 0 when the row's MUID equals its UID and 1 otherwise. For
                            // example, MUID 4 with UID 4 gives 0, and MUID 4 with UID 6 gives 1.
                            virtualInputs.Add(new VirtualStockEntity()
                            {
                                KID = item.KID,
                                PID = item.PID,
                                ProduceDate = string.IsNullOrEmpty(item.ProduceDate) ? string.Empty : item.ProduceDate,
                                ValidDate = string.IsNullOrEmpty(item.ValidDate) ? string.Empty : item.ValidDate,
                                ItemID = item.ItemID,
                                GoodsNumber = string.IsNullOrEmpty(item.GoodsNumber) ? string.Empty : item.GoodsNumber,
                                CargoID = item.CargoID,
                                Qty = item.Qty,
                                Unit = item.MUID == item.UID ? 0 : 1,
                                CostPrice = -1,
                                OrderId = -1
                            });
                        }

                        // This runs before save, while ValidateVirtualStockAfterSave repeats the
                        // check once stock has been updated. The two filters must stay the same.
                        commonDomainValidator.CheckVirtualStock(session.UserId, BillNumberID, BillType.ToInt(), virtualInputs);
                    }
                }
            }
        }

        //单据效验通过后确认库存更新成功之后再来做生成时时库存校验
        private void ValidateVirtualStockAfterSave(IDbContext dbContext, SelfMadeMaterialBillIndexDto indexDto)
        {
            // The filters are the same as in CheckVirtualStock but are read from UserConfigSetting
            // rather than from the userConfig instance. The request rows are built the same way,
            // so the before-save and after-save checks cover the same lines.
            var commonDomainValidator = new CommonDomainValidator(dbContext);
            if (UserConfigSetting.isVirtualStock)
            {
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)indexDto.BillType).ToString()))
                {
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(indexDto.Draft)).ToString()) && indexDto.Details != null && indexDto.Details.Count > 0 && !indexDto.SkipVirtualStock)
                    {
                        // The rows are rebuilt from the current details on each call. Nothing is
                        // carried over from the pre-save check.
                        var virtualInputs = new List<VirtualStockEntity>();
                        foreach (var item in indexDto.Details)
                        {
                            virtualInputs.Add(new VirtualStockEntity()
                            {
                                KID = item.KID,
                                PID = item.PID,
                                ProduceDate = string.IsNullOrEmpty(item.ProduceDate) ? string.Empty : item.ProduceDate,
                                ValidDate = string.IsNullOrEmpty(item.ValidDate) ? string.Empty : item.ValidDate,
                                ItemID = item.ItemID,
                                GoodsNumber = string.IsNullOrEmpty(item.GoodsNumber) ? string.Empty : item.GoodsNumber,
                                CargoID = item.CargoID,
                                Qty = item.Qty,
                                Unit = item.MUID == item.UID ? 0 : 1,
                                CostPrice = -1,
                                OrderId = -1
                            });
                        }

                        // This uses the saved BillNumberID. It is called from SaveCore only after
                        // a successful save.
                        commonDomainValidator.CheckVirtualStockAfterSave(indexDto.BillNumberID, (int)indexDto.BillType, virtualInputs);
                    }
                }
            }
        }

        /// <summary>
        /// Fills derived header fields in a fixed order: missing warehouses from the first detail,
        /// then the comment, then the maker name, and last the totals. Because DealQtyAndMoney runs
        /// last, the totals are taken from the rounded row quantities it writes back.
        /// </summary>
        protected override void PrepareData(SelfMadeMaterialBillIndexDto obj)
        {
            // A missing outgoing KOutID or incoming WInID is taken from the first detail row. With
            // no details, both stay unset.
            if (obj.KOutID <= 0 && obj.Details != null && obj.Details.Any())
            {
                // FirstOrDefault cannot return null here, because Any() has just been checked. For
                // example, KOutID 0 with a first detail whose KID is 12 gives KOutID 12 and that
                // row's KFullName.
                var firstItem = obj.Details.FirstOrDefault();
                obj.KOutID = firstItem.KID;
                obj.KOutFullName = firstItem.KFullName;
            }

            if (obj.WInID <= 0 && obj.Details != null && obj.Details.Any())
            {
                // WInID is taken from the first detail's WID in the same way. A positive WInID
                // already on the header is kept, even when the rows name another warehouse.
                var firstItem = obj.Details.FirstOrDefault();
                obj.WInID = firstItem.WID;
                obj.WInFullName = firstItem.WFullName;
            }

            // The returned text always replaces obj.Comment. A typed comment survives only because
            // AutoCreateComment returns it unchanged.
            obj.Comment = AutoCreateComment(obj);

            DealChecke(obj);
            DealQtyAndMoney(obj);
        }

        private void DealChecke(SelfMadeMaterialBillIndexDto input)
        {
            // Only a bill that has not been saved yet (BillNumberID zero or below) has its
            // MakerName looked up from Maker. An existing bill keeps the name it already carries.
            // FetchCheckeId writes the name through the ref argument, and its return value is not
            // used.
            if (input.BillNumberID <= 0)
            {
                string EFullName = string.Empty;
                billAppUtils.FetchCheckeId(input.Maker, ref EFullName);
                input.MakerName = EFullName;
            }
        }
        /// <summary>
        /// Picks one of three texts. The task-code sentence is used when no comment was typed and
        /// some product has a task code. Otherwise the auto-resume sentence is used when that
        /// setting is on, and otherwise the typed comment. With no typed comment, no task code and
        /// the setting off, the result is an empty string. Null Products or Details lists count as
        /// empty.
        /// </summary>
        private string AutoCreateComment(SelfMadeMaterialBillIndexDto dto)
        {
            var comment = dto.Comment;
            var products = dto.Products ?? new List<SelfMadeMaterialBill_Product_SaveDto>();
            var details = dto.Details ?? new List<SelfMadeMaterialBillDetailDto>();

            var detailsItemFName = "";
            var detailKFName = "";

            // Only the first detail row supplies names. With no details both names stay empty, so
            // an auto-resume comment is still built, but with empty brackets.
            if (details.Count > 0)
            {
                detailsItemFName = details[0].FullName;
                detailKFName = details[0].KFullName;
            }

            var productItemFName = "";

            // Among the products that carry a task code, the one with the lowest __RowIndex wins.
            // For example, products at __RowIndex 3 and 1 that both have codes give the code of
            // row 1, whatever their order in the list.
            var firstItem = products.Where(m => !string.IsNullOrEmpty(m.TaskBillCode)).OrderBy(m => m.__RowIndex).FirstOrDefault();
            if (firstItem != null)
            {
                productItemFName = firstItem.TaskBillCode;
            }

            // A task code takes priority over the user's auto-resume setting. A comment the user
            // typed is never replaced.
            if (string.IsNullOrEmpty(comment) && productItemFName != "")
            {
                return $"【{dto.EFullName}】职员由【{productItemFName}】等生产任务单生成";
            }
            else if (string.IsNullOrEmpty(comment) && userConfig.AutoCreateresume)
            {
                // The warehouse and item names in this sentence come only from the first detail
                // row, as read above.
                return $"从【{detailKFName}】领出【{detailsItemFName}】等：{dto.EFullName}";
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }

            return string.Empty;
        }

        /// <summary>
        /// Both totals are reset to zero before summing, so a second call does not double them.
        /// TotalMoney adds CostTotal as stored, without rounding. For example, rows with CostTotal
        /// 10.5 and 4 give 14.5.
        /// </summary>
        private void DealQtyAndMoney(SelfMadeMaterialBillIndexDto input)
        {
            input.TotalQty = decimal.Zero;
            input.TotalMoney = decimal.Zero;

            foreach (var item in input.Details)
            {
                // Quantities are rounded with ToQty before the total is taken, so TotalQty is the
                // sum of the rounded values. A null Details list throws here.
                item.Qty = Convert.ToDecimal(item.Qty).ToQty();
                // The value added is the rounded value just written back to the row, so the header
                // total agrees with the row quantities that are saved.
                input.TotalQty += Convert.ToDecimal(item.Qty);
                input.TotalMoney += Convert.ToDecimal(item.CostTotal);
            }
        }

        /// <summary>
        /// Reads the stored audit status of the bill, copies it to both the DTO and the entity, and
        /// then decides whether the save may go on. A new bill is queried too, with its
        /// BillNumberID as given. The method returns an error result instead of throwing, so the
        /// caller decides how to stop.
        /// </summary>
        protected override BillHandleResult AuditValidation(SelfMadeMaterialBillIndexDto input, DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> doMainContext)
        {
            IfAuditStatus auditType = Models.Auditing.IfAuditStatus.OriginalDraft;
            // The audit provider is resolved from the container by an empty name on every call.
            // SubmitAudit resolves it the same way.
            var auditServices = IocInstance.Resolve<IBillAuditingProvider>("");
            var auditQueryData = new QueryBillStatusDto
            {
                BillnumberID = input.BillNumberID,
                BillType = input.BillType
            };
            // The OriginalDraft value set above is only a starting value. The query result always
            // replaces it.
            auditType = auditServices.QueryBillStatus(doMainContext.dbContext, auditQueryData);

            input.IfAudit = (int)auditType;
            // A rejected or passed status is reset to unaudited, so the saved bill goes through
            // auditing again.
            if (auditType == IfAuditStatus.TurnDown || auditType == IfAuditStatus.AuditedPass)
            {
                input.IfAudit = (int)IfAuditStatus.OriginalDraft;
            }

            // The entity is updated as well as the DTO, because SaveCore passes only doMainContext
            // to the domain save, not the DTO.
            doMainContext.Entity.IfAudit = input.IfAudit;

            // A bill that has been submitted or is in progress cannot be saved.
            if (auditType == Models.Auditing.IfAuditStatus.WaitAudit || auditType == Models.Auditing.IfAuditStatus.Auditing)
            {
                // IfAudit has already been written to both objects at this point, even though this
                // result blocks the save.
                return new BillHandleResult()
                {
                    BillNumberid = input.BillNumberID,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", input.BillCode)
                };
            }
            // Every status other than the two in-progress ones reaches this OK result, including
            // draft, rejected and passed.
            return new BillHandleResult() { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
        }

        ///<summary>
        /// 提交审核
        /// </summary>
        protected override BillHandleResult SubmitAudit(SelfMadeMaterialBillIndexDto input, DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> doMainContext)
        {
            // Runs the audit rule check and acts on three outcomes. A permission error throws. No
            // matching rule commits and ends the save as successful. A match marks the bill for
            // auditing. When IfAudit is 1, the whole check is skipped and an OK result comes back.
            var auditServices = IocInstance.Resolve<IBillAuditingProvider>("");
            // IfAudit 1 skips auditing.
            if (input.IfAudit != 1)
            {
                //2: 进行审核，否则如果用户没权限
                var mapResult = new MapperConfiguration(configExpression =>
                {
                    //单据毎行数据支持自定义需求转化
                    configExpression.CreateMap<SelfMadeMaterialBillIndexDto, AuditingReasonParams>()
                        .ForMember(a => a.MaterialTotalQty, b => b.MapFrom(src => src.Details.Sum(c => c.Qty)));
                    configExpression.CreateMap<SelfMadeMaterialBillDetailDto, AuditingReasonDetailsParams>();
                });

                var mapper = mapResult.CreateMapper();
                // Any Details list the mapper fills on auditData is replaced by the assignment
                // further down.
                var auditData = mapper.Map<AuditingReasonParams>(input);
                //补充 ffullname 和rowindex 字段
                var productDtos = new List<AuditingReasonDetailsParams>();
                // Products is enumerated directly, so it must not be null here. Each product
                // contributes only its name and row index.
                foreach (var item in input.Products)
                {
                    productDtos.Add(new AuditingReasonDetailsParams() { Fullname = item.FullName, __RowIndex = item.__RowIndex });
                }

                var details = new List<AuditingReasonDetailsParams>();
                // Each material line carries its task bill link in the From fields, so audit rules
                // can look at the source task bill.
                foreach (var item in input.Details)
                {
                    details.Add(new AuditingReasonDetailsParams()
                    {
                        Fullname = item.FullName,
                        FromBillNumberId = item.TaskBillNumberID,
                        FromBillType = item.TaskBillType,
                        FromBillId = item.TaskBillID,
                        __RowIndex = item.__RowIndex
                    });
                }

                // In the audit data, Details holds the product rows and SourceDetails holds the
                // material rows.
                auditData.Details = productDtos;
                auditData.SourceDetails = details;
                // The custom header and row columns come from the mapped entity, so rules that
                // test custom fields see the values being saved.
                auditData.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                auditData.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                var verifyResult = auditServices.Verify(auditData);
                // If the user lacks permission, a BillHandleResultException is raised.
                if (verifyResult.Result(AuditingResult.Error)) //没有权限--在审核分配中判断
                {
                    throw new BillHandleResultException(new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Message = verifyResult.Msg,
                        Type = MsgType.WithError,
                    });
                }
                else if (verifyResult.Result(AuditingResult.NotMatchConditions))
                {
                    // When auditing is not required, the transaction is committed here and the
                    // result returned as saved. This ends the save, so it does not continue with
                    // the steps after the audit check.
                    doMainContext.dbContext.Commit();
                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithOk,
                        MetaData = verifyResult.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                    };
                }

                // Reached only when the rules matched and no permission error was raised.
                var updateBillIfAudit = new BillAuditUpdateDto
                {
                    BillnumberID = doMainContext.Entity.BillNumberID,
                    BillType = (BillType)doMainContext.Entity.BillType,
                    UpdateStatus = IfAuditStatus.TurnDown
                };
                // After auditing is handled, the status is set to AuditReject, which
                // AuditValidation treats as unaudited.
                auditServices.UpdateBillIfAudit(doMainContext.dbContext, updateBillIfAudit);
            }
            // This OK result carries the DTO's BillNumberID and has no message.
            return new BillHandleResult() { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
        }

        /// <summary>
        /// Saves through the domain service. Only when the result is both Success and WithOk does
        /// it run the follow-up writes, in this order: custom columns, attachments, the code seed
        /// when configured, and the after-save virtual stock check. Any other result comes back
        /// unchanged, with no follow-up writes. All writes use doMainContext.dbContext, so they
        /// share the caller's transaction.
        /// </summary>
        protected override BillHandleResult SaveCore(SelfMadeMaterialBillIndexDto input, DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> doMainContext)
        {
            var db = doMainContext.dbContext;
            //保存单据
            var resultState = domainService.Save(doMainContext);

            if (resultState.State == BillHandleState.Success && resultState.Type == MsgType.WithOk)
            {
                // 保存表体物料自定义
                billAppUtils.BillUserDefineManager.CustomColumnsSave(resultState.BillNumberid,
                    doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex,
                    doMainContext.Entity.UserDefineDetail, db);

                // 保存附件
                var context = new DomainEntityContext<SaveAnnexEntity>(db,
                    new SaveAnnexEntity
                    {
                        BillType = input.BillType.ToInt(),
                        BillNumberID = resultState.BillNumberid,
                        Annexids = input.FileIDList
                    });

                // Attachments from FileIDList, like the custom columns above, are keyed by the
                // BillNumberid the save returned. This lets a new bill get them under the ID the
                // save produced.
                billAppUtils.AttachFiles.SaveAnnex(context);

                // 保存单据编号种子
                if (Array.IndexOf(new int[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
                {
                    // The seed is keyed by the code, date and type taken from the input, together
                    // with the bill ID from the save result.
                    var seedDto = new SaveSeedEntity(db)
                    {
                        BillCode = input.BillCode,
                        BillDate = input.BillDate,
                        BillNumberID = resultState.BillNumberid,
                        BillType = input.BillType
                    };
                    billAppUtils.BillCodeManager.SaveSeed(seedDto);
                }

                //单据效验通过后确认库存更新成功之后再来做虚拟库存生成的校验
                ValidateVirtualStockAfterSave(db, input);
            }

            // On success this is the same object the domain save returned, and callers read
            // BillNumberid from it.
            return resultState;
        }

        /// <summary>
        /// Maps the DTO tree onto the entity tree with a configuration built for each call. The
        /// custom index and detail DTOs map to their entities. Detail and product rows both take
        /// ShowOrder from __RowIndex, so the saved order follows the grid row index.
        /// </summary>
        protected override Bill_SelfMadeMaterialIndex_Entity ToEntity(SelfMadeMaterialBillIndexDto dto)
        {
            return dto.MapTo<SelfMadeMaterialBillIndexDto, Bill_SelfMadeMaterialIndex_Entity>(
                cfg =>
                {
                    cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                    cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                    cfg.CreateMap<SelfMadeMaterialBillDetailDto, Bill_SelfMadeMaterialBill_Entity>()
                        .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                    cfg.CreateMap<SelfMadeMaterialBill_Product_SaveDto, Bill_SelfMadeMaterialBill_Product_Entity>()
                        .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                });
        }

        protected override void TransactionBefore(SelfMadeMaterialBillIndexDto obj, Bill_SelfMadeMaterialIndex_Entity entity)
        {
            // Only existing bills are checked for audit state. The check uses its own connection
            // rather than the save transaction.
            if (obj.BillNumberID > 0)
            {
                // The entity is mapped to BillIndexEntity, which is the shape the audit-state
                // check takes.
                var billInfo = entity.MapTo<Bill_SelfMadeMaterialIndex_Entity, BillIndexEntity>();

                // The using block disposes this separate context as soon as the check returns.
                using (var dbContext = dbFactory.Create())
                {
                    // 检查是不是已经审核，如果审核通过，不允许修改
                    indexPassValidator.Pass_CheckAuditState(dbContext, billInfo);
                }
            }
        }

        /// <summary>
        /// Posts a saved requisition. It reloads the stored index, checks the bill date, the audit
        /// state and the modify-date rules, and runs the pre-post check. It then updates drafts and
        /// task bills, moves stock and posts serials. Every step uses dbContext, so the post shares
        /// the caller's transaction. The method builds no error result and returns only WithOk.
        /// </summary>
        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {
            // The index is read back from the database by type and ID, so the checks below use the
            // stored values rather than the caller's DTO.
            var entityDto = indexPassValidator.Query<Bill_SelfMadeMaterialIndex_Entity>(new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID)));
            // IsAllModify is copied from the pass request before the mapping below, so the date
            // check and the modify-date validation both see it.
            entityDto.IsAllModify = entity.IsAllModify;
            var indexEntity = entityDto.MapTo<Bill_SelfMadeMaterialIndex_Entity, CheckBillDateEntity>();
            indexPassValidator.CheckBillDate(dbContext, indexEntity);

            // This overload checks the stored IfAudit value directly. TransactionBefore, by
            // contrast, passes a whole index entity.
            indexPassValidator.Pass_CheckAuditState(entityDto.IfAudit);
            // 其他公共校验。。。

            var db = dbContext;
            // -999 and false are fixed inputs to the modify-date validation.
            new CommonDomainValidator(db).BeforeModifySaveIndexValidate(entityDto.BillDate.LongDateFormatCN(), (BillType)entityDto.BillType, entityDto.SID, false, -999, entityDto.BillNumberID, entityDto.IsAllModify);
            Post_Before_CheckSelfMade(db, entity);

            //过账更新草稿单
            selfMadelPass.Pass_UpdateDraft(db, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = "Bill_SelfMadeIndex",
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = "Bill_SelfMadeMaterialBill",
                ProductTableName = "Bill_SelfMadeMaterialBill_Product"
            });

            // The draft and task bill updates have to come before the stock update.
            selfMadelPass.Pass_UpdateSelfMadeTaskBill(db, entity);

            // The stock manager for MaterialBill_GoodsStockManager is created from configuration
            // on the same context. It is given the stored index, mapped to GoodsStockEntity,
            // before Execute runs.
            var goodsManager = configuration.CreateProvider<IGoodsStockManager, MaterialBill_GoodsStockManager>(db);
            goodsManager.Entity = entityDto.MapTo<Bill_SelfMadeMaterialIndex_Entity, GoodsStockEntity>();
            goodsManager.Execute();

            // 序列号处理
            Post_Serial_SelfMadeMaterial(db, entity, entityDto);

            // The message quotes the stored BillCode rather than a code from the caller.
            return new BillHandleResult()
            {
                BillNumberid = entityDto.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entityDto.BillCode)
            };
        }

        /// <summary>
        /// Builds the serial post request from the stored index, with KOutID as KID and WInID as
        /// WID, plus the poster and post time from the pass request. IsAllModify chooses between
        /// the full-modify serial post and the ordinary one.
        /// </summary>
        private void Post_Serial_SelfMadeMaterial(IDbContext db, PassBillIndexEntity entity, Bill_SelfMadeMaterialIndex_Entity indexEntity)
        {
            var specialEntity = new SelfMadeSerialPostEntity
            {
                BillDate = indexEntity.BillDate,
                BillNumberID = indexEntity.BillNumberID,
                BillType = indexEntity.BillType,
                DetailsTableName = "Bill_SelfMadeMaterialBill",
                KID = indexEntity.KOutID,
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                SID = indexEntity.SID,
                WID = indexEntity.WInID
            };

            if (entity.IsAllModify)
            {
                selfMadelPass.Post_AllModify_Serial_SelfMadeMaterial(db, specialEntity);

            }
            else
            {
                selfMadelPass.Post_Serial_SelfMadeMaterial(db, specialEntity);
            }
        }
        /// <summary>
        /// Forwards the connection and the pass request unchanged to the domain service.
        /// </summary>
        private void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {
            domainService.Post_Before_CheckSelfMade(db, entity);
        }

        /// <summary>
        /// Lists the tables whose draft rows the inherited pipeline handles. They are the same
        /// three table names that PassCore passes to Pass_UpdateDraft.
        /// </summary>
        protected override IList<string> BillDraftTable()
        {
            return new List<string>
            {
                "Bill_SelfMadeIndex",
                "Bill_SelfMadeMaterialBill_Product",
                "Bill_SelfMadeMaterialBill"
            };
        }

        /// <summary>
        /// Generates and posts one requisition for each product warehouse of a receipt, inside the
        /// caller's transaction. Nothing happens when the receipt has no products. Each bill is
        /// saved with SaveCore, posted with PassCore, finished with PassCore_After and logged, in
        /// that order, before the next warehouse group is built.
        /// </summary>
        public void AutoGenerateMaterBill(IDbContext db, PassBillIndexEntity input)
        {
            // The receipt is read within db's transaction, so rows written earlier in the same
            // transaction are visible.
            var specRec = LoadSelfMadeReceiveBill(db, input);
            if (specRec.products != null && specRec.products.Any())
            {
                // The assembler is lazy. Each bill's code and business type are fetched only when
                // the loop asks for the next group.
                var assembles = AssembleAutoGenerateMaterBill(specRec, db, input);
                foreach (var item in assembles)
                {
                    // If a warehouse group has no products, the assembler yields null, and
                    // processing stops here for any remaining groups as well.
                    if (item == null)
                    {
                        return;
                    }

                    // A new context for each bill keeps one bill's entity out of the next. Every
                    // context shares db and its transaction.
                    var newcontext = new DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity>(db);
                    newcontext.Entity = ToEntity(item);
                    // Save and post run inside the caller's transaction. Any failure throws, so
                    // the receipt's work rolls back together with these bills.
                    var saveResult = SaveCore(item, newcontext);
                    if (!(saveResult.State == BillHandleState.Success && saveResult.Type == MsgType.WithOk))
                    {
                        throw new PromptException(-1, "保存领料单出错！" + saveResult.Message);
                    }

                    // Posts under the requisition bill type and the ID the save returned. Poster
                    // is the current user, PostTime is the current time, and SID comes from the
                    // receipt pass request, or 0 when it has none.
                    var passInput = new PassBillIndexEntity((int)BillType.SELFMADE_MATERIALBILL_VCHTYPE, saveResult.BillNumberid)
                    {
                        Poster = session.UserId,
                        PostTime = DateTime.Now,
                        SID = input.GetIntValue("SID") ?? 0
                    };
                    saveResult = PassCore(db, passInput);
                    if (saveResult == null || saveResult.Type != MsgType.WithOk)
                    {
                        // If saveResult is null, building this message itself throws a
                        // NullReferenceException rather than the prompt.
                        throw new PromptException(-1, "领料单过账出错！" + saveResult.Message);
                    }

                    // 写入流水等相关表
                    PassCore_After(db, passInput);

                    // The log row records the generated bill under the operation type for
                    // task-to-requisition generation. The table name and the false argument are
                    // fixed inputs.
                    BillOperationLogHandler.RecordBillOperationLog(
                    newcontext.Entity.BillNumberID,
                    newcontext.Entity.BillType,
                    "dbo.Bill_SelfMadeIndex",
                    false,
                    BillOperationType.GenSelfMadeTaskToMaterialBill,
                    db);
                }
            }
        }

        /// <param name="recInput">验收单的保存用ViewModel</param>
        public void AllModifyAutoGenerateMaterBill(IDbContext db, PassBillIndexEntity input, SelfMadeReceiveBillIndex_SaveDto recInput)
        {
            // Works like AutoGenerateMaterBill, but for a receipt that is modified in full. A
            // warehouse group that already has a generated requisition updates that bill instead
            // of creating a new one. recInput.AllModifyInput supplies the receipt rows used to
            // relink old requisition rows that carry no source IDs.
            var specRec = LoadSelfMadeReceiveBill(db, input);
            if (specRec.products != null && specRec.products.Any())
            {
                var assembles = AssembleAutoGenerateMaterBill(specRec, db, input);
                foreach (var item in assembles)
                {
                    if (item == null)
                    {
                        return;
                    }

                    // The bill found here is one generated earlier (ImportType -610) from the same
                    // receipt for the same WInID. If it exists, it is modified in place instead of
                    // a second bill being created.
                    dynamic selfmadeInfo = db.QueryFirstOrDefault(
                    @"select billnumberid,billtype,billcode from Bill_SelfMadeIndex where Frombillnumberid=@billnumberid and FromBillType=@Billtype and WinId=@WinId AND importtype=-610",
                    new { billnumberid = input.BillNumberID, Billtype = input.BillType, WinId = item.WInID },
                    db.Transaction);

                    // With no earlier bill for this warehouse, the group is created, posted and
                    // logged the same way as in AutoGenerateMaterBill.
                    if (selfmadeInfo == null)
                    {
                        var newcontext = new DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity>(db);
                        newcontext.Entity = ToEntity(item);
                        var saveResult = SaveCore(item, newcontext);
                        if (!(saveResult.State == BillHandleState.Success && saveResult.Type == MsgType.WithOk))
                        {
                            throw new PromptException(-1, "保存领料单出错！" + saveResult.Message);
                        }

                        var passInput = new PassBillIndexEntity((int)BillType.SELFMADE_MATERIALBILL_VCHTYPE, saveResult.BillNumberid)
                        {
                            Poster = session.UserId,
                            PostTime = DateTime.Now,
                            SID = input.GetIntValue("SID") ?? 0
                        };
                        saveResult = PassCore(db, passInput);
                        if (saveResult == null || saveResult.Type != MsgType.WithOk)
                        {
                            throw new PromptException(-1, "领料单过账出错！" + saveResult.Message);
                        }

                        // 写入流水等相关表
                        PassCore_After(db, passInput);

                        BillOperationLogHandler.RecordBillOperationLog(
                        newcontext.Entity.BillNumberID,
                        newcontext.Entity.BillType,
                        "dbo.Bill_SelfMadeIndex",
                        false,
                        BillOperationType.GenSelfMadeTaskToMaterialBill,
                        db);
                    }
                    else
                    {
                        //更新更改记录内容
                        item.BillNumberID = selfmadeInfo.billnumberid;
                        // The generated item takes over the existing bill's ID, type and code, so
                        // the save below writes over that bill instead of adding a new one.
                        item.BillType = (BillType)selfmadeInfo.billtype;
                        item.BillCode = selfmadeInfo.billcode;

                        // IsAllModify marks the DTO as a full modify for the later steps that
                        // receive it.
                        item.IsAllModify = true;

                        // Every new product row and detail row is stamped with the existing bill's
                        // ID and type before the rows are matched.
                        item.Products.ForEach(
                            a =>
                            {
                                a.BillNumberID = selfmadeInfo.billnumberid;
                                a.BillType = selfmadeInfo.billtype;
                            });
                        item.Details.ForEach(a =>
                        {
                            a.BillNumberID = selfmadeInfo.billnumberid;
                            a.BillType = selfmadeInfo.billtype;
                        });

                        Galbenia.AutoMappers.IGalbeniaObjectMapper mapper = IocInstance
                           .Resolve<Galbenia.AutoMappers.IGalbeniaObjectMapper>("");

                        // The old bill is loaded as stored, through the same context and
                        // transaction.
                        var ticket = LoadSelfMadeMaterialBill(db, new LoadBillInputDto()
                        {
                            BillNumberID = selfmadeInfo.billnumberid,
                            BillType = (BillType)selfmadeInfo.billtype
                        });

                        SelfMadeMaterialBillIndexDto oldInput = mapper.Map<SelfMadeMaterialBillIndexDto>(ticket);

                        // The old version travels on item, so the later full-modify steps that
                        // receive item can compare the new rows with it.
                        item.AllModifyInput = oldInput;

                        // Rows are matched back by value only when the old bill has no source link
                        // on any product and on any detail. Without this, the ID mapping below
                        // would find nothing and every row would be treated as new.
                        if (oldInput.Products.All(a => (a.FromBillNumberID <= 0 && a.FromBillType <= 0 && a.FromBillID <= 0)))
                        {
                            if (oldInput.Details.All(a => a.FromBillNumberID <= 0 && a.FromBillType <= 0 && a.FromBillID <= 0))
                            {
                                // The as cast gives null when AllModifyInput holds an object of
                                // another type.
                                var temp = recInput.AllModifyInput as SelfMadeReceiveBillIndex_SaveDto;

                                // Writes source IDs onto oldInput's rows in place, and the ID
                                // matching just below relies on them.
                                AssembleOldGenerateMaterBillFromId(oldInput, temp);
                            }
                        }
                        // Each new row reuses the ID of the old row that has the same
                        // FromBillNumberID, FromBillType and FromBillID. Rows with no such match
                        // get 0 and are saved as new lines.
                        item.Products.ForEach(a =>
                        {
                            var old = oldInput.Products.FirstOrDefault(b => a.FromBillNumberID == b.FromBillNumberID && a.FromBillType == b.FromBillType && a.FromBillID == b.FromBillID);
                            a.ID = old == null ? 0 : old.ID;
                        });
                        item.Details.ForEach(a =>
                        {
                            var old = oldInput.Details.FirstOrDefault(b => a.FromBillNumberID == b.FromBillNumberID && a.FromBillType == b.FromBillType && a.FromBillID == b.FromBillID);
                            a.ID = old == null ? 0 : old.ID;
                        });

                        // The entity is mapped after the row IDs are set, so matched rows are
                        // saved as updates to their old lines.
                        var newcontext = new DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity>(db);
                        newcontext.Entity = ToEntity(item);

                        // The order matters. Core-field checks run first, then the draft flags are
                        // cleared, then the bill is saved, then the pre-post step runs, then
                        // PassCore, then the post times are restored, and only then do the flow
                        // tables get written.
                        AllModifyCoreModifySaveBefore(item, newcontext);

                        AllModifySaveBefore(newcontext);
                        var saveResult = SaveCore(item, newcontext);
                        if (!(saveResult.State == BillHandleState.Success && saveResult.Type == MsgType.WithOk))
                        {
                            throw new PromptException(-1, "保存领料单出错！" + saveResult.Message);
                        }
                        // The pre-pass full-modify step runs between the save and PassCore, on the
                        // same item and context.
                        AllModifyCoreModifyPassBefore(item, newcontext);
                        // input.IsAllModify is carried into the pass request, so
                        // Post_Serial_SelfMadeMaterial takes the full-modify serial path whenever
                        // it is set.
                        var passInput = new PassBillIndexEntity((int)BillType.SELFMADE_MATERIALBILL_VCHTYPE, saveResult.BillNumberid)
                        {
                            Poster = session.UserId,
                            PostTime = DateTime.Now,
                            SID = input.GetIntValue("SID") ?? 0,
                            IsAllModify = input.IsAllModify
                        };
                        saveResult = PassCore(db, passInput);
                        if (saveResult == null || saveResult.Type != MsgType.WithOk)
                        {
                            throw new PromptException(-1, "领料单过账出错！" + saveResult.Message);
                        }
                        // This restores the original post time onto the tables that PassCore has
                        // just written.
                        AllModifyCommit_Before(db);
                        // 写入流水等相关表
                        PassCore_After(db, passInput);
                    }
                }
            }
        }
        /// <summary>
        /// A lazy iterator that turns a loaded receipt into requisition DTOs, one per distinct
        /// product WID. For example, products in warehouses 3, 3 and 5 give two bills, with WInID 3
        /// and WInID 5. Each bill takes its header from the receipt and its products from its
        /// group. Its material lines are the receipt details linked to a type-1 product in that
        /// group.
        /// </summary>
        private IEnumerable<SelfMadeMaterialBillIndexDto> AssembleAutoGenerateMaterBill(SelfMadeReceiveBillIndex_LoadBillDto rec, IDbContext db, PassBillIndexEntity input)
        {
            // One requisition is produced for each product warehouse (WID), and that warehouse
            // becomes the bill's WInID.
            var productWIDs = rec.products.ToLookup(a => a.WID);

            foreach (var groupProduct in productWIDs)
            {
                //流水等逻辑会使用到的单据
                var item = new SelfMadeMaterialBillIndexDto
                {
                    //领料单
                    CreateDate = rec.CreateDate,
                    BillDate = rec.BillDate,
                    BillCode = GetBillCode(db, BillType.SELFMADE_MATERIALBILL_VCHTYPE, rec, groupProduct.FirstOrDefault().WFullName),
                    SID = rec.SID,
                    SFullName = rec.SFullName,
                    KOutID = rec.KOutID,
                    KOutFullName = rec.KOutFullName,
                    WInID = groupProduct.Key,
                    EID = rec.EID,
                    EFullName = rec.EFullName,
                    DID = rec.DID,
                    DFullName = rec.DFullName,
                    OtherInOutType = GetBusinessType(db, rec.OtherInOutType, BillType.SELFMADE_MATERIALBILL_VCHTYPE),
                    Explain = "",
                    Comment = string.Format("由完工验收单{0}自动生成领料单", rec.BillCode),
                    Maker = rec.Maker,
                    MakerName = rec.MakerName,
                    ImportType = -610,
                    BillType = BillType.SELFMADE_MATERIALBILL_VCHTYPE,
                    FromBillNumberID = input.BillNumberID,
                    FromBillType = input.BillType,
                    UserDefineIndex = rec.UserDefineIndex,
                    UserDefineDetail = rec.UserDefineDetail,
                    IfGetLastMatr = rec.IfGetLastMatr,

                };
                item.Products = new List<SelfMadeMaterialBill_Product_SaveDto>();
                // iii numbers the kept products from 0. In the initializer, ShowOrder reads iii
                // before __RowIndex increments it, so both hold the same value. The first kept
                // product gets 0 and 0, the next 1 and 1, and skipped type-0 products take no
                // number.
                int iii = 0;
                foreach (var a in groupProduct)
                {
                    // Products with Producttype 0 are left out. A group in which every product is
                    // type 0 ends up with no products.
                    if (a.Producttype != 0)
                    {
                        var m = new SelfMadeMaterialBill_Product_SaveDto
                        {
                            //领料单
                            BillType = 703,
                            CostingMethod = a.CostingMethod,
                            FloatQty = a.floatqty,
                            FloatUID = a.FloatUid,
                            FloatUnitRate = a.FloatUnitRate,
                            FullName = a.FullName,
                            GoodsNumber = a.GoodsNumber,
                            ItemID = a.ItemID,
                            ItemName = a.ItemName,
                            PID = a.PID,
                            ProduceDate = a.ProduceDate,
                            Qty = a.Qty,
                            RelativeProductRowID = a.RelativeProductRowID,
                            Remarks = a.Remarks,
                            SelfMadeType = a.SelfMadeType,
                            SID = a.SID,
                            UID = a.Uid,
                            UserCode = a.UserCode,
                            ValidDate = a.ValidDate,
                            ShowOrder = iii,
                            TaskBillType = a.TaskBillType,
                            TaskBillCode = a.TaskBillCode,
                            TaskBillID = a.TaskBillID,
                            TaskBillNumberID = a.TaskBillNumberID,
                            FloatUnitMsg = "",

                            ProcedureType = a.ProcedureType,

                            __RowIndex = iii++,
                            FromBillNumberID = a.BillNumberID,
                            FromBillType = a.BillType,
                            FromBillID = a.ID,
                        };
                        // Each kept product links back to its receipt row through
                        // FromBillNumberID, FromBillType and FromBillID. The modify path later
                        // matches rows by these three fields.
                        item.Products.Add(m);
                    }
                }

                // Every receipt detail is tested against every group. A material line therefore
                // goes into each group that holds a type-1 product with the same
                // RelativeProductRowID.
                var details = rec.details;
                item.Details = new List<SelfMadeMaterialBillDetailDto>();
                // ii numbers the detail rows of each group from 0. As with products, ShowOrder and
                // __RowIndex share one value.
                int ii = 0;
                foreach (var detail in details)
                {
                    // A material line is kept only when a product of type 1 in this warehouse
                    // group shares its RelativeProductRowID. Other lines are assigned to other
                    // groups or dropped.
                    var product = groupProduct.FirstOrDefault(a => a.Producttype == 1 && a.RelativeProductRowID == detail.RelativeProductRowID);
                    if (product != null)
                    {
                        // Most fields are copied from the receipt detail. The product name,
                        // self-made type, account quantity and task quantity come from the matched
                        // product. KID comes from the new header's KOutID and the cargo from the
                        // receipt header. FromBillType is taken from the product, while
                        // FromBillNumberID and FromBillID come from the detail.
                        var d = new SelfMadeMaterialBillDetailDto()
                        {
                            BillType = 703,
                            CostingMethod = detail.CostingMethod,
                            CostPrice = detail.CostPrice,
                            CostTotal = detail.CostTotal,
                            FloatQty = detail.FloatQty,
                            FloatUID = detail.FloatUID,
                            FloatUnitRate = detail.FloatUnitRate,
                            FullName = detail.FullName,
                            GoodsNumber = detail.GoodsNumber,
                            IfSerial = detail.IfSerial,
                            InOrOut = 1,
                            TaskBillType = (int)detail.TaskBillType,
                            TaskBillCode = detail.TaskBillCode,
                            TaskBillID = detail.TaskBillID,
                            TaskBillNumberID = detail.TaskBillNumberID,
                            WID = detail.WID,
                            ValidDate = detail.ValidDate,
                            UserCode = detail.UserCode,
                            UID = detail.UID,
                            SID = detail.SID,
                            Serial = detail.Serial,
                            SerialLength = detail.SerialCount,
                            ShowOrder = ii,
                            Remarks = detail.Remarks,
                            Remarks1 = detail.Remarks1,
                            Remarks2 = detail.Remarks2,
                            RelativeProductRowID = detail.RelativeProductRowID,
                            Qty = detail.Qty,
                            ProduceDate = detail.ProduceDate,
                            PID = detail.PID,
                            MUserCode = product.UserCode,
                            SelfMadeType = product.SelfMadeType,
                            MUID = detail.MUID,
                            MUnitRate = detail.MUnitRate,
                            MQty = detail.MQty,
                            MFullName = product.FullName,
                            KID = item.KOutID,
                            KFullName = item.KOutFullName,
                            ItemID = detail.ItemID,
                            IsBaseUnitID = detail.IsBaseUnitID,
                            Unit = detail.Unit,
                            FloatUnit = detail.FloatUnit,
                            IfUseGoodsNum = Convert.ToBoolean(detail.IfUseGoodsNum),
                            MUnit = detail.MUnit,
                            MunitCode = detail.MunitCode,
                            MaterialSource = detail.MaterialSource,
                            ItemTypeid = detail.ItemTypeid,
                            ItemName = detail.ItemName,
                            IsIni = detail.IsIni,
                            FloatUnitMsg = "",
                            MUnitMsg = "",
                            CargoID = rec.CargoID,
                            CargoFullName = rec.CargoFullName,
                            AccountQty = product.AccountQty,
                            WFullName = product.WFullName,
                            TaskQty = product.TaskQty,
                            IsService = product.IsService,
                            ProcedureID = detail.ProcedureID,


                            __RowIndex = ii++,
                            FromBillNumberID = detail.BillNumberID,
                            FromBillType = product.BillType,
                            FromBillID = detail.ID,
                        };

                        item.Details.Add(d);
                    }
                }

                // After yielding null, the enumerator resumes and still yields this group's item.
                // The callers stop at the null, so it never reaches them.
                if (!item.Products.Any())
                {
                    yield return null;
                }

                // Totals are summed over the kept details without the rounding that PrepareData
                // applies.
                item.TotalQty = item.Details.Sum(a => a.Qty);
                item.TotalMoney = item.Details.Sum(a => a.CostTotal);
                // Only products with ProcedureType above 1 get procedure material rows. Other
                // products get none.
                var head = item.Products.Where(a => a.ProcedureType > 1);

                if (head.Any(a => a.ProcedureType > 1))
                {
                    var tempPro = item.Products.Where(a => a.ProcedureType > 1).ToList();
                    // Flow rows are fetched once per group for the task bills of all such
                    // products, and are then searched in memory.
                    var flows = GetTaskProcedureFlows(db, tempPro.Select(a => a.TaskBillNumberID).ToList());
                    tempPro.ForEach(a =>
                    {
                        // The row counter is reset for each product, so procedure rows are
                        // numbered from 0 within each product.
                        ii = 0;
                        a.ProcedureMaterial = new List<SelfMadeMaterialBillProductMaterialQtyDto>();
                        item.Details.Where(b => b.ProcedureID > 0 && b.TaskBillID > 0 && a.RelativeProductRowID == b.RelativeProductRowID).ToList().ForEach(detail =>
                        {
                            // Only one procedure row is kept per ProcedureID for each product, and
                            // its Qty is the product's Qty.
                            if (!a.ProcedureMaterial.Any(t => t.ProcedureID == detail.ProcedureID))
                            {
                                // FromBillId is the id of the one flow row that matches the
                                // product's task bill and the detail's task type and task row.
                                // SingleOrDefault throws if more than one row matches. Qty is the
                                // product's quantity, not the material line's.
                                a.ProcedureMaterial.Add(new SelfMadeMaterialBillProductMaterialQtyDto()
                                {
                                    FromBillId = flows.SingleOrDefault(f =>
                                        f.billnumberid == a.TaskBillNumberID &&
                                        f.billtype == detail.TaskBillType &&
                                        f.billid == detail.TaskBillID).id,
                                    FromBillnumberId = a.TaskBillNumberID,
                                    FromBillType = (BillType)a.TaskBillType,
                                    ProcedureID = detail.ProcedureID,
                                    Qty = a.Qty,
                                    Remarks = "",
                                    __RowIndex = ii++,
                                });
                            }
                        });
                    });
                }
                yield return item;
            }
        }

        /// <summary>
        /// Gives source links to an old requisition whose rows carry none, by finding equal rows in
        /// the receipt DTO. A row with no equal receipt row is left unchanged, so the later ID
        /// matching treats it as a new line.
        /// </summary>
        private void AssembleOldGenerateMaterBillFromId(SelfMadeMaterialBillIndexDto item, SelfMadeReceiveBillIndex_SaveDto recItem)
        {
            // Products and details are matched at the same time. Each branch writes only to its
            // own list (item.Products or item.Details) and reads recItem, so the two branches
            // share no written state.
            Parallel.Invoke(
              () =>
              {
                  // Products are handled in list order. When several products are equal, the
                  // earlier product therefore claims the lower receipt ID.
                  item.Products.ForEach(product =>
                  {
                      // An old product is matched to a receipt product row by comparing every
                      // business field. This is used only when the old bill carries no source IDs
                      // at all, so the match has to rest on equal values.
                      var ronly = recItem.Products.Where(a =>
                      a.CostingMethod == product.CostingMethod &&
                                a.FloatQty == product.FloatQty &&
                                a.FloatUID == product.FloatUID &&
                                a.GoodsNumber == product.GoodsNumber &&
                                a.ItemID == product.ItemID &&
                                a.PID == product.PID &&
                                a.ProduceDate == product.ProduceDate &&
                                a.Qty == product.Qty &&
                                a.RelativeProductRowID == product.RelativeProductRowID &&
                                a.Remarks == product.Remarks &&
                                a.SelfMadeType == product.SelfMadeType &&
                                a.SID == product.SID &&
                                a.UID == product.UID &&
                                a.ValidDate == product.ValidDate &&
                                a.TaskBillType == product.TaskBillType &&
                                a.TaskBillCode == product.TaskBillCode &&
                                a.TaskBillID == product.TaskBillID &&
                                a.TaskBillNumberID == product.TaskBillNumberID &&
                                a.ProcedureType == product.ProcedureType);

                      //单条记录
                      if (ronly.Count() == 1)
                      {
                          product.FromBillNumberID = recItem.BillNumberID;
                          product.FromBillType = recItem.BillType.ToInt();
                          // A single match links the row directly to that receipt line and ends
                          // processing for this row.
                          product.FromBillID = ronly.FirstOrDefault().ID;
                          return;
                      }
                      //多条记录，剔除已规集中使用的记录
                      else if (ronly.Count() > 1)
                      {
                          // When several receipt rows are equal, IDs already given to other
                          // products are skipped and the lowest unused ID is taken. For example,
                          // if the matches are 5 and 9 and 5 is already used, the result is 9. If
                          // none is left, FromBillID becomes the default value 0.
                          var x = ronly.Select(a => a.ID).Except(
                              item.Products.Select(a => a.FromBillID)).OrderBy(a => a);

                          product.FromBillNumberID = recItem.BillNumberID;
                          product.FromBillType = recItem.BillType.ToInt();
                          product.FromBillID = x.FirstOrDefault();
                      }
                  });
              },
              () =>
              {
                  item.Details.ForEach(detail =>
                  {
                      // Details are compared on their own set of fields. Unlike products, this set
                      // includes the serial, the three remark fields, MUID, MQty, IsBaseUnitID and
                      // ProcedureID.
                      var ronly = recItem.Details.Where(a =>
                          a.CostingMethod == detail.CostingMethod &&
                                    a.FloatQty == detail.FloatQty &&
                                    a.FloatUID == detail.FloatUID &&
                                    a.GoodsNumber == detail.GoodsNumber &&
                                    a.IfSerial == detail.IfSerial &&
                                    a.TaskBillType == detail.TaskBillType &&
                                    a.TaskBillID == detail.TaskBillID &&
                                    a.TaskBillNumberID == detail.TaskBillNumberID &&
                                    a.WID == detail.WID &&
                                    a.ValidDate == detail.ValidDate &&
                                    a.UID == detail.UID &&
                                    a.SID == detail.SID &&
                                    a.Serial == detail.Serial &&
                                    a.Remarks == detail.Remarks &&
                                    a.Remarks1 == detail.Remarks1 &&
                                    a.Remarks2 == detail.Remarks2 &&
                                    a.RelativeProductRowID == detail.RelativeProductRowID &&
                                    a.Qty == detail.Qty &&
                                    a.ProduceDate == detail.ProduceDate &&
                                    a.PID == detail.PID &&
                                    a.MUID == detail.MUID &&
                                    a.MQty == detail.MQty &&
                                    a.ItemID == detail.ItemID &&
                                    a.IsBaseUnitID == detail.IsBaseUnitID &&
                                    a.ProcedureID == detail.ProcedureID

                          );

                      //单条记录
                      if (ronly.Count() == 1)
                      {
                          detail.FromBillNumberID = recItem.BillNumberID;
                          detail.FromBillType = recItem.BillType.ToInt();
                          detail.FromBillID = ronly.FirstOrDefault().ID;
                          return;
                      }
                      //多条记录，剔除已规集中使用的记录
                      else if (ronly.Count() > 1)
                      {
                          // Details follow the same rule: take the lowest matching receipt ID that
                          // no other detail has claimed.
                          var x = ronly.Select(a => a.ID).Except(
                              item.Details.Select(a => a.FromBillID)).OrderBy(a => a);

                          detail.FromBillNumberID = recItem.BillNumberID;
                          detail.FromBillType = recItem.BillType.ToInt();
                          detail.FromBillID = x.FirstOrDefault();
                      }
                  });
              }
              );
        }

        /// <summary>
        /// Loads a receipt for generation: the header, the material lines and the products, each
        /// through a stored procedure inside db's transaction. Material lines are tagged outgoing
        /// and products incoming, and the receipt's serial columns are filled on both. The header
        /// row must exist, because the two lists are assigned onto it directly.
        /// </summary>
        private SelfMadeReceiveBillIndex_LoadBillDto LoadSelfMadeReceiveBill(IDbContext db, PassBillIndexEntity input)
        {
            var billIndex = db.Query<SelfMadeReceiveBillIndex_LoadBillDto>(
                "[Web_SelfMadeIndexQuery_Receive]",
                new { BillNumberID = input.BillNumberID, BillType = input.BillType },
                db.Transaction,
                true,
                null,
                CommandType.StoredProcedure).FirstOrDefault();

            var detailsMaterial = db.Query<SelfMadeReceiveBill_Material_LoadBillDto>(
                "[Web_SelfMadeReceiveDetailsQuery]",
                new { BillNumberID = input.BillNumberID, BillType = input.BillType },
                db.Transaction,
                true,
                null,
                CommandType.StoredProcedure).ToList();

            var detailsProduct = db.Query<SelfMadeReceiveBill_Product_LoadBillDto>(
                "[Web_SelfMadeReceiveProductsQuery]",
                new { BillNumberID = input.BillNumberID, BillType = input.BillType },
                db.Transaction,
                true,
                null,
                CommandType.StoredProcedure).ToList();

            billIndex.details = detailsMaterial;
            billIndex.products = detailsProduct;
            //自定义栏位加载逻辑
            var indexUserDefindDataProvider = new QueryBillUserDefineDataProvider();
            QueryBillSelectorIndexDto queryIndexDef = new QueryBillSelectorIndexDto();
            queryIndexDef.BillNumberId = billIndex.BillNumberID;
            queryIndexDef.BillType = billIndex.BillType;
            queryIndexDef.DId = billIndex.DID;
            queryIndexDef.EId = billIndex.EID;
            queryIndexDef.KId = billIndex.KInId;


            // The serial columns are loaded once for the whole receipt and then spread onto each
            // row.
            SerialProvider serPro = new SerialProvider();

            var serialList = serPro.GetSerialColumns(
                new SerialProvider_InParams
                {
                    BillNumberId = input.BillNumberID.ToString(),
                    billtype = input.BillType.ToBillType()
                }, db);
            //领料
            billIndex.details.ForEach(item =>
            {
                // Material lines are marked as outgoing (1) and product lines as incoming (0).
                // These values also decide which serial columns are filled.
                item.InOrOut = 1;

                //序列号
                serPro.SetSerialColumns(serialList, item, 1);
            });

            //生产产品
            billIndex.products.ForEach(item =>
            {
                item.InOrOut = 0;

                //序列号
                serPro.SetSerialColumns(serialList, item, 0);
            });

            return billIndex;
        }

        /// <summary>
        /// Loads a stored requisition through db: the header, material lines, products, procedure
        /// materials, custom header columns and detail serials. The header row must exist, because
        /// its fields are read right after loading.
        /// </summary>
        private SelfMadeMeterialBillIndex_LoadBillDto LoadSelfMadeMaterialBill(IDbContext db, LoadBillInputDto input)
        {
            var ticket = new SelfMadeMeterialBillIndex_LoadBillDto();

            //表头
            var tempIndex = db.Query<SelfMadeMeterialBillIndex_LoadBillDto>(
                "[Web_SelfMadeIndexQuery]",
                new { input.BillNumberID, BillType = (int)input.BillType },
                db.Transaction,
                true,
                null,
                CommandType.StoredProcedure);
            var billIndex = tempIndex.FirstOrDefault();

            //物料    Web_SelfMadeMaterialDetailsQuery
            var details = db.Query<SelfMadeMaterialBillDetailDto>(
                "[Web_SelfMadeMaterialDetailsQuery]",
                new { input.BillNumberID, BillType = (int)input.BillType },
                db.Transaction,
                true,
                null,
                CommandType.StoredProcedure).ToList();

            //产品

            var products = db.Query<SelfMadeMaterialBill_Product_LoadBillDto>(
                "[Web_SelfMadeMaterialProductsQuery]",
                new { input.BillNumberID, BillType = (int)input.BillType },
                db.Transaction,
                true,
                null,
                CommandType.StoredProcedure).ToList();

            // Procedure materials are set only on products whose ProcedureType is not 0, and
            // always with the flag 0.
            ProcedureMaterialProvider matPro = new ProcedureMaterialProvider();

            // Procedure materials are always loaded as requisition type, whatever input.BillType
            // is.
            var procedureMaterialList = matPro.GetProcedureMaterial(new ProcedureMaterialProvider_InParams() { BillNumberID = input.BillNumberID.ToString(), billtype = (int)BillType.SELFMADE_MATERIALBILL_VCHTYPE, DetailID = "" }, db);

            //填充工序物料明细
            products.ForEach(item =>
            {
                //工序生产
                if (item.ProcedureType != 0)
                {
                    matPro.SetProcedureMaterial(procedureMaterialList, item, 0);
                }
            });
            //自定义栏位加载逻辑
            var indexUserDefindDataProvider = new QueryBillUserDefineDataProvider();
            QueryBillSelectorIndexDto queryIndexDef = new QueryBillSelectorIndexDto();
            queryIndexDef.BillNumberId = billIndex.BillNumberID;
            queryIndexDef.BillType = billIndex.BillType;
            queryIndexDef.DId = billIndex.DID;
            queryIndexDef.EId = billIndex.EID;
            queryIndexDef.KId = billIndex.KOutID;
            // Custom header values are bound onto billIndex, with KOutID as the warehouse key.
            indexUserDefindDataProvider.UserDefineIndexDataBind(queryIndexDef, billIndex);

            var detailDef = new QueryBillUserDefineDetailsDto();
            detailDef.BillNumberId = billIndex.BillNumberID;
            detailDef.BillType = billIndex.BillType;
            indexUserDefindDataProvider.GetDetailsData(detailDef);

            // 加载领料明细的序列号 
            SerialProvider serPro = new SerialProvider();

            var serialList = serPro.GetSerialColumns(
                new SerialProvider_InParams
                {
                    BillNumberId = input.BillNumberID.ToString().ToString(),
                    billtype = input.BillType
                });

            if (details.Count > 0)
            {
                details.ForEach(item =>
               {
                   serPro.SetSerialColumns(serialList, item, 0);
               });
            }

            // The lists are attached last, and GridType is taken from the user config.
            billIndex.Products = products;
            billIndex.Details = details;
            billIndex.GridType = userConfig.Gridtype;

            return billIndex;
        }

        /// <summary>
        /// Returns one row for each task line of the given task bills. A row holds the procedure
        /// flow id, or null when the left join finds no flow. For example, IDs 11 and 12 are sent
        /// as "11,12", and an empty list sends an empty string. AssembleAutoGenerateMaterBill reads
        /// the columns dynamically as billnumberid, billtype, billid and id.
        /// </summary>
        private List<dynamic> GetTaskProcedureFlows(IDbContext db, List<long> billnumnberids)
        {
            // The caller's IDs are passed as one comma-joined parameter and split in SQL, so the
            // query text does not change with the count. The query looks only at task bills of
            // billtype 701.
            var sqlClause = @"select a.billnumberid,a.billtype,a.id billid,b.id from Bill_SelfMadeTaskBill a
                       left join Bill_SelfMadeTaskBill_ProcedureFlow b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.RelativeProductRowID=b.RelativeProductRowID and a.ProcedureID=b.ProcedureID
                        where a.billnumberid in (select a from dbo.f_split(@ids,',')) and a.billtype=701;";

            // The bill code is created once for each warehouse group.
            return db.Query(sqlClause, new { ids = string.Join(",", billnumnberids) }, db.Transaction, true).ToList();
        }

        /// <summary>
        /// Requests a new code for the receipt's date and store, using the group's warehouse name.
        /// NeedUpdateCodeSeed is set on the request. The maker name comes from the current session,
        /// not from the receipt.
        /// </summary>
        private string GetBillCode(IDbContext db, BillType billType, SelfMadeReceiveBillIndex_LoadBillDto data, string wfullname)
        {
            var paraDto = new GetBillCodeEntity()
            {
                BillType = billType,
                EFullName = data.EFullName,
                BillDate = data.BillDate,
                SID = data.SID,
                KFullName = data.KOutFullName,
                DFullName = data.DFullName,
                WFullName = wfullname,
                MakerName = SessionManager.UserName,
                NeedUpdateCodeSeed = true,
            };

            return billAppUtils.BillCodeManager.GetBillCode(paraDto, db);
        }

        /// <summary>
        /// For example, if the source business type belongs to AID group 2, the ID of the
        /// requisition-type row that shares AID 2 is returned.
        /// </summary>
        private int GetBusinessType(IDbContext db, int otherInOutType, BillType billType)
        {
            // The business type of the source is converted to the requisition's own type that
            // shares the same AID. If none is found, the query returns 0, which is treated as
            // missing and blocks posting.
            var sqlClause = @"SELECT ID from Sys_BusinessType where AID = (SELECT AID from Sys_BusinessType where ID = @otherInOutType) and BillType = @billType";

            var param = new SqlDbParameters();

            param.Add("@otherInOutType", otherInOutType);
            param.Add("@BillType", billType);

            // 0 is the default value when no row is returned.
            int result = db.ExecuteSingle<int>(0, sqlClause, param, db.Transaction, default(int?), CommandType.Text);

            if (result == 0)
            {
                throw new PromptException(-1, "领料单没有对应的业务类别，不能过账！");
            }

            return result;
        }

        /// <summary>
        /// The base post-processing runs first, and only then are the task material quantities
        /// written.
        /// </summary>
        protected override void PassCore_After(IDbContext db, PassBillIndexEntity input)
        {
            base.PassCore_After(db, input);

            domainService.Post_Write_TaskMaterialQtyBillDataHandle(db, input);
        }

        /// <summary>
        /// Copies custom column values from the source bills onto a generated bill. The
        /// header-level source is the first detail's FromBillNumberID and FromBillType. The detail
        /// links fill the first set of lists and the product links fill the second.
        /// </summary>
        protected override void BatchGenerateCopyUserDefine(IDbContext dbContext, Bill_SelfMadeMaterialIndex_Entity input)
        {
            var temp = input.Details.FirstOrDefault();
            // The products and details lists are passed in parallel, so index i in each list
            // refers to the same row. An empty Details list makes temp null.
            var generateFromProductsBillnumberIDs = input.Products.Select(a => a.FromBillNumberID).ToList();
            var generateFromProductsBillTypes = input.Products.Select(a => a.FromBillType).ToList();
            var generateFromProductsBillIDs = input.Products.Select(a => a.FromBillID).ToList();

            var generateFromBillnumberIDs = input.Details.Select(a => a.FromBillNumberID).ToList();
            var generateFromBillTypes = input.Details.Select(a => a.FromBillType).ToList();
            var generateFromBillIDs = input.Details.Select(a => a.FromBillID).ToList();

            var commonService = new CommonDomainService();
            var copyBaseData = new AutoGenBillUserDefineDto()
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType.ToBillType(),
                FromBillnumberID = temp.FromBillNumberID,
                FromBillType = temp.FromBillType.ToBillType(),
                FromBillnumberIDs = generateFromBillnumberIDs,
                FromBillTypes = generateFromBillTypes,
                FromBillIDs = generateFromBillIDs,

                FromBillnumberIDs2 = generateFromProductsBillnumberIDs,
                FromBillTypes2 = generateFromProductsBillTypes,
                FromBillIDs2 = generateFromProductsBillIDs,
            };

            commonService.BatchGenerateCopyUserDefine(dbContext, copyBaseData, true, false);
        }

        /// <summary>
        /// Logs an operation on the bill. eid is the operator, while input.EID is the bill's own
        /// employee field. The client IP comes from the common service.
        /// </summary>
        protected override void RecordBillOperationLog(
            Bill_SelfMadeMaterialIndex_Entity input,
            int eid,
            BillOperationType type)
        {
            var commonService = new CommonDomainService();

            commonService.RecordBillOperationLog(new HashObject
                {
                    { "billnumberid", input.BillNumberID },
                    { "billtype", input.BillType },
                    { "billcode", input.BillCode },
                    { "billdate", input.BillDate },
                    { "eid", input.EID },
                    { "did", input.DID },
                    { "operationtype", type },
                    { "operateeid", eid },
                    { "draft", input.Draft },
                    { "ip", commonService.GetIP() }
                });
        }

        /// <summary>
        /// Sets the inherited _AllModifyCoreFields to the header field names followed by dotted
        /// Products and Details row paths.
        /// </summary>
        protected override void AllModifyCoreFields()
        {
            // The names are compared in upper case. "Products.SelfMadeType" appears twice.
            this._AllModifyCoreFields = new List<string>
            {
                "WInID".ToUpper(),
                "IfTrashInStock".ToUpper(),
                "KOutID".ToUpper(),

                "Products".ToUpper(),
                "Products.ID".ToUpper(),
                "Products.BillNumberID".ToUpper(),
                "Products.BillType".ToUpper(),
                "Products.WID".ToUpper(),
                "Products.PID".ToUpper(),
                "Products.ItemID".ToUpper(),
                "Products.SelfMadeType".ToUpper(),
                "Products.ProcedureType".ToUpper(),

                "Products.Qty".ToUpper(),
                "Products.FloatUnitRate".ToUpper(),
                "Products.FloatUID".ToUpper(),
                "Products.FloatQty".ToUpper(),
                "Products.UID".ToUpper(),

                "Products.GoodsNumber".ToUpper(),
                "Products.ProduceDate".ToUpper(),
                "Products.ValidDate".ToUpper(),

                "Details".ToUpper(),
                "Details.ID".ToUpper(),
                "Details.BillNumberID".ToUpper(),
                "Details.BillType".ToUpper(),
                "Products.SelfMadeType".ToUpper(),

                "Details.KID".ToUpper(),
                "Details.CargoID".ToUpper(),
                "Details.WID".ToUpper(),
                "Details.Serial".ToUpper(),
                "Details.PID".ToUpper(),
                "Details.ItemID".ToUpper(),
                "Details.GoodsNumber".ToUpper(),
                "Details.ProduceDate".ToUpper(),
                "Details.ValidDate".ToUpper(),
                "Details.UID".ToUpper(),
                "Details.MUID".ToUpper(),

                "Details.Qty".ToUpper(),
                "Details.MQty".ToUpper(),
                "Details.FloatUnitRate".ToUpper(),
                "Details.FloatUID".ToUpper(),
                "Details.FloatQty".ToUpper(),
                "Details.ProcedureID".ToUpper(),
            };
        }

        protected override void CreateModifyTempTable(SelfMadeMaterialBillIndexDto input, IDbContext db)
        {
            base.CreateModifyTempTable(input, db);
            // Every temp table name ends with Table_Suffix, so each modify session gets its own
            // tables. DropModifyTempTable, AllModifyCommit_Before and DeleteRedBill build the same
            // names from the same suffix, so the four names here must stay in step with theirs.
            var sql = string.Format(@"CREATE TABLE ##ModifyTable_SelfMadeMaterialIndex_{0} (BillnumberId BigInt, BillType Int,PostTime datetime);
                         CREATE TABLE ##ModifyTable_SelfMadeMaterialBill_Product_{1} (BillnumberId BigInt, BillType Int,ID INT,PID INT,Qty NUMERIC(28,8),FloatQty  NUMERIC(28,8),ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),ShowOrder INT );
                         CREATE TABLE ##ModifyTable_SelfMadeMaterialBill_Detail_{2} (BillnumberId BigInt, BillType Int,ID INT,PID INT,KID INT,CargoId INT,WID INT,Qty NUMERIC(28,8),FloatQty  NUMERIC(28,8),ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),ShowOrder INT );
                         CREATE TABLE ##ModifyTable_SelfMadeMaterialBill_Serial_{3} (BillnumberId BigInt, BillType Int,BillDetailID int,Serial NVARCHAR(200));",
                            Table_Suffix,
                            Table_Suffix,
                            Table_Suffix,
                            Table_Suffix);

            // The four tables are created in one batch inside the save transaction. The batch
            // fails if tables with this suffix already exist.
            db.Execute(sql, null, db.Transaction);

            // The index row keeps the bill's current PostTime, read inside the same transaction
            // before the bill is reversed and reposted. AllModifyCommit_Before later writes this
            // value back, so the modified bill keeps its original post time rather than the new
            // one.
            sql = string.Format(@"INSERT INTO ##ModifyTable_SelfMadeMaterialIndex_{0} (BillnumberId, BillType,PostTime) VALUES (@BillnumberId,@BillType,(select posttime from Bill_SelfmadeIndex where billnumberid=@BillnumberId and billtype=@BillType))", Table_Suffix);

            // input is the parameter object, so @BillnumberId and @BillType come from its
            // properties, while the subquery reads PostTime.
            db.Execute(sql, input, db.Transaction);

            sql = string.Format(@"INSERT INTO ##ModifyTable_SelfMadeMaterialBill_Product_{0} (BillnumberId, BillType,ID,PID,Qty,FloatQty,ItemID,GoodsNumber,ProduceDate,ValidDate,ShowOrder) VALUES (@BillnumberId,@BillType,@ID,@PID,@Qty,@FloatQty,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,@__RowIndex)", Table_Suffix);

            // Each product row is stamped with the index's BillNumberID and BillType before the
            // insert. The parameterised insert reads these values from every row, so the rows need
            // them set first.
            input.Products.ForEach(a =>
            {
                a.BillNumberID = input.BillNumberID;
                a.BillType = input.BillType.ToInt();
            });

            // Passing the list as the parameter object runs the insert once per product row. The
            // @__RowIndex value is stored as ShowOrder.
            db.Execute(sql, input.Products, db.Transaction);

            // Detail rows also record KID, CargoId and WID, so the snapshot holds the warehouse
            // and cargo of each line.
            sql = string.Format(@"INSERT INTO ##ModifyTable_SelfMadeMaterialBill_Detail_{0} (BillnumberId, BillType,ID,PID,KID,CargoId,WID,Qty,FloatQty,ItemID,GoodsNumber,ProduceDate,ValidDate,ShowOrder) VALUES (@BillnumberId,@BillType,@ID,@PID,@KID,@CargoId,@WID,@Qty,@FloatQty,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,@__RowIndex)", Table_Suffix);

            input.Details.ForEach(a =>
            {
                a.BillNumberID = input.BillNumberID;
                a.BillType = input.BillType.ToInt();
            });

            db.Execute(sql, input.Details, db.Transaction);

            sql = string.Format(@"INSERT INTO ##ModifyTable_SelfMadeMaterialBill_Serial_{0} (BillnumberId, BillType,BillDetailID,Serial) VALUES (@BillnumberId,@BillType,@BillDetailID,@Serial)", Table_Suffix);

            // A row's Serial field can hold several serial numbers joined by 'я'. They are split
            // so that each serial becomes its own temp row, keyed by the detail ID. Rows with an
            // empty Serial add nothing.
            var seriallist = input.Details.Where(a => !string.IsNullOrEmpty(a.Serial)).Select(a =>
                a.Serial.Split('я').Select(b => new
                {
                    BillnumberId = input.BillNumberID,
                    BillType = input.BillType,
                    BillDetailID = a.ID,
                    Serial = b
                })).SelectMany(a => a);

            // Serial rows use each detail's ID as it is at this point. For example, a detail with
            // ID 7 whose Serial holds three entries gives three rows with BillDetailID 7.
            db.Execute(sql, seriallist, db.Transaction);
        }

        /// <summary>
        /// Reverses the posted bill through Gp_RedWord, with the bill as the blue side, the current
        /// session EID as the operator and an empty reason.
        /// </summary>
        protected override void RedBill(Bill_SelfMadeMaterialIndex_Entity entity, IDbContext db)
        {
            var param = new SqlDbParameters();
            param.Add("@intBlueBillNumberID", entity.BillNumberID);
            param.Add("@intEID", SessionManager.EID);
            param.Add("@strRedReason", "");
            param.Add("@intBillType", entity.BillType);
            param.Add("@isAllModify", 1);
            param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

            // This calls reversal with isAllModify = 1 and a timeout of 3600 seconds. An error is
            // raised only when the return code is non-zero and a message came back. A non-zero
            // code with an empty message passes silently.
            db.Execute("Gp_RedWord", param, db.Transaction, 3600, CommandType.StoredProcedure);
            // The output parameters are read only after the procedure has returned.
            int intReturn = param.Get<int>("@intReturn");
            string strMsg = param.Get<string>("@strMsg");
            if (intReturn != 0 && !string.IsNullOrEmpty(strMsg))
            {
                BillHandleResultException.ThrowError(true, strMsg);
            }
        }
        /// <summary>
        /// Clears the posting data of each red/blue pair recorded for this bill, then removes the
        /// pair records. Table names come from BillTypeOfTable for the bill type. The ID list is
        /// text built in SQL from the two numeric columns.
        /// </summary>
        protected override void DeleteRedBill(Bill_SelfMadeMaterialIndex_Entity entity, IDbContext db)
        {
            // 获取红黑蓝单关系
            var worSql = @"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            var worPara = new SqlDbParameters();
            worPara.Add("@intBillNumberID", entity.BillNumberID);
            worPara.Add("@intBillType", entity.BillType);
            // Each red/blue pair returns "red,blue" as one comma-joined string, which is placed
            // directly into the IN (...) lists below. The posting records of both bills are
            // deleted, while the bill rows themselves are kept for @intBillNumberID through the
            // NOT IN filters.
            foreach (IHashObject redBlueBill in db.Select(worSql, worPara, db.Transaction, null, CommandType.Text))
            {
                // For example, red bill 42 paired with blue bill 17 gives "42,17".
                string billNumberidList = redBlueBill.GetValue<string>("billids");

                worPara = new SqlDbParameters();
                worPara.Add("@intBillNumberID", entity.BillNumberID);
                worPara.Add("@BillType", entity.BillType);
                // For the bill's own serials, only those no longer listed in the serial temp table
                // are deleted. That temp table must still exist when this runs, so this step has
                // to come before DropModifyTempTable.
                db.Execute(string.Format(@"      
                                    DELETE FROM dbo.main_inoutstocktable WHERE BillNumberId in ({0}) AND BillType=@BillType
                                    DELETE FROM dbo.main_listtable WHERE BillNumberId in ({1}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_workshop WHERE BillNumberId in ({2}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_allot WHERE BillNumberId in ({3}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_subcontract WHERE BillNumberId in ({4}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_first WHERE BillNumberId in ({5}) AND BillType=@BillType
                                    DELETE Main_InoutPtypeSerial  WHERE BillNumberId in ({6}) AND BillType=@BillType  AND BillNumberID<>@intBillNumberID
	                                delete from Main_InoutPtypeSerial where BillNumberID=@intBillNumberID and BillType=@BillType and not exists (select Serial from ##ModifyTable_SelfMadeMaterialBill_Serial_{7} c where Main_InoutPtypeSerial.billnumberid=c.BillNumberID and Main_InoutPtypeSerial.billtype=c.BillType and Main_InoutPtypeSerial.Serial=C.Serial)
	                                delete from Bill_SelfMadeMaterialBill_Product_GetMaterialQty WHERE BillNumberId in ({8}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
    

                                    DELETE {9} WHERE BillNumberId in ({10}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {11} WHERE BillNumberId in ({12}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {13} WHERE BillNumberId in ({14}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {15} WHERE BillNumberId in ({16}) AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {17} WHERE BillNumberId in ({18}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {19} WHERE BillNumberId in ({20}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_MulAccount WHERE BillNumberId in ({21}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)

                                    DELETE {22} WHERE BillNumberId in ({23}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE {24} WHERE BillNumberId in ({25}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE {26} WHERE BillNumberID in({27}) AND BillNumberID NOT IN (@intBillNumberID)

                                    
	                                ", billNumberidList, billNumberidList, billNumberidList, billNumberidList, billNumberidList, billNumberidList, billNumberidList, Table_Suffix, billNumberidList,
                                     BillTypeOfTable.GetIndexTable(entity.BillType.ToBillType()), billNumberidList, BillTypeOfTable.GetDetailTable2(entity.BillType.ToBillType()),
                                     billNumberidList, BillTypeOfTable.GetDetailTable(entity.BillType.ToBillType()),
                                     billNumberidList, BillTypeOfTable.GetSerialDetailTable(entity.BillType.ToBillType()),
                                     billNumberidList, BillTypeOfTable.GetUserdefineIndexTable(entity.BillType.ToBillType()),
                                     billNumberidList, BillTypeOfTable.GetUserDefineDetailTable(entity.BillType.ToBillType()),
                                     billNumberidList, billNumberidList,
                                     BillTypeOfTable.GetUserdefineIndexTable(entity.BillType.ToBillType()),
                                     billNumberidList, BillTypeOfTable.GetUserDefineDetailTable(entity.BillType.ToBillType()),
                                     billNumberidList, BillTypeOfTable.GetSerialDetailTable(entity.BillType.ToBillType()), billNumberidList), worPara, db.Transaction);
            }
            // Once the posting rows are cleared, the red/blue link is removed whether this bill is
            // the blue side or the red side.
            worSql = @"DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            // Both the blue-side and the red-side links are matched, under the same bill type.
            worPara = new SqlDbParameters();
            worPara.Add("@BillNumberId", entity.BillNumberID);
            worPara.Add("@BillType", entity.BillType);
            db.Execute(worSql, worPara, db.Transaction, null, CommandType.Text);
        }
        /// <summary>
        /// Table names come from BillTypeOfTable for the bill's type. The three updates run as one
        /// batch in db's transaction.
        /// </summary>
        protected override void SetBlueBillDraft(Bill_SelfMadeMaterialIndex_Entity entity, IDbContext db)
        {
            var intIndexesTable = BillTypeOfTable.GetIndexTable(entity.BillType.ToBillType());
            var intDetailTable = BillTypeOfTable.GetDetailTable(entity.BillType.ToBillType());
            var intIndexTable2 = BillTypeOfTable.GetDetailTable2(entity.BillType.ToBillType());

            // The index, detail and product tables are reset to Redword = 0 and Draft = 1, so the
            // blue bill becomes a draft again and can be saved and posted once more.
            var strSql = $@"UPDATE {intIndexesTable} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {intDetailTable} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {intIndexTable2} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;";
            var worPara = new SqlDbParameters();
            worPara.Add("@intBillNumberID", entity.BillNumberID);
            worPara.Add("@intBillType", entity.BillType);
            db.Execute(strSql, worPara, db.Transaction, null, CommandType.Text);
        }

        protected override void DropModifyTempTable(IDbContext db)
        {
            // The suffix registration is deleted before the drops, because it is found through the
            // index temp table, which is dropped immediately afterwards.
            var sql = string.Format(@"delete from Mod_TempTableSuffix where billnumberid in (select billnumberid from ##ModifyTable_SelfMadeMaterialIndex_{0}) and billtype in (select billtype from ##ModifyTable_SelfMadeMaterialIndex_{1});
                         drop TABLE ##ModifyTable_SelfMadeMaterialIndex_{2};
                         drop TABLE ##ModifyTable_SelfMadeMaterialBill_Product_{3};
                         drop TABLE ##ModifyTable_SelfMadeMaterialBill_Detail_{4};
                         drop TABLE ##ModifyTable_SelfMadeMaterialBill_Serial_{5};",
                           Table_Suffix,
                           Table_Suffix,
                           Table_Suffix,
                           Table_Suffix,
                           Table_Suffix,
                           Table_Suffix);

            // After this runs, AllModifyCommit_Before can no longer read the saved post time,
            // because the index temp table is gone.
            db.Execute(sql, null, db.Transaction);
        }

        protected override void AllModifyCommit_Before(IDbContext db)
        {
            // The saved PostTime is written back onto the bill index and onto every stock-flow
            // table that reposting has just filled. This must run after PassCore and before the
            // commit.
            var sql = string.Format(@"update A set a.posttime=b.posttime
                        from Bill_SelfMadeIndex A inner join ##ModifyTable_SelfMadeMaterialIndex_{0} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from Main_InOutStockTable A inner join ##ModifyTable_SelfMadeMaterialIndex_{1} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_workshop A inner join ##ModifyTable_SelfMadeMaterialIndex_{2} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_allot A inner join ##ModifyTable_SelfMadeMaterialIndex_{3} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_subcontract A inner join ##ModifyTable_SelfMadeMaterialIndex_{4} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_first A inner join ##ModifyTable_SelfMadeMaterialIndex_{5} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;",
                           Table_Suffix,
                           Table_Suffix,
                           Table_Suffix,
                           Table_Suffix,
                           Table_Suffix,
                           Table_Suffix);

            db.Execute(sql, null, db.Transaction);
            // The base step runs last, after the post times have been restored.
            base.AllModifyCommit_Before(db);
        }

        protected override void AllModifySaveBefore(DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> context)
        {
            // The flags are changed on the entity in the context, which is what the save receives.
            Bill_SelfMadeMaterialIndex_Entity input = context.Entity;
            // The modified bill is saved as posted. The index flag and every product and detail
            // row are all cleared, so a partly set draft flag cannot remain.
            input.Draft = false;

            input.Products.ForEach(a => { a.Draft = false; });
            input.Details.ForEach(a => { a.Draft = false; });
        }

        /// <summary>
        /// After a full-modify save, runs Web_UpdateBill with header values from the saved entity
        /// and isAllModify 1, and then the base step.
        /// </summary>
        protected override void AllModifySaveAfter(
            DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> context,
            SelfMadeMaterialBillIndexDto input)
        {
            Bill_SelfMadeMaterialIndex_Entity entity = context.Entity;
            var errMsg = string.Empty;

            var voucherParam = new SqlDbParameters();
            // The operator is the current session's EID, which is separate from the bill's EID
            // passed below.
            voucherParam.Add("@OperatorID", SessionManager.EID);
            voucherParam.Add("@BillNumberId", entity.BillNumberID);
            voucherParam.Add("@BillDate", entity.BillDate);
            voucherParam.Add("@BillCode", entity.BillCode);
            voucherParam.Add("@EID", entity.EID);
            voucherParam.Add("@Explain", entity.Explain);
            voucherParam.Add("@Comment", entity.Comment);
            // 9999 and the empty link fields are fixed inputs here, not values taken from the
            // bill.
            voucherParam.Add("@AlertDay", 9999);
            voucherParam.Add("@DID", entity.DID);
            voucherParam.Add("@Linkman", "");
            voucherParam.Add("@Linktel", "");
            voucherParam.Add("@Linkaddr", "");
            voucherParam.Add("@Wxman", null);
            voucherParam.Add("@Errdes", "");
            voucherParam.Add("@BillType", entity.BillType);
            voucherParam.Add("@SID", entity.SID);
            voucherParam.Add("@Monthmodifyday", 0);
            voucherParam.Add("@isAllModify", 1);
            voucherParam.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            voucherParam.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

            // Web_UpdateBill reports failure through a negative @intReturn, and @strMsg is shown
            // in brackets. Positive codes are treated as success.
            context.dbContext.Execute("Web_UpdateBill", voucherParam, context.dbContext.Transaction, null, CommandType.StoredProcedure);
            var returnValue = voucherParam.Get<int>("@intReturn");
            errMsg = voucherParam.Get<string>("@strMsg");
            // Only a value below zero stops the save, so a return of zero or above goes on to the
            // base step.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(true, $"【{errMsg}】");
            }

            base.AllModifySaveAfter(context, input);
        }
    }
}
