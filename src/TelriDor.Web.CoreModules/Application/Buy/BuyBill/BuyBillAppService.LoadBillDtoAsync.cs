/*
 * Builds the starting data for a new purchase bill from the entity cached under the input's sync
 * key. The cached entity is mapped to a DTO, and its Details are then enriched in place.
 * User-defined field bindings, assistant-unit conversions and stock quantities are each fetched
 * once in batch before the loop over the rows. The stock results are indexed by a composite row
 * key, so each detail row can look up its own figures. Each row then has its identifiers reset
 * before the DTO is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelriDor.Web.Models;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill  
{
    public partial class BuyBillAppService : BillBaseAppService, IBuyBillAppService
    {
        /// <summary>
        /// 装载建单数据 
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public virtual async Task<BuyBill_LoadBillDto> LoadBillDto(LoadBuyQCBillInputDto dto)
        {
            // All later steps change retval.Details in place, so the mapped DTO is both the input
            // to the queries and the result.
            var retval = ObjectMapper.Map<BuyBill_LoadBillDto>(CacheManager.GetEntity(dto.SyncKey));

            // The calculator manager is used only inside the row loop, to recalculate quantities
            // on rows whose outstanding quantity differs from Qty.
            var manager = GetBillCalculatorManager();

            var provider = GetBillUserDefineDataProvider();

            ///获取所有的用户自定义数据绑定 _label界面文本，_datasource数据源属性 
            var getDetails = await provider.GetUserDefineDetailsDataBinder(BillType.BuyBill);

            ///库存查询服务 
            var stockData = await stockDataProvider.QueryPtypeStockSum(new LoadPtypeStockInputDto()
            {
                Datas = (from detail in retval.Details.FromMultipart(it => it.PID)
                         select new LoadPtypeStockInputDto.BillBase
                         {
                             // Each element carries the bill header fields next to the row's
                             // identifying fields, so the stock service can answer per row rather
                             // than per product.
                             Main = new StockMainDto
                             {
                                 BillDate = retval.BillDate,
                                 BillKind = retval.AccountType,
                                 BillType = (BillType)retval.BillType,
                                 SID = retval.SID,
                                 VarietyType = (VarietyType)retval.AccountType
                             },
                             Detail = new StockDetailDto
                             {
                                 BatchNoID = detail.KID,
                                 CargoID = detail.CargoID,
                                 GoodsCostPrice = detail.GoodsCostPrice,
                                 ItemID = detail.ItemID,
                                 MUID = detail.MUID,
                                 PID = detail.PID,
                                 Qty = detail.Qty,
                                 ProjectID =  detail.ProjectID,
                                 UID = detail.UID,
                                 WID =  detail.WID,
                                 Ext1 = detail.Ext1,
                                 Ext2 = detail.Ext2,
                                 Ext3 = detail.Ext3,
                                 Ext4 = detail.Ext4,
                                 Ext5 = detail.Ext5,
                                 Ext6 = detail.Ext6,
                                 Ext7 = detail.Ext7,
                                 Ext8 = detail.Ext8, 
                                 Ext9 = detail.Ext9,
                                 Ext10 = detail.Ext10,
                                 Ext11 = detail.Ext11,
                                 Ext12 = detail.Ext12
                             }
                         }).ToList()
            });

            // ToDictionary throws if two returned items share a RowKey, so the stock results must
            // have unique keys.
            var stockDatas = stockData.Datas.ToDictionary(e => e.RowKey, e => e);


            ///货品辅助单位
            var assistant = (await basicDataApp.QueryTypeWeightConvert(new QueryTypeWeightConvert_InputDto()
            {
                PIDs = retval.Details.FromMultipart(e => e.PID)
            })).Suppliers.Details.GroupBy(e => e.PID).ToDictionary(
                e => e.Key, e => e.Select(w => new Assistant() { AssistantUnit = w.Carriage, AssistantUnitScale = (decimal)w.CarriageScale }).ToList()
                );

            // Each row goes through these steps in order: quantity recalculation, custom field
            // binding, assistant units, stock figures, then identifier reset.
            retval.Details.ForEach(item =>
            {
                item.BillType = BillType.BuyBill;

                // For example, Qty 10 with NoCompleteQty 4 triggers QtyChange. NoCompleteQty 0, or
                // NoCompleteQty equal to 10, leaves the row unchanged.
                if (item.NoCompleteQty > 0 && item.Qty != item.NoCompleteQty)
                {
                    ///重新计算数量
                    manager.QtyChange(item);
                }

                //赋值明细自定义项 的数据
                provider.SetUserDefineDetailsDataBinder(getDetails, item, item.FromFailBillID > 0 ? 1 : 0);


                var itemAssistant = new List<Assistant>();

                // Rows whose PID has no conversion entries keep their existing assistant units. A
                // null Qty is converted as 0.
                if (assistant.TryGetValue(item.PID, out itemAssistant))
                {
                    item.CustomAssistantUnits = itemAssistant;
                    item.CustomAssistantUnit = this.ptypeAsBillApp.ConvertAssistant(item.Qty ?? 0, itemAssistant);
                }

                // The lookup succeeds only when this string exactly equals a RowKey returned by
                // the stock query. Any change to the field order or the separators means rows
                // silently get no stock figures.
                string key = $"{item.PID}-{retval.BillType}-{retval.SID}-{item.KID}-{item.ItemID}-{item.ProduceDate}-{item.ValidDate}-{item.CargoID}-{item.GoodsNumber}{item.UID}-{item.MUID}-{item.GoodsCostPrice}";

                if (stockDatas.TryGetValue(key, out var value))
                {
                    // On a match the quantities are zeroed first, so a null result leaves zeros.
                    // Rows with no match keep whatever values they already had.
                    item.VirtualstockQty = 0;
                    item.AccountQty = 0;

                    if(value != null)
                    {
                        item.VirtualstockQty = value.VirtualStockQTY;
                        item.AccountQty = value.AccountQTY;
                    }
                }




                // Every row's identifiers are overwritten here, so the returned details carry no
                // ID from the cached entity.
                item.BillNumberID = -1;
                item.ID = 0;
            });
            return retval;

        }
    }
}
