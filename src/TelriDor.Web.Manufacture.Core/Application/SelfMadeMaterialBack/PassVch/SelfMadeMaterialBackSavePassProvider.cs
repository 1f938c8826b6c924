/*
 * Saves, submits for audit and posts self-made material return bills by overriding hooks of the
 * self-made base posting provider. Saving fills header defaults and totals, then writes the bill
 * through the domain service, followed by its custom columns, attachments and, depending on
 * configuration, the bill code seed. Audit hooks read the stored audit status through a resolved
 * auditing provider, and submission may move the bill to waiting-for-audit. Posting reloads the
 * stored header, checks the accounting period, audit state and self-made rules, then updates
 * drafts, writes back task bills, changes stock and records the serial, with task quantities
 * written back afterwards. The domain service, the self-made posting service and the bill utility
 * object are shared by these steps.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterialBack;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.FrameWorks;
using Galbenia.Dependency;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack.PassVch
{
    /// <summary>
    /// 自产退料单保存过账帮助类
    /// </summary>
    public class SelfMadeMaterialBackSavePassProvider
        : SelfMadeBaseBillPassVchProvider<Core.Application.SelfMadeMaterialBack.SelfMadeMaterialBackBillIndexDto,
            Domain.SelfMadeMaterialBack.Bill_SelfMadeMaterialBackIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// 自产退料单域服务接口
        /// </summary>
        protected readonly ISelfMadeMaterialBackDoMainService domainService;

        /// <summary>
        /// Self-made posting service used by PassCore and Post_Serial_SelfMadeMaterial for the
        /// draft update, the task bill write-back and the serial record.
        /// </summary>
        private ISelfMadeBillPassService selfMadelPass;

        /// <summary>
        /// Helper for custom columns, attachments, bill code seeds and maker lookup; it is created
        /// in the constructor, not injected.
        /// </summary>
        private BillAppUtils billAppUtils;

        /// <summary>
        /// 初始化自产退料单保存过账帮助类
        /// </summary>
        /// <param name="passVchConfiguration"></param>
        /// <param name="factory"></param>
        /// <param name="domainService"></param>
        /// <param name="selfmadelPass"></param>
        /// <param name="indexPassValidator"></param>
        public SelfMadeMaterialBackSavePassProvider(IBillPassVchConfiguration passVchConfiguration,
            IDbContextFactory factory, 
            ISelfMadeMaterialBackDoMainService domainService,
            ISelfMadeBillPassService selfmadelPass,
            IBillIndexPassValidation indexPassValidator)
            : base(passVchConfiguration, factory, indexPassValidator)
        {
            this.domainService = domainService;
            // Built from logger, defineManager, dbFactory and session, which the constructor uses
            // without setting here; the base constructor runs first, so their values come from it.
            this.billAppUtils = new BillAppUtils(logger, defineManager, dbFactory, session);
            this.selfMadelPass = selfmadelPass;
        }


        /// <summary>
        /// 配置账套验证参数
        /// </summary>
        /// <param name="action"></param>
        public override void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {
            // Set before calling the base so that the base configuration step already sees draft
            // quantities enabled.
            this.configuration.Settings.IsDraftQty = true;//是否启用草稿数量
            base.InitializeConfiguration(action);
        }

        /// <summary>
        /// 核心过账业务逻辑
        /// </summary>
        /// <returns></returns>
        protected override BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity)
        {
            // Reloads the stored header by bill type and number inside the posting context, so the
            // checks below and the stock change use saved data rather than what the client sent.
            var dto = indexPassValidator.Query<Bill_SelfMadeMaterialBackIndex_Entity>
                  (new DomainEntityContext<BillIndexEntity>
                  (dbContext, new BillIndexEntity(entity.BillType, entity.BillNumberID), 0));
            // The period check needs only the date-related fields, so the stored header is mapped
            // to a CheckBillDateEntity.
            var indexEntity = dto.MapTo<CheckBillDateEntity>();
            //最后检查账期
            //有关账期最后一道的检查，避免其他业务功能修改账期，导致此处检查账期异常
            indexPassValidator.CheckBillDate(dbContext, indexEntity);
            
            //检查单据审核状态
            indexPassValidator.Pass_CheckAuditState(dto.IfAudit);
            //过账前单据检查
            var domain = new CommonDomainValidator(dbContext);
            // Runs the shared modify-and-save check with the stored date in long CN format, bill
            // type, SID and bill number; the literal arguments are passed as they stand.
            domain.BeforeModifySaveIndexValidate(dto.BillDate.LongDateFormatCN(), (Models.BillType)dto.BillType, dto.SID, false, -999, dto.BillNumberID, false);

            // Self-made specific checks run before any write below, so a failure here leaves
            // drafts, task bills and stock untouched.
            Post_Before_CheckSelfMade(dbContext, entity);

            //更新主表(草稿)
            selfMadelPass.Pass_UpdateDraft(dbContext, new UpdateDraftEntity(entity.BillType, entity.BillNumberID)
            {
                IndexTableName = "Bill_SelfMadeIndex",
                Poster = entity.Poster,
                PostTime = entity.PostTime,
                DetailsTableName = "Bill_SelfMadeMaterialBackBill",
                ProductTableName = "Bill_SelfMadeMaterialBackBill_Product"
            });
            //回写任务单状态
            selfMadelPass.Pass_UpdateSelfMadeTaskBill(dbContext, entity);

            // The stock manager is created against the same dbContext as the other posting writes,
            // and its entity is mapped from the reloaded header.
            IGoodsStockManager goodsStockManager = configuration.CreateProvider<IGoodsStockManager, MaterialBackBill_GoodsStockManager>(dbContext);
            goodsStockManager.Entity = dto.MapTo<GoodsStockEntity>();
            goodsStockManager.Execute();
            // The serial record takes Poster and PostTime from the posting request and KInID,
            // WOutID and SID from the stored header.
            Post_Serial_SelfMadeMaterial(dbContext, entity, dto);

            // Success result; the message embeds the stored bill code.
            return new BillHandleResult()
            {
                BillNumberid = dto.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", dto.BillCode)
            };
        }


        #region 保存

        /// <summary>
        /// 保存之前的数据准备
        /// </summary>
        /// <param name="dto"></param>
        protected override void PrepareData(SelfMadeMaterialBackBillIndexDto dto)
        {
            //表头未设置时，取明细第一行的信息
            if (dto.KInID <= 0 && dto.Details != null && dto.Details.Any())
            {
                // A header KInID of zero or less is taken from the first detail row's KID, e.g.
                // header 0 and first row KID 7 gives 7; a positive header value is kept.
                var firstdetail = dto.Details.FirstOrDefault();
                dto.KInID = firstdetail.KID;
                dto.KInFullName = firstdetail.KFullName;
            }

            // The warehouse is defaulted on its own, so a header can keep its own KInID but take
            // WOutID from the first row.
            if (dto.WOutID <= 0 && dto.Details != null && dto.Details.Any())
            {
                var firstdetail = dto.Details.FirstOrDefault();
                dto.WOutID = firstdetail.WID;
                dto.WOutFullName = firstdetail.WFullName;
            }

            // Whatever AutoCreateComment returns replaces the comment, including an empty string
            // when nothing applies.
            dto.Comment = AutoCreateComment(dto);

            //制单人
            DealChecke(dto);
            //处理数量、金额
            DealQtyAndMoney(dto);
        }

        /// <summary>
        /// 审核验证
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected override BillHandleResult AuditValidation(SelfMadeMaterialBackBillIndexDto input, DomainEntityContext<Bill_SelfMadeMaterialBackIndex_Entity> doMainContext)
        {
            // Starts as OriginalDraft but is always overwritten by the status the auditing
            // provider reads from the database.
            IfAuditStatus status = IfAuditStatus.OriginalDraft;
            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            var queryBillStatusDto = new QueryBillStatusDto() { BillnumberID = input.BillNumberID, BillType = input.BillType };
            status = billAuditingProvider.QueryBillStatus(doMainContext.dbContext, queryBillStatusDto);
            // The stored IfAudit follows the queried status, except WaitAudit and AuditedPass,
            // which are written back as OriginalDraft.
            input.IfAudit = (int)status;
            if (status == IfAuditStatus.WaitAudit || status == IfAuditStatus.AuditedPass) { input.IfAudit = (int)IfAuditStatus.OriginalDraft; }
            // Copied to the entity so the entity and the input carry the same IfAudit.
            doMainContext.Entity.IfAudit = input.IfAudit;
            //进入审核中判断
            if (status == IfAuditStatus.Auditing || status == IfAuditStatus.WaitAudit)
            {
                // Auditing or WaitAudit blocks the operation. A WaitAudit bill therefore has
                // IfAudit reset above and is still rejected here, while an AuditedPass bill is
                // reset to OriginalDraft and allowed.
                return
                    new BillHandleResult()
                    {
                        BillNumberid = input.BillNumberID,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", input.BillCode)
                    };
            }
            // Any other status passes with an OK result.
            return new BillHandleResult() { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
        }

        /// <summary>
        /// 提交审核
        /// </summary>
        /// <param name="input"></param>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        protected override BillHandleResult SubmitAudit(SelfMadeMaterialBackBillIndexDto input, DomainEntityContext<Bill_SelfMadeMaterialBackIndex_Entity> doMainContext)
        {
            // Resolved on each call from the container rather than injected.
            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            //提交审核
            if (input.IfAudit != 1)
            {
                // The mapping is built on each submission. MaterialTotalQty is the sum of the
                // entity's detail Qty values, e.g. rows of 2 and 3.5 give 5.5.
                MapperConfiguration mapConfig = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<Bill_SelfMadeMaterialBackIndex_Entity, AuditingReasonParams>()
                    .ForMember(a => a.MaterialTotalQty, cfg => cfg.MapFrom(src => src.Details.Sum(c => c.Qty)));
                    configExpression.CreateMap<Bill_SelfMadeMaterialBackBill_Entity, AuditingReasonDetailsParams>();
                });

                var auditinfo = mapConfig.CreateMapper().Map<AuditingReasonParams>(doMainContext.Entity);
                var spitems = new List<AuditingReasonDetailsParams>();
                // Product rows become the audit Details and material rows become SourceDetails;
                // only FullName and __RowIndex are carried for each row.
                foreach (var item in input.Products)
                {
                    var meitem = new AuditingReasonDetailsParams();
                    meitem.Fullname = item.FullName;
                    meitem.__RowIndex = item.__RowIndex;
                    spitems.Add(meitem);
                }

                var meitems = new List<AuditingReasonDetailsParams>();

                foreach (var item in input.Details)
                {
                    var meitem = new AuditingReasonDetailsParams();
                    meitem.Fullname = item.FullName;
                    meitem.__RowIndex = item.__RowIndex;
                    meitems.Add(meitem);
                }
                auditinfo.Details = spitems;
                auditinfo.SourceDetails = meitems;

                // Custom header and detail columns are passed so that audit conditions can test
                // them.
                auditinfo.UserDefineIndex = doMainContext.Entity.UserDefineIndex;
                auditinfo.UserDefineDetail = doMainContext.Entity.UserDefineDetail;

                // Asks the auditing provider whether this bill must enter audit.
                var verfiyinfo = billAuditingProvider.Verify(auditinfo);//审核前验证

                // An Error result aborts the save by throwing, with the provider's message in the
                // carried result.
                if (verfiyinfo.Result(AuditingResult.Error))
                {
                    throw new BillHandleResultException(new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        Message = verfiyinfo.Msg,
                        Type = MsgType.WithError
                    });
                }

                // When the bill meets no audit condition, the context is committed here and a
                // save-success result is returned with the provider message as MetaData; the audit
                // status is left unchanged.
                if (verfiyinfo.Result(AuditingResult.NotMatchConditions))
                {
                    doMainContext.dbContext.Commit();

                    return new BillHandleResult()
                    {
                        BillNumberid = doMainContext.Entity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithOk,
                        MetaData = verfiyinfo.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", doMainContext.Entity.BillCode),
                    };
                }
                else
                {
                    //变为待审核
                    var billAuditUpdateDto = new BillAuditUpdateDto();
                    // In any other case the stored status is moved to WaitAudit by bill number and
                    // type.
                    billAuditUpdateDto.BillnumberID = doMainContext.Entity.BillNumberID;
                    billAuditUpdateDto.BillType = (BillType)doMainContext.Entity.BillType;
                    billAuditUpdateDto.UpdateStatus = IfAuditStatus.WaitAudit;//待审核
                    billAuditingProvider.UpdateBillIfAudit(doMainContext.dbContext, billAuditUpdateDto);
                }
            }
            // Reached when IfAudit is 1 or after the move to WaitAudit.
            return new BillHandleResult() { BillNumberid = input.BillNumberID, Type = MsgType.WithOk };
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="input"></param>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        protected override BillHandleResult SaveCore(SelfMadeMaterialBackBillIndexDto input,
            DomainEntityContext<Bill_SelfMadeMaterialBackIndex_Entity> doMainContext)
        {
            var db = doMainContext.dbContext;

            // Any result that is not both Success and WithOk is returned as is, so nothing below
            // is written for a failed save.
            var handleresult = domainService.Save(doMainContext);
            if (!(handleresult.State == BillHandleState.Success && handleresult.Type == MsgType.WithOk))
            {
                return handleresult;
            }

            // Uses the bill number from the save result, because a new bill only gets its number
            // from the domain save.
            billAppUtils.BillUserDefineManager.CustomColumnsSave(handleresult.BillNumberid, doMainContext.Entity.BillType,
                doMainContext.Entity.UserDefineIndex, doMainContext.Entity.UserDefineDetail, db);

            var annexentity = new SaveAnnexEntity();
            annexentity.BillType = input.BillType.ToInt();
            annexentity.BillNumberID = handleresult.BillNumberid;
            annexentity.Annexids = input.FileIDList;
            // Links the uploaded file ids in FileIDList to the saved bill.
            billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(db, annexentity));

            //存储单据编码相关信息
            if (Array.IndexOf(new int[2] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
            {
                // Reached only when userConfig.BillCodeCreateTime is 0 or 2; the seed stores the
                // code, date, type and new bill number.
                var saveseeddto = new SaveSeedEntity(db);
                saveseeddto.BillCode = input.BillCode;
                saveseeddto.BillDate = input.BillDate;
                saveseeddto.BillNumberID = handleresult.BillNumberid;
                saveseeddto.BillType = input.BillType;
                billAppUtils.BillCodeManager.SaveSeed(saveseeddto);
            }
            return handleresult;
        }

        /// <summary>
        /// 事物实现前
        /// </summary>
        /// <param name="input"></param>
        protected override void TransactionBefore(SelfMadeMaterialBackBillIndexDto input, Bill_SelfMadeMaterialBackIndex_Entity entity)
        {
            //已保存的单据
            if (input.BillNumberID > 0)
            {
                // Only bills already saved, with a positive number, are checked. The audit-state
                // check uses its own connection from dbFactory, separate from the save context.
                var queryEntity = entity.MapTo<BillIndexEntity>();
                using (var conn = dbFactory.Create())
                {
                    indexPassValidator.Pass_CheckAuditState(conn, queryEntity);
                }
            }
        }

        #endregion

        #region 内部私有方法

        /// <summary>
        /// 转换为实体
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        protected override Bill_SelfMadeMaterialBackIndex_Entity ToEntity(SelfMadeMaterialBackBillIndexDto dto)
        {
            // Detail and product rows get ShowOrder from __RowIndex cast to int, so the saved
            // order follows the client's row order.
            return dto.MapTo<Bill_SelfMadeMaterialBackIndex_Entity>(cfg =>
            {
                cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                cfg.CreateMap<SelfMadeMaterialBackBillDetailDto, Bill_SelfMadeMaterialBackBill_Entity>().ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => (int)src.__RowIndex));
                cfg.CreateMap<SelfMadeMaterialBackBill_Product_SaveDto, Bill_SelfMadeMaterialBackBill_Product_Entity>().ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => (int)src.__RowIndex));
                cfg.CreateMap<SelfMadeMaterialBillProductMaterialQtyDto, Bill_SelfMadeProductMaterialBackQty_Entity>();
            });
        }


        /// <summary>
        /// 主备注自动生成
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private string AutoCreateComment(SelfMadeMaterialBackBillIndexDto dto)
        {
            // Priority: a non-empty user comment is kept; otherwise the task-bill text is used if
            // any product carries a task code; otherwise the return text is used if
            // AutoCreateresume is on; otherwise the result is empty.
            string comment = dto.Comment;
            var products = dto.Products ?? new List<SelfMadeMaterialBackBill_Product_SaveDto>();
            var details = dto.Details ?? new List<SelfMadeMaterialBackBillDetailDto>();
            string detailfirstfullname = "";
            string firstdepfullname = "";
            string taskBillCode = "";
            // Takes the task code of the product row with the lowest __RowIndex among rows that
            // have one, e.g. rows 3 and 1 with codes give row 1's code.
            var firstproduct = products.Where(item => !string.IsNullOrEmpty(item.TaskBillCode)).OrderBy(m => m.__RowIndex).FirstOrDefault();
            if (firstproduct != null)
            {
                taskBillCode = firstproduct.TaskBillCode;
            }
            if (details.Count > 0)
            {
                // The return text names the first detail's WFullName and FullName, not the header
                // warehouse.
                detailfirstfullname = details[0].FullName;
                firstdepfullname = details[0].WFullName;
            }
            if (string.IsNullOrEmpty(comment) && taskBillCode != "")
            {
                // Produced even when AutoCreateresume is off, because it is tested before the
                // configuration flag.
                return string.Format("【{0}】职员由【{1}】等生产任务单生成", dto.EFullName, taskBillCode);
            }
            if (string.IsNullOrEmpty(comment) && userConfig.AutoCreateresume)
            {
                return string.Format("从【{0}】退回【{1}】等：{2}", firstdepfullname, detailfirstfullname, dto.EFullName);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }

        /// <summary>
        /// Only new bills, with a bill number of zero or less, get MakerName filled, through the
        /// ref argument of FetchCheckeId using Maker.
        /// </summary>
        private void DealChecke(SelfMadeMaterialBackBillIndexDto input)
        {
            if (input.BillNumberID <= 0)
            {
                var checkname = string.Empty;
                billAppUtils.FetchCheckeId(input.Maker, ref checkname);
                input.MakerName = checkname;
            }
        }
        /// <summary>
        /// 处理数量及金额
        /// </summary>
        /// <param name="input"></param>
        private void DealQtyAndMoney(SelfMadeMaterialBackBillIndexDto input)
        {
            // Totals are reset first, so repeated calls don't add up.
            input.TotalQty = 0.0M;
            input.TotalMoney = 0.0M;
            foreach (var detail in input.Details)
            {
                // Each row's Qty is rounded by ToQty before it is summed, so TotalQty matches the
                // stored rows; CostTotal is summed without rounding.
                detail.Qty = Convert.ToDecimal(detail.Qty).ToQty();//数量取位
                input.TotalQty += Convert.ToDecimal(detail.Qty);
                input.TotalMoney += Convert.ToDecimal(detail.CostTotal);
            }
        }
        #endregion

        #region 自产处理

        //自产退料流水（主）
        private void Post_Serial_SelfMadeMaterial(IDbContext db, PassBillIndexEntity entity, Bill_SelfMadeMaterialBackIndex_Entity indexEntity)
        {
            // Builds the serial entry from the stored header, with the posting user and time taken
            // from the request.
            var postEntity = new SelfMadeSerialPostEntity();
            postEntity.BillDate = indexEntity.BillDate;
            postEntity.BillNumberID = indexEntity.BillNumberID;
            postEntity.BillType = indexEntity.BillType;
            postEntity.DetailsTableName = "Bill_SelfMadeMaterialBackBill";
            postEntity.KID = indexEntity.KInID;
            postEntity.Poster = entity.Poster;
            postEntity.PostTime = entity.PostTime;
            postEntity.SID = indexEntity.SID;
            postEntity.WID = indexEntity.WOutID;

            selfMadelPass.Post_Serial_SelfMadeMaterial(db, postEntity);
        }

        /// <summary>
        /// 过账前自产相关检查
        /// </summary>
        private void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity)
        {
            // Forwards to the domain service; PassCore calls it before any posting write.
            domainService.Post_Before_CheckSelfMade(db, entity);
        }

        #endregion


        #region 负责继承类确实需要重写的方法

        /// <summary>
        /// 草稿表的列表（集合）
        /// </summary>
        /// <returns></returns>
        protected override IList<string> BillDraftTable()
        {

            // The same header, detail and product table names that PassCore passes to the draft
            // update.
            return new List<string>()
            {
                  "Bill_SelfMadeIndex",
                  "Bill_SelfMadeMaterialBackBill_Product",
                  "Bill_SelfMadeMaterialBackBill",
            };
        }

        /// <summary>
        /// 过账实现后
        /// </summary>
        /// <param name="db"></param>
        /// <param name="input"></param>
        protected override void PassCore_After(IDbContext db, PassBillIndexEntity input)
        {
            // The base step runs first; the write-back of task-bill issued quantities follows it
            // on the same db.
            base.PassCore_After(db, input);

            //回写任务单已领料数量
            domainService.Post_Write_TaskMaterialQtyBillDataHandle(db, input);
        }

        /// <summary>
        ///  复制数据生成单据自定义列
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        protected override void BatchGenerateCopyUserDefine(IDbContext dbContext, Bill_SelfMadeMaterialBackIndex_Entity input)
        {
            // Copies custom columns from the source production task bills. The single From fields
            // come from the first detail row, while the list fields hold every detail row's and
            // every product row's task references.
            var billCommonAppService = new CommonDomainService();
            var billUdf = new AutoGenBillUserDefineDto()
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType.ToBillType(),
                FromBillnumberID = input.Details.FirstOrDefault().TaskBillNumberID,
                FromBillType = input.Details.FirstOrDefault().TaskBillType.ToBillType(),
                FromBillnumberIDs = input.Details.Select(m => m.TaskBillNumberID).ToList(),
                FromBillTypes = input.Details.Select(m => m.TaskBillType).ToList(),
                FromBillIDs = input.Details.Select(m => m.TaskBillID).ToList(),
                FromBillnumberIDs2 = input.Products.Select(m => m.TaskBillNumberID).ToList(),
                FromBillTypes2 = input.Products.Select(m => m.TaskBillType).ToList(),
                FromBillIDs2 = input.Products.Select(m => (long)m.TaskBillID).ToList()
            };
            //要复制生产任务单的单据自定义列
            billCommonAppService.BatchGenerateCopyUserDefine(dbContext, billUdf, true);
        }

        /// <summary>
        /// 记录单据操作日志
        /// </summary>
        /// <param name="input"></param>
        protected override void RecordBillOperationLog(Bill_SelfMadeMaterialBackIndex_Entity input, int eid, BillOperationType type)
        {
            // Builds the log record: "eid" is the bill's EID and "operateeid" is the eid argument,
            // so bill owner and operator are kept apart.
            var billCommonAppService = new CommonDomainService();
            var dynamicParam = new HashObject
            {
                { "billnumberid", input.BillNumberID },
                { "billtype", input.BillType },
                { "billcode", input.BillCode },
                { "billdate", input.BillDate },
                { "eid", input.EID },
                { "did", input.DID },
                { "operationtype", type },
                { "operateeid", eid },
                { "draft", input.Draft },
                { "ip", billCommonAppService.GetIP() }
            };
            // The IP is taken from the same service instance that writes the log.
            billCommonAppService.RecordBillOperationLog(dynamicParam);
        }

        #endregion
    }
}
