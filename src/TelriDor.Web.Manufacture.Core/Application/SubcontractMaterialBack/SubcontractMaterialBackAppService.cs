/*
 * Handles the subcontract material back bill: it starts a new bill, loads a saved one, loads rows
 * from the task-bill domain service, submits a saved bill for audit, and builds a new back bill
 * from an audited subcontract task bill. Each bill has product rows (Products, InOrOut 0) and
 * material rows (Details, InOrOut 1). Each row gets user-defined column values, and stock or
 * subcontract quantities that are matched back to it by row ID. Saving, posting and passing all go
 * to the injected save/pass provider. Auditing reports through that same path when the audit
 * passes and auto-pass is enabled.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterialBack;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.Caches;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Models;
using System.Data;
using TelriDor.Web.Models.Auditing;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.FrameWorks;
using Galbenia.Configuration;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterialBack
{

    /// <summary>
    /// Registered under a name equal to the bill type enum member that this service stamps on the
    /// bills it generates.
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_MATERIALBACKBILL_VCHTYPE")]
    public class SubcontractMaterialBackAppService : BillBaseAppProvider, ISubcontractMaterialBackAppService
    {
        #region 构造函数
        
        /// <summary>
        /// Domain service that builds the row set for LoadTaskBill inside that method's
        /// transaction.
        /// </summary>
        protected readonly ISubcontractMaterialBackDomainService domainService;
        /// <summary>
        /// Every save, save-and-pass and pass call is handed to this provider.
        /// </summary>
        private readonly SubcontractMaterialBackBillSavePassProvider savePassProvider;
    	/// <summary>
    	/// Built in the constructor from base-class members; it supplies the default warehouse,
    	/// bill codes and user-defined binders.
    	/// </summary>
    	protected BillAppUtils billAppUtils;
    	protected readonly IDogsAppService dogService;
        /// <summary>
        /// Shared lookups used here for stock and subcontract quantities, bill codes, warehouses,
        /// default cargo slots and subcontract prices.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Taken from the configuration in the constructor; every database context opened here
        /// comes from it.
        /// </summary>
        public IDbContextFactory  dbFactory { get; set; }
        public SubcontractMaterialBackAppService(
            IBillAppConfiguration configuration,
            ISubcontractMaterialBackDomainService domainService,
            IPublicAppService PublicAppService, SubcontractMaterialBackBillSavePassProvider savePassProvider
        ): base(configuration)
        {
            // The factory must be assigned before billAppUtils is created on the line after next,
            // because it is passed into that object.
            this.dbFactory = configuration.DBFactory;
			this.domainService = domainService;
			this.billAppUtils = new BillAppUtils(this.Logger, this.defineManager, this.dbFactory, this.session);
            this.PublicAppService = PublicAppService;
            this.savePassProvider = savePassProvider;
        }
        #endregion

        #region 接口实现

        /// <summary>
        /// Builds an unsaved bill header with no rows: the current user as maker, today's date, the
        /// default warehouse and a freshly generated bill code. The result is marked as a draft.
        /// </summary>
        public SubcontractMaterialBackBillIndex_LoadBillDto NewBill(LoadBillInputDto input){
            SubcontractMaterialBackBillIndex_LoadBillDto result = new SubcontractMaterialBackBillIndex_LoadBillDto();
            result.Maker = this.session.UserId;
            result.MakerName = this.session.UserName();
            result.BillDate = DateTime.Now.FormatCN();
            StypeEntity stype = this.billAppUtils.GetDefaultStype();
            result.SID = stype.SID;
            result.SFullName = stype.SFullname;
            GetBillCodeEntity getEntity = new GetBillCodeEntity();
            getEntity.BillType = input.BillType;
            getEntity.BillNumberID = input.BillNumberID;
            getEntity.BillDate = result.BillDate;
            getEntity.SID = result.SID;

            //设置默认员工部门
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                // The code generator is given the user's own name and department only when the
                // user may not change the employee and is not an administrator. Otherwise those
                // parts are left unset.
                getEntity.EFullName = SessionManager.UserName;
                getEntity.DFullName = UserInfoSetting.DepartmentName;
            }

            getEntity.MakerName = SessionManager.UserName;

            // The bill code depends on the bill type, number, date, warehouse and the names set
            // above, so every one of them must be filled in before this call.
            result.BillCode = billAppUtils.BillCodeManager.GetBillCode(getEntity);
            result.GridType = this.userConfig.Gridtype;
            result.Draft = true;
            // The in/out type is copied only when a configured type exists for this bill type;
            // otherwise both fields keep their defaults.
            var customType=PublicAppService.GetBillOtherInOutType(input.BillType);
            if (customType != null)
            {
                result.OtherInOutType = customType.GetValue<int>("id");
                result.OtherTypeFullName = customType.GetValue<string>("fullname");
            }

            return result;
        } //新建单据

        /// <summary>
        /// Loads a saved bill through three stored procedures (header, material rows, product
        /// rows), then fills user-defined values, serial columns and quantity lookups into the
        /// rows.
        /// </summary>
        public SubcontractMaterialBackBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            SubcontractMaterialBackBillIndex_LoadBillDto result = new SubcontractMaterialBackBillIndex_LoadBillDto();

            using (IDbContext dbContext = this.dbFactory.Create())
            {
                var data = dbContext.Query<SubcontractMaterialBackBillIndex_LoadBillDto>("[Web_SubcontractMaterialIndexQuery]", new
                {
                    BillnumberID = input.BillNumberID,
                    BillType = (int)input.BillType,
                },commandType:CommandType.StoredProcedure);
                result = data.FirstOrDefault();
                // A missing header stops the load with a FatalException before any row query is
                // run.
                if (result == null)
                {
                    throw new FatalException("单据不存在！");
                }
                // Material rows go to Details, and product rows (queried next) go to Products.
                var detailsData = dbContext.Query<SubcontractMaterialBackBill_Material_LoadBillDto>("[Web_SubcontractMaterialBackBillDetailsQuery]", new
                {
                    BillnumberID = input.BillNumberID,
                    BillType = (int)input.BillType
                },commandType:CommandType.StoredProcedure);
                var materialData = detailsData.ToList();
                var productsData = dbContext.Query<SubcontractMaterialBackBill_Product_LoadBillDto>("[Web_SubcontractMaterialBackBillProductsQuery]", new
                {
                    BillnumberID = input.BillNumberID,
                    BillType = (int)input.BillType
                },commandType:CommandType.StoredProcedure);
                var productData = productsData.ToList();
                QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                QueryBillSelectorIndexDto queryBillUserIndexDefineDto = new QueryBillSelectorIndexDto()
                {
                    BillNumberId = result.BillNumberID,
                    BillType = result.BillType,
                    DId = result.DID,
                    EId = result.EID,
                    KId = result.KInID,
                    BId = result.BID,
                    DealBId = result.DealBID
                };
                // User-defined header values are matched on the saved bill's number and type and
                // on its department, employee, warehouse, business unit and dealer IDs.
                provider.UserDefineIndexDataBind(queryBillUserIndexDefineDto, result);

                //自定义行项目
                QueryBillUserDefineDetailsDto queryBillUserDefineDetailsDto = new QueryBillUserDefineDetailsDto()
                {
                    BillNumberId = result.BillNumberID,
                    BillType = result.BillType
                };

                // One user-defined detail set is fetched for the whole bill and then handed to
                // each row's binder, with 0 for product rows and 1 for material rows.
                var getDetails = provider.GetDetailsData(queryBillUserDefineDetailsDto);
                //序列码获取

                var serPro = new SerialProvider();
                SerialProvider_InParams inputs = new SerialProvider_InParams();
                inputs.BillNumberId = input.BillNumberID.ToString();
                inputs.billtype = input.BillType;
                // Serial columns are read once here but applied only to material rows below.
                var serialList = serPro.GetSerialColumns(inputs);
                result.Products = productData;
                if (result.Products.Count > 0)
                {
                    // The stock lookup returns a dictionary keyed by row ID, so each product row
                    // finds its own account quantity by item.ID; a row with no entry keeps its
                    // AccountQty.
                    var stockData = MultGoodsStocksQTYAndVirtualStockQty(result);
                    result.Products.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        provider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                        if (stockData.TryGetValue(item.ID, out var s))
                        {
                            item.AccountQty = s.AccountQTY;
                        }
                    });
                }

                result.Details = materialData;
                if (result.Details.Count > 0)
                {
                    // Subcontract quantities are keyed by material row ID in the same way as the
                    // stock lookup above.
                    var stockData = MultGoodsSubcontractQty(result);
                    result.Details.ForEach(item =>
                    {
                        item.InOrOut = 1;
                        provider.SetUserDefineDetailsDataBinder(getDetails, item, 1);
                        serPro.SetSerialColumns(serialList, item, 0);
                        // The header's dealer is copied onto a material row only when that row has
                        // a quantity entry; rows without one keep their own dealer.
                        if (stockData.TryGetValue(item.ID, out var s))
                        {
                            item.SubcontractQty = s.SubcontractQty;
                            item.DealBID = result.DealBID;
                            item.DealBName = result.DealBName;
                        }
                    });
                }

                result.GridType = this.userConfig.Gridtype;

                return result;

            }

        } //加载单据

        /// <summary>
        /// Builds one stock query item per product row, with __rowIndex set to the row ID, and
        /// returns the results keyed by that index. A null bill or an empty product list returns an
        /// empty dictionary without calling the service. Row IDs must be distinct, because
        /// ToDictionary throws on a repeated key.
        /// </summary>
        Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SubcontractMaterialBackBillIndex_LoadBillDto dto)
        {
            if (dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var detail = dto.Products;
            if (detail == null || detail.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var plist = new List<PtypeStockDto>();

            detail.ForEach(item =>
            {
                PtypeStockDto p = new PtypeStockDto();
                // __rowIndex carries the row ID through the service call; the callers later use it
                // to find each row's result.
                p.__rowIndex = item.ID;
                p.PID = item.PID;
                p.BillType = dto.BillType;
                p.SID = dto.SID;
                // Product stock is queried with warehouse and cargo set to 0 and with no produce
                // or valid dates. The base and measuring units both use the row's UID.
                p.KID = 0;
                p.ItemID = item.ItemID;
                p.ProduceDate = "";
                p.ValidDate = "";
                p.CargoID = 0;
                p.GoodsNumber = item.GoodsNumber;
                p.BaseUnitID = item.UID;
                p.MUID = item.UID;
                p.IsProduct = true;
                plist.Add(p);
            });

            var res = PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
            return res;
        }

        /// <summary>
        /// Like the product stock lookup, but for material rows. It asks for subcontract quantities
        /// and returns them keyed by row ID; a null bill or an empty detail list gives an empty
        /// dictionary.
        /// </summary>
        Dictionary<int, PtypeStockDto> MultGoodsSubcontractQty(SubcontractMaterialBackBillIndex_LoadBillDto dto)
        {
            if (dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var detail = dto.Details;
            if (detail == null || detail.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var plist = new List<PtypeStockDto>();

            detail.ForEach(item =>
            {
                PtypeStockDto p = new PtypeStockDto();
                // Material rows pass their own dealer, dates, cargo slot and measuring unit, so
                // quantities are looked up at that level of detail.
                p.__rowIndex = item.ID;
                p.PID = item.PID;
                p.BillType = dto.BillType;
                p.SID = dto.SID;
                p.DealBID = item.DealBID;
                p.ItemID = item.ItemID;
                p.ProduceDate = item.ProduceDate;
                p.ValidDate = item.ValidDate;
                p.CargoID = item.CargoID;
                p.GoodsNumber = item.GoodsNumber;
                p.BaseUnitID = item.UID;
                p.MUID = item.MUID;
                plist.Add(p);
            });

            // A repeated row ID in the result makes ToDictionary throw, so this lookup needs one
            // result per row.
            var res = PublicAppService.MultGoodsSubcontractQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
            return res;
        }
        /// <summary>
        /// Loads rows from the task bill into a new, unsaved material back bill inside a
        /// transaction. The IDs the user-defined lookup needs are collected, and each row is
        /// briefly given its task-bill identity so its custom values can be bound. Any exception
        /// rolls back the transaction and is thrown again.
        /// </summary>
        public SubcontractMaterialBackBillIndex_LoadBillDto LoadTaskBill(string billnumberID, int BillType, string DetailIDs)
        {
            using (var dbContext = this.dbFactory.Create())
            {
                // The transaction covers the domain service load below and is committed only after
                // the result is fully built.
                dbContext.BeginTransaction();
                try
                {
                    string ids = DetailIDs;//把detailids参数值传给ids用
                    var database = new DomainEntityContext(dbContext);
                    // ids starts as the passed detail IDs, and each product row's TaskBillID is
                    // appended below; for example "12,13" with products from task rows 5 and 6
                    // becomes "12,13,5,6".
                    SubcontractMaterialBackBillIndex_LoadBillDto result = domainService.LoadTaskBill(database, billnumberID, BillType, DetailIDs);
                    if (result.Products.Count > 0)
                    {
                        foreach (var item in result.Products)
                        {
                            ids = ids + "," + item.TaskBillID.ToString();
                        }
                    }
                    QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                    QueryBillSelectorIndexDto queryBillUserIndexDefineDto = new QueryBillSelectorIndexDto()
                    {
                        BillNumberId = result.BillNumberID,
                        BillType = result.BillType,
                        DId=result.DID,
                        EId=result.EID,
                        KId = result.KInID,
                        BId = result.BID,
                        DealBId = result.DealBID,
                    };
                    // Custom header values are bound only when the loaded result already has a
                    // positive bill number.
                    if (queryBillUserIndexDefineDto.BillNumberId>0)
                    {
                        provider.UserDefineIndexDataBind(queryBillUserIndexDefineDto, result);
                    }

                    //自定义行项目
                    QueryBillUserDefineDetailsDto queryBillUserDefineDetailsDto = new QueryBillUserDefineDetailsDto()
                    {
                        BillNumberId = 0,
                        BillType = result.BillType,
                    };
                    // With an empty ids string no Ids filter is set; otherwise each
                    // comma-separated part is converted to an int.
                    if (ids != "")
                    {
                        queryBillUserDefineDetailsDto.Ids = ids.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
                    }
                    // BillNumberId 0 asks for detail values of a new bill; the Ids filter
                    // restricts them to the task-bill rows collected above.
                    var getDetails = provider.GetDetailsData(queryBillUserDefineDetailsDto);

                    if (result.Products.Count > 0)
                    {
                        result.Products.ForEach(item =>
                        {
                            item.InOrOut = 0;
                            // ID and BillNumberID temporarily take the task-bill row's values so
                            // the binder matches this row against the data fetched with those IDs.
                            item.ID = item.TaskBillID;
                            item.BillNumberID = item.TaskBillNumberID;
                            provider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                            // The rows are then given ID 0 and BillNumberID -1 so none of them
                            // keeps an identity from the task bill.
                            item.ID = 0;
                            item.BillNumberID = -1;
                        });
                    }
                    if (result.Details.Count > 0)
                    {
                        result.Details.ForEach(item =>
                        {
                            item.InOrOut = 1;
                            item.ID = item.TaskBillID;
                            item.BillNumberID = item.TaskBillNumberID;
                            provider.SetUserDefineDetailsDataBinder(getDetails, item, 1);
                            item.ID = 0;
                            item.BillNumberID = -1;
                        });
                    }
                    result.GridType = this.userConfig.Gridtype;

                    // The header is likewise given bill number -1 and this service's own bill type
                    // before it is returned.
                    result.BillNumberID = -1;
                    result.BillType = TelriDor.Web.Models.BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE;
                    // Commit happens only after every row has been bound; an exception anywhere
                    // above reaches one of the rollback handlers instead.
                    dbContext.Commit();
                    return result;
                }
                catch (BillHandleResultException msgEx)
                {
                    // Both handlers roll back first and then throw the same exception, so the
                    // caller sees what went wrong and nothing in the transaction is kept.
                    dbContext.Rollback();
                    throw msgEx;
                }
                catch (Exception ex)
                {
                    dbContext.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Submits a bill that is already saved for audit. It checks the bill, runs the audit
        /// verification, logs the submission, runs the maker's audit step, and may pass the bill
        /// automatically. A null input or an unsaved bill (BillNumberID 0 or less) gets an error
        /// result back instead of an exception.
        /// </summary>
        public BillResultOutput Auditing(SubcontractMaterialBackBillIndex_SaveDto input)
        {
            if (input == null)
            {
                var res = new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = $"数据异常：{nameof(SubcontractMaterialBackBillIndex_SaveDto)}",
                });
                return res;
            }

            if (input.BillNumberID <= 0)
            {
                var res = new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存",
                });
                return res;
            }

            // The mapper copies the header fields and sets MaterialTotalQty to the sum of Qty over
            // the material rows; for example rows with Qty 3 and 2 give 5.
            MapperConfiguration config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SubcontractMaterialBackBillIndex_SaveDto, AuditingReasonParams>()
                    .ForMember(a=>a.MaterialTotalQty,b=>b.MapFrom(src=> src.Details.Sum(c=>c.Qty)) );
                configExpression.CreateMap<SubcontractMaterialBackBill_Material_SaveDto, AuditingReasonDetailsParams>();
            });

            // Whatever the mapper puts into Details and SourceDetails is replaced a few lines
            // below by the lists built by hand.
            var _auditParams = config.CreateMapper().Map<AuditingReasonParams>(input);
            List<AuditingReasonDetailsParams> list = new List<AuditingReasonDetailsParams>();
            // Product rows become the audit Details, carrying only the full name and the client
            // row index.
            foreach (var item in input.Products)
            {
                AuditingReasonDetailsParams det = new AuditingReasonDetailsParams();
                det.Fullname = item.FullName;
                det.__RowIndex = item.__RowIndex;
                list.Add(det);
            }

            List<AuditingReasonDetailsParams> listsrc = new List<AuditingReasonDetailsParams>();

            // Material rows become the audit SourceDetails, in the same reduced form.
            foreach (var item in input.Details)
            {
                AuditingReasonDetailsParams src = new AuditingReasonDetailsParams();
                src.Fullname = item.FullName;
                src.__RowIndex = item.__RowIndex;
                listsrc.Add(src);
            }

            _auditParams.Details = list;
            _auditParams.SourceDetails = listsrc;
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, _auditParams.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, _auditParams.UserDefineDetail);

            // The verification result decides every branch that follows: a confirmation request
            // stops here, NotSet picks the "no audit needed" message, and success is one of the
            // three conditions for passing.
            var _vret = this.IocManager
                .Resolve<IBillAuditingProvider>()
                .SaveAuditingVerify(_auditParams);

            //判断审核是否通过
            if (_vret.Result(AuditingResult.WithAuditConfirm))
            {
                // When the verifier asks for confirmation, an error result with state -1 is
                // returned and no log entry is written. The message says the bill stays a draft
                // and gives the verifier's reason.
                var res = new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = _auditParams.BillNumberId,
                    State = (BillHandleState)(-1),
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{_vret.Msg}"
                });
                return res;
            }


            // The submission is logged with the sum of CostTotal over the material rows; BID
            // defaults to 0 when null. The maker's audit step then runs for this bill number, type
            // and maker.
            RecordBillOperationLog(
                input.BillNumberID,
                (int)input.BillType,
                input.BillCode,
                input.BillDate,
                input.DealBID,
                input.BID ?? 0,
                input.EID,
                input.DID,
                input.Details.Sum(a=>a.CostTotal),
                BillOperationType.Add,
                true);

            //进行单据保存提交 即调用 MakerAudit
            var _makerAudit = this.IocManager
                .Resolve<IBillAuditingActionManager>()
                .MakerAudit(new AuditingWayOfMakerParams()
                {
                    BillNumberID = input.BillNumberID,
                    BillType = input.BillType,
                    Maker = input.Maker
                });



            // The auditing-passed steps run only when the verification succeeded, the maker's step
            // succeeded and its status is AuditedPass.
            if (_vret.IsSuccess() && _makerAudit.IsSuccess() && _makerAudit.IfAudit == IfAuditStatus.AuditedPass)
            {
              

                RecordBillOperationLog(
                    input.BillNumberID,
                    (int)input.BillType,
                    input.BillCode,
                    input.BillDate,
                    input.DealBID,
                    input.BID ?? 0,
                    input.EID,
                    input.DID,
                    input.Details.Sum(a=>a.CostTotal),
                    BillOperationType.AuditedPass,
                    true);

                // The bill passes automatically only when it is not a draft and the
                // auto-pass-after-audit setting is on; otherwise the code falls through to the
                // summary message.
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                { //启用了单据审核后自动过账
                    // The AutoPass log entry is written only when the pass result is OK, but the
                    // pass result is returned whatever its type.
                    var savepass = this.SavePass(input);
                    if (savepass.Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(
                            input.BillNumberID,
                            (int)input.BillType,
                            input.BillCode,
                            input.BillDate,
                            input.DealBID,
                            input.BID ?? 0,
                            input.EID,
                            input.DID,
                            input.Details.Sum(a=>a.CostTotal),
                            BillOperationType.AutoPass,
                            false);
                    }

                    // The returned pass result is marked as audited and given this bill's number
                    // so the caller sees both.
                    savepass.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    savepass.Result.BillNumberid = input.BillNumberID;

                    return savepass;
                }
            }

            // NotSet takes precedence for the message. "Audit complete" needs a non-draft bill
            // that passed both steps, and any other case reports the bill as submitted for audit;
            // a draft that passed both steps therefore still gets "submitted".
            var str = _vret.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" :
                !input.Draft && _vret.IsSuccess() && _makerAudit.IsSuccess() && _makerAudit.IfAudit == IfAuditStatus.AuditedPass
                    ? "\n 单据审核完成！"
                    : "\n 单据已经提交审核！";

            // Reaching this point returns a result of type WithOk that carries the verifier's
            // message as metadata.
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = _auditParams.BillNumberId,
                State = BillHandleState.Error,
                Type = MsgType.WithOk,
                MetaData = _vret.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！" + str
            });
        } //审核

        
        #region 保存
        /// <summary>
        /// Saving is handed to the save/pass provider unchanged.
        /// </summary>
        public BillResultOutput Save(SubcontractMaterialBackBillIndex_SaveDto input){
            return savePassProvider.Save(input);
        } //保存单据

        /// <summary>
        /// Takes any bill input DTO but accepts only this bill's save DTO; any other type, null
        /// included, throws a BillHandleResultException with state -1 instead of returning an error
        /// result.
        /// </summary>
        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            if (!(obj is SubcontractMaterialBackBillIndex_SaveDto entity))
            {
                var resulte = new BillHandleResult
                {
                    Message = "参数{0}错误。".FormatString(nameof(SubcontractMaterialBackBillIndex_SaveDto)),
                    State = (BillHandleState)(-1),
                    Type = MsgType.WithError
                };
                throw new BillHandleResultException(resulte);
            }

            // Auditing's auto-pass branch also comes through here.
            return savePassProvider.SavePass(entity);
        }

        #endregion

        #region 保持过账

        /// <summary>
        /// Passes a bill on a database context owned by the caller. This method neither opens nor
        /// commits a transaction.
        /// </summary>
        public BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj)
        {
            // The pass entity is built from the bill type as an int and the bill number, then
            // given the warehouse, poster and post time.
            var input = new PassBillIndexEntity(obj.BillType.ToInt(), obj.BillNumberID);
            input.SID = obj.SID;
            input.Poster = obj.Poster;
            input.PostTime = obj.PostTime;
            return savePassProvider.Pass(dbContext, input);
        }
        #endregion

        /// <summary>
        /// Builds an unsaved material back bill from an audited subcontract task bill: it creates a
        /// new header, copies the task rows, generates a bill code and links each material row to
        /// its product row.
        /// </summary>
        public SubcontractMaterialBackBillIndex_LoadBillDto GenSubcontractMaterialBackBill(long billnumberID) {
            // The new header supplies the date, number, maker and warehouse for the generated
            // bill.
            var header = this.PublicAppService.NewBill(BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE);
            var taskBill = this.LoadSubcontractTaskBill(billnumberID, header);
            //初始化单据编码
            var getBillCodeDto = taskBill.MapTo<BillCodeDto>();
            // The code input is mapped from the loaded bill, but the type and date are then set to
            // the back bill's values. The names come from the dealer and from the header warehouse
            // chosen while the rows were loaded.
            getBillCodeDto.BillType = BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE;
            getBillCodeDto.BillDate = header.BillDate;
            getBillCodeDto.DealBFullName = taskBill.DealBName;
            getBillCodeDto.KFullName = taskBill.KInFullName;
            taskBill.BillCode = PublicAppService.GetBillCode(getBillCodeDto);

            #region

            //检查相对产品行是否存在
            int ri = -1;
            // Each distinct TaskBillID gets a row number from 0 in order of first appearance, and
            // products that share a TaskBillID share the number; for example TaskBillIDs 7, 9, 7
            // give 0, 1, 0.
            int rr;
            //记录taskbillid 所在产品行
            Dictionary<long, int> dic = new Dictionary<long, int>();
            foreach (var item in taskBill.Products)
            {
                // A TaskBillID that has already been seen reuses its number instead of taking the
                // next one.
                if (dic.Keys.Contains(item.TaskBillID))
                {
                    rr = dic[item.TaskBillID];
                }
                else
                {
                    rr = ++ri;
                    dic.Add(item.TaskBillID, rr);
                }
                item.RelativeProductRowID = rr;
            }

            // A material row whose TaskProductID matches a product TaskBillID gets that product's
            // row number and the source text shown. Rows with no match keep their
            // RelativeProductRowID and MaterialSource unchanged.
            foreach (var item in taskBill.Details)
            {
                if (dic.Keys.Contains(item.TaskProductID))
                {
                    item.RelativeProductRowID = dic[item.TaskProductID];
                    item.MaterialSource = "调单";
                }
            }

            #endregion 

            return taskBill;
        }

        /// <summary>
        /// Loads the task bill, checks that it can be used, and fills a new back bill with the
        /// task's header data and with product and material rows for its open detail lines. It adds
        /// stock, subcontract quantities, default warehouse, custom values and prices. Each failed
        /// check throws an Exception, and the message says the bill could not be generated.
        /// </summary>
        SubcontractMaterialBackBillIndex_LoadBillDto LoadSubcontractTaskBill(long billnumberID, BillHeaderDto header)
        {
            var billInput = new LoadBillInputDto()
            {
                BillType = BillType.SUBCONTRACT_TASKBILL_VCHTYPE,
                BillNumberID = billnumberID,
            };
            // The task bill is loaded through the task bill's own app service, using the task bill
            // type.
            var taskBill = this.IocManager.Resolve<ISubcontractTaskAppService>().LoadBill(billInput);
            // The checks run in order: the task bill must exist, be audited and not be stopped.
            if (taskBill.BillNumberID <= 0)
            {
                throw new Exception("单据不存在，生单失败!");
            }
            if (taskBill.IfAudit == false)
            {
                throw new Exception("单据未审核，生单失败!");
            }
            if (taskBill.IsStop)
            {
                throw new Exception("任务单已中止，生单失败!");
            }
            // A detail line counts only if it is not stopped, is a material reference, and still
            // has some quantity left; for example MaterialQty 10 and UseQty 10 leaves 0, so that
            // line is skipped.
            var subcontractTaskDetailsIds = taskBill.Details.Where(a => a.IsStop == false && a.IsMaterialRefer && (a.MaterialQty - a.UseQty) > 0).Select(a => a.ID);
            // With no detail line left there is nothing to return, so generation stops here.
            if (subcontractTaskDetailsIds.Count() <= 0)
            {
                throw new Exception("无可生成退料单数据，生单失败!");
            }
            var result = new SubcontractMaterialBackBillIndex_LoadBillDto();
            result.BillDate = header.BillDate;
            result.BillType = header.BillType;
            result.BillNumberID = header.BillNumberId;
            result.Maker = header.Maker;
            result.MakerName = header.MakerName;
            result.ImportType = -888;
            result.Draft = true;



            result.SID = header.SID;
            result.SFullName = header.SFullName;
            result.EID = taskBill.EID;
            result.EFullName = taskBill.EFullName;
            result.DID = taskBill.DID;
            result.DFullName = taskBill.DFullName;

            result.Explain = taskBill.Explain;
            result.DealBID = taskBill.DealBID;
            result.DealBName = taskBill.DealBName;
            result.IfGetLastMatr = 0;
            result.OtherInOutType = 9;
            result.OtherTypeFullName = "委外发料";

            #region 自定义单据设置

            //填充自定义单据头处理器
            QueryBillUserDefineDataProvider _queryUserDefineProvider = new QueryBillUserDefineDataProvider();
            // Custom header values come from the task bill's number, type, department and
            // employee, so the new bill takes the task bill's custom header data.
            QueryBillSelectorIndexDto queryBillUserIndexDefineDto = new QueryBillSelectorIndexDto
            {
                BillNumberId = taskBill.BillNumberID,
                BillType = taskBill.BillType,
                DId = taskBill.DID,
                EId = taskBill.EID
            };
            _queryUserDefineProvider.UserDefineIndexDataBind(queryBillUserIndexDefineDto, result);

            //获取自定义行项目数据
            var ids = string.Join(",", subcontractTaskDetailsIds);

            // The product procedure takes the task bill number as a string, the new bill's type
            // and the comma-joined detail IDs. The material procedure is given the same IDs.
            var first = taskBill.BillNumberID.ToString();
            using (var dbContexts = this.dbFactory.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@BillNumberID", first);
                parameters.Add("@BillType", result.BillType);
                parameters.Add("@DetailID", ids);
                var data = dbContexts.Query<SubcontractMaterialBackBill_Product_LoadBillDto>("Web_LoadBill_Product_SubcontractTaskBillDetail",parameters,dbContexts.Transaction,commandType:CommandType.StoredProcedure)
                    .ToList();
                result.Products = data;

                var data1 = dbContexts.Query<SubcontractMaterialBackBill_Material_LoadBillDto>("Web_LoadBill_Material_SubcontractTaskBillDetail",new{ids =ids ,pid=704},dbContexts.Transaction,commandType:CommandType.StoredProcedure).ToList();

                result.Details = data1;
            }

               
            //自定义行项目
            QueryBillUserDefineDetailsDto queryBillUserDefineDetailsDto = new QueryBillUserDefineDetailsDto()
            {
                BillNumberId = 0, //取值为0表示新建单据，统一显示默认值
                BillType = taskBill.BillType,
            };
      
            // prodIds is the remaining detail IDs followed by each product's TaskBillID; it is
            // never empty, because at least one detail ID passed the check above.
            string prodIds = ids;
            if (result.Products.Count > 0)
            {
                foreach (var item in result.Products)
                {
                    prodIds = prodIds + "," + item.TaskBillID.ToString();
                }
            }
            if (prodIds != "")
            {
                queryBillUserDefineDetailsDto.Ids = prodIds.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
            }
            var getDetails = _queryUserDefineProvider.GetDetailsData(queryBillUserDefineDetailsDto);

            #endregion
            if (result.Products.Count > 0)
            {
                //加载库存数据
                result.Products.ForEach(item => item.ID = item.TaskBillID);
                // IDs are set to TaskBillID before the stock lookup because the lookup keys its
                // results by row ID.
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(result);
                result.Products.ForEach(item =>
                {
                    item.InOrOut = 0;
                    // ID and BillNumberID hold the task-bill values while the row is bound and its
                    // stock is looked up, then are reset to 0 and -1 below.
                    item.ID = item.TaskBillID;
                    item.BillNumberID = item.TaskBillNumberID;
                    _queryUserDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                    if (stockData.TryGetValue(item.ID, out var s))
                    {
                        item.AccountQty = s.AccountQTY;
                    }
                    item.BillNumberID = -1;
                    item.ID = 0;
                });
            }
            if (result.Details.Count > 0)
            {
                // The warehouse list is queried only when no material row has a warehouse.
                List<StockDto> stock = null;
                StockDto onlyStock = null;
                CargoStockDto onlyStockDefaultCargo = null;

                if (result.Details.Where(a => a.KID > 0).Count() <= 0)
                {
                    stock = PublicAppService.QueryStock();
                }
                // A default is used only when exactly one warehouse exists; its default cargo slot
                // is fetched along with it.
                if (stock != null && stock.Count == 1)
                {
                    onlyStock = stock.FirstOrDefault();
                    onlyStockDefaultCargo = PublicAppService.GetDefaultCargo(onlyStock.Kid);
                }

                List<PtypeBtypeDto> ptypeBtypeDtos = new List<PtypeBtypeDto>();

                // This first pass fills in quantities, warehouse and header warehouse while ID
                // still holds the task-bill row ID needed by the subcontract lookup that follows.
                result.Details.ForEach(item =>
                {
                    item.InOrOut = 1;
                    item.ID = item.TaskBillID;
                    item.BillNumberID = item.TaskBillNumberID;
                    // The row quantities start from the quantities still to be returned on the
                    // task bill.
                    item.MQty = item.BackMQty;
                    item.Qty = item.BackQty;
                    //标准仓库(单仓库)，一单就出库固定仓库
                    if (item.KID <= 0 && onlyStock != null)
                    {
                        // A row without a warehouse gets the single warehouse and its default
                        // cargo slot.
                        item.KID = onlyStock.Kid;
                        item.KFullName = onlyStock.Kfullname;
                        item.CargoID = onlyStockDefaultCargo.CargoID;
                        item.CargoFullName = onlyStockDefaultCargo.CargoFullName;
                    }
                    //表头出库仓库
                    if (item.KID > 0 && result.KInID <= 0)
                    {
                        // The header warehouse comes from the first row with a warehouse, and
                        // later rows do not change it once it is set.
                        result.KInID = item.KID;
                        result.KInFullName = item.KFullName;
                    }

                    // Each row's own dealer and material form a price lookup pair; this pair is
                    // captured before the next pass can overwrite the row's dealer.
                    var ptypeBtypeDto = new PtypeBtypeDto() { BID=item.DealBID,PID=item.PID};
                    ptypeBtypeDtos.Add(ptypeBtypeDto);
                });

                // The lookup is keyed by the task-bill row IDs still held in item.ID.
                var stockData = MultGoodsSubcontractQty(result);

                result.Details.ForEach(item =>
                {
                    item.InOrOut = 1;
                    _queryUserDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item, 1);
                    // A row with a matching entry takes its subcontract quantity and the header's
                    // dealer; after that ID and bill number are cleared so the row is new.
                    if (stockData.TryGetValue(item.ID, out var s))
                    {
                        item.SubcontractQty = s.SubcontractQty;
                        item.DealBID = result.DealBID;
                        item.DealBName = result.DealBName;
                    }
                    item.ID = 0;
                    item.BillNumberID = -1;
                });


                //获取最新委外加工价格=>加载加工价格
                var data = PublicAppService.GetSubcontractCostPriceBatch(ptypeBtypeDtos);
                // Each material row takes the first price whose pid and dealbid match the row's
                // current material and dealer; rows with no match keep their price and total.
                if (data.Count > 0)
                {
                    foreach (var obj in result.Details)
                    {
                        //通过物料id来查找把价格带出来
                        var hashdata = data.Where(item => item.GetValue<int>("pid") == obj.PID && item.GetValue<int>("dealbid") == obj.DealBID).FirstOrDefault();
                        if (hashdata != null)
                        {
                            obj.CostPrice = hashdata.GetValue<Decimal>("subcontractcostprice");
                            // The total is the price times the return quantity, passed through
                            // ToTotal; for example 2.5 × 4 gives 10 before ToTotal.
                            obj.CostTotal = (obj.CostPrice * obj.BackMQty).ToTotal(); ;
                        }
                    }
                }


            }
            // The comment is written only when product rows exist. It names the task bill code,
            // the first product's full name and the maker.
            if (result.Products !=null && result.Products.Count > 0)
            {
                result.Comment = string.Format("由委外加工任务单【{0}】生成【{1}】委外退料单：{2}",taskBill.BillCode, result.Products.FirstOrDefault().FullName, header.MakerName);
            }

            return result;
        }
        #endregion
    }
}
