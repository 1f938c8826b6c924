/*
 * Builds a new purchase bill draft by pulling data from an existing purchase order or purchase
 * request. Each load method resolves a domain service, maps its result into a DTO and fills
 * user-defined header and detail fields through QueryBillUserDefineDataProvider. It then attaches
 * custom assistant units to each detail by product ID, so that the detail lines are saved as new
 * rows. The constructor resolves the collaborators from the IoC container, and both load methods
 * depend on the mapper and ptypeAsBillApp set there.
 */
using Galbenia.AutoMappers;

using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using TelriDor.Web.Models.Bill.BuyModules;

using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.FrameWorks.Utils;

using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.SaleModules;

using System;
using System.Collections.Generic;
using System.Linq;

using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Languages;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using Castle.Core;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill
{
    /// <summary>
    ///采购单应用层业务逻辑
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public partial class BuyBillAppService : BillBaseAppService, IBuyBillAppService, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// Taken from the inherited Configuration in the constructor and used for every
        /// entity-to-DTO conversion below.
        /// </summary>
        private readonly ICreateMapper mapper;

        /// <summary>
        /// Supplies per-product custom assistant unit data, which both load methods attach to
        /// details.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;

        protected BillAppUtils billAppUtils;
        private SerialAsBillAppService serialAppService;
        #region  构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public BuyBillAppService(IBillAppConfiguration billAppConfig)
            : base(billAppConfig)
        {
            this.mapper = this.Configuration.Maper;
            this.BuyBillDomainService = IocManager.Resolve<IBuyBillDomainService>();

            this.PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            this.ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
            this.serialAppService = this.IocManager.Resolve<SerialAsBillAppService>();
            // Built from the Logger, defineManager, DB factory and session inherited from the base
            // class, which have been set by the time the base constructor returns.
            this.billAppUtils = new BillAppUtils(Logger, this.defineManager, Configuration.DBFactory, session);
        }        

        #endregion

        #region 公共属性
        /// <summary>
        /// 采购单领域服务
        /// </summary>
        public IBuyBillDomainService BuyBillDomainService { get; }
        /// <summary>
        /// 公共应用成本计算
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        #endregion

        #region  拉单业务逻辑

        /// <summary>
        ///  采购单-获取采购订单数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BuyBillWithOrderBillDto LoadOrderBill(OrderBillInputDto input)
        {
            // The order domain service is disposed when this block ends, so the return and the
            // thrown exception both happen inside it.
            using (var buyOrderBill = IocManager.ResolveAsDisposable<IBuyOrderBillDomainService>())
            {
                var orderInput = mapper.Map<OrderQueryInput>(input);

                var result = buyOrderBill.Object.LoadBill(orderInput);

                var dto = mapper.Map<BuyBillWithOrderBillDto>(result);

                // An order with no detail lines is treated as having nothing to generate, and the
                // call fails with a localized message.
                if (dto.Details.Any() == false)
                {
                    throw new Exception(App_Lang.Applocation_Bill_Generate_OrderToBuy_NotNeed);
                }

                // Receivable, payable, prepaid and balance totals for the partner, used to show
                // the current account position on the new bill.
                var total_ytotal = this.appService.GetBtypeArapInfo(dto.BID, dto.SId, dto.CID,Configuration.BillType);

                dto.ARTotal = total_ytotal.ARTotal;
                dto.APTotal = total_ytotal.APTotal;
                dto.PreARTotal = total_ytotal.PreARTotal;
                dto.PreAPTotal = total_ytotal.PreAPTotal;
                dto.ArapBalance = total_ytotal.ArapBalance;
                // A positive input value wins, while zero or a negative value falls back to the
                // order. For example, input.BId 0 and dto.BID 15 give bid 15.
                int bid = input.BId > 0 ? input.BId : dto.BID;
                int dealbid = input.DealBId > 0 ? input.DealBId : dto.DealBID;
                int did = input.DId > 0 ? input.DId : dto.DID;
                int eid = input.EId > 0 ? input.EId : dto.EID;
                // The warehouse falls back to the order's KInId, not to a field named KId.
                int kid = input.KId > 0 ? input.KId : dto.KInId;

                var provider = new QueryBillUserDefineDataProvider();

                provider.UserDefineIndexDataBind(new QueryBillSelectorIndexDto()
                {
                    BId = bid,
                    BillNumberId = input.BillNumberId,
                    BillType = (BillType)input.OrderBillType,
                    DealBId = dealbid,
                    DId = did,
                    EId = eid,
                    KId = kid
                }, dto);

                var details = dto.Details ?? new List<BuyBillWithOrderBillDetailsDto>();

                if (details.Count > 0)
                {
                    // Detail user-defined values are read by the source order IDs, with
                    // BillNumberId 0 because the new bill has no number yet.
                    var details_userdef = provider.GetDetailsData(new QueryBillUserDefineDetailsDto()
                    {
                        BillNumberId = 0,
                        BillType = (BillType)input.OrderBillType,
                        Ids=input.OrderIds
                    });


                    // For example, OrderIds 3 and 7 become "3,7".
                    var ids = string.Join(",", input.OrderIds);

                    // The result is looked up by product ID below. Products with no entry keep
                    // their mapped assistant fields.
                    var datas = this.ptypeAsBillApp.ConvertAssistantData(this.ptypeAsBillApp.GetCustomAssistant(301, ids));

                    details.ForEach(item =>
                    {
                        provider.SetUserDefineDetailsDataBinder(details_userdef, item);
                        List<Assistant> assistant = new List<Assistant>();
                        if (datas.TryGetValue(item.PID, out assistant))
                        {
                            item.CustomAssistantUnits = assistant;
                            // Qty is read with .Value, so a detail with a matching assistant entry
                            // is expected to carry a quantity.
                            item.CustomAssistantUnit = this.ptypeAsBillApp.ConvertAssistant(item.Qty.Value, assistant);

                        }

                        //重置为新增状态
                        item.BillNumberID = -1;
                        // ID 0 together with BillNumberID -1 makes the line count as a new detail
                        // instead of an update to the order's row.
                        item.ID = 0;

                    });

                }

                return dto;
            }
        }

        #endregion

        #region 请购单拉单逻辑


        /// <summary>
        ///  采购单-获取请购订单数据（下游单据采购订单，采购退货单，采购换货单）
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BuyBillWithRequestBillDto LoadRequestBill(RequestBillInputDto input)
        {
            using (var buyRequestBill = IocManager.ResolveAsDisposable<IBuyRequestBillDomainService>())
            {

                // Request input is mapped to the same query type that the order path uses.
                var orderInput = mapper.Map<OrderQueryInput>(input);


                var result = buyRequestBill.Object.LoadBill(orderInput);

                // This inline configuration copies the request's type, number ID, row ID and code
                // into the From* fields so the new line keeps a link to its source. It ignores
                // BillNumberID and ID so they stay at their defaults and the detail table assigns
                // new IDs.
                var dto = mapper.Map<BuyBillWithRequestBillDto>(result, config =>
                {
                    // 请购单映射到采购单
                    config.CreateMap<BuyRequestBillOutputEntity, BuyBillWithRequestBillDto>();

                    //请购单明细映射到采购单明细
                    config.CreateMap<BuyRequestBillOutputDetailEntity, BuyBillWithRequestBillDetailsDto>()
                        .ForMember(dest => dest.FromBilltype, opt => opt.MapFrom(src => src.BillType))/*单据类型*/
                        .ForMember(dest => dest.FromBillNumberID, opt => opt.MapFrom(src => src.BillNumberID))/*单据ID*/
                        .ForMember(dest => dest.FromBillID, opt => opt.MapFrom(src => src.ID))/*来源单据ID*/
                        .ForMember(dest => dest.FromBillCode, opt => opt.MapFrom(src => src.BillCode))//来源单据编号
                        .ForMember(dest => dest.BillNumberID, opt => opt.Ignore())
                        .ForMember(dest => dest.ID, opt => opt.Ignore())/**重置ID为0 让他统一生成明细表ID*/;
                });


                // Only department, employee and warehouse take input overrides here. Partner IDs
                // are left to the request.
                int did = input.DId > 0 ? input.DId : dto.DID;
                int eid = input.EId > 0 ? input.EId : dto.EID;
                int kid = input.KId > 0 ? input.KId : dto.KId;

                var provider = new QueryBillUserDefineDataProvider();

                provider.UserDefineIndexDataBind(new QueryBillSelectorIndexDto()
                {
                    BillNumberId = input.BillNumberId,
                    BillType = (BillType)input.OrderBillType,
                    DId = did,
                    EId = eid,
                    KId = kid
                }, dto);

                // Null details return at once with an empty list, skipping stock defaults and
                // assistant units.
                if (dto.Details == null)
                {
                    dto.Details = new List<BuyBillWithRequestBillDetailsDto>();
                    return dto;
                }

                // Stopped request lines are dropped. The filtered list replaces dto.Details at the
                // end, so stopped lines never reach the caller.
                var details = dto.Details.FindAll(match => match.IsStop == false);

                CargoStockDto stock = null;
                // Default stock and cargo for the chosen warehouse are read once and applied to
                // every kept line.
                using (var publicApp = IocManager.ResolveAsDisposable<IPublicAppService>())
                {
                    stock = publicApp.Object.GetStockAndDefaultCargo(kid);
                }

                if (details.Count > 0)
                {
                    // Uses input.Ids, not OrderIds as the order path does, together with a
                    // different assistant code.
                    var ids = string.Join(",", input.Ids);

                    var datas = this.ptypeAsBillApp.ConvertAssistantData(this.ptypeAsBillApp.GetCustomAssistant(204, ids));

                    details.ForEach(item =>
                    {

                        List<Assistant> assistant = new List<Assistant>();
                        if (datas.TryGetValue(item.PID, out assistant))
                        {
                            item.CustomAssistantUnits = assistant;
                            item.CustomAssistantUnit = this.ptypeAsBillApp.ConvertAssistant(item.Qty, assistant);

                        }

                        // Marks each price as coming from a request transfer.
                        item.PriceSource = "来自请购单调入";
                        // When no default stock is found, each line keeps the warehouse and cargo
                        // mapped from the request.
                        if (stock != null)
                        {
                            item.KID = stock.Kid;
                            item.KFullName = stock.Kfullname;
                            item.CargoID = stock.CargoID;
                            item.CargoFullName = stock.CargoFullName;
                        }

                    });
                }
                // Assigning the filtered list is what removes the stopped lines from the result.
                dto.Details = details;
                return dto;
            }

        }
        #endregion
    }

}
