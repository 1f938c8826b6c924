/*
 * Saves and posts subcontract material-return bills. PrepareData fills defaults on the incoming
 * DTO: the return store, the summary text, the unit, the maker name and the totals. ToEntity turns
 * the DTO into the domain entity. AuditValidation and SubmitAudit check the stored audit status
 * and run the audit rules. SaveCore persists the bill and then its custom columns, attachments and
 * code seed. PassCore reloads the stored bill and, after validation, updates the draft tables, the
 * task bill, stock and serial records. The hooks share the inherited configuration and userConfig
 * and the BillAppUtils built in the constructor.
 */
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterialBack;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Linq;
using TelriDor.DbConnection;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack
{
    /// <summary>
    /// Return-bill provider that plugs the subcontract material-return DTO and entity into the
    /// shared subcontract save-and-post base.
    /// </summary>
    public class SubcontractMaterialBackBillSavePassProvider : SubcontractBaseBillPassVchProvider<SubcontractMaterialBackBillIndex_SaveDto, SubcontractMaterialBackBillIndex_Entity>, IPerThreadDependency
    {
        /// <summary>
        /// 退料单域服务接口对象
        /// </summary>
        protected readonly ISubcontractMaterialBackDomainService domainService;
        /// <summary>
        /// Subcontract posting service; PassCore and Post_Serial_SelfMadeMaterial use it for the
        /// draft update, the task-bill update and serial posting.
        /// </summary>
        private ISubcontractBillPassService subcontractPass;

        /// <summary>
        /// Helper for maker lookup, custom columns, attachments and bill-code seeds; it is built in
        /// the constructor rather than injected.
        /// </summary>
        private BillAppUtils billAppUtils;

        public SubcontractMaterialBackBillSavePassProvider(IBillPassVchConfiguration passVchConfiguraction, IDbContextFactory factory, IBillIndexPassValidation indexPassValidator, ISubcontractMaterialBackDomainService domainService, ISubcontractBillPassService subcontractPass)
            : base(passVchConfiguraction, factory, indexPassValidator)
        {
            this.domainService = domainService;
            // BillAppUtils is built from inherited members (logger, defineManager, dbFactory,
            // session), so it gets whatever values those hold once the base constructor has run.
            this.billAppUtils = new BillAppUtils(this.logger, this.defineManager, this.dbFactory, this.session);
            this.subcontractPass = subcontractPass;
        }

        #region SaveAndPassBillProvider<SubcontractMaterialBackBillIndex_SaveDto, SubcontractMaterialBackBillIndex_Entity>重写
        /// <summary>
        /// 重写InitializeConfiguration
        /// </summary>
        public override void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {
            // Turns on draft-quantity handling in the shared settings, then lets the base apply
            // the optional action.
            this.configuration.Settings.IsDraftQty = true; // 是否支持采购、销售草稿数量结束优先
            base.InitializeConfiguration(action);
        }

        /// <summary>
        /// 准备传递的参数信息
        /// </summary>
        protected override void PrepareData(SubcontractMaterialBackBillIndex_SaveDto obj)
        {
            // When no return store is chosen (KInID zero or negative) and at least one material
            // line exists, the first line's store fills the header. For example, KInID 0 with a
            // first line of KID 12 gives KInID 12.
            if (obj.KInID <= 0 && obj.Details != null && obj.Details.Any())
            {
                var detail = obj.Details.FirstOrDefault();
                obj.KInID = detail.KID;
                obj.KInFullName = detail.KFullName;
            }
            // The summary is computed from the DTO as it stands at this point: Products, Details,
            // DealBName and EFullName.
            obj.Comment = AutoCreateComment(obj);

            // The bill's unit is always taken from DealBID, replacing any BID the client sent.
            obj.BID = obj.DealBID;

            DealChecke(obj);

            // Must run after the header fields are set; it overwrites the three totals from the
            // material lines.
            DealQtyAndMoney(obj);
        }

        private void DealChecke(SubcontractMaterialBackBillIndex_SaveDto input)
        {
            // The maker name is looked up only for new bills (BillNumberID zero or less); an
            // existing bill keeps the MakerName it came with.
            if (input.BillNumberID <= 0)
            {
                var makerName = string.Empty;
                billAppUtils.FetchCheckeId(input.Maker, ref makerName);
                input.MakerName = makerName;
            }
        }
        /// <summary>
        /// Builds the summary text in priority order. With an empty comment and a task-bill code,
        /// the task template is used (code, first material, EFullName). Otherwise, with an empty
        /// comment and AutoCreateresume on, the unit template is used (DealBName, first material,
        /// EFullName). A non-empty comment is returned unchanged; in every other case the result is
        /// empty.
        /// </summary>
        private string AutoCreateComment(SubcontractMaterialBackBillIndex_SaveDto dto)
        {
            var sourceComment = dto.Comment; // 原单据摘要
            // Null product or detail lists are replaced by empty lists, so the rest of the method
            // never has to test for null.
            var sourceProducts = dto.Products ?? new List<SubcontractMaterialBackBill_Product_SaveDto>();  // 原单据产品
            var sourceDetails = dto.Details ?? new List<SubcontractMaterialBackBill_Material_SaveDto>(); // 原单据物料信息

            string materialName = "";
            string brName = "";
            string billCode = "";
            // The task-bill code comes from the lowest __RowIndex product that has a non-empty
            // TaskBillCode; when no product has one, billCode stays "".
            var taskBillProduct = sourceProducts.Where(item => !string.IsNullOrEmpty(item.TaskBillCode)).OrderBy(m => m.__RowIndex).FirstOrDefault(); // 任务单产品信息

            if (taskBillProduct != null)
            {
                billCode = taskBillProduct.TaskBillCode;
            }
            // Material and unit names come from the first detail only; with no details, both
            // templates get empty names.
            if (sourceDetails.Count > 0)
            {
                materialName = sourceDetails[0].FullName;
                brName = dto.DealBName;
            }
            if (string.IsNullOrEmpty(sourceComment) && billCode != "")
            {
                return string.Format("【{0}】进行退料【{1}】操作：{2}", billCode, materialName, dto.EFullName);
            }
            if (string.IsNullOrEmpty(sourceComment) && this.userConfig.AutoCreateresume)
            {
                return string.Format("从【{0}】退出物料【{1}】等：{2}", brName, materialName, dto.EFullName);
            }
            else if (!string.IsNullOrEmpty(sourceComment))
            {
                return sourceComment;
            }

            return string.Empty;
        }

        /// <summary>
        /// Rebuilds TotalQty, TotalMoney and NTotalMoney from scratch. Details must not be null
        /// here, because the loop has no null check.
        /// </summary>
        private void DealQtyAndMoney(SubcontractMaterialBackBillIndex_SaveDto input)
        {
            input.TotalQty = 0m;
            input.TotalMoney = 0m;
            input.NTotalMoney = 0m;

            foreach (var childDetail in input.Details)
            {
                // Each line's Qty is rounded with ToQty and written back before it is summed, so
                // the header total matches the stored line quantities.
                childDetail.Qty = Convert.ToDecimal(childDetail.Qty).ToQty();
                input.TotalQty += Convert.ToDecimal(childDetail.Qty);
                // Both money totals come from CostTotal. For example, lines with CostTotal 10 and
                // 5.5 give 15.5 for both TotalMoney and NTotalMoney.
                input.TotalMoney += Convert.ToDecimal(childDetail.CostTotal);
                input.NTotalMoney += Convert.ToDecimal(childDetail.CostTotal);
            }
        }

        /// <summary>
        /// 审核验证
        /// </summary>
        protected override BillHandleResult AuditValidation(SubcontractMaterialBackBillIndex_SaveDto input, DomainEntityContext<SubcontractMaterialBackBillIndex_Entity> doMainContext)
        {
            var ifAudit = IfAuditStatus.OriginalDraft;
            var provider = IocInstance.Resolve<IBillAuditingProvider>("");
            var dto = new QueryBillStatusDto
            {
                BillnumberID = input.BillNumberID,
                BillType = input.BillType,
            };

            // The status read from the database replaces the OriginalDraft default and is copied
            // into the DTO's IfAudit.
            ifAudit = provider.QueryBillStatus(doMainContext.dbContext, dto);
            input.IfAudit = (int)ifAudit;

            // A rejected or already approved bill being saved again is reset to IfAudit 0, which
            // SubmitAudit treats as "run the audit".
            if (ifAudit == IfAuditStatus.TurnDown || ifAudit == IfAuditStatus.AuditedPass)
            {
                input.IfAudit = (int)0;
            }
            // The entity gets the same IfAudit as the DTO, so what is saved matches the decision
            // above.
            doMainContext.Entity.IfAudit = input.IfAudit;

            // A bill that is waiting for audit or under audit cannot be changed; the error result
            // carries the bill code in its message.
            if (ifAudit == IfAuditStatus.WaitAudit || ifAudit == IfAuditStatus.Auditing)
            {
                return new BillHandleResult
                {
                    BillNumberid = input.BillNumberID,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", input.BillCode)
                };
            }

            return new BillHandleResult
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk
            };
        }

        /// <summary>
        /// 审核
        /// </summary>
        protected override BillHandleResult SubmitAudit(SubcontractMaterialBackBillIndex_SaveDto input, DomainEntityContext<SubcontractMaterialBackBillIndex_Entity> doMainContext)
        {
            var provider = IocInstance.Resolve<IBillAuditingProvider>("");
            //判断是否触发审单
            if (input.IfAudit != (int)1)
            {
                // The mapper is configured on every call. MaterialTotalQty is the sum of the
                // entity's detail Qty values, and detail entities map onto audit detail params.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SubcontractMaterialBackBillIndex_Entity, AuditingReasonParams>()
                     .ForMember(a => a.MaterialTotalQty, g => g.MapFrom(d => d.Details.Sum(c => c.Qty)))
                     ;

                    configExpression.CreateMap<SubcontractMaterialBackBill_Material_Entity, AuditingReasonDetailsParams>();
                });
                // The entity is mapped first; the Details and SourceDetails lists built below then
                // replace what the mapping produced.
                var res = config.CreateMapper().Map<AuditingReasonParams>(doMainContext.Entity);
                var list = new List<AuditingReasonDetailsParams>();

                // Products must not be null here. Each product contributes only its name and row
                // index to the audit details.
                foreach (var entity in input.Products)
                {
                    var product = new AuditingReasonDetailsParams();
                    product.Fullname = entity.FullName;
                    product.__RowIndex = entity.__RowIndex;
                    list.Add(product);
                }

                var sourceDetails = new List<AuditingReasonDetailsParams>();
                // Each material line passes its name and, as FromBillNumberId, its
                // TaskBillNumberID, so the rules can see the source task bill.
                foreach (var entity in input.Details)
                {
                    var product = new AuditingReasonDetailsParams();
                    product.Fullname = entity.FullName;
                    product.FromBillNumberId = entity.TaskBillNumberID;
                    sourceDetails.Add(product);
                }

                res.Details = list;
                res.SourceDetails = sourceDetails;
                res.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                res.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                var verify = provider.Verify(res);
                // 是否审单失败
                if (verify.Result(AuditingResult.Error))
                {
                    // An audit error is thrown as a BillHandleResultException carrying verify.Msg,
                    // so no success result is returned.
                    throw new BillHandleResultException(new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Message = verify.Msg,
                        Type = MsgType.WithError
                    });
                }

                // 审单成功，需要重新获取审核状态
                if (verify.Result(AuditingResult.Success))
                {
                    //save
                    doMainContext.dbContext.Commit();
                    //返回审核成功信息
                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = verify.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                    };
                }

                // Reached only when verify reports neither Error nor Success; the bill's audit
                // status is then set to TurnDown.
                var param = new BillAuditUpdateDto
                {
                    BillnumberID = doMainContext.Entity.BillNumberID,
                    BillType = (BillType)doMainContext.Entity.BillType,
                    UpdateStatus = IfAuditStatus.TurnDown
                };
                provider.UpdateBillIfAudit(doMainContext.dbContext, param);
            }
            // Plain OK result for bills with IfAudit 1 and for the TurnDown path.
            return new BillHandleResult
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk
            };
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        protected override BillHandleResult SaveCore(SubcontractMaterialBackBillIndex_SaveDto input, DomainEntityContext<SubcontractMaterialBackBillIndex_Entity> doMainContext)
        {
            var db = doMainContext.dbContext;
            // The domain service writes the bill. Any result other than State 0 with WithOk is
            // returned at once, so no custom columns, attachments or seed are saved for it.
            var result = this.domainService.Save(doMainContext);
            if (!(result.State == 0 && result.Type == MsgType.WithOk))
            {
                return result;
            }

            // 保存自定义信息
            {
                // Custom columns are stored against the BillNumberid from the save result, which
                // matters for new bills whose input BillNumberID was zero or less.
                this.billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid, doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail, db);
            }

            {
                var saveFileDto = new SaveAnnexEntity();
                saveFileDto.BillType = input.BillType.ToInt();
                saveFileDto.BillNumberID = result.BillNumberid;
                saveFileDto.Annexids = input.FileIDList;
                // Attachments are linked with the same BillType and saved BillNumberid, on the
                // same database context.
                this.billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(db, saveFileDto, 0));

                // The bill-code seed is recorded only when BillCodeCreateTime is 0 or 2.
                if (new[] { 0, 2 }.Contains(this.userConfig.BillCodeCreateTime))
                {
                    var seed = new SaveSeedEntity(db);
                    seed.BillCode = input.BillCode;
                    seed.BillDate = input.BillDate;
                    seed.BillNumberID = result.BillNumberid;
                    seed.BillType = input.BillType;
                    this.billAppUtils.BillCodeManager.SaveSeed(seed);
                }
            }

            return result;
        }

        /// <summary>
        /// Does nothing for this bill type.
        /// </summary>
        protected override void Before(SubcontractMaterialBackBillIndex_SaveDto obj, SubcontractMaterialBackBillIndex_Entity entity)
        {

        }

        /// <summary>
        /// Maps the DTO into the entity. User-defined header and detail DTOs map to their entity
        /// forms, and each material and product line's __RowIndex becomes its ShowOrder.
        /// </summary>
        protected override SubcontractMaterialBackBillIndex_Entity ToEntity(SubcontractMaterialBackBillIndex_SaveDto dto)
        {
            return dto.MapTo<SubcontractMaterialBackBillIndex_Entity>(new MapperconfigExpression(cfg =>
            {
                cfg.CreateMap<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto, TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity>();
                cfg.CreateMap<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto, TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
                cfg.CreateMap<SubcontractMaterialBackBill_Material_SaveDto, SubcontractMaterialBackBill_Material_Entity>()
                    .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                cfg.CreateMap<SubcontractMaterialBackBill_Product_SaveDto, SubcontractMaterialBackBill_Product_Entity>()
                    .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            }));
        }
        #endregion

        #region 重写:审核过账核心逻辑
        /// <summary>
        /// 审核过账核心逻辑
        /// </summary>
        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {
            // Posting works on the stored bill reloaded by BillType and BillNumberID, not on data
            // from the caller.
            var indexEntiy = this.indexPassValidator.Query<SubcontractMaterialBackBillIndex_Entity>(new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID), 0));

            //单据基础信息的验证
            var validator = new CommonDomainValidator(dbContext);
            validator.BeforeModifySaveIndexValidate(indexEntiy.BillDate.LongDateFormatCN(), (BillType)indexEntiy.BillType, indexEntiy.SID, false, -999, indexEntiy.BillNumberID, false);
            {
                // The bill date and the audit state are checked after the general header
                // validation and before any posting writes.
                var checkEntity = indexEntiy.MapTo<CheckBillDateEntity>();
                this.indexPassValidator.CheckBillDate(dbContext, checkEntity);
                this.indexPassValidator.Pass_CheckAuditState(indexEntiy.IfAudit);
            }
            {
                Post_Before_Check(dbContext, entity);
            }
            {
                var updateDto = new UpdateDraftEntity(entity.BillType, entity.BillNumberID);
                // The header, material and product table names match the list returned by
                // BillDraftTable.
                updateDto.IndexTableName = "Bill_SubcontractIndex";
                updateDto.Poster = entity.Poster;
                updateDto.PostTime = entity.PostTime;
                updateDto.DetailsTableName = "Bill_SubcontractMaterialBackBill";
                updateDto.ProductTableName = "Bill_SubcontractMaterialBackBill_Product";
                this.subcontractPass.Pass_UpdateDraft(dbContext, updateDto);
            }
            {
                this.subcontractPass.Pass_UpdateSubcontractTaskBill(dbContext, entity);
            }
            {
                // A SubcontractMaterialBackBill_GoodsStockManager is created through the
                // configuration with the same context and runs on the stored header mapped to
                // GoodsStockEntity.
                IGoodsStockManager manager = configuration.CreateProvider<IGoodsStockManager, SubcontractMaterialBackBill_GoodsStockManager>(dbContext);
                manager.Entity = indexEntiy.MapTo<GoodsStockEntity>();
                manager.Execute();
            }
            {
                Post_Serial_SelfMadeMaterial(dbContext, entity, indexEntiy);
            }
            // IsSettle is set to false in the shared settings once posting completes.
            this.configuration.Settings.IsSettle = false;
            return new BillHandleResult
            {
                BillNumberid = indexEntiy.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", indexEntiy.BillCode)
            };
        }

        /// <summary>
        /// Builds the serial-posting request. The stored KInID is used as the store KID, and the
        /// poster and post time come from the pass request.
        /// </summary>
        private void Post_Serial_SelfMadeMaterial(IDbContext db, PassBillIndexEntity entity, SubcontractMaterialBackBillIndex_Entity indexEntity)
        {
            var reEntity = new SubcontractSerialPostEntity();
            reEntity.BillDate = indexEntity.BillDate;
            reEntity.BillNumberID = indexEntity.BillNumberID;
            reEntity.BillType = indexEntity.BillType;
            reEntity.DetailsTableName = "Bill_SubcontractMaterialBackBill";
            reEntity.KID = indexEntity.KInID;
            reEntity.Poster = entity.Poster;
            reEntity.PostTime = entity.PostTime;
            reEntity.SID = indexEntity.SID;
            reEntity.DealBID = indexEntity.DealBID;
            this.subcontractPass.Post_Serial_SubcontractMaterial(db, reEntity);
        }

        /// <summary>
        /// 工序任务退料单过账前置信息检查入口
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        private void Post_Before_Check(IDbContext db, PassBillIndexEntity entity)
        {
            // Forwards the pre-posting checks to the domain service on the same database context.
            domainService.Post_Before_Check(db, entity);
        }
        #endregion
        /// <summary>
        /// 草稿表
        /// </summary>
        /// <returns></returns>
        protected override IList<string> BillDraftTable()
        {
            // Names the header, product and material tables that hold this bill's draft rows; they
            // match the names PassCore gives to the draft update.
            var billTable = new List<string> {
                "Bill_SubcontractIndex",
                "Bill_SubcontractMaterialBackBill_Product",
                "Bill_SubcontractMaterialBackBill"
            };
            return billTable;
        }
    }
}
