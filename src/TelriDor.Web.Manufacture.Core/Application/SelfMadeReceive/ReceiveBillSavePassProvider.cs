/*
 * Saves, audits and posts self-made receive bills, which hold finished products and the materials
 * consumed for them, and supports whole-bill modification of bills that are already posted. On
 * save, PrepareData normalises the DTO, ToEntity maps it, AuditValidation and SubmitAudit apply
 * the audit state, and SaveCore persists the bill with its custom columns, attachments and code
 * seed. On post, PassCore_Before can generate or regenerate a linked material bill, PassCore
 * validates the stored bill and writes draft, task, stock and serial data, and the After hooks
 * follow up. For whole-bill modification, CreateModifyTempTable writes global temp tables named
 * with Table_Suffix. DeleteRedBill and AllModifyCommit_Before read those tables and
 * DropModifyTempTable removes them, so the tables must be created first under the same suffix.
 */
using DbType = System.Data.DbType;
using AutoMapper;
using Galbenia.AutoMappers;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Config.BaseInfoCache.Ptype;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeReceive;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CommonModules.BillHelper;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    /// <summary>
    /// The generic arguments bind the base save-and-post pipeline to the receive-bill save DTO and
    /// the self-made index entity, and every override below works on those two types.
    /// </summary>
    public class ReceiveBillSavePassProvider : SelfMadeBaseBillPassVchProvider<SelfMadeReceiveBillIndex_SaveDto, Bill_SelfMadeIndex_Entity>, IPerThreadDependency
    {
        /// <summary>
        /// Domain service used for the actual save, the self-made pre-post check, and the
        /// main-task, dispatch and QC write handlers that run around posting.
        /// </summary>
        protected readonly ISelfMadeReceiveDoMainService domainService;
        /// <summary>
        /// Pass service that clears draft flags, updates self-made task bills and writes product
        /// and material serial records during posting.
        /// </summary>
        private readonly ISelfMadeBillPassService selfMadelPass;
        /// <summary>
        /// Helper built in the constructor rather than injected. It supplies checker-name and cargo
        /// lookups, custom-column saving, attachment saving and bill-code seeds.
        /// </summary>
        private readonly BillAppUtils billAppUtils;
        /// <summary>
        /// Material-bill provider that creates the material bill linked to this receive bill, both
        /// on a normal post and again during whole-bill modification.
        /// </summary>
        protected readonly SelfMadeMaterialSavePassProvider _selfMadeMaterialSavePassProvider;
        public ReceiveBillSavePassProvider(IBillPassVchConfiguration passVchConfiguration, IDbContextFactory factory, IBillIndexPassValidation indexPassValidator, ISelfMadeReceiveDoMainService domainService, ISelfMadeBillPassService selfmadelPass, SelfMadeMaterialSavePassProvider selfMadeMaterialSavePassProvider) : base(passVchConfiguration, factory, indexPassValidator)
        {
            this.domainService = domainService;
            // Built from base-class members (logger, defineManager, dbFactory, session). This
            // works because the base constructor runs before this body, so those members are
            // already assigned.
            this.billAppUtils = new BillAppUtils(logger, defineManager, dbFactory, session);
            this.selfMadelPass = selfmadelPass;
            _selfMadeMaterialSavePassProvider = selfMadeMaterialSavePassProvider;
        }


        /// <summary>
        /// Setting IsDraftQty before delegating means the flag is already true while the base
        /// performs its own initialisation.
        /// </summary>
        public override void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {
            configuration.Settings.IsDraftQty = true;

            base.InitializeConfiguration(action);
        }



        /// <summary>
        /// The comment is generated first, so it reads the first product's names before any other
        /// step touches the rows. Fees, SIDs and totals are then normalised, and the maker name and
        /// cargo come last because they depend only on header fields.
        /// </summary>
        protected override void PrepareData(SelfMadeReceiveBillIndex_SaveDto obj)
        {
            obj.Comment = AutoCreateComment(obj);
            DealProducts(obj);
            DealMaterial(obj);
            DealQtyAndMoney(obj);
            DealChecke(obj);
            DealCargo(obj);
        }


        /// <summary>
        /// Stamps the header SID onto every material detail row so the rows stay consistent with
        /// the bill header.
        /// </summary>
        private void DealMaterial(SelfMadeReceiveBillIndex_SaveDto input)
        {
            foreach (var item in input.Details)
            {
                item.SID = input.SID;
            }
        }


        /// <summary>
        /// Totals are zeroed and then rebuilt from the formatted values, so the header always
        /// equals the sum of the stored rows. For example, product totals of 10.5 and 4.5 give
        /// TotalMoney 15, and quantities of 2 and 3 give TotalQty 5.
        /// </summary>
        private void DealQtyAndMoney(SelfMadeReceiveBillIndex_SaveDto input)
        {
            input.TotalQty = decimal.Zero;
            input.TotalMoney = decimal.Zero;
            foreach (var item in input.Products)
            {
                // Qty is converted to decimal and rounded through ToQty before it is summed, so
                // the running total uses the same precision that is saved on the row.
                item.Qty = Convert.ToDecimal(item.Qty).ToQty();
                item.Price = item.Price.ToPriceFormatting();
                item.Total = item.Total.ToTotalFormatting();
                item.SID = input.SID;
                input.TotalQty += Convert.ToDecimal(item.Qty);
                input.TotalMoney += Convert.ToDecimal(item.Total);
            }
        }

        /// <summary>
        /// An existing comment is always kept. An empty comment is replaced by generated text only
        /// when the AutoCreateresume user setting is on; otherwise the result is the empty string.
        /// </summary>
        private string AutoCreateComment(SelfMadeReceiveBillIndex_SaveDto dto)
        {
            var oldComment = dto.Comment;
            // A null product list is treated as empty here, so the generated text still forms with
            // empty workshop and product names.
            var products = dto.Products ?? new List<SelfMadeReceiveBill_Product_SaveDto>();
            var m_strBillFullName = string.Empty;
            var m_strWFullName = string.Empty;
            if (products.Count > 0)
            {
                // Only the first product row feeds the generated text, which names that row's
                // workshop and product together with the header's EFullName.
                m_strBillFullName = products[0].FullName;
                m_strWFullName = products[0].WFullname;
            }
            if (string.IsNullOrEmpty(oldComment) && userConfig.AutoCreateresume)
            {
                return string.Format("从【{0}】验收【{1}】等：{2} ", m_strWFullName, m_strBillFullName, dto.EFullName);
            }
            else if (!string.IsNullOrEmpty(oldComment))
            {
                return oldComment;
            }
            return string.Empty;
        }

        /// <summary>
        /// Each product's OtherFee is formatted and added to the header OtherFee. The header value
        /// is not reset first, so the product fees accumulate onto whatever value the DTO arrived
        /// with.
        /// </summary>
        private void DealProducts(SelfMadeReceiveBillIndex_SaveDto input)
        {
            foreach (var item in input.Products)
            {
                item.OtherFee = item.OtherFee.ToTotalFormatting();
                input.OtherFee += Convert.ToDecimal(item.OtherFee);
            }
        }


        /// <summary>
        /// Only new bills, where BillNumberID is zero or negative, get MakerName looked up from
        /// Maker through the ref argument. Existing bills keep the MakerName they were sent with.
        /// </summary>
        private void DealChecke(SelfMadeReceiveBillIndex_SaveDto input)
        {
            if (input.BillNumberID <= 0)
            {
                var strCheckeName = string.Empty;
                billAppUtils.FetchCheckeId(input.Maker, ref strCheckeName);
                input.MakerName = strCheckeName;
            }
        }

        private void DealCargo(SelfMadeReceiveBillIndex_SaveDto input)
        {
            // A cargo is filled in only when cargo-space management is off, a material bill is to
            // be generated automatically, and no cargo was chosen. The lookup is keyed by the
            // out-warehouse KOutID.
            if (!UserConfigSetting.mngcargospace && input.IsAutoGenerateMaterBill && input.CargoID == 0)
            {
                var cargoID = 0;
                var cargoFullName = string.Empty;
                billAppUtils.FetchCargoId(input.KOutID, ref cargoID, ref cargoFullName);
                // Whatever the lookup leaves in the ref variables is copied back, so a lookup that
                // finds nothing leaves CargoID at 0.
                input.CargoID = cargoID;
                input.CargoFullName = cargoFullName;
            }
        }

        protected override BillHandleResult AuditValidation(SelfMadeReceiveBillIndex_SaveDto input, DomainEntityContext<Bill_SelfMadeIndex_Entity> doMainContext)
        {
            // Whole-bill modification skips the audit-status check entirely and reports success
            // straight away.
            if (input.IsAllModify)
            {
                return new BillHandleResult()
                {
                    BillNumberid = input.BillNumberID,
                    Type = MsgType.WithOk,
                };
            }

            IfAuditStatus ifAudit = default(IfAuditStatus);
            var auditProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            var parms = new QueryBillStatusDto()
            {
                BillnumberID = input.BillNumberID,
                BillType = input.BillType
            };
            // The stored audit status is read inside the current db context, so it reflects any
            // writes already made in this transaction.
            ifAudit = auditProvider.QueryBillStatus(doMainContext.dbContext, parms);
            input.IfAudit = (int)ifAudit;
            //如果是以保存作废退回保存
            if (ifAudit == IfAuditStatus.OriginalDraft || ifAudit == IfAuditStatus.TurnDown)
            {
                input.IfAudit = 0;
            }

            // The status is mirrored onto the entity so the saved row carries the same value that
            // SubmitAudit later reads from input.IfAudit.
            doMainContext.Entity.IfAudit = input.IfAudit;
            // Only the Auditing and AuditedPass statuses block the save. Every other status falls
            // through to the OK result.
            if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.AuditedPass)
            {
                return new BillHandleResult()
                {
                    BillNumberid = input.BillNumberID,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", input.BillCode)
                };
            }
            return new BillHandleResult()
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk,
            };
        }

        /// <summary>
        /// Bills whose IfAudit is 1 skip verification. All others are checked against the audit
        /// rules, and the outcome either throws, commits and asks for audit confirmation, or resets
        /// the bill to OriginalDraft.
        /// </summary>
        protected override BillHandleResult SubmitAudit(SelfMadeReceiveBillIndex_SaveDto input, DomainEntityContext<Bill_SelfMadeIndex_Entity> doMainContext)
        {
            var auditProvider = IocInstance.Resolve<IBillAuditingProvider>("");

            if (input.IfAudit != 1)
            {
                // The mapper is configured on every call. Header quantities are summed from the
                // entity rows, so material rows of 2 and 3 give a MaterialTotalQty of 5.
                var mapperCfg = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<Bill_SelfMadeIndex_Entity, AuditingReasonParams>()
                    .ForMember(a => a.MaterialTotalQty, b => b.MapFrom(src => src.Details.Sum(c => (decimal)c.Qty)))
                    .ForMember(a => a.ProductTotalQty, b => b.MapFrom(src => src.Products.Sum(c => (decimal)c.Qty)));
                    configExpression.CreateMap<Bill_SelfMadeReceiveBill_Entity, AuditingReasonDetailsParams>();
                });

                var _mapper = mapperCfg.CreateMapper();
                AuditingReasonParams audit = _mapper.Map<AuditingReasonParams>(doMainContext.Entity);
                List<AuditingReasonDetailsParams> details = new List<AuditingReasonDetailsParams>();
                // Detail parameters are built from the DTO rows rather than the entity, so each
                // one keeps its __RowIndex and the audit messages can point at a specific grid
                // row.
                foreach (SelfMadeReceiveBill_Product_SaveDto item in input.Products)
                {
                    AuditingReasonDetailsParams model = new AuditingReasonDetailsParams();
                    model.Fullname = item.FullName;
                    model.__RowIndex = item.__RowIndex;
                    details.Add(model);
                }

                List<AuditingReasonDetailsParams> SourceDetails = new List<AuditingReasonDetailsParams>();
                foreach (SelfMadeReceiveBill_Material_SaveDto item in input.Details)
                {
                    AuditingReasonDetailsParams model = new AuditingReasonDetailsParams();
                    model.Fullname = item.FullName;
                    model.__RowIndex = item.__RowIndex;
                    SourceDetails.Add(model);
                }
                // Products go to Details and materials go to SourceDetails, together with the
                // bill's user-defined index and detail values.
                audit.Details = details;
                audit.SourceDetails = SourceDetails;
                audit.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                audit.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                var auditresult = auditProvider.Verify(audit);
                // An Error result aborts the save by throwing, which leaves the transaction
                // uncommitted here.
                if (auditresult.Result(AuditingResult.Error))
                {
                    throw new BillHandleResultException(new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Message = auditresult.Msg,
                        Type = MsgType.WithError,
                    });
                }
                else if (auditresult.Result(AuditingResult.WithAuditConfirm))
                {
                    // The transaction is committed before returning, so the bill stays saved even
                    // though the caller is still asked to confirm the audit.
                    doMainContext.dbContext.Commit();
                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = auditresult.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                    };
                }
                else
                {
                    // A bill that passes verification without needing confirmation is written back
                    // as OriginalDraft through the audit provider.
                    var bind = new BillAuditUpdateDto()
                    {
                        BillnumberID = doMainContext.Entity.BillNumberID,
                        BillType = (BillType)doMainContext.Entity.BillType,
                        UpdateStatus = IfAuditStatus.OriginalDraft
                    };
                    auditProvider.UpdateBillIfAudit(doMainContext.dbContext, bind);
                }
            }


            return new BillHandleResult()
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk,
            };
        }

        protected override BillHandleResult SaveCore(SelfMadeReceiveBillIndex_SaveDto dto, DomainEntityContext<Bill_SelfMadeIndex_Entity> doMainContext)
        {
            var context = doMainContext.dbContext;
            // The domain save produces the BillNumberid that the custom-column, attachment and
            // seed steps below all rely on.
            var result = domainService.Save(doMainContext);
            //特殊字段
            billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid, doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail, context);
            if (result.State == BillHandleState.Success && result.Type == MsgType.WithOk)
            {
                var saveAnnexEntity = new SaveAnnexEntity();
                // The attachment entity is wrapped in a context that shares the same db context,
                // so the attachments are written inside the bill's transaction.
                saveAnnexEntity.BillType = dto.BillType.ToInt();
                saveAnnexEntity.BillNumberID = result.BillNumberid;
                saveAnnexEntity.Annexids = dto.FileIDList;
                billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(context, saveAnnexEntity));

                // Array.IndexOf is used as a membership test, so the seed is saved only when
                // BillCodeCreateTime is 0 or 2.
                if (Array.IndexOf(new[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
                {
                    var saveAndApproveEntity = new SaveSeedEntity(context);
                    saveAndApproveEntity.BillCode = dto.BillCode;
                    saveAndApproveEntity.BillDate = dto.BillDate;
                    saveAndApproveEntity.BillNumberID = result.BillNumberid;
                    saveAndApproveEntity.BillType = dto.BillType;
                    billAppUtils.BillCodeManager.SaveSeed(saveAndApproveEntity);
                }
            }
            return result;
        }

        /// <summary>
        /// This override is empty: nothing is done before the transaction for this bill type.
        /// </summary>
        protected override void TransactionBefore(SelfMadeReceiveBillIndex_SaveDto obj, Bill_SelfMadeIndex_Entity entity)
        {
        }

        /// <summary>
        /// Before the base pre-post work runs, the bill's auto-generate flag is read from the
        /// database. A flagged bill gets its material bill generated on a normal post. Under
        /// whole-bill modification, the material bill is generated only if no linked material bill
        /// exists yet.
        /// </summary>
        protected override void PassCore_Before(IDbContext db, PassBillIndexEntity input)
        {
            var billType = (BillType)input.BillType;
            // The index table name comes from BillTypeOfTable, while the bill id and type are
            // passed as parameters.
            var sql = @"SELECT count(1) as rcount  FROM " + BillTypeOfTable.GetIndexTable(billType) + "  WHERE BillNumberId = @BillnumberID AND BillType = @BillType AND IsAutoGenerateMaterBill = 1";
            var param = new SqlDbParameters();
            param.Add("@BillnumberID", input.BillNumberID);
            param.Add("@BillType", input.BillType);
            if (db.ExecuteSingle<int>(0, sql, param, db.Transaction, null, CommandType.Text) > 0)
            {
                // On a normal post, a flagged bill always has its material bill generated.
                if (!input.IsAllModify)
                {
                    _selfMadeMaterialSavePassProvider.AutoGenerateMaterBill(db, input);
                }
                else
                {
                    // The same parameters are reused. The query counts index rows that point back
                    // at this bill through FromBillNumberId and FromBillType and have an
                    // ImportType of -610.
                    sql = @"SELECT count(1) as rcount  FROM " + BillTypeOfTable.GetIndexTable(billType) + "  WHERE FromBillNumberId = @BillnumberID AND FromBillType = @BillType AND ImportType = -610";
                    if (!(db.ExecuteSingle<int>(0, sql, param, db.Transaction, null, CommandType.Text) > 0))
                    {
                        _selfMadeMaterialSavePassProvider.AutoGenerateMaterBill(db, input);
                    }
                }
            }

            // The material bill is generated before the base step and before the main-task write,
            // so both of those already see it.
            base.PassCore_Before(db, input);
            domainService.WriteMainTaskHandle(db, input);
        }


        /// <summary>
        /// The base work runs first. The purchase sale-price update is skipped under whole-bill
        /// modification, while the dispatch and QC writes run in every case.
        /// </summary>
        protected override void PassCore_After(IDbContext db, PassBillIndexEntity input)
        {
            base.PassCore_After(db, input);
            if (!input.IsAllModify)
            {
                var domainSevice = new BaseDomainService(db);
                domainSevice.BuyBillUpdatePtypePreSalePrice(input.BillNumberID, (BillType)input.BillType);
            }
            domainService.Post_Write_DispatchBillDataHandle(db, input);
            domainService.Post_Write_QCBillDataHandle(db, input);
        }

        protected override void PassCoreCommit_After(PassBillIndexEntity input)
        {
            base.PassCoreCommit_After(input);
            // The partial ptype cache refresh applies only to the receive-bill type, only when the
            // auto-update sale-price setting is on, and never under whole-bill modification.
            if (input.BillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
            {
                if (UserConfigSetting.PacketAndReceiveBillPassAutoUpdateSalePrice && !input.IsAllModify)
                {
                    PtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
                }
            }
        }


        /// <summary>
        /// Explicit maps carry the user-defined index and detail data. Materials map to
        /// receive-bill rows and products map to product rows, and each row's __RowIndex becomes
        /// its ShowOrder, so the saved rows keep the grid order.
        /// </summary>
        protected override Bill_SelfMadeIndex_Entity ToEntity(SelfMadeReceiveBillIndex_SaveDto dto)
        {
            return dto.MapTo<SelfMadeReceiveBillIndex_SaveDto, Bill_SelfMadeIndex_Entity>(
                new MapperconfigExpression(cfg => {
                    cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                    cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                    cfg.CreateMap<SelfMadeReceiveBill_Material_SaveDto, Bill_SelfMadeReceiveBill_Entity>().ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                    cfg.CreateMap<SelfMadeReceiveBill_Product_SaveDto, Bill_SelfMadeReceiveBill_Product_Entity>().ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                })
                );
        }

        /// <summary>
        /// Posting reloads the saved index from the database through indexPassValidator, so it
        /// works on persisted data rather than on the DTO. After validating dates and audit state,
        /// it clears drafts, updates task bills, applies stock changes and writes the product
        /// serials before the material serials.
        /// </summary>
        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {
            var inDto = this.indexPassValidator.Query<Bill_SelfMadeIndex_Entity>(new DomainEntityContext<BillIndexEntity>(dbContext,
                new BillIndexEntity(entity.BillType, entity.BillNumberID)));
            // IsAllModify is not part of the reloaded data, so it is copied across from the pass
            // entity before the validations that take it as an argument.
            inDto.IsAllModify = entity.IsAllModify;
            //逻辑验证
            new CommonDomainValidator(dbContext).BeforeModifySaveIndexValidate(inDto.BillDate.LongDateFormatCN(), (BillType)inDto.BillType, inDto.SID, false, -999, inDto.BillNumberID, inDto.IsAllModify);
            var cutOffDateEntity = inDto.MapTo<Bill_SelfMadeIndex_Entity, CheckBillDateEntity>();
            //截止日期验证
            indexPassValidator.CheckBillDate(dbContext, cutOffDateEntity);
            //单据状态校验
            indexPassValidator.Pass_CheckAuditState(inDto.IfAudit);
            Post_Before_CheckSelfMade(dbContext, entity);
            // The three table names given here are the same ones that BillDraftTable returns.
            selfMadelPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = "Bill_SelfMadeIndex",
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = "Bill_SelfMadeReceiveBill",
                ProductTableName = "Bill_SelfMadeReceiveBill_Product"
            }
            );
            selfMadelPass.Pass_UpdateSelfMadeTaskBill(dbContext, entity);
            // The stock manager is created through the configuration for this db context as a
            // ReceiveBill_GoodsStockManager, and it is fed a GoodsStockEntity mapped from the
            // reloaded index.
            var manager = configuration.CreateProvider<IGoodsStockManager, ReceiveBill_GoodsStockManager>(dbContext);
            manager.Entity = inDto.MapTo<Bill_SelfMadeIndex_Entity, GoodsStockEntity>();
            manager.Execute();
            Post_Serial_SelfMadeProduct(dbContext, entity, inDto);
            Post_Serial_SelfMadeMaterial(dbContext, entity, inDto);
            return new BillHandleResult
            {
                BillNumberid = inDto.BillNumberID,
                Type = MsgType.WithOk,
                Message = $"编号为：{inDto.BillCode}的单据过账成功！"
            };
        }
        /// <summary>
        /// 记录虚入库
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        /// <param name="indexEntity"></param>
        void Post_Serial_SelfMadeProduct(IDbContext db, PassBillIndexEntity entity, Bill_SelfMadeIndex_Entity indexEntity)
        {
            // The product serial entity uses the in-warehouse KInID and the bill's EID, with WID
            // fixed at 0. Whole-bill modification goes through the AllModify variant instead of
            // generating serials afresh.
            var selfMadeEntity = new SelfMadeSerialPostEntity();
            selfMadeEntity.BillDate = indexEntity.BillDate;
            selfMadeEntity.BillNumberID = indexEntity.BillNumberID;
            selfMadeEntity.BillType = indexEntity.BillType;
            selfMadeEntity.DetailsTableName = "Bill_SelfMadeReceiveBill_Product";
            selfMadeEntity.KID = indexEntity.KInID;
            selfMadeEntity.EID = indexEntity.EID;
            selfMadeEntity.Poster = entity.Poster;
            selfMadeEntity.PostTime = entity.PostTime;
            selfMadeEntity.SID = indexEntity.SID;
            selfMadeEntity.WID = 0;

            if (entity.IsAllModify)
            {
                selfMadelPass.Post_AllModify_Serial_SelfMadeProduct(db, selfMadeEntity);
            }
            else
            {
                //生成序列号
                selfMadelPass.Post_Serial_SelfMadeProduct(db, selfMadeEntity);
            }

        }

        /// <summary>
        /// 记录虚出库
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        /// <param name="indexEntity"></param>
        void Post_Serial_SelfMadeMaterial(IDbContext db, PassBillIndexEntity entity, Bill_SelfMadeIndex_Entity indexEntity)
        {
            // The material serial entity also takes KID from KInID and leaves EID unset; it
            // differs from the product version by pointing at the material detail table.
            var selfMadeEntity = new SelfMadeSerialPostEntity();
            selfMadeEntity.BillDate = indexEntity.BillDate;
            selfMadeEntity.BillNumberID = indexEntity.BillNumberID;
            selfMadeEntity.BillType = indexEntity.BillType;
            selfMadeEntity.DetailsTableName = "Bill_SelfMadeReceiveBill";
            selfMadeEntity.KID = indexEntity.KInID;
            selfMadeEntity.Poster = entity.Poster;
            selfMadeEntity.PostTime = entity.PostTime;
            selfMadeEntity.SID = indexEntity.SID;
            selfMadeEntity.WID = 0;

            if (entity.IsAllModify)
            {
                selfMadelPass.Post_AllModify_Serial_SelfMadeMaterial(db, selfMadeEntity);
            }
            else
            {
                //生成序列号
                selfMadelPass.Post_Serial_SelfMadeMaterial(db, selfMadeEntity);
            }

        }

        private void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {
            // Thin wrapper that hands the pre-post self-made check to the domain service.
            domainService.Post_Before_CheckSelfMade(db, entity);
        }

        protected override IList<string> BillDraftTable()
        {
            // These are the same three tables that PassCore names when it clears draft flags.
            return new List<string>()
            {
               "Bill_SelfMadeIndex",
               "Bill_SelfMadeReceiveBill_Product",
               "Bill_SelfMadeReceiveBill",
            };
        }


        #region 整单修改框架方法
        protected override void AllModifyCoreFields()
        {
            // Field paths are listed at the top level and, prefixed with Products. or Details.,
            // for the child rows. Every entry is stored upper-cased.
            _AllModifyCoreFields = new List<string>(){
                "KInId".ToUpper(),
                "IsNormalCost".ToUpper(),
                "IsAutoGenerateMaterBill".ToUpper(),
                "KOutID".ToUpper(),
                "CargoID".ToUpper(),
                "IfTrashInStock".ToUpper(),
                "Products".ToUpper(),
                "Products.ID".ToUpper(),
                "Products.BillNumberID".ToUpper(),
                "Products.BillType".ToUpper(),
                "Products.KID".ToUpper(),
                "Products.WID".ToUpper(),
                "Products.CargoID".ToUpper(),
                "Products.PID".ToUpper(),
                "Products.ItemID".ToUpper(),
                "Products.FinishType".ToUpper(),
                "Products.Qty".ToUpper(),
                "Products.OtherFee".ToUpper(),
                "Products.Price".ToUpper(),
                "Products.Total".ToUpper(),
                "Products.ShareRate".ToUpper(),
                "Products.SelfMadeType".ToUpper(),
                "Products.FloatUnitRate".ToUpper(),
                "Products.FloatUID".ToUpper(),
                "Products.FloatQty".ToUpper(),
                "Products.Serial".ToUpper(),
                "Products.Remarks1".ToUpper(),
                "Products.Remarks2".ToUpper(),
                "Products.UID".ToUpper(),
                "Products.GoodsNumber".ToUpper(),
                "Products.ProduceDate".ToUpper(),
                "Products.ValidDate".ToUpper(),
                "Details".ToUpper(),
                "Details.ID".ToUpper(),
                "Details.BillNumberID".ToUpper(),
                "Details.BillType".ToUpper(),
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
            };
        }

        protected override void AllModifyCoreModifyPassBefore(SelfMadeReceiveBillIndex_SaveDto input, DomainEntityContext<Bill_SelfMadeIndex_Entity> context)
        {
            // The base step runs first. The extra work happens only under whole-bill modification,
            // and only when the original bill had its material bill generated automatically.
            base.AllModifyCoreModifyPassBefore(input, context);
            if (input.IsAllModify)//达到自定义条件才进行修改
            {
                // AllModifyInput holds the bill as it was before modification, and it is compared
                // here against the new input.
                var oldInput = input.AllModifyInput as SelfMadeReceiveBillIndex_SaveDto;
                if (oldInput.IsAutoGenerateMaterBill)
                {
                    if (input.IsAutoGenerateMaterBill)
                    {
                        // Existing product rows, those with ID greater than 0, must keep their
                        // workshop WID, because the linked material bill depends on it. New rows
                        // are not checked.
                        input.Products.Where(a => a.ID > 0).ToList().ForEach(product =>
                        {
                            if (oldInput.Products.FirstOrDefault(a => a.ID == product.ID).WID != product.WID)
                            {
                                // The row number shown is __RowIndex + 1, so the first grid row,
                                // with __RowIndex 0, is reported as row 1.
                                BillHandleResultException.ThrowError(true, "产成品第" + (product.__RowIndex + 1) + "行关联了领料单，不允许修改车间！");
                            }
                        });

                        // With the flag still on, the linked material bill is rebuilt from the new
                        // input inside the same db context.
                        _selfMadeMaterialSavePassProvider.AllModifyAutoGenerateMaterBill(context.dbContext, new PassBillIndexEntity()
                        {
                            BillNumberID = context.Entity.BillNumberID,
                            BillType = context.Entity.BillType,
                            IsAllModify = true
                        }, input);
                    }
                    else
                    {
                        //获取领料验收、拆卸装配领料验收、委外领料验收单据列表        
                        var query_sql = @"select * from Bill_SelfMadeIndex where frombillnumberid=@billnumberid and frombilltype=@billtype and importtype=-610";
                        var query_param = new { billNumberId = context.Entity.BillNumberID, billType = context.Entity.BillType };
                        // With the flag now off, the linked material bill found by
                        // FromBillNumberID, FromBillType and ImportType -610 is read into a delete
                        // parameter and then deleted through BillDeleteService.
                        BillDeleteService.BillAuditDeletePageParam pageParam = context.dbContext.QueryFirstOrDefault<BillDeleteService.BillAuditDeletePageParam>(query_sql, query_param, context.dbContext.Transaction);
                        var delete_service = new BillDeleteService();

                        try
                        {
                            var deleteResult = delete_service.DeleteWithTran(pageParam, SessionManager.EID, context.dbContext, false);
                            // A delete that returns a non-success state is turned into an error
                            // that carries the delete service's message.
                            if (deleteResult.State != BillHandleState.Success)
                            {
                                BillHandleResultException.ThrowError(true, "关联的领料单" + deleteResult.Message + "验收单不允许全面修改！");
                            }
                        }
                        catch (BillHandleResultException ex)
                        {
                            // An exception thrown by the delete itself is rethrown in the same
                            // message format, so the caller sees one consistent error in both
                            // cases.
                            BillHandleResultException.ThrowError(true, "关联的领料单" + ex.HandleResult.Message + "验收单不允许全面修改！");
                        }
                    }
                }
            }
        }

        protected override void AllModifyCoreValidation(SelfMadeReceiveBillIndex_SaveDto input)
        {
            // The checks run on a separate connection from dbFactory.Create, which is disposed at
            // the end of the using block. They read the links recorded for the original bill.
            using (var once_db = dbFactory.Create())
            {
                try
                {
                    var oldInput = input.AllModifyInput as SelfMadeReceiveBillIndex_SaveDto;
                    // These are the product row IDs present in the modified bill. Any original ID
                    // missing from this list is a deleted row.
                    var productIds = input.Products.Select(a => a.ID).ToList();
                    #region 生产费用分摊单验证
                    var sql = @"select ReceiveBillNumberID,ReceiveBillType,ReceiveBillID,PID,b.BillCode from Bill_SelfMadeShareFeeBill a inner join Bill_SelfMadeShareFeeIndex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype where a.ReceiveBillNumberID=@ReceiveBillNumberID and a.ReceiveBillType=@ReceiveBillType;";
                    var listMainTask = once_db.Query(sql, new { ReceiveBillNumberID = oldInput.BillNumberID, ReceiveBillType = oldInput.BillType });
                    if (listMainTask != null && listMainTask.Any())
                    {
                        // shareFeeBillId starts as the product row IDs that have production
                        // share-fee lines against this bill.
                        var shareFeeBillId = listMainTask.Select(a => (int)a.ReceiveBillID).ToList();
                        //关联子表验收单
                        if (oldInput.Products.Any(a => shareFeeBillId.Contains(a.ID) && a.ProductType == 0))
                        {
                            // Each shared row with ProductType 0 also protects the ProductType 1
                            // row that has the same RelativeProductRowID and whose PID equals its
                            // MainProductPID. For example, shared row 7 with MainProductPID 100
                            // and RelativeProductRowID 3 adds the ID of the ProductType 1 row with
                            // PID 100 and RelativeProductRowID 3.
                            foreach (var sideProduct in oldInput.Products.Where(a => shareFeeBillId.Contains(a.ID) && a.ProductType == 0))
                            {
                                shareFeeBillId.Add(oldInput.Products.FirstOrDefault(a => a.ProductType == 1 && a.PID == sideProduct.MainProductPID && a.RelativeProductRowID == sideProduct.RelativeProductRowID).ID);
                            }
                        }
                        //判断删除发出商品
                        var exceptIds = shareFeeBillId.Except(productIds);
                        if (exceptIds.Any())
                        {
                            var exceptProduct = oldInput.Products.FirstOrDefault(a => a.ID == exceptIds.First());
                            BillHandleResultException.ThrowError(true, string.Format("关联了生产费用分摊单【{0}】，原单商品【{1}】【{2}】已进行费用分摊，不允许修改该产成品及其关联主产成品！", listMainTask.FirstOrDefault(a => a.ReceiveBillID == exceptIds.First()).BillCode, exceptProduct.UserCode, exceptProduct.FullName));
                        }
                        // Protected rows that remain in the bill must keep their original PID.
                        foreach (var item in oldInput.Products.Where(a => shareFeeBillId.Contains(a.ID)))
                        {
                            if (item.PID != input.Products.SingleOrDefault(a => a.ID == item.ID).PID)
                            {
                                var oldProduct = oldInput.Products.FirstOrDefault(a => a.ID == item.ID);
                                BillHandleResultException.ThrowError(true, string.Format("关联了生产费用分摊单【{0}】，原单商品【{1}】【{2}】已进行费用分摊，不允许修改该产成品及其关联主产成品！", listMainTask.FirstOrDefault(a => a.ReceiveBillID == item.ID).BillCode, oldProduct.UserCode, oldProduct.FullName));
                            }
                        }
                        // The list is reset to the directly shared rows only, dropping the rows
                        // added above, before the scrap-not-stocked check.
                        shareFeeBillId = listMainTask.Select(a => (int)a.ReceiveBillID).ToList();
                        foreach (var item in oldInput.Products.Where(a => shareFeeBillId.Contains(a.ID)))
                        {
                            // When scrap is not to be stocked (IfTrashInStock), a shared row whose
                            // new FinishType is "2" is rejected. The bill code is looked up
                            // through the rows linked to that row by MainProductPID and
                            // RelativeProductRowID.
                            if (input.IfTrashInStock && input.Products.SingleOrDefault(a => a.ID == item.ID).FinishType == "2")
                            {
                                var ptype = oldInput.Products.FirstOrDefault(a => a.ID == item.ID);
                                var ids = oldInput.Products.Where(a => a.MainProductPID == ptype.PID && a.RelativeProductRowID == ptype.RelativeProductRowID).Select(a => a.ID).ToList();
                                BillHandleResultException.ThrowError(true, string.Format("关联了委外费用分摊单【{0}】，原单商品【{1}】【{2}】已进行费用分摊，勾选废品不入库时产成品完工类型不允许为废品！", listMainTask.FirstOrDefault(a => ids.Contains((int)a.ReceiveBillID)).BillCode, ptype.UserCode, ptype.FullName));
                            }
                        }
                    }
                    #endregion
                    #region 委外费用分摊单验证
                    // This finds the task bills behind this receive bill's product rows, together
                    // with their order index's ismain flag. The rework checks below run only if
                    // any of those bills is a main one.
                    sql = @"select Distinct a.billnumberid,a.billtype,b.ismain  from Bill_SelfMadeTaskBill_Product a
                                inner join Bill_SelfMadeOrderIndex b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType
                                inner join Bill_SelfMadeReceiveBill_Product c on c.TaskBillNumberID=a.BillNumberID and c.TaskBillType=a.BillType and c.TaskBillID=a.ID
                                where c.BillNumberId=@ReceiveBillNumberID and c.BillType=@ReceiveBillType;";
                    listMainTask = once_db.Query(sql, new { ReceiveBillNumberID = oldInput.BillNumberID, ReceiveBillType = oldInput.BillType });
                    if (listMainTask != null && listMainTask.Any())
                    {
                        if (listMainTask.Any(a => a.ismain == true))
                        {
                            //领料单
                            sql = @"select FromBillNumberId,FromBillType from Bill_SelfMadeTaskBill_Product
                                    where Frombillnumberid in (select a from dbo.f_split(@TaskBillNumberIDs,',')) and FromBilltype in (select a from dbo.f_split(@TaskBillTypes,',')) and Frombillnumberid>0 and FromBillType>0
                                    Group by FromBillNumberId,FromBillType Having COUNT(1)>0;";
                            var listchildTask = once_db.Query(sql, new { TaskBillNumberIDs = string.Join(",", oldInput.Products.Select(a => a.TaskBillNumberID)), TaskBillTypes = string.Join(",", oldInput.Products.Select(a => a.TaskBillType)) });
                            if (listchildTask != null && listchildTask.Any())
                            {
                                // Product rows with ProductType 1 whose task bill appears as the
                                // source of a child task are treated as reworked rows.
                                var taskBillnumberId = listchildTask.Select(a => (long)a.FromBillNumberId).ToList();
                                var oldRececiveIds = oldInput.Products.Where(a => a.ProductType == 1 && taskBillnumberId.Contains(a.TaskBillNumberID)).Select(a => a.ID);
                                //判断删除子表验收单
                                var exceptIds = oldRececiveIds.Except(productIds);
                                if (exceptIds.Any())
                                {
                                    var oldProduct = oldInput.Products.FirstOrDefault(a => a.ID == exceptIds.First());
                                    BillHandleResultException.ThrowError(true, string.Format("原单商品【{0}】【{1}】产成品已被返工，不允许删除！", oldProduct.UserCode, oldProduct.FullName));
                                    //主表逻辑由框架修改时验证
                                }
                                // This test uses the original row's FinishType of "2" together
                                // with the new IfTrashInStock setting.
                                if (oldInput.Products.Any(a => oldRececiveIds.Contains(a.ID) && a.FinishType == "2" && input.IfTrashInStock == true))
                                {
                                    var oldProduct = oldInput.Products.FirstOrDefault(a => oldRececiveIds.Contains(a.ID) && a.FinishType == "2" && input.IfTrashInStock == true);
                                    BillHandleResultException.ThrowError(true, string.Format("原单商品【{0}】【{1}】产成品已被返工，不允许修改废品不入库！", oldProduct.UserCode, oldProduct.FullName));
                                }
                                // Reworked rows that remain in the bill must keep their PID, Qty
                                // and FinishType exactly as they were.
                                foreach (var item in oldInput.Products.Where(a => productIds.Contains(a.ID) && oldRececiveIds.Contains(a.ID)))
                                {
                                    var product = input.Products.SingleOrDefault(a => a.ID == item.ID);
                                    if (item.PID != product.PID || item.Qty != product.Qty || item.FinishType != product.FinishType)
                                    {
                                        BillHandleResultException.ThrowError(true, string.Format("原单商品【{0}】【{1}】产成品已被返工，不允许修改产成品编号、产成品名称、完工类型、验收数量！", oldInput.Products.FirstOrDefault(a => a.ID == item.ID).UserCode, oldInput.Products.FirstOrDefault(a => a.ID == item.ID).FullName));
                                    }
                                }
                            }

                        }
                    }
                    #endregion

                }
                catch (Exception ex)
                {
                    // Exceptions from the checks are rethrown after the using block has disposed
                    // the separate connection.
                    throw ex;
                }
            }
        }

        protected override void CreateModifyTempTable(SelfMadeReceiveBillIndex_SaveDto input, IDbContext db)
        {
            // The base tables are created first. This bill then adds four ## global temp tables
            // named with Table_Suffix, holding the index, product, material and serial snapshots.
            base.CreateModifyTempTable(input, db);

            var mover_sql = $@"CREATE TABLE ##ModifyTable_SelfMadeIndex_{Table_Suffix} (BillnumberId BigInt, BillType Int,iftrashinstock bit,PostTime datetime);
                         CREATE TABLE ##ModifyTable_SelfMadeReceiveBill_Product_{Table_Suffix} (BillnumberId BigInt, BillType Int,ID INT,FinishType int,PID INT,KID INT,Qty NUMERIC(28,8),FloatQty  NUMERIC(28,8),CargoID int,ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),ShowOrder INT );
                         CREATE TABLE ##ModifyTable_SelfMadeReceiveBill_Detail_{Table_Suffix} (BillnumberId BigInt, BillType Int,ID INT,PID INT,Qty NUMERIC(28,8),FloatQty  NUMERIC(28,8),ItemID int,GoodsNumber NVARCHAR(200),ProduceDate NVARCHAR(200),ValidDate NVARCHAR(200),ShowOrder INT );
                         CREATE TABLE ##ModifyTable_SelfMadeReceiveBill_Serial_{Table_Suffix} (BillnumberId BigInt, BillType Int,BillDetailID int,Serial NVARCHAR(200),InOrOut int );";

            db.Execute(mover_sql, null, db.Transaction);

            // PostTime is read from the stored index row rather than from the DTO, so the
            // pre-modify post time survives for AllModifyCommit_Before to restore.
            mover_sql = $@"INSERT INTO ##ModifyTable_SelfMadeIndex_{Table_Suffix} (BillnumberId, BillType,iftrashinstock,PostTime) VALUES (@BillnumberId,@BillType,@iftrashinstock,(select posttime from Bill_SelfMadeIndex where billnumberid=@BillnumberId and billtype=@BillType))";

            db.Execute(mover_sql, input, db.Transaction);

            mover_sql = $@"INSERT INTO ##ModifyTable_SelfMadeReceiveBill_Product_{Table_Suffix} (BillnumberId, BillType,ID,FinishType,PID,KID,Qty,FloatQty,CargoID,ItemID,GoodsNumber,ProduceDate,ValidDate,ShowOrder) VALUES (@BillnumberId,@BillType,@ID,@FinishType,@PID,@KID,@Qty,@FloatQty,@CargoID,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,@__RowIndex)";

            // BillNumberID and BillType are stamped onto every product row first, because the
            // insert reads them as row parameters.
            input.Products.ForEach(a => { a.BillNumberID = input.BillNumberID; a.BillType = input.BillType.ToInt(); });

            // The product list is the parameter source for this insert, and __RowIndex fills
            // ShowOrder.
            db.Execute(mover_sql, input.Products, db.Transaction);

            mover_sql = $@"INSERT INTO ##ModifyTable_SelfMadeReceiveBill_Detail_{Table_Suffix} (BillnumberId, BillType,ID,PID,Qty,FloatQty,ItemID,GoodsNumber,ProduceDate,ValidDate,ShowOrder) VALUES (@BillnumberId,@BillType,@ID,@PID,@Qty,@FloatQty,@ItemID,@GoodsNumber,@ProduceDate,@ValidDate,@__RowIndex)";

            // Material rows are stamped the same way before their insert.
            input.Details.ForEach(a => { a.BillNumberID = input.BillNumberID; a.BillType = input.BillType.ToInt(); });

            db.Execute(mover_sql, input.Details, db.Transaction);

            mover_sql = $@"INSERT INTO ##ModifyTable_SelfMadeReceiveBill_Serial_{Table_Suffix} (BillnumberId, BillType,BillDetailID,Serial,InOrOut) VALUES (@BillnumberId,@BillType,@BillDetailID,@Serial,@InOrOut)";
            // Product serial strings are split on the 'я' character, and empty pieces are dropped.
            // For example, "A1яA2" yields two rows with InOrOut 0, while an empty Serial yields
            // none.
            var product_sl = input.Products.SelectMany(a =>
            {
                return a.Serial.Split('я').Select(b => new
                {
                    BillnumberId = input.BillNumberID,
                    BillType = input.BillType,
                    BillDetailID = a.ID,
                    Serial = b,
                    InOrOut = 0
                });
            }).Where(a => !string.IsNullOrEmpty(a.Serial));
            db.Execute(mover_sql, product_sl, db.Transaction);

            mover_sql = $@"INSERT INTO ##ModifyTable_SelfMadeReceiveBill_Serial_{Table_Suffix} (BillnumberId, BillType,BillDetailID,Serial,InOrOut) VALUES (@BillnumberId,@BillType,@BillDetailID,@Serial,@InOrOut)";
            // Material serials are split in the same way but get InOrOut 1, which lets later
            // queries tell inbound product serials apart from material serials.
            var material_sl = input.Details.SelectMany(a =>
            {
                return a.Serial.Split('я').Select(b => new
                {
                    BillnumberId = input.BillNumberID,
                    BillType = input.BillType,
                    BillDetailID = a.ID,
                    Serial = b,
                    InOrOut = 1
                });
            }).Where(a => !string.IsNullOrEmpty(a.Serial));
            db.Execute(mover_sql, material_sl, db.Transaction);
        }

        /// <summary>
        /// Calls the Gp_RedWord stored procedure for this bill with the current session EID, an
        /// empty reason and isAllModify set to 1. The return code and message come back through
        /// output parameters.
        /// </summary>
        protected override void RedBill(Bill_SelfMadeIndex_Entity entity, IDbContext db)
        {
            var parms = new SqlDbParameters();
            parms.Add("@intBlueBillNumberID", entity.BillNumberID);
            parms.Add("@intEID", SessionManager.EID);
            parms.Add("@strRedReason", "");
            parms.Add("@intBillType", entity.BillType);
            parms.Add("@isAllModify", 1);
            parms.Add("@intReturn", 0, direction: ParameterDirection.Output, dbType: DbType.Int32);
            parms.Add("@strMsg", string.Empty, direction: ParameterDirection.Output, dbType: DbType.String);
            db.Execute("Gp_RedWord", parms, db.Transaction, 3600, CommandType.StoredProcedure);
            var result = parms.Get<int>("@intReturn");
            var msg = parms.Get<string>("@strMsg");
            // An error is raised only when the return code is non-zero and a message is also
            // present. A return of -1 with an empty message therefore passes silently.
            if (result != 0 && !string.IsNullOrEmpty(msg))
            {
                BillHandleResultException.ThrowError(true, msg);
            }
        }

        protected override void DeleteRedBill(Bill_SelfMadeIndex_Entity entity, IDbContext db)
        {
            // Each red-word pairing in which this bill is the blue bill is read as one
            // comma-separated id list. For example, red 501 and blue 500 give "501,500".
            var sql = @"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         where BlueBillNumberId = @intBillNumberId and BillType = @intBillType ";
            var parms = new SqlDbParameters();
            parms.Add("@intBillNumberID", entity.BillNumberID);
            parms.Add("@intBillType", entity.BillType);
            foreach (var item in db.Select(sql, parms, db.Transaction))
            {
                var billids = item.GetValue<string>("billids");
                parms = new SqlDbParameters();
                parms.Add("@intBillNumberID", entity.BillNumberID);
                parms.Add("@BillType", entity.BillType);
                // Stock, list, workshop, allot, subcontract and first-stock rows are deleted for
                // both ids. Serial and bill-table rows are removed only for the paired bill,
                // because of the NOT IN and <> filters on this bill's id.
                db.Execute(string.Format(@"      
                                    DELETE FROM dbo.main_inoutstocktable WHERE BillNumberId in ({0}) AND BillType=@BillType
                                    DELETE FROM dbo.main_listtable WHERE BillNumberId in ({1}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_workshop WHERE BillNumberId in ({2}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_allot WHERE BillNumberId in ({3}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_subcontract WHERE BillNumberId in ({4}) AND BillType=@BillType
                                    DELETE FROM dbo.main_inoutstocktable_first WHERE BillNumberId in ({5}) AND BillType=@BillType
                                    DELETE Main_InoutPtypeSerial  WHERE BillNumberId in ({6}) AND BillType=@BillType  AND BillNumberID<>@intBillNumberID
                                    delete from Main_InoutPtypeSerial where BillNumberID=@intBillNumberID and BillType=@BillType and not exists (select Serial from ##ModifyTable_SelfMadeReceiveBill_Serial_{7} c where Main_InoutPtypeSerial.billnumberid=c.BillNumberID and Main_InoutPtypeSerial.billtype=c.BillType and Main_InoutPtypeSerial.Serial=C.Serial)
	                                --删除正转废的
                                    delete from Main_InoutPtypeSerial where BillNumberID=@intBillNumberID and BillType=@BillType and exists (select Serial from ##ModifyTable_SelfMadeReceiveBill_Serial_{8} c inner join ##ModifyTable_SelfMadeReceiveBill_Product_{9} d ON c.BillNumberID=d.BillNumberId AND c.BillDetailID=d.ID inner join ##ModifyTable_SelfMadeIndex_{10} e on d.billnumberid=e.billnumberid and e.billtype=d.billtype where d.FinishType=2 and e.iftrashinstock=1 and Main_InoutPtypeSerial.billnumberid=c.BillNumberID and Main_InoutPtypeSerial.billtype=c.BillType and Main_InoutPtypeSerial.Serial=C.Serial and c.inorout=0)

                                    DELETE {11} WHERE BillNumberId in ({12}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {13} WHERE BillNumberId in ({14}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {15} WHERE BillNumberId in ({16}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {17} WHERE BillNumberId in ({18}) AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {19} WHERE BillNumberId in ({20}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
	                                DELETE {21} WHERE BillNumberId in ({22}) AND BillType=@BillType AND BillNumberID NOT IN (@intBillNumberID)
                                    DELETE Bill_MulAccount WHERE BillNumberId in ({23}) AND BillType = @BillType AND BillNumberID NOT IN (@intBillNumberID)

                                    
	                                ", billids, billids, billids, billids, billids, billids, billids, Table_Suffix, Table_Suffix, Table_Suffix, Table_Suffix
                    , BillTypeOfTable.GetIndexTable(entity.BillType.ToBillType()), billids, BillTypeOfTable.GetDetailTable2(entity.BillType.ToBillType()),
                    billids, BillTypeOfTable.GetDetailTable(entity.BillType.ToBillType()), billids, BillTypeOfTable.GetSerialDetailTable(entity.BillType.ToBillType()),
                    billids, BillTypeOfTable.GetUserdefineIndexTable(entity.BillType.ToBillType()), billids, BillTypeOfTable.GetUserDefineDetailTable(entity.BillType.ToBillType()), billids, billids), parms, db.Transaction);
            }
            // After the loop, the pairing rows themselves are removed, matching this bill on
            // either side of the pair.
            sql = @"DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID = @BillNumberId or RedBillNumberID = @BillNumberId) AND BillType=@BillType";
            parms = new SqlDbParameters();
            parms.Add("@BillNumberId", entity.BillNumberID);
            parms.Add("@BillType", entity.BillType);
            db.Execute(sql, parms, db.Transaction);
        }

        protected override void SetBlueBillDraft(Bill_SelfMadeIndex_Entity entity, IDbContext db)
        {
            // Resets Redword to 0 and Draft to 1 for this bill in its index table and both detail
            // tables, all in one batch.
            var sql = string.Format(@"UPDATE {0} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {1} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;
                                UPDATE  {2} SET Redword=0,Draft=1
                                WHERE BillNumberId = @intBillNumberId and BillType = @intBillType;", BillTypeOfTable.GetIndexTable(entity.BillType.ToBillType()),
                BillTypeOfTable.GetDetailTable(entity.BillType.ToBillType()), BillTypeOfTable.GetDetailTable2(entity.BillType.ToBillType()));
            var parms = new SqlDbParameters();
            parms.Add("@intBillNumberID", entity.BillNumberID);
            parms.Add("@intBillType", entity.BillType);
            db.Execute(sql, parms, db.Transaction);
        }
        protected override void DropModifyTempTable(IDbContext db)
        {
            // The Mod_TempTableSuffix rows are deleted first, because that statement reads the
            // index temp table that the following statements drop.
            var delMod = $@"delete from Mod_TempTableSuffix where billnumberid in (select billnumberid from ##ModifyTable_SelfMadeIndex_{Table_Suffix}) and billtype in (select billtype from ##ModifyTable_SelfMadeIndex_{Table_Suffix});
                         drop TABLE ##ModifyTable_SelfMadeIndex_{Table_Suffix};
                         drop TABLE ##ModifyTable_SelfMadeReceiveBill_Product_{Table_Suffix};
                         drop TABLE ##ModifyTable_SelfMadeReceiveBill_Detail_{Table_Suffix};
                         drop TABLE ##ModifyTable_SelfMadeReceiveBill_Serial_{Table_Suffix};";
            db.Execute(delMod, null, db.Transaction);
        }
        protected override void AllModifyCommit_Before(IDbContext db)
        {
            // Post times are restored from the snapshot onto the index and stock tables. Linked
            // material bills with ImportType -610 are set to one second before this bill's post
            // time and bill time, then their stock rows copy those values. For example, a snapshot
            // post time of T gives the linked bill T minus one second.
            var sqlstr = @"update A set a.posttime=b.posttime
                        from Bill_SelfMadeIndex A inner join ##ModifyTable_SelfMadeIndex_" + Table_Suffix + @" B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from Main_InOutStockTable A inner join ##ModifyTable_SelfMadeIndex_" + Table_Suffix + @" B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_workshop A inner join ##ModifyTable_SelfMadeIndex_" + Table_Suffix + @" B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_allot A inner join ##ModifyTable_SelfMadeIndex_" + Table_Suffix + @" B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_subcontract A inner join ##ModifyTable_SelfMadeIndex_" + Table_Suffix + @" B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update A set a.posttime=b.posttime
                        from main_inoutstocktable_first A inner join ##ModifyTable_SelfMadeIndex_" + Table_Suffix + @" B on A.billnumberid=B.billnumberid and A.billtype=B.billtype;

                        update a set a.posttime=dateadd(ss,-1,b.posttime),a.billtime=(select dateadd(ss,-1,c.BillTime) from Bill_SelfMadeIndex c where c.billnumberid=b.BillNumberID and c.billtype=b.billtype )
                        from Bill_SelfMadeIndex a
                        inner join ##ModifyTable_SelfMadeIndex_" + Table_Suffix + @" b on a.FromBillNumberID=b.BillNumberID and a.FromBillType=b.BillType
                        where a.ImportType = -610;

                        update A set a.posttime=b.posttime,a.billtime=b.BillTime
                        from Main_InOutStockTable A 
                        inner join Bill_SelfMadeIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SelfMadeIndex_" + Table_Suffix + @" c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -610;

                        update A set a.posttime=b.posttime,a.billtime=b.BillTime
                        from main_inoutstocktable_workshop A 
                        inner join Bill_SelfMadeIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SelfMadeIndex_" + Table_Suffix + @" c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -610;

                        update A set a.posttime=b.posttime,a.billtime=b.BillTime
                        from main_inoutstocktable_allot A 
                        inner join Bill_SelfMadeIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SelfMadeIndex_" + Table_Suffix + @" c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -610;

                        update A set a.posttime=b.posttime,a.billtime=b.BillTime
                        from main_inoutstocktable_subcontract A 
                        inner join Bill_SelfMadeIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SelfMadeIndex_" + Table_Suffix + @" c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -610;

                        update A set a.posttime=b.posttime,a.billtime=b.BillTime
                        from main_inoutstocktable_first A 
                        inner join Bill_SelfMadeIndex b on A.BillNumberId=b.BillNumberId and a.BillType=b.BillType
                        inner join ##ModifyTable_SelfMadeIndex_" + Table_Suffix + @" c on b.FromBillNumberID=c.BillNumberID and b.FromBillType=c.BillType
                        where b.ImportType = -610;";
            db.Execute(sqlstr, null, db.Transaction);

            // Share-fee stock rows are re-pointed to the warehouse and cargo now stored on the
            // matching receive product rows, found through the bill id and type held in
            // AllModifyBillNumberId and AllModifyBillType.
            sqlstr = @"update A set A.Kid=C.KID,A.CargoId=C.CargoId
                    from Main_InOutStockTable A 
                    inner join Bill_SelfMadeShareFeeBill B on A.Billnumberid=B.Billnumberid and A.billtype=B.Billtype AND A.ID=B.ID
                    inner join Bill_SelfMadeReceiveBill_Product C on B.ReceiveBillNumberID=C.BillnumberId and B.ReceiveBillType=C.BillType and B.ReceiveBillID=C.ID
                    where C.BillnumberId=@BillnumberId and C.BillType=@BillType;
                    update A set A.Kid=C.KID,A.CargoId=C.CargoId
                    from main_inoutstocktable_allot A 
                    inner join Bill_SelfMadeShareFeeBill B on A.Billnumberid=B.Billnumberid and A.billtype=B.Billtype AND A.ID=B.ID
                    inner join Bill_SelfMadeReceiveBill_Product C on B.ReceiveBillNumberID=C.BillnumberId and B.ReceiveBillType=C.BillType and B.ReceiveBillID=C.ID
                    where C.BillnumberId=@BillnumberId and C.BillType=@BillType;
                    update A set A.Kid=C.KID,A.CargoId=C.CargoId
                    from main_inoutstocktable_first A 
                    inner join Bill_SelfMadeShareFeeBill B on A.Billnumberid=B.Billnumberid and A.billtype=B.Billtype AND A.ID=B.ID
                    inner join Bill_SelfMadeReceiveBill_Product C on B.ReceiveBillNumberID=C.BillnumberId and B.ReceiveBillType=C.BillType and B.ReceiveBillID=C.ID
                    where C.BillnumberId=@BillnumberId and C.BillType=@BillType;";
            db.Execute(sqlstr, new { BillnumberId = AllModifyBillNumberId, BillType = AllModifyBillType }, db.Transaction);
            // The base commit preparation runs last, after the snapshot-based fixes.
            base.AllModifyCommit_Before(db);
        }

        /// <summary>
        /// This override is empty: nothing extra runs before the modify save for this bill type.
        /// </summary>
        protected override void AllModifySaveBefore(DomainEntityContext<Bill_SelfMadeIndex_Entity> context)
        {

        }

        /// <summary>
        /// Header changes are pushed through the Web_UpdateBill stored procedure with isAllModify
        /// set to 1. Then, for each inbound product serial of this bill, the current-serial
        /// record's LastBuyEID is set to this bill's EID.
        /// </summary>
        protected override void AllModifySaveAfter(DomainEntityContext<Bill_SelfMadeIndex_Entity> context, SelfMadeReceiveBillIndex_SaveDto input)
        {
            var entity = context.Entity;
            var err = string.Empty;
            var param = new SqlDbParameters();
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@BillNumberId", entity.BillNumberID);
            param.Add("@BillDate", entity.BillDate);
            param.Add("@BillCode", entity.BillCode);
            param.Add("@EID", entity.EID);
            param.Add("@Explain", entity.Explain);
            param.Add("@Comment", entity.Comment);
            param.Add("@AlertDay", 9999);
            param.Add("@DID", entity.DID);
            param.Add("@Linkman", string.Empty);
            param.Add("@Linktel", string.Empty);
            param.Add("@Linkaddr", string.Empty);
            param.Add("@Wxman", null);
            param.Add("@Errdes", string.Empty);
            param.Add("@BillType", entity.BillType);
            param.Add("@SID", entity.SID);
            param.Add("@Monthmodifyday", 0);
            param.Add("@isAllModify", 1);
            param.Add("@intReturn", 0, direction: ParameterDirection.Output, dbType: DbType.Int32);
            param.Add("@strMsg", string.Empty, direction: ParameterDirection.Output, dbType: DbType.String);
            context.dbContext.Execute("Web_UpdateBill", param, context.dbContext.Transaction, commandType: CommandType.StoredProcedure);
            var result = param.Get<int>("@intReturn");
            err = param.Get<string>("@strMsg");
            // Only a negative return code is treated as failure. Zero and positive codes pass, and
            // the message is wrapped in brackets.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(true, string.Format("【{0}】", err));
            }
            // A serial is skipped when a later, non-draft, non-red bill of one of the listed types
            // with KInID greater than 0 also carries it.
            var sql = string.Format(@"UPDATE Main_CruPtypeSerial
                SET LastBuyEID=b.EID
                FROM 
                (
	                SELECT a.Serial,c.EID,c.Posttime
	                FROM {0} a
	                INNER JOIN {1} b
	                ON a.BillNumberID=b.BillNumberId
	                AND a.BillDetailID=b.ID
	                INNER JOIN {2} c
	                ON b.BillNumberId=c.BillNumberId
	                AND b.BillType=c.BillType
	                WHERE a.BillNumberID=@intBillNumberID and a.InorOut=0
                ) b
                WHERE Main_CruPtypeSerial.Serial=b.Serial
                AND NOT EXISTS(
	                SELECT x.Serial FROM Main_InoutPtypeSerial x
	                INNER JOIN V_Serial_BillIndex y
	                ON x.BillNumberID=y.BillNumberId AND x.BillType=y.BillType
	                WHERE y.Draft=0 AND y.RedWord=0 AND x.Serial=b.Serial
	                AND y.Posttime>b.Posttime
                    AND x.KInID>0
                    AND y.BillType IN (34,161,201,14,16,45,215,160,705,804)
                )", BillTypeOfTable.GetSerialDetailTable(context.Entity.BillType.ToBillType()),
                BillTypeOfTable.GetDetailTable2(context.Entity.BillType.ToBillType()),
                BillTypeOfTable.GetIndexTable(context.Entity.BillType.ToBillType()));
            context.dbContext.Execute(sql, new { intBillNumberID = context.Entity.BillNumberID }, context.dbContext.Transaction);
            // The base after-save step runs only after both database updates have succeeded.
            base.AllModifySaveAfter(context, input);
        }

        protected override void RecordBillOperationLog(Bill_SelfMadeIndex_Entity input, int eid, BillOperationType type)
        {
            // The log entry records the bill's own EID separately from eid, the operator passed
            // in, and adds the client IP taken from the domain service.
            var domainSerive = new BillPublicService.CommonDomain.CommonDomainService();
            domainSerive.RecordBillOperationLog(new HashObject() {
                {"billnumberid",input.BillNumberID },
                {"billtype",input.BillType },
                {"billcode",input.BillCode },
                {"billdate",input.BillDate },
                {"eid",input.EID },
                {"did",input.DID },
                {"operationtype",type },
                {"operateeid",eid },
                {"draft",input.Draft },
                {"ip",domainSerive.GetIP() }
            });
        }
        #endregion
    }
}
