/*
 * Builds buy-order drafts from two kinds of source bills: sale orders and purchase requests. Each
 * method resolves a domain service, loads the source bill and maps it to a buy-order DTO using a
 * mapping config built for that call. It then picks the DId/EId/KId values, letting an input value
 * win only when it is positive, and binds user-defined field data through
 * QueryBillUserDefineDataProvider. Finally it drops stopped detail rows and fills the rest with
 * custom assistant units keyed by PID. Sale-order rows also get the latest pre-buy price, while
 * request rows get a default stock and cargo location.
 */
using AutoMapper;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.GenBill;
using TelriDor.Web.Core.Billings.GenBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Config;
using SqlSugar;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{
    /// <summary>
    /// 采购订单服务层
    /// </summary>
    public partial class BuyOrderBillAppService : BillBaseAppProvider, IBuyOrderBillAppService
    {
        #region 直接调用

        /// <summary>
        /// Loads the sale orders named by the input and turns their open lines into buy-order rows
        /// priced from the latest pre-buy price.
        /// </summary>
        public BuyOrderWithSaleOrderBillDto LoadSaleOrderBill(OrderBillInputDto input)
        {
            // Resolved as disposable, so the domain service is released when the using block
            // exits.
            using (var domainService = IocManager.ResolveAsDisposable<ISaleOrderBillDomainService>()) 
            {            
                //业务调用
                var queryInput = mapper.Map<OrderQueryInput>(input);
                var entity = domainService.Object.LoadBill(queryInput);
                // The inline config maps the sale-order header and detail entities onto the
                // buy-order DTO types by matching member names.
                var dto = mapper.Map<BuyOrderWithSaleOrderBillDto>(entity, new MapperconfigExpression(configExpression =>
                { 
                   configExpression.CreateMap<OrdersQueryEntity, BuyOrderWithSaleOrderBillDto>();
                   configExpression.CreateMap<OrdersQueryDetailsEntity, BuyOrderWithSaleOrderDetailsDto>();
                }));

                // An input id of zero or less falls back to the loaded bill. For example,
                // input.DId = 0 and dto.DID = 7 gives 7.
                var DId = input.DId > 0 ? input.DId : dto.DID;
                var EId = input.EId > 0 ? input.EId : dto.EID;
                var KId = input.KId > 0 ? input.KId : dto.KId;


                //自定义栏位
                //计算扩展栏位 表头/表头合计/表体合计
                QueryBillUserDefineDataProvider query = new QueryBillUserDefineDataProvider();
                // The index takes the input's bill number and order bill type together with the
                // resolved ids.
                QueryBillSelectorIndexDto index = new QueryBillSelectorIndexDto();
                index.BillNumberId = input.BillNumberId;
                index.BillType = (BillType)input.OrderBillType;
                index.DId = DId;
                index.EId = EId;
                index.KId = KId;
                // Called before the detail filter below, so it receives the DTO with every mapped
                // row still present.
                query.UserDefineIndexDataBind(index, dto);

                // A null detail list is replaced by an empty one, so callers never get null
                // Details.
                if (dto.Details == null)
                {
                    dto.Details = new List<BuyOrderWithSaleOrderDetailsDto>();
                }
                else
                {

                    // Keeps only rows where both IsStop and StopBuy are false. This list replaces
                    // Details at the end even when it is empty.
                    var details = dto.Details.FindAll(match => match.IsStop == false && match.StopBuy == false).ToList();
                    if (details.Count > 0)
                    {
                        // The order ids are joined with commas, so [3,5] gives "3,5", and passed
                        // with code 300 to fetch the custom assistant units.
                        string msg = string.Join(",", input.OrderIds);

                        //根据业主ID获取客户化辅助单位
                        var customAssistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetCustomAssistant(300, msg));
                        // Prices for every remaining PID/MUID pair are fetched in one call rather
                        // than once per row.
                        var preBuyPrice = ptypeAsBillApp.GetPtypePreBuyPrice(details.Select(s => new PtypeUnitEntity()
                        {
                            PID = s.PID,
                            MUID = s.MUID
                        }));

                        details.ForEach(item =>
                        {
                            // Runs the shared row setup first, so the unit and price values set
                            // below take precedence.
                            LoadSaleBillInitEnity(item);

                            List<Assistant> mslist = new List<Assistant>();
                            // A product with no custom assistant entry keeps its mapped unit
                            // fields. Otherwise the list is stored along with the row quantity
                            // converted through it.
                            if (customAssistant.TryGetValue(item.PID, out mslist))
                            {
                                item.CustomAssistantUnits = mslist;
                                item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, mslist);
                            }

                            //获取最近预进价
                            var preBuyPriceResult = preBuyPrice.FirstOrDefault(s => s.PID == item.PID && s.Muid == item.MUID);

                            // input.PrePriceField picks which price value is read, and a row with
                            // no matching price record yields null.
                            var preBuyPriceResultPrice = preBuyPriceResult?.GetDecimalValue(input.PrePriceField);

                            // The user setting decides whether NMTaxPrice or NMPrice receives the
                            // price, and the other field keeps its mapped value. A null price
                            // writes 0.
                            if (UserConfigSetting.PtypeTaxPreBuyPrice)
                                item.NMTaxPrice = preBuyPriceResultPrice == null ? 0 : preBuyPriceResultPrice.Value;
                            else
                                item.NMPrice = preBuyPriceResultPrice == null ? 0 : preBuyPriceResultPrice.Value;

                        });
                    }

                    dto.Details = details;
                }

                return dto;

            }
        }

        /// <summary>
        /// Loads purchase requests and turns their open lines into buy-order rows that carry
        /// source-bill references and a default location.
        /// </summary>
        public BuyOrderWithRequestBillDto LoadRequestBill(RequestBillInputDto input)
        {
            using (var domainService = IocManager.ResolveAsDisposable<IBuyRequestBillDomainService>())
            {
                //业务调用
                var queryInput = mapper.Map<OrderQueryInput>(input);
                var entity = domainService.Object.LoadBill(queryInput);
                // Source type, number id, id and code are copied into the From* fields.
                // BillNumberID and ID are ignored so the request's own identities are not copied
                // onto the new rows.
                var dto = mapper.Map<BuyOrderWithRequestBillDto>(entity, new MapperconfigExpression(configExpression =>
                {
                    configExpression.CreateMap<BuyRequestBillOutputEntity, BuyOrderWithRequestBillDto>();
                    configExpression.CreateMap<BuyRequestBillOutputDetailEntity, BuyOrderWithRequestBillDetailsDto>()
                    .ForMember(dest => dest.FromBilltype, opt => opt.MapFrom(src => src.BillType))
                    .ForMember(dest => dest.FromBillNumberID, opt => opt.MapFrom(src => src.BillNumberID))
                    .ForMember(dest => dest.FromBillID, opt => opt.MapFrom(src => src.ID))
                    .ForMember(dest => dest.FromBillCode, opt => opt.MapFrom(src => src.BillCode))
                    .ForMember(dest => dest.BillNumberID, opt => opt.Ignore())
                    .ForMember(dest => dest.ID, opt => opt.Ignore());
                }));
                // Uses the same fallback as the sale-order path: a positive input value wins,
                // otherwise the loaded bill's value is used.
                var DId = input.DId > 0 ? input.DId : dto.DID;
                var EId = input.EId > 0 ? input.EId : dto.EID;
                var KId = input.KId > 0 ? input.KId : dto.KId;
                //自定义栏位
                //计算扩展栏位 表头/表头合计/表体合计
                QueryBillUserDefineDataProvider query = new QueryBillUserDefineDataProvider();
                QueryBillSelectorIndexDto index = new QueryBillSelectorIndexDto();
                index.BillNumberId = input.BillNumberId;
                index.BillType = (BillType)input.OrderBillType;
                index.DId = DId;
                index.EId = EId;
                index.KId = KId;
                query.UserDefineIndexDataBind(index, dto);

                if (dto.Details == null)
                {
                    dto.Details = new List<BuyOrderWithRequestBillDetailsDto>();
                }
                else
                {
                    // Only IsStop is checked here, so unlike sale-order rows there is no StopBuy
                    // filter.
                    var details = dto.Details.FindAll(match => match.IsStop == false).ToList();
                    
                    // The stock lookup uses the resolved KId and runs even when no rows remain.
                    // Its service is disposed right after the call.
                    CargoStockDto stock = null;
                    using (var appService = IocManager.ResolveAsDisposable<IPublicAppService>())
                    {
                        stock = appService.Object.GetStockAndDefaultCargo(KId);
                    }

                    if (details.Count > 0)
                    {
                        // Request ids are joined with commas and passed with code 204 for the
                        // custom assistant lookup.
                        string msg = string.Join(",", input.Ids);

                        //根据业主ID获取客户化辅助单位
                        var customAssistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetCustomAssistant(204, msg));

                        details.ForEach(item =>
                        { 
                            //根据业主ID获取客户化辅助单位
                            List<Assistant> mslist = new List<Assistant>();
                            if (customAssistant.TryGetValue(item.PID, out mslist))
                            {
                                item.CustomAssistantUnits = mslist;
                                item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, mslist);
                            }

                            // Each row is labelled with a fixed price-source text, whatever its
                            // other data.
                            item.PriceSource = "来自请购单调入";
                            // When no default stock is returned, the rows keep their mapped KID,
                            // KFullName, CargoID and CargoFullName.
                            if (stock != null)
                            {
                                //仓库/货位
                                item.KID = stock.Kid;
                                item.KFullName = stock.Kfullname;
                                item.CargoID = stock.CargoID;
                                item.CargoFullName = stock.CargoFullName;
                            }
                        });
                    }

                    // The filtered rows replace the mapped list, dropping stopped lines even when
                    // none remain.
                    dto.Details = details;
                }

                return dto;
            }
        }



        #endregion
    }
}
