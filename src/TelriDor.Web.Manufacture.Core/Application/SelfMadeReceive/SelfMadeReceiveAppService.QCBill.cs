/*
 * Builds a self-made receive bill draft from a QC bill and returns it for display. LoadQCBill
 * loads the base data through the domain service, binds user-defined header and row values, groups
 * product rows under relative row IDs, and scales product and material quantities by the
 * sub-product totals of each group. Product rows must be processed before material rows, because
 * materials find their relative row ID by matching the source fields left on the products. The
 * returned model carries BillNumberID -1 and the self-made receive bill type.
 */
using TelriDor.Web.BillPublicService.ProductType;
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Languages;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeReceive;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    /// <summary>
    /// 自制品入库操作类
    /// </summary>
    public partial class SelfMadeReceiveAppService : BillBaseAppProvider, ISelfMadeReceiveAppService
    {
        #region 基础方法

        /// <summary>
        /// maxRelativeId is the first relative row ID handed out. Each new source key takes the
        /// next value.
        /// </summary>
        public SelfMadeReceiveBillIndex_LoadBillDto LoadQCBill(string billnumberID, string ProductDetailID, int maxRelativeId = 0)
        {
            using (var _db = dbFactory.Create())
            {
                try
                {
                    // The context wraps the connection, which is disposed when the using block
                    // ends.
                    var ctx = new DomainEntityContext(_db);
                    //加载基本数据
                    SelfMadeReceiveBillIndex_LoadBillDto model = domainService.LoadQCBill(ctx, billnumberID, ProductDetailID);
                    //不合格品
                    if (!model.products.Any())
                    {
                        // A QC bill that yields no product rows cannot produce a receive bill, so
                        // loading stops here with a localized message.
                        throw new Exception(App_Lang.Applocation_Bill_Generate_QCToReceive_NotNeed);
                    }
                    // This header query and the provider created below are also reused for the
                    // product and material rows.
                    var UserDefineproductModel = new QueryBillSelectorIndexDto();
                    UserDefineproductModel.BillNumberId = model.BillNumberID;
                    UserDefineproductModel.BillType = model.BillType;
                    UserDefineproductModel.DId = model.DID;
                    UserDefineproductModel.EId = model.EID;
                    //获取自定义项目
                    QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                    if (billnumberID != "")
                    {
                        provider.UserDefineIndexDataBind(UserDefineproductModel, model);

                    }
                    var userDefineDetailsModel = new QueryBillUserDefineDetailsDto();
                    userDefineDetailsModel.BillNumberId = 0;

                    if (model.products.Count > 0)
                    {
                        userDefineDetailsModel.BillType = model.BillType;
                        // Each row is keyed by its failed-bill source ID when that ID is positive,
                        // otherwise by its normal source ID. The binding call inside the loop sets
                        // the same ID on the row so that it matches these entries.
                        userDefineDetailsModel.Ids = model.products.Select(x => x.FromFailBillID > 0 ? Convert.ToInt32(x.FromFailBillID) : Convert.ToInt32(x.FromBillID)).ToList();
                        var getDetails = provider.GetDetailsData(userDefineDetailsModel);

                        List<StockDto> stockList = null;
                        // The stock list is queried only when no product row already has a
                        // positive KID.
                        if (model.products.Where(a => a.KID > 0).ToList().Count <= 0)
                        {
                            stockList = PublicAppService.QueryStock();
                        }
                        StockDto onlyStock = null;
                        CargoStockDto onlyStockDefaultCargo = null;
                        // A default is filled in only when QueryStock returns exactly one entry.
                        // That entry's Kid and its default cargo are copied onto rows whose KID is
                        // not positive.
                        if (stockList != null && stockList.Count == 1)
                        {
                            onlyStock = stockList.FirstOrDefault();
                            onlyStockDefaultCargo = PublicAppService.GetDefaultCargo(onlyStock.Kid);
                        }
                        int currentRelativeId = maxRelativeId;
                        Dictionary<string, int> productRowIdDic = new Dictionary<string, int>();
                        model.products.ForEach(item =>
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
                            // The header KInId takes the KID of the first row that has one, and
                            // only when it is not already set.
                            if (item.KID > 0 && model.KInId <= 0)
                            {
                                model.KInId = item.KID;
                                model.KInFullName = item.KFullName;
                            }
                            // This temporary ID comes from random GUID bytes. The account-quantity
                            // lookup below reads its results by this ID, before the ID is
                            // overwritten.
                            item.ID = BitConverter.ToInt32(Guid.NewGuid().ToByteArray(), 0);
                            int currentProductRowID = 0;
                            // Rows that share a source bill number, type and ID get the same
                            // relative row ID. With maxRelativeId 5 and keys A, A, B, the rows get
                            // 5, 5 and 6.
                            var key = $"{item.FromBillNumberID}_{item.FromBillType}_{item.FromBillID}";
                            if (productRowIdDic.TryGetValue(key, out currentProductRowID))
                            {
                                item.RelativeProductRowID = currentProductRowID;
                            }
                            else
                            {
                                productRowIdDic.Add(key, currentRelativeId);
                                item.RelativeProductRowID = currentRelativeId;
                                currentRelativeId++;
                            }
                            // Source fields are cleared only after the key is built. As a result,
                            // product-type rows no longer match the material lookup further down.
                            if (item.Producttype == (int)BillChooseProductType.Product)
                            {
                                item.FromBillNumberID = 0;
                                item.FromBillType = 0;
                                item.FromBillID = 0;
                            }

                        });//productDto数据处理
                        Dictionary<int, PtypeStockDto> product_stockData = MultGoodsStocksQTYAndVirtualStockQty(model);
                        model.products.ForEach(item =>
                        {
                            if (item.Producttype == (int)BillChooseProductType.Product)
                            {
                                // A product row's quantity is the sum of its group's sub-product
                                // quantities times its own quantity, passed through ToQty.
                                // Sub-products of 2 and 3 and an own quantity of 4 give 20.
                                item.Qty = (model.products.Where(a => a.RelativeProductRowID == item.RelativeProductRowID
                            && a.Producttype == (int)BillChooseProductType.SubProduct).Sum(a => a.Qty) * item.Qty).ToQty();
                                // The type is copied from the first sub-product in the group, or
                                // is 0 when the group has none.
                                item.SelfMadeType = model.products.Where(a => a.RelativeProductRowID == item.RelativeProductRowID &&
                                    a.Producttype == (int)BillChooseProductType.SubProduct).FirstOrDefault()?.SelfMadeType ?? 0;//虚拟和成品
                            }
                            item.InOrOut = 0;//获取账面数量

                            PtypeStockDto stockInfo;
                            if (product_stockData.TryGetValue(item.ID, out stockInfo))
                            {
                                // AccountQty is left unchanged when the stock data has no entry
                                // for the temporary ID.
                                item.AccountQty = stockInfo.AccountQTY;
                            }
                            // The ID and BillNumberID are set to the source values only for the
                            // binding call, then reset to 0 and -1 so the row is saved as new. The
                            // flag passed is 1 for rows from a failed bill.
                            item.ID = (item.FromFailBillID > 0 ? item.FromFailBillID : item.FromBillID);//ID取返回json中的ID
                            item.BillNumberID = item.FromBillNumberID;
                            provider.SetUserDefineDetailsDataBinder(getDetails, item, (item.FromFailBillID > 0 ? 1 : 0));

                            item.ID = 0;
                            item.BillNumberID = -1;
                        });//详情自定义处理
                        // Rows are sorted by ShowOrder, with ties kept together by relative row
                        // ID.
                        model.products = model.products.OrderBy(a => a.ShowOrder).ThenBy(a => a.RelativeProductRowID).ToList();
                    }

                    //原料绑定      
                    if (model.details.Count > 0)
                    {
                        // User-defined values for materials are read from the material-requisition
                        // bill type, keyed by TaskBillID.
                        userDefineDetailsModel.BillType = BillType.生产领料单;
                        userDefineDetailsModel.Ids = model.details.Select(x => (int)x.TaskBillID).ToList();
                        var getDetails = provider.GetDetailsData(userDefineDetailsModel);

                        //查询包材、原料存量
                        var stocklist = PublicAppService.MultGoodsWorkShopsQTY(model.details.Select(item => new PtypeStockDto()
                        {
                            ItemID = item.ItemID,
                            GoodsNumber = item.GoodsNumber,
                            ProduceDate = item.ProduceDate,
                            ValidDate = item.ValidDate,
                            WID = item.WID,
                            SID = item.SID,
                            PID = item.PID
                        }).ToList());

                        model.details.ForEach(item =>
                        {
                            // A material with no matching product gets relative row ID 0.
                            item.RelativeProductRowID = model.products.FirstOrDefault(a => a.FromBillNumberID == item.FromBillNumberID
                            && a.FromBillType == item.FromBillType && a.FromBillID == item.FromBillID)?.RelativeProductRowID ?? 0;
                            // The rate is the group's sub-product total divided by the material's
                            // ProductQty. A total of 30 against a ProductQty of 100 gives 0.3, so
                            // Qty 50 becomes 15 and CostTotal 200 becomes 60.
                            decimal rate = model.products.Where(a => a.RelativeProductRowID == item.RelativeProductRowID &&
                          a.Producttype == (int)BillChooseProductType.SubProduct).Sum(a => a.Qty) / item.ProductQty;
                            item.Qty = (item.Qty * rate).ToQty();
                            item.MQty = (item.MQty * rate).ToQty();
                            // FloatUnitRate is recalculated from the scaled Qty and the unscaled
                            // FloatQty, and only when both values are nonzero.
                            if (item.FloatQty != 0 && item.FloatUnitRate != 0)
                            {
                                item.FloatUnitRate = (item.Qty / item.FloatQty).ToTranslateRateDecimal();
                            }
                            //Qty  MQty FloatUnitRate 
                            item.CostTotal = (item.CostTotal * rate).ToTotal();
                            // Material rows are marked with this source text and InOrOut 1.
                            // Product rows use InOrOut 0.
                            item.MaterialSource = "调单";
                            item.InOrOut = 1;

                            // As with products, the task IDs are set for user-defined binding and
                            // then cleared afterwards.
                            item.ID = (int)item.TaskBillID;
                            item.BillNumberID = item.TaskBillNumberID;

                            provider.SetUserDefineDetailsDataBinder(getDetails, item, 1);

                            item.ID = 0;
                            item.BillNumberID = -1;

                            //新增车间库存
                            if (stocklist.Count > 0) item.WorkShopQty = stocklist.FirstOrDefault(a => a.ItemID == item.ItemID && a.GoodsNumber == item.GoodsNumber
                            && a.ProduceDate == item.ProduceDate && a.ValidDate == item.ValidDate && a.WID == item.WID
                            && a.SID == item.SID && a.PID == item.PID)?.WorkShopQty ?? 0;
                        });//materialDto数据处理
                        model.details = model.details.OrderBy(a => a.ShowOrder).ThenBy(a => a.RelativeProductRowID).ToList();
                    }
                    // The header is turned into an unsaved self-made receive bill, so the result
                    // never points back at the QC bill.
                    model.BillNumberID = -1;
                    model.BillType = BillType.SELFMADE_RECEIVEBILL_VCHTYPE;
                    return model;
                }
                catch (BillHandleResultException ex)
                {
                    // Both catch blocks rethrow, so callers see the same exceptions they would
                    // have seen without them.
                    throw ex;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }


        #endregion
    }

}
