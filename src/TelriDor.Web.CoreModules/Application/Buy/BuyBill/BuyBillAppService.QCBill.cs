/*
 * Builds an unsaved draft purchase bill from a passed quality-check bill by querying the source
 * index row and its joined names, overriding supplier, warehouse, currency, rate, discount and tax
 * from the first matching purchase order, and loading detail rows through a stored procedure. Each
 * detail then gets user-defined data, a quantity recalculation where needed, assistant units and
 * stock figures. All work runs inside one database context, which is rolled back if any step
 * throws.
 */
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Languages;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using Castle.Core;
using TelriDor.Web.Models.Bill.BuyModules;
using StypeEntity = TelriDor.Repository.Entitys.Bas.StypeEntity;
 
namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill
{
    public partial class BuyBillAppService : BillBaseAppService, IBuyBillAppService
    {
        #region ---合格待检单生成采购单---
        /// <summary>
        /// 根据合格待检单生成采购单
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public BuyBill_LoadBillDto LoadQCBill(LoadBuyQCBillInputDto dto)
        {
            // One context serves all queries, the stored procedure and the stock lookup, so the
            // rollback in the catch blocks covers everything done here.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
                    // The selected detail ids are passed as one comma-separated string; for
                    // example, ids 3 and 7 become "3,7".
                    var Ids = string.Join(",",dto.Ids);
                    // Reads the source index row by bill number and the type converted from
                    // FromBillType, and fills in the employee, department, settlement unit and
                    // branch names through inner joins.
                    var outputEntity = context.Queryable<BuyBill_LoadBillDto>().AS("dbo.Bill_BuyPQIndex").InnerJoin<EmployeeEntity>((a, b) => a.EID == b.EID).InnerJoin<BtypeEntity>((a,b,c)=>a.DealBID == c.BID).InnerJoin<DtypeEntity>((a,b,c,d)=>a.DID == d.DID).InnerJoin<StypeEntity>((a,b,c,d,e)=>a.SID == e.SID)
                          .Where(a => a.BillNumberID == dto.BillNumberId && a.BillType == BillTypeExtensions.ToBillType(dto.FromBillType))
                          .Select<BuyBill_LoadBillDto>((a, b, c, d, e) => new BuyBill_LoadBillDto
                          {
                              EID = a.EID,
                              EFullName = b.FullName,
                              DID = a.DID,
                              DFullName = d.FullName,
                              DealBID = a.DealBID,
                              DealBName = c.FullName,
                              SID = a.SID,
                              SFullName = e.FullName,

                          }).Single();

                    // A null result means no matching index row, which is reported as a
                    // user-facing message.
                    if (outputEntity == null)
                        throw new MessageException("单据不存在");

                    ////获取订单主表数据
                    var orderExpression = context.Queryable<BuyOrderBillOutputEntity>().AS("dbo.Bill_OrderIndex").InnerJoin<BtypeEntity>((a, b) => a.BID == b.BID).InnerJoin<KtypeEntity>((a, b, c) => a.KID == c.KID)
                    .Where(a => dto.FromOrderBillnumberIds.Contains(a.BillNumberID))
                    .Select((a, b, c) => new
                    {
                        BID = a.BID,
                        BFullName = b.FullName,
                        KID = a.KID,
                        KFullName = c.FullName,
                        CID = a.CID,
                        Rate = a.Rate,
                        Discount = a.Discount,
                        Tax = a.Tax
                    }).First();
                    // Several order bill numbers may match, and no ordering is applied, so the
                    // header values come from whichever order row the query returns first.
                    if (orderExpression == null)
                        throw new MessageException("订单单据不存在");

                    outputEntity.BID = orderExpression.BID;
                    outputEntity.BFullName = orderExpression.BFullName;
                    outputEntity.KInID = orderExpression.KID;//仓库取订单
                    outputEntity.KInFullName = orderExpression.KFullName;
                    outputEntity.CID = orderExpression.CID;
                    outputEntity.Rate = orderExpression.Rate;
                    // A null discount or tax from the order becomes 0, so the calculator always
                    // gets a number.
                    outputEntity.Discount = orderExpression.Discount ?? 0;
                    outputEntity.Tax = orderExpression.Tax ?? 0;
                    // The returned bill is marked as a draft.
                    outputEntity.Draft = true;

                    //明细sql

                    var sqlparam = new SqlDbParameters();
                    sqlparam.Add("@BillType", dto.FromBillType);
                    sqlparam.Add("@DetailID", Ids);

                    // The procedure picks the detail rows from the bill type and the id list, and
                    // runs on the context's current transaction.
                    outputEntity.Details = context.Query<BuyBillDetail>("Gp_LoadUpBill_BuyQCBillDetails", sqlparam, transaction: context.Transaction, commandType: CommandType.StoredProcedure).ToList();
                    // An empty result stops the load with a localized message, so the loop below
                    // always has at least one row.
                    if (!outputEntity.Details.Any())
                    {
                        throw new Exception(App_Lang.Applocation_Bill_Generate_OrderToBuy_NotNeed);
                    }

                    var buyUserDefineDataProvider = new QueryBillUserDefineDataProvider();
                    var userDefineIndex = new QueryBillSelectorIndexDto
                    {
                        BillNumberId = dto.BillNumberId,
                        BillType = (BillType)dto.FromBillType,
                        DId = dto.DId,
                        EId = dto.EId,
                        DealBId = dto.DealBId
                    };

                    // User-defined header values are bound only when a real source bill number was
                    // passed.
                    if (userDefineIndex.BillNumberId > 0)
                    {
                        buyUserDefineDataProvider.UserDefineIndexDataBind(userDefineIndex, outputEntity);
                    }

                    // The calculator uses the currency settings for the order's currency, with the
                    // rate replaced by the order rate, so amounts are recalculated in that rate.
                    IBillCalculatorConfig billCalculatorConfig = getCalcuatorConfig(outputEntity.CID);
                    billCalculatorConfig.Currency.Rate = outputEntity.Rate;
                    var calculatorManager = IocManager.Resolve<IBillCalculatorManager>(new { billCalculatorConfig });
                    //查询单据自定义项明细数据
                    var userDefineDetailsIndex = new QueryBillUserDefineDetailsDto
                    {
                        BillNumberId = 0,
                        BillType = (BillType)dto.FromBillType,
                        Ids = outputEntity.Details.Select(a => a.ID).ToList()
                    };
                    // The detail query sets BillNumberId to 0 and selects by the loaded row ids,
                    // so the user-defined values are matched per row.
                    var getDetails = buyUserDefineDataProvider.GetDetailsData(userDefineDetailsIndex);

                    //获取库存和虚拟库存
                    var stockDatas = BacthMultGoodsStocksQTYAndVirtualStockQty(new List<BuyBill_LoadBillDto> { outputEntity }, context);

                    if (outputEntity.Details.Count > 0)
                    {
                        //处理是否多辅助单位的商品数量
                        var assistant = ptypeAsBillApp.GetCustomAssistantByPIDs(outputEntity.Details.Select(a => a.PID).ToList());
                        // Each loaded row is turned into a purchase bill row in place, and the
                        // same list is returned in outputEntity.
                        outputEntity.Details.ForEach(item =>
                        {
                            item.BillType = Models.BillType.BUY_VCHTYPE;
                            //未收货数量和商品数量不一样时，需要产生订单转单据的数量变更
                            if (item.NoCompleteQty > 0 && item.Qty != item.NoCompleteQty)
                            {
                                //数量变更的时候完成核算数量的计算
                                //数量变更的时候金额未改变，则会进行金额的计算
                                calculatorManager.QtyChange(item);
                            }

                            // The last argument is 1 for rows that have a FromFailBillID greater
                            // than 0, and 0 for all others.
                            buyUserDefineDataProvider.SetUserDefineDetailsDataBinder(getDetails, item, item.FromFailBillID > 0 ? 1 : 0);

                            //处理辅助数量相关
                            var assAInfo = new List<Assistant>();
                            // Only products that have custom assistant units get their unit list
                            // and converted quantity; a null Qty is converted as 0.
                            if (assistant.TryGetValue(item.PID, out assAInfo))
                            {
                                item.CustomAssistantUnits = assAInfo;
                                item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty ?? 0, assAInfo);
                            }
                            // The composite key joins product, header bill type and branch with
                            // the row's warehouse, item, dates, cargo, goods number, units and
                            // cost price, and stock is found only when this exact string is a key
                            // of stockDatas.
                            var shStockDatas = $"{item.PID}-{outputEntity.BillType}-{outputEntity.SID}-{item.KID}-{item.ItemID}-{item.ProduceDate}-{item.ValidDate}-{item.CargoID}-{item.GoodsNumber}{item.UID}-{item.MUID}-{item.GoodsCostPrice}";

                            // A found key whose value is null sets both stock figures to 0, while
                            // a missing key leaves whatever the procedure returned.
                            if (stockDatas.TryGetValue(shStockDatas, out PtypeStockDto ptypeStock))
                            {
                                item.VirtualstockQty = 0;
                                item.AccountQty = 0;
                                if (ptypeStock != null)
                                {
                                    item.VirtualstockQty = ptypeStock.VirtualStockQTY;
                                    item.AccountQty = ptypeStock.AccountQTY;
                                }
                            }
                            // The row ids are cleared so that the row keeps none of the source
                            // quality-check row's identifiers.
                            item.BillNumberID = -1;
                            item.ID = 0;
                        });
                    }

                    // The header is likewise given no bill number and the purchase bill type, so
                    // callers receive a new purchase bill, not the source document.
                    outputEntity.BillNumberID = -1;
                    outputEntity.BillType = BillType.BUY_VCHTYPE;
                    return outputEntity;
                }
                catch (BillHandleResultException ex)
                {
                    // Any failure rolls the context back before the exception goes up to the
                    // caller.
                    context.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    // Same rollback for all other exceptions.
                    context.Rollback();
                    throw ex;
                }
            }
        }
        #endregion
    }
}
