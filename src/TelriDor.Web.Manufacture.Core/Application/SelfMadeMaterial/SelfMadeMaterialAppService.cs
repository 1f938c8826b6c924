/*
 * Handles the self-made material issue bill. Saving and posting go to
 * SelfMadeMaterialSavePassProvider, while this class submits bills for audit, loads saved bills,
 * fills in new ones and builds unsaved bills from production task orders. The loaders read header,
 * product and material rows, then add procedure-material, user-defined, serial, stock and cost
 * data on top. Stock comes back from IPublicAppService as dictionaries keyed by the row ID put
 * into __rowIndex, so a row must carry that same ID when it is looked up. Rows built from task
 * orders take task IDs for binding and lookup, then get ID 0 and BillNumberID -1 so they save as
 * new rows.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.GetProcedureMaterial;
using TelriDor.Web.BillPublicService.GetProcedureMaterial.Entity;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Languages;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Repository;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial
{
    /// <summary>
    /// Gives the service the name SELFMADE_MATERIALBILL_VCHTYPE, the same text as the BillType
    /// member this class uses throughout.
    /// </summary>
    [IocServiceNamed("SELFMADE_MATERIALBILL_VCHTYPE")]
    public class SelfMadeMaterialAppService : BillBaseAppProvider, ISelfMadeMaterialAppService
    {

        /// <summary>
        /// Used only by LoadTaskBill, which passes it a DomainEntityContext that wraps a context
        /// with an open transaction.
        /// </summary>
        protected readonly ISelfMadeMaterialDoMainService domainService;
        /// <summary>
        /// Built in the constructor from members of the base provider. It supplies the user-defined
        /// field binders used by Auditing, the default business type used by NewBill, and the
        /// bill-code manager.
        /// </summary>
        protected  BillAppUtils billAppUtils;
        protected IDogsAppService dogService;
        /// <summary>
        /// All save, save-and-post, full-modify, post and batch-generate work is passed to this
        /// provider. This class only prepares input for it or wraps its results.
        /// </summary>
        private SelfMadeMaterialSavePassProvider savePassProvider;
        /// <summary>
        /// Maps a loaded bill into the input DTO for a full modify, and into the full-modify load
        /// DTO.
        /// </summary>
        protected IGalbeniaObjectMapper _mapper;
        /// <summary>
        /// Shared helper for stock quantities, cost prices, bill codes, default cargo, new bill
        /// headers and the other in/out type lookup.
        /// </summary>
        public IPublicAppService PublicAppService { get; }
        #region 构造函数
        /// <summary>
        /// Taken from configuration.DBFactory. Each read path opens and disposes its own context
        /// from it, and LoadTaskBill also wraps its context in a transaction.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }
        /// <summary>
        /// The base constructor runs first, so the inherited Logger, defineManager and session
        /// already exist when BillAppUtils is created below.
        /// </summary>
        public SelfMadeMaterialAppService(
            IBillAppConfiguration configuration,
            ISelfMadeMaterialDoMainService domainService,
            IPublicAppService PublicAppService,
            SelfMadeMaterialSavePassProvider savePassProvider) : base(configuration)
        {
            // Assigned before BillAppUtils is built because that constructor receives dbFactory.
            // Moving this line below it would pass the property's unset value.
            dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);
            this.PublicAppService = PublicAppService;
            this.savePassProvider = savePassProvider;
            // The mapper is taken from the container directly rather than from the constructor
            // parameters.
            _mapper = IocInstance.Resolve<IGalbeniaObjectMapper>();
        }
        #endregion

      
        #region 单据保存
        /// <summary>
        /// 单据保存,不在数据库事物中进行数据读取操作
        /// </summary>
        /// <param name="input">请求Dto</param>
        /// <returns></returns>
        public BillResultOutput Save(SelfMadeMaterialBillIndexDto input)
        {
            // No checks are made here before the input is handed to the provider.
            return savePassProvider.Save(input);
        }
        #endregion

        #region 提交单据审核
        /// <summary>
        /// 提交单据审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(SelfMadeMaterialBillIndexDto input)
        {
            #region 验证
            // Both early checks return an error result instead of throwing, so callers must read
            // Type and State to see the failure.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "SelfMadeMaterialBillIndexDto")
                });
            }

            // A BillNumberID of 0 or below means the bill has no stored row yet. Audit works only
            // on a bill that has already been saved.
            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }
            #endregion

            #region 提交审核

            // A new AutoMapper configuration is built on every call instead of using the shared
            // _mapper. It holds only the two maps needed to turn the bill into audit parameters.
            var auditConfigure = new AutoMapper.MapperConfiguration(
            configExpression =>
            {
                // The audit material total is the sum of the detail quantities. For example,
                // detail quantities 3 and 5 give 8.
                configExpression
                    .CreateMap< SelfMadeMaterialBillIndexDto, AuditingReasonParams >()
                    .ForMember(a => a.MaterialTotalQty, b => b.MapFrom(src => src.Details.Sum(c => c.Qty)));
                // Registers the detail-to-audit-row map. Any detail collections it fills on
                // mainParams are overwritten when Details and SourceDetails are assigned below.
                configExpression
                    .CreateMap<SelfMadeMaterialBillDetailDto, AuditingReasonDetailsParams>();
            });
            var mapper = auditConfigure.CreateMapper();
            // Copies the matching header fields of input into the audit parameters, including the
            // computed MaterialTotalQty.
            AuditingReasonParams mainParams = mapper.Map<AuditingReasonParams>(input);
            #region 商品
            var detailsList = new List<AuditingReasonDetailsParams>();
            // Each finished product becomes one audit row that carries only its name and grid row
            // index, so an audit rule can point back to the product row.
            foreach (var product in input.Products)
            {
                var newItemParam = new AuditingReasonDetailsParams
                {
                    Fullname = product.FullName,
                    __RowIndex = product.__RowIndex
                };
                detailsList.Add(newItemParam);
            }

            #endregion

            #region 组成详情
            List<AuditingReasonDetailsParams> groupDetailsList = new List<AuditingReasonDetailsParams>();
            // Each material row also carries the bill number, bill type and detail ID of its
            // source task order, which gives the audit check the origin of every material.
            foreach (var item in input.Details)
            {
                AuditingReasonDetailsParams newItem = new AuditingReasonDetailsParams();
                newItem.Fullname = item.FullName;
                newItem.FromBillNumberId = item.TaskBillNumberID;
                newItem.FromBillType = item.TaskBillType;
                newItem.FromBillId = item.TaskBillID;
                newItem.__RowIndex = item.__RowIndex;

                groupDetailsList.Add(newItem);
            }
            #endregion

            // Products end up in Details and materials in SourceDetails, the reverse of the names
            // used on the input DTO.
            mainParams.Details = detailsList;
            mainParams.SourceDetails = groupDetailsList;


            #region 自定义号处理
            //主表自定义字段
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, mainParams.UserDefineIndex);

            //子表自定义字段
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, mainParams.UserDefineDetail);
            #endregion

            // The verifier is resolved from the container on each call. Only the Error outcome
            // stops here. Other outcomes, such as NotMatchConditions, go on to the log and the
            // maker audit.
            var AuditingVerifyResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(mainParams);
            // An exception during verification returns before the operation log is written and
            // before the maker audit runs, so the bill stays saved as a draft.
            if (AuditingVerifyResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = mainParams.BillNumberId,
                    State = BillHandleState.Exception,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, AuditingVerifyResult.Msg)
                });
            }

            // The submit log entry is written before the maker audit is attempted, whatever its
            // outcome.
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.Auditing, true);

            // The maker audit also runs when verification reported NotMatchConditions. Its result,
            // together with the verification result, decides whether the pass log and auto-post
            // happen.
            var AuditingActionResult = IocManager.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker
            });

            // Example: for a non-draft bill whose verification and maker audit both succeed with
            // IfAudit AuditedPass, an AuditedPass entry is logged. With auto-pass on, the bill is
            // then posted and returned here. With auto-pass off, control drops to the message
            // below, which reports the audit as complete.
            if (AuditingVerifyResult.IsSuccess() && AuditingActionResult.IsSuccess())
            {
                if (AuditingActionResult.IfAudit == IfAuditStatus.AuditedPass)
                {
                    // This second log entry is written only when the maker audit left the bill
                    // fully passed.
                    RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.AuditedPass, true);

                    // Automatic posting happens only for non-draft bills, when the audit has
                    // completed and the auto-pass setting is on. Otherwise the method falls
                    // through to a plain success message.
                    if (!input.Draft)
                    {
                        if (LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)//判断是否--启用单据自动审核功能
                        {
                            // SavePass accepts this input because it is already a
                            // SelfMadeMaterialBillIndexDto. An input with IsAllModify set takes
                            // the full-modify route there.
                            var passResult = SavePass<SelfMadeMaterialBillIndexDto>(input);

                            //记录操作日志
                            if (passResult.Result.Type == MsgType.WithOk)
                            {
                                // The last argument is false here, unlike the true passed for the
                                // submit and audited-pass entries.
                                RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Details.Sum(a => a.CostTotal), BillOperationType.AutoPass, false);
                            }

                            // The audit status and bill ID are stamped on the result even when
                            // posting failed, so callers must check its Type.
                            passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                            passResult.Result.BillNumberid = input.BillNumberID;
                            return passResult;
                        }
                    }
                }

            }

            #region 设置返回信息
            // "No audit needed" takes priority over the other messages. "Audit complete" is shown
            // only for non-draft bills that were audited.
            string resultMessage = AuditingVerifyResult.Result(AuditingResult.NotMatchConditions)
                ? "\n 单据无需审核！"
                : (!input.Draft) && AuditingVerifyResult.IsSuccess() && AuditingActionResult.IsSuccess() && (AuditingActionResult.IfAudit == IfAuditStatus.AuditedPass)
                    ? "\n 单据审核完成！"
                    : "\n 单据已经提交审核！";
            #endregion


            // Example: a draft bill whose verification succeeded gets the saved message followed
            // by the submitted-for-audit line, because the audit-complete line requires Draft to
            // be false. MetaData carries the verifier's message even on success.
            var returnResult = new BillResultOutput(new BillHandleResult
            {
                BillNumberid = mainParams.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = AuditingVerifyResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + resultMessage
            });
            return returnResult;
            #endregion
        }
        #endregion

        #region 单据编码设置
        /// <summary>
        /// 单据编码设置
        /// </summary>
        /// <param name="code">单据编码参数</param>
        /// <returns></returns>
        public string GetBillCode(GetBillCodeEntity code)
        {
            // Uses AlwaysGetBillCode, while NewBill calls GetBillCode on the same manager.
            return billAppUtils.BillCodeManager.AlwaysGetBillCode(code);
        }
        #endregion

        #region 加载单据
        /// <summary>
        /// 加载单据数据
        /// </summary>
        /// <param name="input">请求Dto</param>
        /// <returns></returns>

        public SelfMadeMeterialBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            // This empty instance is replaced by the query result below and never reaches the
            // caller.
            var result = new SelfMadeMeterialBillIndex_LoadBillDto();
            // All reads share one context. It is opened without a transaction and disposed when
            // the method returns.
            using (var processRead = dbFactory.Create())
            {
                //加载单据主信息
                var p = new { BillNumberID = input.BillNumberID, BillType = (int)input.BillType };
                // Returns null when the bill is not found, and the accesses to result further down
                // would then throw.
                result = processRead.Query<SelfMadeMeterialBillIndex_LoadBillDto>("[Web_SelfMadeIndexQuery]", new { p.BillNumberID, p.BillType }, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();

                // Material rows and finished-product rows come from separate stored procedures
                // called with the same bill number and type.
                var details = processRead.Query<SelfMadeMaterialBillDetailDto>("[Web_SelfMadeMaterialDetailsQuery]", new { p.BillNumberID, p.BillType }, commandType: System.Data.CommandType.StoredProcedure).ToList();
                var products = processRead.Query<SelfMadeMaterialBill_Product_LoadBillDto>("[Web_SelfMadeMaterialProductsQuery]", new { p.BillNumberID, p.BillType }, commandType: System.Data.CommandType.StoredProcedure).ToList();

                //工序、材料信息

                 
                var matPro = new ProcedureMaterialProvider();
                // Procedure-material rows are read once for the whole bill, with an empty DetailID
                // and the bill type fixed to the material bill whatever input.BillType is. They
                // are then handed out per product.
                IList<ProcedureMaterialEntity> procedureMaterialList = matPro
                    .GetProcedureMaterial(
                        new ProcedureMaterialProvider_InParams
                        {
                            BillNumberID = input.BillNumberID.ToString(),
                            billtype = (int)BillType.SELFMADE_MATERIALBILL_VCHTYPE,
                            DetailID = ""
                        },
                        processRead);
                // Only products with a non-zero procedure type get procedure-material data
                // attached.
                products.ForEach(item =>
                {
                    if(item.ProcedureType != 0)
                    {
                        matPro.SetProcedureMaterial(procedureMaterialList, item, 0);
                    }

                });
                var udProvider = new QueryBillUserDefineDataProvider();
                 // Fills the bill's header user-defined fields into result, selected by its bill
                 // number, type, department, employee and out-warehouse.
                 udProvider.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                    {
                        BillNumberId = result.BillNumberID,
                        BillType = result.BillType,
                        DId = result.DID,
                        EId = result.EID,
                        KId = result.KOutID
                    }
                    , result);
                // Detail user-defined data is fetched once for the whole bill and then bound row
                // by row, with 0 for products and 1 for materials.
                QueryBillUserDefineDetailsDto query_Details = new QueryBillUserDefineDetailsDto();
                query_Details.BillNumberId = result.BillNumberID;
                query_Details.BillType = result.BillType;
                var getDetails = udProvider.GetDetailsData(query_Details);

                //序列号数据读取
                var serPro = new SerialProvider();
                // Serial-number columns are read once here and applied only to the material rows
                // below.
                var serialList = serPro.GetSerialColumns(new SerialProvider_InParams
                {
                    BillNumberId = input.BillNumberID.ToString().ToString(),
                    billtype = input.BillType
                });

                // Products are attached before the stock lookup because
                // MultGoodsStocksQTYAndVirtualStockQty reads them from result.
                result.Products = products;

                //加載商品库存数据（明细是物料的话，商品数据也没有塞进去，此时需要通过stockData取数据的时候，通过.key.__rowIndex的方式匹配id才正确）
                if (result.Products.Count > 0)
                {
                    var stockData = MultGoodsStocksQTYAndVirtualStockQty(result);
                    result.Products.ForEach(item =>
                    {
                        // InOrOut 0 marks a product row and 1 marks a material row. The same flag
                        // value is passed to the user-defined binder.
                        item.InOrOut = 0;
                        udProvider.SetUserDefineDetailsDataBinder(getDetails, item, 0);                        
                        //设置库存账面数量
                        PtypeStockDto stock;
                        // Products are keyed by their row ID, which
                        // MultGoodsStocksQTYAndVirtualStockQty stores as __rowIndex.
                        if (stockData.TryGetValue(item.ID, out stock))
                        {
                            item.AccountQty = stock.AccountQTY;
                        }
                    });
                }

                //加載物料库存数据
                result.Details = details;
                // Details were attached just above because MultGoodsStocksQTY builds its request
                // from result.Details.
                if (result.Details.Count > 0)
                {
                    // The material stock dictionary is keyed by detail ID, which is the key
                    // TryGetValue uses below.
                    var stockData = MultGoodsStocksQTY(result);
                    result.Details.ForEach(item =>
                    {
                        item.InOrOut = 1;
                        udProvider.SetUserDefineDetailsDataBinder(getDetails, item, 1);
                        // Only material rows receive serial-number columns.
                        serPro.SetSerialColumns(serialList, item, 0);
                        //设置库存账面数量
                        PtypeStockDto stock;
                        if (stockData.TryGetValue(item.ID, out stock))
                        {
                            item.AccountQty = stock.AccountQTY;
                        }
                    });
                }

                // The grid type comes from the user's configuration, not from the stored bill.
                result.GridType = userConfig.Gridtype;

                return result;
            }
        }
        /// <summary>
        /// 配置单领料需要的库存数据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SelfMadeMeterialBillIndex_LoadBillDto dto)
        {
            // A null bill, or a bill with no products, gives an empty dictionary. Every
            // TryGetValue in the callers then misses, and AccountQty stays as loaded.
            if (dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }



            var Products = dto.Products;
            if (Products == null || Products.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var plist = new List<PtypeStockDto>();
            Products.ForEach(item =>
            {
                // Each product is sent with KID 0, CargoID 0, empty dates, its own goods number,
                // its unit as both base and measure unit, and the product flag set. Example: a
                // product with ID 12 and PID 300 is sent with __rowIndex 12 and found again by
                // TryGetValue(12).
                var onedata = new PtypeStockDto
                {
                    __rowIndex = item.ID,
                    PID = item.PID,
                    BillType = dto.BillType,
                    SID = dto.SID,
                    KID = 0,
                    ItemID = item.ItemID,
                    ProduceDate = "",
                    ValidDate = "",
                    CargoID = 0,
                    GoodsNumber = item.GoodsNumber,
                    BaseUnitID = item.UID,
                    MUID = item.UID,
                    IsProduct =true                    

            };
                plist.Add(onedata);
            });

            // ToDictionary throws if two products share an ID.
            return this.PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }
        /// <summary>
        /// 加载库存数据 (入)
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTY(SelfMadeMeterialBillIndex_LoadBillDto dto)
        {
            // Unlike the product version, this request covers both material sources: Details rows
            // keyed by ID, and MaterialDetails rows keyed by TaskBillID cast to int.
            if (dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }



            var details = dto.Details;
            var materialDetails = dto.MaterialDetails;
            // An empty dictionary comes back only when both lists are null or empty. One non-empty
            // list is enough to run the query.
            if ((details == null || details.Count <= 0) && (materialDetails==null || materialDetails.Count <=0))
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var plist = new List<PtypeStockDto>();
            if (details != null)
            {
                details.ForEach(item =>
                {
                    // Detail rows send their own warehouse, cargo, batch and dates, with separate
                    // base and measure units, so the returned quantity follows the row's stock
                    // location.
                    var onedata = new PtypeStockDto
                    {
                        __rowIndex = item.ID,
                        PID = item.PID,
                        BillType = dto.BillType,
                        SID = dto.SID,
                        KID = item.KID,
                        ItemID = item.ItemID,
                        ProduceDate = item.ProduceDate,
                        ValidDate = item.ValidDate,
                        CargoID = item.CargoID,
                        GoodsNumber = item.GoodsNumber,
                        BaseUnitID = item.UID,
                        MUID = item.MUID
                    };
                    plist.Add(onedata);
                });
            }
 
            if (materialDetails != null)
            {
                materialDetails.ForEach(item =>
                {
                    // Material rows are keyed by TaskBillID cast from long to int. The task-order
                    // loaders set item.ID to that same cast value before the lookup. Example:
                    // TaskBillID 907 is sent and found again under 907.
                    var onedata = new PtypeStockDto
                    {
                        __rowIndex = (int)item.TaskBillID,
                        PID = item.PID,
                        BillType = dto.BillType,
                        SID = dto.SID,
                        KID = item.KID,
                        ItemID = item.ItemID,
                        ProduceDate =item.ProduceDate,
                        ValidDate = item.ValidDate,
                        CargoID = item.CargoID,
                        GoodsNumber =item.GoodsNumber,
                        BaseUnitID = item.UID,
                        MUID = item.MUID
                    };
                    plist.Add(onedata);
                });
            }

            // Calls MultGoodsStocksQTYAndVirtualStockQty with true as the second argument, where
            // the product version calls MultGoodsAllStocksQTYAndVirtualAllStockQty. Detail IDs and
            // cast TaskBillIDs share one key space in the returned dictionary.
            return this.PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(plist, true).ToDictionary(key => key.__rowIndex, keydata => keydata);

        }
        #endregion

        #region 新增单据
        /// <summary>
        /// 新增单据
        /// </summary>
        /// <param name="input">请求Dto</param>
        /// <returns></returns>
        public SelfMadeMeterialBillIndex_LoadBillDto NewBill(LoadBillInputDto input)
        {
            // Builds an unsaved bill in memory from the session, defaults and configuration. It
            // does not open a context from dbFactory itself.
            var resultDto = new SelfMadeMeterialBillIndex_LoadBillDto();
            // The current user becomes the maker, and today's date in CN format becomes the bill
            // date, which the code generator also uses.
            resultDto.Maker = session.UserId;
            resultDto.MakerName = session.UserName();
            resultDto.BillDate = DateTime.Now.FormatCN();
            //业务类型
            var stypeEntity = billAppUtils.GetDefaultStype();
            // The business type comes from the BillAppUtils default and is also fed into the bill
            // code.
            resultDto.SID = stypeEntity.SID;
            resultDto.SFullName = stypeEntity.SFullname;

            //单据编码
            var billCodeEntity = new GetBillCodeEntity();
            // The bill code request is built from values already set on resultDto, so these
            // assignments must stay after the date and business type are filled in.
            billCodeEntity.BillType = input.BillType;
            billCodeEntity.BillNumberID = input.BillNumberID;
            billCodeEntity.BillDate = resultDto.BillDate;
            billCodeEntity.SID = resultDto.SID;
            billCodeEntity.WFullName = resultDto.WInFullName;
            // Unless employee editing is allowed or the user is an admin, the bill code is built
            // with the current user and their department.
            if (UserConfigSetting.BillEditEmployee == false && SessionManager.IsAdmin != true)
            {
                billCodeEntity.EFullName = SessionManager.UserName;
                billCodeEntity.DFullName = UserInfoSetting.DepartmentName;
            }
            // The maker name is set in every case, unlike the employee and department names above.
            billCodeEntity.MakerName = SessionManager.UserName;
            resultDto.BillCode = billAppUtils.BillCodeManager.GetBillCode(billCodeEntity);

            resultDto.GridType = userConfig.Gridtype;

            // New bills start as drafts. In Auditing, a draft is not auto-posted and does not get
            // the audit-complete message.
            resultDto.Draft = true;

            // The other in/out type is read as a keyed object. Missing keys fall back to id 0 and
            // an empty name, and a null result leaves both fields unset.
            var outType = this.PublicAppService.GetBillOtherInOutType(input.BillType);
            if (outType != null)
            {
                resultDto.OtherInOutType = outType.GetValue<int>("id", 0);
                resultDto.OtherTypeFullName = outType.GetValue<string>("fullname", "");
            }

            return resultDto;
        }
        #endregion

        #region 任务单转自制材料领料单
        /// <summary>
        /// The IgnoreValidation attribute is applied to this entry point, and the null and empty
        /// checks below are its own guards.
        /// </summary>
        [IgnoreValidation]
        public List<BillBatchHandleResult> BatchTaskBillToMaterialBill(List<SelfMadeMaterialBillIndexDto> inputs, int eid, BillOperationType billOperationType, bool isPass = false)
        {
            // A null list and an empty list each return a one-item error list with different
            // messages, so callers get at least one result in every case.
            if (inputs == null)
            {
                return new List<BillBatchHandleResult>
                {
                    new BillBatchHandleResult
                    {
                        State = BillHandleState.Error, Message = "参数不能为空"
                    }
                };
            }
            if (!inputs.Any())
            {
                return new List<BillBatchHandleResult>
                {
                    new BillBatchHandleResult
                    {
                        State = BillHandleState.Error, Message = "数据不能为空"
                    }
                };
            }


            try
            {

                // Example: three inputs where the second fails give Success, Exception, Success in
                // input order. The failing entry carries the provider's message.
                var listresult = new List<BillBatchHandleResult>();
                // Bills are generated one at a time. A failed result is recorded and the loop
                // moves on, but an exception drops all earlier results and returns a single error.
                foreach (var input in inputs)
                {
                    //生成单据
                    var result = savePassProvider.GenerateSave(input, eid, billOperationType, isPass);
                    // A result counts as success only when State is Success and Type is WithOk. If
                    // either is different, the entry is reported as Exception.
                    if (result.Result.State != BillHandleState.Success || result.Result.Type != MsgType.WithOk)
                    {
                        listresult.Add(new BillBatchHandleResult
                        {
                            State = BillHandleState.Exception, Message = result.Result.Message
                        });
                        continue;
                    }

                    listresult.Add(new BillBatchHandleResult
                    {
                        State = BillHandleState.Success, Message = result.Result.Message
                    });
                }
                return listresult;
            }
            catch (BillHandleResultException e)
            {
                // A BillHandleResultException gives a generic generate-failed text with the bill
                // name, followed by the handler's own message.
                return new List<BillBatchHandleResult>
                {
                    new BillBatchHandleResult
                    {
                        State = BillHandleState.Exception,
                        Message =  string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillType.SELFMADE_MATERIALBILL_VCHTYPE.GetBillName()) + e.HandleResult.Message
                    }
                };
            }
            catch (Exception ex)
            {
                // Any other exception is logged. The returned log ID is appended to the message
                // when it is not empty.
                var erroid = Logger.Error("生成领料单失败!", ex);
                return new List<BillBatchHandleResult>
                {
                    new BillBatchHandleResult
                    {
                        State = BillHandleState.Exception,
                        Message =  string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillType.SELFMADE_MATERIALBILL_VCHTYPE.GetBillName()) + ( erroid.IsNullOrEmpty() ? String.Empty : "异常ID：" + erroid)
                    }
                };
            }
        }

        /// <summary>
        /// Builds an unsaved material bill from task-order details through the domain service, then
        /// fills in user-defined, warehouse, stock and cost data. orderID is split on commas and
        /// each part converted to int. Kid and CargoId are the warehouse and cargo given to
        /// materials that have none.
        /// </summary>
        public SelfMadeMeterialBillIndex_LoadBillDto LoadTaskBill(string billnumberID, int BillType, string orderID, int Kid = 0, int CargoId = 0)
        {
            // Disposing the context ends it after the commit or rollback below.
            using (var db = dbFactory.Create())
            {
                // Everything runs in one transaction so the domain load is committed or rolled
                // back together.
                db.BeginTransaction();
                try
                {
                    // tmporderid starts as the caller's orderID, and each product's TaskBillID is
                    // appended to it below.
                    string tmporderid = orderID;



                    var domainContext = new DomainEntityContext(db);
                    // The domain service reads through the transaction-bound context. Its output
                    // already holds Products and MaterialDetails.
                    var outputEntity = domainService.LoadTaskBill(domainContext, billnumberID, BillType, orderID);

                    //加载自定义栏位数据
                    var udProvider = new QueryBillUserDefineDataProvider();

                    // Index user data is bound only when the loaded entity has a positive bill
                    // number. The selector object is built once for this test and again for the
                    // call.
                    if (new QueryBillSelectorIndexDto
                    {
                        BillNumberId = outputEntity.BillNumberID,
                        BillType = outputEntity.BillType,
                        DId = outputEntity.DID,
                        EId = outputEntity.EID,
                        KId = outputEntity.KOutID
                    }.BillNumberId >0)
                        udProvider.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                        {
                            BillNumberId = outputEntity.BillNumberID,
                            BillType = outputEntity.BillType,
                            DId = outputEntity.DID,
                            EId = outputEntity.EID,
                            KId = outputEntity.KOutID
                        }
                    , outputEntity);

                    // Detail user data is queried by an ID list with bill number 0, not by bill,
                    // so only the task detail IDs collected below are matched.
                    QueryBillUserDefineDetailsDto query_Details = new QueryBillUserDefineDetailsDto();
                    query_Details.BillNumberId = 0;
                    query_Details.BillType = outputEntity.BillType;
                    if (outputEntity.Products.Count > 0)
                    {
                        foreach (var r in outputEntity.Products)
                        {
                            // Example: orderID "10,11" with products whose TaskBillIDs are 10 and
                            // 11 gives "10,11,10,11", so Ids holds each ID twice.
                            tmporderid = tmporderid + "," + r.TaskBillID.ToString();
                        }

                    }
                    if (tmporderid != "")
                    {
                        // Each comma-separated token is converted with Convert.ToInt32, so an
                        // orderID that is non-numeric or has empty parts throws. With an empty
                        // orderID the string starts with ",", which gives an empty first token.
                        query_Details.Ids = tmporderid.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
                    }
                    var getDetails = udProvider.GetDetailsData(query_Details);

                    //材料未指定仓库时使用传入的仓库和仓位
                    if (outputEntity.MaterialDetails.Count > 0)
                    {
                        // This pass must run before MultGoodsStocksQTY further down, because that
                        // request sends each material's KID and CargoID.
                        outputEntity.MaterialDetails.ForEach(item =>
                        {
                            // A material with no warehouse takes the caller's warehouse and cargo
                            // location, and any cargo it already had is overwritten.
                            if (item.KID == 0)
                            {
                                item.KID = Kid;
                                item.CargoID = CargoId;
                            }
                        });
                    }

                    //加載商品库存数据
                    var stockData = MultGoodsStocksQTYAndVirtualStockQty(outputEntity);
                    // The product stock dictionary used in this loop was built before the loop,
                    // from the product IDs as the domain service returned them.
                    outputEntity.Products.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        // The user-defined detail data was queried by task-order detail IDs, so ID
                        // and BillNumberID briefly take the task values to match it. They are then
                        // reset to 0 and -1 so the row looks unsaved. Keep the binder and stock
                        // lookup between the swap and the reset.
                        item.ID = item.TaskBillID;
                        item.BillNumberID = item.TaskBillNumberID;
                        udProvider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                        item.BillNumberID = -1;
                        PtypeStockDto stock;
                        if (stockData.TryGetValue(item.ID, out stock))
                        {
                            item.AccountQty = stock.AccountQTY;
                        }
                        item.ID = 0;
                    });

                    ////加載库存数据
                    stockData = MultGoodsStocksQTY(outputEntity);
                    // Everything below, including the cost query, runs only when the task order
                    // produced material rows.
                    if (outputEntity.MaterialDetails.Count > 0)
                    {
                        // One cost request is collected per material and sent as a single batch
                        // after the loop.
                        var ptypeKtypeDtos = new List<PtypeKtypeDto>();

                        outputEntity.MaterialDetails.ForEach(item =>
                        {
                            item.InOrOut = 1;
                            //获取记录总成本
                            var ptypeKtypeDto = new PtypeKtypeDto
                            {
                                KID = item.KID,
                                PID = item.PID,
                                QTY = item.Qty
                            };
                            ptypeKtypeDtos.Add(ptypeKtypeDto);

                            //设置库存账面数量
                            PtypeStockDto stockAccount;
                            // The material stock dictionary is keyed by TaskBillID cast to int, as
                            // built in MultGoodsStocksQTY. The lookup has to use that same value,
                            // or AccountQty stays unset.
                            item.ID = (int)item.TaskBillID;
                            if (stockData.TryGetValue(item.ID, out stockAccount))
                            {
                                item.AccountQty = stockAccount.AccountQTY;
                            }

                            // item.ID is set again to the same cast value before binding, so the
                            // binder sees the task detail ID.
                            item.ID = (int)item.TaskBillID;
                            item.BillNumberID = item.TaskBillNumberID;
                            udProvider.SetUserDefineDetailsDataBinder(getDetails, item, 1);
                            // The ID is reset to 0 and the bill number to -1 after binding, so
                            // saving the generated bill inserts new rows rather than updating
                            // task-order rows.
                            item.ID = 0;
                            item.BillNumberID = -1;
                        });
                        // Cost prices for all materials are fetched in one call, by warehouse,
                        // product and quantity.
                        var costData = PublicAppService.GetCostPriceBatch(ptypeKtypeDtos);
                        if (costData.Count > 0)
                        {
                            foreach (var obj in outputEntity.MaterialDetails)
                            {
                                // Cost rows are matched on pid and kid read as ints with a default
                                // of 0, and the first match is used.
                                var costItem = costData.Where(item => item.GetValue<int>("pid", 0) == obj.PID && item.GetValue<int>("kid", 0) == obj.KID).FirstOrDefault();
                                if (costItem != null)
                                {
                                    obj.CostPrice = costItem.GetValue<decimal>("costprice", 0);
                                    // Example: a cost price of 1.2 and a quantity of 3 give a
                                    // total of 3.6 after ToTotal.
                                    obj.CostTotal = DigitConfigExtension.ToTotal(obj.CostPrice * obj.Qty);
                                }
                            }
                        }
                    }



                    // The grid type comes from user configuration, as in LoadBill.
                    outputEntity.GridType = userConfig.Gridtype;
                    // -1 marks this as an unsaved bill built from a task order.
                    outputEntity.BillNumberID =-1;//将id设置为初始id
                    // The bill type is set to the material bill whatever the domain service
                    // returned.
                    outputEntity.BillType = Models.BillType.SELFMADE_MATERIALBILL_VCHTYPE;                 

                    // The transaction opened above is committed only after every read and
                    // assignment before this line has succeeded.
                    db.Commit();
                    return outputEntity;

                }
                catch (BillHandleResultException be)
                {
                    // Both handlers roll back the transaction and pass the exception on to the
                    // caller.
                    db.Rollback();
                    throw be;
                }
                catch (Exception e)
                {
                    db.Rollback();
                    throw e;
                }
            }
        }
        /// <summary>
        /// 当材料明细没有库存id时，若是库存都有仓位时，直接赋唯一值;
        /// </summary>
        /// <param name="queryParams"></param>
        protected void GetOnlyOneGoodsNumber(SelfMadeMaterialBill_Material_LoadBillDto queryParams)
        {
            // Fills in the batch number and dates of a material row from the Web_StockGoodsNumber
            // procedure. Only warehouse, product, bill type and business type come from the row,
            // the operator is the session employee, and the other arguments are fixed.
            SqlDbParameters Parameters = new SqlDbParameters();
            Parameters.Add("@OperatorID", SessionManager.EID);
            Parameters.Add("@Kid", queryParams.KID);
            Parameters.Add("@PId", queryParams.PID);
            Parameters.Add("@isgoodsnumber", 0);
            Parameters.Add("@billtypeid", queryParams.BillType);
            Parameters.Add("@bid", 0);
            Parameters.Add("@cargoid", 0);
            Parameters.Add("@wxproperty", 0);
            Parameters.Add("@itemid", 0);
            Parameters.Add("@iscombined", 0);
            Parameters.Add("@SID", queryParams.SID);
            Parameters.Add("@isall", 1);
            Parameters.Add("@filter", "");
            Parameters.Add("@UnitRate", 1);

            // Opens its own short-lived context, separate from any context the caller holds.
            using (var dbConnection = dbFactory.Create())
            {
                var topDataTable = dbConnection.QueryDataTable("Web_StockGoodsNumber", Parameters, commandType: System.Data.CommandType.StoredProcedure);
                // Batch number and dates are filled in only when exactly one stock batch exists.
                // Otherwise the row is left unchanged.
                if (topDataTable != null && topDataTable.Rows.Count == 1)
                {
                    // Values are converted with ToString, so a database null comes through as an
                    // empty string.
                    queryParams.GoodsNumber = topDataTable.Rows[0]["goodsnumber"].ToString();
                    queryParams.ProduceDate = topDataTable.Rows[0]["producedate"].ToString();
                    queryParams.ValidDate = topDataTable.Rows[0]["validdate"].ToString();
                }
            }
        }
        /// <summary>
        /// 保存&过账
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            // Only a SelfMadeMaterialBillIndexDto is accepted. Any other DTO type, or null, throws
            // a BillHandleResultException.
            var input = obj as SelfMadeMaterialBillIndexDto;
            if (input == null)
            {
                var r = new BillHandleResult();
                r.Message = "参数{0}错误。".FormatString("SelfMadeMaterialBillIndexDto");
                r.State = BillHandleState.Exception;
                r.Type = MsgType.WithError;
                // The failure is thrown, not returned, unlike the early checks in Auditing.
                throw new BillHandleResultException(r);
            }
            // A full modify reloads the saved bill and attaches it as AllModifyInput before
            // handing off, so the provider receives both the stored version and the new input.
            if (input.IsAllModify)
            {
                // The stored version is read through LoadBill by the input's bill number and type,
                // before the provider saves anything.
                var loadresult = LoadBill(new LoadBillInputDto { BillNumberID = input.BillNumberID, BillType = input.BillType });

                // The loaded bill is mapped into the same input DTO type, so the stored and new
                // versions share one type.
                var iptDto = _mapper.Map<SelfMadeMaterialBillIndexDto>(loadresult);
                input.AllModifyInput = iptDto;
                return savePassProvider.AllModify(input);
            }
            // Every input without IsAllModify goes to the provider's ordinary save-and-post path.
            return savePassProvider.SavePass(input);
        }
        /// <summary>
        /// Posts a saved bill inside the caller's database context. The API input's bill type,
        /// number, business type, poster and post time are copied into a PassBillIndexEntity for
        /// the provider.
        /// </summary>
        public BillResultOutput Pass(IDbContext dbContext,ApiPassBillInput obj)
        {
            var indexEntity = new PassBillIndexEntity((int)obj.BillType.ToInt(), obj.BillNumberID);
            indexEntity.SID = obj.SID;
            indexEntity.Poster = obj.Poster; //创建过账账号对象
            indexEntity.PostTime = obj.PostTime;

            return savePassProvider.Pass(dbContext, indexEntity);
        }

        /// <summary>
        /// Loads the bill the same way as LoadBill and maps the result to the full-modify load DTO.
        /// </summary>
        public SelfMadeMeterialBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberid,BillType billType)
        {
            return _mapper.Map<SelfMadeMeterialBillIndex_AllModifyLoadBillDto>(LoadBill(new LoadBillInputDto
            {
                BillNumberID = billnumberid,
                BillType = billType
            }));
        }
        /// <summary>
        /// Fills ProcedureMaterial on products, reading task procedure flows through the caller's
        /// db context and its transaction.
        /// </summary>
        public void GenerateProcedureMaterial(SelfMadeMaterialBillIndexDto dto, IDbContext db)
        {
            // Only products with ProcedureType greater than 1 get procedure-material rows. Each
            // distinct ProcedureID among the product's linked details is added once, and the row
            // index restarts at 0 for every product.
            if (dto.Products.Any(a => a.ProcedureType > 1))
            {
                var selfList = dto.Products.Where(a => a.ProcedureType > 1).ToList();
                // Flow rows are fetched once for the task bill numbers of all selected products.
                var taskFlows = GetTaskProcedureFlows(db, selfList.Select(a => a.TaskBillNumberID).ToList());
                int row = 0;
                selfList.ForEach(a =>
                {
                    // row is shared by every iteration and reset here, so numbering restarts for
                    // each product.
                    row = 0;
                    a.ProcedureMaterial = new List<SelfMadeMaterialBillProductMaterialQtyDto>();
                    // A material belongs to the product when both have the same
                    // RelativeProductRowID, and it also needs a procedure and a task detail ID.
                    dto.Details.Where(b => b.ProcedureID > 0 && b.TaskBillID > 0 && a.RelativeProductRowID == b.RelativeProductRowID).ToList().ForEach(item =>
                    {
                        if (!a.ProcedureMaterial.Any(t => t.ProcedureID == item.ProcedureID))
                        {
                            // Example: a product with Qty 20 whose materials have procedures 5, 5
                            // and 7 gets two rows, procedure 5 at index 0 and procedure 7 at index
                            // 1. Each has Qty 20 and a FromBillId from the flow row that matches
                            // the product's task bill number and the material's task type and
                            // detail ID.
                            a.ProcedureMaterial.Add(new SelfMadeMaterialBillProductMaterialQtyDto
                                                        {
                                                            FromBillId = taskFlows.SingleOrDefault(f => f.billnumberid == a.TaskBillNumberID && f.billtype == item.TaskBillType && f.billid == item.TaskBillID).id,
                                                            FromBillnumberId = a.TaskBillNumberID,
                                                            FromBillType = (Models.BillType)a.TaskBillType,
                                                            ProcedureID = item.ProcedureID,
                                                            Qty = a.Qty,
                                                            Remarks= "", 
                                                            __RowIndex = row++
                                                        });
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Builds an unsaved material bill from one whole task order. It takes a new header, the
        /// task's open products and materials, and a new bill code, and gives each product a row
        /// index that links its materials to it.
        /// </summary>
        public SelfMadeMeterialBillIndex_LoadBillDto GenSelfMadeMaterialBill(long billnumberID)
        {
            // The header supplies the date, maker, business type and bill identity of the new
            // bill.
            var header = PublicAppService.NewBill(BillType.SELFMADE_MATERIALBILL_VCHTYPE);
            var taskLoadReuslt = LoadSelfMadeTaskBill(billnumberID, header);
            //单据编号
            var billCodecode = taskLoadReuslt.MapTo<SelfMadeMeterialBillIndex_LoadBillDto, BillCodeDto>();
            // The code request starts from the loaded bill's fields, then takes the material bill
            // type, the header date and the task's warehouse names.
            billCodecode.BillType = BillType.SELFMADE_MATERIALBILL_VCHTYPE;
            billCodecode.BillDate = header.BillDate;
            billCodecode.wfullname = taskLoadReuslt.WInFullName;
            billCodecode.KFullName = taskLoadReuslt.KOutFullName;
            taskLoadReuslt.BillCode = PublicAppService.GetBillCode(billCodecode);

            // Maps task-detail IDs to product row indexes counted from 0 with no gaps. For
            // example, products with TaskBillIDs 55, 55, 71 get row IDs 0, 0, 1. Material rows
            // whose ProductDetailID is not in this map are left out of Details.
            int tmprowindex = -1; // 将任务单行ID转为 从0开始连续
            int rowindex = -1;
            Dictionary<long, int> dicTaskRowIndex = new Dictionary<long, int>();
            foreach (var item in taskLoadReuslt.Products)
            {
                if (dicTaskRowIndex.Keys.Contains(item.TaskBillID))
                {
                    rowindex = dicTaskRowIndex[item.TaskBillID];
                }
                else
                {
                    // ++tmprowindex gives 0 for the first new TaskBillID, 1 for the next, and so
                    // on.
                    rowindex = ++tmprowindex;
                    dicTaskRowIndex.Add(item.TaskBillID, rowindex);
                }
                item.RelativeProductRowID = rowindex;
            }

            var detailsList = new List<SelfMadeMaterialBillDetailDto>();
            foreach (var item in taskLoadReuslt.MaterialDetails)
            {
                // Only materials that belong to one of the loaded products are copied, and each is
                // marked with the material source "调单".
                if (dicTaskRowIndex.Keys.Contains(item.ProductDetailID))
                {
                    item.RelativeProductRowID = dicTaskRowIndex[item.ProductDetailID];

                    // Materials are copied into the detail DTO type that Details holds.
                    // MaterialDetails also keeps the original rows.
                    var newdetail = item.MapTo<SelfMadeMaterialBill_Material_LoadBillDto, SelfMadeMaterialBillDetailDto>();
                    newdetail.MaterialSource = "调单";
                    detailsList.Add(newdetail);
                }
            }
            taskLoadReuslt.Details = detailsList;
            return taskLoadReuslt;
        }

        /// <summary>
        /// Loads and checks the task order, then reads its open product and material rows into a
        /// new bill built on the given header.
        /// </summary>
        private SelfMadeMeterialBillIndex_LoadBillDto LoadSelfMadeTaskBill(long billnumberID, BillHeaderDto header)
        {
            var loadReq = new LoadBillInputDto { BillNumberID = billnumberID, BillType = Models.BillType.SELFMADE_TASKBILL_VCHTYPE };
            // The task order is read through the task service's own LoadBill, resolved from the
            // container.
            var taskLoadReuslt = IocManager.Resolve<ISelfMadeTaskAppService>().LoadBill(loadReq);
            #region 调单验证及数据
            // Each failed check throws a plain Exception with its message, so the caller gets no
            // result object.
            if (taskLoadReuslt.BillNumberID <= 0)
            {
                throw new Exception("单据不存在，生单失败!");
            }
            if (!taskLoadReuslt.IfAudit)
            {
                throw new Exception("单据未审核，生单失败!");
            }
            if (taskLoadReuslt.IsStop)
            {
                throw new Exception("任务单已中止，生单失败!");
            }
            // Only task rows that are not stopped and still have quantity left to issue (Qty
            // greater than MaterialQty) can be turned into a material bill.
            var productDetailsIds = taskLoadReuslt.Details.Where(a => !a.IsStop && a.Qty > a.MaterialQty).Select(a => a.ID);
            // Example: rows with Qty 10 and MaterialQty 4, and with Qty 5 and MaterialQty 5, leave
            // only the first row, because the second has nothing left to issue.
            if (productDetailsIds.Count() <= 0)
            {
                throw new Exception("无可生成领料单数据，生单失败!");
            }
            #endregion

            var outputEntity = new SelfMadeMeterialBillIndex_LoadBillDto();
            //带入任务单的基础信息
            outputEntity.BillDate = header.BillDate;
            // Bill type and number come from the header, and the product query below passes this
            // bill type as @BillType.
            outputEntity.BillType = header.BillType;
            outputEntity.BillNumberID = header.BillNumberId;
            outputEntity.Maker = header.Maker;
            outputEntity.MakerName = header.MakerName;
            // Marks the bill as generated from a task order. The value -888 is used as it stands.
            outputEntity.ImportType = -888;
            outputEntity.Draft = true;

            //加载默认数据
            outputEntity.SID = header.SID;
            outputEntity.SFullName = header.SFullName;
            outputEntity.EID = taskLoadReuslt.EID;
            outputEntity.EFullName = taskLoadReuslt.EFullName;
            outputEntity.DID = taskLoadReuslt.DID;
            outputEntity.DFullName = taskLoadReuslt.DFullName;
            outputEntity.Explain = taskLoadReuslt.Explain;
            outputEntity.WInID = taskLoadReuslt.WID;
            outputEntity.WInFullName = taskLoadReuslt.WFullName;
            outputEntity.IfGetLastMatr = 0;
            // Defaults the other in/out type to 1, labelled basic production.
            outputEntity.OtherInOutType = 1;     //基本生产 
            outputEntity.OtherTypeFullName="基本生产";

            //加载自定义栏位数据
            var udProvider = new QueryBillUserDefineDataProvider();
                // Header user fields are bound with the task order's selector, which has no
                // out-warehouse, unlike the one in LoadBill.
                udProvider.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                {
                    BillNumberId = taskLoadReuslt.BillNumberID,
                    BillType = taskLoadReuslt.BillType,
                    DId = taskLoadReuslt.DID,
                    EId = taskLoadReuslt.EID
                }
            , outputEntity);

            // Example: open detail IDs 31 and 32 give "31,32", which is used for both the product
            // query and the material query.
            var genIds = string.Join(",", productDetailsIds);
            var tmpbillnberid=taskLoadReuslt.BillNumberID.ToString();


            #region 材料、商品信息        
            
            // No transaction is begun on this context, but db.Transaction is still passed to each
            // query.
            using (var db = dbFactory.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@BillNumberID", tmpbillnberid);
                parameters.Add("@BillType", outputEntity.BillType);
                parameters.Add("@DetailID", genIds);




                // Products are read by the task bill number and the open detail IDs only.
                var products = db.Query<SelfMadeMaterialBill_Product_LoadBillDto>("Web_LoadBill_Product_TaskBillDetail", parameters, commandType: CommandType.StoredProcedure, transaction: db.Transaction).ToList();

                //工序、材料信息
                var matPro = new ProcedureMaterialProvider();
                // Procedure materials are read for the task order's type and the open detail IDs,
                // with the material bill type passed as inbilltype.
                IList<ProcedureMaterialEntity> procedureMaterialList = matPro
                    .GetProcedureMaterial(
                        new ProcedureMaterialProvider_InParams
                        {
                            BillNumberID = tmpbillnberid,
                            billtype = (int)BillType.SELFMADE_TASKBILL_VCHTYPE,
                            DetailID = genIds,
                            inbilltype = (int)BillType.SELFMADE_MATERIALBILL_VCHTYPE
                        },
                        db);
                products.ForEach(item =>
                {
                    if (item.ProcedureType != 0)
                    {
                        matPro.SetProcedureMaterial(procedureMaterialList, item, 0);
                    }

                });


                outputEntity.Products = products;
                // Materials for the open detail IDs are read in the same context and kept in
                // MaterialDetails, not Details.
                var childData = db.Query<SelfMadeMaterialBill_Material_LoadBillDto>("Web_LoadBill_Material_TaskBillDetail", new { detailId = genIds, Billtype = (int)BillType.SELFMADE_MATERIALBILL_VCHTYPE }, commandType: CommandType.StoredProcedure, transaction: db.Transaction).ToList();
                outputEntity.MaterialDetails = childData;
            }
            #endregion
            QueryBillUserDefineDetailsDto query_Details = new QueryBillUserDefineDetailsDto();
            var tmporderid = genIds;
            query_Details.BillNumberId = 0;
            query_Details.BillType = taskLoadReuslt.BillType;
            if (outputEntity.Products.Count > 0)
            {
                        foreach (var r in outputEntity.Products)
                        {
                            // Example: genIds "31,32" with products whose TaskBillIDs are 31 and
                            // 32 gives "31,32,31,32".
                            tmporderid = tmporderid + "," + r.TaskBillID.ToString();
                        }

            }
             if (tmporderid != "")
            {
                        // The string starts with genIds, which is non-empty because the empty case
                        // was rejected earlier, and each product's TaskBillID is then appended.
                        // Convert.ToInt32 throws on any ID above int range.
                        query_Details.Ids = tmporderid.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
            }
            var getDetails = udProvider.GetDetailsData(query_Details);

            if (outputEntity.Products.Count > 0)
            {
                // Product stock is keyed by the IDs the product query returned, before the loop
                // swaps each ID to its TaskBillID.
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(outputEntity);

                outputEntity.Products.ForEach(item =>
                {
                    item.InOrOut = 0;
                    // The same swap as in LoadTaskBill: task values are used for binding and the
                    // stock lookup, then reset.
                    item.ID = item.TaskBillID;
                    item.BillNumberID = item.TaskBillNumberID;
                    udProvider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                    PtypeStockDto stock;
                    if (stockData.TryGetValue(item.ID, out stock))
                    {
                        item.AccountQty = stock.AccountQTY;
                    }
                    item.BillNumberID = -1;
                    item.ID = 0;
                });
            }


            ////加載库存数据（自制材料单一般不会走流转）
            if (outputEntity.MaterialDetails.Count > 0)
            {
                //使用odbc接口获取的所有库存
                List<StockDto> stock = null;
                // Despite its name, this counts materials that already have a warehouse. The full
                // stock list is only queried when no material has one.
                var noHaveKIDdetailCount = outputEntity.MaterialDetails.Where(a => a.KID > 0).Count();
                if (noHaveKIDdetailCount <= 0)
                {
                    // The full stock list is fetched only when no material has a warehouse.
                    stock = PublicAppService.QueryStock();
                }

                //处理只有单一库存商品
                StockDto onlyStock = null;
                CargoStockDto onlyStockDefaultCargo = null;
                // A single stock is assigned as the default only when exactly one exists. Its
                // default cargo is assumed to be non-null when it is used below.
                if (null != stock && stock.Count == 1)
                {
                    onlyStock = stock.FirstOrDefault();
                    onlyStockDefaultCargo = PublicAppService.GetDefaultCargo(onlyStock.Kid);
                }

                // Example: when every material has KID 0 and the stock list holds one stock, each
                // material gets that stock and its default cargo, and the first one also sets the
                // out-warehouse. With two or more stocks, no default is applied.
                outputEntity.MaterialDetails.ForEach(item =>
                {
                    //唯一库存赋值
                    if (item.KID <= 0 && onlyStock != null)
                    {
                        item.KID = onlyStock.Kid;
                        item.KFullName = onlyStock.Kfullname;

                        item.CargoID = onlyStockDefaultCargo.CargoID;
                        item.CargoFullName = onlyStockDefaultCargo.CargoFullName;
                    }
                    // The first material that has a warehouse sets the bill's out-warehouse, and
                    // later rows do not change it.
                    if (item.KID > 0 && outputEntity.KOutID <= 0)
                    {
                        outputEntity.KOutID = item.KID;
                        outputEntity.KOutFullName = item.KFullName;
                    }
                });


                // This must run after the warehouse defaults are applied, because the stock query
                // takes each material's KID and CargoID.
                var stockData = MultGoodsStocksQTY(outputEntity);
                var ptypeKtypeDtos = new List<PtypeKtypeDto>();
                // Same order as in the product loop: ID takes the cast TaskBillID, which
                // MultGoodsStocksQTY used as the key.
                outputEntity.MaterialDetails.ForEach(item =>
                {
                    item.InOrOut = 1;
                    //获取价格
                    var ptypeKtypeDto = new PtypeKtypeDto
                    {
                        KID = item.KID,
                        PID = item.PID,
                        QTY = item.Qty
                    };
                    ptypeKtypeDtos.Add(ptypeKtypeDto);

                    item.ID = (int)item.TaskBillID;
                    item.BillNumberID = item.TaskBillNumberID;
                    udProvider.SetUserDefineDetailsDataBinder(getDetails, item, 1);

                    //设置库存账面数量
                    PtypeStockDto stockAccount;
                    if (stockData.TryGetValue(item.ID, out stockAccount))
                    {
                        item.AccountQty = stockAccount.AccountQTY;
                    }

                    item.ID = 0;
                    item.BillNumberID = -1;
                });
                // Cost prices are requested in one batch for every material, including those whose
                // KID is still 0.
                var costData = PublicAppService.GetCostPriceBatch(ptypeKtypeDtos);
                if (costData.Count > 0)
                {
                    foreach (var obj in outputEntity.MaterialDetails)
                    {
                        // The cost is matched on PID and KID only, so materials with the same
                        // product and warehouse get the same cost price. A material with no match
                        // keeps its loaded CostPrice and CostTotal.
                        var costItem = costData.Where(item => item.GetValue<int>("pid", 0) == obj.PID && item.GetValue<int>("kid", 0) == obj.KID).FirstOrDefault();
                        if (costItem != null)
                        {
                            obj.CostPrice = costItem.GetValue<decimal>("costprice", 0);
                            // The total is the cost price times the quantity, rounded by ToTotal.
                            // For example, 2.5 × 4 gives 10.
                            obj.CostTotal = DigitConfigExtension.ToTotal(obj.CostPrice * obj.Qty);
                        }
                    }
                }


            }
            // The comment records the task order's code, the first product's name and the header's
            // maker name.
            if (outputEntity.Products != null && outputEntity.Products.Count > 0)
            {
                // The comment names only the first product, even when several products are loaded.
                outputEntity.Comment = string.Format("由生产任务单【{0}】生成【{1}】领料单：{2}", taskLoadReuslt.BillCode, outputEntity.Products.FirstOrDefault().FullName, header.MakerName);
            }

            return outputEntity;
        }
        /// <summary>
        /// 获取生产任务单SOP
        /// </summary>
        /// <param name="db"></param>
        /// <param name="billnumnberids"></param>
        /// <returns></returns>
        private List<dynamic> GetTaskProcedureFlows(IDbContext db,List<long> billnumnberids)
        {
            // Lists each task-order detail row of the given bills together with the ID of its
            // matching procedure-flow row. The left join leaves b.id null where no flow row
            // matches. The caller reads .id from the result of SingleOrDefault, so a task row with
            // no matching detail fails there, while a null id is simply carried into FromBillId.
            string sql = @"select a.billnumberid,a.billtype,a.id billid,b.id from Bill_SelfMadeTaskBill a
                       left join Bill_SelfMadeTaskBill_ProcedureFlow b on a.BillNumberID=b.BillNumberID and a.BillType=b.BillType and a.RelativeProductRowID=b.RelativeProductRowID and a.ProcedureID=b.ProcedureID
                        where a.billnumberid in (select a from dbo.f_split(@ids,',')) and a.billtype=701;";
            // The bill numbers are joined with commas and split in SQL by dbo.f_split. The bill
            // type filter is written into the SQL text and not passed as a parameter.
            return db.Query(sql, new
            {
                ids = string.Join(",", billnumnberids)
            }, transaction: db.Transaction).ToList();
        }
        #endregion
    }
}
