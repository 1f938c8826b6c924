/*
 * Saves and posts self-made hand-over bills by overriding hooks of the self-made base pass
 * provider. Before saving, PrepareData reworks the incoming DTO: it fills the comment, rounds
 * detail quantities, copies the header SID onto each detail and resolves the maker name for
 * unsaved bills. ToEntity maps the DTO and its details to the entity graph, and SaveCore stores it
 * through the domain service, then writes custom columns, attachments and the bill-code seed on
 * the same database context. PassCore reloads the stored index, runs date, audit and self-made
 * checks, and then updates draft state across the index and detail tables named in
 * IndexTableNames, which BillDraftTable also returns.
 */
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeHandOverIndex;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using System;
using System.Collections;
using System.Collections.Generic;

using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver
{
    public class SelfMadeHandOverBillSavePassProvider : SelfMadeBaseBillPassVchProvider<SelfMadeHandOverBillIndex_SaveDto,
        Bill_SelfMadeHandOverIndex_Entity>, IPerThreadDependency
    {
        protected readonly ISelfMadeHandOverDomainService domainService;

        private ISelfMadeBillPassService selfMadelPass;
        private BillAppUtils billAppUtils;

        public SelfMadeHandOverBillSavePassProvider(IBillPassVchConfiguration passVchConfiguration, IDbContextFactory factory,
            IBillIndexPassValidation indexPassValidator, ISelfMadeHandOverDomainService domainService,
            ISelfMadeBillPassService selfmadelPass)
            : base(passVchConfiguration, factory, indexPassValidator)
        {
            this.domainService = domainService;
            // Uses logger, defineManager, dbFactory and session, which are inherited fields. The
            // base constructor has already run at this point, so these values are available.
            billAppUtils = new BillAppUtils(logger, defineManager, dbFactory, session);
            selfMadelPass = selfmadelPass;
        }

        #region  初始化

        public override void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {
            // The flag is set before the base call so that it is already in place when base
            // initialization runs and applies the optional action.
            configuration.Settings.IsDraftQty = true;
            base.InitializeConfiguration(action);
        }

        #endregion  初始化

        #region 数据准备和校验
        /// <summary>
        /// 数据准备
        /// </summary>
        /// <param name="obj"></param>
        protected override void PrepareData(SelfMadeHandOverBillIndex_SaveDto obj)
        {
            // The comment is built first, while the details are still unchanged. The maker lookup
            // runs last.
            obj.Comment = AutoCreateComment(obj);
            DealDetails(obj);
            DealQtyAndMoney(obj);
            DealChecke(obj);
        }

        /// <summary>
        /// 数量金额转换处理
        /// </summary>
        /// <param name="input"></param>
        private void DealQtyAndMoney(SelfMadeHandOverBillIndex_SaveDto input)
        {
            foreach (SelfMadeHandOverBillDetail_SaveDto detail in input.Details)
            {
                // Each detail quantity is converted to decimal and passed through ToQty, so the
                // stored value has the quantity precision.
                detail.Qty = Convert.ToDecimal(detail.Qty).ToQty();
                // Every detail row receives the header's SID, so details can never carry a SID
                // that differs from their index.
                detail.SID = input.SID;
            }
        }

        /// <summary>
        /// 摘要自动生成处理
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private string AutoCreateComment(SelfMadeHandOverBillIndex_SaveDto dto)
        {
            // A comment the user entered always wins. If the comment is empty and AutoCreateresume
            // is on, the comment is generated, for example first detail FullName "P1", EFullName
            // "E1" and ProcedureName "Cut" give 【P1】【E1】等生成工序交接：Cut. Otherwise the result is an
            // empty string. A null Details list is treated as empty here.
            var setComment = dto.Comment;
            var details = dto.Details ?? new List<SelfMadeHandOverBillDetail_SaveDto>();
            var fullName = string.Empty;
            var procedureName = string.Empty;
            if (details.Count > 0)
            {
                // Only the first detail feeds the generated text. With no details, both
                // placeholders stay empty and the brackets come out empty.
                fullName = details[0].FullName;
                procedureName = details[0].ProcedureName;
            }
            if (string.IsNullOrEmpty(setComment) && userConfig.AutoCreateresume)
            {
                return string.Format("【{0}】【{1}】等生成工序交接：{2}", fullName, dto.EFullName, procedureName);
            }
            if (!string.IsNullOrEmpty(setComment))
            {
                return setComment;
            }
            return string.Empty;
        }

        /// <summary>
        /// 明细处理
        /// </summary>
        /// <param name="input"></param>
        private void DealDetails(SelfMadeHandOverBillIndex_SaveDto input)
        {
            foreach (var b in input.Details)
            {
            }
        }

        private void DealChecke(SelfMadeHandOverBillIndex_SaveDto input)
        {
            // This runs only when BillNumberID is zero or negative. FetchCheckeId looks up a name
            // for Maker into checke, and the result is written to MakerName. If the lookup leaves
            // checke untouched, MakerName becomes an empty string.
            if (input.BillNumberID <= 0)
            {
                var checke = string.Empty;
                billAppUtils.FetchCheckeId(input.Maker, ref checke);
                input.MakerName = checke;
            }
        }

        /// <summary>
        /// 审核校验
        /// </summary>
        /// <param name="input"></param>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        protected override BillHandleResult AuditValidation(SelfMadeHandOverBillIndex_SaveDto input,
          DomainEntityContext<Bill_SelfMadeHandOverIndex_Entity> doMainContext)
        {
            return new BillHandleResult()
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk
            };
        }

        /// <summary>
        /// 提交审核校验
        /// </summary>
        /// <param name="input"></param>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        protected override BillHandleResult SubmitAudit(SelfMadeHandOverBillIndex_SaveDto input,
          DomainEntityContext<Bill_SelfMadeHandOverIndex_Entity> doMainContext)
        {
            return new BillHandleResult()
            {
                BillNumberid = input.BillNumberID,
                Type = MsgType.WithOk
            };
        }
        #endregion 数据准备和校验

        #region 数据保存

        protected override BillHandleResult SaveCore(SelfMadeHandOverBillIndex_SaveDto dto, DomainEntityContext<Bill_SelfMadeHandOverIndex_Entity> doMainContext)
        {
            var db = doMainContext.dbContext;
            // The domain service persists the mapped entity through doMainContext. Its
            // BillNumberid is then used as the key for the follow-up writes.
            var result = domainService.Save(doMainContext);
            // Custom columns are saved whatever the state of the result, on the same db context as
            // the main save.
            billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid, doMainContext.Entity.BillType, doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail, db);
            // Attachments and the code seed are written only when the save reports both Success
            // and WithOk.
            if (result.State == BillHandleState.Success && result.Type == MsgType.WithOk)
            {
                var attach = new SaveAnnexEntity();
                attach.BillType = dto.BillType.ToInt();
                attach.BillNumberID = result.BillNumberid;
                attach.Annexids = dto.FileIDList;
                billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(db, attach));

                // The seed is stored only when BillCodeCreateTime is 0 or 2. For example, a value
                // of 1 gives IndexOf -1 and skips SaveSeed.
                var setSeedSetting = new[] { 0, 2 };
                if (Array.IndexOf(setSeedSetting, userConfig.BillCodeCreateTime) >= 0)
                {
                    // The seed model takes the DTO's code, date and type, together with the bill
                    // number the save just produced.
                    var model = new SaveSeedEntity(db);
                    model.BillCode = dto.BillCode;
                    model.BillDate = dto.BillDate;
                    model.BillNumberID = result.BillNumberid;
                    model.BillType = dto.BillType;
                    billAppUtils.BillCodeManager.SaveSeed(model);
                }
            }
            return result;
        }

        protected override void TransactionBefore(SelfMadeHandOverBillIndex_SaveDto obj, Bill_SelfMadeHandOverIndex_Entity entity)
        {
        }
        #endregion 数据保存

        #region 通用过账

        #region 过账之前

        protected override void PassCore_Before(IDbContext db, PassBillIndexEntity input)
        {
            base.PassCore_Before(db, input);
        }

        #endregion 过账之前

        #region 过账之后

        protected override void PassCore_After(IDbContext db, PassBillIndexEntity input)
        {
            base.PassCore_After(db, input);
            // After the base post-processing, a BaseDomainService is created on the same db
            // context and called with this bill's number and type.
            BaseDomainService service = new BaseDomainService(db);
            service.BuyBillUpdatePtypePreSalePrice(input.BillNumberID, (BillType)input.BillType);
        }

        protected override void PassCoreCommit_After(PassBillIndexEntity input)
        {
            base.PassCoreCommit_After(input);
        }

        #endregion 过账之后

        #endregion 通用过账

        #region 单据特有过账

        protected override Bill_SelfMadeHandOverIndex_Entity ToEntity(
            SelfMadeHandOverBillIndex_SaveDto dto)
        {
            var entity = dto.MapTo<SelfMadeHandOverBillIndex_SaveDto, Bill_SelfMadeHandOverIndex_Entity>(
                cfg =>
                {
                    cfg.CreateMap<BillPublicService.UserDefine.Dto.UserDefineBillIndexDto,
                        BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity>();
                    cfg.CreateMap<BillPublicService.UserDefine.Dto.UserDefineBillDetailDto,
                        BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>();
                    // ShowOrder on each detail entity is taken from the DTO's __RowIndex, so the
                    // stored row order follows the row index sent in. The remaining maps cover
                    // user-defined fields and the multi hand-over and quantity child lists.
                    cfg.CreateMap<SelfMadeHandOverBillDetail_SaveDto, Bill_SelfMadeHandOverBill_Entity>()
                        .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                    cfg.CreateMap<Bill_SelfMadeHandOverBill_MultiHandOver_SaveDto, Bill_SelfMadeHandOverBill_MultiHandOver_Entity>();
                    cfg.CreateMap<Bill_SelfMadeHandOverBill_MultiHandOver_Qty_SaveDto, Bill_SelfMadeHandOverBill_MultiHandOver_Qty_Entity>();
                });
            return entity;
        }

        protected override BillHandleResult PassCore(IDbContext dbContext,
             PassBillIndexEntity entity)
        {
            // The index is reloaded from the database by bill type and number, so the checks below
            // use the stored values rather than posted input.
            var indexEntity = indexPassValidator.Query<Bill_SelfMadeHandOverIndex_Entity>(new DomainEntityContext<BillIndexEntity>(dbContext,
              new BillIndexEntity(entity.BillType, entity.BillNumberID)));
            // The bill date is passed as a long CN-formatted string, together with the bill type,
            // SID and bill number.
            new CommonDomainValidator(dbContext).BeforeModifySaveIndexValidate(indexEntity.BillDate.LongDateFormatCN(), (BillType)indexEntity.BillType,
                    indexEntity.SID, false, -999, indexEntity.BillNumberID, false);
            var b = indexEntity.MapTo<Bill_SelfMadeHandOverIndex_Entity, CheckBillDateEntity>();
            indexPassValidator.CheckBillDate(dbContext, b);
            // The audit check is based on the stored IfAudit flag of the reloaded index.
            indexPassValidator.Pass_CheckAuditState(indexEntity.IfAudit);

            Post_Before_CheckSelfMade(dbContext, entity);

            // The draft update is the first step here that receives Poster and PostTime. It runs
            // only after all the checks above have been called. The same hand-over bill table
            // serves as both the details table and the product table.
            selfMadelPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = IndexTableNames.SelfMadeHandOverIndex,
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = IndexTableNames.SelfMadeHandOverBill,
                ProductTableName = IndexTableNames.SelfMadeHandOverBill
            });

            Post_Serial_SelfMadeDetail(dbContext,
                entity, indexEntity);

            // The success message contains the stored BillCode of the reloaded index.
            return new BillHandleResult()
            {
                BillNumberid = indexEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = $"编号为：{indexEntity.BillCode}的单据过账成功！"
            };
        }

        private void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {
            domainService.Post_Before_CheckSelfMade(db, entity);
        }

        private void Post_Serial_SelfMadeDetail(IDbContext db,
            PassBillIndexEntity entity,
            Bill_SelfMadeHandOverIndex_Entity indexEntity)
        {
        }

        #endregion 单据特有过账

        /// <summary>
        /// A single source for table names that is shared by the draft update in PassCore and by
        /// BillDraftTable, so both always name the same tables.
        /// </summary>
        private static class IndexTableNames
        {
            public const string SelfMadeHandOverIndex = "Bill_SelfMadeHandOverIndex";
            public const string SelfMadeHandOverBill = "Bill_SelfMadeHandOverBill";
        }

        /// <summary>
        /// Returns the index table first, then the detail table.
        /// </summary>
        protected override IList<string> BillDraftTable()
        {
            return new List<string>()
            {
                IndexTableNames.SelfMadeHandOverIndex,IndexTableNames.SelfMadeHandOverBill
            };
        }

    }
}
