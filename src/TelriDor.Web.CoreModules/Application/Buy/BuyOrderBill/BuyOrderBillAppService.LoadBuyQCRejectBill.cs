/*
 * Builds a new purchase order bill pre-filled from a QC reject bill. It reads the reject bill's
 * detail rows whose IsBillRefer is false, joined to their QC bill lines, and takes the order
 * header of the first row's order. Details come from a stored procedure, and their prices are
 * recalculated; the warehouse and cargo owner may be overridden. The method then binds
 * user-defined fields, stock quantities and assistant units. Last, it clears each detail's
 * identity so the result reads as an unsaved bill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using JalviTec.ORM;
using AutoMapper;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.BuyModules;
using TelriDor.Repository.Entitys;
using TelriDor.Repository.Entitys.Bas;
using Galbenia.Dependency;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{
    public partial class BuyOrderBillAppService : BillBaseAppProvider, IBuyOrderBillAppService
    {
        /// <summary>
        /// Returns an empty BuyOrderBillOutput when no source rows or no order header are found, so
        /// callers cannot tell those two cases apart.
        /// </summary>
        private BuyOrderBillOutput LoadBuyQCRejectBill(long billNumberId, BillType billType)
        {
            // The context is created for this call and disposed when it ends; the stored procedure
            // call below runs under its transaction.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    BuyOrderBillOutput outputEntity = new BuyOrderBillOutput(); //返回的实体
                    CargoStockDto defaultCargo = null;
                    //先判断买入收货通知单是否已经转过单 如果有转过 则不允许再转单
                    var fromsData = db.Queryable<BuyOrderBillOutputEntity>().AS("dbo.Bill_BuyPQIndex")
                        .InnerJoin<Bill_BuyQCRejectBill>((a, b) => a.BillNumberID == b.BillNumberID && (int)a.BillType == (int)b.BillType)
                        .InnerJoin<Bill_BuyQCBill>((a, b, c) => c.BillNumberId == b.FromBillNumberID && c.BillType == b.FromBillType && c.ID == b.FromBillID)
                        .Where((a, b, c) => a.BillNumberID == billNumberId && (int)a.BillType == (int)billType && b.IsBillRefer == false)
                        .OrderBy((a, b, c) => b.ShowOrder)    //个性化配置排序
                        .Select((a, b, c) => new
                        {
                            DetailID = b.Id,
                            OrderBillNumberID = c.OrderBillNumberID,
                            OrderBillType = c.OrderBillType,
                            OrderBillID = c.OrderBillID
                        }).ToList();

                    // No matching reject detail rows means there is nothing to convert, so an
                    // empty output is returned.
                    if (fromsData == null || fromsData.Count <= 0)
                    {
                        return new BuyOrderBillOutput();
                    }

                    //取订单单据的信息
                    var fromOrderBillnumberIds = fromsData.FirstOrDefault().OrderBillNumberID;

                    // The header is looked up by BillNumberID alone in the order index, without a
                    // bill type filter, and SID is fixed at 2. Discount and Tax are read with
                    // .Value, so the order row is expected to carry both.
                    outputEntity = db.Queryable<BuyOrderBillOutputEntity>().AS("dbo.Bill_OrderIndex")
                        .InnerJoin<BtypeEntity>((a, b) => a.BID == b.BID)
                        .InnerJoin<KtypeEntity>((a, b, c) => a.KID == c.KID)
                        .InnerJoin<BtypeEntity>((a, b, c, d) => a.DealBID == d.BID)
                        .InnerJoin<EmployeeEntity>((a, b, c, d, e) => a.EID == e.EID)
                        .InnerJoin<DtypeEntity>((a, b, c, d, e, f) => a.DID == f.DID).Where(a => fromOrderBillnumberIds == a.BillNumberID)
                    .Select((a, b, c, d, e, f) => new BuyOrderBillOutput
                    {
                        BillNumberID = a.BillNumberID,
                        BillType = a.BillType,
                        BID = a.BID,
                        BFullName = b.FullName,
                        DealBID = a.DealBID,
                        DealBName = d.FullName,
                        KID = a.KID,
                        KFullName = c.FullName,
                        EID = a.EID,
                        EFullName = e.FullName,
                        DID = a.DID,
                        DFullName = f.FullName,
                        CID = a.CID,
                        Rate = a.Rate,
                        SID = 2,
                        Discount = a.Discount.Value,
                        Tax = a.Tax.Value,
                        ReachDate = a.ReachDate,
                        Explain = a.Explain

                    }).First();

                    // A missing header ends the load early with an empty output, before any detail
                    // work.
                    if (outputEntity == null)
                    {
                        return new BuyOrderBillOutput();
                    }
                    //取订单单据明细的信息
                    var fromOrderDetailBillIds = string.Join(",", fromsData.Select(s => s.DetailID));

                    // The detail ids are joined into one comma-separated string, for example rows
                    // 15, 16 and 20 give "15,16,20". That string is passed as the single @DetailID
                    // parameter.
                    SqlDbParameters getFromOrderBillDetails = new SqlDbParameters();
                    getFromOrderBillDetails.Add("@DetailID", fromOrderDetailBillIds);
                    var fromOrderDetaillOutput = db.Query<BuyOrderInputDetail>("Gp_LoadUpBill_BuyQCRejectBillDetails", getFromOrderBillDetails, db.Transaction, commandType: CommandType.StoredProcedure).ToList();

                    //取默认的计算精度
                    var calcuatorConfig = this.getCalcuatorConfig(outputEntity.CID);
                    // The currency rate is overwritten with the order's own rate before the
                    // calculator is resolved, so every price recalculation below uses the header
                    // rate.
                    calcuatorConfig.Currency.Rate = outputEntity.Rate;
                    IBillCalculatorManager manager = IocManager.Resolve<IBillCalculatorManager>(new { config = calcuatorConfig });

                    //是否启用多仓多货主
                    if (MulStockSetting.Setting.GetValue<int>(((int)BillType.BUYORDER_VCHTYPE).ToString()) != 1)
                    {
                        //查询转入仓库的默认货主
                        defaultCargo = appService.GetDefaultCargo(outputEntity.KID);
                    }
                    // Each line is recalculated in place. The PtypeTaxPreBuyPrice setting picks
                    // the tax-inclusive path instead of the plain price path.
                    fromOrderDetaillOutput.ToList().ForEach(item =>
                    {
                        // 开启含税、非税成本单价计算
                        if (UserConfigSetting.PtypeTaxPreBuyPrice)
                            manager.AllNMTaxPriceChange(item);
                        else manager.AllNMPriceChange(item);

                        //如果没有开启多仓多货主
                        if (MulStockSetting.Setting.GetValue<int>(((int)BillType.BUYORDER_VCHTYPE).ToString()) != 1)
                        {
                            // When the multi-warehouse setting is not 1, every line takes the
                            // header warehouse.
                            item.KID = outputEntity.KID;
                            item.KFullName = outputEntity.KFullName;
                            // item.KID now holds the header warehouse, so this compares it with
                            // the line's cargo warehouse. With header KID 3 and CargoKID 5, the
                            // default owner replaces the line's owner; with CargoKID 3, the owner
                            // is kept.
                            if (item.KID != item.CargoKID && defaultCargo != null)
                            {
                                item.CargoID = defaultCargo.CargoID;
                                item.CargofullName = defaultCargo.CargoFullName;
                            }
                        }

                    });
                    //对象转换
                    var configuration = new MapperConfiguration(configExpression =>
                    {
                        // Members are mapped by matching names, and the configuration is rebuilt
                        // on every call.
                        configExpression.CreateMap<BuyOrderInputDetail, BuyOrderBillOutputDetail>();
                    });
                    outputEntity.Details = configuration.CreateMapper().Map<List<BuyOrderBillOutputDetail>>(fromOrderDetaillOutput);


                    //绑定头自定义信息
                    var userDefineEntity = new QueryBillUserDefineDataProvider();

                    // These header values select the user-defined index data to bind onto
                    // outputEntity.
                    QueryBillSelectorIndexDto selectorIndexDto = new QueryBillSelectorIndexDto();
                    selectorIndexDto.BillNumberId = outputEntity.BillNumberID;
                    selectorIndexDto.BillType = outputEntity.BillType;
                    selectorIndexDto.DId = outputEntity.DID;
                    selectorIndexDto.EId = outputEntity.EID;
                    selectorIndexDto.DealBId = outputEntity.DealBID;
                    // Header user-defined fields are bound only for a positive bill number.
                    if (selectorIndexDto.BillNumberId > 0)
                    {
                        userDefineEntity.UserDefineIndexDataBind(selectorIndexDto, outputEntity);
                    }

                    var detailSelectorIndexDto = new QueryBillUserDefineDetailsDto();
                    // The detail lookup uses bill number 0 and relies on the collected detail Ids
                    // plus the bill type.
                    detailSelectorIndexDto.BillNumberId = 0;
                    detailSelectorIndexDto.BillType = outputEntity.BillType;

                    // ids gets every detail ID, while pIds keeps each product ID once, for the
                    // unit lookup.
                    var ids = new List<int>();
                    var pIds = new List<int>();
                    if (outputEntity.Details.Count > 0)
                    {
                        foreach (var item in outputEntity.Details)
                        {
                            ids.Add(item.ID);
                            if (!pIds.Contains(item.PID))
                            {
                                pIds.Add(item.PID);
                            }

                        }
                    }

                    // With no details, Ids is left unset rather than set to an empty list.
                    if (ids.Count > 0)
                    {
                        detailSelectorIndexDto.Ids = ids;
                    }

                    var getDetails = userDefineEntity.GetDetailsData(detailSelectorIndexDto);
                    // Stock and virtual stock quantities for this one bill come back as a
                    // dictionary keyed by a composite string.
                    var stockDatas = BacthMultGoodsStocksQTYAndVirtualStockQty(new List<BuyOrderBillOutput>() { (outputEntity) }, db);

                    var ptypeUnit =
                        appService.GetPtypeUnitInfoList(pIds, BillType.BUYORDER_VCHTYPE);
                    if (outputEntity.Details.Count > 0)
                    {
                        outputEntity.Details.ToList().ForEach(item =>
                        {
                            // User-defined detail data is matched to each line by its Id, which is
                            // why line IDs are cleared only at the end of this loop.
                            userDefineEntity.SetUserDefineDetailsDataBinder(getDetails, item, 0,
                                (a, b) => a.Where(o => o.Id == b.ID).FirstOrDefault());

                            // A lookup succeeds only when this string equals a key in stockDatas,
                            // so the field order and separators matter. GoodsNumber and UID are
                            // joined with no dash between them.
                            var tempDictKey =
                                $"{item.PID}-{outputEntity.BillType}-{outputEntity.SID}-{item.KID}-{item.ItemID}-{item.ProduceDate}-{item.ValidDate}-{item.CargoID}-{item.GoodsNumber}{item.UID}-{item.MUID}-{item.GoodsCostPrice}";
                            //获取实时库存、虚库库存
                            PtypeStockDto matchDto;
                            // On a hit, both quantities are first reset to 0 so that a null entry
                            // yields zeros. On a miss, the mapped values are left unchanged.
                            if (stockDatas.TryGetValue(tempDictKey, out matchDto))
                            {
                                item.VirtualstockQty = 0;
                                item.AccountQty = 0;
                                if (matchDto != null)
                                {
                                    item.VirtualstockQty = matchDto.VirtualStockQTY;
                                    item.AccountQty = matchDto.AccountQTY;
                                }
                            }

                            // The first unit record for the product supplies the custom assistant
                            // units. The line's Qty is then converted into its assistant unit
                            // form.
                            if (ptypeUnit.Any(a => a.PID == item.PID))
                            {
                                item.CustomAssistantUnits = ptypeUnit.Where(a => a.PID == item.PID)
                                    .FirstOrDefault().CustomAssistantUnits;
                                item.CustomAssistantUnit =
                                    ptypeAsBillApp.ConvertAssistant((decimal)item.Qty, item.CustomAssistantUnits);
                            }

                            //解除明细关系
                            item.BillNumberID = -1;
                            // Setting BillNumberID to -1 and ID to 0 detaches each line from its
                            // source, so the output behaves as new, unsaved detail lines.
                            item.ID = 0;
                        });
                    }



                    // Details reach the caller already recalculated, mapped and enriched.
                    return outputEntity;
                }
                catch (BillHandleResultException owsa)
                {
                    // Bill handling errors roll back the context before they are thrown again.
                    db.Rollback();
                    throw owsa;
                }
                catch (Exception ee)
                {
                    db.Rollback();
                    // Any other error also rolls back before it propagates, the same as the bill
                    // handling path.
                    throw ee;
                }
            }
        }
    }
}
