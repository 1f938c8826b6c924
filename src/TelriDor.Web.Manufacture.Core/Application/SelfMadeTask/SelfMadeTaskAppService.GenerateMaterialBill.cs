/*
 * Converts the selected source bills into draft material bills and returns one result list with
 * every message produced along the way. Each distinct selected bill is loaded and kept only if it
 * is audited and still has product and detail rows. The kept bills are split into candidate bills,
 * either one per source bill and product SID or pooled across bills by SID in chunks of at most
 * CollectCount rows. Each candidate is mapped to a SelfMadeMaterialBillIndexDto, given a bill code
 * and renumbered product rows, and all of them go to selfMadeMaterialAppService in one batch call.
 * In pooled mode, WID, EID and DID are written onto the loaded bill objects themselves, so a later
 * SID group can overwrite what an earlier one set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Caches;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Languages;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    public partial class SelfMadeTaskAppService : BillBaseAppProvider, ISelfMadeTaskAppService
    {
    #region 商检单生成其他单据
        /// <summary>
        /// 商检单生成领料单
        /// </summary>
        public List<GenBillOutputPro> GenerateSelfMadeMaterialBill(SelfMadeTaskToSelfMadeMaterialParams toBillParams)
        {
            // Shared result list: every skip message, every batch outcome and any failure message
            // is appended here, and this same list is returned from every exit of the method.
            List<GenBillOutputPro> returnOutputPros = new List<GenBillOutputPro>();

            if (toBillParams == null)
            {
                // A null argument yields a single entry carrying a message text, and no bill is
                // loaded.
                returnOutputPros.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Success, data = "参数错误。" });
                return returnOutputPros;
            }

            // A missing or empty Details list also ends the call before any bill is loaded.
            if (toBillParams.Details == null || !toBillParams.Details.Any())
            {
                returnOutputPros.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Success, data = "数据不能为空" });
                return returnOutputPros;
            }

            // genBillList holds the finished DTOs for the batch save, loadBillList holds loaded
            // bills that passed the checks, and halfLoadBillList holds the candidates split from
            // them.
            var genBillList = new List<SelfMadeMaterialBillIndexDto>();
            //获取商检单
            var loadBillList = new List<SelfMadeTaskOrderIndex_LoadBillDto>();
            var halfLoadBillList = new List<SelfMadeTaskOrderIndex_LoadBillDto>();
            // Selected rows can repeat a bill ID, so Distinct loads each source bill once; for
            // example, selected rows with IDs 7, 7 and 9 load bill 7 and bill 9.
            var ids = toBillParams.Details.Select(c => c.ID).Distinct();

            foreach (var id in ids)
            {
                //加载商检单数据。
                var data = LoadBill(new LoadBillInputDto { BillNumberID = id, BillType = BillType.SELFMADE_TASKBILL_VCHTYPE });

                //检测商检单是否审核。
                if (!data.IfAudit)
                {
                    // An unaudited bill is reported by its code and dropped, and the loop moves on
                    // to the next ID.
                    returnOutputPros.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Overview, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotAudit, data.BillCode) });
                }
                else
                {
                    // Detail rows with zero or negative Qty are removed before any other
                    // filtering, so a bill whose details all have zero Qty ends in the NotGenData
                    // branch below.
                    data.Details = data.Details.Where(c => c.Qty > 0).ToList();
                    #region 如果以明细为单位向下转单，单据只有选中行向下转。201609-30
                    //生成方式参数，0表示商检单生明细级，1表示商检单生产品级
                    if (toBillParams.ShowType == "0")
                    {
                        //需求：如果是生明细级商检单，根据条件需要将未选中的明细行去掉
                        var ids_ = new HashSet<long>(toBillParams.Details.Where(c => c.ID == id).Select(c => c.DID));
                        // Product rows are kept only if a remaining detail row refers to them
                        // through RelativeProductRowID, and the row ID set is then rebuilt from
                        // the surviving products.
                        var productRowIds = new HashSet<int>(data.Details.Select(c => c.RelativeProductRowID));
                        data.Products = data.Products.Where(p => productRowIds.Contains(p.RelativeProductRowID)).ToList();//只获取商检单的产品行
                        productRowIds = new HashSet<int>(data.Products.Select(p => p.RelativeProductRowID));
                        // ids_ holds the DID values the caller selected for this bill, and they
                        // are matched against each loaded detail's ID; products are not filtered
                        // again afterwards, so a product whose details were all unselected stays
                        // on the bill.
                        data.Details = data.Details.Where(c => ids_.Contains(c.ID) && productRowIds.Contains(c.RelativeProductRowID)).ToList();
                    }
                    #endregion
                    // Only bills left with both products and details go forward, and any other
                    // bill is reported by its code.
                    if (data.Products.Any() && data.Details.Any())
                    {
                        // A product with a nonzero WID takes the bill header's WID and name, while
                        // a zero WID stays zero with its own name; for example, product WID 3
                        // under header WID 5 becomes 5, and product WID 0 stays 0, with EID and
                        // DID following the same rule.
                        data.Products.ForEach(c =>
                        {
                            //归整成唯一值。避免递归。
                            c.WID = c.WID == 0 ? c.WID : data.WID;
                            // The name test reads the WID just assigned, which is zero only if it
                            // was zero before, so each name stays paired with its ID.
                            c.WFullname = c.WID == 0 ? c.WFullname : data.WFullName;

                            c.EID = c.EID == 0 ? c.EID : data.EID;
                            c.EFullName = c.EID == 0 ? c.EFullName : data.EFullName;

                            c.DID = c.DID == 0 ? c.DID : data.DID;
                            c.DFullName = c.DID == 0 ? c.DFullName : data.DFullName;
                            
                        });
                        // The loaded bill object itself is stored, and later steps either clone it
                        // or, in pooled mode, write into it.
                        loadBillList.Add(data);
                    }
                    else
                    {
                        returnOutputPros.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Overview, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, data.BillCode) });
                    }
                }
            }

            //不存在可以生成的情况 直接返回不成功
            if (!loadBillList.Any())
            {
                // Nothing passed the checks, so only the messages gathered so far are returned and
                // no save is attempted.
                return returnOutputPros;
            }

            // One candidate per source bill and product SID: a bill whose products have SIDs A, A
            // and B yields two candidates, one holding the two A rows and one holding the B row.
            if (toBillParams.GenBillType == GenBillType.OneByOne)
            {
                foreach (var item in loadBillList)
                {
                    foreach (var sidGroup in item.Products.GroupBy(c => c.SID))
                    {
                        var firstLoadProduct = sidGroup.ToList();
                        var loadBill = item.Clone();
                        var generProduct = firstLoadProduct.FirstOrDefault();
                        // The candidate's WID comes from the first product of its group; after the
                        // normalization above this is either the header's WID or 0, and a 0 gets
                        // the candidate skipped with NotWID later.
                        loadBill.WID = generProduct?.WID ?? 0;
                        loadBill.WFullName = generProduct?.WFullname;

                        loadBill.Products = firstLoadProduct;
                        var ids_ = new HashSet<int>(loadBill.Products.Select(c => c.RelativeProductRowID));
                        // Details are taken from the same source bill, limited to the product rows
                        // of this group.
                        loadBill.Details = item.Details.Where(c => ids_.Contains(c.RelativeProductRowID)).ToList();
                        halfLoadBillList.Add(loadBill);
                    }
                }
            }
            else
            {
                // A CollectCount of zero means the caller left it unset, so the user's configured
                // maximum row count is used, as the receive bill's generate does.
                if (toBillParams.CollectCount == 0)
                {
                    toBillParams.CollectCount = TelriDor.Web.Config.UserConfigSetting.BillMaxCount;
                }
                // Products from all loaded bills are pooled and grouped by SID, so one SID found
                // on several source bills lands in one group, in the order the bills were loaded.
                var firstLoadProductGroup = loadBillList.SelectMany(c => c.Products).GroupBy(c => c.SID);
                foreach (var sidGroup in firstLoadProductGroup)
                {
                    var firstLoadProduct = sidGroup.FirstOrDefault();
                    // The group's header is the loaded bill that owns the group's first product,
                    // found by matching the product's ID to BillNumberID; the values below are
                    // written onto that loaded object, not onto a clone.
                    var loadBill = loadBillList.FirstOrDefault(c => c.BillNumberID == firstLoadProduct.ID);
                    loadBill.WID = firstLoadProduct.WID;
                    loadBill.WFullName = firstLoadProduct.WFullname;

                    //领料到车间
                    loadBill.EID = firstLoadProduct.EID;
                    loadBill.EFullName = firstLoadProduct.EFullName;

                    //领料到部门
                    loadBill.DID = firstLoadProduct.DID;
                    loadBill.DFullName = firstLoadProduct.DFullName;

                    if (toBillParams.EID > 0)//如果有覆盖，则以选中的为准
                    {
                        loadBill.EID = toBillParams.EID;
                        loadBill.EFullName = toBillParams.EFullName;
                    }
                    if (toBillParams.DID > 0)
                    {
                        loadBill.DID = toBillParams.DID;
                        loadBill.DFullName = toBillParams.DFullName;
                    }


                    var productRows = sidGroup.ToList();
                    // A group with fewer rows than CollectCount becomes one candidate; otherwise
                    // the group is cut into chunks of CollectCount rows.
                    if (productRows.Count() < toBillParams.CollectCount)
                    {
                        var loadBillNew = loadBill.Clone();
                        loadBillNew.Products = productRows;
                        var productRowIds = new HashSet<int>(loadBillNew.Products.Select(c => c.RelativeProductRowID));
                        // Details are looked up only in the header bill chosen above, by
                        // RelativeProductRowID, even when some products in the group come from
                        // another source bill.
                        loadBillNew.Details = loadBill.Details.Where(c => productRowIds.Contains(c.RelativeProductRowID)).ToList();
                        halfLoadBillList.Add(loadBillNew);
                    }
                    else
                    {
                        // The chunk count is rounded up: 25 rows with CollectCount 10 give
                        // Math.Ceiling(2.5) = 3 candidates holding 10, 10 and 5 rows, and exactly
                        // 10 rows give one chunk of 10.
                        var count = (int)Math.Ceiling(productRows.Count() / (double)toBillParams.CollectCount);
                        for (int i = 0; i < count; i++)
                        {
                            //半成型 OrderIndex ProductRecord 生成的单据。
                            var loadBillNew = loadBill.Clone();
                            // Skip and Take keep the group's order, so chunk i holds the rows from
                            // i times CollectCount up to the next multiple.
                            loadBillNew.Products = productRows.Skip(i * toBillParams.CollectCount).Take(toBillParams.CollectCount).ToList();
                            var productRowIds = new HashSet<int>(loadBillNew.Products.Select(c => c.RelativeProductRowID));
                            loadBillNew.Details = loadBill.Details.Where(c => productRowIds.Contains(c.RelativeProductRowID)).ToList();
                            halfLoadBillList.Add(loadBillNew);
                        }
                    }
                }
            }

            // The loaded bills are not used after this point; only the candidates go on.
            loadBillList = null;
            foreach (var generBill in halfLoadBillList)
            {
                // A candidate without a WID is reported by its source code and skipped, because
                // the material bill's WInID is taken from it.
                if (generBill.WID == 0)
                {
                    returnOutputPros.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Overview, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotWID, generBill.BillCode) });
                    continue;
                }
                var billIndex = new SelfMadeMaterialBillIndexDto();
                #region 公共属性
                billIndex.BillType = BillType.SELFMADE_MATERIALBILL_VCHTYPE;
                billIndex.BillDate = generBill.BillDate;

                billIndex.SID = generBill.SID;
                // KOutID and KOutFullName come from the caller for every generated bill, while
                // WInID, EID, DID and their names come from the candidate.
                billIndex.KOutID = toBillParams.KoutID;
                billIndex.KOutFullName = toBillParams.KoutFullName;
                billIndex.WInID = generBill.WID;
                billIndex.WInFullName = generBill.WFullName;
                billIndex.EID = generBill.EID;
                billIndex.EFullName = generBill.EFullName;
                billIndex.DID = generBill.DID;
                billIndex.DFullName = generBill.DFullName;
                billIndex.ImportType = -888;
                billIndex.MakerName = generBill.MakerName;
                // Every candidate has at least one product, because neither SID groups nor chunks
                // are ever empty, so the first product's FullName is always present for the
                // comment text.
                billIndex.Comment = string.Format(App_Lang.Applocation_Bill_Generate_Comment,
                    BillTypeOfTable.GetBillName(BillType.SELFMADE_TASKBILL_VCHTYPE),
                    generBill.BillCode,
                    generBill.Products.FirstOrDefault().FullName,
                    BillTypeOfTable.GetBillName(BillType.SELFMADE_MATERIALBILL_VCHTYPE),
                    toBillParams.UserName
                   );
                billIndex.Explain = "";
                billIndex.Maker = (int)toBillParams.UserId;
                // Every generated bill is saved as a draft and records its source bill's ID and
                // type.
                billIndex.Draft = true;
                billIndex.FromBillNumberID = generBill.BillNumberID;
                billIndex.FromBillType = (int)generBill.BillType;
                #endregion
                // Each product row carries the candidate's WID and name instead of its own, plus
                // the source bill code and ID, so all rows of one generated bill point to the same
                // warehouse and source.
                billIndex.Products = generBill.Products.Select((c, j) => new SelfMadeMaterialBill_Product_SaveDto
                {
                    SID = c.SID,
                    SFullName = c.SFullName,
                    CID = c.CID,
                    ColorFullName = c.ColorFullName,
                    SCID = c.SCID,
                    SizeColorFullName = c.SizeColorFullName,
                    GoodsNumber = c.GoodsNumber,
                    SCBatch = c.SCBatch,
                    WID = generBill.WID,
                    WFullname = generBill.WFullName,
                    BarCode = c.BarCode,
                    BoxNum = c.BoxNum,
                    FromBillCode = generBill.BillCode,
                    RelativeRecordRowID = c.RelativeRecordRowID,
                    RelativeProductRowID = c.RelativeProductRowID,//主要用于相对用
                    PlanBackQty = c.PlanBackQty,
                    PlanBackGQty = c.PlanBackGQty,
                    FromBillNumberID = generBill.BillNumberID,
                    FromBillType = (int)generBill.BillType,
                    ColorID = c.ColorID,
                    SizeColorID = c.SizeColorID,
                    Seating = c.Seating,
                    Surface = c.Surface,
                    TechCode = c.TechCode,
                    TechFullname = c.TechFullname,
                    TextureType = c.TextureType,
                    PaintID = c.PaintID,
                    PaintFullname = c.PaintFullname,
                    PaintDesc = c.PaintDesc,
                    OriginalID = c.OriginalID,
                    OriginalFullname = c.OriginalFullname,
                    SCode = c.SCode,
                    RealCode = c.RealCode,
                    SkuCode = c.SkuCode,
                    SizeColorCoeff = c.SizeColorCoeff,
                    Factor = c.Factor,
                    Price = c.Price,
                    TaxRate = c.TaxRate,
                    ClassID = c.ClassID,
                    ClassFullname = c.ClassFullname,
                    BrandID = c.BrandID,
                    BrandFullname = c.BrandFullname,
                    Configuration = c.Configuration,
                    StepName = c.StepName,
                    MISDefectID = c.MISDefectID,
                    PIdeaID = c.PIdeaID,
                    DefectPart = c.DefectPart,
                    PriceAmountSI_RP = c.PriceAmountSI_RP,
                    ValueAmountSI_RP = c.ValueAmountSI_RP,
                    HalfGQty = c.HalfGQty,
                    PackQty = c.PackQty,

                    QtyKX = c.QtyKX,
                    PriceAmountSI_RP_RMATax = c.PriceAmountSI_RP_RMATax,
                    ValueAmountSI_RP_RMATax = c.ValueAmountSI_RP_RMATax,
                    MarginRatio = c.MarginRatio,
                    OrderProductRemark = c.OrderProductRemark,
                    CollectCount = c.CollectCount
                }).ToList();


                // Detail rows keep their source RelativeProductRowID here; the products are
                // renumbered below and these rows are renumbered to match.
                billIndex.Details = generBill.Details.Select(c => new SelfMadeMaterialBillDetailDto
                {
                    StepID = c.StepID,
                    Qty = c.Qty,
                    GQty = c.GQty,
                    RelativeRecordRowID = c.RelativeRecordRowID,
                    RelativeProductRowID = c.RelativeProductRowID,
                    FromBillCode = generBill.BillCode,
                    FromBillNumberID = generBill.BillNumberID,
                    FromBillType = (int)generBill.BillType,
                    EmpID = c.EmpID,
                    EmpFullName = c.EmpFullName,
                    DevicesID = c.DevicesID,
                    DevicesFullName = c.DevicesFullName,
                    Price = c.Price,
                    TotalPrice = c.TotalPrice,
                    Seating = c.Seating,
                    Surface = c.Surface,
                    TechCode = c.TechCode,
                    TechFullname = c.TechFullname,
                    TextureType = c.TextureType,
                    PaintID = c.PaintID,
                    PaintFullname = c.PaintFullname,
                    PaintDesc = c.PaintDesc,
                    OriginalID = c.OriginalID,
                    OriginalFullname = c.OriginalFullname,
                    ClassID = c.ClassID,
                    ClassFullname = c.ClassFullname,
                    Configuration = c.Configuration,
                    MISDefectID = c.MISDefectID,
                    PIdeaID = c.PIdeaID,
                    DefectPart = c.DefectPart,

                }).ToList();

                // A candidate whose products have no matching details ends up with an empty
                // Details list and is reported with NotGenData instead of being saved.
                if (billIndex.Products.Any() && billIndex.Details.Any())
                {
                    // The other-in/out type is looked up for each candidate, and a candidate
                    // without one is reported and skipped before any bill code is requested for
                    // it.
                    var otherInOutType = appService.GetBillOtherInOutType(billIndex.BillType);
                    if (otherInOutType != null)
                    {
                        billIndex.OtherInOutType = otherInOutType.GetValue<int>("id", 0);
                    }
                    else
                    {
                        returnOutputPros.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Overview, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToMaterial_NotOtherInOutType) });
                        continue;
                    }

                    // A bill code is requested only for candidates that will go to the save, and
                    // the request uses the current time rather than the source BillDate.
                    billIndex.BillCode = billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity
                    {
                        BillType = BillType.SELFMADE_MATERIALBILL_VCHTYPE,
                        BillDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        WFullName = generBill.WFullName,
                        DFullName = generBill.DFullName,
                        EFullName = generBill.EFullName,
                        KFullName = toBillParams.KoutFullName,
                        SID = generBill.SID,
                        MakerName = generBill.MakerName,
                        NeedUpdateCodeSeed = true
                    });

                    //按来源单据和产品行重新编号产品行
                    var detailGroups = billIndex.Details
                        .GroupBy(c => new { c.FromBillNumberID, c.FromBillType, c.RelativeProductRowID })
                        .ToDictionary(g => g.Key, g => g.ToList());
                    // Products are numbered 0, 1, 2 in list order, and each detail group with the
                    // same source bill, source type and old row ID gets its product's new number;
                    // for example, old rows 12 and 40 become 0 and 1, and the details of row 40
                    // become 1.
                    int rowId = 0;
                    foreach (var product in billIndex.Products)
                    {
                        // Anonymous type keys compare by value, so this key finds the group built
                        // from the same three fields of the details.
                        var key = new { product.FromBillNumberID, product.FromBillType, product.RelativeProductRowID };
                        List<SelfMadeMaterialBillDetailDto> productDetails;
                        // A product without details still takes a row number, and a detail whose
                        // old row matches no product keeps its old value.
                        if (detailGroups.TryGetValue(key, out productDetails))
                        {
                            foreach (var detail in productDetails)
                            {
                                // The grouped lists hold the same detail objects as
                                // billIndex.Details, so this assignment updates the bill itself;
                                // when two products share a key, their details end with the later
                                // product's number.
                                detail.RelativeProductRowID = rowId;
                            }
                        }
                        product.RelativeProductRowID = rowId++;
                    }

                    // Only bills that reach this point are included in the batch save.
                    genBillList.Add(billIndex);
                }
                else
                {
                    returnOutputPros.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Overview, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, generBill.BillCode) });
                }
            }

            try
            {
                if (genBillList.Any())
                {
                    // All bills go to the material bill service in one call, and auto-approval is
                    // requested only when IsAutoPass is set and KoutID is positive; each returned
                    // result becomes one entry.
                    foreach (var generBillResult in selfMadeMaterialAppService.BatchTaskBillToMaterialBill(genBillList, (int)toBillParams.UserId, BillOperationType.GenSelfMadeTaskToMaterialBill, toBillParams.IsAutoPass && toBillParams.KoutID > 0))
                    {
                        if (generBillResult.State == BillHandleState.Success)
                        {
                            // Only a successful save marks its entry IsOk; every other state keeps
                            // the default and carries the service's message.
                            returnOutputPros.Add(new GenBillOutputPro { IsOk = true, Result = GenBillOutputStatus.Success, data = generBillResult.Message });
                        }
                        else
                        {
                            returnOutputPros.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Overview, data = generBillResult.Message });
                        }
                    }

                    // After a batch run, the earlier skip messages come first in the list,
                    // followed by the save results.
                    return returnOutputPros;
                }
            }
            catch (Exception ex)
            {
                // Logger.Error returns an ID that is appended to the failure message when it is
                // not empty, and entries added before the exception stay in the list.
                string logId = Logger.Error("生成领料单失败!", ex);
                returnOutputPros.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Overview, data = string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SELFMADE_MATERIALBILL_VCHTYPE)) + (!string.IsNullOrEmpty(logId) ? "异常ID：" + logId : string.Empty) });
            }

            // Reached when no bill was left to save or after an exception was logged.
            return returnOutputPros;
        }
    #endregion
    }
}
