/*
 * Turns selected rows of self-made task bills into draft material-return bills and saves them in
 * one batch. It loads each referenced task bill and keeps only audited ones. It drops detail rows
 * with no positive quantity and, when ShowType is "0", product rows that were not selected. The
 * surviving bills are split into drafts: one per task bill and color, or pooled across bills and
 * cut into chunks of CollectCount. Each draft then gets an other in/out type, a bill code,
 * renumbered product-to-detail link IDs and cost prices. Every skip, failure and batch result is
 * added as a message to the returned list.
 */
using AutoMapper;
using Castle.Windsor;
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Languages;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Transactions;
using AutoMapper.QueryableExtensions;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    /// <summary>
    /// 自制件制造任务单应用服务
    /// </summary>
    public partial class SelfMadeTaskAppService : BillBaseAppProvider, ISelfMadeTaskAppService
    {
        #region 生成单据

        /// <summary>
        /// 自制件生成退料单
        /// </summary>
        /// <param name="toBillParams">生成退料单参数</param>
        /// <returns></returns>
        public List<GenBillOutputPro> GenerateSelfMadeMaterialBackBill(SelfMadeTaskToSelfMadeMaterialParams toBillParams)
        {
            // genList is the only output, so every exit path returns it, and each skipped bill,
            // rejected draft or batch result adds one entry to it.
            var genList = new List<GenBillOutputPro>();

            #region 校验

            // A missing request returns a single message and loads nothing.
            if (toBillParams == null)
            {
                genList.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Success,
                    data = "参数错误。"
                });
                return genList;
            }
            // A request with no selected rows also returns one message before any bill is loaded.
            if (null == toBillParams.Details || !toBillParams.Details.Any())
            {
                genList.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Success,
                    data = "数据不能为空"
                });
                return genList;
            }

            #endregion

            #region 查询单据数据&分组

            List<SelfMadeMaterialBackBillIndexDto> addList = new List<SelfMadeMaterialBackBillIndexDto>();
            var inBillDatas = new List<SelfMadeTaskOrderIndex_LoadBillDto>();
            var outBillDatas = new List<SelfMadeTaskOrderIndex_LoadBillDto>();//分组后的退料单单据数据

            #region 查询任务单数据&校验

            // Distinct makes each task bill load once even when several of its rows are selected;
            // rows (7,1), (7,2) and (9,1) load bills 7 and 9 only.
            var taskIds = toBillParams.Details.Select(m => m.BillNumberID).Distinct();
            foreach (long id in taskIds)
            {
                var data = this.LoadBill(new LoadBillInputDto()
                {
                    BillNumberID = id,
                    BillType = BillType.SELFMADE_TASKBILL_VCHTYPE
                });

                #region 单据状态校验

                // An unaudited bill is reported and skipped, and the loop moves on to the
                // remaining IDs.
                if (!data.IfAudit)
                {
                    genList.Add(new GenBillOutputPro()
                    {
                        Result = GenBillOutputStatus.Overview,
                        data = String.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotAudit, data.BillCode)
                    });
                    continue;
                }

                #endregion

                #region 获取单据明细数据

                #region 过滤不要生成的列数据

                // Only detail rows with Qty above zero are carried forward, so a bill whose
                // details are all zero ends up reported as having nothing to generate.
                data.Details = data.Details.Where(m => m.Qty > 0).ToList();

                // Only ShowType "0" narrows a bill to the chosen rows; any other value keeps every
                // product row the load returned.
                if (toBillParams.ShowType == "0")
                {
                    #region 过滤不要生成的行数据

                    // The set holds the DetailRowID values picked for this bill only, and products
                    // are matched against it by RelativeProductRowID.
                    var ids = new HashSet<long>(toBillParams.Details.Where(m => m.BillNumberID == id).Select(m => m.DetailRowID));

                    data.Products = data.Products.Where(m => ids.Contains(m.RelativeProductRowID)).ToList();

                    // Details are then cut to those linked to a surviving product, so material
                    // rows of unselected products are dropped too.
                    var productRowIds = new HashSet<Int32>(data.Products.Select(m => m.RelativeProductRowID));

                    data.Details = data.Details.Where(m => productRowIds.Contains(m.RelativeProductRowID)).ToList();

                    #endregion
                }

                #endregion

                #endregion

                #region 单据数据校验
                // A bill needs both products and details left after filtering; otherwise it is
                // reported as having no data to generate.
                if (data.Products.Any() && data.Details.Any())
                {
                    //千牛制造列默认为成交单编号，需要赋值为任务单编号
                    data.Products.ForEach(m => m.Source = data.BillCode);
                    inBillDatas.Add(data);
                }
                else
                {
                    genList.Add(new GenBillOutputPro()
                    {
                        Result = GenBillOutputStatus.Overview,
                        data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, data.BillCode)
                    });
                }
                #endregion
            }

            // When no task bill survives, the list returned holds only the messages gathered so
            // far.
            if (!inBillDatas.Any()) return genList;

            #endregion

            #region 分组

            // OneByOne makes one draft per task bill per ColorWholeCode; a bill whose products
            // have colors A, A and B yields two drafts.
            if (toBillParams.GenBillType == GenBillType.OneByOne)//一任务单一退料单子
            {
                foreach (SelfMadeTaskOrderIndex_LoadBillDto itemBillDto in inBillDatas)
                {
                    var products = itemBillDto.Products.GroupBy(m => m.ColorWholeCode);

                    foreach (var item in products)
                    {
                        var itemParts = item.ToList().Select(m => m.Clone()).ToList();

                        #region 构建退料单单据数据

                        var billDto = itemBillDto.Clone();
                        // The draft's warehouse comes from the first product in the color group; a
                        // missing product or WID gives 0, and such drafts are rejected in the loop
                        // further down.
                        billDto.WID = itemParts.FirstOrDefault()?.WID ?? 0;
                        billDto.WFullName = itemParts.FirstOrDefault()?.WFullname;
                        billDto.Products = itemParts;

                        // Details follow their products through RelativeProductRowID, so each
                        // draft keeps only the material rows of its own products.
                        var ids = new HashSet<int>(billDto.Products.Select(m => m.RelativeProductRowID));

                        //退料单明细
                        billDto.Details = itemBillDto.Details.Where(m => ids.Contains(m.RelativeProductRowID)).ToList();

                        #endregion

                        outBillDatas.Add(billDto);
                    }
                }
            }
            else //多任务单一退料单子
            {
                // A CollectCount of zero means the caller left it unset, so the user's configured
                // maximum row count is used, as the material requisition's generate does.
                if (toBillParams.CollectCount == 0)
                {
                    toBillParams.CollectCount = TelriDor.Web.Config.UserConfigSetting.BillMaxCount;
                }
                // In merged mode, products from all surviving bills are pooled; with ShowColorSpec
                // true they are grouped by ColorWholeCode, otherwise they all fall into one group
                // keyed by the empty string.
                var groups = inBillDatas.SelectMany(m => m.Products).GroupBy(m =>
                {

                    if (toBillParams.ShowColorSpec == true)
                    {
                        return m.ColorWholeCode;
                    }
                    else
                    {
                        return "";
                    }

                });

                foreach (var item in groups)
                {
                    var itemFirst = item.FirstOrDefault();

                    // The header bill is the loaded bill that holds the group's first product. Its
                    // warehouse, employee and department are overwritten in place from that
                    // product, and then by the caller's EID and DID when those are positive. The
                    // clones below capture the values set at that moment.
                    var billDto = inBillDatas.FirstOrDefault(m => m.Products.Contains(itemFirst));

                    billDto.WID = itemFirst.WID;
                    billDto.WFullName = itemFirst.WFullname;
                    billDto.EID = itemFirst.EID;
                    billDto.EFullName = itemFirst.EFullName;
                    billDto.DID = itemFirst.DID;
                    billDto.DFullName = itemFirst.DFullName;

                    //修改制单人和部门信息
                    if (toBillParams.EID > 0)
                    {
                        billDto.EID = toBillParams.EID;
                        billDto.EFullName = toBillParams.EFullName;
                    }
                    if (toBillParams.DID > 0)
                    {
                        billDto.DID = toBillParams.DID;
                        billDto.DFullName = toBillParams.DFullName;
                    }

                    var products = item.ToList().Select(m => m.Clone()).ToList();

                    //当本次生成产品列数小于设置的合并量的时候生成单个退料单，否则根据合并量生成多个退料单
                    if (products.Count() < toBillParams.CollectCount)
                    {
                        // When a group has fewer products than CollectCount, it becomes exactly
                        // one draft.
                        var billDto2 = billDto.Clone();
                        billDto2.Products = products;

                        var ids = new HashSet<int>(billDto2.Products.Select(m => m.RelativeProductRowID));

                        billDto2.Details = billDto.Details.Where(m => ids.Contains(m.RelativeProductRowID)).ToList();

                        outBillDatas.Add(billDto2);
                    }
                    else
                    {

                        // Otherwise the chunk count is a ceiling division: 25 products with
                        // CollectCount 10 give 3 drafts of 10, 10 and 5. A group of exactly
                        // CollectCount products also lands here and gives a single chunk.
                        int x = (int)Math.Ceiling((double)products.Count() / (double)toBillParams.CollectCount);
                        for (int i = 0; i < x; i++)
                        {
                            var billDto2 = billDto.Clone();

                            // Chunk i takes products i*CollectCount up to the next CollectCount;
                            // the details are then filtered to match that chunk's products.
                            billDto2.Products = products.Skip(i * toBillParams.CollectCount).Take(toBillParams.CollectCount).ToList();

                            var ids = new HashSet<int>(billDto2.Products.Select(m => m.RelativeProductRowID));

                            billDto2.Details = billDto.Details.Where(m => ids.Contains(m.RelativeProductRowID)).ToList();

                            outBillDatas.Add(billDto2);
                        }
                    }
                }
            }
            //释放内存
            inBillDatas = null;

            foreach (SelfMadeTaskOrderIndex_LoadBillDto mod in outBillDatas)
            {
                // A draft without a warehouse cannot become a return bill, so it is reported with
                // its task bill code and skipped.
                if (mod.WID == 0)
                {
                    genList.Add(new GenBillOutputPro()
                    {
                        Result = GenBillOutputStatus.Overview,
                        data = string.Format
                        (App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotWID, mod.BillCode)
                    });
                    continue;
                }
                else
                {
                    // The return bill takes its in-warehouse from the caller's KinID and its
                    // out-warehouse from the draft's WID. It is saved as a draft, and its comment
                    // names the first product, which every grouped draft has.
                    SelfMadeMaterialBackBillIndexDto oval = new SelfMadeMaterialBackBillIndexDto()
                    {
                        BillType = BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE,
                        BillDate = mod.BillDate,
                        SID = mod.SID,
                        KInID = toBillParams.KinID,
                        KInFullName = toBillParams.KinFullName,
                        WOutID = mod.WID,
                        WOutFullName = mod.WFullName,
                        EID = mod.EID,
                        EFullName = mod.EFullName,
                        DID = mod.DID,
                        DFullName = mod.DFullName,
                        ImportType = -888,
                        MakerName = mod.MakerName,
                        Comment = string.Format(App_Lang.Applocation_Bill_Generate_Comment,
                            BillTypeOfTable.GetBillName(BillType.SELFMADE_TASKBILL_VCHTYPE),
                            mod.BillCode,
                            mod.Products.FirstOrDefault().FullName,
                            BillTypeOfTable.GetBillName(BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE),
                            toBillParams.UserName),
                        Explain = "",
                        Maker = (int)toBillParams.UserId,
                        Draft = true,
                        //退料单产品列数据
                        Products = mod.Products.Select((m, index) => PropertyMapper.Copy<
                            SelfMadeTaskBill_Product_LoadBillDto,
                            SelfMadeMaterialBackBill_Product_SaveDto>(m, (p1, p2) =>
                            {
                                // Product Qty and MQty both take the task product's FQty, and
                                // CurNum takes FNums.
                                p2.Qty = p1.FQty;
                                p2.MQty = p1.FQty;
                                p2.CurNum = p1.FNums;
                                p2.Source = p1.Source;//src 赋值任务单号使得下推退料单时可根据任务单ID赋上
                                p2.RelativeProductRowID = p1.RelativeProductRowID;
                            })).ToList(),
                        //退料单明细
                        Details = mod.Details.Select((m, index) => PropertyMapper.Copy<
                                SelfMadeTaskBill_LoadBillDto,
                                SelfMadeMaterialBackBillDetailDto>(m, (p1, p2) =>
                                {
                                    // Detail quantities copy Qty; the original quantities come
                                    // from QtyRough and QtyRoughNum, and the had, get and back
                                    // counters start at zero.
                                    p2.Qty = p1.Qty;
                                    p2.MQty = p1.Qty;
                                    p2.CurNum = p1.FNums;
                                    p2.OriQty = p1.QtyRough;
                                    p2.OriCurNum = p1.QtyRoughNum;
                                    p2.HaveQty = 0;
                                    p2.GetQty = 0;
                                    p2.BackQty = 0;
                                    p2.RelativeProductRowID = p1.RelativeProductRowID;
                                })).ToList()
                    };

                    // A return bill is built only when both its product and detail lists are
                    // non-empty; otherwise it is reported as having no data.
                    if (oval.Products.Any() && oval.Details.Any())
                    {
                        //设置OtherInoutType值
                        var otherInOutType = appService.GetBillOtherInOutType(oval.BillType);
                        if (otherInOutType != null)
                        {
                            // The other in/out type is read from the lookup's "id" field. If the
                            // lookup returns nothing, the draft is skipped with a message that
                            // carries no bill code.
                            oval.OtherInOutType = otherInOutType.GetValue<int>("id");
                        }
                        else
                        {
                            genList.Add(new GenBillOutputPro()
                            {
                                Result = GenBillOutputStatus.Overview,
                                data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToMaterial_NotOtherInOutType
                               )
                            });
                            continue;
                        }

                        // A code is requested for each draft before the batch save, stamped with
                        // the current time and with NeedUpdateCodeSeed set to true.
                        oval.BillCode = billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity()
                        {
                            BillType = BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE,
                            BillDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            WFullName = mod.WFullName,
                            DFullName = mod.DFullName,
                            EFullName = mod.EFullName,
                            KFullName = toBillParams.KoutFullName,
                            SID = mod.SID,
                            MakerName = mod.MakerName,
                            NeedUpdateCodeSeed = true
                        });

                        #region 批量
                        //为对货品列,领料明细列做分组的Materials同时赋值行号
                        var materialsGroup = oval.Details.GroupBy(m => (m.TaskBillNumberID, m.TaskBillType, m.RelativeProductRowID))
                            .ToDictionary(m => m.Key, m => m.ToList());
                        // Products are renumbered 0, 1, 2 in order, and matching details take the
                        // same new number. Details are matched by task bill ID, type and the old
                        // row ID, and the dictionary is built before renumbering so its keys hold
                        // the old values. For example, products (bill 7, row 3) and (bill 9, row
                        // 3) become 0 and 1, and the details of bill 7, row 3 become 0.
                        var key = 0;
                        foreach (var productItem in oval.Products)
                        {
                            var temkey = (productItem.TaskBillNumberID, productItem.TaskBillType, productItem.RelativeProductRowID);
                            if (materialsGroup.TryGetValue(temkey, out var materialsItem))
                            {
                                foreach (var materialItem in materialsItem)
                                {
                                    materialItem.RelativeProductRowID = key;
                                }
                            }
                            productItem.RelativeProductRowID = key;
                            key += 1;
                        }
                        //查询成本价
                        var materialCostPriceParams = oval.Details.Select(p => p.ToPtypeKtype()).ToList();
                        // Cost prices for every detail of the draft are fetched in one batch call.
                        var materialCostPrice = appService.GetCostPriceBatch(materialCostPriceParams);
                        if (materialCostPrice.Count > 0)
                        {
                            foreach (var obj in oval.Details)
                            {
                                // A detail matches a cost row on ptypeid, ktypeid and sid.
                                // CostTotal is CostPrice times MQty passed through ToTotal, so 2.5
                                // times 4 gives 10. Details with no match keep their existing cost
                                // fields.
                                var eachPtype = materialCostPrice.Where(p => p.GetValue<int>("ptypeid") == obj.PID &&
                                                                             p.GetValue<int>("ktypeid") == obj.KID &&
                                                                             p.GetValue<long>("sid") == obj.SID).FirstOrDefault();
                                if (eachPtype != null)
                                {
                                    obj.CostPrice = eachPtype.GetValue<decimal>("costprice", 0);
                                    obj.CostTotal = (obj.CostPrice * obj.MQty).ToTotal();
                                }
                            }
                        }
                        #endregion

                        addList.Add(oval);
                    }
                    else
                    {
                        genList.Add(new GenBillOutputPro()
                        {
                            Result = GenBillOutputStatus.Overview,
                            data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, mod.BillCode)
                        });
                    }
                }
            }

            #endregion

            #endregion

            #region 批量算法修改

            try
            {
                if (addList.Any())
                {
                    // Automatic approval is requested only when IsAutoPass is set and an
                    // in-warehouse KinID above zero was given.
                    var batchResult = selfMadeMaterialBackAppService.BatchTaskBillToMaterialBill(addList, (int)toBillParams.UserId, BillOperationType.GenSelfMadeTaskToMaterialBackBill, toBillParams.IsAutoPass && toBillParams.KinID > 0);
                    foreach (var item in batchResult)
                    {
                        // State 0 counts as a success and is marked IsOk; any other state is
                        // passed on as an overview message.
                        if (item.State == 0)
                        {
                            genList.Add(new GenBillOutputPro()
                            {
                                IsOk = true,
                                Result = GenBillOutputStatus.Success,
                                data = item.Message
                            });
                        }
                        else
                        {
                            genList.Add(new GenBillOutputPro()
                            {
                                Result = GenBillOutputStatus.Overview,
                                data = item.Message
                            });
                        }
                    }
                    // This return includes the earlier skip messages as well as the batch results.
                    return genList;
                }
            }
            catch (Exception ex)
            {
                // The logger returns an exception ID, which is appended to the failure message
                // only when it is not empty.
                var logException = this.Logger.Error("生成退料单失败!", ex);
                genList.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Overview,
                    data = string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE)) + (!string.IsNullOrEmpty(logException) ? "异常ID：" + logException : string.Empty)
                });
            }
            #endregion
            // This line is reached when no return bill was built or when the batch save threw an
            // exception.
            return genList;
        }

        #endregion
    }
}
