/*
 * Creates and saves self-made production task orders, and on save brings the procedure rows of
 * every dispatch order already linked to the task in line with it. NewBill returns a blank order
 * with the maker, today's date, the default S record and a generated bill code filled in. Save
 * stamps and checks the input, maps it to an entity and then runs validation, domain save, custom
 * columns, attachments, the optional code seed, the post-save check and the dispatch sync on one
 * database context. It commits only after all of these succeed, and any exception rolls the whole
 * transaction back before it is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeTask;
using TelriDor.Web.Models;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Logger.BillOperationLog;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    /// <summary>
    /// 自制任务单AppService：单据的保存、加载、删除服务实现
    /// 该服务涉及2个单据：a.自制派工单     b.自制生产任务单
    /// </summary>
    [IocServiceNamed("SELFMADE_TASKBILL_VCHTYPE")]//注意指定ioc服务命名
    public partial class SelfMadeTaskAppService : BillBaseAppProvider, ISelfMadeTaskAppService //注意实现正确的单据服务接口
    {
        #region 依赖注入服务
        /// <summary>
        /// 领域服务
        /// </summary>
        protected readonly ISelfMadeTaskDoMainService domainService;

        /// <summary>
        /// 派工领域服务
        /// </summary>
        protected readonly ISelfMadeDispatchDomainService dispatchDomainService;

        private ISelfMadeDispatchAppService selfMadeDispatchAppService;

        private ISelfMadeTicketAppService selfMadeTicketAppService;

        private ISelfMadePQSendBillAppService selfMadePQSendBillAppService;

        private ISelfMadeMaterialAppService selfMadeMaterialAppService;

        private ISelfMadeMaterialBackAppService selfMadeMaterialBackAppService;

        /// <summary>
        /// 数据库工厂实例
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 单据业务服务工具辅助类
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// 狗狗服务
        /// </summary>
        protected IDogsAppService dogService;

        /// <summary>
        /// 公共服务
        /// </summary>
        protected IPublicAppService appService;
        #endregion

        #region 构造函数
        /// <summary>
        /// The database factory is taken from the base configuration, and the public service is
        /// resolved from the container instead of being injected. The helper utilities are built
        /// from that factory, so every query they run goes through the same configured database.
        /// </summary>
        public SelfMadeTaskAppService(IBillAppConfiguration configuration, ILogger log, IDbContextFactory factory, ITelriDorSession session, ICacheDefineManager defineManager, ISelfMadeTaskDoMainService domainService, ISelfMadeDispatchDomainService dispatchDomainService, ISelfMadeDispatchAppService selfMadeDispatchAppService, ISelfMadeTicketAppService selfMadeTicketAppService, ISelfMadePQSendBillAppService selfMadePQSendBillAppService, ISelfMadeMaterialAppService selfMadeMaterialAppService, ISelfMadeMaterialBackAppService selfMadeMaterialBackAppService) : base(configuration)
        {
            this.dbFactory = base.Configuration.DBFactory;
            this.domainService = domainService;
            this.dispatchDomainService = dispatchDomainService;
            this.billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, this.session);
            this.appService = IocManager.Resolve<IPublicAppService>();

            this.selfMadeDispatchAppService = selfMadeDispatchAppService;
            this.selfMadeTicketAppService = selfMadeTicketAppService;
            this.selfMadePQSendBillAppService = selfMadePQSendBillAppService;
            this.selfMadeMaterialAppService = selfMadeMaterialAppService;
            this.selfMadeMaterialBackAppService = selfMadeMaterialBackAppService;
        }
        #endregion

        #region 接口方法的实现
        public SelfMadeTaskOrderIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {
            SelfMadeTaskOrderIndex_LoadBillDto retObj = new SelfMadeTaskOrderIndex_LoadBillDto();
            // The maker, maker name and bill date come from the current session and clock, so a
            // new order always starts as the logged-in user's bill dated today.
            retObj.Maker = session.UserId;
            retObj.MakerName = session.UserName();
            retObj.BillDate = DateTime.Now.FormatCN();

            // The default S record is fetched once and its ID also feeds the bill code request
            // below, so the generated code and the order agree on it.
            StypeEntity sType = billAppUtils.GetDefaultStype();

            retObj.SID = sType.SID;
            retObj.SFullName = sType.SFullname;
            GetBillCodeEntity getBillCodeEntity = new GetBillCodeEntity();
            getBillCodeEntity.BillType = obj.BillType;
            getBillCodeEntity.BillNumberID = obj.BillNumberID;
            getBillCodeEntity.BillDate = retObj.BillDate;
            getBillCodeEntity.SID = retObj.SID;
            getBillCodeEntity.WFullName = retObj.WFullName;

            // When the user setting forbids editing the employee and the user is not an admin, the
            // code is generated with the current user and their department. Any code pattern that
            // uses those fields then reflects the real maker.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                getBillCodeEntity.EFullName = SessionManager.UserName;
                getBillCodeEntity.DFullName = UserInfoSetting.DepartmentName;
            }
            getBillCodeEntity.MakerName = SessionManager.UserName;
            retObj.BillCode = billAppUtils.BillCodeManager.GetBillCode(getBillCodeEntity);
            retObj.GridType = this.userConfig.Gridtype;
            return retObj;
        }
        public BillResultOutput Save(SelfMadeTaskOrderIndex_SaveDto input)
        {
            // Only an order with a positive BillNumberID gets the current user recorded as
            // reviser; a new order keeps the reviser field as it came in.
            if (input.BillNumberID > 0)
                input.Reviser = session.UserId;
            input.Comment = this.AutoCreateComment(input);

            // The checks and detail processing run on the DTO before mapping, so anything they
            // change on the input is carried into the entity.
            DealChecke(input);

            DetailsTask(input);

            // Each grid row's __RowIndex is mapped to ShowOrder for detail, product and procedure
            // rows, so the saved order keeps the on-screen row order.
            var entity = input.MapTo<Bill_SelfMadeTaskOrderIndex_Entity>(cfg =>
            {
                cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                cfg.CreateMap<SelfMadeTaskBillDetail_SaveDto, Bill_SelfMadeTaskBill_Entity>()
                    .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                cfg.CreateMap<SelfMadeTaskBill_Product_SaveDto, Bill_SelfMadeTaskBill_Product_Entity>()
    .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                cfg.CreateMap<SelfMadeTaskBillProcedure_SaveDto, Bill_SelfMadeTaskBill_ProcedureFlow_Entity>()
    .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            });

            using (var db = dbFactory.Create())
            {
                db.BeginTransaction();
                try
                {
                    // The validator gets the open transaction's context, so its checks read the
                    // same uncommitted state that the save writes to.
                    var validator = new SelfMadeTaskSaveValidator(db, input);
                    validator.Execute();
                    var entityCtx = new DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity>(db) { Entity = entity };
                    var handleResult = this.domainService.Save(entityCtx);

                    // Custom columns, attachments and the code seed are keyed by
                    // handleResult.BillNumberid, the ID returned by the domain save, rather than
                    // by the input's ID.
                    this.billAppUtils.BillUserDefineManager.CustomColumnsSave(handleResult.BillNumberid, entity.BillType, entity.UserDefineIndex, entity.UserDefineDetail, db);

                    var attachCtx = new DomainEntityContext<SaveAnnexEntity>(db, new SaveAnnexEntity()
                    {
                        BillType = input.BillType.ToInt(),
                        BillNumberID = handleResult.BillNumberid,
                        Annexids = input.FileIDList,
                    }, 0);
                    this.billAppUtils.AttachFiles.SaveAnnex(attachCtx);

                    // The bill code seed is stored only when the code-creation-time setting is 0
                    // or 2; for any other value no seed is written.
                    if (Array.IndexOf(new int[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
                    {
                        var seedCtx = new SaveSeedEntity(db);
                        seedCtx.BillCode = input.BillCode;
                        seedCtx.BillDate = input.BillDate;
                        seedCtx.BillNumberID = handleResult.BillNumberid;
                        seedCtx.BillType = input.BillType;
                        this.billAppUtils.BillCodeManager.SaveSeed(seedCtx);
                    }

                    var indexEntity = new BillIndexEntity();
                    indexEntity.BillNumberID = handleResult.BillNumberid;
                    indexEntity.BillType = entity.BillType;
                    // The post-save check runs after every row is written, so it can inspect the
                    // stored bill inside the still-open transaction.
                    this.domainService.SaveAfterValidator(indexEntity, db);

                    // Dispatch sync runs before the commit, so a failure while rewriting any
                    // linked dispatch order also rolls back the task order itself.
                    this.GenerateSelfMadeDispatchBill(entity, db);

                    db.Commit();

                    // This null check comes after handleResult has already been used above; a
                    // failed save is expected to surface as a thrown exception instead.
                    if (handleResult != null)
                        return new BillResultOutput(handleResult);
                    Logger.Error("单据保存失败，handleResult IS NULL ");
                    return BillResultOutput.Failed("单据保存失败！");
                }
                catch (BillHandleResultException ex)
                {
                    db.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    throw ex;
                }
            }
        }
        #endregion

        #region
        /// <summary>
        /// For each dispatch order created from this task, the method drops the procedure rows that
        /// came from this task and rebuilds them from the task's current procedures. It then copies
        /// the matching outgoing custom field rows and saves each order on the caller's
        /// transaction.
        /// </summary>
        private void GenerateSelfMadeDispatchBill(Bill_SelfMadeTaskOrderIndex_Entity entity, IDbContext db)
        {
            var dispatchBillNumberidList = dispatchDomainService.GetDispatchBillByTask(entity.BillNumberID, entity.BillType, db);
            // Passing db.Transaction runs the stored procedure inside the open transaction, so it
            // returns the procedure rows this save has just written but not yet committed.
            var procedures = db.Query<SelfMadeTaskBill_ProcedureFlow_LoadBillDto>("[Web_SelfMadeTaskProcedureFlowQuery]", new { RelativeBillNumberID = entity.BillNumberID, RelativeBillType = entity.BillType }, transaction: db.Transaction, buffered: true, commandType: CommandType.StoredProcedure).ToList();

            var dispatchEnt = new Bill_SelfMadeDispatchIndex_Entity();
            // When no dispatch order references this task, nothing is rewritten and the method
            // returns without changes.
            if (dispatchBillNumberidList.Count() != 0)
            {
                #region 如果已生成派工单，就按任务单同步派工单工序
                foreach (var billNumberid in dispatchBillNumberidList)
                {
                    // Each dispatch order is loaded through the dispatch load provider registered
                    // under its bill type name, then mapped to an entity so the domain service can
                    // save it.
                    var dispatchLoadBill = IocManager.Resolve<ILoadBillAppProvider<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>>(BillType.SELFMADE_DISPATCHBILL_VCHTYPE.ToString());
                    var loadObj = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
                    {
                        BillNumberID = billNumberid,
                        BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE
                    }, BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
                    dispatchEnt = dispatchLoadBill.LoadBill(loadObj.QueryParams).MapTo<Bill_SelfMadeDispatchIndex_Entity>(cfg =>
                    {
                        cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                        cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                        cfg.CreateMap<SelfMadeDispatchBillDetail_LoadBillDto, Bill_SelfMadeDispatchDetail_Entity>();
                        cfg.CreateMap<SelfMadeDispatchBillProcedureFlow_LoadBillDto, Bill_SelfMadeDispatchProcedureFlow_Entity>();
                    });
                    // A loaded TenantId of 0 is replaced with the session tenant; any non-zero
                    // value is kept.
                    dispatchEnt.TenantId = dispatchEnt.TenantId == 0 ? SessionManager.TenantId : dispatchEnt.TenantId;
                    var dispatchEntityCtx = new DomainEntityContext<Bill_SelfMadeDispatchIndex_Entity>(db);
                    var procedureFlows = new List<Bill_SelfMadeDispatchProcedureFlow_Entity>();
                    var i = 0;
                    // Both lookups use keys of the form "{billNumberID}_{billType}_{rowID}". The
                    // first indexes task procedures by their own IDs, the second indexes the
                    // order's existing flow rows by their From fields, and both are built before
                    // any row is changed.
                    var procedureFlowRelateDict = entity.Procedure.ToLookup(s => $"{s.BillNumberID}_{s.BillType}_{s.ID}");
                    var procedureFlowRelateDictForSelfMadeDispatch = dispatchEnt.ProcedureFlows.ToLookup(s => $"{s.FromBillNumberID}_{s.FromBillType}_{s.FromBillID}");

                    foreach (var row in dispatchEnt.ProcedureFlows)
                    {
                        // Rows that came from this task are left out here and rebuilt from the
                        // stored procedure result below. Because continue skips i++, only kept
                        // rows use up a ShowOrder value.
                        if (row.FromBillNumberID == entity.BillNumberID)
                        {
                            continue;
                        }
                        // A kept row that matches a task procedure by key takes that procedure's
                        // routing, timing, pay, worker and equipment values. Any other kept row is
                        // carried over unchanged apart from its ShowOrder.
                        var relateProduceRow = procedureFlowRelateDict[$"{row.FromBillNumberID}_{row.FromBillType}_{row.FromBillID}"];
                        if (relateProduceRow != null && relateProduceRow.Count() > 0)
                        {
                            var relateProduce = relateProduceRow.FirstOrDefault();
                            row.PID = relateProduce.PID;
                            row.ProcedureID = relateProduce.ProcedureID;
                            row.NextProcedureID = relateProduce.NextProcedureID;
                            row.ProcedureSource = relateProduce.ProcedureSource;
                            row.WorkGroupID = relateProduce.WorkGroupID;
                            row.WID = relateProduce.WID;
                            row.StartDate = relateProduce.StartDate;
                            row.EndDate = relateProduce.EndDate;
                            row.PricingType = relateProduce.PricingType;
                            row.Salary = relateProduce.Salary;
                            row.SalaryHor = relateProduce.SalaryHor;
                            row.AllowOverMove = relateProduce.AllowOverMove == 1;
                            row.EID = relateProduce.EID;
                            row.EquipmentID = relateProduce.EquipmentID;
                            row.Remarks = relateProduce.Remarks;
                            row.ShowOrder = i;
                            row.SID = 2;
                            procedureFlows.Add(row);
                        }
                        else
                        {
                            row.ShowOrder = i;
                            procedureFlows.Add(row);
                        }
                        i++;
                    }

                    var procedureFlowRelationShip = new Dictionary<int, Bill_SelfMadeDispatchProcedureFlow_Entity>();

                    // Numbering continues from i. If the order had 3 flow rows and 1 came from
                    // this task, the 2 kept rows get ShowOrder 0 and 1, and the rebuilt rows start
                    // at 2.
                    foreach (var procedure in procedures)
                    {
                        var newRow = new Bill_SelfMadeDispatchProcedureFlow_Entity();
                        // An existing flow row with the same source key is reused instead of a
                        // fresh one, so any fields not overwritten below carry over from the
                        // stored row.
                        var t = procedureFlowRelateDictForSelfMadeDispatch[$"{procedure.BillNumberID}_{procedure.BillType}_{procedure.ID}"];
                        if (t != null && t.Count() > 0)
                        {
                            newRow = t.FirstOrDefault();
                        }
                        // A procedure is added only if its product row exists on the task and that
                        // product row was carried into this dispatch order's details; any other
                        // procedure is left off this order.
                        var relativeProductRow = entity.Products.FirstOrDefault(s => s.RelativeProductRowID == procedure.RelativeProductRowID);
                        if (relativeProductRow != null)
                        {
                            var result = dispatchEnt.Details.FirstOrDefault(s => s.FromBillNumberID == relativeProductRow.BillNumberID && s.FromBilltype == relativeProductRow.BillType && s.FromBillID == relativeProductRow.ID);
                            if (result != null)
                            {
                                newRow.RelativeProductRowID = result.RelativeProductRowID;
                                // The quantity and product row link come from the dispatch detail,
                                // not the task, so each rebuilt row follows the quantity
                                // dispatched on this order.
                                newRow.Qty = result.Qty;
                                newRow.PID = procedure.PID;
                                newRow.ProcedureID = procedure.ProcedureID;
                                newRow.NextProcedureID = procedure.NextProcedureID;
                                newRow.ProcedureSource = procedure.ProcedureSource;
                                newRow.WorkGroupID = procedure.WorkGroupID;
                                newRow.WID = procedure.WID;
                                newRow.StartDate = procedure.StartDate;
                                newRow.EndDate = procedure.EndDate;
                                newRow.PricingType = procedure.PricingType;
                                newRow.Salary = procedure.Salary;
                                newRow.SalaryHor = procedure.SalaryHor;
                                newRow.AllowOverMove = procedure.AllowOverMove == 1;
                                newRow.EID = procedure.EID;
                                newRow.EquipmentID = procedure.EquipmentID;
                                newRow.Remarks = procedure.Remarks;
                                newRow.FromBillNumberID = (int)procedure.BillNumberID;
                                newRow.FromBillType = procedure.BillType;
                                newRow.FromBillID = procedure.ID;
                                newRow.ShowOrder = i;
                                newRow.SID = 2;

                                // The map is keyed by the procedure's task ShowOrder so custom
                                // field rows can be matched below. Two procedures with the same
                                // ShowOrder make Dictionary.Add throw, which rolls back the whole
                                // save.
                                procedureFlowRelationShip.Add(procedure.ShowOrder, newRow);

                                procedureFlows.Add(newRow);
                                i++;
                            }
                        }
                    }
                    dispatchEnt.ProcedureFlows = procedureFlows;

                    dispatchEnt.CurrentEID = SessionManager.EID;

                    var userDefineDetail = new List<UserDefineBillDetailEntity>();
                    // Only task custom field rows with InOrOut 2 whose __RowIndex equals a rebuilt
                    // procedure's task ShowOrder are carried over. They are re-marked InOrOut 1
                    // and pointed at the dispatch row's bill type, ShowOrder and ID.
                    foreach (var row in entity.UserDefineDetail)
                    {
                        if (row.InOrOut == 2 && procedureFlowRelationShip.ContainsKey(row.__RowIndex))
                        {
                            var flowRow = procedureFlowRelationShip[row.__RowIndex];
                            // A copy of the task order's custom field row is re-pointed, so the
                            // original stays intact for the next dispatch order.
                            var copyRow = row.MapTo<UserDefineBillDetailEntity>(cfg =>
                            {
                                cfg.CreateMap<UserDefineBillDetailEntity, UserDefineBillDetailEntity>();
                            });
                            copyRow.InOrOut = 1;
                            copyRow.BillType = (BillType)flowRow.BillType;
                            copyRow.__RowIndex = flowRow.ShowOrder;
                            copyRow.ID = flowRow.ID;
                            userDefineDetail.Add(copyRow);
                        }

                    }
                    // The order's custom detail rows are replaced wholesale, so custom rows on
                    // this dispatch order that have no match above are not kept in the list.
                    dispatchEnt.UserDefineDetail = userDefineDetail;

                    dispatchEntityCtx.Entity = dispatchEnt;
                    // Each dispatch order is saved, its custom columns written and an
                    // automatic-add operation log recorded before the next order is loaded, all on
                    // the caller's transaction.
                    dispatchDomainService.Save(dispatchEntityCtx);
                    this.billAppUtils.BillUserDefineManager.CustomColumnsSave(dispatchEnt.BillNumberID, dispatchEnt.BillType, dispatchEnt.UserDefineIndex, dispatchEnt.UserDefineDetail, db);
                    BillOperationLogHandler.RecordBillOperationLog(dispatchEnt.BillNumberID, (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE, "dbo.Bill_SelfMadeDispatchIndex", true, BillOperationType.DispatchAutoAdd);
                }
                #endregion
            }

        }
        #endregion
    }
}
