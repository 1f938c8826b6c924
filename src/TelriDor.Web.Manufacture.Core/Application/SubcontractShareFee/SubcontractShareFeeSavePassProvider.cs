/*
 * Handles saving, audit submission and posting of subcontract fee-sharing bills by overriding the
 * hooks of its base pass provider. PrepareData fills the comment and maker name on the incoming
 * DTO, and ToEntity maps the DTO to an entity. AuditValidation and SubmitAudit check and advance
 * the stored audit state, and SaveCore writes the bill through the domain service before storing
 * custom columns, attachments and the code seed on the same database context. PassCore reloads the
 * stored bill, validates it, runs the domain posting steps in a fixed order, then clears the draft
 * state in the three tables that BillDraftTable also lists.
 */
using AutoMapper;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractShareFee;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractShareFee.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee
{
    /// <summary>
    /// 委外费用分摊单 审核
    /// </summary>
    public class SubcontractShareFeeSavePassProvider : SubcontractBaseBillPassVchProvider<SubcontractShareFeeIndexInPutDto, SubcontractShareFeeIndexEntity>, IPerThreadDependency
    {
        /// <summary>
        /// Helper built in the constructor; it supplies maker-name lookup, custom-column saving,
        /// attachment saving and code-seed saving.
        /// </summary>
        private readonly BillAppUtils appUtils;
        private readonly ISubcontractShareFeeDomainService domainService;
        private ISubcontractBillPassService subcontractPass;
        public SubcontractShareFeeSavePassProvider(IBillPassVchConfiguration passVchConfiguraction,
            IDbContextFactory factory, IBillIndexPassValidation indexPassValidator,
            ISubcontractShareFeeDomainService domainService, ISubcontractBillPassService subcontractPass)
            : base(passVchConfiguraction, factory, indexPassValidator)
        {
            // Built from logger, defineManager and session together with the factory passed to the
            // constructor.
            this.appUtils = new BillAppUtils(logger, defineManager, factory, session);
            this.domainService = domainService;
            this.subcontractPass = subcontractPass;
            //默认为true
            passVchConfiguraction.Settings.IsSettle = true;      
        }

        #region
        /// <summary>
        /// Sets the comment before the maker name; both methods change obj in place.
        /// </summary>
        protected override void PrepareData(SubcontractShareFeeIndexInPutDto obj)
        {
            //备注列的自动生成
            obj.Comment = AutoCreateComment(obj);
            DealCheck(obj);
        }
        /// <summary>
        /// 聚合:根据表体费用明细计算金额合计
        /// </summary>
        /// <param name="obj"></param>
        private void DetaialCheck(SubcontractShareFeeIndexInPutDto obj)
        {
            // Adds each fee line's Total and NTotal onto the header totals, starting from whatever
            // values the header already holds: lines of 100 and 50 on a header at 0 give 150.
            foreach (SubcontractFeeBillInPutDto item in obj.FeeDetails)
            {
                obj.TotalMoney += Convert.ToDecimal(item.Total);
                obj.NTotalMoney += Convert.ToDecimal(item.NTotal);
            }
        }
        /// <summary>
        /// 处理:新单取制单人名称
        /// </summary>
        /// <param name="input"></param>
        private void DealCheck(SubcontractShareFeeIndexInPutDto input)
        {

            // A BillNumberID of zero or less marks a bill that has not been saved yet; existing
            // bills keep the MakerName sent with the input.
            if (input.BillNumberID <= 0)
            {

                string sName = string.Empty;
                // The name comes back through the ref argument; if the lookup leaves it untouched,
                // MakerName becomes an empty string.
                appUtils.FetchCheckeId(input.Maker, ref sName);
                input.MakerName = sName;
            }
        }
        /// <summary>
        /// Auto create comment
        /// </summary>
        private string AutoCreateComment(SubcontractShareFeeIndexInPutDto input)
        {
            
            string result = input.Comment;
            // Null line lists are swapped for empty ones so the first-row lookups below cannot
            // fail.
            List<SubcontractFeeBillInPutDto> feeDetails = input.FeeDetails ?? new List<SubcontractFeeBillInPutDto>();
            List<SubcontractShareFeeBillInPutDto> details = input.Details ?? new List<SubcontractShareFeeBillInPutDto>();
            string FeeBillCode = "";
            if (feeDetails.Count > 0)
            {
                // Only the first fee line's code goes into the generated text, and likewise only
                // the first share line's receipt code.
                FeeBillCode = feeDetails[0].FeeBillCode;
            }
            string ReceiveBillCode = "";
            if (details.Count > 0)
            {
                ReceiveBillCode = details[0].ReceiveBillCode;
            }
            // Text is generated only when the comment is null or empty and the user setting
            // AutoCreateresume is on; a comment of spaces is kept. With codes F1 and R1, the
            // result embeds F1, R1 and EFullName.
            if (string.IsNullOrEmpty(result) && userConfig.AutoCreateresume)
            {        
                return string.Format("委外费用单【{0}】对委外完工验收单【{1}】等进行费用分摊：{2} ", FeeBillCode, ReceiveBillCode, input.EFullName);
                
            }
            // A null comment with the setting off becomes an empty string, not null.
            return result ?? "";
        }
        /// <summary>
        /// 审核检验
        /// </summary>
        /// <param name="input"></param>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        protected override BillHandleResult AuditValidation(SubcontractShareFeeIndexInPutDto input, DomainEntityContext<SubcontractShareFeeIndexEntity> doMainContext)
        {
            IfAuditStatus begAudit = IfAuditStatus.OriginalDraft;
            // The audit provider is resolved from the container with an empty key on every call.
            var queryService = IocInstance.Resolve<IBillAuditingProvider>("");

            QueryBillStatusDto queryPara = new QueryBillStatusDto
            {
                BillnumberID = input.BillNumberID,
                BillType = input.BillType
            };
            // Reads the audit state stored for this bill number and type, not the state sent in
            // the input.
            begAudit = queryService.QueryBillStatus(doMainContext.dbContext, queryPara);
            input.IfAudit = (int)begAudit;
            // Re-saving a passed or rejected bill resets it to OriginalDraft, so SubmitAudit then
            // runs verification again instead of skipping it.
            if (begAudit == IfAuditStatus.AuditedPass || begAudit == IfAuditStatus.TurnDown)
            {
                input.IfAudit = (int)IfAuditStatus.OriginalDraft;
            }

            // Runs before the check below, so the entity carries the state even when an error
            // result is returned.
            doMainContext.Entity.IfAudit = input.IfAudit;
            // Bills that are Auditing or WaitAudit are refused with an error naming the bill code;
            // every other state returns ok.
            if ((begAudit == IfAuditStatus.Auditing || begAudit == IfAuditStatus.WaitAudit))
            {
                return new BillHandleResult
                {
                    BillNumberid = input.BillNumberID,
                    Type = MsgType.WithError,
                    Message = string.Format(@"编号为：{0}的单据目前正在审核，不允许此操作！", input.BillCode)
                };
            }
            return new BillHandleResult { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
        }
        /// <summary>
        /// 提交审核操作
        /// </summary>
        /// <param name="input"></param>
        /// <param name="doMainContext"></param>
        protected override BillHandleResult SubmitAudit(SubcontractShareFeeIndexInPutDto input, DomainEntityContext<SubcontractShareFeeIndexEntity> doMainContext)
        {
            var auditService = IocInstance.Resolve<IBillAuditingProvider>("");
            // Input already marked AuditedPass skips verification and returns ok.
            if (input.IfAudit != (byte)IfAuditStatus.AuditedPass)
            {
                //检查是否需要预审检查 
                var config = new MapperConfiguration(configExpression =>
                {
                    //处理费用分摊单主表属性
                    configExpression.CreateMap<SubcontractShareFeeIndexEntity, AuditingReasonParams>()
                    .ForMember(a => a.ProcessingFeeTotalMoney, d => d.MapFrom(src =>
                    src.Details.Sum(c => c.ProcessingCosts)))
                    .ForMember(a => a.OtherProcessingFeeTotalMoney, d => d.MapFrom(src =>
                    src.Details.Sum(c => c.OtherFee)));
                    //处理费用分摊单表身属性 非通用属性
                    configExpression.CreateMap<SubcontractShareFeeBillEntity, AuditingReasonDetailsParams>();
                });

                IMapper mapper = config.CreateMapper();
                //entity映射为AuditingReasonParams
                var auditDto = mapper.Map<AuditingReasonParams>(doMainContext.Entity);
                //处理费用明细相关属性
                List<AuditingReasonDetailsParams> auditDetailsDto = new List<AuditingReasonDetailsParams>();
                // Each fee line contributes only its AID and row index to the verification
                // details.
                foreach (SubcontractFeeBillInPutDto item in input.FeeDetails)
                {
                    AuditingReasonDetailsParams detailListDto = new AuditingReasonDetailsParams();
                    detailListDto.FeeAID = item.AID;
                    detailListDto.__RowIndex = item.__RowIndex;
                    auditDetailsDto.Add(detailListDto);
                }
                //处理费用分摊单分摊明细相关属性
                List<AuditingReasonDetailsParams> auditSourceDetailsDto = new List<AuditingReasonDetailsParams>();
                // Each share line carries its source receipt's bill type, number ID, line ID, name
                // and row index, so the audit can point back to the source rows.
                foreach(var item in input.Details)
                {
                    AuditingReasonDetailsParams sourceDetailListDto = new AuditingReasonDetailsParams();
                    sourceDetailListDto.FromBillType = item.ReceiveBillType;
                    sourceDetailListDto.FromBillNumberId = item.ReceiveBillNumberID;
                    sourceDetailListDto.FromBillId = item.ReceiveBillID;
                    sourceDetailListDto.Fullname = item.PFullName;
                    sourceDetailListDto.__RowIndex = item.__RowIndex;
                    auditSourceDetailsDto.Add(sourceDetailListDto);
                }
                // Both lists are built from the input DTO and replace whatever the mapper put in
                // these properties.
                auditDto.Details = auditDetailsDto;
                auditDto.SourceDetails = auditSourceDetailsDto;
                auditDto.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                auditDto.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                var auditResult = auditService.Verify(auditDto);
                // An Error outcome is thrown as BillHandleResultException so the caller can catch
                // it and return the message.
                if (auditResult.Result(AuditingResult.Error))//需要提示警告信息
                {
                    //以异常到外部捕获返回提示信息
                    throw new BillHandleResultException(new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Message = auditResult.Msg,
                        Type = MsgType.WithError
                    });
                }
                //对尚未审核的预警结果提示预制审核流程  
                if (auditResult.Result(AuditingResult.WithAuditConfirm))
                {
                    // A confirm outcome commits the save here and returns success with the
                    // verification message in MetaData, leaving the status unchanged, so the bill
                    // is saved but not marked as passed.
                    doMainContext.dbContext.Commit();
                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = auditResult.Msg,
                        Message = string.Format(@"编号为：{0}的单据保存成功！",
                                  doMainContext.Entity.BillCode)
                    };
                }
                //把状态进行修改为通过
                BillAuditUpdateDto info = new BillAuditUpdateDto
                {
                    BillnumberID = doMainContext.Entity.BillNumberID,
                    BillType = (BillType)doMainContext.Entity.BillType,
                    UpdateStatus = IfAuditStatus.AuditedPass
                };
                // Reached only when the result is neither Error nor confirm; the status becomes
                // AuditedPass in the same database context as the save.
                auditService.UpdateBillIfAudit(doMainContext.dbContext, info);
            }
            return new BillHandleResult { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
        }
        /// <summary>
        /// 保存操作
        /// </summary>
        /// <param name="dto">数据</param>
        /// <param name="doMainContext">主表</param>
        protected override BillHandleResult SaveCore(SubcontractShareFeeIndexInPutDto dto, DomainEntityContext<SubcontractShareFeeIndexEntity> doMainContext)
        {
            IDbContext db = doMainContext.dbContext;
            // The domain save runs first, and every later step uses result.BillNumberid rather
            // than the DTO's, so they key on the number the save returns.
            BillHandleResult result = domainService.Save(doMainContext);
            //保存自定义列
            appUtils.BillUserDefineManager.CustomColumnsSave(
                result.BillNumberid, (doMainContext.Entity).BillType,
                (doMainContext.Entity).UserDefineIndex,
                (doMainContext.Entity).UserDefineDetail, db);
            //附件保存 
            SaveAnnexEntity saveAnnexEntity = new SaveAnnexEntity()
            {

                BillType = dto.BillType.ToInt(),
                BillNumberID = result.BillNumberid,
                Annexids = dto.FileIDList
            };
            // Links the attachment IDs in FileIDList to the bill through the shared database
            // context.
            appUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(db, saveAnnexEntity));
            //保存单据编码种子
            SaveSeedEntity seedEntity = new SaveSeedEntity(db)
            {
                BillCode = dto.BillCode,
                BillDate = dto.BillDate,
                BillNumberID = result.BillNumberid,
                BillType = dto.BillType
            };

            //如果是保存时创建 则在保存的时候创建种子 修改时不可创建
            if (Array.IndexOf(new int[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
            {
                // Runs only when the BillCodeCreateTime setting is 0 or 2; any other value skips
                // saving the seed.
                appUtils.BillCodeManager.SaveSeed(seedEntity);
            }
            return result;
        }
        #endregion
        /// <summary>
        /// Left empty, so nothing happens between mapping and saving.
        /// </summary>
        protected override void Before(SubcontractShareFeeIndexInPutDto obj, SubcontractShareFeeIndexEntity entity)
        {
        }
        protected override SubcontractShareFeeIndexEntity ToEntity(SubcontractShareFeeIndexInPutDto dto)
        {
            // Uses its own mapping configuration so nested line and custom-column DTOs become
            // entities.
            return dto.MapTo<SubcontractShareFeeIndexInPutDto, SubcontractShareFeeIndexEntity>(
                new MapperconfigExpression(cfg =>
                {
                    //自定义列
                    cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                    // Custom-column DTOs are mapped member for member with no overrides.
                    cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();

                    // The client row index becomes ShowOrder, so stored line order follows the
                    // order sent; fee lines below get the same rule.
                    cfg.CreateMap<SubcontractShareFeeBillInPutDto, SubcontractShareFeeBillEntity>()
                       .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                    cfg.CreateMap<SubcontractFeeBillInPutDto, SubcontractFeeBillEntity>()
                        .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                })
                );
        }
        /// <summary>
        /// 过账方法
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {
            // Reloads the bill by type and number, so posting works on stored data rather than any
            // client input.
            var indexEntity = indexPassValidator.Query<SubcontractShareFeeIndexEntity>(
                   new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID))
                   );

            //修改时，校验系统 基本校验
            new CommonDomainValidator(dbContext).BeforeModifySaveIndexValidate(indexEntity.BillDate.LongDateFormatCN(),
                   (BillType)indexEntity.BillType,
                   indexEntity.SID, false, -999, indexEntity.BillNumberID);


            // The bill date is checked through a mapped CheckBillDateEntity before the audit state
            // is checked.
            CheckBillDateEntity checkBillDateEntity = indexEntity.MapTo<SubcontractShareFeeIndexEntity, CheckBillDateEntity>();
            indexPassValidator.CheckBillDate(dbContext, checkBillDateEntity);
            //检验审核状态
            indexPassValidator.Pass_CheckAuditState(indexEntity.IfAudit);
            //1、过账前对分摊合计、单据本身币种等校验
            Post_Before_CheckShareFee(dbContext, entity);
            //2、更新各项费用的分摊金额合计
            domainService.Post_SubContractShareFee_ListTable(dbContext, indexEntity);
            //3、回写单据
            domainService.Post_SubContract_Writeback(dbContext, indexEntity);
            //4、更新在产品、库存出入的成本和税额
            domainService.Post_ShareFee_InOutStockTable(dbContext, entity);
           
            // Runs after the domain posting steps and records the poster and post time; the three
            // table names match those returned by BillDraftTable.
            subcontractPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = "Bill_SubcontractShareFeeIndex",
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = "Bill_SubcontractFeeBill",
                ProductTableName = "Bill_SubcontractShareFeeBill"
            });
            // The success message names the stored bill code.
            return new BillHandleResult()
            {
                BillNumberid = indexEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format(
                    @"编号为：{0}的单据过账成功！",
                    indexEntity.BillCode)
            };
        }

        #region 过账前校验
        /// <summary>
        /// Wraps the domain check and passes it the posting request, not the reloaded bill.
        /// </summary>
        private void Post_Before_CheckShareFee(IDbContext db, PassBillIndexEntity entity)
        {
            domainService.Post_Before_CheckShareFee(db, entity);
        }
        #endregion
        /// <summary>
        /// 操作单据草稿对应的表名,不区分表头表体
        /// </summary>
        /// <returns></returns>
        protected override IList<string> BillDraftTable()
        {
            // The same three table names PassCore passes to Pass_UpdateDraft: the index table, the
            // fee-line table and the share-line table.
            return new List<string>() {
                "Bill_SubcontractShareFeeIndex",
                "Bill_SubcontractFeeBill",
                "Bill_SubcontractShareFeeBill"
            };
        }
    }
}
