/*
 * Builds the DTO for a new subcontract receive bill, either from QC records or from a subcontract
 * task bill, and reloads a saved receive bill for full modification with flags for the downstream
 * documents that reference it. The QC path loads raw rows through the domain service on one
 * connection. It fills a default stock and cargo, groups product rows by source row and scales
 * material quantities by the received quantity. It binds user-defined fields by pointing each
 * row's ID at its source row, then resets ID to 0 and BillNumberID to -1 so every row reads as
 * unsaved.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Languages;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    /// <summary>
    /// 委外接货单
    /// </summary>
    public partial class SubcontractReceiveAppService : BillBaseAppProvider, ISubcontractReceiveAppService
    {
        /// <summary>
        /// QC调拨生成接货单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <param name="ProductDetailID"></param>
        /// <returns></returns>
        public SubcontractReceiveBillIndex_LoadBillDto LoadQCBill(string billnumberID, string ProductDetailID, int maxRelativeId = 0)
        {
            using (var db = this.dbFactory.Create())
            {
                try
                {
                    // The domain context wraps this connection, so the connection has to stay open
                    // until the domain service has returned the raw bill.
                    var context = new DomainEntityContext(db);
                    var dto = this.domainService.LoadQCBill(context, billnumberID, ProductDetailID);
                    // An empty product list means nothing in the QC records needs receiving, and
                    // throwing here guarantees that QCGenReceiveBill can read products.First().
                    if (!dto.products.Any())
                    {
                        throw new Exception(App_Lang.Applocation_Bill_Generate_QCToReceive_NotNeed);
                    }

                    var userDefinedb = new QueryBillUserDefineDataProvider();
                    // Header-level user-defined fields bind only when a bill number string was
                    // supplied; with an empty string only the row-level bindings below run.
                    if (billnumberID != "")
                    {

                        userDefinedb.UserDefineIndexDataBind(new QueryBillSelectorIndexDto()
                        {
                            BillNumberId = dto.BillNumberID,
                            BillType = dto.BillType,
                            DId = dto.DID,
                            EId = dto.EID
                        }, dto);


                    }
                    // The same query object is filled with product row IDs here and refilled with
                    // task bill row IDs for the materials further down.
                    var d = new QueryBillUserDefineDetailsDto();
                    d.BillNumberId = 0;
                    if (dto.products.Count > 0)
                    {
                        d.BillType = dto.BillType;
                        // Rows that came from a failed bill look up user-defined data by the
                        // failed-bill row and the rest by the source bill row; the same test
                        // chooses the flag passed to the product binder.
                        d.Ids = dto.products.Select(x => x.FromFailBillID > 0 ? x.FromFailBillID : x.FromBillID).ToList();

                        var productUds = userDefinedb.GetDetailsData(d);

                        //默认仓库及仓位
                        List<StockDto> stocks = null;
                        StockDto onlyStock = null;
                        CargoStockDto onlyStockDefaultCargo = null;
                        // The stock list is queried only when no product already has a stock, and
                        // only a single returned stock is used as the fallback. For example, if
                        // every product has KID 0 and one stock comes back, all products get it
                        // and its default cargo; with two stocks none are filled.
                        if (dto.products.Where(a => a.KID > 0).Count() <= 0)
                        {
                            stocks = this.PublicAppService.QueryStock();
                        }
                        if (stocks != null && stocks.Count == 1)
                        {
                            onlyStock = stocks.FirstOrDefault();
                        }
                        if (onlyStock != null)
                        {
                            onlyStockDefaultCargo = this.PublicAppService.GetDefaultCargo(onlyStock.Kid);
                        }

                        var currentRelativeId = maxRelativeId;
                        var productRowIdDic = new Dictionary<string, int>();
                        dto.products.ForEach(item =>
                        {
                            if (item.KID <= 0)
                            {
                                if (onlyStock != null)
                                {
                                    item.KID = onlyStock.Kid;
                                    item.KFullName = onlyStock.Kfullname;
                                    item.CargoId = onlyStockDefaultCargo.CargoID;
                                    item.CargoFullName = onlyStockDefaultCargo.CargoFullName;
                                }
                            }
                            // The header's inbound stock comes from the first row that has a stock
                            // after the default fill.
                            if (item.KID > 0 && dto.KInId <= 0)
                            {
                                dto.KInId = item.KID;
                                dto.KInFullName = item.KFullName;
                            }
                            // A random temporary ID is needed because the stock quantity results
                            // are keyed by item.ID and read back in the second pass, where ID is
                            // overwritten.
                            item.ID = BitConverter.ToInt32(Guid.NewGuid().ToByteArray(), 0);//临时
                            var tmpRelativeId = 0;
                            // Rows sharing source bill number, type and row ID get one
                            // RelativeProductRowID, and each new key takes the next number
                            // counting from maxRelativeId. With maxRelativeId 3, keys A, A, B give
                            // 3, 3, 4.
                            var key = item.FromBillNumberID + "_" + item.FromBillType + "_" + item.FromBillID;
                            if (productRowIdDic.TryGetValue(key, out tmpRelativeId))
                            {
                                //和之前的是一样的
                                item.RelativeProductRowID = tmpRelativeId;
                            }
                            else
                            {
                                productRowIdDic.Add(key, currentRelativeId);
                                item.RelativeProductRowID = currentRelativeId;
                                currentRelativeId++;
                            }
                            // The key is already computed, so clearing the source fields of type 0
                            // rows keeps their group number while detaching them from the source
                            // bill.
                            if (item.Producttype == 0)
                            {
                                item.FromBillNumberID = 0;
                                item.FromBillType = 0;
                                item.FromBillID = 0;

                            }

                        });
                        // Runs after the first pass, so every row already has its temporary ID and
                        // its filled stock.
                        var product_stockData = MultGoodsStocksQTYAndVirtualStockQty(dto);
                        dto.products.ForEach(item =>
                        {
                            if (item.Producttype == 0)
                            {
                                // A type 0 row's quantity becomes its per-unit quantity times the
                                // total of the type 1 rows in its group. Only type 1 rows are
                                // summed, so update order does not matter. Type 1 rows of 3 and 2
                                // with a type 0 quantity of 4 give 20.
                                item.Qty = (dto.products.Where(a => a.RelativeProductRowID == item.RelativeProductRowID && a.Producttype == 1).Sum(a => a.Qty) * item.Qty).ToQty();   //取得生成任务单物料对应数量
                            }   
                            item.InOrOut = 0;
                            var tmp = new PtypeStockDto();
                            if (product_stockData.TryGetValue(item.ID, out tmp))
                            {
                                item.AccountQty = tmp.AccountQTY;
                            }
                            // ID and BillNumberID point at the source row only while user-defined
                            // values are bound, then they are reset. Type 0 rows bind with zero
                            // IDs because their source fields were cleared.
                            if (item.FromFailBillID > 0)
                            {
                                item.ID = item.FromFailBillID;
                            }
                            else
                            {
                                item.ID = item.FromBillID;
                            }
                            item.BillNumberID = item.FromBillNumberID;
                            userDefinedb.SetUserDefineDetailsDataBinder<SubcontractReceiveBill_Product_LoadBillDto>(productUds, item, item.FromFailBillID > 0 ? 1 : 0);
                            item.ID = 0;
                            item.BillNumberID = -1;
                        });

                        // Group numbering and the header stock follow the original list order, so
                        // sorting waits until all per-row work is done.
                        dto.products = dto.products.OrderBy(a => a.ShowOrder).ThenBy(a => a.RelativeProductRowID).ToList();
                    }

                    if (dto.details.Count > 0)
                    {
                        d.BillType = BillType.SUBCONTRACT_TASKBILL_VCHTYPE;
                        d.Ids = dto.details.Select(x => (int)x.TaskBillID).ToList();

                        var materialUds = userDefinedb.GetDetailsData(d);

                        var SubcontractPtype_dic = MultGoodsSubcontractQty(dto, true);
                        for (var i = 0; i < dto.details.Count; i++)
                        {
                            var item = dto.details[i];
                            // Each material joins the group of the product with the same source
                            // bill number, type and row. Type 0 products had those fields cleared,
                            // so they match only a material whose own fields are zero, and no
                            // match gives group 0.
                            item.RelativeProductRowID = dto.products.FirstOrDefault(a => a.FromBillNumberID == item.FromBillNumberID && a.FromBillType == item.FromBillType && a.FromBillID == item.FromBillID)?.RelativeProductRowID ?? 0;
                            // The coefficient is the received product quantity over the product
                            // quantity the material was planned for. Receiving 5 of 10 gives 0.5,
                            // so a material quantity of 20 becomes 10.
                            var coefficientOfMaterial = dto.products.Where(a => a.RelativeProductRowID == item.RelativeProductRowID && a.Producttype == 1).Sum(a => a.Qty) / item.ProductQty;
                            item.Qty = (item.Qty * coefficientOfMaterial).ToQty();
                            item.MQty = (item.MQty * coefficientOfMaterial).ToQty();
                            // The float unit rate is recomputed from the scaled quantity only when
                            // both the float quantity and an existing rate are nonzero.
                            if (item.FloatQty != 0 && item.FloatUnitRate != 0)
                            {
                                item.FloatUnitRate = (item.Qty / item.FloatQty).ToTranslateRateDecimal();
                            }
                            item.CostTotal = (item.CostTotal * coefficientOfMaterial).ToTotal();
                            item.MaterialSource = "调单";
                            var tmp = new PtypeStockDto();
                            // Subcontract data is keyed by list index i, so details must keep
                            // their order until this loop ends. When an entry exists, its cost
                            // price replaces the scaled cost total.
                            if (SubcontractPtype_dic.TryGetValue(i, out tmp))
                            {
                                item.SubcontractQty = tmp.SubcontractQty.Value;
                                item.CostPrice = tmp.CostPrice ?? 0;
                                item.CostTotal = ((tmp.CostPrice ?? 0) * item.Qty).ToTotal();

                            }
                            item.DealBid = dto.DealBid;
                            item.InOrOut = 1;
                            item.ID = (int)item.TaskBillID;
                            item.BillNumberID = item.TaskBillNumberID;
                            // Materials always bind with flag 1, while a product's flag depends on
                            // whether it came from a failed bill.
                            userDefinedb.SetUserDefineDetailsDataBinder<SubcontractReceiveBill_Material_LoadBillDto>(materialUds, item, 1);
                            item.ID = 0;
                            item.BillNumberID = -1;
                        }
                        dto.details = dto.details.OrderBy(a => a.ShowOrder).ThenBy(a => a.RelativeProductRowID).ToList();
                    }
                    // -1 marks the header as unsaved, matching the BillNumberID left on every row.
                    dto.BillNumberID = -1;
                    dto.BillType = BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
                    return dto;
                }
                catch (BillHandleResultException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }
        /// <summary>
        /// Calls LoadQCBill with maxRelativeId 0 and marks the result as generated. It builds the
        /// comment from the QC bill name, the first sorted product's source code and name, the
        /// receive bill name and the maker.
        /// </summary>
        public SubcontractReceiveBillIndex_LoadBillDto QCGenReceiveBill(string billnumberID, string ProductDetailID)
        {
            var result = LoadQCBill(billnumberID, ProductDetailID);
            result.ImportType = (int)ImportTypeEnum.GenerateBill;
            InitLoadBillDto(result, true);
            result.Comment = string.Format(App_Lang.Applocation_Bill_Generate_Comment, BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_QCBILL_VCHTYPE),
                result.products.First().FromBillCode,
                result.products.First().FullName, BillTypeOfTable.GetBillName(result.BillType), result.MakerName);

            return result;
        }

        public SubcontractReceiveBillIndex_AllModifyLoadBillDto LoadAllModifyBill(long billnumberid, BillType billType)
        {
            // The loaded bill is mapped into the full-modify DTO, and the reference flags below
            // are only ever set to true.
            var result = _mapper.Map<SubcontractReceiveBillIndex_AllModifyLoadBillDto>(this.LoadBill(new LoadBillInputDto() { BillNumberID = billnumberid, BillType = billType }));
            if (result != null)
            {
                //1. 检测是否有被任务单、调拨单的发货单跟踪引用
                using (var db = this.dbFactory.Create())
                {
                    try
                    {
                        // A product row linked to a subcontract task bill already counts as
                        // referenced, even if the query below finds nothing.
                        if (result.products.Any(a => a.TaskBillNumberID > 0 && a.TaskBillType == (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE && a.TaskBillID > 0))
                        {
                            result.IsModifyBillRefer = true;
                        }
                        var productBillIDs = result.products.Select(a => a.ID);
                        // Each branch returns at most one row with its own power of two, so the
                        // sum is a bit set of the kinds of document that reference this bill. An
                        // invoice header plus a back bill product reference give 1 + 8 = 9. The
                        // last branch narrows to this bill's product rows through a comma-joined
                        // ID list.
                        var sql = @"select top 1 1 from Bill_InvoiceBill where FromBillNumberID=@ReceiveBillNumberID and FromBillType=@ReceiveBillType
                                    Union all 
                                    select top 1 2 from Bill_Invoice_PType where FromBillNumberID=@ReceiveBillNumberID and FromBillType=@ReceiveBillType
                                    Union all 
                                    select top 1 4 from Bill_CompleteTotal where GoodsBillNumberID=@ReceiveBillNumberID and BillType=@ReceiveBillType
                                    Union all 
                                    select top 1 8 from Bill_SubcontractBackBill_Product where ReceiveBillNumberID=@ReceiveBillNumberID and ReceiveBillType=@ReceiveBillType  and ReceiveBillID in (select a from dbo.f_split(@ReceiveBillIDs,','))";
                        var result2 = db.Query<int>(sql, new { ReceiveBillNumberID = billnumberid, ReceiveBillType = billType, ReceiveBillIDs = string.Join(",", productBillIDs) });
                        if (result2 != null && result2.Any())
                        {
                            result.IsModifyBillRefer = true;
                            // The summed bits are read as BillReferOption. A back-bill reference
                            // sets the stock and deal flags, and an invoice, invoice-product or
                            // completion reference sets IsModifyBid.
                            var billReferFlag = (BillReferOption)result2.Sum();
                            if (billReferFlag.HasFlag(BillReferOption.BackBillRefer))
                            {
                                result.IsModifyTrashinStock = true;
                                result.IsModifyDealBid = true;
                            }
                            if ((billReferFlag & (BillReferOption.InvoiceRefer | BillReferOption.InvoicePtypeRefer | BillReferOption.CompleteRefer)) != 0)
                            {
                                result.IsModifyBid = true;
                            }
                            // Returns the same object that the final return would give.
                            return result;
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
            }
            return result;
        }



        /// <summary>
        /// 任务单生成接货单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        public SubcontractReceiveBillIndex_LoadBillDto GenSubcontractReceiveBill(long billnumberID)
        {
            SubcontractReceiveBillIndex_LoadBillDto result = null;

            // The new-bill template supplies the date used for the code and is passed to the
            // task-bill loader.
            var bfit = this.PublicAppService.NewBill(BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE);
            result = LoadSubcontractTaskBill(billnumberID, bfit);
            // The bill code is generated from a copy of the loaded DTO retyped as a receive bill
            // with the template's date and the deal name, then stored on result.
            var dep = result.MapTo<SubcontractReceiveBillIndex_LoadBillDto, BillCodeDto>();
            dep.BillType = BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
            dep.BillDate = bfit.BillDate;
            dep.DealBFullName = result.DealBname;
            result.BillCode = this.PublicAppService.GetBillCode(dep);

            return result;
        }
    }
}
