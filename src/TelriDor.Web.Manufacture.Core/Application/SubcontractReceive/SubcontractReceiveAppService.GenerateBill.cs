/*
 * Turns grouped subcontract task rows into draft receive bills, which are appended to the caller's
 * list. For each group, and for each slice of its main products, the header is filled from the
 * group's first main product, the input and the session. Rows are then mapped, linked to each
 * other by RelativeProductRowID and given their materials. A second pass recomputes main-product
 * and material quantities from the by-product quantities and attaches the task rows' custom
 * fields. CalcMainProductRates is then called on the finished bill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    /// <summary>
    /// The draft receive bills that a batch generation from subcontract task rows saves, built as
    /// the self-made receive bill builds its own (SelfMadeReceiveAppService.GenSelfMadeReceiveBillInput).
    /// </summary>
    public partial class SubcontractReceiveAppService
    {
        /// <summary>
        /// Builds one or more draft receipt bills per group in loadDtoLookup and appends them to
        /// subcontractReceiveBillInputList. Rows with Producttype 1 are main products and rows with 0
        /// are by-products. Main products are split into bills of at most gridCount rows, and each
        /// main product brings its by-products and WIP materials into the same bill.
        /// </summary>
        private void GenSubcontractReceiveBillInput(GenSubcontractReceiveBillInput input, ILookup<string, GenSubcontractReceiveBill_Product_Output> loadDtoLookup, ILookup<long, GenSubcontractReceiveBill_Material_Output> materialLookup, List<SubcontractReceiveBillIndex_SaveDto> subcontractReceiveBillInputList)
        {
            // When the grid count is 0, the user's BillMaxCount setting caps the number of main
            // products per bill instead.
            int gridCount = input.GridCount;
            if (gridCount == 0)
            {
                gridCount = TelriDor.Web.Config.UserConfigSetting.BillMaxCount;
            }

            // These are the scope's field names. A header field named here ("eid", "did" or
            // "dealbid") is taken from the source row instead of the input.
            var genScopes = GetGroupKey(input.GenScope);
            // This is looked up once for the whole run. When it is null, OtherInOutType is left
            // unset on every bill.
            var otherInOutType = (IHashObject)PublicAppService.GetBillOtherInOutType(BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE);
            foreach (IGrouping<string, GenSubcontractReceiveBill_Product_Output> group in loadDtoLookup)
            {
                string groupKey = group.Key;
                var productList = loadDtoLookup[groupKey];
                // This is a deferred query, so Count, FirstOrDefault and Skip below each filter
                // the group again.
                var products = productList.Where((a) => a.Producttype == 1);
                // By-products are keyed by source bill number, source row and the PID of their
                // main product. The product loop rebuilds the same key from a main product's PID, so the
                // two formats must stay in step.
                var subProductLookup = productList.Where((a) => a.Producttype == 0).ToLookup((a) => $"{a.FromBillNumberID}_{a.FromBillID}_{a.MainProductPID}");

                // This row supplies the header fields of every bill cut from the group, not only
                // the first bill. A group with no main product gives null here, but billCount is
                // then 0, so no bill reads it.
                var first = products.FirstOrDefault();
                // Decimal division keeps the remainder for Ceiling. For example, 25 main products
                // with gridCount 10 give 2.5, which makes 3 bills of 10, 10 and 5 main products.
                var billCount = Math.Ceiling(products.Count() / (decimal)(gridCount));
                for (int i = 0; i < billCount; i++)
                {
                    var subcontractReceiveBillSaveInput = new SubcontractReceiveBillIndex_SaveDto();

                    #region 引用单据自定义字段
                    // One provider per bill serves the header's custom fields here and the detail
                    // custom fields further down.
                    var queryBillUserDefineDataProvider = new QueryBillUserDefineDataProvider();
                    var queryBillUserDefineIndexInput = new QueryBillSelectorIndexDto()
                    {
                        BillNumberId = first.FromBillNumberID,
                        BillType = (TelriDor.Web.Models.BillType)first.FromBillType,
                        DId = first.DID,
                        EId = first.EID
                    };
                    var productUserDefineIndex = new UserDefineBillIndexDto();
                    // The header's custom fields are copied from the source bill of the group's
                    // first main product, and only when that bill's ID is above 0.
                    if (queryBillUserDefineIndexInput.BillNumberId > 0)
                    {
                        queryBillUserDefineDataProvider.UserDefineIndexDataBind(queryBillUserDefineIndexInput, productUserDefineIndex);
                        subcontractReceiveBillSaveInput.UserDefineIndex = productUserDefineIndex;
                    }
                    List<SubcontractReceiveBill_Product_SaveDto> products_SaveInput = new List<SubcontractReceiveBill_Product_SaveDto>();
                    List<SubcontractReceiveBill_Material_SaveDto> materials_SaveInput = new List<SubcontractReceiveBill_Material_SaveDto>();
                    #endregion
                    // With GenType 0, EID and DID always follow the first main product. Otherwise
                    // the input's value wins unless the field is in the scope or the input value
                    // is 0 or less. For example, with GenType 1 and a scope without "eid",
                    // input.EID 5 gives EID 5, while input.EID 0 gives first.EID.
                    if (input.GenType == 0)
                    {
                        subcontractReceiveBillSaveInput.EID = first.EID;
                        subcontractReceiveBillSaveInput.EFullName = first.EFullName;

                        subcontractReceiveBillSaveInput.DID = first.DID;
                        subcontractReceiveBillSaveInput.DFullName = first.DFullName;
                    }
                    else
                    {
                        subcontractReceiveBillSaveInput.EID = genScopes.Contains("eid") || input.EID <= 0 ? first.EID : input.EID;
                        subcontractReceiveBillSaveInput.EFullName = genScopes.Contains("eid") || input.EID <= 0 ? first.EFullName : input.EFullName;
                        subcontractReceiveBillSaveInput.DID = genScopes.Contains("did") || input.DID <= 0 ? first.DID : input.DID;
                        subcontractReceiveBillSaveInput.DFullName = genScopes.Contains("did") || input.DID <= 0 ? first.DFullName : input.DFullName;
                    }
                    subcontractReceiveBillSaveInput.KInId = input.KID;
                    subcontractReceiveBillSaveInput.KInFullName = input.KFullName;
                    // DealBID follows the same rule, except that GenType 0 also forces the source
                    // value.
                    subcontractReceiveBillSaveInput.DealBID = input.GenType == 0 || genScopes.Contains("dealbid") || input.DealBID <= 0 ? first.DealBID : input.DealBID;
                    subcontractReceiveBillSaveInput.DealBName = input.GenType == 0 || genScopes.Contains("dealbid") || input.DealBID <= 0 ? first.DealBName : input.DealBFullName;
                    subcontractReceiveBillSaveInput.SID = 2;
                    subcontractReceiveBillSaveInput.BillType = BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
                    subcontractReceiveBillSaveInput.BillNumberID = -1;
                    subcontractReceiveBillSaveInput.ImportType = -888;
                    subcontractReceiveBillSaveInput.BillDate = DateTime.Now.FormatCN();

                    // This overwrites the SID set above, so the bill's SID and SFullName come from
                    // the current user's settings.
                    subcontractReceiveBillSaveInput.SID = TelriDor.Web.Config.UserInfoSetting.SID;
                    subcontractReceiveBillSaveInput.SFullName = TelriDor.Web.Config.UserInfoSetting.SFullName;
                    subcontractReceiveBillSaveInput.Maker = SessionManager.EID;
                    subcontractReceiveBillSaveInput.MakerName = SessionManager.UserName;
                    subcontractReceiveBillSaveInput.Draft = true;
                    subcontractReceiveBillSaveInput.FromBillNumberID = first.FromBillNumberID;
                    subcontractReceiveBillSaveInput.FromBillType = first.FromBillType;
                    subcontractReceiveBillSaveInput.Comment = "";
                    CargoStockDto subcontractCargoStockDto = null;

                    if (otherInOutType != null)
                    {
                        subcontractReceiveBillSaveInput.OtherInOutType = otherInOutType.GetValue<int>("id");
                    }

                    // The default cargo of the in-warehouse is looked up once per bill and then
                    // set on each product row.
                    if (subcontractReceiveBillSaveInput.KInId > 0)
                    {
                        subcontractCargoStockDto = PublicAppService.GetDefaultCargo(subcontractReceiveBillSaveInput.KInId);
                    }
                    int productRowIndex = 0;
                    int detailRowIndex = 0;
                    // Only main products count toward gridCount. For i = 2 and gridCount 10 this
                    // takes main products 20 to 29, and their by-products are added on top, so a
                    // bill can hold more rows than gridCount.
                    var productsOfCurBills = products.Skip(i * gridCount).Take(gridCount);
                    foreach (var item in productsOfCurBills)
                    {
                        // This rebuilds the by-product key, using this main product's PID in the
                        // place of MainProductPID.
                        var subProucts = subProductLookup[$"{item.FromBillNumberID}_{item.FromBillID}_{item.PID}"];
                        if (subProucts != null && subProucts.Count() > 0)
                        {
                            // Union appends the by-products after the main products and drops
                            // repeats by default equality. The reassignment does not disturb the
                            // running foreach, which already holds its enumerator.
                            productsOfCurBills = productsOfCurBills.Union(subProucts);
                        }
                    }
                    ILookup<int, BillUserDefineEntity> productUserDefineDic = null;
                    ILookup<int, BillUserDefineEntity> materialUserDefineDic = null;
                    var productUserDefineDetail = new List<UserDefineBillDetailDto>();

                    // Maps a source key (bill number, bill type, source row) to a
                    // RelativeProductRowID, so rows from the same source row share one ID. For
                    // example, main A from row 7 gets 0, its by-products with the same key also
                    // get 0, and main B from row 8 gets 1.
                    var productKeyValuePairs = new Dictionary<string, int>();
                    // Tracks the source rows whose materials are already on the bill. Materials
                    // are added once per FromBillID, by whichever product row of that source comes
                    // first.
                    var productWIPIds = new Dictionary<long, bool>();
                    int rowIndexOfExists;
                    int nextRelativeRowID = 0;

                    foreach (var productDetail in productsOfCurBills)
                    {
                        var subcontractProduct_SaveInput = _mapper.Map<SubcontractReceiveBill_Product_SaveDto>(productDetail);
                        subcontractProduct_SaveInput.BillNumberID = 0;
                        subcontractProduct_SaveInput.BillType = (Int32)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
                        subcontractProduct_SaveInput.ID = 0;
                        // When an in-warehouse is chosen, every product row is moved to it, and to
                        // its default cargo when one was found.
                        if (subcontractReceiveBillSaveInput.KInId > 0)
                        {
                            subcontractProduct_SaveInput.KID = subcontractReceiveBillSaveInput.KInId;
                            subcontractProduct_SaveInput.KFullName = subcontractReceiveBillSaveInput.KInFullName;
                            if (subcontractCargoStockDto != null)
                            {
                                subcontractProduct_SaveInput.CargoID = subcontractCargoStockDto.CargoID;
                                subcontractProduct_SaveInput.CargoFullName = subcontractCargoStockDto.CargoFullName;
                            }
                        }
                        // Products and materials number their __RowIndex separately, each counting
                        // from 0 in the order rows are added.
                        subcontractProduct_SaveInput.__RowIndex = productRowIndex;
                        var key = $"{subcontractProduct_SaveInput.FromBillNumberID}_{subcontractProduct_SaveInput.FromBillType}_{subcontractProduct_SaveInput.FromBillID}";
                        if (productKeyValuePairs.TryGetValue(key, out rowIndexOfExists))
                        {
                            subcontractProduct_SaveInput.RelativeProductRowID = rowIndexOfExists;
                        }
                        else
                        {
                            productKeyValuePairs.Add(key, nextRelativeRowID);
                            subcontractProduct_SaveInput.RelativeProductRowID = nextRelativeRowID;
                            nextRelativeRowID = nextRelativeRowID + 1;
                        }
                        subcontractProduct_SaveInput.ID = 0;
                        subcontractProduct_SaveInput.BillNumberID = -1;
                        products_SaveInput.Add(subcontractProduct_SaveInput);
                        if (!productWIPIds.Keys.Contains(subcontractProduct_SaveInput.FromBillID))
                        {
                            var materials = materialLookup[subcontractProduct_SaveInput.FromBillID];
                            foreach (var materialItem in materials)
                            {
                                var _material_SaveInput = _mapper.Map<SubcontractReceiveBill_Material_SaveDto>(materialItem);
                                _material_SaveInput.__RowIndex = detailRowIndex;
                                // Links the material to the first product row that has the same
                                // source bill, type and row. A material with no such row gets 0.
                                _material_SaveInput.RelativeProductRowID = products_SaveInput.FirstOrDefault((a) =>
                                {
                                    return a.FromBillNumberID == materialItem.FromBillNumberID && a.FromBillType == materialItem.FromBillType &&
                                    a.FromBillID == materialItem.FromBillID;

                                })?.RelativeProductRowID ?? 0;
                                materials_SaveInput.Add(_material_SaveInput);

                                detailRowIndex++;
                            }
                            productWIPIds.Add(subcontractProduct_SaveInput.FromBillID, true);
                        }
                        productRowIndex++;
                    }
                    subcontractReceiveBillSaveInput.Products = products_SaveInput;
                    subcontractReceiveBillSaveInput.Details = materials_SaveInput;


                    #region 物料自定义

                    var userDefined_material_QueryInput = new QueryBillUserDefineDetailsDto();
                    userDefined_material_QueryInput.BillNumberId = 0;
                    if (subcontractReceiveBillSaveInput.Products.Count > 0)
                    {
                        // Detail custom fields are read from the subcontract task bill's rows.
                        userDefined_material_QueryInput.BillType = BillType.SUBCONTRACT_TASKBILL_VCHTYPE;
                        // A row that comes from a failed bill looks up its custom fields by
                        // FromFailBillID instead of FromBillID. The same rule is used in the
                        // lookup below.
                        userDefined_material_QueryInput.Ids = subcontractReceiveBillSaveInput.Products.Select((x) => (int)(x.FromFailBillID > 0 ? x.FromFailBillID : x.FromBillID)).ToList();
                        // Every bill holds at least one main product, so this lookup is always
                        // built before the loop below indexes it.
                        productUserDefineDic = queryBillUserDefineDataProvider.GetDetailsData(userDefined_material_QueryInput).ToLookup((x) => x.Id);
                    }
                    foreach (var productDetail in subcontractReceiveBillSaveInput.Products)
                    {
                        if (productDetail.ProductType == 1)
                        {
                            // A main product's quantity becomes the sum of the by-product
                            // quantities that share its RelativeProductRowID, times its own
                            // quantity. For example, by-products of 2 and 3 with a main Qty of 1.5
                            // give 7.5, which is then passed through ToQty.
                            productDetail.Qty = (subcontractReceiveBillSaveInput.Products.Where((a) =>
                            {
                                return a.RelativeProductRowID == productDetail.RelativeProductRowID && a.ProductType == 0;

                            }).Sum((a) => a.Qty) * productDetail.Qty).ToQty();
                            // The source link is cleared only after the quantity is set, and the
                            // RelativeProductRowID links made earlier do not depend on it.
                            productDetail.FromBillNumberID = 0;
                            productDetail.FromBillType = 0;
                            productDetail.FromBillID = 0;
                        }
                        var relateUserDefinedDetail = productUserDefineDic[(int)(productDetail.FromFailBillID > 0 ? productDetail.FromFailBillID : productDetail.FromBillID)].FirstOrDefault();
                        if (relateUserDefinedDetail != null)
                        {
                            var assembleUserDefinedDetail = _mapper.Map<UserDefineBillDetailDto>(relateUserDefinedDetail);
                            assembleUserDefinedDetail.__RowIndex = productDetail.__RowIndex;
                            // InOrOut 0 marks the custom-field row of a product and 1 that of a
                            // material. Both go into one list and are told apart by this value and
                            // __RowIndex.
                            assembleUserDefinedDetail.InOrOut = 0;
                            productUserDefineDetail.Add(assembleUserDefinedDetail);
                        }
                    }
                    if (subcontractReceiveBillSaveInput.Details.Count > 0)
                    {
                        userDefined_material_QueryInput.BillType = BillType.SUBCONTRACT_TASKBILL_VCHTYPE;
                        // When there are no materials, this lookup stays null, but the loop below
                        // then has nothing to read it with.
                        userDefined_material_QueryInput.Ids = subcontractReceiveBillSaveInput.Details.Select((x) => (int)x.TaskBillID).ToList();
                        materialUserDefineDic = queryBillUserDefineDataProvider.GetDetailsData(userDefined_material_QueryInput).ToLookup((x) => x.Id);
                    }
                    foreach (var detailItem in subcontractReceiveBillSaveInput.Details)
                    {
                        // The multiple is the by-product total of the material's product divided
                        // by the material's ProductQty. For example, a total of 5 over a
                        // ProductQty of 2 gives 2.5, so a material Qty of 4 becomes 10.
                        var decMultiple = subcontractReceiveBillSaveInput.Products.Where((a) =>
                        {
                            return a.RelativeProductRowID == detailItem.RelativeProductRowID && a.ProductType == 0;
                        }).Sum((a) => a.Qty) / detailItem.ProductQty;
                        detailItem.Qty = (detailItem.Qty * decMultiple).ToQty();
                        detailItem.MQty = (detailItem.MQty * decMultiple).ToQty();
                        // FloatQty is not scaled, so the rate is recomputed from the new Qty when
                        // both values were nonzero. For example, a Qty of 10 over a FloatQty of 4
                        // gives 2.5.
                        if (detailItem.FloatQty != decimal.Zero && detailItem.FloatUnitRate != decimal.Zero)
                        {
                            detailItem.FloatUnitRate = (detailItem.Qty / detailItem.FloatQty).ToTranslateRateDecimal();
                        }
                        // A null CostTotal stays null.
                        detailItem.CostTotal = (detailItem.CostTotal * decMultiple)?.ToTotal();
                        detailItem.BillNumberID = -1;
                        detailItem.ID = 0;
                        var relateUserDefinedDetail = materialUserDefineDic[(int)detailItem.TaskBillID].FirstOrDefault();
                        if (relateUserDefinedDetail != null)
                        {
                            var assembleUserDefinedDetail = _mapper.Map<UserDefineBillDetailDto>(relateUserDefinedDetail);
                            assembleUserDefinedDetail.__RowIndex = detailItem.__RowIndex;
                            assembleUserDefinedDetail.InOrOut = 1;
                            productUserDefineDetail.Add(assembleUserDefinedDetail);
                        }
                    }

                    #endregion

                    subcontractReceiveBillSaveInput.UserDefineDetail = productUserDefineDetail;
                    // This runs on the finished bill, after the quantities and custom fields above
                    // are set.
                    CalcMainProductRates(subcontractReceiveBillSaveInput);
                    subcontractReceiveBillInputList.Add(subcontractReceiveBillSaveInput);
                }
            }

        }
    }
}
