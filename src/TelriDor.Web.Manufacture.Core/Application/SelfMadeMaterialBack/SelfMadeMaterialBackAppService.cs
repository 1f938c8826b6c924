/*
 * Builds, loads, audits and posts production material-return bills, delegating saving, generating
 * and posting to an injected save/pass provider. The load paths read header, product and detail
 * rows through stored procedures or a domain service, then fill each row with user-defined fields,
 * procedure material, serial columns, stock, workshop quantities and cost prices. The task-based
 * paths first set row IDs and bill numbers to the task's values so keyed lookups match, then reset
 * them to 0 and -1 so the result is saved as a new bill. Auditing maps the input to audit-reason
 * parameters, writes the audit, logs each step, tries maker approval and may post automatically.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Languages;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack.PassVch;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterialBack;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.GetProcedureMaterial;
using TelriDor.Web.BillPublicService.GetProcedureMaterial.Entity;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Logger.BillOperationLog;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Models.Serial;
using TelriDor.DbConnection;
using TelriDor.Web.Logger;
using AutoMapper;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Repository;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack
{
	/// <summary>
	/// 生产退料单-实现（本模块CRUD）
	/// </summary>
	[IocServiceNamed("SELFMADE_MATERIALBACKBILL_VCHTYPE")]
    public class SelfMadeMaterialBackAppService : BillBaseAppProvider,
        ISelfMadeMaterialBackAppService
    {
        #region 字段属性

        /// <summary>
        /// Domain service used only by LoadTaskBill, which passes it a DomainEntityContext wrapping
        /// an open transactional connection.
        /// </summary>
        protected readonly ISelfMadeMaterialBackDoMainService domainService;

        /// <summary>
        /// Helper built in the constructor. It supplies the bill code manager, the default stype
        /// and the user-defined binders used by GetBillCode, NewBill and Auditing.
        /// </summary>
        protected BillAppUtils billAppUtils;
        protected IDogsAppService dogService;

        /// <summary>
        /// Shared lookups for stock, workshop quantities, cost prices, warehouses, default cargo,
        /// bill codes, other in/out types and the new-bill header template.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// 数据库工厂，由windsor注入
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        #endregion

        #region 构造函数

        /// <summary>
        /// The base constructor runs first with the configuration. Logger, defineManager and
        /// session are used below but not declared in this class, so they come from the base type.
        /// </summary>
        public SelfMadeMaterialBackAppService(
            IBillAppConfiguration configuration,
            ISelfMadeMaterialBackDoMainService domainService,
            IBillIndexPassValidation indexPassValidator,
            IPublicAppService PublicAppService,
            SelfMadeMaterialBackSavePassProvider savePassProvider)
            : base(configuration)
        {
            // The factory is read from the configuration so it exists inside the constructor.
            // LoadBill, LoadTaskBill and LoadSelfMadeTaskBill all open their connections through
            // it.
            this.dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            // BillAppUtils is built from the logger, define manager, database factory and session,
            // so dbFactory must be assigned before this line or the helper receives null.
            this.billAppUtils = new BillAppUtils(Logger, this.defineManager, this.dbFactory, this.session);
            this.PublicAppService = PublicAppService;
            // Save, SavePass, Pass and BatchTaskBillToMaterialBill all forward to this provider,
            // so it must be set for any of them to work.
            this.savePassProvider = savePassProvider;
        }
        #endregion

        #region 私有属性
        /// <summary>
        /// Set once in the constructor and used only for delegation. This class holds no saving or
        /// posting logic of its own.
        /// </summary>
        private SelfMadeMaterialBackSavePassProvider savePassProvider;

        #endregion
        
        #region 增删改

        /// <summary>
        /// Saving is passed straight to the provider with no checks here; the provider's result is
        /// returned unchanged.
        /// </summary>
        public BillResultOutput Save(SelfMadeMaterialBackBillIndexDto input)
        {
            return savePassProvider.Save(input);
        }
        #endregion

        #region 单据编码
        /// <summary>
        /// Returns a code through the bill code manager's AlwaysGetBillCode. NewBill uses the
        /// manager's GetBillCode method instead.
        /// </summary>
        public string GetBillCode(GetBillCodeEntity code)
        {
            return billAppUtils.BillCodeManager.AlwaysGetBillCode(code);
        }
        #endregion

        #region 单据加载

        /// <summary>
        /// Loads a saved bill by number and type. Header, details and products come from three
        /// stored procedures on one connection, and the rows are then enriched before the header's
        /// grid type is set.
        /// </summary>
        public SelfMadeMaterialBackBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            // The query result below replaces this instance, so the object built here is never
            // returned.
            SelfMadeMaterialBackBillIndex_LoadBillDto dto = new SelfMadeMaterialBackBillIndex_LoadBillDto();
            // Every query, including the procedure-material lookup that receives db, runs on this
            // connection, which is disposed when the block ends.
            using (var db = dbFactory.Create())
            {
                // One anonymous parameter object is shared by all three stored procedures.
                // BillType is cast to int for the procedure parameter.
                var param = new { billnumberid = input.BillNumberID, billtype = (int)input.BillType };

                //模板、用户、审核、提交、完工信息
                dto = db.Query<SelfMadeMaterialBackBillIndex_LoadBillDto>("[Web_SelfMadeIndexQuery]",
                    param, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();

                //明细
                var Details = db.Query<SelfMadeMaterialBackBillDetailDto>("[Web_SelfMadeMaterialBackDetailsQuery]",
                    param, commandType: System.Data.CommandType.StoredProcedure).ToList();

                //产品
                var Products = db.Query<SelfMadeMaterialBackBill_Product_LoadBillDto>("[Web_SelfMadeMaterialBackProductsQuery]",
                    param, commandType: System.Data.CommandType.StoredProcedure).ToList();

                //工艺流程
                var matPro = new ProcedureMaterialProvider();
                // Procedure material is fetched for the whole bill at once. An empty DetailID does
                // not restrict it to particular rows, and the connection is passed so the same db
                // is used.
                var procedureMaterialList = matPro.GetProcedureMaterial(new ProcedureMaterialProvider_InParams
                {
                    BillNumberID = input.BillNumberID.ToString(),
                    billtype = Convert.ToInt32(BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE),
                    DetailID = ""
                }, db);

                Products.ForEach(item =>
                {
                    // Procedure material is attached only to products whose ProcedureType is
                    // non-zero.
                    if (item.ProcedureType != 0)
                    {
                        // Each qualifying product takes its entries from the shared list, flagged
                        // as outbound like the products themselves.
                        matPro.SetProcedureMaterial(procedureMaterialList, item, Convert.ToInt32(InOrOutEnum.Out));
                    }
                });
                //用户定义项
                var qupro = new QueryBillUserDefineDataProvider();
                // Header user-defined fields are keyed on the employee, department and warehouse
                // values the header query returned, so dto must already be filled in.
                qupro.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                {
                    BillNumberId = dto.BillNumberID,
                    BillType = dto.BillType,
                    DId = dto.DID,
                    EId = dto.EID,
                    KId = dto.KInID
                }, dto);//头部

                // The detail user-defined query is scoped by bill number and type only. The binder
                // later matches individual rows against the result.
                var getDetailQu = new QueryBillUserDefineDetailsDto()
                {
                    BillNumberId=dto.BillNumberID,
                    BillType=dto.BillType
                };
                // Fetched once and reused for both products and details, so each row's binding is
                // a lookup in memory rather than a new query.
                var getDetails = qupro.GetDetailsData(getDetailQu);

                //获取序列号或生产批号
                var serPro = new SerialProvider();
                // Serial or batch columns for the whole bill, bound later to each detail row.
                var serialList = serPro.GetSerialColumns(new SerialProvider_InParams
                {
                    BillNumberId = input.BillNumberID.ToString(),
                    billtype = input.BillType
                });
                //数据组合
                dto.Products = Products;
                //产品库存
                if (dto.Products.Count > 0)
                {
                    // Products are assigned to dto before this call because the stock helper reads
                    // dto.Products, not the local list.
                    var stockData = MultGoodsStocksQTYAndVirtualStockQty(dto);
                    dto.Products.ForEach(item =>
                    {
                        // Products are the outbound side of the bill. This flag is set before the
                        // binder, which receives the same value.
                        item.InOrOut = Convert.ToInt32(InOrOutEnum.Out);
                        qupro.SetUserDefineDetailsDataBinder(getDetails, item, Convert.ToInt32(InOrOutEnum.Out));

                        PtypeStockDto stockDto;
                        // Results are keyed by product ID, because the stock helper copied item.ID
                        // into __rowIndex. Products with no result keep their loaded AccountQty.
                        if (stockData.TryGetValue(item.ID, out stockDto))
                        {
                            item.AccountQty = stockDto.AccountQTY;
                        }
                    });
                }
               

                // Details must be on dto before the workshop helper runs, since it reads
                // dto.Details and dto.MaterialDetails.
                dto.Details = Details;
                //工作台库存
                if (dto.Details.Count > 0)
                {
                    // Workshop quantities are keyed by detail ID in the same way as the product
                    // stock.
                    var workShopData = MultGoodsWorkShopsQTY(dto);
                    dto.Details.ForEach(item =>
                    {
                        item.InOrOut = Convert.ToInt32(InOrOutEnum.In);
                        qupro.SetUserDefineDetailsDataBinder(getDetails, item, Convert.ToInt32(InOrOutEnum.In));
                        // Serial columns are bound with the outbound flag even though these detail
                        // rows are marked inbound.
                        serPro.SetSerialColumns(serialList, item, Convert.ToInt32(InOrOutEnum.Out));
                        PtypeStockDto stock21Dto;
                        if (workShopData.TryGetValue(item.ID, out stock21Dto))
                        {
                            item.WorkShopQty = stock21Dto.WorkShopQty;
                        }
                    });
                }
                // This reassigns the same list that was already set above, so it has no effect.
                dto.Products = Products;
                // The grid type comes from the user configuration and is the last value set before
                // returning.
                dto.GridType = userConfig.Gridtype;
                return dto;
            }
        }
        /// <summary>
        /// 合计全部库存基本数量、辅助数量
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockAllQty(SelfMadeMaterialBackBillIndex_LoadBillDto dto)
        {
            // A null dto or an empty product list returns an empty dictionary, so callers'
            // TryGetValue lookups find nothing and leave quantities unchanged.
            if (dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }
            var products = dto.Products;
            if (products == null || products.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }
            var plist = new List<PtypeStockDto>();
            products.ForEach(item =>
            {
                var pt = new PtypeStockDto();
                // The product ID is carried in __rowIndex so each returned row can be mapped back
                // to its product.
                pt.__rowIndex = item.ID;
                pt.PID = item.PID;
                pt.BillType = dto.BillType;
                pt.SID = dto.SID;
                // Warehouse and cargo are sent as 0 and both batch dates as empty strings, unlike
                // the detail rows in MultGoodsWorkShopsQTY, which send their own values.
                pt.KID = 0;
                pt.ItemID = item.ItemID;
                pt.ProduceDate = "";
                pt.ValidDate = "";
                pt.CargoID = 0;
                pt.GoodsNumber = item.GoodsNumber;
                pt.BaseUnitID = item.UID;
                // The base unit and the measuring unit are both taken from the product's UID.
                pt.MUID = item.UID;
                pt.IsProduct = true;
                plist.Add(pt);
            });
            // This method matches MultGoodsStocksQTYAndVirtualStockQty except that it calls the
            // all-stocks query. Duplicate product IDs would make ToDictionary throw.
            return PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// 合计库存基本数量、辅助数量
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SelfMadeMaterialBackBillIndex_LoadBillDto dto)
        {
            // Same guards as the all-stocks variant: a null dto or no products gives an empty
            // dictionary without calling PublicAppService.
            if (dto == null)
                return new Dictionary<int, PtypeStockDto>();
            var products = dto.Products;
            if (products == null || products.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }
            var plist = new List<PtypeStockDto>();
            products.ForEach(item =>
            {
                var pt = new PtypeStockDto();
                pt.__rowIndex = item.ID;
                pt.PID = item.PID;
                pt.BillType = dto.BillType;
                pt.SID = dto.SID;
                pt.KID = 0;
                pt.ItemID = item.ItemID;
                pt.ProduceDate = "";
                pt.ValidDate = "";
                pt.CargoID = 0;
                pt.GoodsNumber = item.GoodsNumber;
                pt.BaseUnitID = item.UID;
                pt.MUID = item.UID;
                pt.IsProduct = true;
                plist.Add(pt);
            });
            // Results are keyed by __rowIndex, which holds the product ID. The call passes true as
            // its second argument.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(plist, true).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// 合计工作台库存基本数量、辅助数量
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsWorkShopsQTY(SelfMadeMaterialBackBillIndex_LoadBillDto dto)
        {
            // The workshop quantity lookup combines Details and MaterialDetails and returns an
            // empty result only when both are empty or null. If the same ID appears in both,
            // ToDictionary throws.
            if (dto == null)
                return new Dictionary<int, PtypeStockDto>();
            var products = dto.Details;
            var material = dto.MaterialDetails;
            if (products == null || products.Count <= 0)
            {
                if (material == null || material.Count <= 0)
                    return new Dictionary<int, PtypeStockDto>();
            }
            var plist = new List<PtypeStockDto>();
            if (products != null && products.Count > 0)
            {
                products.ForEach(item =>
                {
                    var pt = new PtypeStockDto();
                    pt.__rowIndex = item.ID;
                    pt.PID = item.PID;
                    pt.BillType = dto.BillType;
                    pt.SID = dto.SID;
                    // Unlike the product stock rows, each detail sends its own workshop, batch
                    // dates, cargo and measuring unit, so quantities are looked up per row with
                    // those values.
                    pt.WID = item.WID;
                    pt.ItemID = item.ItemID;
                    pt.ProduceDate = item.ProduceDate;
                    pt.ValidDate = item.ValidDate;
                    pt.CargoID = item.CargoID;
                    pt.GoodsNumber = item.GoodsNumber;
                    pt.BaseUnitID = item.UID;
                    pt.MUID = item.MUID;
                    plist.Add(pt);
                });
            }
            // Material rows are added to the same list after the detail rows, so one service call
            // covers both groups.
            if (material != null && material.Count > 0)
            {
                material.ForEach(item =>
                {
                    var pt = new PtypeStockDto();
                    pt.__rowIndex = item.ID;
                    pt.PID = item.PID;
                    pt.BillType = dto.BillType;
                    pt.SID = dto.SID;
                    pt.WID = item.WID;
                    pt.ItemID = item.ItemID;
                    pt.ProduceDate = item.ProduceDate;
                    pt.ValidDate = item.ValidDate;
                    pt.CargoID = item.CargoID;
                    pt.GoodsNumber = item.GoodsNumber;
                    pt.BaseUnitID = item.UID;
                    pt.MUID = item.MUID;
                    plist.Add(pt);
                });
            }

            // Results are keyed by __rowIndex, which holds the detail or material row ID.
            return PublicAppService.MultGoodsWorkShopsQTY(plist).ToDictionary(key => key.__rowIndex,
                keydata => keydata);
        }

        /// <summary>
        /// Builds an empty draft with the maker, today's date and the default stype, generates a
        /// code from those values, and sets the default other in/out type when one exists.
        /// </summary>
        public SelfMadeMaterialBackBillIndex_LoadBillDto NewBill(LoadBillInputDto input)
        {
            SelfMadeMaterialBackBillIndex_LoadBillDto dto = new SelfMadeMaterialBackBillIndex_LoadBillDto();

            dto.Maker = this.session.UserId;
            dto.MakerName = this.session.UserName();
            // The date is set before the code entity is built, because the code takes BillDate
            // from dto.
            dto.BillDate = System.DateTime.Now.FormatCN();
            // The default stype supplies both the SID used in the code inputs and the header's
            // display name.
            var stype = this.billAppUtils.GetDefaultStype();

            dto.SID = stype.SID;
            dto.SFullName = stype.SFullname;

            var billCode = new GetBillCodeEntity();
            billCode.BillType = input.BillType;
            billCode.BillNumberID = input.BillNumberID;
            billCode.BillDate = dto.BillDate;
            billCode.SID = dto.SID;
            // Employee and department are prefilled into the code inputs only for non-admin users
            // who may not edit the employee.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                billCode.EFullName = SessionManager.UserName;
                billCode.DFullName = UserInfoSetting.DepartmentName;
            }
            // WOutFullName has not been set yet on this new dto, so the bill code receives
            // whatever default value it holds.
            billCode.WFullName = dto.WOutFullName;
            billCode.MakerName = SessionManager.UserName;
            // The code is produced only after every input field above is set, so any change to
            // these fields must come before this call.
            dto.BillCode = this.billAppUtils.BillCodeManager.GetBillCode(billCode);
            dto.GridType = userConfig.Gridtype;
            // A new bill always starts as a draft.
            dto.Draft = true;
            // When no other in/out type is configured for this bill type, the two fields keep
            // their defaults. Otherwise "id" and "fullname" are read, falling back to 0 and an
            // empty string.
            var otherTyep = PublicAppService.GetBillOtherInOutType(input.BillType);
            if (otherTyep != null)
            {
                dto.OtherInOutType = otherTyep.GetValue<int>("id", 0);
                dto.OtherTypeFullName = otherTyep.GetValue("fullname", "");
            }

            return dto;
        }
        #endregion

        #region 单据转换方法
        /// <summary>
        /// Generates one return bill per input through the provider and returns one result per
        /// input in input order, unless an exception ends the batch.
        /// </summary>
        [IgnoreValidation]
        public List<BillBatchHandleResult> BatchTaskBillToMaterialBill(
            List<SelfMadeMaterialBackBillIndexDto> inputs, int eid,
            BillOperationType billOperationType,
            bool isPass = false)
        {
            // A null list returns an argument error, while an empty list returns a data error.
            // Each case produces a single result entry.
            if (inputs == null)
            {
                return new List<BillBatchHandleResult>() {
                    new BillBatchHandleResult{ State = BillHandleState.Error, Message = "参数不能为空" }
                };
            }
            if (!inputs.Any())
            {
                return new List<BillBatchHandleResult>() {
                    new BillBatchHandleResult{ State = BillHandleState.Error, Message = "数据不能为空" }
                };
            }


            // An exception from any item ends the loop. The results gathered so far are dropped
            // and a single exception entry is returned.
            try
            {
                var listResult = new List<BillBatchHandleResult>();
                foreach (var item in inputs)
                {
                    //使用封装方法保存处理逻辑
                    var result = this.savePassProvider.GenerateSave(item, eid, billOperationType, isPass);
                    // A row counts as successful only when both the state and the message type
                    // report success. A failed row is recorded and the batch continues with the
                    // next row.
                    if (result.Result.State != BillHandleState.Success ||
                        result.Result.Type != MsgType.WithOk)
                    {
                        // Failed rows are reported with the Exception state and carry the
                        // provider's own message.
                        listResult.Add(
                            new BillBatchHandleResult { State = BillHandleState.Exception, Message = result.Result.Message });
                        continue;
                    }
                    listResult.Add(new BillBatchHandleResult { State = BillHandleState.Success, Message = result.Result.Message });
                }
                return listResult;
            }
            catch (BillHandleResultException ex)
            {
                // The message is the localized generate-failure text, formatted with this bill
                // type's name, followed by the handle result's message.
                return new List<BillBatchHandleResult>() { new BillBatchHandleResult(){ State=BillHandleState.Exception,
                    Message=$"{string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE))}{ex.HandleResult.Message}"
                } };
            }
            catch (Exception ex)
            {
                // Other exceptions are logged. The error ID from the logger is appended to the
                // message only when it is non-empty.
                var errID = this.Logger.Error("生成退料单失败!", ex);
                return new List<BillBatchHandleResult>() { new BillBatchHandleResult(){ State=BillHandleState.Exception,
                    Message=$"{string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE))}{(!string.IsNullOrEmpty(errID)? $"异常ID：{errID}":string.Empty)}"
                } };
            }

        }
        #endregion

        #region 生产退料单-生产任务单local
        /// <summary>
        /// Builds an unsaved return bill from task orders. Rows are filled with user-defined data,
        /// default warehouse and cargo, stock, cost prices and workshop quantities, then stamped as
        /// a new return bill. Kid and CargoId default to 0.
        /// </summary>
        public SelfMadeMaterialBackBillIndex_LoadBillDto LoadTaskBill(string billnumberID, string orderID, int Kid = 0, int CargoId = 0)
        {
            using (var db = dbFactory.Create())
            {
                // Loading runs inside a transaction, and every failure rolls back before
                // rethrowing. Note that "throw ex" resets the stack trace.
                db.BeginTransaction();
                try
                {
                    // The domain service works through this wrapper, so its reads share the open
                    // transaction.
                    var dbContext = new DomainEntityContext(db);
                    var target = domainService.LoadTaskBill(dbContext, billnumberID, orderID);

                    #region 绑定单据自定义项数据
                    var qupro = new QueryBillUserDefineDataProvider();
                    var quInDto = new QueryBillSelectorIndexDto();
                    quInDto.BillNumberId = target.BillNumberID;
                    quInDto.BillType = target.BillType;
                    quInDto.DId = target.DID;
                    quInDto.EId = target.EID;
                    quInDto.KId = target.KInID;

                    // Header user-defined data is bound only when the loaded bill has a positive
                    // bill number.
                    if (quInDto.BillNumberId > 0)
                    {
                        qupro.UserDefineIndexDataBind(quInDto, target);
                    }
                    //自定义项明细
                    var detail = new QueryBillUserDefineDetailsDto();
                    // Bill number 0 is sent here, and the lookup is narrowed by the Ids list built
                    // below.
                    detail.BillNumberId = 0;
                    detail.BillType = target.BillType;
                    //处理ID列表

                    if (target.Products.Count > 0)
                    {
                        foreach (var item in target.Products)
                        {
                            // Each product's TaskBillID is appended to the incoming order ID list,
                            // so the user-defined detail lookup covers both the requested orders
                            // and every task row behind a product. If orderID starts empty, no
                            // leading comma is added.
                            orderID = string.IsNullOrEmpty(orderID) ? item.TaskBillID.ToString() : orderID + "," + item.TaskBillID.ToString();
                        }
                    }

                    if (orderID != "")
                    {
                        // Every comma-separated piece goes through Convert.ToInt32, so an empty
                        // piece from a leading, trailing or doubled comma throws and the whole
                        // load rolls back. For example, ",12,15" fails on its first element.
                        detail.Ids = orderID.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
                    }
                    // One query covers every task row ID collected, and the result is shared by
                    // the product and material bindings.
                    var getDetails = qupro.GetDetailsData(detail);
                    #endregion

                    // This runs before the cost-price batch, so defaulted rows are priced with the
                    // caller's warehouse.
                    target.MaterialDetails.ForEach(item =>
                    {
                        // Only rows that have no warehouse take the caller's Kid and CargoId. Rows
                        // that already have a warehouse keep their own warehouse and cargo.
                        if (item.KID == 0)
                        {
                            item.KID = Kid;
                            item.CargoID = CargoId;
                        }
                    });
                    #region 绑定库存数量
                    // The dictionary is keyed by each product's ID as the domain service loaded
                    // it. The lookup below uses ID after it is set to TaskBillID, so a match needs
                    // those two values to agree.
                    var stockData = MultGoodsStocksQTYAndVirtualStockQty(target);
                    target.Products.ForEach(item =>
                    {
                        item.InOrOut = Convert.ToInt32(InOrOutEnum.Out);
                        // Products temporarily take their task row ID and task bill number. The
                        // stock lookup is keyed by row ID, and the user-defined binder matches on
                        // these values, so both must be set before those calls.
                        item.ID = item.TaskBillID;
                        item.BillNumberID = item.TaskBillNumberID;
                        //显示最后一次自定义项数据
                        qupro.SetUserDefineDetailsDataBinder(getDetails, item, Convert.ToInt32(InOrOutEnum.Out));
                        PtypeStockDto stock10Dto;
                        if (stockData.TryGetValue(item.ID, out stock10Dto))
                        {
                            item.AccountQty = stock10Dto.AccountQTY;
                        }
                        // Bill number -1 together with ID 0 below marks the row as new and
                        // unsaved, so saving inserts it instead of updating the task bill's rows.
                        item.BillNumberID = -1;
                    });
                    // IDs are reset in a separate pass after the stock lookup has finished,
                    // because that lookup builds its dictionary from item.ID.
                    target.Products.ForEach(item =>
                    {
                        item.ID = 0;/*ID*/
                    });
                    // With no material rows, cost price and workshop lookups are skipped entirely.
                    if (target.MaterialDetails.Count > 0)
                    {
                        // One entry per material row, pairing warehouse, product and the main-unit
                        // return quantity for the batch cost-price query.
                        var ptypeKtypeDtos = new List<PtypeKtypeDto>();
                        target.MaterialDetails.ForEach(item =>
                        {
                            item.InOrOut = Convert.ToInt32(InOrOutEnum.In);
                            // TaskBillID is narrowed to int here. A value above int.MaxValue would
                            // overflow, which would break the workshop-quantity match keyed by ID.
                            item.ID = (int)item.TaskBillID;
                            item.BillNumberID = item.TaskBillNumberID;
                            //显示最后一次自定义项数据
                            qupro.SetUserDefineDetailsDataBinder(getDetails, item, Convert.ToInt32(InOrOutEnum.In));
                            item.BillNumberID = -1;
                            var pk = new PtypeKtypeDto()
                            {
                                KID = item.KID,
                                PID = item.PID,
                                QTY = item.BackMQty
                            };
                            ptypeKtypeDtos.Add(pk);
                        });
                        // A single batch call prices all material rows. An empty result leaves
                        // every row's loaded price and total unchanged.
                        IHashObjectList retCostPricesBill = PublicAppService.GetCostPriceBatch(ptypeKtypeDtos.ToList());
                        if (retCostPricesBill.Count > 0)
                        {
                            foreach (var obj in target.MaterialDetails)
                            {

                                // Prices are matched per row on both pid and kid. When several
                                // results match, the first one wins.
                                var srctTockQuery = retCostPricesBill.Where(item => item.GetValue<int>("pid", 0) == obj.PID && item.GetValue<int>("kid", 0) == obj.KID);
                                var srcStock = srctTockQuery.FirstOrDefault();
                                if (srcStock != null)
                                {
                                    obj.CostPrice = srcStock.GetValue<decimal>("costprice", 0.0m);
                                    // The line total is cost price times the returned main-unit
                                    // quantity, rounded through ToTotal. For example, 2.5 × 4
                                    // gives 10.
                                    obj.CostTotal = (obj.CostPrice * obj.BackMQty).ToTotal();
                                }
                            }
                        }
                        //工作台量
                        var workShopData = MultGoodsWorkShopsQTY(target);
                        // The workshop dictionary was built after IDs were set to TaskBillID, so
                        // these lookups use the same keys.
                        target.MaterialDetails.ForEach(item =>
                        {
                            PtypeStockDto stock21Dto;
                            if (workShopData.TryGetValue(item.ID, out stock21Dto))
                            {
                                item.WorkShopQty = stock21Dto.WorkShopQty;
                            }
                        });
                        // IDs are cleared only after the workshop lookup, which depends on them.
                        target.MaterialDetails.ForEach(item =>
                        {
                            item.ID = 0;/*ID*/
                        });
                    }
                    #endregion

                    target.GridType = userConfig.Gridtype;
                    // The header is also marked unsaved and retyped as a return bill, although the
                    // data came from a task bill.
                    target.BillNumberID = -1;
                    target.BillType = BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE;
                    // The commit comes only after all enrichment succeeds. Any exception above
                    // skips it and reaches a rollback instead.
                    db.Commit();
                    return target;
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

        #region 单据审核方法
        /// <summary>
        /// Rejects a null or unsaved input, writes the audit record, logs it, tries maker approval,
        /// and posts automatically when the bill is approved, not a draft and auto-posting is
        /// enabled.
        /// </summary>
        public BillResultOutput Auditing(SelfMadeMaterialBackBillIndexDto input)
        {
            #region 参数检查
            if (input == null)
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "SelfMadeMaterialBackBillIndexDto")
                });
            // Only bills that have been saved, with a positive bill number, can be submitted for
            // audit.
            if (input.BillNumberID <= 0)
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            // The mapping is configured on every call. MaterialTotalQty is the sum of detail Qty;
            // for example, details with 3 and 2 give 5.
            var configuration = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SelfMadeMaterialBackBillIndexDto, AuditingReasonParams>()
                .ForMember(a => a.MaterialTotalQty, b =>
                    b.MapFrom(src => src.Details.Sum(c => c.Qty)));
                configExpression.CreateMap<SelfMadeMaterialBackBillDetailDto, AuditingReasonDetailsParams>();
            });
            //单号表关的值赋予审核原因
            var Reason = configuration.CreateMapper().Map<AuditingReasonParams>(input);
            //审核产品明细
            var dicproduct = new List<AuditingReasonDetailsParams>();
            // Only the name and row index of each product are passed to the audit.
            foreach (var item in input.Products)
            {
                var ar = new AuditingReasonDetailsParams();
                ar.Fullname = item.FullName;
                ar.__RowIndex = item.__RowIndex;
                dicproduct.Add(ar);
            }
            //审核材料明细
            var dicmaterial = new List<AuditingReasonDetailsParams>();
            // Material rows are reduced the same way, to name and row index.
            foreach (var item in input.Details)
            {
                var de = new AuditingReasonDetailsParams();
                de.Fullname = item.FullName;
                de.__RowIndex = item.__RowIndex;
                dicmaterial.Add(de);
            }

            // Products go into Details and material rows into SourceDetails of the audit reason.
            Reason.Details = dicproduct;
            Reason.SourceDetails = dicmaterial;

            //绑定用户自定义项信息
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, Reason.UserDefineIndex);
            // Header and detail user-defined values are copied from the input into the reason, so
            // audit conditions can use them.
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, Reason.UserDefineDetail);

            #endregion

            #region 保存审核体现

            // The audit provider is resolved from the container on each call instead of being
            // injected.
            var writeDone = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(Reason);

            // When the audit write raises an exception, the bill stays saved as a draft and the
            // method returns an error without running maker approval.
            if (writeDone.Result(AuditingResult.Error))
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = Reason.BillNumberId,
                    State = BillHandleState.Exception,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{writeDone.Msg}"
                });

            //原单据记录审核审核记录
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate
            , 0, 0
            , input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.Auditing, true);

            #endregion

            #region 制单人审核

            // Maker approval is attempted only after the audit record was written without error
            // and the Auditing log entry was recorded.
            var makerAuditResult = IocManager.Resolve<IBillAuditingActionManager>().MakerAudit(
                new AuditingWayOfMakerParams
                {
                    BillNumberID = input.BillNumberID,
                    BillType = input.BillType,
                    Maker = input.Maker

                });
            //是否启动 单据审核自动过帐
            #region

            if (writeDone.IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
            {
                //制单人能审核
                //原单据记录审核意见
                RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate
                , 0, 0
                , input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.AuditedPass, true);
                //如果是非草稿保存则进行过账审核单据自动过账
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    //原单据记录过账信息
                    var passDone = SavePass(input);
                    // The AutoPass log entry is written only when posting returned WithOk. Either
                    // way, the posting result is returned to the caller.
                    if (passDone.Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode,
                            input.BillDate, 0,
                            0, input.EID, input.DID,
                            input.Details.Sum(a => a.CostTotal), BillOperationType.AutoPass, false);
                    }
                    // The audit status and bill number are stamped onto the result whether or not
                    // posting succeeded.
                    passDone.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    passDone.Result.BillNumberid = input.BillNumberID;
                    return passDone;
                }
            }
            #endregion

            #endregion

            #region 反馈界面信息

            // The message reports no audit needed, audit completed, or submitted for audit,
            // checked in that order.
            var done = writeDone.Result(AuditingResult.NotMatchConditions) ? "\n 单据无需审核！"
                : input.Draft == false && writeDone.IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass ? "\n 单据审核完成！" : "\n 单据已经提交审核！";
            // On the non-posting path the result is always a success, with the audit flow
            // information placed in MetaData.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = Reason.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = writeDone.Msg,//审核流程信息
                Message = $"编号为：{input.BillCode}的单据保存成功！{done}"
            });

            #endregion

        }

        #endregion

        /// <summary>
        /// 前台过账
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            // Any DTO other than this bill's index DTO is rejected by throwing.
            if (!(obj is SelfMadeMaterialBackBillIndexDto))
            {
                // The message names the expected DTO type via nameof and is marked with the
                // Exception state and WithError type.
                throw new BillHandleResultException(new BillHandleResult { Message = "参数{0}错误。".FormatString(nameof(SelfMadeMaterialBackBillIndexDto)), State = BillHandleState.Exception, Type = MsgType.WithError });
            }
            // After the type check the cast cannot yield null, so the provider always receives a
            // typed DTO.
            return savePassProvider.SavePass(obj as SelfMadeMaterialBackBillIndexDto);
        }
        /// <summary>
        /// Posts a bill on a caller-supplied db context instead of opening its own connection.
        /// </summary>
        public BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj)
        {
            // The entity is built from the converted bill type and the bill number, then given the
            // stype, poster and post time.
            PassBillIndexEntity pass = new PassBillIndexEntity(obj.BillType.ToInt(), obj.BillNumberID);
            pass.SID = obj.SID;
            pass.Poster = obj.Poster;
            pass.PostTime = obj.PostTime;
            return savePassProvider.Pass(dbContext, pass);
        }

        /// <summary>
        /// 生产退料单，获取工序相关的领料单
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="db"></param>
        public void GenerateProcedureMaterial(SelfMadeMaterialBackBillIndexDto dto, IDbContext db)
        {
            // Only products whose ProcedureType is above 1 get procedure material built from the
            // matching detail rows.
            if (dto.Products.Any(a => a.ProcedureType > 1))
            {
                // Products with ProcedureType above 1 are selected once here and reused for both
                // the flow query and the loop.
                var matProductsList = dto.Products.Where(a => a.ProcedureType > 1).ToList();

                // Flow rows for all these products' task bill numbers are fetched in one query on
                // the caller's connection.
                var flows = GetTaskProcedureFlows(db, matProductsList.Select(a => a.TaskBillNumberID).ToList());
                int N = 0;
                matProductsList.ForEach(a =>
                {
                    // The counter restarts for each product, so row indexes start again at 0
                    // within each product's procedure material.
                    N = 0;
                    a.ProcedureMaterial = new List<SelfMadeMaterialBillProductMaterialQtyDto>();
                    // A detail belongs to the product when it has a positive procedure and task
                    // row and shares the product's RelativeProductRowID.
                    var details = dto.Details.Where(b => b.ProcedureID > 0 && b.TaskBillID > 0 && a.RelativeProductRowID == b.RelativeProductRowID)
                        .ToList();
                    details.ForEach(item =>
                    {
                        // One entry is created per distinct ProcedureID within each product group.
                        // N numbers these entries from 0 for each product.
                        if (!a.ProcedureMaterial.Any(t => t.ProcedureID == item.ProcedureID))
                        {
                            var materialProcedure = a.ProcedureMaterial;
                            // FromBillId comes from the flow row matching the product's task bill
                            // number and the detail's task bill type and row. Qty is the product's
                            // quantity, not the detail's.
                            materialProcedure.Add(new SelfMadeMaterialBillProductMaterialQtyDto()
                            {
                                FromBillId = flows.SingleOrDefault(f => f.billnumberid == a.TaskBillNumberID && f.billtype == item.TaskBillType && f.billid == item.TaskBillID).id,
                                FromBillnumberId = a.TaskBillNumberID,
                                FromBillType = (BillType)a.TaskBillType,
                                ProcedureID = item.ProcedureID,
                                Qty = a.Qty,
                                Remarks = "",
                                __RowIndex = N++
                            });
                        }
                    });
                });
            }
        }

        #region public 工艺投料单模型转换

        /// <summary>
        /// Creates a return bill from a task order: a new-bill header, the task's eligible rows, a
        /// generated code, product grouping, and material rows linked to their products.
        /// </summary>
        public SelfMadeMaterialBackBillIndex_LoadBillDto GenSelfMadeMaterialBackBill(long billnumberID)
        {
            // The template supplies header defaults such as date, maker and stype, which
            // LoadSelfMadeTaskBill copies into the result.
            var tempDto = PublicAppService.NewBill(BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE);
            // The generated bill copies the new-bill header, including its bill date, and then has
            // its code computed from the loaded task data.
            var dto = LoadSelfMadeTaskBill(billnumberID, tempDto);
            // Code inputs are mapped from the loaded bill and then overridden with this bill type,
            // the template date, and the workshop and warehouse names.
            var param = dto.MapTo<BillCodeDto>();
            param.BillType = BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE;
            param.BillDate = tempDto.BillDate;
            param.wfullname = dto.WOutFullName;
            param.KFullName = dto.KInFullName;
            dto.BillCode = PublicAppService.GetBillCode(param);

            // Starts at -1, so the first group index assigned is 0.
            var relativeProductRowID = -1;
            Dictionary<long, int> dkey = new Dictionary<long, int>();
            int key;
            foreach (var item in dto.Products)
            {
                if (dkey.Keys.Contains(item.TaskBillID))
                {
                    key = dkey[item.TaskBillID];
                }
                else
                {
                    // Each distinct TaskBillID gets a sequential group index starting at 0. For
                    // example, TaskBillIDs 50, 50, 51 become indices 0, 0, 1.
                    key = ++relativeProductRowID;
                    dkey.Add(item.TaskBillID, key);
                }
                item.RelativeProductRowID = key;
            }

            // The detail list is rebuilt from MaterialDetails and replaces whatever Details held.
            var detail = new List<SelfMadeMaterialBackBillDetailDto>();

            foreach (var item in dto.MaterialDetails)
            {
                // Material rows whose ProductDetailID matches no product's TaskBillID are dropped
                // from the generated detail list.
                if (dkey.Keys.Contains(item.ProductDetailID))
                {
                    item.RelativeProductRowID = dkey[item.ProductDetailID];

                    // Each kept row is mapped to the detail DTO after its group index is set, so
                    // the mapped copy carries the index.
                    var mtemp = item.MapTo<SelfMadeMaterialBackBillDetailDto>();
                    // Every generated detail row is tagged with the same fixed MaterialSource
                    // value.
                    mtemp.MaterialSource = "调单";
                    detail.Add(mtemp);
                }
            }
            dto.Details = detail;
            return dto;
        }

        /// <summary>
        /// Loads the task bill and checks that it exists, is audited, is not stopped and has
        /// returnable rows. Each failure throws a plain Exception with its own message.
        /// </summary>
        private SelfMadeMaterialBackBillIndex_LoadBillDto LoadSelfMadeTaskBill(long billnumberID,
            BillHeaderDto header)
        {
            var loadParam = new LoadBillInputDto()
            {
                BillNumberID = billnumberID,
                BillType = BillType.SELFMADE_TASKBILL_VCHTYPE
            };
            // The task service is resolved from the container, and its LoadBill returns the task
            // order with its details.
            var returnData = IocManager.Resolve<ISelfMadeTaskAppService>().LoadBill(loadParam);
            //采购任务单绑定检查
            if (returnData.BillNumberID <= 0)
            {
                throw new Exception("单据不存在，生单失败!");
            }
            if (!returnData.IfAudit)
            {
                throw new Exception("单据未审核，生单失败!");
            }
            if (returnData.IsStop)
            {
                throw new Exception("任务单已中止，生单失败!");
            }
            // A task row is eligible only when it is not stopped, is marked for material
            // reference, and still has MaterialQty greater than UseQty. For example, material 10
            // and used 10 means the row is excluded.
            var billitems = returnData.Details.Where(a => a.IsStop == false && a.IsMaterialRefer == true
                                                                           && a.MaterialQty - a.UseQty > 0).Select(a => a.ID);
            // Count runs the deferred Where query. The query runs again whenever billitems is
            // enumerated, such as in the Join below.
            if (billitems.Count() <= 0)
            {
                throw new Exception("无可生成退料单数据，生单失败!");
            }
            // Header values come from the template, while employee, department, explanation and
            // workshop come from the task order.
            var outputEntity = new SelfMadeMaterialBackBillIndex_LoadBillDto();
            outputEntity.BillDate = header.BillDate;
            outputEntity.BillType = header.BillType;
            outputEntity.BillNumberID = header.BillNumberId;
            outputEntity.Maker = header.Maker;
            outputEntity.MakerName = header.MakerName;
            // ImportType -888 tags the header as generated from a task order.
            outputEntity.ImportType = -888;
            outputEntity.Draft = true;
            outputEntity.SID = header.SID;
            outputEntity.SFullName = header.SFullName;
            outputEntity.EID = returnData.EID;
            outputEntity.EFullName = returnData.EFullName;
            outputEntity.DID = returnData.DID;
            outputEntity.DFullName = returnData.DFullName;
            outputEntity.Explain = returnData.Explain;
            outputEntity.WOutID = returnData.WID;
            outputEntity.WOutFullName = returnData.WFullName;
            outputEntity.IfGetLastMatr = 0;
            outputEntity.OtherInOutType = 1;
            outputEntity.OtherTypeFullName = "基本生产";

            #region 自定义项选择器绑定

            var qupro = new QueryBillUserDefineDataProvider();
            var quInDto = new QueryBillSelectorIndexDto();
            quInDto.BillNumberId = returnData.BillNumberID;
            quInDto.BillType = returnData.BillType;
            quInDto.DId = returnData.DID;
            quInDto.EId = returnData.EID;
            // Header user-defined data is read from the task bill and bound onto the new header.
            qupro.UserDefineIndexDataBind(quInDto, outputEntity);
            #endregion

            #region 根据商品型号和规格参照价格体系规则参照

            // For example, eligible row IDs 5 and 6 give idstr "5,6", which goes to both stored
            // procedures and the user-defined lookup.
            var idstr = string.Join(",", billitems); var cvnumber = returnData.BillNumberID.ToString();
            #region 生产任务单明细参照到领料单明细
            using (var db = dbFactory.Create())
            {
                // The product procedure receives the task bill number, the template's bill type
                // and the eligible row IDs.
                var param = new SqlDbParameters();
                {
                    param.Add("@BillNumberID", cvnumber);
                    param.Add("@BillType", outputEntity.BillType);
                    param.Add("@DetailID", idstr);
                }

                // The query runs in the connection's current transaction and uses stored procedure
                // command type.
                var Products = db.Query<SelfMadeMaterialBackBill_Product_LoadBillDto>("Web_LoadBill_Product_TaskBillDetail",
               param, db.Transaction, true, null, System.Data.CommandType.StoredProcedure
               ).ToList();
                //工艺流程
                var matPro = new ProcedureMaterialProvider();
                // The task bill type is the source, and inbilltype marks the return bill type as
                // the target.
                var procedureMaterialList = matPro.GetProcedureMaterial(new ProcedureMaterialProvider_InParams
                {
                    BillNumberID = cvnumber,
                    billtype = Convert.ToInt32(BillType.SELFMADE_TASKBILL_VCHTYPE),
                    DetailID = idstr,
                    inbilltype = Convert.ToInt32(BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE)
                }, db);

                Products.ForEach(item =>
               {
                   if (item.ProcedureType != 0)
                   {
                       matPro.SetProcedureMaterial(procedureMaterialList, item, Convert.ToInt32(InOrOutEnum.Out));
                   }
               });
                // Products are set before the material query, so both lists are on the header
                // before the enrichment below.
                outputEntity.Products = Products;

                // Material rows are selected by the eligible row ID list alone, with the return
                // bill type as the second parameter.
                var Details = db.Query<SelfMadeMaterialBackBill_Material_LoadBillDto>("Web_LoadBill_Material_TaskBillDetail",
                    new { idlist = idstr, billtype = (int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE }, db.Transaction, true, null, System.Data.CommandType.StoredProcedure
                    ).ToList();

                outputEntity.MaterialDetails = Details;
            }

            var detail2 = new QueryBillUserDefineDetailsDto();
            var ids = idstr;
            // As in LoadTaskBill, the bill number is 0 and the Ids list narrows the lookup.
            detail2.BillNumberId = 0;
            detail2.BillType = returnData.BillType;
            //处理ID列表

            if (outputEntity.Products.Count > 0)
            {
                foreach (var item in outputEntity.Products)
                {
                    // This has the same comma rule as the task-bill path. With idstr "5,6" and
                    // product TaskBillIDs 7 and 8, ids becomes "5,6,7,8". Repeated IDs are kept as
                    // duplicates.
                    ids = ids + "," + item.TaskBillID.ToString();
                }
            }

            if (ids != "")
            {
                // If idstr were empty and products existed, ids would start with a comma and
                // Convert.ToInt32 would throw. The earlier check that billitems is non-empty keeps
                // idstr populated.
                detail2.Ids = ids.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
            }
            // One query serves both product and material bindings.
            var getDetails = qupro.GetDetailsData(detail2);
            //库存量
            if (outputEntity.Products.Count > 0)
            {
                // This path uses the all-stocks query, while LoadTaskBill uses
                // MultGoodsStocksQTYAndVirtualStockQty.
                var stockData = MultGoodsStocksQTYAndVirtualStockAllQty(outputEntity);
                outputEntity.Products.ForEach(item =>
                {
                    item.InOrOut = Convert.ToInt32(InOrOutEnum.Out);
                    // ID and bill number hold task values only while the binder and the stock
                    // lookup run, and are reset at the end of this same pass.
                    item.ID = item.TaskBillID;
                    item.BillNumberID = item.TaskBillNumberID;
                    qupro.SetUserDefineDetailsDataBinder(getDetails, item, Convert.ToInt32(InOrOutEnum.Out));
                    PtypeStockDto stock10Dto;
                    if (stockData.TryGetValue(item.ID, out stock10Dto))
                    {
                        item.AccountQty = stock10Dto.AccountQTY;
                    }
                    item.BillNumberID = -1;
                    item.ID = 0;
                });
            }

            if (outputEntity.MaterialDetails.Count > 0)
            {
                List<StockDto> list = null;
                StockDto onlyStock = null;
                CargoStockDto onlyStockDefaultCargo = null;

                // Warehouses are queried only when no material row has a warehouse. If exactly one
                // warehouse exists, it becomes the default below. If there are zero or several,
                // rows keep KID 0.
                if (outputEntity.MaterialDetails.Where(a => a.KID > 0).Count() <= 0)
                {
                    // The full warehouse list is fetched only in this case; otherwise list stays
                    // null and no default warehouse is chosen.
                    list = PublicAppService.QueryStock();
                }

                if (list != null && list.Count == 1)
                {
                    onlyStock = list.FirstOrDefault();
                    // The only warehouse's default cargo is fetched once and reused for every row
                    // below.
                    onlyStockDefaultCargo = PublicAppService.GetDefaultCargo(onlyStock.Kid);
                }
                // These two lists feed the warehouse and the workshop cost queries. Only the
                // workshop list is sent in this method.
                var ptypeKtypeDtos = new List<PtypeKtypeDto>();
                var ptypeWtypeDtos = new List<PtypeWtypeDto>();

                outputEntity.MaterialDetails.ForEach(item =>
                {
                    // Material rows are the inbound side, opposite to the products.
                    item.InOrOut = Convert.ToInt32(InOrOutEnum.In);
                    item.ID = (int)item.TaskBillID;
                    item.BillNumberID = item.TaskBillNumberID;
                    // The quantities to return are copied into MQty and Qty so the generated bill
                    // opens with the returnable amounts already filled in.
                    item.MQty = item.BackMQty;
                    item.Qty = item.BackQty;
                    if (item.KID <= 0)
                    {
                        if (onlyStock != null)
                        {
                            item.KID = onlyStock.Kid;
                            item.KFullName = onlyStock.Kfullname;
                            // This assumes GetDefaultCargo returned a value for the only
                            // warehouse. A null result would throw here.
                            item.CargoID = onlyStockDefaultCargo.CargoID;
                            item.CargoFullName = onlyStockDefaultCargo.CargoFullName;
                        }
                    }
                    if (item.KID > 0)
                    {
                        // The header's incoming warehouse takes the first material row that has a
                        // warehouse. Later rows do not overwrite it.
                        if (outputEntity.KInID <= 0)
                        {
                            outputEntity.KInID = item.KID;
                            outputEntity.KInFullName = item.KFullName;
                        }
                    }
                    var pk = new PtypeKtypeDto()
                    {
                        KID = item.KID,
                        PID = item.PID,
                        QTY = item.BackMQty
                    };
                    ptypeKtypeDtos.Add(pk);

                    // Workshop and product pairs for the workshop cost-price batch below.
                    var pw = new PtypeWtypeDto()
                    {
                        WID = item.WID,
                        PID = item.PID
                    };
                    ptypeWtypeDtos.Add(pw);
                });
                //工作台量
                var workShopData = MultGoodsWorkShopsQTY(outputEntity);
                // Rows still hold task IDs and bill numbers here, as the binder and the workshop
                // lookup need, and both are reset at the end of this pass.
                outputEntity.MaterialDetails.ForEach(item =>
                {
                    //显示最后一次自定义项数据
                    qupro.SetUserDefineDetailsDataBinder(getDetails, item, Convert.ToInt32(InOrOutEnum.In));
                    PtypeStockDto stock21Dto;
                    if (workShopData.TryGetValue(item.ID, out stock21Dto))
                    {
                        item.WorkShopQty = stock21Dto.WorkShopQty;
                    }
                    item.ID = 0;
                    item.BillNumberID = -1;
                });

                //工作台价格
                #region 获取成本价
                var retCostPricesBill = PublicAppService.GetWorkShopCostPriceBatch(ptypeWtypeDtos.ToList());
                // Prices are matched per row on pid and wid, and the first match wins.
                if (retCostPricesBill.Count > 0)
                {
                    foreach (var obj in outputEntity.MaterialDetails)
                    {
                        var srctTockQuery = retCostPricesBill.Where(item => item.GetValue<int>("pid", 0) == obj.PID && item.GetValue<int>("wid", 0) == obj.WID);
                        var srcStock = srctTockQuery.FirstOrDefault();
                        if (srcStock != null)
                        {
                            obj.CostPrice = srcStock.GetValue<decimal>("workshopcostprice", 0.0m);
                            // This uses the workshop cost price rather than the warehouse cost.
                            // Rows with no matching pid and wid keep their loaded price and total.
                            obj.CostTotal = (obj.CostPrice * obj.BackMQty).ToTotal();
                        }
                    }
                }
                #endregion
            }
            // Without products no comment is set, and the header keeps whatever Comment value it
            // already had.
            if (outputEntity.Products != null && outputEntity.Products.Count > 0)
            {
                // The comment is built from the first product's name.
                outputEntity.Comment = $"由生产任务单【{returnData.BillCode}】生成【{outputEntity.Products.FirstOrDefault().FullName}】领料单：{header.MakerName}";
            }
            // Row IDs and bill numbers have been reset to 0 and -1, but the header keeps the
            // template's BillNumberID.
            return outputEntity;
            #endregion
            #endregion
        }

        /// <summary>
        /// 获得工序工艺流程
        /// </summary>
        /// <param name="db"></param>
        /// <param name="billnumnberids"></param>
        /// <returns></returns>
        private List<dynamic> GetTaskProcedureFlows(IDbContext db, List<long> billnumnberids)
        {
            // Task rows are left-joined to their procedure flows on bill number, type, product row
            // and procedure, so a task row with no flow still returns with a null flow id.
            var sql = @"select a.billnumberid,a.billtype,a.id billid,b.id from Bill_SelfMadeTaskBill a
                       left join Bill_SelfMadeTaskBill_ProcedureFlow b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.RelativeProductRowID=b.RelativeProductRowID and a.ProcedureID=b.ProcedureID
                        where a.billnumberid in (select a from dbo.f_split(@ids,',')) and a.billtype=701;";
            // Task bill numbers are joined into one comma-separated string, which the query splits
            // back with dbo.f_split.
            var param = new { ids = string.Join(",", billnumnberids) };
            var flows = db.Query(sql, param, db.Transaction).ToList();

            return flows;
        }

        #endregion
    }
}
