/*
 * Saves, audits and posts subcontract material-issue bills, and builds one automatically from a
 * subcontract acceptance bill. On save, PrepareData fills header defaults, the summary and totals,
 * SaveBefore_CommonValidator checks virtual stock, AuditValidation and SubmitAudit run the
 * approval steps, and SaveCore writes the bill plus custom columns, attachments and the code seed.
 * PassCore posts a saved bill: it checks date and audit state, updates drafts, task bills and the
 * virtual stock ledger, and then posts serials. The edit hooks keep the old state in global temp
 * tables named with Table_Suffix, reverse the bill through Gp_RedWord, delete the reversal rows,
 * return the bill to draft, and after re-posting restore its old post time.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterial;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial
{
    /// <summary>
    /// Saves, approves and posts subcontract material-issue bills, and edits posted ones by
    /// reversing and re-posting them. The base class drives the steps; this class fills in the
    /// bill-specific validation, mapping, stock, serial and reversal work.
    /// </summary>
    public class SubcontractMaterialBillSavePassProvider : SubcontractBaseBillPassVchProvider<SubcontractMaterialBillIndex_SaveDto, SubcontractMaterialBillIndex_Entity>, IPerThreadDependency

    {
        /// <summary>
        /// Domain service for this bill type. SaveCore uses it for the actual row save and PassCore
        /// uses it for the pre-post subcontract check, so both paths share one injected instance.
        /// </summary>
        protected readonly ISubcontractMaterialDomainService domainService;
        /// <summary>
        /// Subcontract posting service. PassCore calls it for the draft update and the task-bill
        /// update, and Post_Serial_SubcontractMaterial calls it for either serial posting path.
        /// </summary>
        private readonly ISubcontractBillPassService subcontractPass;
        /// <summary>
        /// Holds the user-define, attachment and bill-code managers. SaveCore uses them after the
        /// domain save, and GetBillCode uses them when drawing a new code. It is built once in the
        /// constructor and reused by every call on this instance.
        /// </summary>
        private BillAppUtils billAppUtils;

        /// <summary>
        /// The first three arguments go to the base provider. The two subcontract services are kept
        /// for the save and post steps in this class.
        /// </summary>
        public SubcontractMaterialBillSavePassProvider(
          IBillPassVchConfiguration passVchConfiguraction,
          IDbContextFactory factory,
          IBillIndexPassValidation indexPassValidator
          , ISubcontractMaterialDomainService domainService
            , ISubcontractBillPassService subcontractPass)
            : base(passVchConfiguraction, factory, indexPassValidator)
        {
            // Assigned in the constructor body, so it is available to every override the base
            // calls later.
            this.domainService = domainService;
            // Uses logger, defineManager, dbFactory and session from the base class, which its
            // constructor has already set.
            this.billAppUtils = new BillAppUtils(logger, defineManager, dbFactory, session);
            this.subcontractPass = subcontractPass;
        }
        /// <summary>
        /// Sets two bill-specific flags on the shared configuration before the base call, so the
        /// base setup, and any action it applies, already sees draft quantity on and settlement off
        /// for this bill type.
        /// </summary>
        public override void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {
            configuration.Settings.IsDraftQty = true;
            configuration.Settings.IsSettle = false;
            base.InitializeConfiguration(action);
        }

        /// <summary>
        /// Intentionally does nothing for this bill type; the hook exists only so the base
        /// signature is satisfied.
        /// </summary>
        protected override void Before(SubcontractMaterialBillIndex_SaveDto obj, SubcontractMaterialBillIndex_Entity entity)
        {
        }

        /// <summary>
        /// The common checks run first and the pre-save virtual stock check second, so the stock
        /// rows are built only after the base validation has returned normally.
        /// </summary>
        protected override void SaveBefore_CommonValidator(IDbContext dbContext, SubcontractMaterialBillIndex_SaveDto input)
        {
            base.SaveBefore_CommonValidator(dbContext, input);
            CheckVirtualStock(dbContext, input);
        }

        /// <summary>
        /// Normalises the incoming DTO before it is mapped to an entity. It fills the header
        /// warehouse, builds the summary, copies DealBID into BID, fills the maker name for new
        /// bills and recomputes the three totals from the detail rows.
        /// </summary>
        protected override void PrepareData(SubcontractMaterialBillIndex_SaveDto obj)
        {
            // With no out-warehouse on the header, the first detail row's warehouse becomes the
            // bill's warehouse.
            if (obj.KOutID <= 0 && obj.Details != null && obj.Details.Any())
            {
                // Details has just been checked with Any(), so rec is never null at this point.
                var rec = obj.Details.FirstOrDefault();
                obj.KOutID = rec.KID;
                obj.KOutFullName = rec.KFullName;
            }
            // AutoCreateComment returns a caller's non-empty comment unchanged, so this assignment
            // only alters bills that arrive with no comment.
            obj.Comment = AutoCreateComment(obj);  //设置摘要
            // BID is always overwritten by DealBID, so any BID sent by the caller is discarded.
            obj.BID = obj.DealBID;
            // Order matters: the summary is built before the totals are recomputed, and it reads
            // only names and the task code.
            DealChecke(obj);
            // DealQtyAndMoney loops over Details without a null guard, so a DTO reaching this line
            // must carry a Details list, even if it is an empty one.
            DealQtyAndMoney(obj);

        }

        /// <summary>
        /// Pre-save stock check. It builds one VirtualStockEntity per detail row and passes the
        /// list to CommonDomainValidator with the session user, plus the provider's own
        /// BillNumberID and BillType members rather than those on the DTO.
        /// </summary>
        private void CheckVirtualStock(IDbContext dbContext, SubcontractMaterialBillIndex_SaveDto indexDto)
        {
            var domainValidator = new CommonDomainValidator(dbContext);
            var det = indexDto.Details;

            // The bill type is matched as a string against a comma list. For example, with
            // VirtualStockBillType "5,7" and bill type 7, "7" is found. Split does not trim
            // entries, so an entry such as " 7" with a leading space would not match.
            if (userConfig.IsVirtualStock && userConfig.VirtualStockBillType.Split(',').Contains(((int)indexDto.BillType).ToString()))
            {
                // Draft is negated and turned into 0 or 1, so a posted bill is looked up as "1"
                // and a draft as "0". The check runs only when that state is listed in
                // DraftPosting, the bill has details, and the caller has not set SkipVirtualStock.
                if (userConfig.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(indexDto.Draft)).ToString()) && det != null && det.Count > 0 && !indexDto.SkipVirtualStock)
                {
                    var virtualStocks = new List<VirtualStockEntity>();
                    foreach (var deta in det)
                    {
                        // Null or empty dates and goods numbers are sent as empty strings. Unit is
                        // 0 when MUID equals UID and 1 otherwise, and cost price and order ID are
                        // fixed at -1 for every row.
                        virtualStocks.Add(new VirtualStockEntity()
                        {
                            KID = deta.KID,
                            PID = deta.PID,
                            ProduceDate = string.IsNullOrEmpty(deta.ProduceDate) ? "" : deta.ProduceDate,
                            ValidDate = string.IsNullOrEmpty(deta.ValidDate) ? "" : deta.ValidDate,
                            ItemID = deta.ItemID,
                            GoodsNumber = string.IsNullOrEmpty(deta.GoodsNumber) ? "" : deta.GoodsNumber,
                            CargoID = deta.CargoID,
                            Qty = deta.Qty,
                            Unit = deta.MUID == deta.UID ? 0 : 1,
                            CostPrice = -1,
                            OrderId = -1
                        });
                    }
                    domainValidator.CheckVirtualStock(session.UserId, BillNumberID, BillType.ToInt(), virtualStocks);
                }
            }
        }

        /// <summary>
        /// Runs from SaveCore after the custom columns, attachments and seed have been written, so
        /// the validator sees the bill as stored in the current transaction.
        /// </summary>
        private void ValidateVirtualStockAfterSave(IDbContext dbContext, SubcontractMaterialBillIndex_SaveDto indexDto)
        {
            var domainValidator = new CommonDomainValidator(dbContext);
            // Same conditions and row build as CheckVirtualStock, but it runs after the rows are
            // written and checks the saved bill number.
            if (UserConfigSetting.isVirtualStock && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)indexDto.BillType).ToString()))
            {
                if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(indexDto.Draft)).ToString()) && indexDto.Details != null && indexDto.Details.Count > 0 && !indexDto.SkipVirtualStock)
                {
                    var virtualStocks = new List<VirtualStockEntity>();
                    foreach (var deta in indexDto.Details)
                    {
                        virtualStocks.Add(new VirtualStockEntity()
                        {
                            KID = deta.KID,
                            PID = deta.PID,
                            ProduceDate = string.IsNullOrEmpty(deta.ProduceDate) ? "" : deta.ProduceDate,
                            ValidDate = string.IsNullOrEmpty(deta.ValidDate) ? "" : deta.ValidDate,
                            ItemID = deta.ItemID,
                            GoodsNumber = string.IsNullOrEmpty(deta.GoodsNumber) ? "" : deta.GoodsNumber,
                            CargoID = deta.CargoID,
                            Qty = deta.Qty,
                            Unit = deta.MUID == deta.UID ? 0 : 1,
                            CostPrice = -1,
                            OrderId = -1
                        });
                    }
                    // Unlike the pre-save call, this call passes no user ID, and it takes the bill
                    // number and type from the DTO instead of from the provider's members.
                    domainValidator.CheckVirtualStockAfterSave(indexDto.BillNumberID,(int)indexDto.BillType, virtualStocks);
                }
            }
        }
        #region 特殊处理
        /// <summary>
        /// Sets the maker name for new bills only, meaning a BillNumberID of 0 or less. A bill
        /// already saved keeps whatever MakerName the DTO carries.
        /// </summary>
        private void DealChecke(SubcontractMaterialBillIndex_SaveDto input)
        {
            if (input.BillNumberID <= 0)
            {
                string makerName = string.Empty;
                //处理经领
                billAppUtils.FetchCheckeId(input.Maker, ref makerName);
                // FetchCheckeId hands the name back through the ref argument. makerName starts
                // empty, so MakerName stays an empty string unless the call sets it.
                input.MakerName = makerName;
            }
        }

        //添加摘要
        private string AutoCreateComment(SubcontractMaterialBillIndex_SaveDto dto)
        {
            string comment = dto.Comment;
            // Null grids become empty lists, so the method can safely read counts and first rows
            // even when the client sent no products or details.
            var prdds = dto.Products ?? new List<SubcontractMaterialBill_Product_SaveDto>();
            var geiFs = dto.Details ?? new List<SubcontractMaterialBill_Material_SaveDto>();
            string fullName = "";
            string kFullName = "";
            string taskbillcode = "";

            // The summary uses the task bill code of the product row with the lowest __RowIndex
            // that has one.
            var maxPprroww = prdds.Where(item => !string.IsNullOrEmpty(item.TaskBillCode)).OrderBy(m => m.__RowIndex).FirstOrDefault();
            if (maxPprroww != null)
                taskbillcode = maxPprroww.TaskBillCode;

            // Only the first material row supplies the material name and warehouse name. With no
            // details both stay empty, and the summary then shows empty brackets.
            if (geiFs.Count > 0)
            {
                fullName = geiFs[0].FullName;
                kFullName = geiFs[0].KFullName;
            }

            // Precedence: a user comment is kept as given. If there is none, a task code gives the
            // task wording. Otherwise AutoCreateresume gives the warehouse wording, and if it is
            // off the result is an empty string.
            if (string.IsNullOrEmpty(comment) && taskbillcode != "")
            {
                // For example, task code T1, first material M and handler name H give the task
                // wording filled with T1, M and H. A user comment never reaches this line, because
                // the check requires comment to be empty.
                return string.Format("【{0}】进行发料【{1}】操作：{2}", taskbillcode, fullName, dto.EFullName);
            }
            // Reached only when there is no comment and no task code, since the branch above has
            // already returned. The wording uses the first detail's warehouse name, not the header
            // KOutFullName.
            if (string.IsNullOrEmpty(comment) && userConfig.AutoCreateresume)
            {
                return string.Format("从【{0}】发出物料【{1}】等：{2}", kFullName, fullName, dto.EFullName);
            }
            if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }

        /// <summary>
        /// 处理数量和金额
        /// </summary>
        /// <param name="input"></param>
        private void DealQtyAndMoney(SubcontractMaterialBillIndex_SaveDto input)
        {
            // The totals are zeroed first so that a re-save recomputes them from the current rows
            // and does not add onto values the client sent.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            // Requires Details to be non-null. An empty list leaves all three totals at 0.
            foreach (var item in input.Details)
            {
                // Each quantity is rounded by ToQty before it is added, so TotalQty equals the sum
                // of the stored row quantities.
                item.Qty = Convert.ToDecimal(item.Qty).ToQty();
                input.TotalQty = input.TotalQty + Convert.ToDecimal(item.Qty);
                // Worked example: rows with quantities 1.5 and 2 and cost totals 10 and 5 give
                // TotalQty 3.5, TotalMoney 15 and NTotalMoney 15, assuming ToQty leaves those
                // quantities unchanged.
                input.TotalMoney = input.TotalMoney + Convert.ToDecimal(item.CostTotal);
                // NTotalMoney is filled from the same cost total as TotalMoney.
                input.NTotalMoney = input.NTotalMoney + Convert.ToDecimal(item.CostTotal);
            }
        }
        #endregion

        /// <summary>
        /// Builds a fresh mapper configuration on each call. The user-define index and detail
        /// lists, and both grids, map by matching member names apart from the ShowOrder rule.
        /// AutoGenerateMaterBill and AllModifyAutoGenerateMaterBill call this too.
        /// </summary>
        protected override SubcontractMaterialBillIndex_Entity ToEntity(
          SubcontractMaterialBillIndex_SaveDto dto)
        {
            // ShowOrder on both grids is taken from __RowIndex, so the stored order follows the
            // order the client sent.
            return dto.MapTo<SubcontractMaterialBillIndex_Entity>(new MapperconfigExpression(cfg =>
            {
                cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                cfg.CreateMap<SubcontractMaterialBill_Material_SaveDto, SubcontractMaterialBill_Material_Entity>()
                .ForMember(dest => dest.ShowOrder, opt => { opt.MapFrom(src => src.__RowIndex); });
                cfg.CreateMap<SubcontractMaterialBill_Product_SaveDto, SubcontractMaterialBill_Product_Entity>()
                .ForMember(dest => dest.ShowOrder, opt => { opt.MapFrom(src => src.__RowIndex); });
            }));
        }

        /// <summary>
        /// Reads the stored audit status and writes it into IfAudit on both the input and the
        /// entity, after resetting passed or rejected bills to original draft. It returns an OK
        /// result or an error result, and never throws.
        /// </summary>
        protected override BillHandleResult AuditValidation(SubcontractMaterialBillIndex_SaveDto input, DomainEntityContext<SubcontractMaterialBillIndex_Entity> doMainContext)
        {
            var auditStatus = IfAuditStatus.OriginalDraft;
            // The auditing provider is resolved from the container on each call, not injected, so
            // every call gets whatever the container supplies.
            var auditProvider = IocInstance.Resolve<IBillAuditingProvider>();

            // The lookup is keyed by the input's bill number and type, so for a bill not yet saved
            // the result depends on what the provider returns for that number.
            auditStatus = auditProvider.QueryBillStatus(doMainContext.dbContext, new QueryBillStatusDto() { BillnumberID = input.BillNumberID, BillType = input.BillType });
            input.IfAudit = (int)auditStatus;
            // A bill that was already passed or rejected goes back to draft, so saving it again
            // runs the approval flow again.
            if (auditStatus == IfAuditStatus.AuditedPass || auditStatus == IfAuditStatus.TurnDown)
            {
                input.IfAudit = (int)IfAuditStatus.OriginalDraft;
            }

            // The entity is given the same value as the input, so the row written by SaveCore
            // carries the reset status and not the one read from storage.
            doMainContext.Entity.IfAudit = input.IfAudit;
            // Bills still in auditing or review cannot be saved; this returns an error result
            // instead of throwing.
            if (auditStatus == IfAuditStatus.Auditing || auditStatus == IfAuditStatus.Auditing)
            {
                // The message embeds the input's bill code. BillNumberid is the input's number, so
                // the caller can tell which bill was blocked.
                return new BillHandleResult()
                {
                    BillNumberid = input.BillNumberID,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据目前正在审核，不允许此操作！"
                };
            }
            return new BillHandleResult()
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk
            };
        }

        /// <summary>
        /// Builds the audit request from the bill and calls Verify. An error throws, a started flow
        /// commits and returns an audit-confirm result, and any other outcome marks the bill as
        /// passed. Bills flagged NoNeedAudit skip all of this and get an OK result.
        /// </summary>
        protected override BillHandleResult SubmitAudit(SubcontractMaterialBillIndex_SaveDto input, DomainEntityContext<SubcontractMaterialBillIndex_Entity> doMainContext)
        {
            var auditProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // Bills that need no audit skip verification and keep their status.
            if (input.IfAudit != (int)IfAuditStatus.NoNeedAudit)
            {
                var mapper = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    // MaterialTotalQty is the sum of detail quantities; for example, rows of 2 and
                    // 3 give 5. The other header fields map by matching names.
                    configExpression.CreateMap<SubcontractMaterialBillIndex_SaveDto, AuditingReasonParams>()
                    .ForMember(a => a.MaterialTotalQty, opt => opt.MapFrom(src => src.Details.Sum(c => c.Qty)));

                    configExpression.CreateMap<SubcontractMaterialBill_Material_SaveDto, AuditingReasonDetailsParams>();
                }).CreateMapper();

                var auditSource = mapper.Map<AuditingReasonParams>(input);

                // Product rows go into Details and carry only name and row index. Material rows go
                // into SourceDetails and also carry their task bill number, type and ID as the
                // source bill.
                var details = new List<AuditingReasonDetailsParams>();

                // Products and Details must both be non-null here, because both loops read them
                // without a guard.
                foreach (var item in input.Products)
                {
                    var dettr = new AuditingReasonDetailsParams();
                    dettr.Fullname = item.FullName;
                    dettr.__RowIndex = item.__RowIndex;
                    details.Add(dettr);
                }

                var SourceDetails = new List<AuditingReasonDetailsParams>();

                foreach (var item in input.Details)
                {
                    var dettr = new AuditingReasonDetailsParams();
                    dettr.Fullname = item.FullName;
                    dettr.FromBillNumberId = item.TaskBillNumberID;
                    dettr.FromBillType = item.TaskBillType;
                    dettr.FromBillId = item.TaskBillID;
                    dettr.__RowIndex = item.__RowIndex;
                    SourceDetails.Add(dettr);
                };
                auditSource.Details = details;
                auditSource.SourceDetails = SourceDetails;
                // The user-define index and detail come from the mapped entity and not from the
                // DTO, so Verify sees the values ToEntity produced.
                auditSource.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                auditSource.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                var result = auditProvider.Verify(auditSource);
                // An error aborts the save by throwing. The exception carries Verify's message and
                // the entity's bill number.
                if (result.Result(AuditingResult.Error))
                {
                    throw new BillHandleResultException(new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Message = result.Msg,
                        Type = MsgType.WithError
                    });
                }
                // When a flow starts, the save is committed here and an Audit-type result is
                // returned carrying the flow data. The bill does not get marked passed.
                if (result.Result(AuditingResult.WithAuditConfirm))
                {
                    // The commit happens here, so the saved rows persist even though the caller
                    // gets an audit-confirm result rather than OK. IfAudit stays as
                    // AuditValidation set it.
                    doMainContext.dbContext.Commit();
                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = result.Msg,
                        Message = $"编号为：{doMainContext.Entity.BillCode}的单据保存成功！"
                    };
                };
                // Verify neither failed nor started a flow, so the bill is marked passed.
                var updateDto = new BillAuditUpdateDto()
                {
                    BillnumberID = doMainContext.Entity.BillNumberID,
                    BillType = (BillType)doMainContext.Entity.BillType,
                    UpdateStatus = IfAuditStatus.AuditedPass
                };
                // Uses the same dbContext as the save, so the status change is written in the same
                // unit of work as the bill rows.
                auditProvider.UpdateBillIfAudit(doMainContext.dbContext, updateDto);
            }
            // Reached both for bills that need no audit and for bills just marked passed. The bill
            // number comes from the input and not the entity.
            return new BillHandleResult()
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk
            };
        }

        /// <summary>
        /// Runs the domain save and then, against the bill number that save returned, stores custom
        /// columns, attachments, the code seed and the post-save stock check. The automatic
        /// generators call it directly as well.
        /// </summary>
        protected override BillHandleResult SaveCore(SubcontractMaterialBillIndex_SaveDto input, DomainEntityContext<SubcontractMaterialBillIndex_Entity> doMainContext)
        {
            var dbContext = doMainContext.dbContext;
            var result = domainService.Save(doMainContext);
            // A failed domain save returns before any custom columns, attachments or code seed are
            // written.
            if (result.State != BillHandleState.Success || result.Type != MsgType.WithOk)
                return result;
            #region 数据链存储

            #region 保存自定义列
            // result.BillNumberid is used throughout because the domain save produces the number.
            // A new bill's input carries 0 or less here, as DealChecke's test shows.
            billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid,
                doMainContext.Entity.BillType,
                doMainContext.Entity.UserDefineIndex,
                doMainContext.Entity.UserDefineDetail,
                dbContext);

            #endregion

            #region 保存附件
            var attachEntiy = new SaveAnnexEntity();
            attachEntiy.BillType = input.BillType.ToInt();
            attachEntiy.BillNumberID = result.BillNumberid;
            // The attachment IDs are passed exactly as the client sent them in FileIDList; nothing
            // filters or reorders them here.
            attachEntiy.Annexids = input.FileIDList;
            var attDoaminContext = new DomainEntityContext<SaveAnnexEntity>(dbContext);
            attDoaminContext.Entity = attachEntiy;
            billAppUtils.AttachFiles.SaveAnnex(attDoaminContext);
            #endregion

            #region 保存单据编号种子
            // The code seed is saved only when BillCodeCreateTime is 0 or 2.
            if (Array.IndexOf(new[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
            {
                // For example, with BillCodeCreateTime set to 1 the seed is not written by this
                // save at all.
                var domainContext = new SaveSeedEntity(dbContext);
                domainContext.BillCode = input.BillCode;
                domainContext.BillDate = input.BillDate;
                domainContext.BillNumberID = result.BillNumberid;
                domainContext.BillType = input.BillType;
                billAppUtils.BillCodeManager.SaveSeed(domainContext);
            }
            // Runs after the rows are written so the stock check sees the saved bill.
            ValidateVirtualStockAfterSave(dbContext, input);
            #endregion
            #endregion
            // Returns the domain save's result unchanged, so callers read the new bill number from
            // BillNumberid.
            return result;
        }

        /// <summary>
        /// Posts a bill that is already saved, inside the caller's dbContext. Every step works from
        /// the header reloaded from the database, and any validator that throws stops the post
        /// before the stock and serial work.
        /// </summary>
        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {
            // The index is reloaded by bill type and number, so posting uses stored data rather
            // than a client DTO.
            var subcontractMaterIndex = indexPassValidator.Query<SubcontractMaterialBillIndex_Entity>
                (new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID)));
            // Copied onto the reloaded index so that the modify check below, and the serial path,
            // know whether this post is part of an edit.
            subcontractMaterIndex.IsAllModify = entity.IsAllModify;
            var commonValidator = new CommonDomainValidator(dbContext);
            // Rejects the post if the bill's date or store makes it unmodifiable, before any
            // posting work starts.
            commonValidator.BeforeModifySaveIndexValidate(subcontractMaterIndex.BillDate.LongDateFormatCN(), (BillType)subcontractMaterIndex.BillType,
                subcontractMaterIndex.SID, false, -999, subcontractMaterIndex.BillNumberID, subcontractMaterIndex.IsAllModify);
            // 1.基本检查：检查单据存在，单据日期是否过帐期
            var commonDto = subcontractMaterIndex.MapTo<CheckBillDateEntity>();

            indexPassValidator.CheckBillDate(dbContext, commonDto);

            // 2.检查单据审核状态
            indexPassValidator.Pass_CheckAuditState(subcontractMaterIndex.IfAudit);
            // 3.过帐前执行领料接口
            domainService.Post_Before_CheckSubcontract(dbContext, entity);

            //4.更新草稿
            subcontractPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = "Bill_SubcontractIndex",
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = "Bill_SubcontractMaterialBill",
                ProductTableName = "Bill_SubcontractMaterialBill_Product"
            });
            subcontractPass.Pass_UpdateSubcontractTaskBill(dbContext, entity);
            // 5. 更新虚仓账
            var goodsStockProvider = configuration.CreateProvider<IGoodsStockManager, Subcontract_MaterialBill_GoodsStockManager>(dbContext);
            goodsStockProvider.Entity = subcontractMaterIndex.MapTo<GoodsStockEntity>();
            goodsStockProvider.Execute();
            // Serials post last, after draft, task-bill and stock updates, using the same reloaded
            // header.
            Post_Serial_SubcontractMaterial(dbContext, entity, subcontractMaterIndex);
            // The success message embeds the stored bill code, not a client value.
            return new BillHandleResult()
            {
                BillNumberid = subcontractMaterIndex.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", subcontractMaterIndex.BillCode)
            };
        }

        /// <summary>
        /// Builds the serial post entity from the reloaded header. KID is the header's
        /// out-warehouse, and the poster and post time come from the pass entity.
        /// </summary>
        private void Post_Serial_SubcontractMaterial(IDbContext db, PassBillIndexEntity entity, SubcontractMaterialBillIndex_Entity indexEntity)
        {
            var postEntity = new SubcontractSerialPostEntity();
            postEntity.BillDate = indexEntity.BillDate;
            postEntity.BillNumberID = indexEntity.BillNumberID;
            postEntity.BillType = indexEntity.BillType;
            postEntity.KID = indexEntity.KOutID;
            postEntity.Poster = entity.Poster;
            postEntity.PostTime = entity.PostTime;
            postEntity.SID = indexEntity.SID;
            postEntity.DealBID = indexEntity.DealBID;
            // Edits of a posted bill take a separate serial path, driven by IsAllModify on the
            // pass entity.
            if (entity.IsAllModify)
                subcontractPass.Post_AllModify_Serial_SubcontractMaterial(db, postEntity);
            else
                subcontractPass.Post_Serial_SubcontractMaterial(db, postEntity);
        }

        /// <summary>
        /// Tables holding this bill's draft rows: the shared header table, the product grid and the
        /// material grid.
        /// </summary>
        protected override IList<string> BillDraftTable() => new List<string>()
        {
            "Bill_SubcontractIndex",
            "Bill_SubcontractMaterialBill_Product",
            "Bill_SubcontractMaterialBill"
        };

        /// <summary>
        ///自动生成发料单    
        /// </summary>
        /// <param name="db"></param>
        /// <param name="input"></param>
        public void AutoGenerateMaterBill(IDbContext db, PassBillIndexEntity input)
        {
            // Builds an issue bill from the acceptance bill given by input, then saves it with
            // SaveCore and posts it with PassCore on the same db. Because SaveCore is called
            // directly, PrepareData, the save validators and the audit hooks of this class are not
            // invoked on this path.
            var recDto = LoadSelfMadeReceiveBill(db, input);
            var input2 = AssembleAutoGenerateMaterBill(recDto, db, input);
            // Null means no type 1 product rows were found on the acceptance bill, so nothing is
            // saved, posted or logged.
            if (input2 == null) return;
            //对发料单数据进行过账操作
            var entity = new DomainEntityContext<SubcontractMaterialBillIndex_Entity>(db);
            entity.Entity = ToEntity(input2);
            var sveOut = this.SaveCore(input2, entity);
            // A failed save throws with the domain message, which stops the post and the operation
            // log below.
            if (sveOut.State != BillHandleState.Success || sveOut.Type != MsgType.WithOk)
            {
                throw new PromptException(-1, "保存发料单出错！" + sveOut.Message);
            }
            // Posts the bill just saved, using the number the save returned and this bill type.
            PassBillIndexEntity inData2 = new PassBillIndexEntity(BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE.ToInt(), sveOut.BillNumberid);
            inData2.Poster = session.UserId;
            inData2.PostTime = DateTime.Now;
            // SID comes from the input's values and defaults to 0.
            inData2.SID = input.GetIntValue("SID") ?? 0;
            // PassCore reloads the saved header through the same db, so it sees the rows SaveCore
            // has just written.
            sveOut = this.PassCore(db, inData2);
            if (sveOut == null || sveOut.Type != MsgType.WithOk)
            {
                throw new PromptException(-1, "发料单过账出错！" + sveOut.Message);
            }

            //记录操作批次
            BillOperationLogHandler.RecordBillOperationLog(entity.Entity.BillNumberID, entity.Entity.BillType, "dbo.Bill_SubcontractIndex", false,
                BillOperationType.Add, db);


        }

        /// <summary>
        /// 发料单整单修改方法自动生成发料单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="input"></param>
        public void AllModifyAutoGenerateMaterBill(IDbContext db, PassBillIndexEntity input)
        {
            // Re-syncs the generated issue bill when its acceptance bill is edited. If a generated
            // bill exists, it reuses that bill's number, code and row IDs, saves through the edit
            // steps and posts again. If none exists, nothing happens.
            var recDto = LoadSelfMadeReceiveBill(db, input);
            var input2 = AssembleAutoGenerateMaterBill(recDto, db, input);
            if (input2 == null) return;
            //对发料单数据进行过账操作
            var selfmadeInfo = db.QueryFirstOrDefault("select billnumberid,billtype,billcode from Bill_SubcontractIndex where Frombillnumberid=@billnumberid and FromBillType=@Billtype AND importtype=-609",
                new { billnumberid = input.BillNumberID, Billtype = input.BillType }, db.Transaction);//检查是否已经生成发料单
            // The lookup finds the earlier bill by FromBillNumberID, FromBillType and ImportType
            // -609, which are the values AssembleAutoGenerateMaterBill stamps on it.
            if (selfmadeInfo != null)
            {
                // The stored number, type and code replace the ones just assembled, so the edit
                // overwrites the existing bill instead of creating a new one.
                input2.BillNumberID = selfmadeInfo.billnumberid;
                input2.BillType = (BillType)selfmadeInfo.billtype;
                input2.BillCode = selfmadeInfo.billcode;
                input2.IsAllModify = true;
                // Each product and material row is pointed at the stored bill's number and type,
                // so the rows are written under the existing bill.
                input2.Products.ForEach(m =>
                {
                    m.BillNumberID = selfmadeInfo.billnumberid;
                    m.BillType = selfmadeInfo.billtype;
                });
                input2.Details.ForEach(m =>
                {
                    m.BillNumberID = selfmadeInfo.billnumberid;
                    m.BillType = selfmadeInfo.billtype;
                });

                var objectMapper = IocInstance.Resolve<IGalbeniaObjectMapper>();
                // AllModifyInput holds the stored bill converted to a save DTO. The row matching
                // below reads it as the state before the edit.
                input2.AllModifyInput = objectMapper.Map<SubcontractMaterialBillIndex_SaveDto>(LoadSubcontractMaterialBill(db, new LoadBillInputDto()
                {
                    BillNumberID = selfmadeInfo.billnumberid,
                    BillType = (BillType)selfmadeInfo.billtype
                }));
                // Row IDs are reused from the stored bill by matching relative row, goods and show
                // order, plus warehouse on details. Unmatched rows get ID 0.
                input2.Products.ForEach(a =>
                {
                    // For example, a new product row with the same RelativeProductRowID, PID and
                    // ShowOrder as stored row 15 takes ID 15. If ShowOrder shifted, no match is
                    // found and the row is treated as new.
                    var source = (input2.AllModifyInput as SubcontractMaterialBillIndex_SaveDto).Products.FirstOrDefault(b => b.RelativeProductRowID == a.RelativeProductRowID
                      && b.PID == a.PID && b.ShowOrder == a.ShowOrder);
                    a.ID = source == null ? 0 : source.ID;
                }
                 );
                input2.Details.ForEach(a =>
                {
                    var source = (input2.AllModifyInput as SubcontractMaterialBillIndex_SaveDto).Details.FirstOrDefault(b => b.RelativeProductRowID == a.RelativeProductRowID
                      && b.KID == a.KID && b.PID == a.PID && b.ShowOrder == a.ShowOrder);
                    a.ID = source == null ? 0 : source.ID;
                }
                 );
                var entity = new DomainEntityContext<SubcontractMaterialBillIndex_Entity>(db);
                // The entity is mapped after the IDs are matched, so it carries the reused row
                // IDs.
                entity.Entity = ToEntity(input2);
                #region 整单修改
                // Edit order: the core edit step runs, the bill is set to non-draft, then it is
                // saved. After that the pre-pass step runs and the bill is posted. Post times are
                // restored last.
                AllModifyCoreModifySaveBefore(input2, entity);

                this.AllModifySaveBefore(entity);
                #endregion
                // The save runs after the entity has been marked non-draft, so the rows are
                // written straight into their posted state.
                var sveOut = this.SaveCore(input2, entity);
                if (sveOut.State != BillHandleState.Success || sveOut.Type != MsgType.WithOk)
                {
                    throw new PromptException(-1, "保存发料单出错！" + sveOut.Message);
                }
                #region 整单修改
                AllModifyCoreModifyPassBefore(input2, entity);
                #endregion
                PassBillIndexEntity inData2 = new PassBillIndexEntity(BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE.ToInt(), sveOut.BillNumberid);
                inData2.Poster = session.UserId;
                inData2.PostTime = DateTime.Now;
                // As in AutoGenerateMaterBill, a missing SID falls back to 0.
                inData2.SID = input.GetIntValue("SID") ?? 0;
                // Passes the caller's edit flag through, which picks the serial posting path in
                // Post_Serial_SubcontractMaterial.
                inData2.IsAllModify = input.IsAllModify;
                sveOut = this.PassCore(db, inData2);
                if (sveOut == null || sveOut.Type != MsgType.WithOk)
                {
                    throw new PromptException(-1, "发料单过账出错！" + sveOut.Message);
                }
                // The post-time restore and PassCore_After run only after PassCore has returned
                // OK; any earlier failure throws before them.
                AllModifyCommit_Before(db);
                PassCore_After(db, inData2);
            }

        }
        /// <summary>
        /// 组装自动生成的发料单
        /// </summary>
        /// <param name="rec">委外完工验收单信息</param>
        /// <param name="db"></param>
        /// <param name="input">完工验收单的单号和单据类型</param>
        /// <returns></returns>
        private SubcontractMaterialBillIndex_SaveDto AssembleAutoGenerateMaterBill(SubcontractReceiveBillIndex_LoadBillDto rec,
            IDbContext db, PassBillIndexEntity input)
        {
            // Header fields are copied from the acceptance bill, but the code is freshly drawn,
            // the business type is mapped to the issue bill's type and the comment names the
            // source bill. If no matching business type exists, GetBusinessType throws before any
            // rows are built.
            var result = new SubcontractMaterialBillIndex_SaveDto
            {
                CreateDate = rec.CreateDate,
                BillDate = rec.BillDate,
                BillCode = GetBillCode(db, BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE, rec),//单据编号
                SID = rec.SID,
                SFullName = rec.SFullName,
                KOutID = rec.KOutID,
                KOutFullName = rec.KOutFullName,
                DealBID = rec.DealBid,
                DealBName = rec.DealBname,
                BID = rec.Bid,
                NTotalMoney = rec.NTotalMoney,
                EID = rec.EID,
                EFullName = rec.EFullName,
                DID = rec.DID,
                DFullName = rec.DFullName,
                OtherInOutType = GetBusinessType(db, rec.OtherInOutType, BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE),
                Explain = "",
                Comment = $"由委外完工验收单{rec.BillCode}自动生成发料单",
                Maker = rec.Maker,
                MakerName = rec.MakerName,
                ImportType = -609,
                BillType = BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE,
                FromBillNumberID = input.BillNumberID,
                FromBillType = input.BillType,
                UserDefineIndex = rec.UserDefineIndex,
                UserDefineDetail = rec.UserDefineDetail,
                IfGetLastMatr = rec.IfGetLastMatr,
                Products = new List<SubcontractMaterialBill_Product_SaveDto>(),
                Details = new List<SubcontractMaterialBill_Material_SaveDto>()
            };
            // One counter feeds both ShowOrder and __RowIndex. For example, products of types 1, 0
            // and 1 become rows 0 and 1.
            int i = 0;
            foreach (var prod in rec.products)
            {
                // Product rows of type 0 are skipped. Only type 1 rows are issued, and materials
                // are kept only when they belong to a type 1 product.
                if (prod.Producttype == 0)
                    continue;
                SubcontractMaterialBill_Product_SaveDto rec_prod = new SubcontractMaterialBill_Product_SaveDto()
                {
                    BillType = 802,
                    FloatQty = prod.floatqty,
                    FloatUID = prod.FloatUid,
                    SubcontractType = prod.SubcontractType,
                    FloatUnitRate = prod.FloatUnitRate,
                    FullName = prod.FullName,
                    GoodsNumber = prod.GoodsNumber,
                    ItemID = prod.ItemID,
                    ItemName = prod.ItemName,
                    PID = prod.PID,
                    ProduceDate = prod.ProduceDate,
                    Qty = prod.Qty,
                    RelativeProductRowID = prod.RelativeProductRowID,
                    Remarks = prod.Remarks,
                    SID = prod.SID,
                    UID = prod.Uid,
                    UserCode = prod.UserCode,
                    ValidDate = prod.ValidDate,
                    ShowOrder = i,
                    TaskBillType = prod.TaskBillType,
                    TaskBillCode = prod.TaskBillCode,
                    TaskBillID = prod.TaskBillID,
                    TaskBillNumberID = prod.TaskBillNumberID,
                    FloatUnitMsg = "",
                    __RowIndex = i++
                };
                result.Products.Add(rec_prod);
            }
            // Material rows number from 0 on their own.
            i = 0;
            foreach (var detail in rec.details)
            {
                // A material is kept when any type 1 product shares its RelativeProductRowID. A
                // material tied only to a type 0 product is dropped.
                if (rec.products.FirstOrDefault(t => t.Producttype == 1 && t.RelativeProductRowID == detail.RelativeProductRowID) == null)
                    continue;
                // Every material takes the header's out-warehouse and the acceptance bill's cargo,
                // not values from its own row. BillType on each row is set to 802, while the
                // header uses SUBCONTRACT_MATERIALBILL_VCHTYPE.
                SubcontractMaterialBill_Material_SaveDto rec_item = new SubcontractMaterialBill_Material_SaveDto
                {
                    BillType = 802,
                    CostingMethod = detail.CostingMethod,
                    CostPrice = detail.CostPrice,
                    CostTotal = detail.CostTotal,
                    FloatQty = detail.FloatQty,
                    FloatUID = detail.FloatUID,
                    FloatUnitRate = detail.FloatUnitRate,
                    FullName = detail.FullName,
                    GoodsNumber = detail.GoodsNumber,
                    SubcontractType = detail.SubcontractType,
                    InOrOut = 1,
                    TaskBillType = (int)detail.TaskBillType,
                    TaskBillCode = detail.TaskBillCode,
                    TaskBillID = detail.TaskBillID,
                    TaskBillNumberID = detail.TaskBillNumberID,
                    ValidDate = detail.ValidDate,
                    UserCode = detail.UserCode,
                    UID = detail.UID,
                    SID = detail.SID,
                    Serial = detail.Serial,
                    ShowOrder = i,
                    Remarks = detail.Remarks,
                    Remarks1 = detail.Remarks1,
                    Remarks2 = detail.Remarks2,
                    RelativeProductRowID = detail.RelativeProductRowID,
                    Qty = detail.Qty,
                    ProduceDate = detail.ProduceDate,
                    PID = detail.PID,
                    MUID = detail.MUID,
                    MUnitRate = detail.MUnitRate,
                    MQty = detail.MQty,
                    KID = result.KOutID,
                    KFullName = result.KOutFullName,
                    ItemID = detail.ItemID,
                    IsBaseUnitID = detail.IsBaseUnitID,
                    ItemTypeid = detail.ItemTypeid,
                    ItemName = detail.ItemName,
                    IsIni = detail.IsIni,
                    FloatUnitMsg = "",
                    MUnitMsg = "",
                    CargoID = rec.CargoID,
                    CargoFullName = rec.CargoFullName,
                    __RowIndex = i++
                };
                result.Details.Add(rec_item);
            }
            // A null result tells both callers to do nothing.
            if (!result.Products.Any())
                return null;
            // The totals are plain sums of the copied rows, without the ToQty rounding that
            // DealQtyAndMoney applies. NTotalMoney comes from the acceptance bill's header.
            result.TotalQty = result.Details.Sum(a => a.Qty);
            result.TotalMoney = result.Details.Sum(a => a.CostTotal);
            return result;
        }

        /// <summary>
        /// Loads the acceptance bill with its materials and products and sets their serial columns.
        /// It expects the header query to return a row.
        /// </summary>
        private SubcontractReceiveBillIndex_LoadBillDto LoadSelfMadeReceiveBill(IDbContext db, PassBillIndexEntity input)
        {
            // The header, materials and products are read through three stored procedures, all on
            // the caller's transaction. FirstOrDefault gives null if the header is missing.
            var result = db.Query<SubcontractReceiveBillIndex_LoadBillDto>("[Web_SubcontractIndexQuery_Receive]",
                new
                {
                    BillNumberID = input.BillNumberID,
                    BillType = input.BillType
                },
                 db.Transaction, commandType: CommandType.StoredProcedure).FirstOrDefault();
            // 9999 and negative values are treated as no alert day.
            result.AlertDay = result.AlertDay == 9999 || result.AlertDay < 0 ? null : result.AlertDay;
            result.details = db.Query<SubcontractReceiveBill_Material_LoadBillDto>("[Web_SubcontractReceiveDetailsQuery]",
                new
                {
                    BillNumberID = input.BillNumberID,
                    BillType = input.BillType
                },
                 db.Transaction, commandType: CommandType.StoredProcedure).ToList();
            result.products = db.Query<SubcontractReceiveBill_Product_LoadBillDto>("[Web_SubcontractReceiveProductsQuery]",
                new
                {
                    BillNumberID = input.BillNumberID,
                    BillType = input.BillType
                },
                 db.Transaction, commandType: CommandType.StoredProcedure).ToList();
            #region 序列号设值
            // The serial columns are fetched once for the acceptance bill and then applied to each
            // row.
            var serPro = new SerialProvider();
            var serialList = serPro.GetSerialColumns(new SerialProvider_InParams()
            {
                BillNumberId = input.BillNumberID.ToString(),
                billtype = input.BillType.ToBillType()
            }, db);
            result.details.ForEach(item =>
            {
                // Materials are marked 1 and products 0, and each is passed to SetSerialColumns
                // with that same flag.
                item.InOrOut = 1;
                serPro.SetSerialColumns(serialList, item, 1);
            });
            result.products.ForEach(item =>
            {
                item.InOrOut = 0;
                serPro.SetSerialColumns(serialList, item, 0);
            });
            #endregion
            return result;
        }

        /// <summary>
        /// Loads a stored issue bill in load shape so it can be mapped into AllModifyInput.
        /// </summary>
        private TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.LoadBill.SubcontractMaterialBillIndex_LoadBillDto LoadSubcontractMaterialBill(IDbContext db,LoadBillInputDto input)
        {
            // Loads the stored issue bill's header, materials and products on the caller's
            // transaction, so uncommitted changes made earlier in this transaction are visible to
            // it.
            var result = db.Query<SubcontractMaterialBillIndex_LoadBillDto>("[Web_SubcontractMaterialIndexQuery]",
              new
              {
                  BillNumberID = input.BillNumberID,
                  BillType = (int)input.BillType
              },
               db.Transaction, commandType: CommandType.StoredProcedure).FirstOrDefault();

            var details = db.Query<SubcontractMaterialBill_Material_LoadBillDto>("[Web_SubcontractMaterialBillDetailsQuery]",
                new
                {
                    BillNumberID = input.BillNumberID,
                    BillType = (int)input.BillType
                },
                 db.Transaction, commandType: CommandType.StoredProcedure).ToList();
            var products = db.Query<SubcontractMaterialBill_Product_LoadBillDto>("[Web_SubcontractMaterialBillProductsQuery]",
                new
                {
                    BillNumberID = input.BillNumberID,
                    BillType = (int)input.BillType
                },
                 db.Transaction, commandType: CommandType.StoredProcedure).ToList();

            #region 用户模板
            // User-define index values are bound onto result using the header's own IDs. A null
            // header would fail here.
            var userDefineProvider = new QueryBillUserDefineDataProvider();
            var userDefineInputIndex = new QueryBillSelectorIndexDto()
            {
                BillNumberId = result.BillNumberID,
                BillType = result.BillType,
                DId = result.DID,
                EId = result.EID,
                KId = result.KOutID,
                BId = result.BID,
                DealBId = result.DealBID
            };
            userDefineProvider.UserDefineIndexDataBind(userDefineInputIndex, result);
            var userDefineInputDetails = new QueryBillUserDefineDetailsDto()
            {
                BillNumberId = result.BillNumberID,
                BillType = result.BillType
            };
            userDefineProvider.GetDetailsData(userDefineInputDetails);//获取自定义明细
            #endregion
            #region 序列号设值
            // Unlike LoadSelfMadeReceiveBill, this call passes input.BillType as given, sets
            // details with flag 0 and gives products no serial columns.
            var serPro = new SerialProvider();
            var serialList = serPro.GetSerialColumns(new SerialProvider_InParams()
            {
                BillNumberId = input.BillNumberID.ToString(),
                billtype = input.BillType
            }, db);
            details.ForEach(item =>
            {
                serPro.SetSerialColumns(serialList, item, 0);
            });
            #endregion
            result.Products = products;
            result.Details = details;
            // GridType comes from the user configuration and not from the stored bill.
            result.GridType = userConfig.Gridtype;
            return result;
        }

        /// <summary>
        /// NeedUpdateCodeSeed is set, so this call also updates the code seed.
        /// </summary>
        private string GetBillCode(IDbContext db, BillType billType, SubcontractReceiveBillIndex_LoadBillDto data)
        {
            // The code is built from the acceptance bill's date, SID and names, with the current
            // session user as the maker name.
            var input = new GetBillCodeEntity();
            input.BillType = billType;
            input.EFullName = data.EFullName;
            input.BillDate = data.BillDate;
            input.SID = data.SID;
            input.DFullName = data.DFullName;
            input.MakerName = SessionManager.UserName;
            input.NeedUpdateCodeSeed = true;
            // Called while assembling the header, so each automatic generation draws a code, even
            // when AllModifyAutoGenerateMaterBill later swaps it for the stored one.
            return billAppUtils.BillCodeManager.GetBillCode(input, db);
        }

        /// <summary>
        /// 获取业务类别
        /// </summary>
        /// <param name="db"></param>
        /// <param name="otherInOutType"></param>
        /// <returns></returns>
        private int GetBusinessType(IDbContext db, int otherInOutType, BillType billType)
        {
            // Finds the business type in the same AID group as the acceptance bill's type that
            // belongs to the target bill type. A result of 0 means there is none, which stops the
            // post.
            var sql = "SELECT ID from Sys_BusinessType where AID = (SELECT AID from Sys_BusinessType where ID = @otherInOutType) and BillType = @billType";
            var paramters = new SqlDbParameters();
            paramters.Add("@otherInOutType", otherInOutType);
            paramters.Add("@BillType", billType);
            // The first argument 0 is passed alongside the query, and the result is compared to 0
            // below, so both a missing row and an ID of 0 lead to the error.
            var result = db.ExecuteSingle<int>(0, sql, paramters, db.Transaction);
            if (result == 0)
                throw new PromptException(-1, "委外加工发料单没有对应的业务类别，不能过账！");
            else
                return result;
        }

        #region 整单修改


        protected override void AllModifyCoreFields()
        {
            // Names are upper-cased so they can be matched against upper-cased field paths; they
            // cover the fields the edit treats as core.
            _AllModifyCoreFields = new List<string>()
            {
                "BID".ToUpper(),
                "DealBID".ToUpper(),
                "IfTrashInStock".ToUpper(),
                "KOutID".ToUpper(),
                "Products".ToUpper(),
                "Products.ID".ToUpper(),
                "Products.BillNumberID".ToUpper(),
                "Products.BillType".ToUpper(),
                "Products.PID".ToUpper(),
                "Products.ItemID".ToUpper(),
                "Products.SubcontractType".ToUpper(),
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
                "Products.SubcontractType".ToUpper(),
                "Details.KID".ToUpper(),
                "Details.CargoID".ToUpper(),
                "Details.Serial".ToUpper(),
                "Details.PID".ToUpper(),
                "Details.ItemID".ToUpper(), // 物料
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
        protected override void CreateModifyTempTable(SubcontractMaterialBillIndex_SaveDto input, IDbContext db)
        {
            // The base temp tables are created first, then the four bill-specific ones in one
            // batch.
            base.CreateModifyTempTable(input, db);
            // Global temp tables are visible to other connections, so every name carries
            // Table_Suffix to keep concurrent edits apart. They hold the bill as it stood before
            // the edit and are read later by DeleteRedBill and AllModifyCommit_Before.
            var sql = string.Format(@"CREATE TABLE ##ModifyTable_SubcontractMaterialIndex_{0} (BillnumberId BigInt, BillType Int,DealBID Int,PostTime datetime);
                         CREATE TABLE ##ModifyTable_SubcontractMaterialBill_Product_{1} (BillnumberId BigInt, BillType Int,ID INT,PID INT,Qty NUMERIC(28,8),FloatQty  NUMERIC(28,8),ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),ShowOrder INT );
                         CREATE TABLE ##ModifyTable_SubcontractMaterialBill_Detail_{2} (BillnumberId BigInt, BillType Int,ID INT,PID INT,KID INT,CargoId INT,Qty NUMERIC(28,8),FloatQty  NUMERIC(28,8),ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),ShowOrder INT );
                         CREATE TABLE ##ModifyTable_SubcontractMaterialBill_Serial_{3} (BillnumberId BigInt, BillType Int,BillDetailID int,Serial NVARCHAR(200));"
                        , Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix);
            db.Execute(sql, null, db.Transaction);
            // Copies the bill's current post time from the stored header. AllModifyCommit_Before
            // writes it back after re-posting, so an edited bill keeps its original post time.
            sql = string.Format("INSERT INTO ##ModifyTable_SubcontractMaterialIndex_{0} (BillnumberId, BillType,DealBID,PostTime) VALUES (@BillnumberId,@BillType,@DealBID,(select posttime from Bill_SubcontractIndex where billnumberid=@BillnumberId and billtype=@BillType))", Table_Suffix);
            // BillNumberID, BillType and DealBID are read from input by parameter name.
            db.Execute(sql, input, db.Transaction);
            // ShowOrder is stored from __RowIndex, matching how ToEntity fills ShowOrder, so the
            // old and new rows compare on the same key.
            sql = string.Format("INSERT INTO ##ModifyTable_SubcontractMaterialBill_Product_{0} (BillnumberId, BillType,ID,PID,Qty,FloatQty,ItemID,GoodsNumber,ProduceDate,ValidDate,ShowOrder) VALUES (@BillnumberId,@BillType,@ID,@PID,@Qty,@FloatQty,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,@__RowIndex)", Table_Suffix);

            // Bill number and type are written onto each row first, because the insert reads its
            // parameters from the rows.
            input.Products.ForEach(a =>
            {
                a.BillNumberID = input.BillNumberID;
                a.BillType = input.BillType.ToInt();
            });
            db.Execute(sql, input.Products, db.Transaction);
            sql = string.Format("INSERT INTO ##ModifyTable_SubcontractMaterialBill_Detail_{0} (BillnumberId, BillType,ID,PID,KID,CargoId,Qty,FloatQty,ItemID,GoodsNumber,ProduceDate,ValidDate,ShowOrder) VALUES (@BillnumberId,@BillType,@ID,@PID,@KID,@CargoId,@Qty,@FloatQty,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,@__RowIndex)", Table_Suffix);
            input.Details.ForEach(a =>
            {
                a.BillNumberID = input.BillNumberID;
                a.BillType = input.BillType.ToInt();
            });
            // The detail snapshot keeps warehouse and cargo as well, which the product snapshot
            // does not have.
            db.Execute(sql, input.Details, db.Transaction);

            sql = string.Format("INSERT INTO ##ModifyTable_SubcontractMaterialBill_Serial_{0} (BillnumberId, BillType,BillDetailID,Serial) VALUES (@BillnumberId,@BillType,@BillDetailID,@Serial)", Table_Suffix);
            // A detail's Serial holds several serials joined by 'я', giving one temp row per
            // serial tied to the detail ID. For example, "A1яA2" on detail 7 gives rows (7, A1)
            // and (7, A2). Details with an empty Serial add no rows.
            var insertDetail = input.Details.Where(a => !string.IsNullOrEmpty(a.Serial)).Select(a => a.Serial.Split('я').Select(b =>
            new { input.BillNumberID, input.BillType, BillDetailID = a.ID, Serial = b })).SelectMany(a => a);

            // An empty sequence, when no detail has a serial, leaves the serial table empty.
            // DeleteRedBill then keeps none of this bill's serial rows.
            db.Execute(sql, insertDetail, db.Transaction);
        }
        /// <summary>
        /// Reverses the posted bill through Gp_RedWord with an empty reason, the session's EID and
        /// isAllModify set to 1. The result comes back through the two output parameters.
        /// </summary>
        protected override void RedBill(SubcontractMaterialBillIndex_Entity entity, IDbContext db)
        {
            var paramts = new SqlDbParameters();
            paramts.Add("@intBlueBillNumberID", entity.BillNumberID);
            paramts.Add("@intEID", SessionManager.EID);
            paramts.Add("@strRedReason", "");
            paramts.Add("@intBillType", entity.BillType);
            paramts.Add("@isAllModify", 1);
            paramts.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
            paramts.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);

            // Runs with a 3600-second timeout. A nonzero return raises an error only when a
            // message comes back; a nonzero return with an empty message goes through.
            db.Execute("Gp_RedWord", paramts, db.Transaction, 3600, CommandType.StoredProcedure);
            // The output values are read only after the procedure has returned, which is when they
            // are populated.
            var intReturnn = paramts.Get<int>("@intReturn");
            var strMsgg = paramts.Get<string>("@strMsg");
            if (intReturnn != 0 && !string.IsNullOrEmpty(strMsgg))
            {
                BillHandleResultException.ThrowError(true, strMsgg);
            }
        }
        protected override void DeleteRedBill(SubcontractMaterialBillIndex_Entity entity, IDbContext db)
        {
            // Each row gives one "red,blue" pair of bill number IDs for a reversal of this bill.
            // The pair becomes the IN list for the deletes below.
            var sql = $@"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            var paramters = new SqlDbParameters();
            paramters.Add("@intBillNumberID", entity.BillNumberID);
            paramters.Add("@intBillType", entity.BillType);
            // With no reversal rows the loop does nothing, and only the link-row delete below
            // runs.
            foreach (var data in db.Select(sql, paramters, db.Transaction))
            {

                var billids = data.GetValue<string>("billids");
                // The parameter set is rebuilt for each pair, and billids is placed into the SQL
                // text, so each pair runs its own delete batch.
                paramters = new SqlDbParameters();
                paramters.Add("@intBillNumberID", entity.BillNumberID);
                paramters.Add("@BillType", entity.BillType);
                // Removes ledger and serial rows for both bills of the pair. Bill-table rows are
                // removed only for the reversal bill; the NOT IN filter keeps the edited bill
                // itself. The edited bill keeps only those serials still listed in the serial temp
                // table, so that table must be filled before this runs.
                db.Execute($@"      
                                    DELETE FROM dbo.main_inoutstocktable WHERE BillNumberId in ({billids}) AND BillType=@BillType
                                    DELETE FROM dbo.main_listtable WHERE BillNumberId in ({billids}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_workshop WHERE BillNumberId in ({billids}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_allot WHERE BillNumberId in ({billids}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_subcontract WHERE BillNumberId in ({billids}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_first WHERE BillNumberId in ({billids}) AND BillType=@BillType
                                    DELETE Main_InoutPtypeSerial  WHERE BillNumberId in ({billids}) AND BillType=@BillType  AND BillNumberID<>@intBillNumberID
	                                delete from Main_InoutPtypeSerial where BillNumberID=@intBillNumberID and BillType=@BillType and not exists (select Serial from ##ModifyTable_SubcontractMaterialBill_Serial_{Table_Suffix} c where Main_InoutPtypeSerial.billnumberid=c.BillNumberID and Main_InoutPtypeSerial.billtype=c.BillType and Main_InoutPtypeSerial.Serial=C.Serial)
    

                                    DELETE {BillTypeOfTable.GetIndexTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({billids}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {BillTypeOfTable.GetDetailTable2(entity.BillType.ToBillType())} WHERE BillNumberId in ({billids}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {BillTypeOfTable.GetDetailTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({billids}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {BillTypeOfTable.GetSerialDetailTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({billids}) AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {BillTypeOfTable.GetUserdefineIndexTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({billids}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {BillTypeOfTable.GetUserDefineDetailTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({billids}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_MulAccount WHERE BillNumberId in ({billids}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)

                                    DELETE {BillTypeOfTable.GetUserdefineIndexTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({billids}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE {BillTypeOfTable.GetUserDefineDetailTable(entity.BillType.ToBillType())} WHERE BillNumberId in ({billids}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE {BillTypeOfTable.GetSerialDetailTable(entity.BillType.ToBillType())} WHERE BillNumberID in({billids}) AND BillNumberID NOT IN (@intBillNumberID)

                                    
	                                ", paramters, db.Transaction);


            }
            // Removes the reversal link rows whether this bill is the blue or the red side, so the
            // bill is no longer shown as reversed.
            sql = $"DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            // Runs once after the loop, whatever the number of pairs.
            paramters = new SqlDbParameters();
            paramters.Add("@BillNumberId", entity.BillNumberID);
            paramters.Add("@BillType", entity.BillType);
            db.Execute(sql, paramters, db.Transaction);

        }
        protected override void SetBlueBillDraft(SubcontractMaterialBillIndex_Entity entity, IDbContext db)
        {
            // Clears the reversal flag and returns the header and both detail tables to draft, so
            // the edited bill can be saved and posted again.
            var sql = $@"UPDATE {BillTypeOfTable.GetIndexTable(entity.BillType.ToBillType())} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {BillTypeOfTable.GetDetailTable(entity.BillType.ToBillType())} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {BillTypeOfTable.GetDetailTable2(entity.BillType.ToBillType())} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;";
            // The same number and type drive all three updates in the batch.
            var paramters = new SqlDbParameters();
            paramters.Add("@intBillNumberID", entity.BillNumberID);
            paramters.Add("@intBillType", entity.BillType);
            db.Execute(sql, paramters, db.Transaction);
        }
        protected override void DropModifyTempTable(IDbContext db)
        {
            // Removes the suffix registration for this bill before dropping the tables. Both steps
            // rely on the index temp table, so the delete must run first.
            var sql = string.Format(@"delete from Mod_TempTableSuffix where billnumberid in (select billnumberid from ##ModifyTable_SubcontractMaterialIndex_{0}) and billtype in (select billtype from ##ModifyTable_SubcontractMaterialIndex_{1});
                         drop TABLE ##ModifyTable_SubcontractMaterialIndex_{2};
                         drop TABLE ##ModifyTable_SubcontractMaterialBill_Product_{3};
                         drop TABLE ##ModifyTable_SubcontractMaterialBill_Detail_{4};
                         drop TABLE ##ModifyTable_SubcontractMaterialBill_Serial_{5};"
                         , Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix);
            // Runs as one batch on the edit's transaction, so the registration delete and the
            // drops succeed or fail together.
            db.Execute(sql, null, db.Transaction);
        }
        protected override void AllModifyCommit_Before(IDbContext db)
        {
            // Restores the post time captured in the temp index table on the header and every
            // ledger table, so re-posting during an edit does not move the bill's posting time.
            var sql = string.Format(@"update A set a.posttime=b.posttime
                        from Bill_SubcontractIndex A inner join ##ModifyTable_SubcontractMaterialIndex_{0} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from Main_InOutStockTable A inner join ##ModifyTable_SubcontractMaterialIndex_{1} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_workshop A inner join ##ModifyTable_SubcontractMaterialIndex_{2} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_allot A inner join ##ModifyTable_SubcontractMaterialIndex_{3} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_subcontract A inner join ##ModifyTable_SubcontractMaterialIndex_{4} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_first A inner join ##ModifyTable_SubcontractMaterialIndex_{5} B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;",
                                    Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix);

            // All six updates run in one batch on the edit's transaction, keyed by bill number and
            // type from the index temp table.
            db.Execute(sql, null, db.Transaction);
            // The base step runs after the post times are restored.
            base.AllModifyCommit_Before(db);
        }

        protected override void AllModifySaveBefore(DomainEntityContext<SubcontractMaterialBillIndex_Entity> context)
        {

            //整单修改  用内存表数据
            var indexEntity = context.Entity;
            // The edit saves straight to posted rows, so the header and both grids are set to
            // non-draft.
            indexEntity.Draft = false;
            // Both grids need the same flag as the header, or some rows would be written as drafts
            // under a posted header.
            indexEntity.Products.ForEach(a =>
            {
                a.Draft = false;
            });
            indexEntity.Details.ForEach(a =>
            {
                a.Draft = false;
            });
        }
        /// <summary>
        /// After the edit save, this writes the header fields back through Web_UpdateBill: the
        /// Link, Wxman and Errdes parameters are blank or null, Monthmodifyday is 0 and isAllModify
        /// is 1. It then runs the base step.
        /// </summary>
        protected override void AllModifySaveAfter(DomainEntityContext<SubcontractMaterialBillIndex_Entity> context, SubcontractMaterialBillIndex_SaveDto input)
        {

            //整单修改  用内存表数据
            var indexEntity = context.Entity;

            #region 物料整单修改
            var returnMessage = string.Empty;
            var paramters = new SqlDbParameters();
            // The operator is the session's EID. The bill's own EID is passed separately below.
            paramters.Add("@OperatorID", SessionManager.EID);
            paramters.Add("@BillNumberId", indexEntity.BillNumberID);
            paramters.Add("@BillDate", indexEntity.BillDate);
            paramters.Add("@BillCode", indexEntity.BillCode);
            paramters.Add("@EID", indexEntity.EID);

            paramters.Add("@Explain", indexEntity.Explain);
            paramters.Add("@Comment", indexEntity.Comment);
            // 9999 matches the value LoadSelfMadeReceiveBill reads back as "no alert day".
            paramters.Add("@AlertDay", 9999);
            paramters.Add("@DID", indexEntity.DID);
            paramters.Add("@Linkman", "");
            paramters.Add("@Linktel", "");
            paramters.Add("@Linkaddr", "");
            paramters.Add("@Wxman", null);
            paramters.Add("@Errdes", "");
            paramters.Add("@BillType", indexEntity.BillType);
            paramters.Add("@SID", indexEntity.SID);
            paramters.Add("@Monthmodifyday", 0);
            paramters.Add("@isAllModify", 1);

            paramters.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
            paramters.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);

            context.dbContext.Execute("Web_UpdateBill", paramters, context.dbContext.Transaction, commandType: CommandType.StoredProcedure);
            var intReturnn = paramters.Get<int>("@intReturn");
            returnMessage = paramters.Get<string>("@strMsg");

            // Only a negative return stops the save; zero and positive returns are treated as
            // success.
            if (intReturnn < 0)
            {
                // A negative return throws with the procedure's message wrapped in 【】 brackets, so
                // the base step below is skipped.
                BillHandleResultException.ThrowError(true, $"【{returnMessage}】");
            }
            #endregion
            // Reached only when the procedure returned zero or a positive value.
            base.AllModifySaveAfter(context, input);
        }
        #endregion
    }
}
