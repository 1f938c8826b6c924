/*
 * Turns an inquiry (ask-price) bill into a purchase-bill DTO. It resolves the inquiry domain
 * service, loads the bill and maps it, moving each detail line's source identifiers into its From*
 * fields. It then binds user-defined index data using D, E and K ids taken from the input or,
 * failing that, from the loaded bill. Finally it drops stopped detail lines and gives each
 * remaining line its custom assistant units, a price-source note and the default stock and cargo
 * for the chosen K id.
 */
#region using directives

using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.SaleModules;


using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;

using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
#endregion

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill
{
    /// <summary>
    /// 采购模块应用层接口类
    /// 订单服务
    /// </summary>
    public partial class BuyBillAppService : BillBaseAppService, IBuyBillAppService
    {
        #region 询价单调入

        /// <summary>
        /// 查询询价单 
        /// 根据询价单查询出
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BuyBillWithAskPriceBillDto LoadAskPriceBill(AskPriceBillInputDto input)
        {
            // The domain service is released when this using block ends, so loading, mapping and
            // all detail processing happen while it is still resolved.
            using (var service = IocManager.ResolveAsDisposable<IAskPriceBillDomainService>())
            {
                var query = mapper.Map<OrderQueryInput>(input);
                var bill = service.Object.LoadBill(query);
                var output = mapper.Map<BuyBillWithAskPriceBillDto>(bill, (IMapperConfigurationExpression configExpression) =>
                {
                    configExpression.CreateMap<TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos.AskPriceBillOutput, BuyBillWithAskPriceBillDto>();
                    // Detail lines ignore BillNumberID and ID so they do not carry the inquiry's
                    // own identity; the inquiry line's type, number id, code and id go into the
                    // From* fields instead, linking each new line back to its source.
                    configExpression.CreateMap<TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos.AskPriceBillOutputDetail, TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos.BuyBillWithAskPriceBillDetailsDto>()
                    .ForMember(dest => dest.FromBilltype, opt => opt.MapFrom(src => src.BillType))
                    .ForMember(dest => dest.FromBillNumberID, opt => opt.MapFrom(src => src.BillNumberID))
                    .ForMember(dest => dest.FromBillCode, opt => opt.MapFrom(src => src.BillCode))
                    .ForMember(dest => dest.FromBillID, opt => opt.MapFrom(src => src.ID))
                    .ForMember(dest => dest.BillNumberID, opt => opt.Ignore())
                    .ForMember(dest => dest.ID, opt => opt.Ignore())
                    ;
                });
                // A positive input id wins; zero or negative falls back to the loaded bill, e.g.
                // input.DId 0 with output.DID 7 gives 7.
                var did = input.DId > 0 ? input.DId : output.DID;
                var eid = input.EId > 0 ? input.EId : output.EID;
                var kid = input.KId > 0 ? input.KId : output.KId;
                var tools = new QueryBillUserDefineDataProvider();
                var dto = new QueryBillSelectorIndexDto();
                dto.BillNumberId = input.BillNumberId;
                dto.BillType = (BillType)input.OrderBillType;
                dto.DId = did; dto.EId = eid; dto.KId = kid;
                // User-defined data is bound before the details are filtered, and it is bound even
                // when the bill has no details.
                tools.UserDefineIndexDataBind(dto, output);
                //判断是否存在询价单明细
                if (output.Details == null)
                {
                    // A missing detail list becomes an empty one and returns early, skipping the
                    // stock lookup.
                    output.Details = new List<BuyBillWithAskPriceBillDetailsDto>();
                    return output;
                }
                // Only lines that are not stopped are kept, and this filtered list replaces
                // output.Details at the end, even when it is empty.
                var details = output.Details.FindAll(x => !x.IsStop).ToList();
                CargoStockDto stock = null;
                using (var publicservice = IocManager.ResolveAsDisposable<IPublicAppService>())
                {
                    // Stock is looked up once for the resolved kid and shared by every detail
                    // line.
                    stock = publicservice.Object.GetStockAndDefaultCargo(kid);
                }
                if (details.Count > 0)
                {
                    // The input ids are joined with commas, e.g. [3, 5] gives "3,5", and used with
                    // the price-query bill type to fetch custom assistant units keyed by product
                    // id.
                    var keys = string.Join(",", input.Ids);
                    var assistant = ptypeAsBillApp.ConvertAssistantData(
                        ptypeAsBillApp.GetCustomAssistant((int)TelriDor.Web.Models.BillType.PRICEQUERY_VCHTYPE, keys)
                        );

                    details.ForEach(item =>
                    {
                        List<Assistant> assistants = new List<Assistant>();
                        // Lines whose PID has no entry keep the assistant unit values they had
                        // after mapping.
                        if (assistant.TryGetValue(item.PID, out assistants))
                        {
                            item.CustomAssistantUnits = assistants;
                            item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assistants);
                        }
                        item.PriceSource =  "来自询价单调入";
                        // Without a stock result, each line keeps the warehouse and cargo values
                        // it got from mapping.
                        if (stock != null)
                        {
                            item.KID = stock.Kid;
                            item.KFullName = stock.Kfullname;
                            item.CargoID = stock.CargoID;
                            item.CargoFullName = stock.CargoFullName;
                        }
                    });
                }
                output.Details = details;
                return output;
            }
        }
        #endregion
    }
}
