/*
 * Turns an ask-price bill into a buy-order DTO. The ask-price domain service loads the source
 * bill, and an inline mapping copies it into the order DTO, moving each detail row's source
 * identifiers into the From fields. User-defined fields are then bound through a selector index
 * built from the resolved D, E and K ids. Detail rows that are not stopped get assistant units, a
 * price-source note and the default stock and cargo. A helper resets a sale-order detail row to
 * initial values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.GenBill;
using TelriDor.Web.Core.Billings.GenBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.SaleModules;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{
    public partial class BuyOrderBillAppService : BillBaseAppProvider, IBuyOrderBillAppService
    {
        /// <summary>
        /// 从询价单调入
        /// </summary>
        /// <returns></returns>
        public BuyOrderWithAskPriceBillDto LoadAskPriceBill(AskPriceBillInputDto input)
        {
            using (var appService = IocManager.ResolveAsDisposable<IAskPriceBillDomainService>())
            {
                var inputEntity = mapper.Map<Core.Buy.BuyOrderBill.Domain.OrderQueryInput>(input);
                var askPriceBillEntity = appService.Object.LoadBill(inputEntity);
                // Each detail row's source BillType, BillNumberID, BillCode and ID go into the
                // From fields, so the new row links back to its source only through them.
                var orderEntity = mapper.Map<BuyOrderWithAskPriceBillDto>(askPriceBillEntity, (ex) => {
                    ex.CreateMap<AskPriceBillOutput, BuyOrderWithAskPriceBillDto>();
                    ex.CreateMap<AskPriceBillOutputDetail, BuyOrderWithAskPriceBillDetailsDto>()
                    .ForMember(dest => dest.FromBilltype, opt => opt.MapFrom(src => src.BillType))
                    .ForMember(dest => dest.FromBillNumberID, opt => opt.MapFrom(src => src.BillNumberID))
                    .ForMember(dest => dest.FromBillCode, opt => opt.MapFrom(src => src.BillCode))
                    .ForMember(dest => dest.FromBillID, opt => opt.MapFrom(src => src.ID))
                    .ForMember(dest => dest.BillNumberID, opt => opt.Ignore())//ID对新单据有影响，忽略之
                    .ForMember(dest => dest.ID, opt => opt.Ignore())//ID对新单据有影响，忽略之
                    ;
                });
                // The input id wins only when greater than zero. For example, an input DId of 0
                // with a source DID of 7 gives 7, and an input of 3 gives 3. The same rule applies
                // to E and K.
                var d = input.DId > 0 ? input.DId : orderEntity.DID;
                var e = input.EId > 0 ? input.EId : orderEntity.EID;
                var k = input.KId > 0 ? input.KId : orderEntity.KId;

                var userDefineProvider = new QueryBillUserDefineDataProvider();
                var querySelectorIndex = new QueryBillSelectorIndexDto()
                {
                    BillNumberId = input.BillNumberId,
                    BillType = (BillType)input.OrderBillType,
                    DId = d,
                    EId = e,
                    KId = k
                };
                // The index uses the order bill type from the input and the resolved ids, not the
                // source bill's ids.
                userDefineProvider.UserDefineIndexDataBind<BuyOrderWithAskPriceBillDto>(querySelectorIndex, orderEntity);
                //分录处理
                if (orderEntity.Details == null)
                {
                    // A null detail list becomes an empty list, so callers never see null, and no
                    // stock lookup runs in this case.
                    orderEntity.Details = new List<BuyOrderWithAskPriceBillDetailsDto>();
                }
                else
                {
                    //过滤掉关联行
                    var res = orderEntity.Details.FindAll(match => match.IsStop == false).ToList();
                    //库存处理 添加库存查找
                    CargoStockDto stock = null;
                    using (var publicServer = IocManager.ResolveAsDisposable<IPublicAppService>())
                    {
                        // The stock is looked up once for the resolved K id and then shared by
                        // every kept row.
                        stock = publicServer.Object.GetStockAndDefaultCargo(k);
                    }
                    if (res.Count > 0)
                    {
                        // Assistant data is fetched once for all ids in input.Ids, joined with
                        // commas, and is then looked up by each row's PID.
                        var by = String.Join(",", input.Ids);
                        IDictionary<int, List<Assistant>> assistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetCustomAssistant(185, by));
                        res.ForEach((item) => {
                            List<Assistant> tmp = new List<Assistant>();
                            // A row whose PID has no entry keeps its mapped assistant fields,
                            // while the price-source note below is still set.
                            if (assistant.TryGetValue(item.PID, out tmp))
                            {
                                item.CustomAssistantUnits = tmp;
                                // The single assistant unit is derived from the row's Qty and the
                                // matched unit list.
                                item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, tmp);
                            }
                            item.PriceSource = "来自询价单调入";
                            // If no stock was found, KID and the cargo fields keep the values
                            // copied from the source row.
                            if (stock != null)
                            {
                                item.KID = stock.Kid;
                                item.KFullName = stock.Kfullname;
                                item.CargoID = stock.CargoID;
                                item.CargoFullName = stock.CargoFullName;
                            }
                        });
                    }
                    // The filtered list replaces the mapped one, so rows with IsStop set are
                    // dropped even when no row is left.
                    orderEntity.Details = res;
                }
                return orderEntity;
            }
        }

        /// <summary>
        /// Marks the row as not a gift, zeroes both reached quantities and clears its identity with
        /// BillNumberID -1 and ID 0.
        /// </summary>
        private void LoadSaleBillInitEnity(BuyOrderWithSaleOrderDetailsDto item)
        {
            item.IsGift = false;
            item.ReachQty = 0m;
            item.ReachFloatQty = 0m;
            item.BillNumberID = -1;
            item.ID = 0;
        }
    }
}
