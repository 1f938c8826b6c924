/*
 * Saves and posts subcontract stock-check bills by overriding the hooks of a generic self-made
 * bill pass provider. Before saving, PrepareData fills in the remark, normalizes each detail's
 * quantity and store ID, and sets the maker name on new bills. ToEntity maps the DTO and its rows
 * to the entity. AuditValidation blocks bills that are already under audit and sets the IfAudit
 * value that SubmitAudit later reads. SaveCore persists the bill with custom columns, attachments
 * and the bill-code seed. Posting reloads the stored index, validates it, updates draft
 * quantities, and then refreshes prices in PassCore_After.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractStockCheckIndex;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;


namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck
{
    /// <summary>
    /// 过账保存应用层服务类
    /// </summary>
    public class SubcontractStockCheckBillSavePassProvider : SelfMadeBaseBillPassVchProvider<SubcontractStockCheckBillIndex_SaveDto, Bill_SubcontractStockCheckIndex_Entity>, IPerThreadDependency
    {
        /// <summary>
        /// Performs the actual database save inside SaveCore.
        /// </summary>
        protected readonly ISubcontractStockCheckDomainService domainService;
        protected readonly SelfMadeMaterialSavePassProvider _selfMadeMaterialSavePassProvider;
        /// <summary>
        /// Used only by PassCore to move draft quantities when the bill is posted.
        /// </summary>
        private ISelfMadeBillPassService selfMadelPass;
        /// <summary>
        /// Helper for the maker-name lookup, custom-column saving, attachments and bill-code seeds;
        /// it is built in the constructor rather than injected.
        /// </summary>
        private BillAppUtils billAppUtils;
        public SubcontractStockCheckBillSavePassProvider(IBillPassVchConfiguration passVchConfiguration, IDbContextFactory factory, IBillIndexPassValidation indexPassValidator, ISubcontractStockCheckDomainService domainService, ISelfMadeBillPassService selfmadelPass, SelfMadeMaterialSavePassProvider selfMadeMaterialSavePassProvider)
            : base(passVchConfiguration, factory, indexPassValidator)
        {
            this.domainService = domainService;
            // C# runs the base constructor before this body, so the inherited logger,
            // defineManager, dbFactory and session passed here already hold whatever the base
            // assigned.
            this.billAppUtils = new BillAppUtils(logger, defineManager, dbFactory, session);
            this.selfMadelPass = selfmadelPass;
            _selfMadeMaterialSavePassProvider = selfMadeMaterialSavePassProvider;
        }

        public override void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {


            // IsDraftQty is set before the base call, so it is already in place when the base
            // method runs with the caller's action.
            configuration.Settings.IsDraftQty = true;
            base.InitializeConfiguration(action);
        }

        protected override void PrepareData(SubcontractStockCheckBillIndex_SaveDto obj)
        {
            // AutoCreateComment falls back to an empty list when Details is null, but the steps
            // after it enumerate Details directly, so Details must be non-null by this point.
            obj.Comment = AutoCreateComment(obj);
            DealDetails(obj);
            DealQtyAndMoney(obj);
            // Runs last and only affects bills that have not been saved yet.
            DealChecke(obj);

        }
        private void DealQtyAndMoney(SubcontractStockCheckBillIndex_SaveDto input)
        {
            foreach (SubcontractStockCheckBillDetail_SaveDto detail in input.Details)
            {

                // Each quantity is converted to decimal and passed through the ToQty extension, so
                // every detail reaches the entity with the same quantity format.
                detail.Qty = Convert.ToDecimal(detail.Qty).ToQty();
                // Copies the header's SID onto every row so that the details and the header refer
                // to the same store.
                detail.SID = input.SID;
            }
        }
        /// <summary>
        /// An explicit user comment always wins. If the comment is empty and the AutoCreateresume
        /// setting is on, a remark is built from the dealing unit, the first detail's name and
        /// EFullName. Otherwise the result is empty. For example, with an empty comment, the
        /// setting on and details [A, B], the text names only A; the trailing "等" stands for the
        /// rest. The format string also ends with a space.
        /// </summary>
        private string AutoCreateComment(SubcontractStockCheckBillIndex_SaveDto dto)
        {
            string input_comment = dto.Comment;
            List<SubcontractStockCheckBillDetail_SaveDto> details = dto.Details ?? new List<SubcontractStockCheckBillDetail_SaveDto>();
            string product = String.Empty;
            string dealBName = string.Empty;
            if (details.Count > 0)
            {
                // Only the first row's FullName is used. With no details the product slot is left
                // blank, but the remark is still generated.
                product = details[0].FullName;

            }
            dealBName = dto.DealBFullName;

            if (string.IsNullOrEmpty(input_comment) && this.userConfig.AutoCreateresume)
            {
                return string.Format("委外加工单位【{0}】盘点【{1}】等：{2} ", dealBName, product, dto.EFullName);
            }
            else if (!string.IsNullOrEmpty(input_comment))
            {
                return input_comment;
            }
            // Reached only when the comment is empty and automatic remarks are turned off.
            return string.Empty;
        }

        private void DealDetails(SubcontractStockCheckBillIndex_SaveDto input)
        {
            foreach (SubcontractStockCheckBillDetail_SaveDto detail in input.Details)
            {
            }
        }
        private void DealChecke(SubcontractStockCheckBillIndex_SaveDto input)
        {
            // A BillNumberID of zero or less marks a bill that has never been saved, so existing
            // bills keep their stored MakerName.
            if (input.BillNumberID <= 0)
            {
                string checkName = string.Empty;
                // FetchCheckeId resolves the Maker ID and returns the name through the ref
                // parameter.
                this.billAppUtils.FetchCheckeId(input.Maker, ref checkName);
                input.MakerName = checkName;
            }
        }
        /// <summary>
        /// Reads the bill's current audit status from the database. TurnDown and AuditedPass are
        /// reset to OriginalDraft, so a re-saved bill starts as a fresh draft. Auditing and
        /// WaitAudit produce an error result instead of an exception. For example, a TurnDown bill
        /// gets IfAudit = OriginalDraft and a WithOk result.
        /// </summary>
        protected override BillHandleResult AuditValidation(SubcontractStockCheckBillIndex_SaveDto input, DomainEntityContext<Bill_SubcontractStockCheckIndex_Entity> doMainContext)
        {

            IfAuditStatus status = IfAuditStatus.OriginalDraft;
            IBillAuditingProvider auditProvider = IocInstance.Resolve<IBillAuditingProvider>();
            QueryBillStatusDto queryBillDto = new QueryBillStatusDto()
            {
                BillnumberID = input.BillNumberID,
                BillType = input.BillType
            };

            status = auditProvider.QueryBillStatus(doMainContext.dbContext, queryBillDto);
            // Any other status, such as NoNeedAudit, is kept as it is; SubmitAudit branches on
            // this value later.
            input.IfAudit = (int)status;
            if (status == IfAuditStatus.TurnDown || status == IfAuditStatus.AuditedPass)
            {
                input.IfAudit = (int)IfAuditStatus.OriginalDraft;
            }


            // Mirrors the adjusted value onto the entity so the saved row matches the DTO.
            doMainContext.Entity.IfAudit = input.IfAudit;


            if (status == IfAuditStatus.Auditing || status == IfAuditStatus.WaitAudit)
            {
                return new BillHandleResult() { BillNumberid = input.BillNumberID, Type = MsgType.WithError, Message = String.Format("编号为：{0}的单据目前正在审核，不允许此操作！", input.BillCode) };
            }
            else
                return new BillHandleResult() { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
        }

        protected override BillHandleResult SubmitAudit(SubcontractStockCheckBillIndex_SaveDto input, DomainEntityContext<Bill_SubcontractStockCheckIndex_Entity> doMainContext)
        {
            // Skips verification entirely when the bill is flagged as not needing audit and
            // returns a plain WithOk result.
            IBillAuditingProvider auditProvider = IocInstance.Resolve<IBillAuditingProvider>();
            //是否需要审核标志
            if (input.IfAudit != (int)IfAuditStatus.NoNeedAudit)
            {
                // The mapper configuration is built on each call. It maps the index entity and its
                // detail entities to the audit parameter types.
                MapperConfiguration mapConfig = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<Bill_SubcontractStockCheckIndex_Entity, AuditingReasonParams>();
                    configExpression.CreateMap<Bill_SubcontractStockCheckBill_Entity, AuditingReasonDetailsParams>();
                });
                AuditingReasonParams auditingQueryDto = mapConfig.CreateMapper().Map<AuditingReasonParams>(doMainContext.Entity);
                // User-defined index and detail data are copied explicitly after mapping, rather
                // than left to the mapper.
                auditingQueryDto.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                auditingQueryDto.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                var needAudit = auditProvider.Verify(auditingQueryDto);
                // A verification error aborts the operation by throwing a
                // BillHandleResultException that carries the verifier's message.
                if (needAudit.Result(AuditingResult.Error))
                {
                    throw new BillHandleResultException(new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Message = needAudit.Msg,
                        Type = MsgType.WithError
                    });
                }
                else if (needAudit.Result(AuditingResult.WithAuditConfirm))
                {
                    // In the confirm case, this method commits the context itself and returns
                    // Success with the verifier message in MetaData, so the caller can ask the
                    // user to confirm.
                    doMainContext.dbContext.Commit();
                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = needAudit.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode)
                    };
                    //不用审核直接退出
                }
                else
                {
                    // Any other verification result marks the bill AuditedPass right away.
                    BillAuditUpdateDto queryUpdate = new BillAuditUpdateDto()
                    {
                        BillnumberID = doMainContext.Entity.BillNumberID,
                        BillType = (BillType)doMainContext.Entity.BillType,
                        UpdateStatus = IfAuditStatus.AuditedPass
                    };
                    auditProvider.UpdateBillIfAudit(doMainContext.dbContext, queryUpdate);
                }
            }

            return new BillHandleResult() { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
        }

        protected override BillHandleResult SaveCore(SubcontractStockCheckBillIndex_SaveDto dto, DomainEntityContext<Bill_SubcontractStockCheckIndex_Entity> doMainContext)
        {

            IDbContext context = doMainContext.dbContext;
            // The domain service's result supplies the BillNumberid used in every later step,
            // which matters for new bills whose DTO ID is not yet set.
            BillHandleResult result = domainService.Save(doMainContext);

            // Custom columns are saved whatever the outcome of the domain save, before the success
            // check.
            this.billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid, doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail, context);
            // Attachments and the bill-code seed are written only when the save succeeded with a
            // plain WithOk result.
            if (result.State == BillHandleState.Success && result.Type == MsgType.WithOk)
            {
                BillPublicService.AttachFiles.SaveAnnexEntity savefile = new BillPublicService.AttachFiles.SaveAnnexEntity();
                savefile.BillType = dto.BillType.ToInt();
                savefile.BillNumberID = result.BillNumberid;
                savefile.Annexids = dto.FileIDList;
                this.billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<BillPublicService.AttachFiles.SaveAnnexEntity>(context, savefile, 0));

                // The seed is stored only when BillCodeCreateTime is 0 or 2. For example, a value
                // of 1 gives IndexOf = -1, so the seed step is skipped.
                int[] array = { 0, 2 };
                if (Array.IndexOf(array, this.userConfig.BillCodeCreateTime) >= 0)
                {
                    BillPublicService.BillCodes.SaveSeedEntity seed = new BillPublicService.BillCodes.SaveSeedEntity(context);
                    seed.BillCode = dto.BillCode;
                    seed.BillDate = dto.BillDate;
                    seed.BillNumberID = result.BillNumberid;
                    seed.BillType = dto.BillType;
                    this.billAppUtils.BillCodeManager.SaveSeed(seed);
                }
            }
            return result;

        }

        protected override void TransactionBefore(SubcontractStockCheckBillIndex_SaveDto obj, Bill_SubcontractStockCheckIndex_Entity entity)
        {
        }


        protected override void PassCore_Before(IDbContext db, PassBillIndexEntity input)
        {
            base.PassCore_Before(db, input);
        }
        protected override void PassCore_After(IDbContext db, PassBillIndexEntity input)
        {
            base.PassCore_After(db, input);
            // This local variable shadows the domainService field. It creates a BaseDomainService
            // on the same db context, so the price update runs on the pass's connection after the
            // base after-step.
            BaseDomainService domainService = new BaseDomainService(db);
            domainService.BuyBillUpdatePtypePreSalePrice(input.BillNumberID, (BillType)input.BillType);
        }
        protected override void PassCoreCommit_After(PassBillIndexEntity input)
        {
            base.PassCoreCommit_After(input);
        }

        protected override Bill_SubcontractStockCheckIndex_Entity ToEntity(SubcontractStockCheckBillIndex_SaveDto dto)
        {
            // Maps the user-defined index and detail DTOs to their entities. Each detail's
            // ShowOrder comes from __RowIndex, so the stored row order follows the order of the
            // input rows.
            return dto.MapTo<Bill_SubcontractStockCheckIndex_Entity>(new MapperconfigExpression(cfg =>
            {
                cfg.CreateMap<BillPublicService.UserDefine.Dto.UserDefineBillIndexDto, BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity>();
                cfg.CreateMap<BillPublicService.UserDefine.Dto.UserDefineBillDetailDto, BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
                cfg.CreateMap<SubcontractStockCheckBillDetail_SaveDto, Bill_SubcontractStockCheckBill_Entity>().ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            }));
        }

        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {

            // Posting works on the stored index loaded by bill type and ID, not on a DTO, so every
            // check below uses the persisted values.
            var indexEntity = this.indexPassValidator.Query<Bill_SubcontractStockCheckIndex_Entity>(new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID)));

            var billVchValidate = new CommonDomainValidator(dbContext);
            // Runs the shared pre-modify validation using the bill date in long Chinese date
            // format, the bill type, the store and the bill ID.
            billVchValidate.BeforeModifySaveIndexValidate(indexEntity.BillDate.LongDateFormatCN(), (BillType)indexEntity.BillType, indexEntity.SID, false, -999, indexEntity.BillNumberID);

            CheckBillDateEntity checkBillDateEntity = indexEntity.MapTo<CheckBillDateEntity>();
            indexPassValidator.CheckBillDate(dbContext, checkBillDateEntity);

            // Checks the stored IfAudit value so that a bill whose audit state does not allow
            // posting is stopped before any data changes.
            indexPassValidator.Pass_CheckAuditState(indexEntity.IfAudit);

            Post_Before_CheckSelfMade(dbContext, entity);

            // 过账时，更新草稿量
            selfMadelPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = "Bill_SubcontractStockCheckIndex",
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = "Bill_SubcontractStockCheckBill",
                ProductTableName = "Bill_SubcontractStockCheckBill"
            });

            Post_Serial_SelfMadeDetail(dbContext, entity, indexEntity);

            // The returned message includes the stored BillCode.
            return new BillHandleResult() { BillNumberid = indexEntity.BillNumberID, Type = MsgType.WithOk, Message = String.Format("编号为：{0}的单据过账成功！", indexEntity.BillCode) };
        }

        /// <summary>
        /// 过账时关于半成品的验证 
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        private void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {

        }

        /// <summary>
        /// 过账时关于半成品的其他相关处理 
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        /// <param name="indexEntity"></param>
        private void Post_Serial_SelfMadeDetail(IDbContext db, PassBillIndexEntity entity, Bill_SubcontractStockCheckIndex_Entity indexEntity)
        {
            SelfMadeSerialPostEntity postSda = new SelfMadeSerialPostEntity()
            {
                BillDate = indexEntity.BillDate,
                BillNumberID = indexEntity.BillNumberID,
                BillType = indexEntity.BillType,
                DetailsTableName = "Bill_SubcontractStockCheckBill",
                EID = indexEntity.EID,
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                SID = indexEntity.SID,
            };
        }


        /// <summary>
        /// 如果需要收发对应表的一些特殊表都需要在这里修改. 
        /// </summary>
        /// <returns></returns>
        protected override IList<string> BillDraftTable()
        {
            // These are the same table names that PassCore passes to the draft update; if either
            // table is renamed, both places must change together.
            return new List<string> { "Bill_SubcontractStockCheckIndex", "Bill_SubcontractStockCheckBill" };
        }

    }
}
