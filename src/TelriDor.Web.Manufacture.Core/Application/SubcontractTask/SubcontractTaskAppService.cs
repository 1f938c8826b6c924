/*
 * Handles subcontract processing task bills. It builds a blank bill, saves one inside a single
 * transaction, and loads bills either by id or from plan, order and task sources, binding
 * user-defined columns as it goes. It also imports a bill, checks whether follow-up bills may be
 * generated, and generates inspection send bills. Save prepares the DTO (comment, reviser, maker
 * name, row formatting) before mapping it to entities for the domain service, then stores custom
 * columns, attachments, the code seed and price track, and runs post-save validation before
 * commit. ImportBill marks the DTO as imported and calls Save. GeneratePQSendBill loads each
 * source bill through LoadBill, filters and groups product rows, splits the groups by CollectCount
 * and hands the resulting save DTOs to the inspection send service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galbenia.Dependency;
using Galbenia.AutoMappers;
using JalviTec.ORM;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractTask;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos.GenBill;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Config;
using TelriDor.Web.Languages;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask
{
    /// <summary>
    /// (应用层)委外加工任务单应用服务
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_TASKBILL_VCHTYPE")]
    public class SubcontractTaskAppService : BillBaseAppProvider, ISubcontractTaskAppService
    {
        #region Filed

        /// <summary>
        /// (领域层)委外加工任务单领域服务
        /// </summary>
        protected readonly ISubcontractTaskDoMainService domainService;
        /// <summary>
        /// 共用单据逻辑
        /// </summary>
        protected BillAppUtils billAppUtils;
        /// <summary>
        /// 加密服务
        /// </summary>
        protected IDogsAppService dogService;
        /// <summary>
        /// Factory behind every context this service opens; each public method creates and disposes
        /// its own context from it rather than sharing one.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }
        /// <summary>
        /// Assigned only by ImportBill, which stores the caller's context here.
        /// </summary>
        protected IDbContext IDbContext { get; set; } 

        /// <summary>
        /// Resolved from the IoC container in the constructor and used by
        /// MultGoodsStocksQTYAndVirtualStockQty to fetch stock quantities for product rows.
        /// </summary>
        protected IPublicAppService appService;
        /// <summary>
        /// Receives the save DTOs built by GeneratePQSendBill and performs the actual creation of
        /// the inspection send bills.
        /// </summary>
        private ISubcontractPQSendBillAppService subcontractPQSendBillAppService;
        #endregion

        #region 构造函数

        /// <summary>
        /// 委外加工任务单应用构造函数
        /// </summary>
        /// <param name="configuration">应用实体构造</param>
        /// <param name="domainService">(领域层)委外加工任务单领域服务</param>
        public SubcontractTaskAppService(
            IBillAppConfiguration configuration,
            ISubcontractTaskDoMainService domainService,
            Manufacture.Core.Application.SubcontractPQSend.ISubcontractPQSendBillAppService subcontractPQSendBillAppService)
            : base(configuration)
        {
            // dbFactory must be set before BillAppUtils is built on the next lines, because the
            // factory is passed into it.
            this.dbFactory = configuration.DBFactory;

            this.domainService = domainService;
            // Logger, defineManager and session come from the base provider; billAppUtils supplies
            // bill codes, default stype, custom columns and attachments to the rest of this class.
            this.billAppUtils = new BillAppUtils(Logger, defineManager,this.dbFactory,session);

            // Resolved from the container here rather than taken as a constructor parameter.
            this.appService = base.IocManager.Resolve<TelriDor.Web.BillPublicService.Common.IPublicAppService>();

            this.subcontractPQSendBillAppService = subcontractPQSendBillAppService;
        }
        #endregion

        #region 重写基类的方法、应用服务方法
        /// <summary>
        /// 新增委外加工任务单
        /// </summary>
        /// <param name="obj">请求条件</param>
        /// <returns>委外加工任务单</returns>
        public SubcontractTaskOrderIndex_LoadBillDto NewBill(TelriDor.Web.Core.Billings.LoadBillInputDto obj)
        {
            // Returns an unsaved default bill: the session user as maker, today's date, the
            // default stype, a freshly generated bill code and fixed currency and rate defaults.
            var result = new SubcontractTaskOrderIndex_LoadBillDto();
            result.Maker = session.UserId;
            result.MakerName = session.UserName();
            result.BillDate = System.DateTime.Now.FormatCN();
            // The default stype's SID feeds both the result and the code-generation request below.
            var st = billAppUtils.GetDefaultStype();
            result.SID = st.SID;
            result.SFullName = st.SFullname;

            // Request for a bill code built from the caller's bill type and number id plus the
            // date and SID chosen above.
            var getBillCode = new GetBillCodeEntity();
            getBillCode.BillType = obj.BillType;
            getBillCode.BillNumberID = obj.BillNumberID;
            getBillCode.BillDate = result.BillDate;
            getBillCode.SID = result.SID;

            // When users may not edit the employee and the current user is not an admin, the
            // employee and department names in the code request come from the session user;
            // otherwise they stay unset.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                getBillCode.EFullName = SessionManager.UserName;
                getBillCode.DFullName = UserInfoSetting.DepartmentName;
            }
            getBillCode.MakerName = SessionManager.UserName;
            // Only generates the code; the numbering seed is not stored here but later in Save
            // when BillCodeCreateTime is 0 or 2.
            result.BillCode = billAppUtils.BillCodeManager.GetBillCode(getBillCode);

            // Grid layout and tax rate are copied from the user configuration.
            result.GridType = userConfig.Gridtype;
            result.Tax = userConfig.AllTaxRate;
            // PrePriceNum, CID and Rate all start at 1 on a new bill.
            result.PrePriceNum = 1;
            result.CID = 1;
            result.Rate = 1;

            return result;
        }

        /// <summary>
        /// 保存委外加工任务单
        /// </summary>
        /// <param name="input">请求条件</param>
        /// <returns>保存结果</returns>
        public TelriDor.Web.Core.Billings.BillResultOutput Save(SubcontractTaskOrderIndex_SaveDto input)
        {
            // These four preparation steps must run before MapTo, because the entity is built from
            // the DTO's state at that moment; moving them after the mapping would save unformatted
            // rows and a stale comment.
            input.Comment = AutoCreateComment(input);
            DealReviser(input);
            DealChecke(input);
            DetailsTask(input);

            #region 处理AutoMapper之间的层级关系
            // Custom mapping takes ShowOrder of each detail row and product row from the client's
            // __RowIndex, so saved rows keep the order shown in the grid.
            var entity = input.MapTo<SubcontractTaskOrderIndex_SaveDto, Bill_SubcontractTaskOrderIndex_Entity>(cfg =>
            {
                cfg.CreateMap<SubcontractTaskBillDetail_SaveDto, Bill_SubcontractTaskBill_Entity>()
                    .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
                cfg.CreateMap<SubcontractTaskBill_Product_SaveDto, Bill_SubcontractTaskBill_Product_Entity>()
                    .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            });
            #endregion
            // One context and one transaction cover validation, the domain save, custom columns,
            // attachments, the code seed, price tracking and post-save validation; any exception
            // rolls back all of them and is rethrown.
            using (var dbContext = dbFactory.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    // Validation runs on the prepared DTO, not on the mapped entity, and inside
                    // the same transaction as the writes that follow.
                    var inputValidator = new SubcontractTaskSaveValidator(dbContext, input);
                    inputValidator.Execute();

                    var ioBox = new DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity>(dbContext);
                    ioBox.Entity = entity;
                    // handleResult.BillNumberid is the id every later step in this transaction
                    // keys on.
                    var handleResult = domainService.Save(ioBox);

                    // User-defined header and detail values are stored against the bill id
                    // returned by the domain save.
                    billAppUtils.BillUserDefineManager.CustomColumnsSave(handleResult.BillNumberid, (int)entity.BillType, entity.UserDefineIndex, entity.UserDefineDetail, dbContext);

                    //附件保存
                    var annexEntity = new SaveAnnexEntity
                    {
                        BillType = (int)input.BillType.ToInt(),
                        BillNumberID = handleResult.BillNumberid,
                        Annexids = input.FileIDList,
                    };
                    // Links the attachment ids in FileIDList to the saved bill within the same
                    // transaction.
                    billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(dbContext, annexEntity, 0));

                    //更新单据号生成种子信息
                    if (Array.IndexOf(new int[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
                    {
                        // Reached only when BillCodeCreateTime is 0 or 2; for example a value of 1
                        // makes Array.IndexOf return -1 and the seed is left unchanged.
                        var saveSeedParam = new SaveSeedEntity(dbContext);
                        saveSeedParam.BillCode = input.BillCode;
                        saveSeedParam.BillDate = input.BillDate;
                        saveSeedParam.BillNumberID = handleResult.BillNumberid;
                        saveSeedParam.BillType = input.BillType;
                        billAppUtils.BillCodeManager.SaveSeed(saveSeedParam);
                    }
                    // Price tracking runs after the bill rows exist, on the same ioBox used for
                    // the save.
                    domainService.SavePriceTrack(ioBox);

                    var param = new BillIndexEntity();
                    param.BillNumberID = handleResult.BillNumberid;
                    param.BillType = entity.BillType;
                    // Post-save validation runs before commit, so if it throws, the rollback below
                    // undoes the whole save.
                    domainService.SaveAfterValidator(param, dbContext);

                    dbContext.Commit();
                    if (handleResult != null)
                    {
                        // Success output wraps the domain result, including the bill id.
                        return new BillResultOutput(handleResult);
                    }
                    else
                    {
                        Logger.Error("单据保存失败，handleResult IS NULL ");
                        return BillResultOutput.Failed("单据保存失败！");
                    }
                }
                catch (BillHandleResultException ex)
                {
                    // Both catch blocks roll back and rethrow; ImportBill relies on
                    // BillHandleResultException reaching it with its HandleResult intact.
                    dbContext.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    dbContext.Rollback();
                    throw ex;
                }

            }

        }

        /// <summary>
        /// 保存委外加工任务单子表
        /// </summary>
        /// <param name="input">请求条件</param>
        private void DetailsTask(SubcontractTaskOrderIndex_SaveDto input)
        {

            // With no Products the method returns at once, so TotalQty is left as sent and Details
            // are not normalised either.
            if (input.Products == null) return;
            // TotalQty is summed from the raw product quantities before each row's Qty is passed
            // through ToQty, so it reflects the values as sent, not the formatted ones.
            decimal totalQty = 0;
            foreach (var item in input.Products)
            {
                totalQty = totalQty + item.Qty;
                //返显页面时，使用field表头的columnid关联subcontractTaskBill_SaveDto的值  】
                item.BillType = (int)input.BillType;
                // Each product row takes its bill type and SID from the header, overriding
                // anything the client sent.
                item.SID = input.SID;
                // Quantities go through ToQty, amounts through ToTotalFormatting and prices
                // through ToPriceFormatting, so the precision stored is whatever those helpers
                // apply.
                item.FloatQty = Convert.ToDecimal(item.FloatQty.ToQty());
                item.Qty = Convert.ToDecimal(item.Qty.ToQty());
                item.Total = item.Total.ToTotalFormatting();
                item.Price = item.Price.ToPriceFormatting();
                item.MPrice = item.MPrice.ToPriceFormatting();
                item.NMDiscountPrice = item.NMDiscountPrice.ToPriceFormatting();
                item.NDiscountPrice = item.NDiscountPrice.ToPriceFormatting();
                item.TaxTotal = item.TaxTotal.ToTotalFormatting();
                item.TaxPrice = item.TaxPrice.ToPriceFormatting();
                item.NTaxTotal = item.NTaxTotal.ToTotalFormatting();
                item.NTaxPrice = item.NTaxPrice.ToPriceFormatting();
                // TaskTime keeps four decimals with midpoints rounded away from zero, for example
                // 1.23455 becomes 1.2346.
                item.TaskTime = Math.Round(item.TaskTime, 4, MidpointRounding.AwayFromZero);
            }
            // TotalQty comes from Products only; Details quantities are not included.
            input.TotalQty = totalQty;
            // A null Details list is skipped here, after the products have already been processed.
            if (input.Details == null) return;
            foreach (var item in input.Details)
            {
                //返显页面时，使用field表头的columnid关联subcontractTaskBill_SaveDto的值  】
                item.BillType = (int)input.BillType;
                item.SID = input.SID;
                // Detail rows only get their quantities formatted; they carry no price or amount
                // fields to normalise.
                item.FloatQty = item.FloatQty.ToQty();
                item.Qty = item.Qty.ToQty();
                item.MQty = item.MQty.ToQty();

            }


        }
        /// <summary>
        /// 委外加工任务单修改人处理
        /// </summary>
        /// <param name="input">请求条件</param>
        private void DealReviser(SubcontractTaskOrderIndex_SaveDto input)
        {
            // A positive BillNumberID marks an existing bill being edited, so the session user and
            // current time are recorded as reviser and update time; new bills are left unchanged.
            if (input.BillNumberID > 0)
            {
                input.Reviser = session.UserId;
                input.LastUpdateTime = DateTime.Now;
            }
        }
        /// <summary>
        /// 委外加工任务单制单人处理
        /// </summary>
        /// <param name="input">请求条件</param>
        private void DealChecke(SubcontractTaskOrderIndex_SaveDto input)
        {
            // Applies only to new bills (BillNumberID 0 or less) and is the complement of
            // DealReviser; the maker name is looked up from the Maker id and replaces any name the
            // client sent.
            if (input.BillNumberID <= 0)
            {
                string empName = string.Empty;
                //根据制单人ID，得到制单人姓名
                billAppUtils.FetchCheckeId((long)input.Maker, ref empName);
                input.MakerName = empName;
            }
        }

        /// <summary>
        /// 计算委外加工任务单金额
        /// </summary>
        /// <param name="input">请求条件</param>
        private void CaculateMoney(SubcontractTaskOrderIndex_SaveDto input)
        {
            // Sums Qty over the Details rows into TotalQty.
            decimal totalQty = 0;
            foreach (var item in input.Details)
            {
                totalQty = totalQty + item.Qty;
            }
            input.TotalQty = totalQty;
        }

        /// <summary>
        /// 生产委外加工任务单描述内容
        /// </summary>
        /// <returns>描述</returns>
        private string AutoCreateComment(SubcontractTaskOrderIndex_SaveDto dto)
        {
            // A non-empty comment is kept as it is. An empty comment becomes generated text only
            // when AutoCreateresume is on and the bill is not being imported; otherwise the result
            // is empty. For example, products [A, B] with EFullName X and no comment give
            // 进行【A】商品加工任务：X.
            string comment = dto.Comment;
            // Null Products counts as an empty list, so ptypes stays empty and the generated text
            // has nothing between the brackets.
            List<SubcontractTaskBill_Product_SaveDto> plist = dto.Products ?? new List<SubcontractTaskBill_Product_SaveDto>();
            string ptypes = "";
            if (plist.Count > 0)
            {
                ptypes = plist[0].FullName;
            }
            if (string.IsNullOrEmpty(comment) && userConfig.AutoCreateresume && dto.ImportType != (int)ImportTypeEnum.BillImport)
            {
                return string.Format("进行【{0}】商品加工任务：{1}", ptypes, dto.EFullName);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }
        #endregion
        #region LoadBill
        /// <summary>
        /// Builds a task bill from a plan bill through the domain service, then binds header and
        /// product user-defined columns using the plan bill type, so the values come from the
        /// source plan rows.
        /// </summary>
        public SubcontractTaskOrderIndex_LoadBillDto LoadPlanBill(long billNumberID, string DetailID, int IfGetLastMatr)
        {
            SubcontractTaskOrderIndex_LoadBillDto result = new SubcontractTaskOrderIndex_LoadBillDto();
            using (var dbContext = dbFactory.Create())
            {
                // The domain load is committed straight away; the user-defined binding that
                // follows runs through its own provider outside that transaction's work.
                dbContext.BeginTransaction();
                try
                {
                    DomainEntityContext<Bill_SubcontractOrderIndex_Entity> ioBox = new DomainEntityContext<Bill_SubcontractOrderIndex_Entity>(dbContext);

                    result = domainService.LoadPlanBill(ioBox, billNumberID, DetailID, IfGetLastMatr);
                    dbContext.Commit();

                    #region 业务单据自定义栏加载

                    QueryBillUserDefineDataProvider dataProvider = new QueryBillUserDefineDataProvider();
                    var query = new QueryBillSelectorIndexDto();
                    // BId, DealBId and KId are passed as 0 and the ids come from the source bill,
                    // so the header lookup covers the plan bill as a whole.
                    query.BId = 0;
                    query.BillNumberId = billNumberID;
                    query.BillType = BillType.SUBCONTRACT_PLAYBILL_VCHTYPE;
                    query.DealBId = 0;
                    query.DId = result.DID;
                    query.EId = result.EID;
                    query.KId = 0;
                    dataProvider.UserDefineIndexDataBind(query, result);
                    //子表
                    if (result.Products.Count > 0)
                    {
                        var detailQuery = new QueryBillUserDefineDetailsDto();
                        detailQuery.BillNumberId = billNumberID;
                        detailQuery.BillType = BillType.SUBCONTRACT_PLAYBILL_VCHTYPE;
                        // DetailID must be a comma-separated list of integers, for example "3,7"
                        // gives [3, 7]; an empty or non-numeric entry makes Convert.ToInt32 throw
                        // and sends control to the rollback path.
                        detailQuery.Ids = DetailID.Split(',').ToList().ConvertAll(x => Convert.ToInt32(x));
                        IList<BillUserDefineEntity> getDetails = dataProvider.GetDetailsData(detailQuery);
                        if (result.Products.Count > 0)
                        {
                            result.Products.ForEach(item =>
                            {
                                item.InOrOut = (int)UserDefineInOrOut.in_Detail;
                                // Each product row is paired with the user-defined detail entry
                                // whose Id, BillType and BillNumberId equal the row's FromBillID,
                                // FromBillType and FromBillNumberID, so the values follow the
                                // source row the product came from.
                                dataProvider.SetUserDefineDetailsDataBinder(getDetails, item, (int)UserDefineInOrOut.in_Detail, (userDefineItems, entity) =>
                                {
                                    return userDefineItems.Where(findItems => findItems.Id == entity.FromBillID
                                   && findItems.BillType == entity.FromBillType
                                   && findItems.BillNumberId == entity.FromBillNumberID
                                   && findItems.InOrOut == (int)UserDefineInOrOut.in_Detail).FirstOrDefault();
                                });
                            });
                        }
                    }
                    #endregion

                    return result;
                }
                catch (BillHandleResultException ex)
                {
                    dbContext.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    dbContext.Rollback();
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Loads a task bill from another task bill. Only header user-defined columns are bound and
        /// product rows get none, unlike the plan and order loaders, and the commit happens after
        /// binding.
        /// </summary>
        public SubcontractTaskOrderIndex_LoadBillDto LoadTaskBill(long billNumberID, string DetailID, bool IfGetLastMatr)
        {
            using (var dbContext = dbFactory.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    // Untyped context, unlike the plan and order loaders, which pass a typed one.
                    var ioBox = new DomainEntityContext(dbContext);

                    var result = domainService.LoadTaskBill(ioBox, billNumberID, DetailID, IfGetLastMatr);

                    #region 业务单据自定义栏加载
                    QueryBillUserDefineDataProvider dataProvider = new QueryBillUserDefineDataProvider();
                    var queryHandle = new QueryBillSelectorIndexDto();
                    queryHandle.BillNumberId = result.BillNumberID;
                    queryHandle.BillType = result.BillType;
                    queryHandle.DId = result.DID;
                    queryHandle.EId = result.EID;
                    queryHandle.DealBId = result.DealBID;
                    // Header columns are bound only when the loaded bill has a real id; a result
                    // with id 0 is returned without them.
                    if (queryHandle.BillNumberId > 0)
                    {
                        dataProvider.UserDefineIndexDataBind(queryHandle, result);
                    }

                    #endregion

                    dbContext.Commit();

                    return result;
                }
                catch (BillHandleResultException ex)
                {
                    dbContext.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    dbContext.Rollback();
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Same flow as LoadPlanBill, but it loads through the domain service's order loader and
        /// uses the numeric bill type 300 for both user-defined queries.
        /// </summary>
        public SubcontractTaskOrderIndex_LoadBillDto LoadOrderBill(long billNumberID, string DetailID, int IfGetLastMatr)
        {
            SubcontractTaskOrderIndex_LoadBillDto result = new SubcontractTaskOrderIndex_LoadBillDto();
            using (var dbContext = dbFactory.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    DomainEntityContext<Bill_SubcontractOrderIndex_Entity> ioBox = new DomainEntityContext<Bill_SubcontractOrderIndex_Entity>(dbContext);

                    result = domainService.LoadOrderBill(ioBox, billNumberID, DetailID, IfGetLastMatr);
                    dbContext.Commit();

                    #region 业务单据自定义栏加载

                    QueryBillUserDefineDataProvider dataProvider = new QueryBillUserDefineDataProvider();
                    var query = new QueryBillSelectorIndexDto();
                    query.BId = 0;
                    query.BillNumberId = billNumberID;
                    query.BillType = (BillType)300;
                    query.DealBId = 0;
                    query.DId = result.DID;
                    query.EId = result.EID;
                    query.KId = 0;
                    dataProvider.UserDefineIndexDataBind(query, result);
                    //子表
                    if (result.Products.Count > 0)
                    {
                        var detailQuery = new QueryBillUserDefineDetailsDto();
                        detailQuery.BillNumberId = billNumberID;
                        detailQuery.BillType = (BillType)300;
                        // Same parsing rule as in the plan loader: DetailID must be
                        // comma-separated integers or the conversion throws.
                        detailQuery.Ids = DetailID.Split(',').ToList().ConvertAll(x => Convert.ToInt32(x));
                        IList<BillUserDefineEntity> getDetails = dataProvider.GetDetailsData(detailQuery);
                        if (result.Products.Count > 0)
                        {
                            result.Products.ForEach(item =>
                            {
                                item.InOrOut = (int)UserDefineInOrOut.in_Detail;
                                // Same matching as the plan loader: the values are taken from the
                                // user-defined entry of each product's source row.
                                dataProvider.SetUserDefineDetailsDataBinder(getDetails, item, (int)UserDefineInOrOut.in_Detail, (userDefineItems, entity) =>
                                {
                                    return userDefineItems.Where(findItems => findItems.Id == entity.FromBillID
                                   && findItems.BillType == entity.FromBillType
                                   && findItems.BillNumberId == entity.FromBillNumberID
                                   && findItems.InOrOut == (int)UserDefineInOrOut.in_Detail).FirstOrDefault();
                                });
                            });
                        }
                    }
                    #endregion

                    return result;
                }
                catch (BillHandleResultException ex)
                {
                    dbContext.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    dbContext.Rollback();
                    throw ex;
                }
            }
        }


        /// <summary>
        /// 获取商品库存数量，虚拟库存数、现存量(如果开启对应设置)
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SubcontractTaskOrderIndex_LoadBillDto dto)
        {
            // A null DTO or no product rows gives an empty dictionary, so the caller's TryGetValue
            // simply finds nothing.
            if (dto == null) { return new Dictionary<int, PtypeStockDto>(); }
            var details = dto.Products;
            if (details == null || details.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            details.ForEach(item =>
            {
                PtypeStockDto pitem = new PtypeStockDto();
                // The product row ID is sent as __rowIndex so the returned stock entries can be
                // keyed back to their rows; ToDictionary throws ArgumentException if two returned
                // entries share a __rowIndex.
                pitem.__rowIndex = item.ID;
                pitem.PID = item.PID;
                pitem.BillType = dto.BillType;
                pitem.SID = dto.SID;
                // Warehouse, cargo and dates are passed as 0 or empty strings, and both unit ids
                // are set to the row's UID.
                pitem.KID = 0;
                pitem.ItemID = item.ItemID;
                pitem.ProduceDate = "";
                pitem.ValidDate = "";
                pitem.CargoID = 0;
                pitem.GoodsNumber = item.GoodsNumber;
                pitem.BaseUnitID = item.UID;
                pitem.MUID = item.UID;
                pitem.IsProduct = true;
                plist.Add(pitem);
            });
            return appService.MultGoodsAllStocksQTYAndVirtualAllStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }
        /// <summary>
        /// 装载数据
        /// </summary>
        /// <param name="obj">请求条件</param>
        /// <returns>数据实体</returns>
        public SubcontractTaskOrderIndex_LoadBillDto LoadBill(TelriDor.Web.Core.Billings.LoadBillInputDto obj)
        {
            // Reads header, details and products through three stored procedures keyed on
            // BillNumberID and BillType, without opening a transaction; a missing header throws
            // FatalException before the row queries run.
            using (IDbContext dbContext = this.dbFactory.Create())
            {
                var subcontractTaskOrderIndex_LoadBillDto = dbContext.Query<SubcontractTaskOrderIndex_LoadBillDto>("[Web_SubcontractOrderIndexQuery]", new
                {
                    Web_BillNumberID = obj.BillNumberID,
                    Web_BillType = (int)obj.BillType
                }).FirstOrDefault();
                if (subcontractTaskOrderIndex_LoadBillDto == null)
                {
                    throw new FatalException("单据不存在！");
                }
                var subcontractTaskBillDetails = dbContext.Query<SubcontractTaskBill_LoadBillDto>("[Web_SubcontractTaskDetailsQuery]", new
                {
                    Web_BillNumberID = obj.BillNumberID,
                    Web_BillType = (int)obj.BillType
                }).ToList();
                var subcontractTaskProducts = dbContext.Query<SubcontractTaskBill_Product_LoadBillDto>("[Web_SubcontractTaskProductsQuery]", new
                {
                    Web_BillNumberID = obj.BillNumberID,
                    Web_BillType = (int)obj.BillType
                }).ToList();
                subcontractTaskOrderIndex_LoadBillDto.Details = subcontractTaskBillDetails;
                subcontractTaskOrderIndex_LoadBillDto.Products = subcontractTaskProducts;
                // The grid type from the user configuration replaces whatever the stored procedure
                // returned.
                subcontractTaskOrderIndex_LoadBillDto.GridType = userConfig.Gridtype;

                #region 业务单据自定义栏加载

                QueryBillUserDefineDataProvider dataProvider = new QueryBillUserDefineDataProvider();
                var query = new QueryBillSelectorIndexDto();
                // BId and DealBId are both set from the bill's DealBID.
                query.BId = subcontractTaskOrderIndex_LoadBillDto.DealBID;
                query.BillNumberId = subcontractTaskOrderIndex_LoadBillDto.BillNumberID;
                query.BillType = subcontractTaskOrderIndex_LoadBillDto.BillType;
                query.DealBId = subcontractTaskOrderIndex_LoadBillDto.DealBID;
                query.DId = subcontractTaskOrderIndex_LoadBillDto.DID;
                query.EId = subcontractTaskOrderIndex_LoadBillDto.EID;
                query.KId = 0;
                dataProvider.UserDefineIndexDataBind(query, subcontractTaskOrderIndex_LoadBillDto);
                //子表
                var queryDetails = new QueryBillUserDefineDetailsDto();
                queryDetails.BillNumberId = subcontractTaskOrderIndex_LoadBillDto.BillNumberID;
                queryDetails.BillType = subcontractTaskOrderIndex_LoadBillDto.BillType;
                // User-defined detail data is fetched once for the whole bill and shared by
                // product rows (tagged in_Detail) and detail rows (tagged OutIndex).
                IList<BillUserDefineEntity> getDetails = dataProvider.GetDetailsData(queryDetails);
                if (subcontractTaskOrderIndex_LoadBillDto.Products.Count > 0)
                {
                    // Stock is queried only when products exist; AccountQty is overwritten only
                    // for rows whose ID appears in the result, and other rows keep the loaded
                    // value.
                    Dictionary<Int32, PtypeStockDto> stockData = MultGoodsStocksQTYAndVirtualStockQty(subcontractTaskOrderIndex_LoadBillDto);
                    subcontractTaskOrderIndex_LoadBillDto.Products.ForEach(item =>
                    {
                        item.InOrOut = (int)UserDefineInOrOut.in_Detail;
                        dataProvider.SetUserDefineDetailsDataBinder(getDetails, item, (int)UserDefineInOrOut.in_Detail);
                        PtypeStockDto psItem;
                        if (stockData.TryGetValue(item.ID, out psItem))
                        {
                            item.AccountQty = psItem.AccountQTY;
                        }
                    });
                }
                if (subcontractTaskOrderIndex_LoadBillDto.Details.Count > 0)
                {
                    subcontractTaskOrderIndex_LoadBillDto.Details.ForEach(item =>
                    {
                        // Detail rows bind user-defined values with OutIndex, where product rows
                        // use in_Detail, so the two grids read different user-defined sets.
                        item.InOrOut = (int)UserDefineInOrOut.OutIndex;
                        dataProvider.SetUserDefineDetailsDataBinder(getDetails, item, (int)UserDefineInOrOut.OutIndex);
                    });
                }

                #endregion

                return subcontractTaskOrderIndex_LoadBillDto;


            }
        }

        #endregion
        #region Import
        /// <summary>
        /// 供导入单据调用的方法
        /// </summary>
        /// <param name="entity">入口参数</param>
        public ResultInfo ImportBill(IDbContext dbContext, SubcontractTaskOrderIndex_SaveDto entity)
        {
            // Starts a transaction only if the caller has not already begun one; the null check on
            // entity comes after that, so a null entity throws with the transaction open.
            var result = new ResultInfo();
            this.IDbContext = dbContext;
            if (dbContext.HasBeginTransaction() == false)
                dbContext.BeginTransaction();
            if (entity == null)
                throw new NullReferenceException("entity");
            try
            {
                // Marking the DTO as an import stops AutoCreateComment from generating a comment
                // during Save.
                entity.ImportType = (int)ImportTypeEnum.BillImport;
                // Save opens, commits or rolls back its own context from dbFactory, so its writes
                // are settled before this method continues with the passed context.
                BillResultOutput saveResult = Save(entity);
                string msg = "";
                if (saveResult.Result.Type != MsgType.WithOk)
                {
                    msg = "新增单据失败！";
                }
                // Records an Add operation log entry using the bill id returned by Save and the
                // imported header's code, date, employee and department.
                base.RecordBillOperationLog(saveResult.Result.BillNumberid, (int)entity.BillType, entity.BillCode, entity.BillDate, 0, 0, entity.EID, entity.DID, decimal.Zero, BillOperationLog.BillOperationType.Add, true);
                result.Success(msg);
                // Commits only if the passed context still has an open transaction.
                if (dbContext.HasBeginTransaction())
                    dbContext.Commit();
                return result;
            }
            catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException ex)
            {
                // Only BillHandleResultException is turned into an error result; any other
                // exception propagates to the caller.
                string msg = ex.HandleResult.Message;
                // A handle-result message offering to generate a new bill code is replaced by a
                // fixed duplicate-code import failure message.
                if (msg.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                    msg = "单据编号重复，导入失败！";
                if (dbContext.HasBeginTransaction())
                    dbContext.Rollback();
                result.Error(msg);
                return result;
            }
        }

        #endregion

        #region 业务处理方法

        #region 生成委外送检单
        /// <summary>
        /// 执行验证生成委外送检单
        /// </summary>
        public ResultOutput CheckGenSubcontractPQSendBill(long billnumberID)
        {

            #region 单据验证
            // Returns the result untouched when every check passes; each failed check returns at
            // once with one error.
            var result = new ResultOutput();
            try
            {
                SubcontractTaskOrderIndex_LoadBillDto taskbill;
                // Every follow-up check loads the document as SUBCONTRACT_TASKBILL_VCHTYPE, the same
                // type GeneratePQSendBill uses.
                var check = CheckSubcontractTaskBill(billnumberID, BillType.SUBCONTRACT_TASKBILL_VCHTYPE, out taskbill);
                if (!check.IsSuccess())
                {
                    return check;
                }
                // The header-level IsPQDone flag rejects the bill before any row is inspected.
                if (taskbill.IsPQDone)
                {
                    result.Error("任务单已完成送检，无需生单！");
                    return result;
                }
                // Eligible rows are those not stopped, not inspection-complete and with PQType 1
                // or 2; with none, generation is refused.
                if (taskbill.Products.Where(a => a.IsStop == false && a.IsPQDone == false && (a.PQType == 1 || a.PQType == 2)).Count() <= 0)
                {
                    result.Error("无可生成送检单数据，生单失败！");
                    return result;
                }

                //产成品中的委外加工单位不一样，则不允许单据生单。
                if (taskbill.Products.Where(a => a.IsStop == false && a.IsPQDone == false && (a.PQType == 1 || a.PQType == 2)).ToLookup(a => a.DealBID).Count() > 1)
                {
                    // More than one distinct DealBID among the eligible rows is refused; for
                    // example DealBIDs 5, 5 and 8 form two lookup groups.
                    result.Error("委外单位不一致，不能单据生单，请到报表生单！");
                    return result;
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any exception, including FatalException for a missing bill, is logged and turned
                // into an error that carries the log id when one is returned.
                string id = Logger.Error("单据生成异常", ex);
                result.Error(string.Format("{0}", "委外加工任务单生成委外加工送检失败！" + (!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty)));
                return result;
            }
            #endregion

        }
        #endregion

        #region 生成委外发料单
        /// <summary>
        /// 执行验证生成委外发料单
        /// </summary>
        public ResultOutput CheckGenSubcontractMaterialBill(long billnumberID)
        {

            #region 单据验证
            var result = new ResultOutput();
            try
            {
                SubcontractTaskOrderIndex_LoadBillDto taskbill;
                var check = CheckSubcontractTaskBill(billnumberID, BillType.SUBCONTRACT_TASKBILL_VCHTYPE, out taskbill);
                if (!check.IsSuccess())
                {
                    return check;
                }
                // Needs at least one non-stopped detail row whose MaterialQty is below Qty; for
                // example Qty 10 with MaterialQty 10 does not count.
                if (taskbill.Details.Where(a => a.IsStop == false && a.MaterialQty < a.Qty).Count() <= 0)
                {
                    result.Error("已领料完成，无需生单！");
                    return result;
                }
                //产成品中的委外加工单位不一样，则不允许单据生单。
                if (taskbill.Products.ToLookup(a => a.DealBID).Count() > 1)
                {
                    // Here every product row counts toward the DealBID check, stopped rows
                    // included, unlike the inspection send check, which looks only at eligible
                    // rows.
                    result.Error("委外加工任务单产成品有多个委外加工单位，不能生单！");
                    return result;
                }
                return result;
            }
            catch (Exception ex)
            {
                string id = Logger.Error("单据生成异常", ex);
                result.Error(string.Format("{0}", "委外加工任务单生成委外发料单失败！" + (!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty)));
                return result;
            }
            #endregion

        }
        #endregion

        #region 生成委外退料单
        /// <summary>
        /// 执行验证生成委外退料单
        /// </summary>
        public ResultOutput CheckGenSubcontractMaterialBackBill(long billnumberID)
        {

            #region 单据验证
            var result = new ResultOutput();
            try
            {
                SubcontractTaskOrderIndex_LoadBillDto taskbill;
                var check = CheckSubcontractTaskBill(billnumberID, BillType.SUBCONTRACT_TASKBILL_VCHTYPE, out taskbill);
                if (!check.IsSuccess())
                {
                    return check;
                }
                // Needs a non-stopped detail row with IsMaterialRefer set and material left over;
                // for example MaterialQty 10 with UseQty 7 leaves 3 and qualifies.
                if (taskbill.Details.Where(a => a.IsStop == false && a.IsMaterialRefer == true && a.MaterialQty - a.UseQty > 0).Count() <= 0)
                {
                    result.Error("没有领料，无需退料！");
                    return result;
                }
                //产成品中的委外加工单位不一样，则不允许单据生单。
                if (taskbill.Products.ToLookup(a => a.DealBID).Count() > 1)
                {
                    result.Error("委外加工任务单产成品有多个委外加工单位，不能生单！");
                    return result;
                }
                return result;
            }
            catch (Exception ex)
            {
                string id = Logger.Error("单据生成异常", ex);
                result.Error(string.Format("{0}", "委外加工任务单生成委外加工退料单失败！" + (!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty)));
                return result;
            }
            #endregion

        }
        #endregion

        #region 生成委外接收单
        /// <summary>
        /// 执行验证生成委外接收单
        /// </summary>
        public ResultOutput CheckGenSubcontractReceiveBill(long billnumberID)
        {

            #region 单据验证
            var result = new ResultOutput();
            try
            {
                SubcontractTaskOrderIndex_LoadBillDto taskbill;
                var check = CheckSubcontractTaskBill(billnumberID, BillType.SUBCONTRACT_TASKBILL_VCHTYPE, out taskbill);
                if (!check.IsSuccess())
                {
                    return check;
                }
                // A header already marked received is refused before any row is examined.
                if (taskbill.IsReceive)
                {
                    result.Error("任务单已完工，无需生单！");
                    return result;
                }

                // Eligible rows are not received, not stopped and have a PQType other than 1 or 2,
                // the opposite set from the rows that go to inspection send.
                if (taskbill.Products.Where(a => a.IsReceive == false && a.IsStop == false && a.PQType != 1 && a.PQType != 2).Count() <= 0)
                {
                    result.Error("无可生成完工验收单数据，无需生单！");
                    return result;
                }
                return result;
            }
            catch (Exception ex)
            {
                string id = Logger.Error("单据生成异常", ex);
                result.Error(string.Format("{0}", "委外加工任务单生成完工验收单失败！" + (!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty)));
                return result;
            }
            #endregion

        }
        #endregion

        #region 委外加工任务单单据验证
        /// <summary>
        /// （委外加工/费用任务单）单据验证
        /// </summary>
        /// <param name="billnumberID">单据ID</param>
        /// <param name="billType">单据类型</param>
        private ResultOutput CheckSubcontractTaskBill(long billnumberID, BillType billType, out SubcontractTaskOrderIndex_LoadBillDto taskbill)
        {
            // Loads header, details and products through the same three procedures as LoadBill,
            // without user-defined columns or stock, and returns them through taskbill for the
            // caller's own row checks.
            ResultOutput result = new ResultOutput();
            using (var dbContext = this.dbFactory.Create())
            {
                var t_taskbill = dbContext.Query<SubcontractTaskOrderIndex_LoadBillDto>("[Web_SubcontractOrderIndexQuery]", new
                {
                    Web_BillNumberID = billnumberID,
                    Web_BillType = billType
                }).FirstOrDefault();
                if (t_taskbill == null)
                {
                    // A missing header throws FatalException, which each caller's catch turns into
                    // an error result.
                    throw new FatalException("单据不存在！");
                }
                var subcontractTaskBillDetails = dbContext.Query<SubcontractTaskBill_LoadBillDto>("[Web_SubcontractTaskDetailsQuery]", new
                {
                    Web_BillNumberID = billnumberID,
                    Web_BillType = billType
                }).ToList();
                var subcontractTaskProducts = dbContext.Query<SubcontractTaskBill_Product_LoadBillDto>("[Web_SubcontractTaskProductsQuery]", new
                {
                    Web_BillNumberID = billnumberID,
                    Web_BillType = billType
                }).ToList();
                t_taskbill.Details = subcontractTaskBillDetails;
                t_taskbill.Products = subcontractTaskProducts;
                taskbill = t_taskbill;
            }
            // Checks run in a fixed order (id present, audited, not stopped) and the first one
            // that fails is returned.
            if (taskbill.BillNumberID <= 0)
            {
                result.Error(App_Lang.Applocation_Bill_Generate_SourceData_NotFound);
                return result;
            }
            if (taskbill.IfAudit == false)
            {
                result.Error(App_Lang.Applocation_Bill_Generate_SourceData_NotAudit);
                return result;
            }
            if (taskbill.IsStop)
            {
                result.Error(App_Lang.Applocation_Bill_Generate_SourceData_Stop);
                return result;
            }

            return result;
        }
        #endregion

        #region 共用生成生单方法

        /// <summary>
        /// 生成委外送检单
        /// </summary>
        public List<GenBillOutputPro> GeneratePQSendBill(SubcontractTaskToSubcontractPQSendParams toPQSendParams)
        {
            // Loads each source task bill, keeps rows that still need inspection, groups them into
            // new bills, builds save DTOs and creates them in one call; every outcome, good or
            // bad, is reported as an entry in the returned list.
            var output = new List<GenBillOutputPro>();
            // Null parameters or an empty Details list return a single message entry without
            // loading anything.
            if (toPQSendParams == null) { output.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Success, data = "参数错误。" }); return output; }
            if (toPQSendParams.Details == null || !toPQSendParams.Details.Any()) { output.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Success, data = "数据不能为空" }); return output; }

            var sSave = new List<SubcontractPQSendBill_SaveDto>();
            var tbills = new List<SubcontractTaskOrderIndex_LoadBillDto>();
            var saleBills = new List<SubcontractTaskOrderIndex_LoadBillDto>();


            // Each distinct source bill id is loaded once through LoadBill, even when several
            // requested rows belong to it.
            foreach (var id in toPQSendParams.Details.Select(s => s.BillNumberID).Distinct())
            {
                var data = LoadBill(new LoadBillInputDto
                {
                    BillNumberID = id,
                    BillType = BillType.SUBCONTRACT_TASKBILL_VCHTYPE
                });
                // An unaudited source bill adds a failure entry with its code and is skipped.
                if (!data.IfAudit) { output.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotAudit, data.BillCode) }); continue; }

                // Keeps rows that are not stopped, have PQType 1 or 2 and still have quantity to
                // send; for example Qty 10 with PQReachQty 10 is dropped.
                data.Products = data.Products.Where(s => !s.IsStop && (s.PQType == 1 || s.PQType == 2) && s.Qty - s.PQReachQty > 0).ToList();
                // ShowType "0" further limits the rows to the requested row IDs of this bill; any
                // other value keeps every eligible row.
                if (toPQSendParams.ShowType == "0")
                {//明细级
                    var ids = toPQSendParams.Details.Where(dtp => dtp.BillNumberID == id).Select(dtp => dtp.ID);
                    data.Products = data.Products.Where(a => ids.Contains(a.ID)).ToList();
                }
                if (data.Products.Any())
                {
                    // The header's employee and department are copied onto each row so the
                    // grouping below can key on row values.
                    data.Products.ForEach(s3 =>
                    {
                        s3.EID = data.EID;
                        s3.EFullName = data.EFullName;
                        s3.DID = data.DID;
                        s3.DFullName = data.DFullName;
                    });
                    tbills.Add(data);
                }
                else
                {
                    output.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, data.BillCode) });
                }
            }

            // With no usable source bills, only the failure entries gathered so far are returned.
            if (!tbills.Any()) return output;

            // GenBillType 0 keeps each source bill separate and splits it only by DealBID;
            // CollectCount does not apply in this branch.
            if (toPQSendParams.GenBillType == 0)
            {


                foreach (var bill in tbills)
                {
                    // Group key is the DealBID followed by a comma, for example "5,".
                    foreach (var g in bill.Products.GroupBy(a => (string.Empty + a.DealBID.ToString() + ",")))
                    {
                        var gp = g.Select(a => a).ToList();
                        // Each group gets a cloned header so changing DealBID and Products does
                        // not touch the source bill or other groups.
                        var tsb = TelriDor.ObjectClone.Clone(bill);
                        var left = gp.FirstOrDefault();
                        tsb.DealBID = left == null ? 0 : left.DealBID;
                        tsb.DealBName = left == null ? null : left.DealBName;
                        tsb.Products = gp;
                        saleBills.Add(tsb);
                    }
                }
            }
            else
            {//按任务单、往来单位
                // A CollectCount of zero means the caller left it unset, so the user's configured
                // maximum row count is used, as the self-made generates do.
                if (toPQSendParams.CollectCount == 0)
                {
                    toPQSendParams.CollectCount = UserConfigSetting.BillMaxCount;
                }

                // Rows from all source bills are pooled and grouped by the flags set in
                // CollectType; with DealBID and EID set, DealBID 5 and EID 12 give the key
                // "5,12,", and with no flags every row falls into one group.
                foreach (var g in tbills.SelectMany(a => a.Products).GroupBy(a =>
                {
                    string ret = string.Empty;
                    if (toPQSendParams.CollectType.HasFlag(CollectType.DealBID)) { ret += a.DealBID.ToString() + ","; }
                    if (toPQSendParams.CollectType.HasFlag(CollectType.EID)) { ret += a.EID.ToString() + ","; }
                    if (toPQSendParams.CollectType.HasFlag(CollectType.DID)) { ret += a.DID.ToString() + ","; }
                    return ret;


                }))
                {
                    var group = g.Select(a => a).ToList();
                    var st = group.FirstOrDefault();

                    // The header template is the source bill holding the group's first row, found
                    // by row ID, and its party, employee and department are then replaced from
                    // that row.
                    var tsb = TelriDor.ObjectClone.Clone(tbills.FirstOrDefault(a => a.Products.Any(b => b.ID == st.ID)));
                    tsb.DealBID = st.DealBID;
                    tsb.DealBName = st.DealBName;
                    tsb.EID = st.EID;
                    tsb.EFullName = st.EFullName;
                    tsb.DID = st.DID;
                    tsb.DFullName = st.DFullName;
                    // A positive caller-supplied EID or DID overrides the grouped values on every
                    // bill from this group.
                    if (toPQSendParams.EID > 0) { tsb.EID = toPQSendParams.EID; tsb.EFullName = toPQSendParams.EFullName; }
                    if (toPQSendParams.DID > 0) { tsb.DID = toPQSendParams.DID; tsb.DFullName = toPQSendParams.DFullName; }
                    var st_DealBID_p = group.Select(a => a).ToList();
                    // A group of at least CollectCount rows is split into chunks of CollectCount;
                    // for example 25 rows with CollectCount 10 give Ceiling(2.5) = 3 bills of 10,
                    // 10 and 5 rows.
                    if (st_DealBID_p.Count() >= toPQSendParams.CollectCount)
                    {
                        for (int i = 0; i < Math.Ceiling(st_DealBID_p.Count() / (double)toPQSendParams.CollectCount); i++)
                        {
                            var tsb2 = TelriDor.ObjectClone.Clone(tsb);
                            tsb2.Products = st_DealBID_p.Skip(i * toPQSendParams.CollectCount).Take(toPQSendParams.CollectCount).ToList();
                            saleBills.Add(tsb2);
                        }
                    }
                    else
                    {
                        var st_DealBID_Clone = TelriDor.ObjectClone.Clone(tsb);
                        st_DealBID_Clone.Products = st_DealBID_p;
                        saleBills.Add(st_DealBID_Clone);
                    }

                }

            }
            // Clears the source list once every group has been copied into saleBills.
            tbills = null;

            foreach (var b in saleBills)
            {
                // A bill without a subcontract party cannot be generated; it adds a failure entry
                // with the source bill code and is skipped.
                if (b.DealBID == 0)
                {
                    output.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotWID, b.BillCode)
                    });
                    continue;
                }
                // Each generated bill is a draft marked as GenerateBill import. Row quantities are
                // what remains to send (Qty minus PQReachQty, FloatQty likewise), and each row
                // records its source as both From* and Task* references. The comment names the
                // first product.
                var m = new SubcontractPQSendBill_SaveDto
                {
                    BillType = BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE,
                    BillDate = b.BillDate,
                    SID = b.SID,
                    DealBID = b.DealBID,
                    DealBName = b.DealBName,
                    EID = b.EID,
                    EFullName = b.EFullName,
                    DID = b.DID,
                    DFullName = b.DFullName,
                    ImportType = (int)ImportTypeEnum.GenerateBill,
                    MakerName = b.MakerName,
                    Comment = string.Format(App_Lang.Applocation_Bill_Generate_Comment, BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_TASKBILL_VCHTYPE),
                        b.BillCode,
                        b.Products.FirstOrDefault().FullName,
                        BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE),
                        toPQSendParams.UserName),
                    Explain = "",
                    Maker = (int)toPQSendParams.UserId,
                    Draft = true,
                    Details = b.Products.Select((sa, index) => new SubcontractPQSendBillDetail_SaveDto
                    {
                        PID = sa.PID,
                        BillType = BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE,
                        __RowIndex = index++,
                        UserCode = sa.UserCode,
                        FullName = sa.FullName,
                        Qty = sa.Qty - (sa.PQReachQty),
                        PQType = sa.PQType,
                        PQRatio = sa.PQRatio,
                        ItemID = sa.ItemID,
                        GoodsNumber = sa.GoodsNumber,
                        ProduceDate = "",
                        ValidDate = "",
                        FloatUID = sa.FloatUID,
                        FloatUnitRate = sa.FloatUnitRate,
                        FloatQty = (sa.FloatQty - (sa.PQReachFloatQty)),
                        Draft = true,
                        FromBillNumberID = sa.BillNumberID,//来源单据ID
                        FromBillType = sa.BillType,//来源单据类型
                        FromBillID = sa.ID,//来源单据明细ID
                        //来自任务单,保存任务单信息
                        TaskBillNumberID = sa.BillNumberID,
                        TaskBillType = sa.BillType,
                        TaskBillID = sa.ID,
                        Remarks = sa.Remarks,
                    }).ToList()
                };

                if (m.Details.Any())
                {
                    // The bill code uses the current time rather than the source bill date, and
                    // asks for the seed to be updated; the DTO's BillDate stays the source bill's
                    // date.
                    m.BillCode = billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity()
                    {
                        BillType = BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE,
                        BillDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        DealBFullName = b.DealBName,
                        DFullName = b.DFullName,
                        EFullName = b.EFullName,
                        KFullName = "",
                        SID = b.SID,
                        MakerName = b.MakerName,
                        NeedUpdateCodeSeed = true
                    });
                    sSave.Add(m);
                }
                else
                {
                    output.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, b.BillCode)
                    });
                }

            }

            // With auto-audit on, every DTO is marked audited by the requesting user at the
            // current time before saving.
            if (toPQSendParams.IsAutoAudit)
            {
                sSave.ForEach(a =>
                {
                    a.IfAudit = 1;
                    a.Auditor = (int)toPQSendParams.UserId;
                    a.CheckTime = DateTime.Now;
                });
            }

            try
            {
                if (sSave.Any())
                {
                    // All DTOs are saved in one call and logged as AutoAdd operations.
                    var output_c = subcontractPQSendBillAppService.GenerateBill(sSave, (int)toPQSendParams.UserId, BillOperationLog.BillOperationType.AutoAdd);

                    // When MetaData is a non-empty list of strings, each entry becomes a success
                    // message; otherwise the service's Message is reported as a single failure.
                    if (output_c.MetaData is List<string> msgs && msgs.Count > 0)
                    {
                        output.AddRange(msgs.Select(s => new GenBillOutputPro { IsOk = true, Result = GenBillOutputStatus.Success, data = string.Format(App_Lang.Applocation_Bill_Generate_Success, BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE), s) }));
                    }
                    else
                    {
                        output.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = output_c.Message });
                    }

                    // Returns straight after saving; with nothing to save, control falls through
                    // to the final return with only the failure entries.
                    return output;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and a failure entry with the log id is appended; entries
                // gathered earlier stay in the output.
                string id = Logger.Error("生成委外送检单失败!", ex);
                output.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE)) + (!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty) });
            }

            return output;

        }

        #endregion
        #endregion
    }

}
