/*
 * Loads, creates, audits and posts subcontract return bills. Each bill has a header, material rows
 * (Details, InOrOut 1) and product rows (Products, InOrOut 0). LoadBill reads these through three
 * stored procedures and then adds user-defined fields, account types, receivable and payable
 * figures, serial columns and per-row quantities from PublicAppService. LoadReceiveBill builds an
 * unsaved return from receipt lines and renumbers the relative-row links so they do not clash with
 * rows already on the bill. Save, SavePass, AllModify and Pass hand the work to
 * SubcontractBackBillSavePassProvider. Before a full modify, SavePass reloads the stored bill with
 * LoadBill and runs canAllModify, which reads links through IfBillExists and switches through
 * GetConfig.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractBack;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack
{
    /// <summary>
    /// 外协退货单
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_BACKBILL_VCHTYPE")]
    public class SubcontractBackAppService : BillBaseAppProvider, ISubcontractBackAppService, ISaveBillAppProvider<SubcontractBackBillIndex_SaveDto>, INewBillAppProvider<SubcontractBackBillIndex_LoadBillDto, LoadBillInputDto>, ILoadBillAppProvider<SubcontractBackBillIndex_LoadBillDto, LoadBillInputDto>, IAuditBillAppProvider<SubcontractBackBillIndex_SaveDto>, IPassBillAppProvider
    {
        /// <summary>
        /// Domain service used only by LoadReceiveBill, to fetch the receipt header and rows that a
        /// new return bill is built from.
        /// </summary>
        protected readonly ISubcontractBackDomainService domainService;
        /// <summary>
        /// Helper built in the constructor from the base class's Logger, defineManager and session
        /// together with dbFactory. It supplies the default SID, bill codes, the account currency
        /// and the user-defined binders used by Auditing.
        /// </summary>
        protected BillAppUtils billAppUtils;
        /// <summary>
        /// Set from the configuration in the constructor. LoadBill, LoadReceiveBill and
        /// LoadAllModifyBill open their connections from it. IfBillExists and GetConfig resolve a
        /// factory from IocInstance instead.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }
        protected IDogsAppService dogService;
        /// <summary>
        /// Receives every save and post call from this service: Save, SavePass, AllModify and Pass.
        /// </summary>
        private SubcontractBackBillSavePassProvider savePassProvider;
        /// <summary>
        /// Supplies receivable and payable figures, batch quantity lookups, the default in/out type
        /// and the per-employee bill memory.
        /// </summary>
        public IPublicAppService PublicAppService;
        /// <summary>
        /// Resolved from IocInstance in the constructor. It maps the loaded DTO to the save DTO for
        /// a full modify and to the all-modify load DTO.
        /// </summary>
        protected IGalbeniaObjectMapper _mapper;

        /// <summary>
        /// Takes the service container and the database factory from the configuration. The
        /// IocManager is used later to resolve the account, auditing and audit-action services on
        /// demand.
        /// </summary>
        public SubcontractBackAppService(
            IBillAppConfiguration configuration,
            ISubcontractBackDomainService domainService, IPublicAppService publicAppService
            , SubcontractBackBillSavePassProvider savePassProvider
             )
        : base(configuration)
        {
            IocManager = configuration.IocMgr;
            dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            // dbFactory must be assigned before this line, because its value is passed into
            // BillAppUtils here. If the two lines were swapped, the helper would receive the
            // property's default null.
            billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);
            this.savePassProvider = savePassProvider;
            PublicAppService = publicAppService;
            // The mapper is resolved once per service instance and then reused by SavePass and
            // LoadAllModifyBill.
            _mapper = IocInstance.Resolve<IGalbeniaObjectMapper>();
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public SubcontractBackBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            SubcontractBackBillIndex_LoadBillDto billData = new SubcontractBackBillIndex_LoadBillDto();
            using (var db = dbFactory.Create())
            {
                // The header comes from a stored procedure keyed by bill number id and bill type.
                // FirstOrDefault yields null when no row is returned, which becomes a
                // FatalException. Callers such as SavePass and LoadAllModifyBill therefore never
                // receive a null from this method.
                var index = db.Query<SubcontractBackBillIndex_LoadBillDto>("[Web_SubcontractIndexQuery_Back]",
                  new { @billnumberid = input.BillNumberID, @billtype = input.BillType },
                  null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (index == null)
                {
                    throw new FatalException("单据不存在！");
                }
                // data is the same object as index, so every later assignment fills in the
                // returned header directly.
                SubcontractBackBillIndex_LoadBillDto data = index;
                //待首个单据提示
                data.AlertDay = (index.AlertDay == 9999 || index.AlertDay < 0) ? null : index.AlertDay;
                // Material rows and product rows are read by two separate procedures with the same
                // bill number id and bill type. ToList gives an empty list rather than null when
                // there are no rows, which the Count checks below rely on.
                var details = db.Query<SubcontractBackBill_Material_LoadBillDto>("[Web_SubcontractBackDetailsQuery]",
                    new { @billnumberid = input.BillNumberID, @billtype = input.BillType },
                    null, true, null, CommandType.StoredProcedure).ToList();

                var products = db.Query<SubcontractBackBill_Product_LoadBillDto>("[Web_SubcontractBackProductsQuery]",
                    new { @billnumberid = input.BillNumberID, @billtype = input.BillType },
                    null, true, null, CommandType.StoredProcedure).ToList();

                #region 组装数据

                data.Details = details;
                data.Products = products;
                // The grid type comes from the current user's configuration, not from the stored
                // bill.
                data.GridType = userConfig.Gridtype;

                //自定义字段组装
                var provider = new QueryBillUserDefineDataProvider();
                // The header user-defined lookup uses KOutID as its KId, together with the
                // header's party, department and employee ids.
                var qParams = new QueryBillSelectorIndexDto
                {
                    BillNumberId = data.BillNumberID,
                    BillType = data.BillType,
                    DId = data.DID,
                    EId = data.EID,
                    KId = data.KOutID,
                    BId = data.BID,
                    DealBId = data.DealBID
                };
                // Writes the header user-defined values into data in place.
                provider.UserDefineIndexDataBind(qParams, data);
                // IfMulAccount is passed through so that the multiple-account service can decide
                // how to read account types. The call reuses the open db connection instead of
                // opening another.
                var mulAccountParam = new MultipleAccountQueryParams()
                {
                    AId = data.AID,
                    BillnumberId = data.BillNumberID,
                    BillType = (int)data.BillType,
                    IfMulAccount = data.IfMulAccount
                };
                //单据账户类型
                data.MultAType = this.IocManager.Resolve<MultipleAccountAsBillService>().GetAtypeDetails(db, mulAccountParam);

                //单据往来信息
                var preAmounts = PublicAppService.GetBtypeArapInfo(data.BID, data.SID, data.CID, this.Configuration.BillType);
                data.ARTotal = preAmounts.ARTotal;
                data.APTotal = preAmounts.APTotal;
                data.PreARTotal = preAmounts.PreARTotal;
                data.PreAPTotal = preAmounts.PreAPTotal;
                data.AparBalance = preAmounts.AparBalance;

                //自定义表体字段组装
                var detailsParam = new QueryBillUserDefineDetailsDto
                {
                    BillNumberId = data.BillNumberID,
                    BillType = data.BillType,
                };
                // User-defined detail data is read once for the whole bill. Both the material loop
                // and the product loop then bind from this one result, using InOrOut to pick the
                // right table.
                var getDetails = provider.GetDetailsData(detailsParam);
                //商品序列号组装
                var serPro = new TelriDor.Web.BillPublicService.Serial.SerialProvider();
                var serParamas = new TelriDor.Web.BillPublicService.Serial.SerialProvider_InParams()
                {
                    BillNumberId = input.BillNumberID.ToString(),
                    billtype = input.BillType
                };
                // Serial-number columns are also read once, and each row is filled from this
                // shared list.
                var serialList = serPro.GetSerialColumns(serParamas);

                //序列号
                if (data.Details.Count > 0)
                {
                    // isloadreceive is left false, so results are keyed by each row's own ID. This
                    // matches the TryGetValue on item.ID below.
                    var stockData = this.MultGoodsSubcontractQty(data);

                    data.Details.ForEach(item =>
                    {
                        // InOrOut 1 marks material rows and 0 marks product rows. The user-defined
                        // and serial binders use it to tell which table a row belongs to.
                        item.InOrOut = 1;    //此字段用于标识表体是哪张单的数据
                        provider.SetUserDefineDetailsDataBinder(getDetails, item, item.InOrOut);

                        //序列号
                        serPro.SetSerialColumns(serialList, item, item.InOrOut);

                        // A row with no returned entry keeps whatever SubcontractQty the procedure
                        // loaded.
                        if (stockData.TryGetValue(item.ID, out var s))
                        {
                            item.SubcontractQty = s.SubcontractQty;
                        }
                    });
                }
                if (data.Products.Count > 0)
                {
                    // Product rows use the stock lookup instead of the subcontract quantity
                    // lookup. The returned AccountQTY is copied into AccountQty.
                    var stockData = this.MultGoodsStocksQTY(data);

                    data.Products.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        provider.SetUserDefineDetailsDataBinder(getDetails, item, item.InOrOut);

                        //序列号
                        serPro.SetSerialColumns(serialList, item, item.InOrOut);

                        if (stockData.TryGetValue(item.ID, out var s))
                        {
                            item.AccountQty = s.AccountQTY;
                        }
                    });
                }

                #endregion
                return data;
            }
        }

        
        /// <summary>
        /// Builds one PtypeStockDto per material row and sends them to PublicAppService as a single
        /// batch. The result is returned as a dictionary keyed by __rowIndex. A null dto or an
        /// empty Details list returns an empty dictionary without any call, so every TryGetValue by
        /// a caller then misses.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsSubcontractQty(SubcontractBackBillIndex_LoadBillDto dto,bool isloadreceive = false)
        {
            if (dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var details = dto.Details;
            if (details == null || details.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var plist = new List<PtypeStockDto>();
            // Each row carries the header's BillType, SID and DealBID together with its own
            // product, item, batch dates, goods number and units.
            details.ForEach(item =>
            {
                var stockParam = new PtypeStockDto();
                // Rows are keyed by their own ID, or by ReceiveBillID when they come from receipt
                // documents. ToDictionary throws if two rows share a key.
                stockParam.__rowIndex = isloadreceive ? item.ReceiveBillID : item.ID;
                stockParam.PID = item.PID;
                stockParam.BillType = dto.BillType;
                stockParam.SID = dto.SID;
                stockParam.DealBID = dto.DealBID;
                stockParam.ItemID = item.ItemID;
                stockParam.ProduceDate = item.ProduceDate;
                stockParam.ValidDate = item.ValidDate;
                // Material rows are looked up without a cargo location.
                stockParam.CargoID = 0;
                stockParam.GoodsNumber = item.GoodsNumber;
                stockParam.BaseUnitID = item.UID;
                stockParam.MUID = item.MUID;

                plist.Add(stockParam);
            });
            // ToDictionary keys on the __rowIndex of each returned entry. Callers match results to
            // rows through the key chosen above: ID on a normal load, and ReceiveBillID when
            // building from receipts.
            return this.PublicAppService.MultGoodsSubcontractQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// Product counterpart of MultGoodsSubcontractQty. It sends each product row's KID and
        /// CargoID and calls the stock quantity service instead. It returns an empty dictionary for
        /// a null dto or for no products.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTY(SubcontractBackBillIndex_LoadBillDto dto,bool isloadreceive = false)
        {
            if (dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            // Unlike the material lookup, DealBID is not sent here, while the warehouse KID is
            // sent from each row.
            var outGoods = dto.Products;
            if (outGoods == null || outGoods.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var plist = new List<PtypeStockDto>();
            outGoods.ForEach(item =>
            {
                var stockParam = new PtypeStockDto();
                stockParam.__rowIndex = isloadreceive ? item.ReceiveBillID : item.ID;
                stockParam.PID = item.PID;
                stockParam.BillType = dto.BillType;
                stockParam.SID = dto.SID;
                stockParam.KID = item.KID;
                stockParam.ItemID = item.ItemID;
                stockParam.ProduceDate = item.ProduceDate;
                stockParam.ValidDate = item.ValidDate;
                stockParam.CargoID = item.CargoID;
                stockParam.GoodsNumber = item.GoodsNumber;
                stockParam.BaseUnitID = item.UID;
                // Unlike the material query, MUID is sent here as the base unit UID.
                stockParam.MUID = item.UID;

                plist.Add(stockParam);
            });
            // Duplicate __rowIndex values among the returned entries would make ToDictionary
            // throw, so each row's key must be unique within the batch.
            return this.PublicAppService.MultGoodsStocksQTY(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }




        /// <summary>
        /// Builds a blank, unsaved bill in memory with defaults for maker, date, SID, bill code,
        /// in/out type, currency and tax. Nothing is read from the bill tables.
        /// </summary>
        public SubcontractBackBillIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {
            var billData = new SubcontractBackBillIndex_LoadBillDto();
            billData.Maker = session.UserId;
            billData.MakerName = session.UserName();
            // The date is formatted with FormatCN, and the same string is then passed to the bill
            // code rule so that the code and the date agree.
            billData.BillDate = System.DateTime.Now.FormatCN();

            // The default SID must be known before the code entity is filled, because the bill
            // code rule receives billData.SID.
            var defaultType = this.billAppUtils.GetDefaultStype();
            billData.ModifyProductionMaterialQty = true;//明细物料及配比是否可修改
            billData.SID = defaultType.SID;
            billData.SFullName = defaultType.SFullname;

            
            var getCodeEntity = new GetBillCodeEntity();
            getCodeEntity.BillType = obj.BillType;
            getCodeEntity.BillNumberID = obj.BillNumberID;
            getCodeEntity.BillDate = billData.BillDate;
            getCodeEntity.SID = billData.SID;
            // Employee and department are filled into the code rule only when the user may not
            // edit the employee and is not an admin.
            if (UserConfigSetting.BillEditEmployee == false && !SessionManager.IsAdmin)
            {
                getCodeEntity.EFullName = SessionManager.UserName;
                getCodeEntity.DFullName = UserInfoSetting.DepartmentName;
            }
            getCodeEntity.MakerName = SessionManager.UserName;
            // The code is produced only after the entity's type, id, date, SID, maker and optional
            // employee and department are all set.
            billData.BillCode = this.billAppUtils.BillCodeManager.GetBillCode(getCodeEntity);
            billData.GridType = userConfig.Gridtype;
            // The default in/out type is read as a hash. When no row is returned, OtherInOutType
            // and OtherTypeFullname are left unset rather than defaulted to 0 and "".
            var inOutType = this.PublicAppService.GetBillOtherInOutType(obj.BillType);
            if (inOutType != null)
            {
                billData.OtherInOutType = inOutType.GetValue<int>("id", 0);
                billData.OtherTypeFullname = inOutType.GetValue<string>("fullname", "");
            }

            // The memory is looked up by bill type and the session's EID. With no memory, the true
            // set earlier stays.
            var billMemory = this.PublicAppService.GetBillPhysicalMemory(obj.BillType, SessionManager.EID);
            if (billMemory != null)
            {
                // A saved per-bill memory for the employee overrides the default of true.
                billData.ModifyProductionMaterialQty = Convert.ToBoolean(billMemory.ModifyProductionMaterialQty);    
            }
            // Only the first account currency returned is used for CID, Rate, SysRow and
            // BasisType.
            var acCurrency = this.billAppUtils.GetAccountCurrency().FirstOrDefault();
            // This throws if no account currency is returned, because FirstOrDefault then yields
            // null.
            billData.CID = acCurrency.CID;
            billData.Rate = acCurrency.Rate;
            billData.SysRow = acCurrency.SysRow;
            billData.BasisType = acCurrency.BasisType;
            // A new bill starts as a draft. Tax comes from the user-wide setting Alltaxrate.
            billData.Draft = true;
            billData.Tax = UserConfigSetting.Alltaxrate;

            return billData;
        }

        /// <summary>
        /// 提交审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(SubcontractBackBillIndex_SaveDto input)
        {
            // A null input gives an error result instead of an exception, so the caller always
            // gets a BillResultOutput here.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = $@"数据异常：{nameof(SubcontractBackBillIndex_SaveDto)}"
                });
            }

            // A BillNumberID of zero or less means the bill was never saved, and submitting it is
            // refused.
            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // The mapper is built again on every call. Products or Details being null would throw
            // in the Sum and in the loops below.
            AutoMapper.IMapper reasonMap = new AutoMapper.MapperConfiguration(configExpression =>
            {
                // The header totals for the audit rules are sums over the product rows. For
                // example, products with Qty 2 and 3 give ProductTotalQty 5, and Total values 10
                // and 15 give ProcessingTotalMoney 25.
                configExpression.CreateMap<SubcontractBackBillIndex_SaveDto, AuditingReasonParams>()
                    .ForMember(a => a.ProductTotalQty, b => b.MapFrom(src => src.Products.Sum(c => c.Qty)))
                    .ForMember(a => a.ProcessingTotalMoney, b => b.MapFrom(src => src.Products.Sum(c => c.Total)))
                    .ForMember(a => a.OtherFeesTotalMoney, b => b.MapFrom(src => src.Products.Sum(c => c.OtherFee)))
                    ;

                configExpression.CreateMap<SubcontractBackBill_Material_SaveDto, AuditingReasonDetailsParams>()
                    ;
            }).CreateMapper();
            // Only the header is mapped. The row lists are filled in by hand below.
            AuditingReasonParams arp = reasonMap.Map<AuditingReasonParams>(input);
            var details = new List<AuditingReasonDetailsParams>();
            // Product rows go to arp.Details and material rows go to arp.SourceDetails. Each row
            // carries only its full name and __RowIndex, so the audit rules can point back to a
            // grid row.
            foreach (var item in input.Products)
            {
                var rsDetailParams = new AuditingReasonDetailsParams();
                rsDetailParams.Fullname = item.FullName;
                rsDetailParams.__RowIndex = item.__RowIndex;
                details.Add(rsDetailParams);
            }
            var sourceDetails = new List<AuditingReasonDetailsParams>();
            foreach (var item in input.Details)
            {
                var rsDetailParams = new AuditingReasonDetailsParams();
                rsDetailParams.Fullname = item.FullName;
                rsDetailParams.__RowIndex = item.__RowIndex;
                sourceDetails.Add(rsDetailParams);
            }
            arp.Details = details;
            arp.SourceDetails = sourceDetails;
            //自定义
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, arp.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, arp.UserDefineDetail);
            // The verifier is resolved from the container on each call. Its result decides both
            // the early error return and the closing message.
            var verfyRust = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(arp);
            // The bill is already saved as a draft at this point, so a failed check only reports
            // the problem and does not roll anything back.
            if (verfyRust.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = arp.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = $@"编号为：{input.BillCode}的单据已经保存为草稿，{Environment.NewLine}{Environment.NewLine}提交审核时出现异常。异常原因：{verfyRust.Msg}"
                });
            }
            //记录单据操作日志

            RecordBillOperationLog(input.BillNumberID,
                                              (int)input.BillType,
                                             input.BillCode,
                                             input.BillDate,
                                             input.DealBID ?? 0,
                                             input.BID ?? 0,
                                             input.EID ?? 0,
                                             input.DID ?? 0,
                                             input.Details.Sum(a => a.CostTotal), BillOperationType.Add, true);
            #region 制单人审核
            // Asks whether the maker's own audit applies to this bill, using its number id, type
            // and maker.
            var auditMaker = IocManager.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker
            });
            #region 制单人已审核
            // Auto-pass needs three things: the maker's own audit has completed, the bill is not a
            // draft, and the auto-pass limit is on. Otherwise only a message is returned.
            if (verfyRust.IsSuccess() && auditMaker.IsSuccess() && auditMaker.IfAudit == IfAuditStatus.AuditedPass)
            {
                // A second log entry marks the maker-audited pass, with the same ids and amount as
                // the Add entry.
                RecordBillOperationLog(input.BillNumberID,
                                                 (int)input.BillType,
                                                input.BillCode,
                                                input.BillDate,
                                                input.DealBID ?? 0,
                                                input.BID ?? 0,
                                                input.EID ?? 0,
                                                input.DID ?? 0,
                                                input.Details.Sum(a => a.CostTotal), BillOperationType.AuditedPass, true);

                // Posting happens only for a non-draft bill with auto-pass turned on. A draft that
                // passed the maker audit falls through to the message below.
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // SavePass may take the full-modify path if IsAllModify is set on the input,
                    // so the same modify checks apply here.
                    var passResult = SavePass(input);
                    // The Pass entry is logged only when posting returned WithOk. It is written
                    // with false as the last flag, where the earlier entries pass true.
                    if (passResult.Result.Type==MsgType.WithOk)
                    {
                        RecordBillOperationLog(input.BillNumberID,
                               (int)input.BillType,
                              input.BillCode,
                              input.BillDate,
                              input.DealBID ?? 0,
                              input.BID ?? 0,
                              input.EID ?? 0,
                              input.DID ?? 0,
                              input.Details.Sum(a => a.CostTotal), BillOperationType.Pass, false);
                    }

                    // The result is marked as audited even when the pass failed.
                    passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    // The posting result is returned directly, with the bill id set, in place of
                    // the save message built below.
                    passResult.Result.BillNumberid = input.BillNumberID;
                    return passResult;
                    
                }
            }
            #endregion
            #endregion
            // "No audit needed" takes priority. "Audit complete" appears only in the non-draft,
            // maker-audited case that did not auto-pass.
            var appendMsg = verfyRust.Result(AuditingResult.Success) ? "\n 单据无需审核！"
                : ((!input.Draft) && verfyRust.IsSuccess() && auditMaker.IsSuccess() && auditMaker.IfAudit == IfAuditStatus.AuditedPass) ? "\n 单据审核完成！" : "\n 单据已经提交审核！";
            // MetaData carries the verifier's message, and the BillNumberid comes from the mapped
            // audit parameters.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid= arp.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,                
                MetaData= verfyRust.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！" + appendMsg

            });
        }

        /// <summary>
        /// 保存不过账
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(SubcontractBackBillIndex_SaveDto input)
        {
            return this.savePassProvider.Save(input);
        }

        
        /// <summary>
        /// billnumberids and productids choose the receipt lines to fetch. maxrelativeid is the
        /// first free relative-row id on the bill being edited. existproduct and existmaterial are
        /// dash-joined keys of rows already on that bill. The result is always an unsaved bill with
        /// BillNumberID -1.
        /// </summary>
        public SubcontractBackBillIndex_LoadBillDto LoadReceiveBill(string billnumberids, string productids, int maxrelativeid, List<string> existproduct, List<string> existmaterial)
        {
            using (var db = dbFactory.Create())
            {
                try
                {
                    // Counter for the next relative-row id to hand out. It starts at maxrelativeid
                    // and grows by one per renumbered group.
                    int updaterelativeid = maxrelativeid;
                    var domainDccontext = new TelriDor.DbConnection.DomainEntityContext(db);
                    // The domain service reads through a DomainEntityContext that wraps the
                    // connection opened here.
                    SubcontractBackBillIndex_LoadBillDto data = domainService.LoadReceiveBill(domainDccontext, billnumberids, productids);
                    List<SubcontractBackBill_Material_LoadBillDto> checkdetail = new List<SubcontractBackBill_Material_LoadBillDto>();
                    foreach (var item in data.Details)
                    {
                        //先判断下传入的物料明细是否已经存在，如果物料明细已经存在，则就应该排除掉这一种源单物料，不能再次添加到退货单上
                        string relationdata = item.ReceiveBillNumberID.ToString() + "-" + item.ReceiveBillID.ToString() + "-" + item.RelativeProductRowID.ToString();
                        bool exist = false;
                        for (int i = 0; i < existmaterial.Count; i++)
                        {
                            // For example, an entry "10-20-3-7" is cut to "10-20-3" and then
                            // matches a material with those three values. An entry with no dash
                            // makes LastIndexOf return -1, and Substring then throws.
                            string temp = existmaterial[i].Substring(0, existmaterial[i].LastIndexOf("-"));
                            if (relationdata == temp)
                            {
                                exist = true;
                                break;
                            }
                        }
                        if (!exist)
                        {
                            checkdetail.Add(item);
                        }
                    }
                    // Details is replaced with clones of only the kept materials. Products are not
                    // filtered by existproduct. They are only relinked below.
                    data.Details = new List<SubcontractBackBill_Material_LoadBillDto>();
                    foreach (var item in checkdetail)
                    {
                        data.Details.Add(TelriDor.ObjectClone.Clone<SubcontractBackBill_Material_LoadBillDto>(item));
                    }

                    #region 为了避免 当多单手工关联时， 如果明细行中的行 且 关联的来源行相同 ，造成关联多个明细行，以此加以控制
                    // Start values of 0 and 0L make the first product always open a group, unless
                    // its ReceiveBillNumberID is 0 and its RelativeProductRowID is 0.
                    var currentrelativeproductrowid = 0;
                    var ReceiveBillNumberID = 0L;
                    // Holds "receiveBillNumberID-relativeProductRowID" pairs that have already
                    // received a new id, so that no pair is numbered twice.
                    var processedrelativebillnumberrowids = new List<string>();
                    var extractProducts = new List<SubcontractBackBill_Product_LoadBillDto>();
                    var extractMaterials = new List<SubcontractBackBill_Material_LoadBillDto>();
                    // Snapshots of products and materials are taken before any renumbering. The
                    // group lookups below match against these snapshots, while the edits go to the
                    // rows in data.
                    foreach (var item in data.Products)
                    {
                        extractProducts.Add(TelriDor.ObjectClone.Clone<SubcontractBackBill_Product_LoadBillDto>(item));
                    }
                    foreach (var item in data.Details)
                    {
                        extractMaterials.Add(TelriDor.ObjectClone.Clone<SubcontractBackBill_Material_LoadBillDto>(item));
                    }
                    foreach (var item in data.Products)
                    {
                        // Product key "receiveBillID-relativeProductRowID", compared with fields 1
                        // and 2 of each existproduct entry.
                        string data1 = item.ReceiveBillID.ToString() + "-" + item.RelativeProductRowID;
                        bool existper = false;
                        string mappingrowid = string.Empty;
                        for (int i = 0; i < existproduct.Count; i++)
                        {
                            // Each existproduct entry is split on '-'. Fields 1 and 2 are compared
                            // with "receiveBillID-relativeProductRowID", and field 3 holds the row
                            // id this product is mapped to on the bill. An entry with fewer than
                            // four fields throws IndexOutOfRange.
                            string dat = existproduct[i].Split('-')[1] + "-" + existproduct[i].Split('-')[2];
                            if (data1 == dat)
                            {
                                mappingrowid = existproduct[i].Split('-')[3];
                                existper = true;
                                break;
                            }
                        }
                        if (existper)
                        {
                            // The previous link is kept in OldRelativeProductRowID before it is
                            // overwritten, so the earlier relation stays on the row.
                            item.OldRelativeProductRowID = item.RelativeProductRowID;
                            // A product already on the bill keeps its link to the row it was
                            // mapped to, not to its source row. An empty mapping keeps the source
                            // id, and text that is not a number makes Convert.ToInt32 throw.
                            item.RelativeProductRowID = string.IsNullOrEmpty(mappingrowid) ? item.RelativeProductRowID : Convert.ToInt32(mappingrowid);
                            // Marking the product as updated keeps the grouping branch below from
                            // renumbering it again.
                            item.IsUpdateRelativeID = true;
                        }
                        else
                        {
                            // A renumbering group starts when the source bill changes, or when the
                            // relative row changes within the same source bill. The processed list
                            // also stops a pair seen earlier from being renumbered a second time
                            // when rows of different pairs alternate in the list.
                            if (((currentrelativeproductrowid != item.RelativeProductRowID) && (ReceiveBillNumberID == item.ReceiveBillNumberID)) || (ReceiveBillNumberID != item.ReceiveBillNumberID))
                            {
                                // A product that an earlier group has already renumbered has
                                // IsUpdateRelativeID set and is skipped. For example, with
                                // products (100,1), (100,1), (100,2) and maxrelativeid 5, the
                                // first product opens group 5 and renumbers both (100,1) rows. The
                                // second product then fails this check. The third product opens
                                // group 6.
                                if (!processedrelativebillnumberrowids.Contains(item.ReceiveBillNumberID.ToString() + "-" + item.RelativeProductRowID.ToString()) && !item.IsUpdateRelativeID)
                                {
                                    currentrelativeproductrowid = item.RelativeProductRowID;
                                    ReceiveBillNumberID = item.ReceiveBillNumberID;
                                    processedrelativebillnumberrowids.Add(ReceiveBillNumberID.ToString() + "-" + currentrelativeproductrowid.ToString());
                                    // The lookup runs over the clones taken before this loop, so
                                    // rows that were already renumbered in data still match on
                                    // their original RelativeProductRowID.
                                    var extracted = extractMaterials.Where(x => x.RelativeProductRowID == item.RelativeProductRowID && x.ReceiveBillNumberID == item.ReceiveBillNumberID).ToList();
                                    foreach (var temp in extracted)
                                    {
                                        // Each snapshot material in the group is matched back to
                                        // the rows in data by ReceiveBillID and
                                        // ReceiveBillNumberID, and every match is renumbered.
                                        var index = data.Details.Where(i => i.ReceiveBillID == temp.ReceiveBillID && i.ReceiveBillNumberID == temp.ReceiveBillNumberID).ToList();
                                        index.ForEach(s =>
                                        {
                                            s.OldRelativeProductRowID = s.RelativeProductRowID;
                                            // All materials and products that share one source
                                            // (bill, relative row) pair get the same new id. Ids
                                            // start at maxrelativeid and go up by one per group.
                                            // For example, with maxrelativeid 5 and two new pairs,
                                            // the ids become 5 and 6.
                                            s.RelativeProductRowID = updaterelativeid;
                                            s.IsUpdateRelativeID = true;
                                        });
                                    }
                                    // Products of the same source pair are found in the snapshot
                                    // and relinked in data the same way, so materials and products
                                    // of one group share the new id.
                                    var extractedProducts = extractProducts.Where(x => x.RelativeProductRowID == item.RelativeProductRowID && x.ReceiveBillNumberID == item.ReceiveBillNumberID).ToList();
                                    foreach (var temp in extractedProducts)
                                    {
                                        var index1 = data.Products.Where(i => i.ReceiveBillID == temp.ReceiveBillID && i.ReceiveBillNumberID == temp.ReceiveBillNumberID).ToList();
                                        index1.ForEach(s =>
                                        {
                                            s.OldRelativeProductRowID = s.RelativeProductRowID;
                                            s.RelativeProductRowID = updaterelativeid;
                                            s.IsUpdateRelativeID = true;
                                        });
                                    }
                                    // The counter moves only after a group is numbered, so pairs
                                    // that are skipped or already on the bill use up no id.
                                    updaterelativeid = updaterelativeid + 1;
                                }
                            }
                        }
                    }
                    #endregion
                    #region  自定义字段
                    //自定义字段组装
                    QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                    QueryBillSelectorIndexDto qParams = new QueryBillSelectorIndexDto();
                    qParams.BId = data.BID;
                    qParams.BillNumberId = data.BillNumberID;
                    qParams.BillType = data.BillType;
                    qParams.DealBId = data.DealBID;
                    qParams.DId = data.DID;
                    qParams.EId = data.EID;
                    qParams.KId = data.KOutID;
                    provider.UserDefineIndexDataBind(qParams, data);

                    //自定义明细查询
                    var detailsParam = new QueryBillUserDefineDetailsDto
                    {
                        BillNumberId = 0L,
                        BillType = data.BillType,
                    };
                    #region Details
                    if (data.Details.Count > 0)
                    {
                        // The user-defined detail data is keyed by the source rows' ids, so the
                        // query uses ReceiveBillID and not the bill's own row ids, which are not
                        // assigned yet.
                        detailsParam.Ids = data.Details.Select(i => i.ReceiveBillID).ToList();// 明细行主键
                        var getDetails= provider.GetDetailsData(detailsParam);

                        // Passing true keys the quantity lookup by ReceiveBillID, which matches
                        // the TryGetValue below. Two rows with the same ReceiveBillID would make
                        // ToDictionary throw.
                        var stockData = this.MultGoodsSubcontractQty(data, true);
                        data.Details.ForEach(item =>
                        {
                            item.InOrOut = 1;
                            // ID and BillNumberID are set to the source row only for the binder
                            // call. They are then reset to 0 and -1, which marks the row as new
                            // and not yet saved. Keep this order.
                            item.ID = item.ReceiveBillID;
                            item.BillNumberID = item.ReceiveBillNumberID;

                            provider.SetUserDefineDetailsDataBinder(getDetails, item, item.InOrOut);

                            item.ID = 0;
                            item.BillNumberID = -1L;

                            if (stockData.TryGetValue(item.ReceiveBillID, out var s))
                            {
                                item.SubcontractQty = s.SubcontractQty;
                            }
                        });
                    }
                    #endregion
                    #region Products
                    if (data.Products.Count > 0)
                    {
                        // The same parameter object is reused, and its Ids are replaced with the
                        // product rows' ReceiveBillID values before the second query.
                        detailsParam.Ids = data.Products.Select(i => i.ReceiveBillID).ToList();// 明细行主键
                        var getDetails = provider.GetDetailsData(detailsParam);

                        // true keys the stock results by ReceiveBillID, which matches the
                        // TryGetValue below.
                        var stockData = this.MultGoodsStocksQTY(data, true);

                        data.Products.ForEach(item =>
                        {
                            item.InOrOut = 0;
                            // As with the materials, ID and BillNumberID point at the source row
                            // only for the binder call, and are then reset to 0 and -1.
                            item.ID = item.ReceiveBillID;
                            item.BillNumberID = item.ReceiveBillNumberID;
                            provider.SetUserDefineDetailsDataBinder(getDetails, item, item.InOrOut);

                            item.ID = 0;
                            item.BillNumberID = -1L;
                            if (stockData.TryGetValue(item.ReceiveBillID, out var s))
                            {
                                item.AccountQty = s.AccountQTY;
                            }
                        });
                    }
                    #endregion
                    #endregion
                    // -1 marks the result as a new, unsaved subcontract return bill built from
                    // receipt lines.
                    data.BillNumberID = -1L;
                    // The bill type is forced to the subcontract return type, whatever type the
                    // domain service returned.
                    data.BillType = BillType.SUBCONTRACT_BACKBILL_VCHTYPE;
                    return data;
                }
                catch (BillHandleResultException bex)
                {
                    // Rethrowing with "throw ex" resets the stack trace to this line.
                    throw bex;
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
        }

        /// <summary>
        /// 全面修改权限判断
        /// </summary>
        /// <param name="billData">已保存单据（前端传入）</param>
        /// <param name="entity">实际最新单据</param>
        /// <param name="makeOutMode">已生成发票类型：3无 1全额 2一单一行</param>
        /// <param name="promptbillcode">有效的关联单据编号</param>
        /// <param name="showError">返回判断结果</param>
        public void canNotModifyTotalAfterInvoice(SubcontractBackBillIndex_SaveDto billData, SubcontractBackBillIndex_SaveDto entity, int makeOutMode, string promptbillcode, ref string showError)
        {
            showError = string.Empty;
            IfInvoiceValidModify(billData, entity, makeOutMode, promptbillcode, ref showError);
        }

        /// <summary>
        /// 全面修改权限判断
        /// </summary>
        /// <param name="billData">已保存单据（前端传入）</param>
        /// <param name="entity">实际最新单据</param>
        /// <param name="promptbillcode">有效的关联单据编号</param>
        /// <param name="showError">返回判断结果</param>
        public void canNotModifyTotalAfterSettled(SubcontractBackBillIndex_SaveDto billData, SubcontractBackBillIndex_SaveDto entity, string promptbillcode, ref string showError)
        {
            showError = string.Empty;
            ifSettleBillInvalidModify(billData, entity, promptbillcode, ref showError);
        }

        /// <summary>
        /// 二级权限：所有信息都可以修改
        /// </summary>
        /// <param name="billData">已保存单据（前端传入）</param>
        /// <param name="entity">实际最新单据</param>
        /// <param name="msg">返回验证消息</param>
        /// <returns>是否成功</returns>
        public bool canAllModify(SubcontractBackBillIndex_SaveDto billData, SubcontractBackBillIndex_SaveDto entity, ref string msg)
        {
            int makeOutMode = 0;
            string settleBillCode = string.Empty;
            string invoiceBillCode = string.Empty;
            // Reads the current make-out mode and the earliest linked payment and invoice codes.
            // An empty code means there is no link.
            var idsValid = IfBillExists(entity, ref makeOutMode, ref settleBillCode, ref invoiceBillCode);
            //实际单据不存在
            if (!idsValid)
            {
                // A bill deleted since it was opened cannot be modified, and msg names its code.
                msg = string.Format("单据{0}已不存在，不能审核过账！", billData.BillCode);
                return false;
            }

            IHashObject config = GetConfig(entity);
            int billSettlementModify = 0;
            int billSettlementModifyOption = 0;
            int billInvoiceModify = 0;
            int billInvoiceModifyOption = 0;
            // A missing config row or value counts as 0, which means only the header-key checks
            // apply.
            if (config != null)
            {
                billSettlementModify = config.GetValue<int>("billsettlementmodify", 0);
                billSettlementModifyOption = config.GetValue<int>("billsettlementmodifyoption", 0);
                billInvoiceModify = config.GetValue<int>("billinvoicemodify", 0);
                billInvoiceModifyOption = config.GetValue<int>("billinvoicemodifyoption", 0);
            }
            //验证是否允许修改
            if ((billSettlementModify == 1) && (billSettlementModifyOption == 1) && (settleBillCode != string.Empty))
            {
                msg = string.Format("单据{0}已被付款单【{1}】等结算，请取消结算后再执行全面修改！", billData.BillCode, settleBillCode);
                return false;
            }
            else if ((billInvoiceModify == 1) && (billInvoiceModifyOption == 1) && (invoiceBillCode != string.Empty))
            {
                msg = string.Format("单据{0}已开采购发票【{1}】等，请取消开票后再执行全面修改！", billData.BillCode, invoiceBillCode);
                return false;
            }
            else
            {
                //修改后已付款，确定可能需要验证关键字段不允许修改
                string showError = string.Empty;
                msg = string.Empty;
                // With a payment link present, modify 0 checks only the header keys through
                // ModifyIndexCheck. Option 0 also locks the totals and the product rows.
                if (settleBillCode != string.Empty)
                {
                    if (billSettlementModify == 0)
                    {
                        ModifyIndexCheck("付款单", billData, entity, settleBillCode, ref msg);
                    }
                    else if (billSettlementModifyOption == 0)
                    {
                        canNotModifyTotalAfterSettled(billData, entity, settleBillCode, ref msg);
                    }
                    // The invoice check is reached only when the settlement check left msg empty,
                    // so at most one message is returned.
                    if (msg != string.Empty)
                    {
                        return false;
                    }
                }

                //修改后已开票，确定可能需要验证关键字段不允许修改
                if (invoiceBillCode != string.Empty)
                {
                    // Same split for invoices. canNotModifyTotalAfterInvoice receives makeOutMode
                    // so it can choose between the whole-bill and the per-row check.
                    if (billInvoiceModify == 0)
                    {
                        ModifyIndexCheck("采购发票", billData, entity, invoiceBillCode, ref msg);
                    }
                    else if (billInvoiceModifyOption == 0)
                    {
                        canNotModifyTotalAfterInvoice(billData, entity, makeOutMode, invoiceBillCode, ref msg);
                    }
                    if (msg != string.Empty)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Entry point for posting. A full modify is checked against the stored bill and then
        /// handed to AllModify. Any other input is handed to SavePass on the provider. Auditing
        /// also calls this for auto-pass.
        /// </summary>
        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            // Any DTO type other than the subcontract return save DTO is rejected with an
            // exception, not with a failed result.
            var input = obj as SubcontractBackBillIndex_SaveDto;
            if (input == null)
            {
                BillHandleResult result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString(nameof(SubcontractBackBillIndex_SaveDto));
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }

            // A full modify compares the incoming bill with a fresh load from the database. The
            // loaded copy is also passed on as AllModifyInput.
            if (input.IsAllModify)
            {
                // LoadBill throws a FatalException when the bill no longer exists, so that case
                // fails here before canAllModify's own existence check.
                SubcontractBackBillIndex_LoadBillDto loaddata = this.LoadBill(new LoadBillInputDto() { BillNumberID = input.BillNumberID, BillType = input.BillType });
                SubcontractBackBillIndex_SaveDto entity = _mapper.Map<SubcontractBackBillIndex_SaveDto>(loaddata);
                input.AllModifyInput = entity;
                string msg = string.Empty;
                // A refusal comes back as an error result that carries the reason from
                // canAllModify, not as an exception.
                if (!this.canAllModify(input, entity, ref msg))
                {
                    return new BillResultOutput(new BillHandleResult
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = string.Format(@"单据过账失败,请确认后重试！{0}", msg)
                    });
                }
                return savePassProvider.AllModify(input);
            }
            return savePassProvider.SavePass(input);
        }
        /// <summary>
        /// 验证单据是否存在，并返回修改模式MakeOutMode
        /// </summary>
        /// <returns></returns>
        public bool IfBillExists(SubcontractBackBillIndex_SaveDto entity, ref int makeOutMode, ref string settleBillCode, ref string invoiceBillCode)
        {
            // The ref outputs are reset first, so a false return leaves 0 and empty strings.
            makeOutMode = 0;
            settleBillCode = string.Empty;
            invoiceBillCode = string.Empty;
            // Opens its own connection from a resolved factory instead of the dbFactory field.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dbParames = new SqlDbParameters();
                // Each subquery takes the earliest non-red payment (by date, then code) and the
                // earliest invoice from product-line or whole-bill invoices. Invoices are looked
                // up only when MakeOutMode is not 0. ISNULL turns "none" into an empty string.
                var sql = @"
                    SELECT Top 1 a.BillNumberID,a.MakeOutMode,ISNULL(b.SettleBillCode,'') SettleBillCode,ISNULL(c.InvoiceBillCode,'') InvoiceBillCode
	                FROM Bill_SubcontractIndex a
	                LEFT JOIN 
	                (
		                SELECT TOP 1 a.BillNumberID,a.BillType,a.MakeOutMode,ISNULL(c.BillCode,'') SettleBillCode
		                FROM Bill_SubcontractIndex a
		                LEFT JOIN Bill_CompleteTotal b
		                ON a.BillNumberID=b.GoodsBillNumberID AND a.BillType=b.BillType
		                LEFT JOIN Bill_ARAPIndex	c
		                ON b.MoneyBillNumberID=c.BillNumberID	
		                WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType AND	c.RedWord=0
		                ORDER BY c.BillDate,c.BillCode
	                ) b
	                ON	a.BillNumberId=b.BillNumberId AND a.BillType=b.BillType
	                LEFT JOIN
	                (
		                SELECT TOP 1 a.BillNumberId,a.BillType,ISNULL(b.BillCode,'') InvoiceBillCode
                        FROM Bill_SubcontractIndex a
                        LEFT JOIN
                        (
	                        SELECT TOP 1 b.FromBillNumberID,b.FromBillType,b.BillCode
	                        FROM
	                        (
		                        SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate 
		                        FROM Bill_Invoice_PType b
		                        INNER JOIN Bill_InvoiceIndex c
		                        ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                        WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
		                        UNION
		                        SELECT b.FromBillNumberID,b.FromBillType,c.BillCode,c.BillDate
		                        FROM Bill_InvoiceBill b
		                        INNER JOIN Bill_InvoiceIndex c
		                        ON b.BillNumberID=c.BillNumberID AND b.BillType=c.BillType
		                        WHERE b.FromBillNumberID=@billnumberid AND b.FromBillType=@billtype
	                        ) b
	                        ORDER BY b.BillDate,b.BillCode
                        ) b
                        ON a.BillNumberId=b.FromBillNumberID AND a.BillType=b.FromBillType
                        WHERE a.BillNumberID = @billnumberid AND a.BillType=@billtype
                        AND a.MakeOutMode<> 0
	                ) c
	                ON	a.BillNumberId=c.BillNumberId AND a.BillType=c.BillType
	                WHERE a.BillNumberID=@BillNumberID AND a.BillType=@BillType

                "; dbParames.Add("@billnumberid", entity.BillNumberID); dbParames.Add("@billtype", entity.BillType);
                // No row means the bill no longer exists.
                IHashObject row = db.SelectFirstRow(sql, dbParames);
                if (row == null)
                {
                    return false;
                }
                // The three values are read by lower-case key from the single returned row.
                makeOutMode = row.GetValue<int>("makeoutmode");
                settleBillCode = row.GetValue<string>("settlebillcode");
                invoiceBillCode = row.GetValue<string>("invoicebillcode");
                return true;
            }
        }

        /// <summary>
        /// 获取全面修改配置
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public IHashObject GetConfig(SubcontractBackBillIndex_SaveDto entity)
        {
            // A single SELECT with four scalar subqueries, one per ConfigName, each returned under
            // a short alias that canAllModify reads.
            string sql = @"
                                SELECT
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='subcontractbillinvoicemodify'
                                )   billinvoicemodify,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='subcontractbillinvoicemodifyoption'
                                )   billinvoicemodifyoption,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='subcontractbillsettlementmodify'
                                )   billsettlementmodify,
                                (
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='subcontractbillsettlementmodifyoption'
                                )   billsettlementmodifyoption

                                
                                
                                ";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Each value comes from a scalar subquery, so a missing setting is NULL and reads
                // as the default.
                IHashObject row = db.SelectFirstRow(sql);
                // A null row is replaced with an empty HashObject, so callers read each setting as
                // its default instead of meeting a null.
                if (row == null)
                {
                    row = new HashObject();
                }
                return row;
            }
        }

        /// <summary>
        /// 共用（关键字段变化验证）
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="showError"></param>
        public void ModifyIndexCheck(string checkMode, SubcontractBackBillIndex_SaveDto billData, SubcontractBackBillIndex_SaveDto entity, string promptbillcode, ref string showError)
        {
            showError = string.Empty;
            // checkMode becomes the bill kind followed by the code in brackets, and this text is
            // put into each message.
            checkMode = checkMode + "【" + promptbillcode + "】";
            // The first change found among currency, then settlement unit, then dealing unit sets
            // the message. All three produce the same text.
            if (billData.CID != entity.CID)
            {
                showError = "关联了" + checkMode + "，表头关键信息被修改（结算单位，往来单位，币种），不能全面修改该单据！";
            }
            if (showError == string.Empty)
            {
                if (billData.BID != entity.BID)
                {
                    showError = "关联了" + checkMode + "，表头关键信息被修改（结算单位，往来单位，币种），不能全面修改该单据！";
                }
            }
            if (showError == string.Empty)
            {
                if (billData.DealBID != entity.DealBID)
                {
                    showError = "关联了" + checkMode + "，表头关键信息被修改（结算单位，往来单位，币种），不能全面修改该单据！";
                }
            }
        }

        /// <summary>
        /// 财务关联单据的修改
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="promptbillcode">有效的关联单据编号</param>
        /// <param name="showError"></param>
        public void FullInvoiceCheck(SubcontractBackBillIndex_SaveDto billData, SubcontractBackBillIndex_SaveDto entity, string promptbillcode, ref string showError)
        {
            showError = string.Empty;
            string checkMode = "采购发票";
            string afterMode = "开票";
            ModifyIndexCheck(checkMode, billData, entity, promptbillcode, ref showError);
            if (showError == string.Empty)
            {
                // Adding or removing any product row is refused under whole-bill invoicing, so the
                // row loop below never sees new rows.
                if (billData.Products.Count != entity.Products.Count)
                {
                    showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细不允许添加、删除！";
                    return;
                }
            }
            if (showError == string.Empty)
            {
                // Only the N-prefixed header amounts are compared: NPreferenceMoney, NTotalMoney,
                // NTotalFee and NOtherFee.
                if ((billData.NPreferenceMoney != entity.NPreferenceMoney) || (billData.NTotalMoney != entity.NTotalMoney) || (billData.NTotalFee != entity.NTotalFee) || (billData.NOtherFee != entity.NOtherFee))
                {
                    showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，不允许修改金额、表尾抹零金额！";
                    return;
                }
            }
            if (showError == string.Empty)
            {
                List<SubcontractBackBill_Product_SaveDto> a = billData.Products;
                List<SubcontractBackBill_Product_SaveDto> b = entity.Products;
                // Every incoming row must match a stored row by ID, with all quantity, price, tax
                // and fee fields equal. New rows are caught earlier by the count check.
                for (int i = 0; i < a.Count && showError == string.Empty; i++)
                {
                    bool ifExist = false;
                    for (int j = 0; j < b.Count && showError == string.Empty; j++)
                    {
                        if (a[i].ID == b[j].ID)
                        {
                            ifExist = true;
                            if (a[i].PID == b[j].PID && a[i].Qty == b[j].Qty && a[i].FloatQty == b[j].FloatQty && a[i].NPrice == b[j].NPrice && a[i].Price == b[j].Price && a[i].NTotal == b[j].NTotal && a[i].Total == b[j].Total && a[i].NTaxPrice == b[j].NTaxPrice && a[i].TaxPrice == b[j].TaxPrice && a[i].NTaxTotal == b[j].NTaxTotal && a[i].TaxTotal == b[j].TaxTotal && a[i].NTaxMoney == b[j].NTaxMoney && a[i].TaxMoney == b[j].TaxMoney && a[i].NOtherFee == b[j].NOtherFee && a[i].OtherFee == b[j].OtherFee && a[i].NTotalFee == b[j].NTotalFee && a[i].TotalFee == b[j].TotalFee)
                            {//逐一比较明细行
                                continue;
                            }
                            else
                            {//修改了商品编号、名称，以及数量、单价、金额、费用等相关字段
                                // The row number in the message is i + 1, the 1-based position of
                                // the row in the incoming list.
                                showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细行字段中商品编号、名称，以及数量、单价、金额、费用等相关字段不可修改！原第【" + (i + 1) + "】行已被修改！";
                                return;
                            }
                        }
                    }
                    if (!ifExist)
                    {//删除
                        // An incoming row whose ID no stored row has is reported at its 1-based
                        // position.
                        showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细行不能被删除！原第【" + (i + 1) + "】行已被修改！";
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 财务关联单据的修改
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="promptbillcode">有效的关联单据编号</param>
        /// <param name="showError"></param>
        public void PTypeInvoiceCheck(SubcontractBackBillIndex_SaveDto billData, SubcontractBackBillIndex_SaveDto entity, string promptbillcode, ref string showError)
        {
            showError = string.Empty;
            string checkMode = "采购发票";
            string afterMode = "开票";
            ModifyIndexCheck(checkMode, billData, entity, promptbillcode, ref showError);
            if (showError == string.Empty)
            {
                // Unlike the whole-bill check, the header totals may change here, and only the
                // rounding amount is locked.
                if (billData.NPreferenceMoney != entity.NPreferenceMoney)
                {
                    showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，不允许修改抹零金额！";
                    return;
                }
            }
            if (showError == string.Empty)
            {
                List<SubcontractBackBill_Product_SaveDto> a = billData.Products;
                List<SubcontractBackBill_Product_SaveDto> b = entity.Products;
                for (int i = 0; i < a.Count && showError == string.Empty; i++)
                {
                    // Only rows that were invoiced are checked, so rows that were not invoiced can
                    // be edited or added freely.
                    if (a[i].IfInvoice == 1)
                    {
                        bool ifExist = false;
                        for (int j = 0; j < b.Count && showError == string.Empty; j++)
                        {
                            if (a[i].ID == b[j].ID)
                            {
                                ifExist = true;
                                // The same seventeen fields as in the whole-bill check are
                                // compared, from PID through TotalFee, for each invoiced row that
                                // is matched by ID.
                                if (a[i].PID == b[j].PID && a[i].Qty == b[j].Qty && a[i].FloatQty == b[j].FloatQty && a[i].NPrice == b[j].NPrice && a[i].Price == b[j].Price && a[i].NTotal == b[j].NTotal && a[i].Total == b[j].Total && a[i].NTaxPrice == b[j].NTaxPrice && a[i].TaxPrice == b[j].TaxPrice && a[i].NTaxTotal == b[j].NTaxTotal && a[i].TaxTotal == b[j].TaxTotal && a[i].NTaxMoney == b[j].NTaxMoney && a[i].TaxMoney == b[j].TaxMoney && a[i].NOtherFee == b[j].NOtherFee && a[i].OtherFee == b[j].OtherFee && a[i].NTotalFee == b[j].NTotalFee && a[i].TotalFee == b[j].TotalFee)
                                {//逐一比较明细行
                                    continue;
                                }
                                else
                                {//修改了商品编号、名称，以及数量、单价、金额、费用等相关字段                             
                                    showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细行字段中商品编号、名称，以及数量、单价、金额、费用等相关字段不可修改！原第【" + (i + 1) + "】行已被修改！";
                                    return;
                                }
                            }
                        }
                        if (!ifExist)
                        {//删除
                            // An invoiced row whose ID is no longer among the stored rows triggers
                            // the deletion message.
                            showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细行不能被删除！原第【" + (i + 1) + "】行已被修改！";
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 财务关联单据的修改
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="entity"></param>
        /// <param name="promptbillcode">有效的关联单据编号</param>
        /// <param name="showError"></param>
        public void ifSettleBillInvalidModify(SubcontractBackBillIndex_SaveDto billData, SubcontractBackBillIndex_SaveDto entity, string promptbillcode, ref string showError)
        {
            showError = string.Empty;
            string checkMode = "付款单";
            string afterMode = "结算";
            ModifyIndexCheck(checkMode, billData, entity, promptbillcode, ref showError);
            if (showError == string.Empty)
            {
                // Any change to the number of product rows on a settled bill is refused before
                // fields are compared.
                if (billData.Products.Count != entity.Products.Count)
                {
                    showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细不允许添加、删除！";
                    return;
                }
            }
            if (showError == string.Empty)
            {
                // The four N-prefixed header amounts must be unchanged once the bill is settled.
                if ((billData.NPreferenceMoney != entity.NPreferenceMoney) || (billData.NTotalMoney != entity.NTotalMoney) || (billData.NTotalFee != entity.NTotalFee) || (billData.NOtherFee != entity.NOtherFee))
                {
                    showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，不允许修改金额、表尾抹零金额！";
                    return;
                }
            }
            if (showError == string.Empty)
            {
                List<SubcontractBackBill_Product_SaveDto> a = billData.Products;
                List<SubcontractBackBill_Product_SaveDto> b = entity.Products;
                // ifExist is reset for each incoming row. An incoming row with no stored ID match
                // is reported as deleted.
                bool ifExist = false;
                for (int i = 0; i < a.Count && showError == string.Empty; i++)
                {
                    ifExist = false;
                    // !ifExist stops the inner scan at the first row with a matching ID.
                    for (int j = 0; j < b.Count && showError == string.Empty && !ifExist; j++)
                    {
                        if (a[i].ID == b[j].ID)
                        {
                            ifExist = true;
                            if (a[i].PID == b[j].PID && a[i].Qty == b[j].Qty && a[i].FloatQty == b[j].FloatQty && a[i].NPrice == b[j].NPrice && a[i].Price == b[j].Price && a[i].NTotal == b[j].NTotal && a[i].Total == b[j].Total && a[i].NTaxPrice == b[j].NTaxPrice && a[i].TaxPrice == b[j].TaxPrice && a[i].NTaxTotal == b[j].NTaxTotal && a[i].TaxTotal == b[j].TaxTotal && a[i].NTaxMoney == b[j].NTaxMoney && a[i].TaxMoney == b[j].TaxMoney && a[i].NOtherFee == b[j].NOtherFee && a[i].OtherFee == b[j].OtherFee && a[i].NTotalFee == b[j].NTotalFee && a[i].TotalFee == b[j].TotalFee)
                            {//逐一比较明细行
                                continue;
                            }
                            else
                            {//修改了商品编号、名称，以及数量、单价、金额、费用等相关字段
                                showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细行字段中商品编号、名称，以及数量、单价、金额、费用等相关字段不可修改！原第【" + (i + 1) + "】行已被修改！";
                                return;
                            }
                        }
                    }
                    if (!ifExist)
                    {//删除
                        showError = "该单据已被" + checkMode + "【" + promptbillcode + "】等" + afterMode + "，产成品明细行不能被删除！原第【" + (i + 1) + "】行已被删除！";
                        return;
                    }
                }
            }
        }



        /// <summary>
        /// 以发票验证的共用方法
        /// </summary>
        /// <param name="MakeOutMode"></param>
        /// <returns></returns>
        public void IfInvoiceValidModify(SubcontractBackBillIndex_SaveDto billData, SubcontractBackBillIndex_SaveDto entity, int MakeOutMode, string promptbillcode, ref string showError)
        {
            showError = string.Empty;
            // Mode 1 (full amount) locks totals, row count and every row. Any other mode locks
            // only the rounding amount and the rows with IfInvoice == 1.
            if (MakeOutMode == 1)
            {
                FullInvoiceCheck(billData, entity, promptbillcode, ref showError);
            }
            else
            {
                PTypeInvoiceCheck(billData, entity, promptbillcode, ref showError);
            }
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public BillResultOutput Pass(TelriDor.DbConnection.IDbContext dbContext, ApiPassBillInput obj)
        {
            // Only the type, id, SID, poster and post time are passed on to the pass provider.
            var index = new PassBillIndexEntity((BillTypeExtensions.ToInt(obj.BillType)), obj.BillNumberID);
            index.SID = obj.SID;
            index.Poster = obj.Poster;
            index.PostTime = obj.PostTime;
            // The caller's dbContext is passed through, so posting runs on the caller's
            // connection.
            return this.savePassProvider.Pass(dbContext, index);
        }

        /// <summary>
        /// 加载全面修改单据
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public SubcontractBackBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberid, BillType billType)
        {
            var loaddata = new LoadBillInputDto()
            {
                BillNumberID = billnumberid,
                BillType = billType
            };
            // A bill that does not exist makes LoadBill throw, so that case never reaches the
            // reference query.
            var dto = this._mapper.Map<SubcontractBackBillIndex_AllModifyLoadBillDto>(this.LoadBill(loaddata));
            if (null != dto)
            {
                using (var db = dbFactory.Create())
                {
                    try
                    {
                        // Each union branch returns a marker if that link exists: 1 for a
                        // whole-bill invoice, 2 for a product-line invoice, 4 for a settlement.
                        // Any row at all flags that the bill is referenced.
                        var sql = @"select top 1 1 from Bill_InvoiceBill where FromBillNumberID=@ReceiveBillNumberID and FromBillType=@ReceiveBillType
                                    Union all 
                                    select top 1 2 from Bill_Invoice_PType where FromBillNumberID=@ReceiveBillNumberID and FromBillType=@ReceiveBillType
                                    Union all 
                                    select top 1 4 from Bill_CompleteTotal where GoodsBillNumberID=@ReceiveBillNumberID and BillType=@ReceiveBillType";

                        // The query is sent as plain text, with the bill's own number id and type
                        // as the source-bill parameters.
                        var datas = db.Query<int>(sql, new { @ReceiveBillNumberID = billnumberid, @ReceiveBillType = billType }, null, true, null, null);
                        // One row from any branch is enough to flag the bill, and the DTO is
                        // returned straight away.
                        if ((null != datas) && datas.Any())
                        {
                            dto.IsModifyBillRefer = true;
                            return dto;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            // With no reference found, IsModifyBillRefer is left as the mapper set it.
            return dto;
        }



    }
}
