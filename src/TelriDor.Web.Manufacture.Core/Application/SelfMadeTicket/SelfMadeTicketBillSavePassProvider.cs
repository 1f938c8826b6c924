/*
 * Saves and posts self-made ticket bills, using a generic bill save and post base class.
 * PrepareData first normalises the incoming DTO: it fills in the comment, rounds quantities,
 * copies the store id onto each detail, totals salaries and sets the maker name for new bills.
 * save then runs the audit-state check, user and bill validations, a draft-quantity subtract,
 * SaveCore, a draft-quantity add and SubmitAudit, and rolls the shared context back on failure.
 * SaveCore writes the bill, its custom columns, its attachments and its code seed. PassCore checks
 * the stored bill and moves its draft stock rows into the posted tables.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeTicketIndex;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket
{
    /// <summary>
    /// Steps within one save share the IDbContext carried by the DomainEntityContext, so they
    /// commit or roll back together. The only commit in this class is the audit-confirm path of
    /// SubmitAudit.
    /// </summary>
    public class SelfMadeTicketBillSavePassProvider :
        SelfMadeBaseBillPassVchProvider<SelfMadeTicketBillIndex_SaveDto, Bill_SelfMadeTicketIndex_Entity>, IPerThreadDependency
    {
        /// <summary>
        /// Used for the core bill save, report-quantity write-back and audit-process updates.
        /// </summary>
        protected readonly ISelfMadeTicketDomainService domainService;

        protected readonly SelfMadeMaterialSavePassProvider _selfMadeMaterialSavePassProvider;

        /// <summary>
        /// Used only by PassCore, to move draft stock records into the posted tables.
        /// </summary>
        ISelfMadeBillPassService selfMadelPass;

        BillAppUtils billAppUtils;
        public SelfMadeTicketBillSavePassProvider(IBillPassVchConfiguration passVchConfiguration,
            IDbContextFactory factory,
            IBillIndexPassValidation indexPassValidator,
            ISelfMadeTicketDomainService domainService,
            ISelfMadeBillPassService selfmadelPass,
            SelfMadeMaterialSavePassProvider selfMadeMaterialSavePassProvider)
            : base(passVchConfiguration, factory, indexPassValidator)
        {
            this.domainService = domainService;
            // The base constructor runs before this body, so logger, defineManager, dbFactory and
            // session hold whatever it set when BillAppUtils receives them.
            this.billAppUtils = new BillAppUtils(logger, defineManager, dbFactory, session);
            this.selfMadelPass = selfmadelPass;
            _selfMadeMaterialSavePassProvider = selfMadeMaterialSavePassProvider;
        }

        public override void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {
            // With IsDraftQty on, save subtracts this bill's draft stock quantities before
            // SaveCore and adds them back after a successful save.
            configuration.Settings.IsDraftQty = true;

            base.InitializeConfiguration(action);
        }

        /// <summary>
        /// Details must be non-null here. DealDetails and DealQtyAndMoney loop over it directly,
        /// and only AutoCreateComment substitutes an empty list.
        /// </summary>
        protected override void PrepareData(SelfMadeTicketBillIndex_SaveDto obj)
        {
            obj.Comment = AutoCreateComment(obj);

            DealDetails(obj);

            DealQtyAndMoney(obj);

            DealChecke(obj);
        }
        private void DealQtyAndMoney(SelfMadeTicketBillIndex_SaveDto input)
        {
            // Reset first so the total is rebuilt from the rows and not added to a client-sent
            // value. For example, rows with SumSalary 10 and 15.5 give SalarySum 25.5.
            input.SalarySum = 0;
            foreach (var item in input.Details)
            {
                // Each quantity goes through decimal and DigitConfigExtension.ToQty before saving,
                // so stored quantities follow that helper's precision.
                item.Qty = DigitConfigExtension.ToQty(Convert.ToDecimal(item.Qty));

                // Every detail row takes the header's SID, overwriting any value the row carried.
                item.SID = input.SID;

                input.SalarySum += item.SumSalary;
            }
        }
        /// <summary>
        /// A non-empty user comment is always kept. An empty comment is replaced by generated text
        /// only when AutoCreateresume is on; otherwise the result is an empty string.
        /// </summary>
        private string AutoCreateComment(SelfMadeTicketBillIndex_SaveDto dto)
        {
            string comment = dto.Comment;

            List<SelfMadeTicketBillDetail_SaveDto> details = dto.Details ?? new List<SelfMadeTicketBillDetail_SaveDto>();

            string ptypeFullName = string.Empty;
            if (details.Count > 0)
            {
                // Only the first detail's FullName is used. With no details the generated text has
                // an empty bracketed name but still includes EFullName.
                ptypeFullName = details[0].FullName;
            }
            if (string.IsNullOrEmpty(comment) && userConfig.AutoCreateresume)
            {
                return string.Format("【{0}】等生成工票：{1}", ptypeFullName, dto.EFullName);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }

            return string.Empty;
        }
        private void DealDetails(SelfMadeTicketBillIndex_SaveDto input)
        {
            foreach (var item in input.Details)
            {
            }
        }
        private void DealChecke(SelfMadeTicketBillIndex_SaveDto input)
        {
            // Runs only for bills not yet saved (BillNumberID zero or negative). Existing bills
            // keep their MakerName and ImportType.
            if (input.BillNumberID <= 0)
            {
                string checkname = string.Empty;
                // The checker's name comes back through the ref argument, and only that name is
                // kept.
                billAppUtils.FetchCheckeId(input.Maker, ref checkname);
                input.MakerName = checkname;
                // An ImportType of 0 becomes -999. Any other value, including -593, which save
                // treats specially, is left as is.
                input.ImportType = input.ImportType == 0 ? -999 : input.ImportType;
            }
        }
        /// <summary>
        /// When IfAuditTrue is 1 the stored state is not read and OK is returned. Otherwise the
        /// stored audit state is written onto both the DTO and the entity before save continues.
        /// </summary>
        protected override BillHandleResult AuditValidation(SelfMadeTicketBillIndex_SaveDto input,
            DomainEntityContext<Bill_SelfMadeTicketIndex_Entity> doMainContext)
        {
            if (input.IfAuditTrue != 1)
            {
                var if_state = IfAuditStatus.OriginalDraft;

                // The auditing provider is resolved from the container on each call, by an empty
                // name.
                IBillAuditingProvider billAuditing = IocInstance.
                    Resolve<IBillAuditingProvider>(string.Empty);
                var queryBillStatusDto = new QueryBillStatusDto()
                {
                    BillnumberID = input.BillNumberID,
                    BillType = input.BillType
                };

                if_state = billAuditing.QueryBillStatus(doMainContext.dbContext,
                 queryBillStatusDto
                 );

                input.IfAudit = (int)if_state;

                // Inside this branch IfAuditTrue is never 1, so a bill in Auditing or TurnDown
                // state always gets IfAudit set to OriginalDraft.
                if (if_state == IfAuditStatus.Auditing || if_state == IfAuditStatus.TurnDown)
                {
                    input.IfAudit = input.IfAuditTrue == 1 ?
                        (int)IfAuditStatus.AuditedPass : (int)IfAuditStatus.OriginalDraft;
                }

                // Keeps the entity in step with the DTO so the value persisted by SaveCore
                // matches.
                doMainContext.Entity.IfAudit = input.IfAudit;

                // An error result here makes save roll back and return before any validation or
                // write happens.
                if (if_state == IfAuditStatus.TurnDown || if_state == IfAuditStatus.TurnDown)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = input.BillNumberID,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！",
                                   input.BillCode)
                    };
                }
            }

            return new BillHandleResult()
            {
                BillNumberid = input.BillNumberID,
                BillCode = input.BillCode,
                Type = MsgType.WithOk
            };
        }
        /// <summary>
        /// Bills not already AuditedPass are checked against the audit rules, then get their audit
        /// status updated and report quantities written back. Bills already AuditedPass only get
        /// the report-quantity write-back.
        /// </summary>
        protected override BillHandleResult SubmitAudit(SelfMadeTicketBillIndex_SaveDto input,
            DomainEntityContext<Bill_SelfMadeTicketIndex_Entity> doMainContext)
        {
            IBillAuditingProvider billAuditing = IocInstance.Resolve<IBillAuditingProvider>(string.Empty);

            //校验审核设置
            if (input.IfAudit != (int)IfAuditStatus.AuditedPass)
            {
                // The AutoMapper configuration is rebuilt on every call and covers only the index
                // and detail maps to the audit parameter types.
                var mapper = new MapperConfiguration(configExpression =>
                {
                    configExpression.
                    CreateMap<Bill_SelfMadeTicketIndex_Entity, AuditingReasonParams>();

                    configExpression.CreateMap<Bill_SelfMadeTicketDetail_Entity, AuditingReasonDetailsParams>();
                }).CreateMapper();

                var parms = mapper.Map<AuditingReasonParams>(doMainContext.Entity);
                // The user-defined index and detail data are assigned directly from the entity
                // after mapping.
                parms.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                parms.UserDefineDetail = doMainContext.Entity.UserDefineDetail;

                var commaonResult = billAuditing.Verify(parms);

                // An Error result throws, so the caller's transaction handling takes over. A bill the
                // audit rules send to approval commits right here and returns the reasons, so
                // save() passes it on instead of its own result.
                if (commaonResult.Result(AuditingResult.Error))
                {
                    throw new BillHandleResultException(new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Message = commaonResult.Msg,
                        Type = MsgType.WithError
                    });
                }


                if (commaonResult.Result(AuditingResult.WithAuditConfirm))
                {

                    // Returning after this commit skips the status update and WriteBackReportQty
                    // below.
                    doMainContext.dbContext.Commit();

                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = commaonResult.Msg,
                        BillCode = doMainContext.Entity.BillCode,
                        Message = string.Format("编号为：{0}的单据保存成功！",
                                   doMainContext.Entity.BillCode)
                    };

                }

                // The default status follows the entity's IfAuditTrue: 1 gives AuditedPass and
                // anything else gives OriginalDraft.
                var updateDto = new BillAuditUpdateDto()
                {
                    BillnumberID = doMainContext.Entity.BillNumberID,
                    BillType = (BillType)doMainContext.Entity.BillType,
                    UpdateStatus = doMainContext.Entity.IfAuditTrue == 1 ?
                        IfAuditStatus.AuditedPass : IfAuditStatus.OriginalDraft
                };

                if (commaonResult.Result(AuditingResult.WithAuditConfirm) &&
                    !string.IsNullOrEmpty(input.BillCode))
                {
                    updateDto.UpdateStatus = IfAuditStatus.TurnDown;

                    domainService.UpdateIfExistAuditProcess(doMainContext.Entity.BillNumberID,
                        doMainContext.Entity.BillType,
                        1,
                        doMainContext.dbContext);
                }


                if (input.IfGenerate)
                {
                    // IfGenerate overrides any status chosen above with OriginalDraft.
                    updateDto.UpdateStatus = IfAuditStatus.OriginalDraft;
                }

                billAuditing.UpdateBillIfAudit(doMainContext.dbContext, updateDto);

                // Report quantities are written back in the same transaction as the status update,
                // so a later rollback undoes both.
                domainService.WriteBackReportQty(doMainContext.Entity.BillNumberID,
                    doMainContext.Entity.BillType,
                    doMainContext.dbContext);

            }
            else
            {
                domainService.WriteBackReportQty(doMainContext.Entity.BillNumberID,
               doMainContext.Entity.BillType,
               doMainContext.dbContext);
            }

            return new BillHandleResult()
            {
                BillNumberid = input.BillNumberID,
                BillCode = input.BillCode,
                Type = MsgType.WithOk
            };
        }

        protected override BillHandleResult save(SelfMadeTicketBillIndex_SaveDto input, DomainEntityContext<Bill_SelfMadeTicketIndex_Entity> doMainContext)
        {
            //审核校验
            var auditValidation = AuditValidation(input, doMainContext);
            // Rolled back before anything is written, so a TurnDown bill leaves the database
            // unchanged.
            if (auditValidation.Type != MsgType.WithOk)
            {
                doMainContext.dbContext.Rollback();
                return auditValidation;
            }

            billStateContext.Runing(BillPassStates.Save);

            IDbContext db = doMainContext.dbContext;

            Bill_SelfMadeTicketIndex_Entity entity = doMainContext.Entity;

            // True only for ImportType -593 on a bill with no positive BillNumberID. Such saves
            // skip the failure rollback and SubmitAudit below.
            bool isImportCreate = input.ImportType == -593 && !(input.BillNumberID > 0);

            //校验制单人
            Validation_AllowUser(input, db);

            //保存前校验 保存前必须经过此方法
            indexSaveValidation(input, db);

            //检测该单据是否存在，不存在则报错误提示
            if (!indexPassValidator.BillIsExists(db,

                new BillIndexEntity(input.BillType, input.BillNumberID)))
            {
                // A missing bill throws instead of returning a result, so no rollback happens in
                // this method.
                throw BillHandleResultException_Extenstions.ToBillHandle_Exception(
                    string.Format("单据保存失败,请确认后重试！原因：{0}", "检测到该单据不存在")
                    );
            }

            //在进入该步骤中都是通用校验
            SaveBefore_CommonValidator(db, input);

            if (configuration.Settings.IsDraftQty)
            {
                // Subtracting before the save keeps a re-saved bill from counting its draft
                // quantities twice. A new bill subtracts under its incoming BillNumberID.
                DraftQtyStock(db).Substract(
                    new BillIndexEntity(input.BillType, input.BillNumberID));
            }

            auditValidation =
                SaveCore(input, doMainContext);

            //保存成功后，增加草稿数量
            if (
                configuration.Settings.IsDraftQty &&
                auditValidation.Type == MsgType.WithOk &&
                auditValidation.State == BillHandleState.Success)
            {
                // The add uses the BillNumberid from SaveCore's result, so a new bill is keyed on
                // its newly assigned id. For example, a bill saved with id 0 that comes back as 57
                // subtracts under 0 and adds under 57.
                DraftQtyStock(db).Add(
                   new BillIndexEntity(input.BillType, auditValidation.BillNumberid));
            }

            // Any outcome other than OK with Success rolls back and is returned, unless this is an
            // import create.
            if (!(auditValidation.Type == MsgType.WithOk &&
                auditValidation.State == BillHandleState.Success) && !isImportCreate)
            {
                doMainContext.dbContext.Rollback();
                return auditValidation;
            }

            if (isImportCreate)
            {
                // An import create returns SaveCore's result whatever its state, without
                // SubmitAudit.
                return auditValidation;
            }

            var auditingResult =
                SubmitAudit(input, doMainContext);
            // A non-OK audit result, such as the committed WithAuditConfirm one, replaces
            // SaveCore's result. Otherwise SaveCore's result is returned.
            if (auditingResult.Type != MsgType.WithOk)
            {
                return auditingResult;
            }

            return auditValidation;
        }

        protected override BillHandleResult SaveCore(SelfMadeTicketBillIndex_SaveDto dto, DomainEntityContext<Bill_SelfMadeTicketIndex_Entity> doMainContext)
        {
            IDbContext db = doMainContext.dbContext;

            var handleResult = domainService.Save(doMainContext);

            //用户自定义列保存
            billAppUtils.BillUserDefineManager.CustomColumnsSave(handleResult.BillNumberid,
                doMainContext.Entity.BillType,
                doMainContext.Entity.UserDefineIndex,
                doMainContext.Entity.UserDefineDetail, db);

            if (!(handleResult.State == BillHandleState.Success
                && handleResult.Type == MsgType.WithOk))
            {
                // On failure the attachment and bill-code steps are skipped and the result goes
                // back to save, which rolls everything back.
                return handleResult;
            }

            //附件保存
            var annexSaveDto = new SaveAnnexEntity();
            annexSaveDto.BillType = dto.BillType.ToInt();
            annexSaveDto.BillNumberID = handleResult.BillNumberid;
            annexSaveDto.Annexids = dto.FileIDList;
            // Attachments from FileIDList are tied to the id the domain save returned, not to the
            // DTO's BillNumberID.
            billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(db, annexSaveDto));

            // The code seed is saved only when BillCodeCreateTime is 0 or 2. Other settings leave
            // the seed untouched on save.
            if (Array.IndexOf(new[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
            {
                //自动生成单据号保存
                var billCodeSaveSeedEntity = new SaveSeedEntity(db);
                billCodeSaveSeedEntity.BillCode = dto.BillCode;
                billCodeSaveSeedEntity.BillDate = dto.BillDate;
                billCodeSaveSeedEntity.BillNumberID = handleResult.BillNumberid;
                billCodeSaveSeedEntity.BillType = dto.BillType;
                billAppUtils.BillCodeManager.SaveSeed(billCodeSaveSeedEntity);
            }


            return handleResult;
        }

        protected override void TransactionBefore(SelfMadeTicketBillIndex_SaveDto obj,
            Bill_SelfMadeTicketIndex_Entity entity)
        {

        }

        protected override void PassCore_Before(IDbContext db, PassBillIndexEntity input)
        {
            base.PassCore_Before(db, input);


        }

        protected override void PassCore_After(IDbContext db, PassBillIndexEntity input)
        {
            base.PassCore_After(db, input);

            //更新进价档案最近预售价
            BaseDomainService baseDomainService = new BaseDomainService(db);
            // After the base step, the latest pre-sale price of the bill's products is updated
            // inside the posting context.
            baseDomainService.BuyBillUpdatePtypePreSalePrice(input.BillNumberID, (BillType)input.BillType);

        }

        protected override void PassCoreCommit_After(PassBillIndexEntity input)
        {
            base.PassCoreCommit_After(input);

        }
        #region 过账校验
        /// <summary>
        /// Maps the save DTO to the entity, including user-defined index and detail data and the
        /// detail rows.
        /// </summary>
        protected override Bill_SelfMadeTicketIndex_Entity ToEntity(SelfMadeTicketBillIndex_SaveDto dto)
        {
            var result = dto.MapTo<SelfMadeTicketBillIndex_SaveDto, Bill_SelfMadeTicketIndex_Entity>(
                 new MapperconfigExpression(cfg =>
                 {
                     cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();

                     cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                     cfg.CreateMap<SelfMadeTicketBillDetail_SaveDto, Bill_SelfMadeTicketDetail_Entity>()
                     .ForMember(dest => dest.ShowOrder,
                     opt => opt.MapFrom(src => src.__RowIndex));

                 }));
            return result;
        }


        protected override BillHandleResult PassCore(IDbContext dbContext,
            PassBillIndexEntity entity)
        {
            #region 插入前校验
            // Posting works from the stored index row, not the request, so the checks below see
            // the saved date, SID and audit state.
            var indexEntity =

                indexPassValidator.Query<Bill_SelfMadeTicketIndex_Entity>(
                    new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID))
                    );
            //结账配置
            new CommonDomainValidator(dbContext).
                BeforeModifySaveIndexValidate(
                indexEntity.BillDate.LongDateFormatCN(),
                (BillType)indexEntity.BillType,
                indexEntity.SID,
                false,
                -999,
                indexEntity.BillNumberID,
                false);

            var checkEntity = indexEntity.MapTo<Bill_SelfMadeTicketIndex_Entity, CheckBillDateEntity>();

            // The bill date is checked on a copy mapped from the stored index row.
            indexPassValidator.CheckBillDate(dbContext, checkEntity);

            // 校验审核状态
            indexPassValidator.Pass_CheckAuditState(indexEntity.IfAudit);

            // 过账前校验
            Post_Before_CheckSelfMade(dbContext, entity);
            #endregion

            // 将草稿库存中的记录移动到正式表 库存   
            selfMadelPass.Pass_UpdateDraft(dbContext,
                new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
                {
                    IndexTableName = "Bill_SelfMadeTicketIndex",
                    Poster = entity.Poster,
                    PostTime = entity.PostTime,
                    DetailsTableName = "Bill_SelfMadeTicketBill",
                    ProductTableName = "Bill_SelfMadeTicketBill"
                });

            Post_Serial_SelfMadeDetail(dbContext, entity, indexEntity);

            // The message is built from the stored bill code, and the result carries the stored
            // BillNumberID.
            return new BillHandleResult()
            {
                BillNumberid = indexEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！",
                                indexEntity.BillCode)
            };
        }

        /// <summary>
        /// 过账前的校验
        /// </summary>
        private void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {
        }

        /// <summary>
        /// Fills a SelfMadeSerialPostEntity with date, id, type, EID and SID from the stored index,
        /// and Poster and PostTime from the pass request.
        /// </summary>
        private void Post_Serial_SelfMadeDetail(IDbContext db, PassBillIndexEntity entity,
            Bill_SelfMadeTicketIndex_Entity indexEntity)
        {
            var serialLocalEntotyPost = new SelfMadeSerialPostEntity();
            serialLocalEntotyPost.BillDate = indexEntity.BillDate;
            serialLocalEntotyPost.BillNumberID = indexEntity.BillNumberID;
            serialLocalEntotyPost.BillType = indexEntity.BillType;
            serialLocalEntotyPost.DetailsTableName = "Bill_SelfMadeTicketBill";
            serialLocalEntotyPost.EID = indexEntity.EID;
            serialLocalEntotyPost.Poster = entity.Poster;
            serialLocalEntotyPost.PostTime = entity.PostTime;
            serialLocalEntotyPost.SID = indexEntity.SID;
        }


        protected override IList<string> BillDraftTable()
        {
            // Names the index and detail tables that hold this bill type's draft rows; PassCore
            // names the same tables.
            return new List<string>()
            {
                "Bill_SelfMadeTicketIndex",
                 "Bill_SelfMadeTicketBill"
            };
        }
        #endregion
    }
}
