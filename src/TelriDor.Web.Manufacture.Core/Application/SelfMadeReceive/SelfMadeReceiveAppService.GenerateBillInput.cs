/*
 * Turns loaded production rows into draft self-made receive bills, one or more for each group key
 * of loadDtoLookup. GenSelfMadeReceiveBillInput splits each group's Producttype 1 rows into chunks
 * of at most the grid count and attaches each row's Producttype 0 rows. It fills the header,
 * copies materials from materialLookup, rescales quantities and costs, and adds custom-field
 * details read from the source task and material bills. CalcMainProductRates then splits each
 * group's material cost over its product rows. Each finished bill is appended to the caller's
 * list, which is the method's only output.
 */
using TelriDor.Web.BillPublicService.ProductType;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Extensions;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    public partial class SelfMadeReceiveAppService : BillBaseAppProvider, ISelfMadeReceiveAppService
    {
        /// <summary>
        /// Header values that come from a source row (source bill, custom index, and employee and
        /// department for GenType 0) are read from the group's first Producttype 1 row, even for
        /// bills holding a later chunk. A group with no such rows gives zero bills, so first is
        /// never read while null.
        /// </summary>
        private void GenSelfMadeReceiveBillInput(GenSelfMadeReceiveBillInput input, ILookup<string, GenSelfMadeReceiveBill_Product_Output> loadDtoLookup, ILookup<long, GenSelfMadeReceiveBill_Material_Output> materialLookup, List<SelfMadeReceiveBillIndex_SaveDto> selfMadeReceiveBillInputList)
        {
            int gridCount = input.GridCount;
            // A grid count of 0 falls back to the configured maximum number of rows per bill.
            if (gridCount == 0)
            {
                gridCount = TelriDor.Web.Config.UserConfigSetting.BillMaxCount;
            }

            var genScopes = GetGroupKey(input.GenScope);
            // Fetched once and reused for every bill; when it returns null, the bills keep their
            // default OtherInOutType.
            var otherInOutType = (IHashObject)PublicAppService.GetBillOtherInOutType(BillType.SELFMADE_RECEIVEBILL_VCHTYPE);
            foreach (IGrouping<string, GenSelfMadeReceiveBill_Product_Output> group in loadDtoLookup)
            {
                string groupKey = group.Key;
                var productList = loadDtoLookup[groupKey];
                var products = productList.Where((a) => a.Producttype == 1);
                // By-products are keyed by source bill number, source row and the PID of their
                // main product. The by-product lookup below rebuilds the same key from a main product's PID, so the
                // two formats must stay in step.
                var subProductLookup = productList.Where((a) => a.Producttype == 0).ToLookup((a) => $"{a.FromBillNumberID}_{a.FromBillID}_{a.MainProductPID}");

                var first = products.FirstOrDefault();
                // Number of bills for this group: 25 main rows with a grid count of 10 give
                // Math.Ceiling(2.5) = 3 bills, holding 10, 10 and 5 rows.
                var billCount = Math.Ceiling(products.Count() / (decimal)(gridCount));
                for (int i = 0; i < billCount; i++)
                {
                    var selfMadeReceiveBillSaveInput = new SelfMadeReceiveBillIndex_SaveDto();

                    #region 引用单据自定义字段
                    // The same provider instance serves the index binding here and both detail
                    // queries further down.
                    var queryBillUserDefineDataProvider = new QueryBillUserDefineDataProvider();
                    var queryBillUserDefineIndexInput = new QueryBillSelectorIndexDto()
                    {
                        BillNumberId = first.FromBillNumberID,
                        BillType = (TelriDor.Web.Models.BillType)first.FromBillType,
                        DId = first.DID,
                        EId = first.EID
                    };
                    var productUserDefineIndex = new UserDefineBillIndexDto();
                    // Custom index fields are copied from the source bill only when its number is
                    // positive; otherwise UserDefineIndex is left unset.
                    if (queryBillUserDefineIndexInput.BillNumberId > 0)
                    {
                        queryBillUserDefineDataProvider.UserDefineIndexDataBind(queryBillUserDefineIndexInput, productUserDefineIndex);
                        selfMadeReceiveBillSaveInput.UserDefineIndex = productUserDefineIndex;
                    }
                    List<SelfMadeReceiveBill_Product_SaveDto> products_SaveInput = new List<SelfMadeReceiveBill_Product_SaveDto>();
                    List<SelfMadeReceiveBill_Material_SaveDto> materials_SaveInput = new List<SelfMadeReceiveBill_Material_SaveDto>();
                    #endregion
                    // GenType 0 always takes employee and department from the source row. Other
                    // types take the caller's values unless the generation scope includes that
                    // field ("eid" or "did") or the caller gave no positive id.
                    if (input.GenType == 0)
                    {
                        selfMadeReceiveBillSaveInput.EID = first.EID;
                        selfMadeReceiveBillSaveInput.EFullName = first.EFullName;

                        selfMadeReceiveBillSaveInput.DID = first.DID;
                        selfMadeReceiveBillSaveInput.DFullName = first.DFullName;
                    }
                    else
                    {
                        selfMadeReceiveBillSaveInput.EID = genScopes.Contains("eid") || input.EID <= 0 ? first.EID : input.EID;
                        selfMadeReceiveBillSaveInput.EFullName = genScopes.Contains("eid") || input.EID <= 0 ? first.EFullName : input.EFullName;
                        selfMadeReceiveBillSaveInput.DID = genScopes.Contains("did") || input.DID <= 0 ? first.DID : input.DID;
                        selfMadeReceiveBillSaveInput.DFullName = genScopes.Contains("did") || input.DID <= 0 ? first.DFullName : input.DFullName;
                    }
                    selfMadeReceiveBillSaveInput.KInId = input.KID;
                    selfMadeReceiveBillSaveInput.KInFullName = input.KFullName;
                    selfMadeReceiveBillSaveInput.SID = 2;
                    selfMadeReceiveBillSaveInput.BillType = BillType.SELFMADE_RECEIVEBILL_VCHTYPE;
                    selfMadeReceiveBillSaveInput.BillNumberID = -1;
                    selfMadeReceiveBillSaveInput.ImportType = -888;
                    selfMadeReceiveBillSaveInput.BillDate = DateTime.Now.FormatCN();

                    selfMadeReceiveBillSaveInput.SID = TelriDor.Web.Config.UserInfoSetting.SID;
                    selfMadeReceiveBillSaveInput.SFullName = TelriDor.Web.Config.UserInfoSetting.SFullName;
                    selfMadeReceiveBillSaveInput.Maker = SessionManager.EID;
                    selfMadeReceiveBillSaveInput.MakerName = SessionManager.UserName;
                    selfMadeReceiveBillSaveInput.Draft = true;
                    selfMadeReceiveBillSaveInput.FromBillNumberID = first.FromBillNumberID;
                    selfMadeReceiveBillSaveInput.FromBillType = first.FromBillType;
                    selfMadeReceiveBillSaveInput.Comment = "";
                    CargoStockDto selfMadeCargoStockDto = null;

                    if (otherInOutType != null)
                    {
                        selfMadeReceiveBillSaveInput.OtherInOutType = otherInOutType.GetValue<int>("id");
                    }

                    // The warehouse's default cargo is looked up once per bill and copied onto
                    // every product row below.
                    if (selfMadeReceiveBillSaveInput.KInId > 0)
                    {
                        selfMadeCargoStockDto = PublicAppService.GetDefaultCargo(selfMadeReceiveBillSaveInput.KInId);
                    }
                    int productRowIndex = 0;
                    int detailRowIndex = 0;
                    // Bill i takes rows i*gridCount up to i*gridCount+gridCount-1; with a grid
                    // count of 10, bill 1 takes rows 10 to 19.
                    var productsOfCurBills = products.Skip(i * gridCount).Take(gridCount);
                    // Each Union is deferred, so nothing runs until the next loop enumerates
                    // productsOfCurBills. That loop yields this chunk's rows followed by the
                    // attached Producttype 0 rows, with duplicates removed by the element type's
                    // equality. This foreach still walks the plain slice, because it captured it
                    // before the reassignment.
                    foreach (var item in productsOfCurBills)
                    {
                        var subProucts = subProductLookup[$"{item.FromBillNumberID}_{item.FromBillID}_{item.PID}"];
                        if (subProucts != null && subProucts.Count() > 0)
                        {
                            productsOfCurBills = productsOfCurBills.Union(subProucts);
                        }
                    }
                    ILookup<int, BillUserDefineEntity> productUserDefineDic = null;
                    ILookup<int, BillUserDefineEntity> materialUserDefineDic = null;
                    var productUserDefineDetail = new List<UserDefineBillDetailDto>();

                    var productKeyValuePairs = new Dictionary<string, int>();
                    var productWIPIds = new Dictionary<long, bool>();
                    int rowIndexOfExists;
                    int nextRelativeRowID = 0;

                    foreach (var productDetail in productsOfCurBills)
                    {
                        // Each row becomes a fresh save DTO with no id and this bill's type. It
                        // gets the bill's warehouse and default cargo only when a warehouse was
                        // chosen.
                        var selfMadeProduct_SaveInput = _mapper.Map<SelfMadeReceiveBill_Product_SaveDto>(productDetail);
                        selfMadeProduct_SaveInput.BillNumberID = 0;
                        selfMadeProduct_SaveInput.BillType = (Int32)BillType.SELFMADE_RECEIVEBILL_VCHTYPE;
                        selfMadeProduct_SaveInput.ID = 0;
                        if (selfMadeReceiveBillSaveInput.KInId > 0)
                        {
                            selfMadeProduct_SaveInput.KID = selfMadeReceiveBillSaveInput.KInId;
                            selfMadeProduct_SaveInput.KFullName = selfMadeReceiveBillSaveInput.KInFullName;
                            if (selfMadeCargoStockDto != null)
                            {
                                selfMadeProduct_SaveInput.CargoID = selfMadeCargoStockDto.CargoID;
                                selfMadeProduct_SaveInput.CargoFullName = selfMadeCargoStockDto.CargoFullName;
                            }
                        }
                        selfMadeProduct_SaveInput.__RowIndex = productRowIndex;
                        // RelativeProductRowID groups rows by source bill number, bill type and
                        // source row. Ids start at 0 and grow in order of first appearance, and a
                        // later row with the same key reuses the earlier id; this is how an
                        // attached row joins its main row's group. Material grouping, quantity
                        // scaling and CalcMainProductRates all match rows on this id.
                        var key = $"{selfMadeProduct_SaveInput.FromBillNumberID}_{selfMadeProduct_SaveInput.FromBillType}_{selfMadeProduct_SaveInput.FromBillID}";
                        if (productKeyValuePairs.TryGetValue(key, out rowIndexOfExists))
                        {
                            selfMadeProduct_SaveInput.RelativeProductRowID = rowIndexOfExists;
                        }
                        else
                        {
                            productKeyValuePairs.Add(key, nextRelativeRowID);
                            selfMadeProduct_SaveInput.RelativeProductRowID = nextRelativeRowID;
                            nextRelativeRowID = nextRelativeRowID + 1;
                        }
                        selfMadeProduct_SaveInput.ID = 0;
                        selfMadeProduct_SaveInput.BillNumberID = -1;
                        products_SaveInput.Add(selfMadeProduct_SaveInput);
                        // Materials are keyed by FromBillID and copied only the first time that id
                        // appears in this bill, so rows sharing a source row do not duplicate
                        // them.
                        if (!productWIPIds.Keys.Contains(selfMadeProduct_SaveInput.FromBillID))
                        {
                            var materials = materialLookup[selfMadeProduct_SaveInput.FromBillID];
                            foreach (var materialItem in materials)
                            {
                                var _material_SaveInput = _mapper.Map<SelfMadeReceiveBill_Material_SaveDto>(materialItem);
                                _material_SaveInput.__RowIndex = detailRowIndex;
                                // The material joins the group of the first product row with the
                                // same source bill number, type and row; with no match it falls
                                // into group 0.
                                _material_SaveInput.RelativeProductRowID = products_SaveInput.FirstOrDefault((a) =>
                                {
                                    return a.FromBillNumberID == materialItem.FromBillNumberID && a.FromBillType == materialItem.FromBillType &&
                                    a.FromBillID == materialItem.FromBillID;

                                })?.RelativeProductRowID ?? 0;
                                materials_SaveInput.Add(_material_SaveInput);

                                detailRowIndex++;
                            }
                            productWIPIds.Add(selfMadeProduct_SaveInput.FromBillID, true);
                        }
                        productRowIndex++;
                    }
                    selfMadeReceiveBillSaveInput.Products = products_SaveInput;
                    selfMadeReceiveBillSaveInput.Details = materials_SaveInput;


                    #region 物料自定义

                    var userDefined_material_QueryInput = new QueryBillUserDefineDetailsDto();
                    userDefined_material_QueryInput.BillNumberId = 0;
                    // Product custom fields are read from task bill rows, and the lookup is built
                    // only when the bill has products.
                    if (selfMadeReceiveBillSaveInput.Products.Count > 0)
                    {
                        userDefined_material_QueryInput.BillType = BillType.SELFMADE_TASKBILL_VCHTYPE;
                        // A row that comes from a failed bill looks up its custom fields by
                        // FromFailBillID instead of FromBillID. The same rule picks each row's
                        // userDefineKey in the loop below.
                        userDefined_material_QueryInput.Ids = selfMadeReceiveBillSaveInput.Products.Select((x) => (x.FromFailBillID > 0 ? (int)x.FromFailBillID : x.FromBillID)).ToList();
                        productUserDefineDic = queryBillUserDefineDataProvider.GetDetailsData(userDefined_material_QueryInput).ToLookup((x) => x.Id);
                    }
                    foreach (var productDetail in selfMadeReceiveBillSaveInput.Products)
                    {
                        var userDefineKey = productDetail.FromFailBillID > 0 ? (int)productDetail.FromFailBillID : productDetail.FromBillID;
                        // A Product row's Qty becomes its own Qty times the summed Qty of the
                        // SubProduct rows in its group, so a Qty of 0.5 with SubProduct rows of 4
                        // and 6 gives 5. The row also takes the first SubProduct row's
                        // SelfMadeType, or 0, and then loses its source references. Materials were
                        // already matched to groups, so clearing the references here does not
                        // change their grouping.
                        if (productDetail.ProductType == (int)BillChooseProductType.Product)
                        {
                            productDetail.Qty = (selfMadeReceiveBillSaveInput.Products.Where((a) =>
                            {
                                return a.RelativeProductRowID == productDetail.RelativeProductRowID && a.ProductType == (int)BillChooseProductType.SubProduct;

                            }).Sum((a) => a.Qty) * productDetail.Qty).ToQty();
                            productDetail.SelfMadeType = selfMadeReceiveBillSaveInput.Products.FirstOrDefault((a) =>
                            {
                                return a.RelativeProductRowID == productDetail.RelativeProductRowID && a.ProductType == (int)BillChooseProductType.SubProduct;

                            })?.SelfMadeType ?? 0;
                            productDetail.FromBillNumberID = 0;
                            productDetail.FromBillType = 0;
                            productDetail.FromBillID = 0;
                        }
                        // Main products look up their custom fields with the key taken before
                        // FromBillID was cleared above, or FromFailBillID when it is set.
                        // productUserDefineDic is null if the bill has no products.
                        var relateUserDefinedDetail = productUserDefineDic[userDefineKey].FirstOrDefault();
                        if (relateUserDefinedDetail != null)
                        {
                            var assembleUserDefinedDetail = _mapper.Map<UserDefineBillDetailDto>(relateUserDefinedDetail);
                            assembleUserDefinedDetail.__RowIndex = productDetail.__RowIndex;
                            // InOrOut 0 marks a custom-field row that belongs to a product line;
                            // the material loop below uses 1.
                            assembleUserDefinedDetail.InOrOut = 0;
                            productUserDefineDetail.Add(assembleUserDefinedDetail);
                        }
                    }
                    // Material custom fields are keyed by each detail's TaskBillID and read from
                    // material bills. With no details the lookup stays null, and the loop below
                    // does not run.
                    if (selfMadeReceiveBillSaveInput.Details.Count > 0)
                    {
                        userDefined_material_QueryInput.BillType = BillType.SELFMADE_MATERIALBILL_VCHTYPE;
                        userDefined_material_QueryInput.Ids = selfMadeReceiveBillSaveInput.Details.Select((x) => x.TaskBillID).ToList();
                        materialUserDefineDic = queryBillUserDefineDataProvider.GetDetailsData(userDefined_material_QueryInput).ToLookup((x) => x.Id);
                    }
                    foreach (var detailItem in selfMadeReceiveBillSaveInput.Details)
                    {
                        // Each detail is scaled by the group's total SubProduct Qty over the
                        // product quantity it was recorded for. SubProduct rows totalling 20
                        // against a ProductQty of 10 give a multiple of 2, so a Qty of 5 becomes
                        // 10 and a CostTotal of 100 becomes 200.
                        var decMultiple = selfMadeReceiveBillSaveInput.Products.Where((a) =>
                        {
                            return a.RelativeProductRowID == detailItem.RelativeProductRowID && a.ProductType == (int)BillChooseProductType.SubProduct;
                        }).Sum((a) => a.Qty) / detailItem.ProductQty;
                        detailItem.Qty = (detailItem.Qty * decMultiple).ToQty();
                        detailItem.MQty = (detailItem.MQty * decMultiple).ToQty();
                        // The float unit rate is recalculated from the scaled Qty only when both
                        // float values are nonzero; a Qty of 10 over a FloatQty of 4 gives 2.5.
                        if (detailItem.FloatQty != decimal.Zero && detailItem.FloatUnitRate != decimal.Zero)
                        {
                            detailItem.FloatUnitRate = (detailItem.Qty / detailItem.FloatQty).ToTranslateRateDecimal();
                        }
                        detailItem.CostTotal = (detailItem.CostTotal * decMultiple).ToTotal();
                        detailItem.BillNumberID = -1;
                        detailItem.ID = 0;
                        var relateUserDefinedDetail = materialUserDefineDic[detailItem.TaskBillID].FirstOrDefault();
                        if (relateUserDefinedDetail != null)
                        {
                            var assembleUserDefinedDetail = _mapper.Map<UserDefineBillDetailDto>(relateUserDefinedDetail);
                            assembleUserDefinedDetail.__RowIndex = detailItem.__RowIndex;
                            assembleUserDefinedDetail.InOrOut = 1;
                            productUserDefineDetail.Add(assembleUserDefinedDetail);
                        }
                    }

                    #endregion

                    selfMadeReceiveBillSaveInput.UserDefineDetail = productUserDefineDetail;
                    // Runs after quantities and material costs are scaled, so the split uses the
                    // final figures. It changes the product rows in place before the bill joins
                    // the list.
                    CalcMainProductRates(selfMadeReceiveBillSaveInput);
                    selfMadeReceiveBillInputList.Add(selfMadeReceiveBillSaveInput);
                }
            }

        }
    

        /// <summary>
        /// 分摊比例与金额：先是各组的成品行（ProductType 0）按其分摊比例分得材料成本，
        /// 再是副产品行（ProductType 1）按数量分得余下的比例（100 减成品的比例），最后一行取尾差；
        /// 料废入库时，料废行不分摊
        /// </summary>
        private void CalcMainProductRates(SelfMadeReceiveBillIndex_SaveDto input)
        {
            // Holds each group's summed ShareRate of its ProductType 0 rows, which the second pass
            // subtracts from 100.
            var mainRates = new Dictionary<int, decimal>();
            foreach (var rowId in input.Products.Where(t => t.ProductType == 0).Select(t => t.RelativeProductRowID).Distinct().ToList())
            {
                var products = input.Products.Where(t => t.RelativeProductRowID == rowId && t.ProductType == 0).ToList();
                var rate = products.Sum(t => t.ShareRate);
                mainRates[rowId] = rate;
                // The group's cost share: a material cost of 1000 with rows whose ShareRate sums
                // to 60 gives 600.
                var cost = (input.Details.Where(t => t.RelativeProductRowID == rowId).Sum(t => t.CostTotal) * (rate / 100m)).ToTotal();
                // When IfTrashInStock is set, FinishType "2" rows add nothing to the quantity
                // total.
                var sumQty = products.Sum(t => t.FinishType != "2" ? t.Qty : (input.IfTrashInStock ? 0 : t.Qty));
                foreach (var item in products)
                {
                    // Each row takes cost in proportion to its Qty, so 600 over rows of Qty 2 and
                    // 4 gives totals of 200 and 400, both priced at 100. A zero quantity total
                    // leaves Total unchanged, and a zero Qty leaves Price unchanged.
                    if (sumQty != 0) item.Total = (cost * (item.Qty / sumQty)).ToTotal();
                    if (item.Qty != 0) item.Price = (item.Total / item.Qty)?.ToPrice();
                }
            }
            foreach (var rowId in input.Products.Where(t => t.ProductType == 1).Select(t => t.RelativeProductRowID).Distinct().ToList())
            {
                var products = input.Products.Where(t => t.RelativeProductRowID == rowId && t.ProductType == 1).ToList();
                // ProductType 1 rows share what the group's ProductType 0 rows did not take, or
                // all 100 when the group has none.
                var rate = 100m - (mainRates.ContainsKey(rowId) ? mainRates[rowId] : 0);
                var cost = (input.Details.Where(t => t.RelativeProductRowID == rowId).Sum(t => t.CostTotal) * (rate / 100m)).ToTotal();
                var sumQty = products.Sum(t => t.FinishType != "2" ? t.Qty : (input.IfTrashInStock ? 0 : t.Qty));
                decimal given = 0;
                for (var index = 0; index < products.Count; index++)
                {
                    var item = products[index];
                    // Every row but the last gets rate times its share of the quantity total. The
                    // last row takes rate minus what was already handed out, so the shares add up
                    // to rate exactly, whatever rounding did. A rate of 40 over Qty 1 and 3 gives
                    // 10 and 30.
                    if (index == products.Count - 1)
                        item.ShareRate = rate - given;
                    else if (sumQty != 0)
                    {
                        item.ShareRate = (rate * (item.Qty / sumQty)).ToPercentage();
                        given += item.ShareRate;
                    }
                    // With IfTrashInStock set, a FinishType "2" row gets no cost, price or share.
                    // Any share computed for it above has already been added to given.
                    if (input.IfTrashInStock && item.FinishType == "2")
                    {
                        item.Total = 0;
                        item.Price = 0;
                        item.ShareRate = 0;
                        continue;
                    }
                    // A cost of 1000 at rate 40 is 400, so rows of Qty 1 and 3 get totals of 100
                    // and 300.
                    if (sumQty != 0) item.Total = (cost * (item.Qty / sumQty)).ToTotal();
                    if (item.Qty != 0) item.Price = (item.Total / item.Qty)?.ToPrice();
                }
            }
        }
    }
}
