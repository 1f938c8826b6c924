/*
 * Saves, audits and posts self-made stock loss and overflow bills; the bill type picks the entity,
 * detail table and stock procedure at each step. PrepareData fills in the DTO's comment, row
 * rounding, totals and maker name, and ToEntity maps it to a loss or overflow entity.
 * AuditValidation and SubmitAudit ask the auditing provider for the bill's state. SaveCore then
 * saves through the domain service, along with custom columns, attachments and the code seed.
 * PassCore reloads the stored bill, validates it, updates the draft tables, runs
 * SelfMadeStockBill_GoodsStockManager and syncs batch and serial data. The manager runs its
 * average-price procedure once per instance, using the AlreadyExcute flag.
 */
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStock
{
    using System;
    using System.Collections.Generic;
    using System.Reflection.Emit;
    using AutoMapper;

    using Galbenia.Web;
    using Galbenia.Dependency;

    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Models;
    using TelriDor.Web.CoreModules.Core.Common.Domain;
    using TelriDor.Web.BillPublicService.PassVch;
    using TelriDor.Web.BillPublicService.UserDefine;
    using TelriDor.Web.BillPublicService.UserDefine.Entity;
    using TelriDor.Web.BillPublicService.BillCodes;
    using TelriDor.Web.BillPublicService.AttachFiles;
    using TelriDor.Web.Caches;
    using TelriDor.Web.Config;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Manufacture.Core.Entitys;
    using TelriDor.Web.Manufacture.Core.Domain.SelfMadeStockIndex;

    /// <summary>
    /// 自制品领退单 保存审核过账 逻辑
    /// </summary>
    public class SelfMadeStockBillSavePassProvider : SelfMadeBaseBillPassVchProvider<Dtos.Save.SelfMadeStockBillIndex_SaveDto, Bill_SelfMadeStockIndex_Entity>, IPerThreadDependency
    {
        /// <summary>
        /// 领退单 域服务
        /// </summary>
        protected readonly ISelfMadeStockDomainService domainService;

        /// <summary>
        /// Used only while posting: PassCore calls it to update the draft tables, and
        /// Post_Serial_SelfMadeDetail calls it to push batch and serial data to the self-made
        /// material records.
        /// </summary>
        private TelriDor.Web.BillPublicService.PassVch.ISelfMadeBillPassService selfMadelPass;

        /// <summary>
        /// Shared helper for maker-name lookup, user-defined column saving, attachment saving and
        /// bill code seeds; the save and prepare steps reach all of these through this one
        /// instance.
        /// </summary>
        private TelriDor.Web.BillPublicService.AppServices.BillAppUtils billAppUtils;

        /// <summary>
        /// Receives the domain service and the self-made pass service by injection; the remaining
        /// collaborators come from the base provider.
        /// </summary>
        public SelfMadeStockBillSavePassProvider
            (
                IBillPassVchConfiguration passVchConfiguration
                , IDbContextFactory factory
                , IBillIndexPassValidation indexPassValidator
                , ISelfMadeStockDomainService domainService
                , TelriDor.Web.BillPublicService.PassVch.ISelfMadeBillPassService selfmadelPass
            )
            : base(passVchConfiguration, factory, indexPassValidator)
        {
            this.domainService = domainService;
            // Built in the constructor body after the base constructor has run, from inherited
            // members, so it works with the same logger, define manager, factory and session as
            // the provider itself.
            this.billAppUtils = new TelriDor.Web.BillPublicService.AppServices.BillAppUtils(logger, this.defineManager, dbFactory, this.session);
            this.selfMadelPass = selfmadelPass;
        }

        /// <summary>
        /// The draft-quantity flag is set before delegating, so the base initialization and any
        /// caller-supplied action run with it already true.
        /// </summary>
        public override void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {
            this.configuration.Settings.IsDraftQty = true;
            base.InitializeConfiguration(action);
        }


        /// <summary>
        /// Order matters: the comment is built first from the raw first detail row, then rows are
        /// processed, then totals are derived from the rounded rows, and the maker name is resolved
        /// last.
        /// </summary>
        protected override void PrepareData(Dtos.Save.SelfMadeStockBillIndex_SaveDto obj)
        {
            obj.Comment = AutoCreateComment(obj);
            DealDetails(obj);
            DealQtyAndMoney(obj);
            DealChecke(obj);
        }

        /// <summary>
        /// Rounds every detail row and rebuilds the header totals from those rounded values, so the
        /// header always matches the rows as stored. Example: two rows with Qty 2 and 3 and Total
        /// 10.5 and 4.5 (already in format) give TotalQty 5 and TotalMoney 15.
        /// </summary>
        private void DealQtyAndMoney(Dtos.Save.SelfMadeStockBillIndex_SaveDto input)
        {
            decimal dQty = decimal.Zero, dMoney = decimal.Zero;

            foreach (Dtos.Save.SelfMadeStockBillDetail_SaveDto detail in input.Details)
            {
                detail.Qty = Convert.ToDecimal(detail.Qty).ToQty();
                detail.Price = detail.Price.ToPriceFormatting();
                detail.Total = detail.Total.ToTotalFormatting();
                // Each row is stamped with the header's SID, so a detail never carries a different
                // SID from its bill.
                detail.SID = input.SID;

                dQty += Convert.ToDecimal(detail.Qty);
                dMoney += Convert.ToDecimal(detail.Total);
            }

            // Any totals sent by the client are overwritten here by the sums just computed.
            input.TotalQty = dQty;
            input.TotalMoney = dMoney;
        }


        /// <summary>
        /// 自动生成备注
        /// 车间+第1条明细的品名_规格（有拿第1条明细品名）+等+调整类型
        /// 【XX】【XXX】等 调整原因_说明
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private string AutoCreateComment(Dtos.Save.SelfMadeStockBillIndex_SaveDto dto)
        {
            // A caller-supplied comment always wins; the auto text is produced only when the
            // comment is empty and the user setting AutoCreateresume is on.
            string sResume = dto.Comment;
            // A null detail list is treated as empty, so the two names below stay empty strings
            // instead of failing.
            List<TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.Save.SelfMadeStockBillDetail_SaveDto> ls = (dto.Details == null) ? new List<TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.Save.SelfMadeStockBillDetail_SaveDto>() : dto.Details;

            string wordShopName = string.Empty;
            string ptypeName = string.Empty;
            // Only the first detail row feeds the text; later rows are covered by the word meaning
            // "etc." in the format.
            if (ls.Count > 0)
            {
                wordShopName = ls[0].FullName;
                ptypeName = ls[0].WFullname;
            }
            if (string.IsNullOrEmpty(sResume) && userConfig.AutoCreateresume)
            {//为空则自动生成                   
                // Placeholder order differs from argument order: {0} is the first row's WFullname,
                // {1} its FullName, {2} the header EFullName, and {3} the loss or overflow word
                // chosen by bill type. Example: WFullname W1, FullName A, EFullName E on a loss
                // bill gives the workshop text with W1 then A, the loss word, and E after the
                // colon.
                return string.Format("车间【{0}】【{1}】等{3}：{2}", ptypeName, wordShopName, dto.EFullName, (int)dto.BillType == (int)BillType.SELFMADE_LOSS_VCHTYPE ? "报损" : "报溢");
            }
            else if (!string.IsNullOrEmpty(sResume))
            {//不为空则直接返回
                return sResume;
            }
            // With an empty comment and auto-creation switched off, the result is an empty string,
            // never null.
            return string.Empty;
        }


        /// <summary>
        /// 补充处理 明细表
        /// </summary>
        /// <param name="input"></param>
        private void DealDetails(Dtos.Save.SelfMadeStockBillIndex_SaveDto input)
        {
            foreach (var item in input.Details)
            {
            }
        }

        /// <summary>
        /// 处理 审核人 相关
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(Dtos.Save.SelfMadeStockBillIndex_SaveDto input)
        {

            // Runs only for new bills, where BillNumberID is zero or negative; existing bills keep
            // whatever MakerName the DTO already holds.
            if (input.BillNumberID <= 0)
            {//新增单据时 检测是否使用制单人字段
                string sName = string.Empty;
                // FetchCheckeId writes the display name into sName through the ref parameter, and
                // that name then replaces MakerName.
                billAppUtils.FetchCheckeId(input.Maker, ref sName);
                input.MakerName = sName;
            }
        }


      


        /// <summary>
        /// 审核验证
        /// </summary>
        /// <param name="input"></param>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        protected override BillHandleResult AuditValidation(Dtos.Save.SelfMadeStockBillIndex_SaveDto input, DomainEntityContext<Bill_SelfMadeStockIndex_Entity> doMainContext)
        {
            // The initial OriginalDraft value is only a placeholder; the status query below always
            // replaces it.
            TelriDor.Web.Models.Auditing.IfAuditStatus fAudit = TelriDor.Web.Models.Auditing.IfAuditStatus.OriginalDraft;

            TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider ad = IocInstance.Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>();

            TelriDor.Web.BillPublicService.Auditing.QueryBillStatusDto pa = new TelriDor.Web.BillPublicService.Auditing.QueryBillStatusDto()
            {
                BillnumberID = input.BillNumberID,
                BillType = input.BillType
            };

            // Status is read through the bill's own db context, so the check sees the same
            // connection and transaction state as the save.
            fAudit = ad.QueryBillStatus(doMainContext.dbContext, pa);

            // The status is stored as its integer value on the DTO; a turned-down status is reset
            // to 0 just below.
            input.IfAudit = (int)fAudit;
            //冻结
            if (fAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.TurnDown ||
                fAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.TurnDown)
            {
                input.IfAudit = 0;
            }

            // Copying the value onto the entity makes the save persist the same audit flag the DTO
            // now carries.
            doMainContext.Entity.IfAudit = input.IfAudit;

            // A bill that is currently being audited is rejected with a WithError result rather
            // than an exception, so the caller decides how to react.
            if (fAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.Auditing
              || fAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.Auditing)
            {
                //单据正在审核中不进行其他操作
                return new BillHandleResult
                {
                    BillNumberid = input.BillNumberID,
                    Type = MsgType.WithError, //直接改为自动保存 前端不提示即可
                    Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", input.BillCode)
                };
            }

            // Every other status passes validation with WithOk.
            return new BillHandleResult
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk,
            };
        }

        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="input"></param>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        protected override BillHandleResult SubmitAudit(Dtos.Save.SelfMadeStockBillIndex_SaveDto input, DomainEntityContext<Bill_SelfMadeStockIndex_Entity> doMainContext)
        {
            // The auditing provider is resolved from the container on each call, not injected.
            TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider ad = IocInstance.Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>();
            //状态 1.新增；2.进审。 【单据为进审才判断】
            //ifAudit判断单据是否为审核进行的操作 = 1 则证明不是审核操作
            if (input.IfAudit != 1)
            {
                // The AutoMapper configuration is rebuilt per call, and only the detail map
                // matching the bill type is registered. Example: a loss bill registers the loss
                // entity and loss detail maps, so its rows become AuditingReasonDetailsParams.
                MapperConfiguration config = new MapperConfiguration(expression =>
                {
                    expression.CreateMap<Bill_SelfMadeStockIndex_Entity, TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>();

                    if ((int)input.BillType == (int)BillType.SELFMADE_LOSS_VCHTYPE)
                    {
                        expression.CreateMap<Bill_SelfMadeLossBill_Entity, TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>();
                        expression.CreateMap<Bill_SelfMadeLossBillDetail_Entity, TelriDor.Web.BillPublicService.Auditing.AuditingReasonDetailsParams>();
                    }
                    else if ((int)input.BillType == (int)BillType.SELFMADE_OVERFLOW_VCHTYPE)
                    {
                        expression.CreateMap<Bill_SelfMadeOverFlowBill_Entity, TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>();
                        expression.CreateMap<Bill_SelfMadeOverFlowBillDetail_Entity, TelriDor.Web.BillPublicService.Auditing.AuditingReasonDetailsParams>();
                    }

                });
                IMapper mapper = config.CreateMapper();

                TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams pas = mapper.Map<TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>(doMainContext.Entity);

                // The user-defined index and detail data are assigned by hand after mapping, so
                // they reach Verify whatever the mapper did with them.
                pas.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                pas.UserDefineDetail = doMainContext.Entity.UserDefineDetail;

                var vals = ad.Verify(pas);

                // A verification error aborts the operation by throwing BillHandleResultException,
                // carrying the verifier's message and the entity's bill id.
                if (vals.Result(TelriDor.Web.BillPublicService.Auditing.AuditingResult.Error))
                {
                    throw new TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException(new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Message = vals.Msg,
                        Type = MsgType.WithError
                    });
                }
                else if (vals.Result(TelriDor.Web.BillPublicService.Auditing.AuditingResult.NotSet))
                {
                    //不存在审核信息 正常操作并update数据到if_Audit字段维持正常操作状态
                    doMainContext.dbContext.Commit();

                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithOk,
                        MetaData = vals.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode),
                    };
                }

                // Reached only when audit settings exist and verification did not fail; the stored
                // audit status of the bill is then set to TurnDown through the provider.
                TelriDor.Web.BillPublicService.Auditing.BillAuditUpdateDto pa = new TelriDor.Web.BillPublicService.Auditing.BillAuditUpdateDto()
                {
                    BillnumberID = doMainContext.Entity.BillNumberID,
                    BillType = (BillType)doMainContext.Entity.BillType,
                    UpdateStatus = TelriDor.Web.Models.Auditing.IfAuditStatus.TurnDown
                };

                ad.UpdateBillIfAudit(doMainContext.dbContext, pa);
            }

            // Also reached directly when IfAudit is 1, in which case no verification is done at
            // all.
            return new BillHandleResult
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk,
            };
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        protected override BillHandleResult SaveCore(Dtos.Save.SelfMadeStockBillIndex_SaveDto dto, DomainEntityContext<Bill_SelfMadeStockIndex_Entity> doMainContext)
        {
            IDbContext db = doMainContext.dbContext;
            // The domain service performs the actual insert or update; its result supplies the
            // bill id used by all later steps, including the id just assigned to a new bill.
            BillHandleResult result = domainService.Save(doMainContext);
            // Custom columns are saved before the result is checked, so they are written even when
            // the save result is not a success.
            billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid, doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail, db);
            if (result.State == BillHandleState.Success && result.Type == MsgType.WithOk)
            {//新增或者修改成功
                // Attachments are linked by the bill id and type from the save result, using the
                // same db context.
                SaveAnnexEntity saveAnnex = new SaveAnnexEntity();
                saveAnnex.BillType = dto.BillType.ToInt();
                saveAnnex.BillNumberID = result.BillNumberid;
                saveAnnex.Annexids = dto.FileIDList;
                billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(db, saveAnnex));
                // The code seed is saved only when BillCodeCreateTime is 0 or 2. Example: a
                // setting of 1 gives IndexOf -1, so no seed is written.
                if (Array.IndexOf(new int[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
                {//【新增时保存】 或者 【保存以及生成用户保存的单据编号的方式】
                    SaveSeedEntity entity = new SaveSeedEntity(db);
                    entity.BillCode = dto.BillCode;
                    entity.BillDate = dto.BillDate;
                    entity.BillNumberID = result.BillNumberid;
                    entity.BillType = dto.BillType;
                    billAppUtils.BillCodeManager.SaveSeed(entity);
                }
            }
            return result;
        }

        /// <summary>
        /// 打开事务之前处理数据 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="entity"></param>
        protected override void TransactionBefore(Dtos.Save.SelfMadeStockBillIndex_SaveDto obj, Bill_SelfMadeStockIndex_Entity entity)
        {

        }

        protected override void PassCore_Before(IDbContext db, PassBillIndexEntity input)
        {
            base.PassCore_Before(db, input);
        }

        protected override void PassCore_After(IDbContext db, PassBillIndexEntity input)
        {
            // After the base post-processing, product pre-sale prices are updated from this bill's
            // id and type, using the same db context.
            base.PassCore_After(db, input);

            // 更新产品基本信息 中 预售价
            BaseDomainService baseDomainService = new BaseDomainService(db);
            baseDomainService.BuyBillUpdatePtypePreSalePrice(input.BillNumberID, (BillType)input.BillType);
        }

        protected override void PassCoreCommit_After(PassBillIndexEntity input)
        {
            base.PassCoreCommit_After(input);
        }


        /// <summary>
        /// 将领退单Dto转换为Domain实体
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        protected override Bill_SelfMadeStockIndex_Entity ToEntity(Dtos.Save.SelfMadeStockBillIndex_SaveDto dto)
        {
            // Only the loss type gets the loss entity; every other bill type, including an
            // unexpected one, is mapped to the overflow entity.
            if ((int)dto.BillType == (int)BillType.SELFMADE_LOSS_VCHTYPE)
            {//报损单
                Bill_SelfMadeLossBill_Entity entity = dto.MapTo<Dtos.Save.SelfMadeStockBillIndex_SaveDto, Bill_SelfMadeLossBill_Entity>(cfg =>
                {
                    // The user-defined DTOs must be mapped explicitly, or the nested index and
                    // detail collections would not convert to their entity types.
                    cfg.CreateMap<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto, TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity>();
                    cfg.CreateMap<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto, TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();

                    // Each detail row's ShowOrder is taken from __RowIndex, so rows keep the order
                    // of the client grid.
                    cfg.CreateMap<TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.Save.SelfMadeStockBillDetail_SaveDto, Bill_SelfMadeLossBillDetail_Entity>()
                    .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                }
                );

                return entity;
            }
            else
            {//报溢单
                Bill_SelfMadeOverFlowBill_Entity entity = dto.MapTo<Dtos.Save.SelfMadeStockBillIndex_SaveDto, Bill_SelfMadeOverFlowBill_Entity>(cfg =>
                {
                    cfg.CreateMap<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto, TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity>();
                    cfg.CreateMap<TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto, TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();

                    cfg.CreateMap<TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.Save.SelfMadeStockBillDetail_SaveDto, Bill_SelfMadeOverFlowBillDetail_Entity>()
                    .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                });
                return entity;
            }
        }

        /// <summary>
        /// <see cref="SelfMadeStockBillSavePassProvider.PassCore"/>
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {
            #region 过账 前期验证
            // The bill is reloaded from the database by type and id, so every posting check uses
            // stored values, not the client DTO.
            Bill_SelfMadeStockIndex_Entity bill_SelfMadeStockIndex = indexPassValidator.Query<Bill_SelfMadeStockIndex_Entity>(new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID)));

            // Runs the common index validation against the stored bill date, type and SID, passing
            // the flags and the number -999 to that shared validator.
            new TelriDor.Web.BillPublicService.CommonDomain.CommonDomainValidator(dbContext).BeforeModifySaveIndexValidate(DateTimeExtensions.LongDateFormatCN(bill_SelfMadeStockIndex.BillDate), (BillType)bill_SelfMadeStockIndex.BillType, bill_SelfMadeStockIndex.SID, false, -999, bill_SelfMadeStockIndex.BillNumberID, false);

            CheckBillDateEntity checkEntity = bill_SelfMadeStockIndex.MapTo<Bill_SelfMadeStockIndex_Entity, CheckBillDateEntity>();
            // Date and audit-state checks come before any write, so a rejected bill leaves the
            // draft and stock tables untouched in this method.
            indexPassValidator.CheckBillDate(dbContext, checkEntity);
            indexPassValidator.Pass_CheckAuditState(bill_SelfMadeStockIndex.IfAudit);

            Post_Before_CheckSelfMade(dbContext, entity);
            // Draft data is updated with table names chosen by type; the loss type uses the loss
            // table for both details and products, and any other type uses the overflow table.
            selfMadelPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = "Bill_SelfMadeStockIndex",
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = entity.BillType == (int)BillType.SELFMADE_LOSS_VCHTYPE ? "Bill_SelfMadeLossBill" : "Bill_SelfMadeOverFlowBill",
                ProductTableName = entity.BillType == (int)BillType.SELFMADE_LOSS_VCHTYPE ? "Bill_SelfMadeLossBill" : "Bill_SelfMadeOverFlowBill"
            });

            // The configuration builds the stock manager, with SelfMadeStockBill_GoodsStockManager
            // given as the implementation type, on the posting db context.
            Web.Core.Billings.GoodsStocks.IGoodsStockManager goodsStockManager = configuration.CreateProvider<TelriDor.Web.Core.Billings.GoodsStocks.IGoodsStockManager, SelfMadeStockBill_GoodsStockManager>(dbContext);
            // The stock manager works from a mapped copy of the reloaded index, so its procedures
            // get the stored bill id and type.
            goodsStockManager.Entity = bill_SelfMadeStockIndex.MapTo<Bill_SelfMadeStockIndex_Entity, TelriDor.Web.Core.Billings.GoodsStocks.GoodsStockEntity>();
            goodsStockManager.Execute();

            // Batch and serial data are synced last, after the stock procedures have run in the
            // same context.
            Post_Serial_SelfMadeDetail(dbContext, entity, bill_SelfMadeStockIndex);

            return new BillHandleResult
            {
                BillNumberid = bill_SelfMadeStockIndex.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", bill_SelfMadeStockIndex.BillCode)
            };
            #endregion
        }

        #region 过账 前期的 额外验证

        /// <summary>
        /// 过账 前期的 额外验证 自制品过账额外验证 自制品批过账金额自动生成
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        private void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {
            domainService.Post_Before_CheckSelfMade(db, entity);
        }

        /// <summary>
        /// 自制品领退单过账 同步到自制品明细表的 批次或序列号 和 托运商 字段
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        /// <param name="indexEntity"></param>
        private void Post_Serial_SelfMadeDetail(IDbContext db, PassBillIndexEntity entity, Bill_SelfMadeStockIndex_Entity indexEntity)
        {
            // Builds the parameters for syncing batch, serial and consignor fields; the detail
            // table and warehouse depend on the bill type.
            TelriDor.Web.BillPublicService.PassVch.SelfMadeSerialPostEntity props = new TelriDor.Web.BillPublicService.PassVch.SelfMadeSerialPostEntity();
            props.BillDate = indexEntity.BillDate;
            props.BillNumberID = indexEntity.BillNumberID;
            props.BillType = indexEntity.BillType;
            // Types other than loss and overflow leave DetailsTableName and WID at their defaults.
            if (indexEntity.BillType == (int)BillType.SELFMADE_LOSS_VCHTYPE)
            {
                props.DetailsTableName = "Bill_SelfMadeLossBill";

            }
            else if (indexEntity.BillType == (int)BillType.SELFMADE_OVERFLOW_VCHTYPE)
            {
                props.DetailsTableName = "Bill_SelfMadeOverFlowBill";
            }
            props.EID = indexEntity.EID;
            props.Poster = entity.Poster;
            props.PostTime = entity.PostTime;
            props.SID = indexEntity.SID;
            if (indexEntity.BillType == (int)BillType.SELFMADE_LOSS_VCHTYPE)
            {
                // Loss bills report their outgoing warehouse, while overflow bills below report
                // their incoming one.
                props.WID = indexEntity.WOutID;
            }
            else if (indexEntity.BillType == (int)BillType.SELFMADE_OVERFLOW_VCHTYPE)
            {
                props.WID = indexEntity.WInID;
            }
            // KID is always sent as 0 for these bills.
            props.KID = 0;
            selfMadelPass.Post_Serial_SelfMadeMaterial(db, props);
        }

        protected override IList<string> BillDraftTable()
        {
            // Names the index table and both detail tables, because a bill of either type stores
            // its rows in one of them.
            return new List<string>() { "Bill_SelfMadeStockIndex", "Bill_SelfMadeLossBill", "Bill_SelfMadeOverFlowBill" };
        }

        #endregion
    }


    /// <summary>
    /// 自制品领退单 过账 仓库负责人出入库的自定义[每个业务单据保存审核一块写的]
    /// </summary>
    public class SelfMadeStockBill_GoodsStockManager : Web.Core.Billings.GoodsStocks.GoodsStockManager
    {
        /// <summary>
        /// Set after AVE's first run whatever its result, so a later WeightedAVE call on the same
        /// instance returns true without running the procedures again.
        /// </summary>
        bool AlreadyExcute = false;//防止均价被执行2次

        /// <summary>
        /// Loss bills first check stock and subtract only if the check passes; overflow bills add
        /// stock; any other type does nothing and returns true.
        /// </summary>
        public override bool AVE()
        {
            bool result = true;
            if (Entity.BillType == (int)BillType.SELFMADE_LOSS_VCHTYPE)
            {//自制品出库
                result = AVE_WorkShop_GoodStock_Check();
                if (result)
                {
                    result = AVE_WorkShop_GoodStock_Substract();
                }
            }
            else if (Entity.BillType == (int)BillType.SELFMADE_OVERFLOW_VCHTYPE)
            {//自制品入库
                result = AVE_WorkShop_GoodStock_Add();
            }
            AlreadyExcute = true;
            return result;

        }

        public override bool WeightedAVE()
        {
            // Short-circuit: if AVE already ran, this returns true without calling it; otherwise
            // it runs AVE and returns its result.
            return AlreadyExcute || AVE();
        }

        /// <summary>
        /// AVE 检查库存量 （自制品出库 过账 调用的 AVE_WorkShop_GoodStock_Check）
        /// </summary>
        /// <returns></returns>
        private bool AVE_WorkShop_GoodStock_Check()
        {
            // Calls the stock check procedure with the bill id and type; the output parameters
            // @intReturn and @strMsg carry the outcome back.
            TelriDor.DbConnection.SqlDbParameters param = new TelriDor.DbConnection.SqlDbParameters();
            param.Add("@intBillNumberID", Entity.BillNumberID);
            param.Add("@intBillType", Entity.BillType); //单据类型
            param.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            param.AddOutParams("@strMsg", string.Empty, System.Data.DbType.String);
            // Runs inside dbContext.Transaction, so the check shares the posting transaction.
            dbContext.Execute("GP_Post_AVE_CheckQty_SelfMadeStockBill_WorkShop", param, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
            int ret = param.Get<int>("@intReturn");
            string msg = param.Get<string>("@strMsg");
            // Any nonzero return code is treated as failure, and the procedure's message is passed
            // to ThrowStateError.
            if (ret != 0)
            {//执行失败
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowStateError(msg);
                return false;
            }
            return true;
        }
        /// <summary>
        /// AVE 更新库存数量(自制品出库相关) （自制品出库 过账 调用的 AVE_WorkShop_GoodStock_Substract）
        /// </summary>
        /// <returns></returns>
        private bool AVE_WorkShop_GoodStock_Substract()
        {
            // Same parameter and return-code pattern as the check, but calls the procedure that
            // subtracts stock for loss bills.
            TelriDor.DbConnection.SqlDbParameters param = new TelriDor.DbConnection.SqlDbParameters();
            param.Add("@intBillNumberID", Entity.BillNumberID);
            param.Add("@intBillType", Entity.BillType); //单据类型
            param.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            param.AddOutParams("@strMsg", string.Empty, System.Data.DbType.String);
            dbContext.Execute("GP_Post_AVE_SelfMadeStockBill_WorkShop_Substract", param, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
            int ret = param.Get<int>("@intReturn");
            string msg = param.Get<string>("@strMsg");
            if (ret != 0)
            {//执行失败
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowStateError(msg);
                return false;
            }
            return true;
        }
        /// <summary>
        ///5、AVE 更新库存数量(自制品入库相关)
        /// </summary>
        /// <returns></returns>
        private bool AVE_WorkShop_GoodStock_Add()
        {
            // Same pattern again, calling the procedure that adds stock for overflow bills within
            // the posting transaction.
            TelriDor.DbConnection.SqlDbParameters param = new TelriDor.DbConnection.SqlDbParameters();
            param.Add("@intBillNumberID", Entity.BillNumberID);
            param.Add("@intBillType", Entity.BillType); //单据类型
            param.AddOutParams("@intReturn", 0, System.Data.DbType.Int32);
            param.AddOutParams("@strMsg", string.Empty, System.Data.DbType.String);
            dbContext.Execute("GP_Post_AVE_SelfMadeStockBill_WorkShop_Add", param, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
            int ret = param.Get<int>("@intReturn");
            string msg = param.Get<string>("@strMsg");
            if (ret != 0)
            {//执行失败
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowStateError(msg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pre-verification, FIFO and specified costing all return true without running anything,
        /// so for these bills only the AVE path calls stock procedures.
        /// </summary>
        public override bool BeforeVerify()
        {
            return true;
        }

        public override bool FIFO()
        {
            return true;
        }

        public override bool Specified()
        {
            return true;
        }
    }
}
