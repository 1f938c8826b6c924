/*
 * Serves the subcontract material-issue bill: it creates a blank bill, loads a saved one, builds
 * one from a subcontract task bill, submits it for audit and posts it. The load paths read header,
 * product and material rows, through stored procedures or the domain service. They then attach
 * custom-field values and current stock quantities, matched by row id; MultGoodsStocksQTY serves
 * material rows and MultGoodsStocksQTYAndVirtualStockQty serves product rows. Saving, posting and
 * full modification go to the save-pass provider. Auditing runs pre-audit checks, writes operation
 * logs, and can post at once through SavePass. Rows copied from a task bill briefly take the task
 * row's ids for these lookups, then are reset to id 0 and bill number -1 so they save as new rows.
 */
namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using AutoMapper;
    using Galbenia.Dependency;
    using Galbenia.Web.Script;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.Core.Dogs;
    using TelriDor.Web.Core.NumericCalculator;
    using DbConnection;
    using Logger.BillOperationLog;
    using Models;
    using Models.Auditing;
    using BillPublicService.BillCodes;
    using BillPublicService.Auditing;
    using BillPublicService.Common;
    using BillPublicService.Common.Dto;
    using BillPublicService.AppServices;
    using BillPublicService.Serial;
    using BillPublicService.UserDefine;
    using Galbenia.AutoMappers;
    using Config;
    using Dtos.LoadBill;
    using Dtos.Save;
    using FrameWorks;
    using Manufacture.Core.Domain.SubcontractMaterial;
    using Manufacture.Core.Application.SubcontractTask;
    using Web.Logger;

    /// <summary>
    /// 委外发料单应用服务
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_MATERIALBILL_VCHTYPE")]
    public class SubcontractMaterialAppService : BillBaseAppProvider, ISubcontractMaterialAppService
    {
        /// <summary>
        /// 领域层服务
        /// </summary>
        protected readonly ISubcontractMaterialDomainService domainService;

        /// <summary>
        /// 单据应用通用方法
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// 通用公共应用服务
        /// </summary>
        public BillPublicService.Common.IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Connection factory taken from the configuration in the constructor; LoadTaskBill,
        /// LoadBill and LoadSubcontractTaskBill each open their own connection from it.
        /// </summary>
        public DbConnection.IDbContextFactory dbFactory { get; set; }

        protected IDogsAppService dogService;

        /// <summary>
        /// Handles the actual persistence: Save, SavePass, AllModify and Pass all hand their work
        /// to this provider.
        /// </summary>
        private SubcontractMaterialBillSavePassProvider savePassProvider;

        /// <summary>
        /// Mapper resolved from the container in the constructor rather than injected; it turns
        /// loaded bills into save or full-modify DTOs.
        /// </summary>
        protected IGalbeniaObjectMapper _mapper;

        /// <summary>
        /// 构造方法
        /// </summary>
        public SubcontractMaterialAppService(IBillAppConfiguration configuration, ISubcontractMaterialDomainService domainService
            , BillPublicService.Common.IPublicAppService PublicAppService
            , SubcontractMaterialBillSavePassProvider savePassProvider)
            : base(configuration)
        {
            // Must be assigned before BillAppUtils is built two lines below, because that helper
            // receives this factory.
            this.dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            // Built here rather than injected; it supplies the default store clerk, the bill-code
            // manager and the custom-field binders used below.
            this.billAppUtils = new BillAppUtils(base.Logger, this.defineManager, this.dbFactory, this.session);
            this.PublicAppService = PublicAppService;
            this.savePassProvider = savePassProvider;
            this._mapper = IocInstance.Resolve<IGalbeniaObjectMapper>("");
        }

        /// <summary>
        /// 保存草稿
        /// </summary>
        public BillResultOutput Save(SubcontractMaterialBillIndex_SaveDto input)
        {
            // Draft saving has no logic of its own here; validation and persistence belong to the
            // save-pass provider.
            return this.savePassProvider.Save(input);
        }

        /// <summary>
        /// Builds an unsaved bill header in memory: current user as maker, today's date, the
        /// default store clerk and a freshly generated bill code, with Draft set to true.
        /// </summary>
        public SubcontractMaterialBillIndex_LoadBillDto NewBill(LoadBillInputDto input)
        {
            var entity = new SubcontractMaterialBillIndex_LoadBillDto();
            entity.Maker = this.session.UserId;
            entity.MakerName = this.session.UserName();
            // The formatted date string also feeds bill-code generation below, so code and header
            // carry the same date.
            entity.BillDate = DateTime.Now.FormatCN();
            var stype = this.billAppUtils.GetDefaultStype();
            entity.SID = stype.SID;
            entity.SFullName = stype.SFullname;

            var billCodeParam = new GetBillCodeEntity();
            billCodeParam.BillType = input.BillType;
            billCodeParam.BillNumberID = input.BillNumberID;
            billCodeParam.BillDate = entity.BillDate;
            billCodeParam.SID = entity.SID;
            // Only a non-admin user without the employee-editing setting has their own name and
            // department passed to code generation; anyone else leaves these fields unset.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                billCodeParam.EFullName = SessionManager.UserName;
                billCodeParam.DFullName = UserInfoSetting.DepartmentName;
            }

            billCodeParam.MakerName = SessionManager.UserName;

            // The code is generated now, before any save, from bill type, number id, date, clerk
            // and the names set above.
            entity.BillCode = this.billAppUtils.BillCodeManager.GetBillCode(billCodeParam);
            entity.GridType = this.userConfig.Gridtype;
            entity.Draft = true;

            // When no in/out type is configured for the bill type, info is null and the two type
            // fields keep their defaults.
            var info = this.PublicAppService.GetBillOtherInOutType(input.BillType);
            if (info != null)
            {
                // Reads the id and fullname entries, giving 0 and an empty name as fallbacks.
                entity.OtherInOutType = info.GetValue("id", 0);
                entity.OtherTypeFullName = info.GetValue("fullname", "");
            }

            return entity;
        }

        /// <summary>
        /// Loads a bill prepared by the domain service from the task rows named in orderID, inside
        /// a transaction that is committed on success and rolled back on any exception before
        /// rethrowing.
        /// </summary>
        public SubcontractMaterialBillIndex_LoadBillDto LoadTaskBill(string billnumberID, int BillType, string orderID)
        {
            //新增事务相关
            using (var connection = this.dbFactory.Create())
            {
                // The domain service and the lookups below all run under this one transaction.
                connection.BeginTransaction();
                try
                {
                    var tmporderID = orderID;
                    var context = new DomainEntityContext(connection);
                    var entity = this.domainService.LoadTaskBill(context, billnumberID, BillType, orderID);
                    var userDefineDataProvider = new QueryBillUserDefineDataProvider();
                    var dto = new QueryBillSelectorIndexDto();
                    dto.BillNumberId = entity.BillNumberID;
                    dto.BillType = entity.BillType;
                    dto.DId = entity.DID;
                    dto.EId = entity.EID;
                    dto.KId = entity.KOutID;
                    dto.BId = entity.BID;
                    dto.DealBId = entity.DealBID;
                    // Header custom fields are bound only when the loaded entity already has a
                    // positive bill number.
                    if (dto.BillNumberId > 0)
                    {
                        userDefineDataProvider.UserDefineIndexDataBind(dto, entity);
                    }
                    QueryBillUserDefineDetailsDto getDetailDto = new QueryBillUserDefineDetailsDto();

                    // Number 0 because the custom-field rows are fetched by the id list below, not
                    // by this bill's number.
                    getDetailDto.BillNumberId = 0;
                    getDetailDto.BillType = entity.BillType;

                    if (entity.Products.Count > 0)
                    {
                        foreach (var item in entity.Products)
                        {
                            // Builds a comma list starting with orderID, then each product's
                            // TaskBillID. For example, orderID "12,15" with two products whose
                            // TaskBillID values are 3 and 4 gives "12,15,3,4". The custom-field
                            // details are fetched once for all of these ids. If orderID starts
                            // empty, no leading comma is added.
                            tmporderID = string.IsNullOrEmpty(tmporderID) ? item.TaskBillID.ToString() : tmporderID + "," + item.TaskBillID.ToString();
                        }
                    }
                    if (tmporderID != "")
                    {
                        // Each piece goes through Convert.ToInt32, so every id must parse as an
                        // int.
                        getDetailDto.Ids = tmporderID.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
                    }
                    // One query returns custom-field data for every collected id; the loops below
                    // pick out each row's values.
                    var getDetails = userDefineDataProvider.GetDetailsData(getDetailDto);
                    if (entity.Products.Count > 0)
                    {
                        // Each product briefly takes its task row's id and bill number so the
                        // binder (flag 0 for products) finds that task row's custom fields. It is
                        // then set to id 0 and bill number -1 so it saves as a new row.
                        entity.Products.ForEach(item =>
                        {
                            item.InOrOut = 0;
                            item.ID = item.TaskBillID;
                            item.BillNumberID = item.TaskBillNumberID;
                            userDefineDataProvider.SetUserDefineDetailsDataBinder<SubcontractMaterialBill_Product_LoadBillDto>(
                                getDetails, item, 0);
                            item.ID = 0;
                            item.BillNumberID = -1;
                        });
                    }


                    if (entity.Details.Count > 0)
                    {

                        // Built while material rows still have ID 0, so MultGoodsStocksQTY keys
                        // them by TaskBillID; the lookup below matches once ID is set to
                        // TaskBillID.
                        var stockData = this.MultGoodsStocksQTY(entity);
                        entity.Details.ForEach(item =>
                        {
                            item.InOrOut = 1;
                            // Cost price comes per row from product, warehouse and quantity, and
                            // the total is price times quantity; for example 2.5 times 4 gives 10
                            // before ToTotal rounding.
                            item.CostPrice = NumericCalculatorExtensions.ToPrice(PublicAppService.GetCostPrice(item.PID, item.KID, item.Qty));
                            item.CostTotal = NumericCalculatorExtensions.ToTotal(item.CostPrice * item.Qty);
                            item.ID = item.TaskBillID;
                            //库存
                            PtypeStockDto tmp;
                            // Rows with no stock entry keep their AccountQty as loaded.
                            if (stockData.TryGetValue(item.ID, out tmp))
                            {
                                item.AccountQty = tmp.AccountQTY;
                            }
                            item.BillNumberID = item.TaskBillNumberID;

                            userDefineDataProvider.SetUserDefineDetailsDataBinder<SubcontractMaterialBill_Material_LoadBillDto>(
                                getDetails, item, 1);
                            // Reset after binding, the same as products, so the material row is
                            // treated as new on save.
                            item.ID = 0;
                            item.BillNumberID = -1;
                        });
                    }

                    entity.GridType = this.userConfig.Gridtype;
                    // Bill number -1 and the fixed bill type mark the result as a new subcontract
                    // material bill, not the source bill.
                    entity.BillNumberID = -1;
                    entity.BillType = Models.BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE;
                    // Committed only after every lookup succeeds; any exception skips this and
                    // reaches the rollback below.
                    connection.Commit();
                    return entity;
                }
                catch (BillHandleResultException exp)
                {
                    // Both catch blocks act the same: roll back the transaction, then rethrow to
                    // the caller.
                    connection.Rollback();
                    throw exp;
                }
                catch (Exception exp)
                {
                    connection.Rollback();
                    throw exp;
                }
            }
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        public SubcontractMaterialBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            // Replaced by the queried header further down; this instance only stands until then.
            var output = new SubcontractMaterialBillIndex_LoadBillDto();

            //加载单据事务
            using (var connection = this.dbFactory.Create())
            {

                //方法一 元数据
                var billData = connection.Query<SubcontractMaterialBillIndex_LoadBillDto>(
                    "[Web_SubcontractMaterialIndexQuery]",
                    new { BillNumberID = input.BillNumberID, BillType = (int)input.BillType },
                    commandType: CommandType.StoredProcedure
                ).FirstOrDefault();
                // A missing header ends the load here, before details, products, custom fields or
                // serials are queried.
                if (billData == null)
                {
                    throw new FatalException("单据不存在！");
                }


                //明细数据
                var detailData = connection.Query<SubcontractMaterialBill_Material_LoadBillDto>(
                    "[Web_SubcontractMaterialBillDetailsQuery]",
                    new { BillNumberID = input.BillNumberID, BillType = (int)input.BillType },
                    commandType: CommandType.StoredProcedure
                ).ToList();

                //产品信息
                var productData = connection.Query<SubcontractMaterialBill_Product_LoadBillDto>(
                    "[Web_SubcontractMaterialBillProductsQuery]",
                    new { BillNumberID = input.BillNumberID, BillType = (int)input.BillType },
                    commandType: CommandType.StoredProcedure
                ).ToList();

                //单据自定义
                var userDefineDataProvider = new QueryBillUserDefineDataProvider();
                var dto = new QueryBillSelectorIndexDto();
                dto.BillNumberId = billData.BillNumberID;
                dto.BillType = billData.BillType;
                dto.DId = billData.DID;
                dto.EId = billData.EID;
                dto.KId = billData.KOutID;
                dto.BId = billData.BID;
                dto.DealBId = billData.DealBID;
                // Unlike LoadTaskBill, header custom fields are always bound here, since the
                // header came from a saved bill.
                userDefineDataProvider.UserDefineIndexDataBind(dto, billData);

                QueryBillUserDefineDetailsDto getDetailDto = new QueryBillUserDefineDetailsDto();
                // Keyed by the bill's own number, so rows keep their saved ids when custom fields
                // are bound.
                getDetailDto.BillNumberId = billData.BillNumberID;
                getDetailDto.BillType = billData.BillType;

                var getDetails = userDefineDataProvider.GetDetailsData(getDetailDto);

                //序列号
                var serPro = new SerialProvider();
                // Serial columns are read once for the whole bill and later applied only to
                // material rows.
                var serialList = serPro.GetSerialColumns(new SerialProvider_InParams()
                {
                    BillNumberId = input.BillNumberID.ToString(),//单据编号
                    billtype = input.BillType,//单据类型
                });

                //主表
                output = billData;

                //产品
                output.Products = productData;
                if (output.Products.Count > 0)
                {
                    // Products use the variant that also returns virtual stock, keyed by each
                    // product row's ID.
                    var stockData = this.MultGoodsStocksQTYAndVirtualStockQty(output);
                    output.Products.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        userDefineDataProvider.SetUserDefineDetailsDataBinder<SubcontractMaterialBill_Product_LoadBillDto>(
                            getDetails, item, 0);


                        var tmp = new PtypeStockDto();
                        // A product with no stock entry keeps its AccountQty from the query.
                        if (stockData.TryGetValue(item.ID, out tmp))
                        {
                            item.AccountQty = tmp.AccountQTY;
                        }
                    });
                }

                //原物料
                output.Details = detailData;
                if (output.Details.Count > 0)
                {
                    // Saved material rows have ID above 0, so MultGoodsStocksQTY keys them by ID
                    // and the lookup below matches.
                    var stockData = this.MultGoodsStocksQTY(output);
                    output.Details.ForEach(item =>
                    {
                        item.InOrOut = 1;
                        userDefineDataProvider.SetUserDefineDetailsDataBinder<SubcontractMaterialBill_Material_LoadBillDto>(
                            getDetails, item, 1);

                        // Serial columns are set on material rows only; product rows get none.
                        serPro.SetSerialColumns(serialList, item, 0);

                        var tmp = new PtypeStockDto();
                        if (stockData.TryGetValue(item.ID, out tmp))
                        {
                            item.AccountQty = tmp.AccountQTY;
                        }
                    });
                }

                // The grid type always comes from the current user's setting, not from the stored
                // bill.
                output.GridType = this.userConfig.Gridtype;
            }

            return output;
        }

        /// <summary>
        /// 审核
        /// </summary>
        public BillResultOutput Auditing(SubcontractMaterialBillIndex_SaveDto input)
        {
            // A null input returns an error result instead of throwing, unlike SavePass.
            if (input == null)
            {
                var errorMsg = string.Format("数据异常：{0}", "SubcontractMaterialBillIndex_SaveDto");
                return new BillResultOutput(new BillHandleResult { Type = MsgType.WithError, Message = errorMsg });
            }

            // Only a bill that already has a positive number, meaning it was saved first, can be
            // submitted for audit.
            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // Built on every call. MaterialTotalQty is the sum of material quantities, so rows of
            // 3 and 2.5 give 5.5; other members map by name.
            var optionBuider = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SubcontractMaterialBillIndex_SaveDto, AuditingReasonParams>()
                    .ForMember(a => a.MaterialTotalQty, b => b.MapFrom(src => src.Details.Sum(c => c.Qty)));

                configExpression.CreateMap<SubcontractMaterialBill_Material_SaveDto, AuditingReasonDetailsParams>();
            });

            var optionData = optionBuider.CreateMapper().Map<AuditingReasonParams>(input);
            List<AuditingReasonDetailsParams> optionDataProduct = new List<AuditingReasonDetailsParams>();
            // Product rows become the audit Details and carry only name and row index.
            foreach (var item in input.Products)
            {
                var newItem = new AuditingReasonDetailsParams();
                newItem.Fullname = item.FullName;
                newItem.__RowIndex = item.__RowIndex;
                optionDataProduct.Add(newItem);
            }
            List<AuditingReasonDetailsParams> optionDataMaterial = new List<AuditingReasonDetailsParams>();
            // Material rows become SourceDetails and carry the task bill number, type and row id
            // they came from.
            foreach (var item in input.Details)
            {
                var newItem = new AuditingReasonDetailsParams();
                newItem.Fullname = item.FullName;
                newItem.FromBillNumberId = item.TaskBillNumberID;
                newItem.FromBillType = item.TaskBillType;
                newItem.FromBillId = item.TaskBillID;
                newItem.__RowIndex = item.__RowIndex;
                optionDataMaterial.Add(newItem);
            }
            // Replaces whatever the mapper put in Details with the product rows built above.
            optionData.Details = optionDataProduct;
            optionData.SourceDetails = optionDataMaterial;
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, optionData.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, optionData.UserDefineDetail);

            //执行审核前验证
            var saveResult = this.IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(optionData);
            if (saveResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = optionData.BillNumberId,
                    State = (BillHandleState)BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{saveResult.Msg}",
                });
            }

            //记录日志
            this.RecordBillOperationLog(
                    input.BillNumberID,
                    (int)input.BillType,
                    input.BillCode,
                    input.BillDate,
                    input.DealBID,
                    input.BID ?? 0,
                    input.EID, input.DID,
                    input.Details.Sum(a => a.CostTotal),
                    BillOperationType.Pass,
                    true);

            //制单人审核
            var makerAuditResult = this.IocManager.Resolve<IBillAuditingActionManager>().MakerAudit(
                new AuditingWayOfMakerParams
                {
                    BillNumberID = input.BillNumberID,
                    BillType = input.BillType,
                    Maker = input.Maker
                });

            //审核后续操作
            if (saveResult.IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
            {
                // Logged only when verification and maker audit both succeed and the status is
                // AuditedPass.
                this.RecordBillOperationLog(
                    input.BillNumberID,
                    (int)input.BillType,
                    input.BillCode,
                    input.BillDate,
                    input.DealBID,
                    input.BID ?? 0,
                    input.EID,
                    input.DID,
                    input.Details.Sum(a => a.CostTotal),
                    BillOperationType.AuditedPass,
                    true);



                // Posting right after audit happens only for a non-draft bill when the auto-pass
                // limit setting is on.
                if (input.Draft == false && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    var passResult = this.SavePass(input);
                    // The second Pass log is written only when posting returns an OK message.
                    if (passResult.Result.Type == MsgType.WithOk)
                    {
                        this.RecordBillOperationLog(
                            input.BillNumberID,
                            (int)input.BillType,
                            input.BillCode,
                            input.BillDate,
                            input.DealBID,
                            input.BID ?? 0,
                            input.EID,
                            input.DID,
                            input.Details.Sum(a => a.CostTotal),
                            BillOperationType.Pass,
                            false);
                    }

                    // Audit status and bill number are stamped on the posting result whether or
                    // not posting itself succeeded, and that result is returned.
                    passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    passResult.Result.BillNumberid = input.BillNumberID;
                    return passResult;
                }
            }

            // Picks the message suffix: NotSet means no audit is needed; a non-draft that fully
            // passed counts as completed. Any other case, such as a draft that passed audit, reads
            // as submitted.
            var actionMsg = string.Empty;
            if (saveResult.Result(AuditingResult.NotSet))
            {
                actionMsg = "\n 单据无需审核！";
            }
            else if (input.Draft == false
                && saveResult.IsSuccess()
                && makerAuditResult.IsSuccess()
                && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
            {
                actionMsg = "\n 单据审核完成！";
            }
            else
            {
                actionMsg = "\n 单据已经提交审核！";
            }

            // A success result is returned even when the bill still waits for audit; MetaData
            // carries the verifier's message.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = optionData.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = saveResult.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！{actionMsg}"
            });
        }

        /// <summary>
        /// 多物料所有的库存及虚拟库存数量
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(
            SubcontractMaterialBillIndex_LoadBillDto dto)
        {
            // A null bill or an empty product list yields an empty dictionary, so callers can look
            // up without null checks.
            if (dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var list = dto.Products;
            if (list == null || list.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            // One stock request per product row with warehouse 0, cargo 0, empty dates and
            // IsProduct true, keyed by the row's ID.
            list.ForEach(item =>
            {
                PtypeStockDto a = new PtypeStockDto();
                a.__rowIndex = item.ID;//唯一标识
                a.PID = item.PID; //物料ID
                a.BillType = dto.BillType;// 单据类型
                a.SID = dto.SID; //仓管员ID
                a.KID = 0;//仓库ID
                a.ItemID = item.ItemID; //计价方式                    
                a.ProduceDate = ""; //生产日期
                a.ValidDate = ""; //有效日期
                a.CargoID = 0; //货位ID
                a.GoodsNumber = item.GoodsNumber;
                a.BaseUnitID = item.UID; //单位ID可以不填但不能为0       
                a.MUID = item.UID;
                a.IsProduct = true;

                plist.Add(a);
            });

            // ToDictionary throws if two rows share the same __rowIndex, so product row ids must
            // be distinct.
            return PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(plist)
                .ToDictionary(key => key.__rowIndex, keydata => keydata);
        }
        /// <summary>
        /// Builds one stock request per material row and returns the results keyed by row,
        /// returning an empty dictionary for a null bill or no material rows.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTY(SubcontractMaterialBillIndex_LoadBillDto dto)
        {
            if (dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var list = dto.Details;
            if (list == null || list.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            list.ForEach(item =>
            {
                PtypeStockDto a = new PtypeStockDto();
                // Saved rows are keyed by their own ID and unsaved ones by TaskBillID; a row with
                // ID 0 and TaskBillID 57 gets key 57.
                a.__rowIndex = item.ID > 0 ? item.ID : item.TaskBillID;//唯一标识
                a.PID = item.PID; //物料ID
                a.BillType = dto.BillType;// 单据类型
                a.SID = dto.SID; //仓管员ID
                // Unlike the product variant, each row's own warehouse, cargo, dates and MUID are
                // sent, so stock is per location.
                a.KID = item.KID;//仓库ID
                a.ItemID = item.ItemID; //计价方式                    
                a.ProduceDate = item.ProduceDate; //生产日期
                a.ValidDate = item.ValidDate; //有效日期
                a.CargoID = item.CargoID; //货位ID
                a.GoodsNumber = item.GoodsNumber;
                a.BaseUnitID = item.UID; //单位ID可以不填但不能为0                
                a.MUID = item.MUID;

                plist.Add(a);
            });

            // ToDictionary throws on a duplicate key, so two rows resolving to the same id cannot
            // both be queried.
            return PublicAppService.MultGoodsStocksQTY(plist).ToDictionary(key => key.__rowIndex,
                keydata => keydata);
        }

        /// <summary>
        /// 审核过账
        /// </summary>
        public BillResultOutput SavePass<TDto>(TDto obj)
            where TDto : BillInputDto
        {
            // The generic signature accepts any BillInputDto, but anything other than this bill's
            // save DTO throws a BillHandleResultException.
            SubcontractMaterialBillIndex_SaveDto input = obj as SubcontractMaterialBillIndex_SaveDto;
            if (input == null)
            {
                BillHandleResult result = new BillHandleResult();
                result.Message = StringExtensions.FormatString("参数{0}错误。",
                    ("SubcontractMaterialBillIndex_SaveDto"));
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }

            // For a full modification the stored bill is loaded first and mapped to a save DTO as
            // AllModifyInput. This happens before AllModify writes anything, so the provider
            // receives the old bill next to the new input.
            if (input.IsAllModify)
            {
                //完整修改日志记录
                var loadEntity = this.LoadBill(new LoadBillInputDto
                {
                    BillNumberID = input.BillNumberID,
                    BillType = input.BillType,
                });
                var input_save = this._mapper.Map<SubcontractMaterialBillIndex_SaveDto>(loadEntity);
                input.AllModifyInput = input_save;
                return this.savePassProvider.AllModify(input);
            }

            // Ordinary save-and-post, used for example by Auditing when auto-pass is on.
            return this.savePassProvider.SavePass(input);
        }

        /// <summary>
        /// Posts an existing bill under the caller's database context, passing only type, number,
        /// clerk, poster and post time to the provider.
        /// </summary>
        public BillResultOutput Pass(TelriDor.DbConnection.IDbContext dbContext,
            ApiPassBillInput obj)
        {
            Models.PassBillIndexEntity newobj = new Models.PassBillIndexEntity(obj.BillType.ToInt(),
                obj.BillNumberID);
            newobj.SID = obj.SID;
            newobj.Poster = obj.Poster;
            newobj.PostTime = obj.PostTime;
            BillResultOutput result = this.savePassProvider.Pass(dbContext, newobj);

            return result;
        }

        /// <summary>
        /// 完整修改单据
        /// </summary>
        public SubcontractMaterialBillIndex_AllModifyLoadBillDto LoadAllModifyBill(Int64 billnumberid, Models.BillType billType)
        {
            // Reuses LoadBill, so a missing bill throws the same FatalException, then maps the
            // result to the full-modify shape.
            return _mapper.Map<SubcontractMaterialBillIndex_AllModifyLoadBillDto>(LoadBill(new LoadBillInputDto
            {
                BillNumberID = billnumberid,
                BillType = billType,
            }));
        }

        /// <summary>
        /// 调委外加工任务单生成委外发料单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        public SubcontractMaterialBillIndex_LoadBillDto GenSubcontractMaterialBill(Int64 billnumberID)
        {
            // The blank header supplies date, maker, clerk and a new number for the generated
            // bill.
            var header = this.PublicAppService.NewBill(Models.BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE);//取单头信息
            // Throws if the task bill is missing, unaudited, stopped or has no open rows.
            SubcontractMaterialBillIndex_LoadBillDto dto = this.LoadSubcontractTaskBill(billnumberID, header);

            //设置单据编号
            var newInput = dto.MapTo<SubcontractMaterialBillIndex_LoadBillDto, BillCodeDto>();
            // The code parameters start as a copy of the loaded bill, then take this bill type,
            // the header date and the partner and warehouse names.
            newInput.BillType = BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE;
            newInput.BillDate = header.BillDate;
            newInput.DealBFullName = dto.DealBName;
            newInput.KFullName = dto.KoutFullName;
            dto.BillCode = this.PublicAppService.GetBillCode(newInput);

            #region 行号对应
            // Each distinct product TaskBillID gets the next index starting at 0; product
            // TaskBillIDs 30, 31, 30 become rows 0, 1, 0.
            int RelativeProductRowID = -1;
            int tmp;
            Dictionary<long, int> dic = new Dictionary<long, int>();
            foreach (var item in dto.Products)
            {
                if (dic.Keys.Contains(item.TaskBillID))
                {
                    tmp = dic[item.TaskBillID];
                }
                else
                {
                    tmp = RelativeProductRowID = RelativeProductRowID + 1;
                    dic.Add(item.TaskBillID, tmp);
                }
                item.RelativeProductRowID = tmp;
            }
            // Material rows are linked to their product's index through TaskProductID and marked
            // with the material source; rows with no matching product are left unchanged.
            foreach (var item in dto.Details)
            {
                if (dic.Keys.Contains(item.TaskProductID))
                {
                    item.RelativeProductRowID = dic[item.TaskProductID];
                    item.MaterialSource = "调单";
                }
            }
            #endregion

            return dto;
        }

        /// <summary>
        /// 加载委外加工任务单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <param name="header"></param>
        /// <returns></returns>
        private SubcontractMaterialBillIndex_LoadBillDto LoadSubcontractTaskBill(Int64 billnumberID, BillPublicService.Common.Dto.BillHeaderDto header)
        {
            //取生单单据参数
            var input = new LoadBillInputDto { BillNumberID = billnumberID, BillType = BillType.SUBCONTRACT_TASKBILL_VCHTYPE, };
            // The task bill is loaded through its own app service, which gives the checks below
            // its header and row flags.
            var data = IocManager.Resolve<ISubcontractTaskAppService>().LoadBill(input);
            // Rejects a task bill that does not exist, is not audited, or has been stopped.
            if (data.BillNumberID <= 0)
            {
                throw new Exception("单据不存在，生单失败!");
            }
            if (!data.IfAudit)
            {
                throw new Exception("单据未审核，生单失败!");
            }
            if (data.IsStop)
            {
                throw new Exception("任务单已中止，生单失败!");
            }

            //获取有效的detailsId
            var detailid = data.Details.Where(a => !a.IsStop && a.Qty > a.MaterialQty).Select(a => a.ID);
            if (detailid.Count() <= 0)
            {
                throw new Exception("无可生成委外发料单数据，生单失败!");
            }
            #region 构建Input
            // Header fields come from the blank header, while employee, department, partner and
            // explanation come from the task bill; the bill starts as a draft.
            var outputEntity = new SubcontractMaterialBillIndex_LoadBillDto();
            outputEntity.BillDate = header.BillDate;
            outputEntity.BillType = header.BillType;
            outputEntity.BillNumberID = header.BillNumberId;
            outputEntity.Maker = header.Maker;
            outputEntity.MakerName = header.MakerName;
            outputEntity.ImportType = -888;
            outputEntity.Draft = true;
            outputEntity.SID = header.SID;
            outputEntity.SFullName = header.SFullName;
            outputEntity.EID = data.EID;
            outputEntity.EFullName = data.EFullName;
            outputEntity.DID = data.DID;
            outputEntity.DFullName = data.DFullName;
            outputEntity.Explain = data.Explain;
            outputEntity.DealBID = data.DealBID;
            outputEntity.DealBName = data.DealBName;
            outputEntity.IfGetLastMatr = 0;
            outputEntity.OtherInOutType = 9;
            outputEntity.OtherTypeFullName = "委外发料";

            #region 获取用户自定义数据
            var userDefineDataProvider = new QueryBillUserDefineDataProvider();
            var dto = new QueryBillSelectorIndexDto();
            dto.BillNumberId = data.BillNumberID;
            dto.BillType = data.BillType;
            dto.DId = data.DID;
            dto.EId = data.EID;
            // The task bill's header custom fields are copied onto the new bill.
            userDefineDataProvider.UserDefineIndexDataBind(dto, outputEntity);
            #endregion

            // Open detail ids joined with commas, such as "5,6", and passed to both row
            // procedures.
            string detailidstr = string.Join(",", detailid);
            var billnumberidstr = data.BillNumberID.ToString();
            #region 取单身数据
            using (var connection = this.dbFactory.Create())
            {
                //出库单产品单身数据
                var productList = new SqlDbParameters();
                productList.Add("@BillNumberID", billnumberidstr);
                // This BillType is outputEntity.BillType, which was copied from the blank header
                // above.
                productList.Add("@BillType", outputEntity.BillType);
                productList.Add("@DetailID", detailidstr);
                var productDatas = connection.Query<SubcontractMaterialBill_Product_LoadBillDto>(
                    "Web_LoadBill_Product_SubcontractTaskBillDetail",
                    productList,
                    connection.Transaction,
                    true, null,
                  CommandType.StoredProcedure).ToList();
                outputEntity.Products = productDatas;

                //出库单其他单身数据
                var detailList = new { DetailID = detailidstr, BillType = (int)BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE };
                var detailDatas = connection.Query<SubcontractMaterialBill_Material_LoadBillDto>(
                    "Web_LoadBill_Material_SubcontractTaskBillDetail",
                    detailList,
                    connection.Transaction,
                    true, null,
                  CommandType.StoredProcedure).ToList();
                outputEntity.Details = detailDatas;
            }
            #endregion

            #region id置为0
            //取单身的自定义数据
            QueryBillUserDefineDetailsDto getDetailDto = new QueryBillUserDefineDetailsDto();
            string tmporderID;
            // The id list starts with the open detail ids, which the check above guarantees are
            // present, and then each product's TaskBillID is appended; "5,6" with one product of
            // TaskBillID 5 gives "5,6,5".
            tmporderID = detailidstr;
            getDetailDto.BillNumberId = 0;
            getDetailDto.BillType = data.BillType;
            if (outputEntity.Products.Count > 0)
            {
                foreach (var item in outputEntity.Products)
                {
                    tmporderID = tmporderID + "," + item.TaskBillID.ToString();
                }
            }
            if (tmporderID != "")
            {
                getDetailDto.Ids = tmporderID.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
            }
            var getDetails = userDefineDataProvider.GetDetailsData(getDetailDto);

            if (outputEntity.Products.Count > 0)
            {
                var stockData = this.MultGoodsStocksQTYAndVirtualStockQty(outputEntity);
                // Products take their task row's id and bill number while custom fields and stock
                // are bound, then return to bill number -1 and id 0 so they save as new rows.
                outputEntity.Products.ForEach(item =>
                {
                    item.InOrOut = 0; //1 ,  0 ,  出库类型
                    item.ID = item.TaskBillID;
                    item.BillNumberID = item.TaskBillNumberID;
                    userDefineDataProvider.SetUserDefineDetailsDataBinder<SubcontractMaterialBill_Product_LoadBillDto>(getDetails, item, 0);
                    //库存
                    PtypeStockDto tmp;
                    if (stockData.TryGetValue(item.ID, out tmp))
                    {
                        item.AccountQty = tmp.AccountQTY;
                    }

                    item.BillNumberID = -1;
                    item.ID = 0;
                });
            }

            if (outputEntity.Details.Count > 0)
            {
                // A warehouse list is fetched only when no material row has a warehouse; if
                // exactly one warehouse exists, it and its default cargo are filled into rows that
                // have none.
                var dt = new List<StockDto>(); //返回库存Stock  
                StockDto onlyStock = null;

                CargoStockDto onlyStockDefaultCargo = null;
                if (outputEntity.Details.Where(a => a.KID > 0).Count() <= 0)
                {
                    dt = PublicAppService.QueryStock();
                }
                if (dt != null && dt.Count == 1)
                {
                    onlyStock = dt.FirstOrDefault();
                    onlyStockDefaultCargo = PublicAppService.GetDefaultCargo(onlyStock.Kid);
                }

                outputEntity.Details.ForEach(item =>
                {
                    if (item.KID <= 0 && onlyStock != null)
                    {
                        item.KID = onlyStock.Kid;
                        item.KFullName = onlyStock.Kfullname;
                        item.CargoID = onlyStockDefaultCargo.CargoID;
                        item.CargoFullName = onlyStockDefaultCargo.CargoFullName;
                    }
                    // The header's outgoing warehouse becomes the first row warehouse found, and
                    // only while the header has none.
                    if (item.KID > 0 && outputEntity.KOutID <= 0)
                    {
                        outputEntity.KOutID = item.KID;
                        outputEntity.KoutFullName = item.KFullName;
                    }
                });

                // Stock is requested after warehouses are filled in, so each request carries the
                // row's final warehouse.
                var stockData = this.MultGoodsStocksQTY(outputEntity);
                // Collects product, warehouse and quantity per row so cost prices come back from
                // one batch call.
                var ptypeKtypeDtos = new List<PtypeKtypeDto>();
                outputEntity.Details.ForEach(item =>
                {
                    item.InOrOut = 1; //1 ,  0 ,  出库类型
                    var tmp = new PtypeStockDto();
                    PtypeKtypeDto dto1 = new PtypeKtypeDto()
                    {
                        KID = item.KID,
                        PID = item.PID,
                        QTY = item.Qty,
                    };
                    ptypeKtypeDtos.Add(dto1);
                    item.ID = item.TaskBillID;
                    item.BillNumberID = item.TaskBillNumberID;
                    userDefineDataProvider.SetUserDefineDetailsDataBinder<SubcontractMaterialBill_Material_LoadBillDto>(getDetails, item, 1);

                    //库存
                    if (stockData.TryGetValue(item.ID, out tmp))
                    {
                        item.AccountQty = tmp.AccountQTY;
                    }

                    item.ID = 0;
                    item.BillNumberID = -1;
                });
                // Batch results are matched to rows by pid and kid, taking the first match. With a
                // cost of 3.2 and quantity 5 the total is 16 after ToTotal; rows without a match
                // keep the cost from the procedure.
                var costPriceBatch = PublicAppService.GetCostPriceBatch(ptypeKtypeDtos);
                if (costPriceBatch.Count > 0)
                {
                    foreach (var obj in outputEntity.Details)
                    {
                        var batch = costPriceBatch.Where(item => item.GetValue<int>("pid", 0) == obj.PID && item.GetValue<int>("kid", 0) == obj.KID)
                                        .FirstOrDefault();
                        if (batch != null)
                        {
                            obj.CostPrice = batch.GetValue<decimal>("costprice", 0m);
                            obj.CostTotal = NumericCalculatorExtensions.ToTotal(obj.CostPrice * obj.Qty);
                        }
                    }
                }
            }

            // The comment names the source task bill code, the first product's name and the maker,
            // and is set only when products exist.
            if (outputEntity.Products != null && outputEntity.Products.Count > 0)
            {
                outputEntity.Comment = $"由委外加工任务单【{data.BillCode}】生成【{outputEntity.Products.FirstOrDefault().FullName}】委外加工发料单：{header.MakerName}";
            }
            #endregion
            #endregion
            return outputEntity;

        }
    }
}
