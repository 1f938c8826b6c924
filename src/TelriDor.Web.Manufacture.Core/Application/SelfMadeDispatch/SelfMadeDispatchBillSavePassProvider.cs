/*
 * Saves and posts self-made dispatch bills by overriding hooks of a base save/pass provider.
 * Before saving, PrepareData fills the summary comment, the per-detail pending and done flags, the
 * index done and stop flags, the rounded quantity total and, for new bills, the maker name.
 * ToEntity maps the DTO to the entity. SaveCore validates, saves through the domain service and
 * stores custom columns. It then writes attachments and the bill code seed only when the save
 * succeeded. PassCore reloads the stored index, runs date, audit and pre-post checks, then updates
 * draft state through the self-made pass service.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using TelriDor.Web.Models;
using System;
using System.Linq;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch
{
    public class SelfMadeDispatchBillSavePassProvider : SelfMadeBaseBillPassVchProvider<SelfMadeDispatchBillIndex_SaveDto, Bill_SelfMadeDispatchIndex_Entity>, IPerThreadDependency
    {

        /// <summary>
        /// Used by SaveCore to save and by Post_Before_CheckSelfMade for the pre-post check.
        /// </summary>
        protected readonly ISelfMadeDispatchDomainService domainService;

        /// <summary>
        /// Used only in PassCore, to update draft state.
        /// </summary>
        private ISelfMadeBillPassService selfMadelPass;

        private BillAppUtils billAppUtils;

        public SelfMadeDispatchBillSavePassProvider(
            IBillPassVchConfiguration passVchConfiguration,
            IDbContextFactory factory,
            IBillIndexPassValidation indexPassValidator,
            ISelfMadeDispatchDomainService domainService,
            ISelfMadeBillPassService selfmadelPass
            ) : base(passVchConfiguration, factory, indexPassValidator)
        {
            this.domainService = domainService;
            // Built from the inherited logger, defineManager, dbFactory and session, which are
            // read after the base constructor has run.
            billAppUtils = new BillAppUtils(logger, defineManager, dbFactory, session);
            this.selfMadelPass = selfmadelPass;

        }

        public override void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {
            // Set before delegating, so the flag is already in place when the base initialization
            // runs.
            configuration.Settings.IsDraftQty = true;
            base.InitializeConfiguration(action);
        }

        #region 保存事务
        /// <summary>
        /// 保存前的数据准备
        /// </summary>
        /// <param name="obj"></param>
        protected override void PrepareData(SelfMadeDispatchBillIndex_SaveDto obj)
        {

            obj.Comment = AutoCreateComment(obj);
            // Must run before the index flags below, because it sets each detail's IsDone.
            DealDetails(obj);
            
            #region 更新已派工、完工状态
            // Index IsDone is 1 only when no detail has IsDone 0; details {1,0} give 0, and an
            // empty list gives 1.
            obj.IsDone = obj.Details.Exists(t => t.IsDone == 0) ? 0 : 1;

            // Index IsStop is 1 only when every detail is stopped; an empty list also gives 1.
            obj.IsStop = obj.Details.Exists(t => t.IsStop == 0) ? 0 : 1;
            #endregion

            //处理数量与金额
            DealQtyAndMoney(obj);
           

            DealChecke(obj);

        }

        /// <summary>
        /// Resets TotalQty to 0 first, so repeated calls do not add up. It rounds each detail Qty
        /// with ToQty, copies the index SID onto the detail and sums the rounded values.
        /// </summary>
        private void DealQtyAndMoney(SelfMadeDispatchBillIndex_SaveDto input)
        {
            input.TotalQty = 0m;
            foreach (var detail in input.Details)
            {
                detail.Qty = Config.DigitConfigExtension.ToQty(Convert.ToDecimal(detail.Qty));
                detail.SID = input.SID;
                input.TotalQty += Convert.ToDecimal(detail.Qty);
            }
        }

        /// <summary>
        /// Returns a non-empty existing comment unchanged. Otherwise it builds one only when
        /// userConfig.AutoCreateresume is set, and returns an empty string if it is not. Null
        /// details are treated as an empty list, giving an empty product name.
        /// </summary>
        private string AutoCreateComment(SelfMadeDispatchBillIndex_SaveDto dto)
        {
            string Comment = dto.Comment;
            var details = dto.Details ?? new List<SelfMadeDispatchBillDetail_SaveDto>();

            string productName = string.Empty;
            if(details.Count>0)
            {
                productName = details[0].FullName;
            }
            if (string.IsNullOrEmpty(Comment) && userConfig.AutoCreateresume)
            {
                // Only the first detail's FullName is used; product "A" and EFullName "B" give
                // "【A】等生产派工：B".
                return string.Format("【{0}】等生产派工：{1}", productName, dto.EFullName);
            }
            else if(!string.IsNullOrEmpty(Comment))
            {
                return Comment;
            }
            return string.Empty;
        }
        

        /// <summary>
        /// New bills (BillNumberID &lt;= 0) start with pending receive quantities equal to Qty and
        /// FloatQty, while existing bills keep theirs. Details must not be null here.
        /// </summary>
        private void DealDetails(SelfMadeDispatchBillIndex_SaveDto input)
        {
            foreach (var detail in input.Details)
            {
                if (input.BillNumberID <= 0)
                {
                    detail.NoReceiveQty = detail.Qty;
                    detail.NoReceiveFloatQty = detail.FloatQty;
                }
                // Qty 10 with ReceiveQty 10 gives 1, and ReceiveQty 4 gives 0. ReceiveQty 0 always
                // gives 0, even when Qty is 0.
                detail.IsDone = detail.ReceiveQty > 0 && detail.ReceiveQty >= detail.Qty ? 1 : 0;
                // A stopped detail counts as done whatever its received quantity.
                if (detail.IsStop == 1)
                {
                    detail.IsDone = 1;
                }
            }


        }

        /// <summary>
        /// Only for new bills: MakerName is overwritten with whatever FetchCheckeId returns through
        /// the ref argument. Existing bills keep their MakerName.
        /// </summary>
        private void DealChecke(SelfMadeDispatchBillIndex_SaveDto input)
        {
            if (input.BillNumberID <= 0)
            {
                var MakerName = string.Empty;
                billAppUtils.FetchCheckeId(input.Maker, ref MakerName);
                input.MakerName = MakerName;
            }
        }

        /// <summary>
        /// Returns WithOk with the bill id and performs no checks.
        /// </summary>
        protected override BillHandleResult AuditValidation(SelfMadeDispatchBillIndex_SaveDto input, DomainEntityContext<Bill_SelfMadeDispatchIndex_Entity> doMainContext)
        {
            return new BillHandleResult { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
        }

        /// <summary>
        /// Like AuditValidation, this returns WithOk unconditionally.
        /// </summary>
        protected override BillHandleResult SubmitAudit(SelfMadeDispatchBillIndex_SaveDto input, DomainEntityContext<Bill_SelfMadeDispatchIndex_Entity> doMainContext)
        {
            return new BillHandleResult { BillNumberid = input.BillNumberID, Type = MsgType.WithOk};
        }

        protected override BillHandleResult SaveCore(SelfMadeDispatchBillIndex_SaveDto dto, DomainEntityContext<Bill_SelfMadeDispatchIndex_Entity> doMainContext)
        {
            var db = doMainContext.dbContext;
            
            // Validation runs on the same db context before the domain save.
            SelfMadeDispatchSaveValidator spv = new SelfMadeDispatchSaveValidator(db, dto);
            spv.Execute();

            var rs = domainService.Save(doMainContext);
            // Custom columns are saved using the returned bill id before the result state is
            // checked.
            billAppUtils.BillUserDefineManager.CustomColumnsSave(rs.BillNumberid, doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail, db);

            #region 附件处理
            // Attachments are saved only when the state is Success and the type is WithOk. Any
            // other result is returned at once, which also skips the code seed below.
            if (rs.State == BillHandleState.Success && rs.Type == MsgType.WithOk)
            {
                var savAnnexEntity = new SaveAnnexEntity
                {
                    BillType = dto.BillType.ToInt(),
                    BillNumberID = rs.BillNumberid,//单据ID
                    Annexids = dto.FileIDList //附件
                };

                billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(db, savAnnexEntity));

            }
            else
            {
                return rs;
            }
            #endregion
            #region 保存编号种子

            // The seed is saved only when BillCodeCreateTime is 0 or 2.
            if (new int[] { 0, 2 }.Contains(userConfig.BillCodeCreateTime))
            {
                var seedEntity = new SaveSeedEntity(db)
                {
                    BillCode = dto.BillCode,
                    BillDate = dto.BillDate,
                    BillNumberID = rs.BillNumberid,
                    BillType = dto.BillType,
                };
                billAppUtils.BillCodeManager.SaveSeed(seedEntity);
            }

            #endregion

            return rs;
        }

        //重写的方法，单据保存前的处理
        protected override void TransactionBefore(SelfMadeDispatchBillIndex_SaveDto obj, Bill_SelfMadeDispatchIndex_Entity entity)
        {
        }

        #endregion
        /// <summary>
        /// Only delegates to the base step.
        /// </summary>
        protected override void PassCore_Before(IDbContext db, PassBillIndexEntity input)
        {
            base.PassCore_Before(db, input);
        }
        protected override void PassCore_After(IDbContext db, PassBillIndexEntity input)
        {


            base.PassCore_After(db, input);
            // Runs after the base post-after step, on the same db context, for the posted bill id
            // and type.
            var service = new BaseDomainService(db);
            service.BuyBillUpdatePtypePreSalePrice(input.BillNumberID, (BillType)input.BillType);


        }

        /// <summary>
        /// Only delegates to the base step.
        /// </summary>
        protected override void PassCoreCommit_After(PassBillIndexEntity input)
        {
            base.PassCoreCommit_After(input);
        }

        protected override Bill_SelfMadeDispatchIndex_Entity ToEntity(SelfMadeDispatchBillIndex_SaveDto dto)
        {
            // The mapping is configured on every call. Detail and procedure-flow rows take
            // ShowOrder from their __RowIndex.
            var config = new MapperconfigExpression(
                cfg =>
                {
                    cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                    cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                    cfg.CreateMap<SelfMadeDispatchBillDetail_SaveDto, Bill_SelfMadeDispatchDetail_Entity>()
                        .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                    cfg.CreateMap<SelfMadeDispatchBillProcedureFlow_SaveDto, Bill_SelfMadeDispatchProcedureFlow_Entity>()
                        .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                }
                );

            return dto.MapTo<SelfMadeDispatchBillIndex_SaveDto, Bill_SelfMadeDispatchIndex_Entity>(config);

        }

        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {
            // Reloads the index from the database by bill type and id, so the checks below use
            // stored values rather than the incoming entity.
            var indexEntity = indexPassValidator.Query<Bill_SelfMadeDispatchIndex_Entity>(new DomainEntityContext<BillIndexEntity>(dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID)));

            // The stored bill date is passed in long CN format together with the type, SID and
            // bill id.
            new CommonDomainValidator(dbContext).BeforeModifySaveIndexValidate(indexEntity.BillDate.LongDateFormatCN(), (BillType)indexEntity.BillType, indexEntity.SID, false, -999, indexEntity.BillNumberID, false);

            var checkBillDateEntity = indexEntity.MapTo<Bill_SelfMadeDispatchIndex_Entity, CheckBillDateEntity>();
            indexPassValidator.CheckBillDate(dbContext, checkBillDateEntity);

            indexPassValidator.Pass_CheckAuditState(indexEntity.IfAudit);

            // The date, audit and pre-post checks all run before Pass_UpdateDraft.
            Post_Before_CheckSelfMade(dbContext, entity);

            // Detail and product tables are both Bill_SelfMadeDispatchBill, matching the list in
            // BillDraftTable.
            selfMadelPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = "Bill_SelfMadeDispatchIndex",
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = "Bill_SelfMadeDispatchBill",
                ProductTableName = "Bill_SelfMadeDispatchBill"
            });



            #region 更新本单序列化明细

            Post_Serial_SelfMadeDetail(dbContext, entity, indexEntity);

            #endregion
            // The success message embeds the stored BillCode.
            return new BillHandleResult
            {
                BillNumberid = indexEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", indexEntity.BillCode)
            };
        }

        #region 检查

        /// <summary>
        /// Delegates the pre-post check to the domain service with the same db context.
        /// </summary>
        private void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {
            domainService.Post_Before_CheckSelfMade(db, entity);
        }


        #endregion

        #region 序列化

        private void Post_Serial_SelfMadeDetail(IDbContext db, PassBillIndexEntity entity, Bill_SelfMadeDispatchIndex_Entity indexEntity)
        {
        }

        #endregion

        /// <summary>
        /// Lists the index and detail table names, the same two tables that PassCore passes to
        /// Pass_UpdateDraft.
        /// </summary>
        protected override IList<string> BillDraftTable()
        {
            var BillDraftTable = new List<string>();
            BillDraftTable.Add("Bill_SelfMadeDispatchIndex");
            BillDraftTable.Add("Bill_SelfMadeDispatchBill");
            return BillDraftTable;
        }


    }

}
