/*
 * Saves and posts a self-made fee-sharing bill by overriding the steps of the inherited bill-pass
 * provider. PrepareData fills the input DTO's summary comment, maker name, import type and totals,
 * and ToEntity maps the DTO onto the index entity. AuditValidation and SubmitAudit query and
 * update the bill's audit state through the auditing provider. SaveCore persists the bill, then
 * its custom columns, attachments and code seed on the same database context. PassCore reloads the
 * stored bill, validates it, runs the domain posting steps and updates the three draft tables.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeShareFee;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeShareFee.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee
{
    /// <summary>
    /// The generic arguments tie the inherited save and pass pipeline to this bill's input DTO and
    /// index entity.
    /// </summary>
    public class SelfMadeShareFeeSavePass : SelfMadeBaseBillPassVchProvider<
        SelfMadeShareFeeIndexInputDto, SelfMadeShareFeeIndexEntity>,
        ITransientDependency
    {
        /// <summary>
        /// Domain service that performs the actual save and every posting step for this bill type.
        /// </summary>
        private readonly ISelfMadeShareFeeDomainService _domainService;
        public SelfMadeShareFeeSavePass(
          IBillPassVchConfiguration passVchConfiguration, IDbContextFactory factory,
          ISelfMadeShareFeeDomainService domainService,
          ISelfMadeBillPassService selfmadelPass,
          IBillIndexPassValidation indexPassValidator) : base(passVchConfiguration, factory, indexPassValidator)
        {
            _domainService = domainService;
            // Built from the inherited logger, defineManager and session, so it sees whatever the
            // base constructor has set, because that constructor runs before this body.
            _appUtils = new BillAppUtils(this.logger, this.defineManager, factory, this.session);
            selfMadelPass = selfmadelPass;
        }
        private readonly BillAppUtils _appUtils;
        /// <summary>
        /// Used only in PassCore, to mark the bill's draft rows as posted.
        /// </summary>
        private ISelfMadeBillPassService selfMadelPass;
        /// <summary>
        /// The comment is built first, then the maker and import type are set, and the header
        /// totals are summed last from the fee rows.
        /// </summary>
        protected override void PrepareData(SelfMadeShareFeeIndexInputDto input)
        {
            input.Comment = AutoCreateComment(input);

            DealCheck(input);
            DealQtyAndMoney(input);
        }



        /// <summary>
        /// 汇总明细金额到主表总金额
        /// </summary>
        /// <param name="input"></param>
        private void DealQtyAndMoney(SelfMadeShareFeeIndexInputDto input)
        {
            // Both totals are reset before summing, so calling this twice does not double them.
            // For example, fee rows with Total 100 and 50.5 give TotalMoney 150.5.
            input.TotalMoney = decimal.Zero;
            input.NTotalMoney = decimal.Zero;
            foreach (SelfMadeFeeBillInputDto bill in input.FeeDetails)
            {
                input.TotalMoney += Convert.ToDecimal(bill.Total);
                input.NTotalMoney += Convert.ToDecimal(bill.NTotal);
            }
        }

        private void DealCheck(SelfMadeShareFeeIndexInputDto input)
        {
            // Only new bills (BillNumberID of 0 or less) get their maker name and import type
            // filled in. Existing bills keep the values they were sent with.
            if (input.BillNumberID > 0)
            {
                return;
            }
            string checkName = string.Empty;
            // The maker's display name comes back through the ref argument.
            _appUtils.FetchCheckeId(input.Maker, ref checkName);
            input.MakerName = checkName;
            // An ImportType of 0 becomes -999; any other value, such as 3, is kept.
            input.ImportType = input.ImportType == 0 ? -999 : input.ImportType;

        }



        /// <summary>
        /// 自动生成摘要
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string AutoCreateComment(SelfMadeShareFeeIndexInputDto input)
        {
            // A non-empty comment from the caller is always kept. Only an empty one is replaced,
            // either by generated text or by an empty string.
            string comment = input.Comment;
            List<SelfMadeFeeBillInputDto> details = input.FeeDetails ?? new List<SelfMadeFeeBillInputDto>();
            string typename = string.Empty;
            decimal total= new decimal();
            // Only the first fee row feeds the generated text. With no rows, the type name stays
            // empty and the amount stays 0.
            if (details.Count > 0)
            {
                typename = details[0].TypeName;
                total = details[0].Total;
            }
            if (string.IsNullOrEmpty(comment) && userConfig.AutoCreateresume)
            {
                // For example, a first row with TypeName X and Total 200 yields 分摊【X】:【200】元等：
                // followed by EFullName.
                return string.Format("分摊【{0}】:【{1}】元等：{2} ", typename,total, input.EFullName);

            }
            else if (string.IsNullOrEmpty(comment))
            {
                // A null comment is normalised to an empty string when auto-generation is turned
                // off.
                return string.Empty;
            }
            return comment;
        }

        /// <summary>
        /// Reads the bill's current audit state from the database and copies it onto both the DTO
        /// and the entity. It refuses the operation when the bill is turned down or under audit.
        /// </summary>
        protected override BillHandleResult AuditValidation(SelfMadeShareFeeIndexInputDto input, DomainEntityContext<SelfMadeShareFeeIndexEntity> doMainContext)
        {

            // This default is always overwritten by the query result two statements below.
            IfAuditStatus status = IfAuditStatus.TurnDown; //默认禁止保存
            IBillAuditingProvider auditingProvider = TelriDor.Web.FrameWorks.IocInstance.Resolve<IBillAuditingProvider>();
            QueryBillStatusDto auditParams = new QueryBillStatusDto
            {
                BillnumberID = input.BillNumberID,
                BillType = input.BillType
            };
            status = auditingProvider.QueryBillStatus(doMainContext.dbContext, auditParams);
            input.IfAudit = (int)status;
            // TurnDown and OriginalDraft are both stored as 0. Any other state is stored as its
            // enum integer.
            if (status == IfAuditStatus.TurnDown || status == IfAuditStatus.OriginalDraft)
            {
                input.IfAudit = 0;
            }
            // Keeps the entity's audit flag in step with the DTO, so that the entity saved later
            // carries the same value.
            doMainContext.Entity.IfAudit = input.IfAudit;
            // TurnDown is rejected here even though it was also reset to 0 above. OriginalDraft
            // passes through.
            if (status == IfAuditStatus.TurnDown || status == IfAuditStatus.Auditing)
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
        /// Skipped entirely once the bill is AuditedPass. Otherwise the bill is checked against the
        /// audit rules. An Error result throws, and WithAuditConfirm commits and returns early. Any
        /// other result writes TurnDown as the bill's audit status.
        /// </summary>
        protected override BillHandleResult SubmitAudit(SelfMadeShareFeeIndexInputDto input, DomainEntityContext<SelfMadeShareFeeIndexEntity> doMainContext)
        {
            IBillAuditingProvider auditingProvider = TelriDor.Web.FrameWorks.IocInstance.Resolve<IBillAuditingProvider>();
            if (input.IfAudit != (int)IfAuditStatus.AuditedPass)
            {
                //构造审核原因参数
                var reasonConfiguration = new MapperConfiguration(
                 configExpression =>
                {
                    // Each total sums one column over Details. For example, two rows with
                    // DirectLabour 10 and 15 give DirectLaborTotalMoney 25.
                    configExpression
                    .CreateMap<SelfMadeShareFeeIndexEntity, AuditingReasonParams>()                    
                    .ForMember(
                        a => a.DirectLaborTotalMoney,
                        b => b.MapFrom(src => src.Details.Sum(c => c.DirectLabour)))
                    .ForMember(
                        a => a.AssistProductionTotalMoney,
                        b => b.MapFrom(src => src.Details.Sum(c => c.AidedProduction)))
                    .ForMember(
                        a => a.ManufacturingCostsTotalMoney,
                        b => b.MapFrom(src => src.Details.Sum(c => c.FatoryBurden)))
                    .ForMember(
                        a => a.OtherFeesTotalMoney,
                        b => b.MapFrom(src => src.Details.Sum(c => c.OtherFee)))
                        ;
                    configExpression.CreateMap<SelfMadeShareFeeBillEntity, AuditingReasonDetailsParams>();
                }
                );
                var reasonParams = reasonConfiguration.CreateMapper().Map<AuditingReasonParams>(doMainContext.Entity);


                var reDetailsParams = new List<AuditingReasonDetailsParams>();
                // Fee rows are passed by their AId and row index only.
                foreach (var reDetailsEntity in doMainContext.Entity.FeeDetails)
                {
                    var reDetailParams = new AuditingReasonDetailsParams
                    {
                        FeeAID = reDetailsEntity.AId
                        , __RowIndex = reDetailsEntity.__RowIndex
                    };
                    reDetailsParams.Add(reDetailParams);
                }
                var sourceDetailsParams = new List<AuditingReasonDetailsParams>();
                // Product rows supply the source bill each share came from, identified by type,
                // number ID and row ID.
                foreach (var reDetailsEntity in doMainContext.Entity.Details)
                {
                    var reDetailParams = new AuditingReasonDetailsParams
                    {
                        FromBillType = reDetailsEntity.ReceiveBillType,
                        FromBillNumberId = reDetailsEntity.ReceiveBillNumberId,
                        FromBillId = reDetailsEntity.ReceiveBillId,
                        Fullname = reDetailsEntity.PFullName,
                        __RowIndex = reDetailsEntity.__RowIndex
                    };
                    sourceDetailsParams.Add(reDetailParams);
                }
                reasonParams.Details = reDetailsParams;
                reasonParams.SourceDetails = sourceDetailsParams;
                reasonParams.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                reasonParams.UserDefineDetail = doMainContext.Entity.UserDefineDetail;
                AuditingVerifyResult reason = auditingProvider.Verify(reasonParams);
                // Throwing instead of returning lets the error message travel back through the
                // caller as a BillHandleResultException.
                if (reason.Result(AuditingResult.Error))
                {
                    throw new BillHandleResultException(new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Message = reason.Msg,
                        Type = MsgType.WithError
                    });
                }
                else if (reason.Result(AuditingResult.WithAuditConfirm))
                {

                    // Commits the work done so far on this context and reports success. The
                    // confirmation text goes back in MetaData, and the status update below is
                    // skipped.
                    doMainContext.dbContext.Commit();//先提交一次
                    return new BillHandleResult
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithOk,
                        MetaData = reason.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！",
                                           doMainContext.Entity.BillCode)
                    };

                }
                // Reached only when Verify returned neither Error nor WithAuditConfirm.
                var updateParams = new BillAuditUpdateDto
                {
                    BillnumberID = doMainContext.Entity.BillNumberID,
                    BillType = (BillType)doMainContext.Entity.BillType,
                    UpdateStatus = IfAuditStatus.TurnDown
                };
                auditingProvider.UpdateBillIfAudit(doMainContext.dbContext, updateParams);
            }
            return new BillHandleResult
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk
            };
        }

        /// <summary>
        /// The domain save runs first because its BillNumberid keys the custom columns, attachments
        /// and code seed that follow. All of them use the same context.
        /// </summary>
        protected override BillHandleResult SaveCore(SelfMadeShareFeeIndexInputDto input, DomainEntityContext<SelfMadeShareFeeIndexEntity> doMainContext)
        {
            IDbContext context = doMainContext.dbContext;
            BillHandleResult saveResult = _domainService.Save(doMainContext);
            _appUtils.BillUserDefineManager.CustomColumnsSave(saveResult.BillNumberid, doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail, context);
            //附件相关
            SaveAnnexEntity saveAnnex = new SaveAnnexEntity
            {
                BillType = input.BillType.ToInt(),
                BillNumberID = saveResult.BillNumberid,
                Annexids = input.FileIDList
            };
            _appUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(context, saveAnnex));

            //单据编码相关
            SaveSeedEntity saveSeedDto = new SaveSeedEntity(context)
            {
                BillCode = input.BillCode,
                BillDate = input.BillDate,
                BillNumberID = saveResult.BillNumberid,
                BillType = input.BillType,
            };
            // The code seed is saved only when BillCodeCreateTime is 0 or 2. A value such as 1
            // skips it.
            if (Array.IndexOf(new int[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
            {
                _appUtils.BillCodeManager.SaveSeed(saveSeedDto);
            }
            return saveResult;
        }

        /// <summary>
        /// Nothing needs to happen before the transaction for this bill type.
        /// </summary>
        protected override void TransactionBefore(SelfMadeShareFeeIndexInputDto obj, SelfMadeShareFeeIndexEntity entity)
        {

        }

        /// <summary>
        /// Besides the default DTO-to-entity map, this registers maps for user-defined header and
        /// detail fields and for both row types.
        /// </summary>
        protected override SelfMadeShareFeeIndexEntity ToEntity(SelfMadeShareFeeIndexInputDto input)
        {

            return input.MapTo<SelfMadeShareFeeIndexInputDto, SelfMadeShareFeeIndexEntity>((cfg =>
            {
                cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                // ShowOrder is taken from __RowIndex, so the stored row order follows the order
                // the rows had on input.
                cfg.CreateMap<SelfMadeShareFeeBillInputDto, SelfMadeShareFeeBillEntity>()
                    .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                cfg.CreateMap<SelfMadeFeeBillInputDto, SelfMadeFeeBillEntity>()
                    .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));

            }));
        }
        /// <summary>
        /// 过账方法
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {
            // Posting works from the stored bill, loaded by type and number, rather than from any
            // submitted DTO.
            SelfMadeShareFeeIndexEntity main =
                  indexPassValidator.Query<SelfMadeShareFeeIndexEntity>(
                      new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID))
                  );

            // Checks the header by date (formatted with LongDateFormatCN), bill type, SID and bill
            // number before anything is posted.
            new CommonDomainValidator(dbContext).BeforeModifySaveIndexValidate(main.BillDate.LongDateFormatCN(),
                (BillType)main.BillType, main.SID, false, -999, main.BillNumberID, false);

            // The date check takes the fields it needs from the stored header through a mapping.
            CheckBillDateEntity checkBillDateEntity = main.MapTo<SelfMadeShareFeeIndexEntity, CheckBillDateEntity>();
            //检查日期
            indexPassValidator.CheckBillDate(dbContext, checkBillDateEntity);
            indexPassValidator.Pass_CheckAuditState(main.IfAudit);//检查审核状态
            Post_Before_CheckShareFee(dbContext, entity);//检查是否来源于自制费用分摊单 要先进行 对应的自制费用分摊单处理
            // The following domain calls change stored data. They run only after every check above
            // has passed.
            _domainService.Post_SelfMadeShareFee(dbContext, main);
            _domainService.Post_ShareFee_UpdateReceive(dbContext, entity);//更改分摊信息的工单信息
            _domainService.Post_SelfMadeShareFee_InOutStockTable(dbContext, entity);
            // The table names are the same three that BillDraftTable returns.
            selfMadelPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = "Bill_SelfMadeShareFeeIndex",
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = "Bill_SelfMadeFeeBill",
                ProductTableName = "Bill_SelfMadeShareFeeBill"
            });
            return new BillHandleResult
            {
                BillNumberid = main.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", main.BillCode)
            };
        }

        /// <summary>
        /// Thin wrapper that delegates straight to the domain service.
        /// </summary>
        private void Post_Before_CheckShareFee(IDbContext db, PassBillIndexEntity entity)
        {
            _domainService.Post_Before_CheckShareFee(db, entity);
        }

        /// <summary>
        /// Lists the header table, the fee-row table and the product-row table of this bill type.
        /// </summary>
        protected override IList<string> BillDraftTable()
        {
            return new List<string>
            {
                 "Bill_SelfMadeShareFeeIndex",
                 "Bill_SelfMadeFeeBill",
                 "Bill_SelfMadeShareFeeBill"
            };
        }
    }
}
