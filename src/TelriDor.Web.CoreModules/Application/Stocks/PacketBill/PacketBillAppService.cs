/*
 * Handles packet bills, whose rows go in as raw materials (DetailsIn) and come out as products
 * (DetailsOut), for saving, posting, auditing and loading. Save, Pass and Auditing first run
 * PrepareData, which fills the comment, resolves the maker and recomputes totals. Save and Pass
 * then map the input to a PacketBillEntity and hand it to the domain service. LoadBill and
 * BindPacketModel map domain output to PacketBillOutput and fill each detail row with auxiliary
 * units and stock quantities. LoadBill also adds user-defined fields and serial columns. Auditing
 * verifies the bill and may call Pass itself, so Pass must stay usable on input that was already
 * prepared.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.StocksModules;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.Standard;

namespace TelriDor.Web.CoreModules.Application.Stocks.PacketBill
{
    /// <summary>
    /// Every public call goes through ParameterValidationInterceptor. BindPacketModel opts out with
    /// IgnoreValidation because it takes plain values rather than a bill input.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class PacketBillAppService : BillBaseAppService, IPacketBillAppService
    {
        /// <summary>
        /// Resolved from the container in RegisterServices. It does the actual save, pass, load and
        /// packet-model binding for every public method here.
        /// </summary>
        private IPacketBillDomainService packetBillDomainService;
        /// <summary>
        /// Supplies the auxiliary-unit lookup for a bill and turns a quantity into an
        /// auxiliary-unit display value.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;
        public IPublicAppCaculator publicAppCaculator { get; private set; }
        /// <summary>
        /// Used only by Pass when the input is flagged IsAllModify, so that a posted bill can be
        /// changed as a whole.
        /// </summary>
        protected PacketBillAllModifyProvider packetBillAllModifyProvider;
        /// <summary>
        /// Copies user-defined index and detail data from the input into the audit parameters in
        /// Auditing.
        /// </summary>
        protected BillAppUtils billAppUtils;
        /// <summary>
        /// Does every entity/DTO conversion. Each Map call passes its own map setup inline, so no
        /// shared profile has to know these types.
        /// </summary>
        public ICreateMapper automapper { get; set; }

        /// <summary>
        /// The base constructor runs first. The body then depends on its IocManager, Configuration,
        /// Logger, defineManager and session, so those must be ready when this body starts.
        /// </summary>
        public PacketBillAppService(IBillAppConfiguration billAppConfig, PacketBillAllModifyProvider packetBillAllModifyProvider)
            : base(billAppConfig)
        {
            // Resolves the three services before anything else. They are not constructor
            // parameters.
            RegisterServices();
            this.automapper = Configuration.Maper;
            // BillAppUtils is built from the base class's logger, define manager, database factory
            // and session, so it shares the same session as this service.
            billAppUtils = new BillAppUtils(Logger, this.defineManager, Configuration.DBFactory, this.session);
            this.packetBillAllModifyProvider = packetBillAllModifyProvider;
        }

        /// <summary>
        /// Services are pulled from IocManager instead of injected. A missing registration
        /// therefore fails while this service is being constructed, not on first use.
        /// </summary>
        private void RegisterServices()
        {
            this.packetBillDomainService = IocManager.Resolve<IPacketBillDomainService>();
            this.ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
            this.publicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
        }

        /// <summary>
        /// Returns a BillResultOutput in every case and never throws. Invalid input, a null domain
        /// result and exceptions all become failed results.
        /// </summary>
        public BillResultOutput Save(PacketBillInput input)
        {
            BillResultOutput result;

            // Input that fails its own validation skips all processing and returns its validation
            // messages as the result.
            if (!input.IsValid)
            {
                result = input.AsResult();
            }
            else
            {
                try
                {
                    // The optional ValueHandler gets the raw input before PrepareData, so anything
                    // it changes is seen by the comment, maker and total calculations.
                    if (this.ValueHandler != null)
                    {
                        ValueHandler.HandleObject(new object[] { input });
                    }

                    // Must run before mapping so that the entity carries the recomputed
                    // TotalQty/TotalMoney, the generated comment and the resolved maker ID.
                    PrepareData(input);
                    // CreateAutoAttributeMaps is called for the bill header, the detail rows and
                    // both user-defined DTO types, so the nested collections map as well as the
                    // header.
                    var bill = automapper.Map<PacketBillEntity>(input, expression =>
                        {
                            expression.CreateAutoAttributeMaps(typeof(PacketBillInput));
                            expression.CreateAutoAttributeMaps(typeof(PacketBillInputDetail));
                            expression.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                            expression.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                        });

                    var handleResult = packetBillDomainService.Save(bill);

                    // A null from the domain service counts as a failure. The bill code is logged
                    // so the failed bill can be found.
                    if (handleResult != null)
                    {
                        result = new BillResultOutput(handleResult);
                    }
                    else
                    {
                        this.Logger.Error("单据保存失败，billcode：" + input.BillCode);

                        result = BillResultOutput.Failed("单据保存失败！");
                    }

                }
                catch (BillHandleResultException ex)
                {
                    this.Logger.Error(input.BillCode, ex);

                    result = new BillResultOutput(ex.HandleResult);

                }
                catch (Exception ex)
                {
                    // The logger returns an ID for the logged entry. The ID is added to the user
                    // message only when it is non-empty, so the user can quote it to match the
                    // log.
                    var logID = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);

                    result = BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(logID) ? "异常ID：" + logID : string.Empty));
                }
            }

            return result;
        }

        /// <summary>
        /// Posts the bill. It has the same validation, ValueHandler, PrepareData and error handling
        /// as Save, but takes one of two paths. An IsAllModify input goes through the all-modify
        /// provider. Any other input is mapped and passed to the domain Pass.
        /// </summary>
        public BillResultOutput Pass(PacketBillInput input)
        {
            BillResultOutput result;

            if (!input.IsValid)
            {
                result = input.AsResult();
            }
            else
            {
                try
                {
                    if (this.ValueHandler != null)
                    {
                        ValueHandler.HandleObject(new object[] { input });
                    }

                    PrepareData(input);

                    // For an all-modify, the stored bill is reloaded and mapped back into input
                    // form. The provider then gets both the new input and the stored version
                    // (AllModifyInput) and can compare them.
                    if (input.IsAllModify)
                    {
                        // LoadBill adds user-defined fields, serial columns, auxiliary units and
                        // stock quantities. The source version therefore holds the same extra data
                        // the client saw.
                        var source = this.LoadBill(input.BillNumberID);
                        var target = this.automapper.Map<PacketBillInput>(source, expression =>
                          {
                              expression.CreateMap<PacketBillOutput, PacketBillInput>();
                              expression.CreateMap<PacketBillOutputDetail, PacketBillInputDetail>();
                          });

                        input.AllModifyInput = target;

                        result = packetBillAllModifyProvider.AllModify(input);
                    }
                    else
                    {
                        var configuration = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<PacketBillInput, PacketBillEntity>();
                            configExpression.CreateMap<PacketBillInputDetail, PacketBillDetailEntity>();
                            configExpression.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>()
                                .ForMember(dest => dest.BillDIYFullName_Ud26, opt => opt.Ignore())
                                .ForMember(dest => dest.BillDIYFullName_Ud27, opt => opt.Ignore())
                                .ForMember(dest => dest.BillDIYFullName_Ud28, opt => opt.Ignore())
                                .ForMember(dest => dest.BillDIYFullName_Ud29, opt => opt.Ignore())
                                .ForMember(dest => dest.BillDIYFullName_Ud30, opt => opt.Ignore())
                                .ForMember(dest => dest.BillDIYFullName_Ud31, opt => opt.Ignore());
                        });

                        var mapper = configuration.CreateMapper();
                        // The entity is built with the same auto-attribute maps as Save, so saving
                        // and posting send the same entity shape to the domain service.
                        var bill = automapper.Map<PacketBillEntity>(input, expression =>
                        {
                            expression.CreateAutoAttributeMaps(typeof(PacketBillInput));
                            expression.CreateAutoAttributeMaps(typeof(PacketBillInputDetail));
                            expression.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                            expression.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                        });

                        var handleResult = packetBillDomainService.Pass(bill);

                        // As in Save, a null domain result is logged with the bill code and turned
                        // into a generic post-failure result.
                        if (handleResult != null)
                        {
                            result = new BillResultOutput(handleResult);
                        }
                        else
                        {
                            this.Logger.Error("单据过账失败，billcode：" + input.BillCode);

                            result = BillResultOutput.Failed("单据过账失败！");
                        }
                    }



                }
                catch (BillHandleResultException ex)
                {
                    this.Logger.Error(input.BillCode, ex);

                    result = new BillResultOutput(ex.HandleResult);

                }
                catch (Exception ex)
                {
                    // Any other exception is logged and gives a generic failure message, with the
                    // log ID added when the logger returns one.
                    var logID = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);

                    result = BillResultOutput.Failed("单据过账失败！" + (!string.IsNullOrEmpty(logID) ? "异常ID：" + logID : string.Empty));
                }
            }

            return result;
        }

        /// <summary>
        /// Loads one bill by ID and enriches it in steps. Header user-defined data is bound first.
        /// Then each in and out detail row gets user-defined detail data, serial columns, auxiliary
        /// units keyed by product ID, and stock quantities keyed by row ID. Fee-account
        /// user-defined data is bound last.
        /// </summary>
        public PacketBillOutput LoadBill(Int64 billNumberID)
        {
            var bill = packetBillDomainService.LoadBill(billNumberID);

            var result = automapper.Map<PacketBillOutput>(bill, action =>
            {
                action.CreateMap<PacketBillOutputEntity, PacketBillOutput>();
                action.CreateMap<PacketBillOutputDetailEntity, PacketBillOutputDetail>();

            });

            var udProvider = new QueryBillUserDefineDataProvider();
            // BId and DealBId are passed as 0. The other keys come from the loaded header, with
            // KOutID as the warehouse key.
            var udIndexParams = new QueryBillSelectorIndexDto
            {
                BId = 0,
                BillNumberId = result.BillNumberID,
                BillType = result.BillType,
                DealBId = 0,
                DId = result.DID,
                EId = result.EID,
                KId = result.KOutID
            };

            udProvider.UserDefineIndexDataBind(udIndexParams, result);
            var udDetailsParams = new QueryBillUserDefineDetailsDto()
            {
                BillNumberId = result.BillNumberID,
                BillType = result.BillType
            };
            var getDetails = udProvider.GetDetailsData(udDetailsParams);

            var serPro = new SerialProvider();
            var serialList = serPro.GetSerialColumns(new SerialProvider_InParams() { BillNumberId = result.BillNumberID.ToString(), billtype = result.BillType });

            // The substitute empty lists are not stored back on result. When the bill has no rows
            // of a kind, the loop below simply does nothing.
            var detailsIn = result.DetailsIn ?? new List<PacketBillOutputDetail>();
            var detailsOut = result.DetailsOut ?? new List<PacketBillOutputDetail>();
            // The returned dictionary maps each product ID to its auxiliary units. The literal 16
            // is passed through unchanged.
            var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, 16);
            // Stock figures for both directions are fetched in one batch call and then looked up
            // per row by detail ID.
            var stockData = MultGoodsStocksQTYAndVirtualStockQty(result);

            detailsIn.ForEach(item =>
            {
                udProvider.SetUserDefineDetailsDataBinder(getDetails, item);

                serPro.SetSerialColumns(serialList, item);

                var assists = new List<Assistant>();
                // Rows whose product has no auxiliary units keep their CustomAssistantUnits
                // unchanged. The new List set above is only a placeholder, because TryGetValue
                // overwrites it.
                if (assistant.TryGetValue(item.PID, out assists))
                {
                    item.CustomAssistantUnits = assists;
                    // Example: Qty 24 and a unit with rate 12 gives the display value for 2 of
                    // that unit. The exact text format is set by ConvertAssistant.
                    item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assists);
                }

                PtypeStockDto stockdto = null;
                // A row with no stock entry for its ID keeps its VirtualstockQty and AccountQty
                // unchanged.
                if (stockData.TryGetValue(item.ID, out stockdto))
                {
                    item.VirtualstockQty = stockdto.VirtualStockQTY;
                    item.AccountQty = stockdto.AccountQTY;
                }
            });

            detailsOut.ForEach(item =>
           {
               udProvider.SetUserDefineDetailsDataBinder(getDetails, item);

               // Unlike the in rows, out rows pass an extra argument of 1 to SetSerialColumns, so
               // serial columns are bound for that side of the bill.
               serPro.SetSerialColumns(serialList, item, 1);

               var assists = new List<Assistant>();
               if (assistant.TryGetValue(item.PID, out assists))
               {
                   item.CustomAssistantUnits = assists;
                   item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assists);
               }

               PtypeStockDto stockdto = null;
               if (stockData.TryGetValue(item.ID, out stockdto))
               {
                   item.VirtualstockQty = stockdto.VirtualStockQTY;
                   item.AccountQty = stockdto.AccountQTY;
               }
           });

            // Fee-account user-defined data is queried only when the bill has fee lines, so bills
            // without fees skip that query.
            if (result.FeeAccount != null && result.FeeAccount.Count > 0)
            {
                var getFeeAccounts = udProvider.GetFeeAccountsData(udDetailsParams);

                result.FeeAccount.ForEach(item =>
                {
                    udProvider.SetUserDefineFeeAccountsDataBinder(getFeeAccounts, item);
                });
            }

            return result;
        }

        /// <summary>
        /// Builds an unsaved bill from packet models and a planned quantity. Since nothing is
        /// stored yet, only auxiliary units and stock quantities are filled in; there is no
        /// user-defined or serial data.
        /// </summary>
        [IgnoreValidation]
        public PacketBillOutput BindPacketModel(decimal? inputPlanQty, int assemblyType, List<int> packetModelIDs)
        {
            var bill = packetBillDomainService.BindPacketModel(inputPlanQty,assemblyType,packetModelIDs);

            var result = automapper.Map<PacketBillOutput>(bill, action =>
            {
                action.CreateMap<PacketBillOutputEntity, PacketBillOutput>();
                action.CreateMap<PacketBillOutputDetailEntity, PacketBillOutputDetail>();

            });

            var detailsIn = result.DetailsIn ?? new List<PacketBillOutputDetail>();
            var detailsOut = result.DetailsOut ?? new List<PacketBillOutputDetail>();
            // Auxiliary units come from the packet models' product lists, because there is no bill
            // number to look them up by yet.
            var assistant = GetCustomAssistantWithPIDs(packetModelIDs);
            var stockData = MultGoodsStocksQTYAndVirtualStockQty(result);

            detailsIn.ForEach(item =>
            {
                var assists = new List<Assistant>();
                if (assistant.TryGetValue(item.PID, out assists))
                {
                    item.CustomAssistantUnits = assists;
                    item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assists);
                }

                PtypeStockDto stockdto = null;
                if (stockData.TryGetValue(item.ID, out stockdto))
                {
                    item.VirtualstockQty = stockdto.VirtualStockQTY;
                    item.AccountQty = stockdto.AccountQTY;
                }
            });

            detailsOut.ForEach(item =>
            {
                var assists = new List<Assistant>();
                if (assistant.TryGetValue(item.PID, out assists))
                {
                    item.CustomAssistantUnits = assists;
                    item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assists);
                }

                PtypeStockDto stockdto = null;
                if (stockData.TryGetValue(item.ID, out stockdto))
                {
                    item.VirtualstockQty = stockdto.VirtualStockQTY;
                    item.AccountQty = stockdto.AccountQTY;
                }
            });


            return result;
        }

        /// <summary>
        /// Returns the auxiliary units of every distinct product used by the given packet models,
        /// grouped by product ID. An empty ID list returns an empty dictionary without querying.
        /// </summary>
        private IDictionary<int, List<Assistant>> GetCustomAssistantWithPIDs(List<int> packetModelIDs)
        {
            IDictionary<int, List<Assistant>> result;
            // Without this check an empty list would send an empty string to the split function,
            // which the query has no reason to receive.
            if (packetModelIDs.Count() <= 0) return new Dictionary<int, List<Assistant>>();
            var sql = @" SELECT  AU.UID AS AssistantUid
			,pu.FullName AS AssistantUnit 
			,AU.UnitRate AS AssistantUnitRate 
			,au.PID
	        FROM Bas_PType_AuxiliaryUnits AU
		        INNER JOIN Bas_PType_Unit PU ON PU.UId = AU.UID 
		        INNER JOIN (SELECT DISTINCT PID FROM PacketModel_Detail WHERE PacketModelID IN (SELECT A FROM DBO.f_split(@packetmodelid,','))) bp ON AU.PID=bp.pid
	        ORDER BY AU.UnitRate";

            List<Assistant> assists = new List<Assistant>();
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The IDs go in as one comma-joined parameter, for example [3, 7] becomes "3,7",
                // and f_split breaks it apart inside the SQL. The connection is disposed when the
                // using block ends.
                assists = conn.Query<Assistant>(sql, new SqlDbParameters().Add("@packetmodelid", string.Join(",", packetModelIDs))).ToList();
            }

            // GroupBy keeps the source order, and the query sorts by UnitRate. Each product's list
            // is therefore in ascending unit rate.
            var groupResult = assists.GroupBy(keySelector => keySelector.PID);

            result = groupResult.ToDictionary(item => item.Key, values => values.ToList());

            return result;
        }

        /// <summary>
        /// Builds one stock query row for every out and in detail, using the detail's ID as
        /// __rowIndex, and returns the results keyed by that ID. A null bill returns an empty
        /// dictionary.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(PacketBillOutput dto)
        {
            if (dto == null)
                return new Dictionary<int, PtypeStockDto>();

            // Out rows are added first and in rows second. Both use the bill's BillType and SID
            // together with the row's own warehouse, batch, dates, cargo and unit data.
            var detailsOut = dto.DetailsOut ?? new List<PacketBillOutputDetail>();
            var plist = new List<PtypeStockDto>();
            detailsOut.ForEach(item =>
            {
                var p = new PtypeStockDto()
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
                    MUID = item.MUID,
                    GoodsCostPrice = item.GoodsCostPrice
                };
                plist.Add(p);
            });

            var detailsIn = dto.DetailsIn ?? new List<PacketBillOutputDetail>();
            detailsIn.ForEach(item =>
            {
                var p = new PtypeStockDto()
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
                    MUID = item.MUID,
                    GoodsCostPrice = item.GoodsCostPrice
                };
                plist.Add(p);
            });

            // ToDictionary throws on a repeated key. Detail IDs must therefore be unique across
            // the in and out lists, and the batch service must return each __rowIndex once.
            return appService.MultGoodsStocksQTYAndVirtualStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// The order matters. The comment reads the first in row's name, the maker name becomes an
        /// ID, and the totals are then rebuilt from the rows. DetailsIn must be non-null and hold
        /// at least one row when this runs, because element 0 is read before CaculateMoney
        /// substitutes empty lists.
        /// </summary>
        private void PrepareData(PacketBillInput input)
        {
            input.Comment = AutoCreateComment(input.Comment, input.DetailsIn[0].FullName, input.EFullname);//生成备注
            DealChecke(input);//审核人
            CaculateMoney(input); //计算发生额和合计数
        }

        /// <summary>
        /// Keeps a comment the user entered. If the comment is empty, it generates one only when
        /// the auto-resume setting is on; otherwise it returns an empty string. Example: an empty
        /// comment with material "A" and handler "B" gives the template with A and B filled in.
        /// </summary>
        private string AutoCreateComment(string comment, string pfullname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("用原料【{0}】等拆卸或组装：{1}", pfullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Resolves the maker's display name to an ID and canonical name through the calculator's
        /// ref parameters. When no name is given, the Maker already on the input stays as it is.
        /// </summary>
        private void DealChecke(PacketBillInput input)
        {
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int id = 0;
                string name = string.Empty;
                this.publicAppCaculator.FetchCheckeId(input.MakerName, ref id, ref name);
                input.Maker = id;
                input.MakerName = name;
            }
        }

        /// <summary>
        /// Totals are rebuilt from scratch on each call, so running PrepareData twice gives the
        /// same result. Example: an in row with Qty 10 and Total 100, and out rows with Qty 2/3 and
        /// CostTotal 30/40, give TotalQty 5 and TotalMoney 30.
        /// </summary>
        private void CaculateMoney(PacketBillInput input)
        {
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.DetailsOut = input.DetailsOut ?? new List<PacketBillInputDetail>();
            input.DetailsIn = input.DetailsIn ?? new List<PacketBillInputDetail>();

            // Only in rows are rounded to the quantity, price and total precision. A null Total
            // adds nothing.
            input.DetailsIn.ForEach(item =>
            {
                item.Qty = NumericCalculatorExtensions.ToQty(item.Qty);
                item.Price = item.Price.ToPrice();
                item.Total = item.Total.ToTotal();

                input.TotalQty += item.Qty;
                input.TotalMoney += item.Total ?? 0;
            });

            // Out rows subtract their quantity and their CostTotal, not Total. A null CostTotal
            // subtracts nothing.
            input.DetailsOut.ForEach(item =>
            {
                input.TotalQty -= item.Qty;
                input.TotalMoney -= item.CostTotal ?? 0;
            });

        }

        /// <summary>
        /// The red-word operation is done entirely by a new BillAuditRedWord. skipconfirm is passed
        /// through unchanged.
        /// </summary>
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            var result = new BillAuditRedWord().RedWord(redWordParamsInput, skipconfirm);

            return result;
        }

        /// <summary>
        /// Submits a bill that is already saved for audit. It verifies the audit reasons and logs
        /// the submission, then asks the maker-audit manager for the audit level. When the bill
        /// comes out fully approved, is not a draft and auto-pass is on, Pass is run and its result
        /// is returned instead.
        /// </summary>
        public BillResultOutput Auditing(PacketBillInput input)
        {
            BillResultOutput result;

            #region 校验 保存数据后再提交审核

            if (input == null)
            {
                return result = new BillResultOutput(new BillHandleResult() { Type = MsgType.WithError, Message = string.Format("数据异常：{0}", "PacketBillInput") });
            }

            // A bill number of zero or less means the bill has never been saved. Audit submission
            // needs a stored bill.
            if (input.BillNumberID <= 0)
            {
                return result = new BillResultOutput(new BillHandleResult() { Type = MsgType.WithError, Message = string.Format("提交审核的单据必须已经保存") });
            }

            #endregion


            // Runs before mapping so the audit parameters see the recomputed totals and the
            // resolved maker. If Pass runs later it repeats PrepareData on this already prepared
            // input.
            PrepareData(input);//审核的附加数据处理，包括备注生成、制单人编码等;

            var reasonParams = this.automapper.Map<AuditingReasonParams>(input, action =>
            {
                action.CreateMap<PacketBillInput, AuditingReasonParams>();
                action.CreateMap<TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos.PacketBillInputDetail, AuditingReasonDetailsParams>();
            });
            reasonParams.Details = new List<AuditingReasonDetailsParams>();
            // In rows go into SourceDetails and out rows into Details. Each carries only its row
            // index, product ID and name, which is enough for the audit check to point at a row.
            foreach (var item in input.DetailsIn)
            {
                var m = new AuditingReasonDetailsParams
                {
                    __RowIndex = item.__RowIndex,
                    PID = item.PID,
                    Fullname = item.FullName
                };
                reasonParams.SourceDetails.Add(m);
            }
            foreach (var item in input.DetailsOut)
            {
                var m = new AuditingReasonDetailsParams
                {
                    __RowIndex = item.__RowIndex,
                    PID = item.PID,
                    Fullname = item.FullName
                };
                reasonParams.Details.Add(m);
            }


            //单据扩展参数
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, reasonParams.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, reasonParams.UserDefineDetail);

            // An Error from the verifier is reported as a failure, but the message says the bill
            // stays stored as a draft. Nothing is rolled back here.
            var auditResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(reasonParams);
            if (auditResult.Result(AuditingResult.Error))
            {
                result = new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = reasonParams.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditResult.Msg)
                });
            }
            else
            {
                // The audit submission is logged before the audit level is known. Totals, employee
                // and department are recorded, with a null EID or DID logged as 0.
                this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0, input.TotalMoney, BillOperationType.Auditing, true);//记录日志

                //单据审核等级判断
                var auditBillProvider = IocManager.Resolve<IBillAuditingActionManager>();
                var auditBillResult = auditBillProvider.MakerAudit(new AuditingWayOfMakerParams
                {
                    BillNumberID = input.BillNumberID,
                    BillType = input.BillType,
                    Maker = input.Maker
                });

                // Auto-pass needs three things: a successful verification, a successful
                // maker-audit call and an AuditedPass status.
                if (auditResult.IsSuccess() && auditBillResult.IsSuccess() && auditBillResult.IfAudit == IfAuditStatus.AuditedPass)
                {
                    this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0, input.TotalMoney, BillOperationType.AuditedPass, true);//记录日志
                    if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        // Pass runs validation and PrepareData again. A failed post is still
                        // returned, marked AuditedPass and carrying the bill number, and only a
                        // successful post writes the AutoPass log entry.
                        BillResultOutput passResult = this.Pass(input);
                        if (passResult.Result.Type == MsgType.WithOk)
                        {
                            this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0, input.TotalMoney, BillOperationType.AutoPass, false);
                        }
                        passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                        passResult.Result.BillNumberid = input.BillNumberID;

                        result = passResult;
                        return result;
                    }
                }

                // NotSet gives the no-audit-needed tip. A non-draft bill that is fully approved
                // here, which means auto-pass is off, gives the audit-complete tip. Every other
                // case gives the submitted-for-audit tip.
                var tip = auditResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : (!input.Draft && auditResult.IsSuccess() && auditBillResult.IsSuccess() && auditBillResult.IfAudit == IfAuditStatus.AuditedPass) ? "\n 单据审核完成！" : "\n 单据已经提交审核！";

                // On this path the result is always success. The verifier's message goes into
                // MetaData, and the user text joins the save confirmation with the chosen tip.
                result = new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = reasonParams.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithOk,
                    MetaData = auditResult.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + tip
                });
            }

            return result;
        }
    }
}
