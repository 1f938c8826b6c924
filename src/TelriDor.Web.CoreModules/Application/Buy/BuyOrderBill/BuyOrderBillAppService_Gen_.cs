/*
 * Converts stored bills into new bills of other types. GenerateBuyPQSendBill loads each requested
 * bill through BuyOrderBillDomainService and keeps audited ones that still have open lines. It can
 * merge them by DealBID, EID or DID and split merged groups into chunks of CollectCount lines.
 * Each resulting bill becomes a BuyPQSendBillInput with its own bill code, and the whole batch
 * goes to _buyPQSendBillAppService.GenerateBill in one call. GenBillByBuyQCReject loads a
 * rejection bill, gives it the date, number and maker of a new BUYORDER_VCHTYPE bill, a bill code
 * and receivable/payable figures, and returns it.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.Core.Billings;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using Castle.Core;
using System.Linq;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings.GenBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{
    public partial class BuyOrderBillAppService : BillBaseAppProvider, IBuyOrderBillAppService
    {
        /// <summary>
        /// 生成采购送检单
        /// </summary>
        [IgnoreValidation]
        public List<GenBillOutputPro> GenerateBuyPQSendBill(List<long> billnumberIds,
            int userId, string userName, BuyOrderToBuyPQSendParams buyOrderToBuyPQSendParams)
        {
            // Both successes and per-bill failures go into this one list, so callers must read
            // Result on each entry.
            var returnSuccessList = new List<GenBillOutputPro>();

            // A null id list returns at once with one entry whose Result is Success and a message
            // text. An empty list falls through the loop and returns an empty list.
            if (billnumberIds == null)
            {
                returnSuccessList.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Success,
                    data = "参数为空！"
                });
                return returnSuccessList;
            }

            var buyPQSendInputs = new List<BuyPQSendBillInput>();

            // loadInputs holds the audited source bills with open lines. queryInputs holds the
            // bills actually converted after grouping and splitting.
            var loadInputs = new List<BuyOrderBillOutputEntity>();

            var queryInputs = new List<BuyOrderBillOutputEntity>();

            foreach (var billnumberId in billnumberIds)
            {
                var loadInput = BuyOrderBillDomainService.LoadBill(billnumberId);

                // Only IfAudit values 1 and 4 pass; any other value adds a Fail entry and skips
                // that bill.
                if (loadInput.IfAudit != 1 && loadInput.IfAudit != 4)
                {
                    returnSuccessList.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = $"【{loadInput.BillCode}】未审核，请审核后生单！"
                    });

                    continue;
                }

                // A line stays only if it is not stopped, its PQType is 1 or 2, and some quantity
                // is left. For example, Qty 10 with PQReachQty 4 leaves 6 and is kept, while a
                // null Qty with PQReachQty 0 leaves 0 and is dropped. Details is replaced in
                // place, so every later step sees only these lines.
                loadInput.Details =
                    loadInput.Details.Where(a => !a.IsStop && (a.PQType == 1 || a.PQType == 2) && (a.Qty ?? 0) - a.PQReachQty > 0)
                        .ToList();

                if (loadInput.Details.Any())
                {
                    loadInputs.Add(loadInput);
                }
                else
                {
                    returnSuccessList.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = $"【{loadInput.BillCode}】暂无需要生成的明细！"
                    });
                }
            }

            // Nothing qualified, so only the failure entries gathered so far are returned.
            if (!loadInputs.Any())
            {
                return returnSuccessList;
            }

            // OneByOne turns each source bill into exactly one target bill, with no merging and no
            // CollectCount splitting.
            if (buyOrderToBuyPQSendParams.GenBillType == GenBillType.OneByOne)
            {
                queryInputs = loadInputs;
            }
            else
            {
                // Builds the group key by appending each selected field's value plus a comma to
                // whatever GenBillGoupBy already holds. For example, with DealBID and EID flags
                // and values 5 and 7, the key gains "5,7,". With no flags set, all bills share one
                // key and merge into a single group.
                loadInputs.ForEach(a =>
                {
                    if (buyOrderToBuyPQSendParams.CollectType.HasFlag(CollectType.DealBID))
                    {
                        a.GenBillGoupBy = a.GenBillGoupBy + a.DealBID + ",";
                    }

                    if (buyOrderToBuyPQSendParams.CollectType.HasFlag(CollectType.EID))
                    {
                        a.GenBillGoupBy = a.GenBillGoupBy + a.EID + ",";
                    }

                    if (buyOrderToBuyPQSendParams.CollectType.HasFlag(CollectType.DID))
                    {
                        a.GenBillGoupBy = a.GenBillGoupBy + a.DID + ",";
                    }
                });

                foreach (var groups in loadInputs.GroupBy(a => a.GenBillGoupBy))
                {
                    // The first bill of the group supplies the header for the merged bill. The EID
                    // and DID overrides below change that loaded object directly.
                    var billBase = groups.FirstOrDefault();

                    #region 供应商

                    if (buyOrderToBuyPQSendParams.EID > 0)
                    {
                        billBase.EID = buyOrderToBuyPQSendParams.EID;
                        billBase.EFullName = buyOrderToBuyPQSendParams.EFullName;
                    }

                    #endregion
                    #region 部门

                    if (buyOrderToBuyPQSendParams.DID > 0)
                    {
                        billBase.DID = buyOrderToBuyPQSendParams.DID;
                        billBase.DFullName = buyOrderToBuyPQSendParams.DFullName;
                    }

                    #endregion

                    // SelectMany is lazy, so the count checks and the Skip/Take calls below each
                    // re-enumerate the group's details.
                    var billbaseDetails = groups.SelectMany(a => a.Details);

                    // A group with fewer lines than CollectCount, or any group when CollectCount is
                    // zero (no limit), becomes a single bill holding every detail of all orders in
                    // the group, under the first order's header.
                    if (buyOrderToBuyPQSendParams.CollectCount == 0 || billbaseDetails.Count() < buyOrderToBuyPQSendParams.CollectCount)
                    {
                        billBase.Details = billbaseDetails.ToList();
                        queryInputs.Add(billBase);
                        continue;
                    }

                    // Number of chunks to cut. With 25 lines and CollectCount 10, Ceiling(2.5)
                    // gives 3 bills of 10, 10 and 5 lines. With exactly 10 lines the count is not
                    // below CollectCount, so this path runs and yields 1 chunk.
                    var remainder = (int)Math.Ceiling((double)billbaseDetails.Count() / buyOrderToBuyPQSendParams.CollectCount);

                    for (var i = 0; i < remainder; i++)
                    {
                        // Each chunk gets its own copy of the header so that assigning Details to
                        // one chunk does not overwrite another.
                        var clone = ObjectClone.Clone(billBase);

                        clone.Details = billbaseDetails.Skip(i * buyOrderToBuyPQSendParams.CollectCount).Take(buyOrderToBuyPQSendParams.CollectCount).ToList();

                        queryInputs.Add(clone);
                    }
                }
            }

            loadInputs = null;

            foreach (var prInput in queryInputs)
            {
                // A bill with DealBID 0 is reported as failed and left out, while the remaining
                // bills still go on.
                if (prInput.DealBID == 0)
                {
                    returnSuccessList.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = $"【{prInput.BillCode}】往来单位为空！不能生成送检单！"
                    });

                    continue;
                }

                // The Comment names the source bill's BillCode and the first line's UserCode. Both
                // header and lines are created with Draft set to true.
                var input = new BuyPQSendBillInput()
                {
                    BillType = BillType.BUY_PQSENDBILL_VCHTYPE,
                    BillDate = prInput.BillDate,
                    SID = prInput.SID,
                    DealBID = prInput.DealBID,
                    DealBName = prInput.DealBName,
                    EID = prInput.EID,
                    EFullName = prInput.EFullName,
                    DID = prInput.DID,
                    DFullName = prInput.DFullName,
                    ImportType = -888,
                    MakerName = prInput.MakerName,
                    Comment = $"从采购订单【{prInput.BillCode}】生成【{prInput.Details.FirstOrDefault()?.UserCode}】送检：{userName}。",
                    Explain = "",
                    Maker = userId,
                    Draft = true,
                    Details = prInput.Details.Select((a, index) =>
                    {
                        var d = new BuyPQSendBillInputDetail()
                        {
                            PID = a.PID,
                            BillType = BillType.BUY_PQSENDBILL_VCHTYPE
                        };
                        // __RowIndex gets the zero-based position supplied by Select. The
                        // increment changes only the lambda's local copy of index.
                        d.__RowIndex = index++;
                        d.UserCode = a.UserCode;
                        d.FullName = a.FullName;
                        // Only the outstanding amount is sent. Qty 10 with PQReachQty 4 gives 6,
                        // and FloatQty is reduced by PQReachFloatQty the same way, with null
                        // treated as 0.
                        d.Qty = (a.Qty ?? 0) - a.PQReachQty;
                        d.PQType = a.PQType;
                        d.PQRatio = a.PQRatio;
                        d.ItemID = a.ItemID;
                        d.GoodsNumber = a.GoodsNumber;
                        d.ProduceDate = a.ProduceDate;
                        d.ValidDate = a.ValidDate;
                        d.FloatUID = a.FloatUID ?? 0;
                        d.FloatUnitRate = a.FloatUnitRate ?? 0;
                        d.FloatUnitMsg = a.FloatUnitMsg;
                        d.FloatQty = (a.FloatQty ?? 0) - a.PQReachFloatQty;
                        d.Draft = true;
                        // FromBillNumberID, FromBillType and FromBillID link each new line back to
                        // its source bill line.
                        d.FromBillNumberID = a.BillNumberID;
                        d.FromBillType = a.BillType;
                        d.FromBillID = a.ID;
                        d.Remarks = a.Remarks;
                        return d;
                    }).ToList()
                };

                if (input.Details.Any())
                {
                    // Each bill draws its own code with NeedUpdateCodeSeed true before the batch
                    // is saved. The code uses the current time, not the bill's BillDate.
                    input.BillCode = billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity
                    {
                        BillType = BillType.BUY_PQSENDBILL_VCHTYPE,
                        BillDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        DealBFullName = prInput.DealBName,
                        DFullName = prInput.DFullName,
                        EFullName = prInput.EFullName,
                        KFullName = "",
                        SID = prInput.SID,
                        MakerName = prInput.MakerName,
                        NeedUpdateCodeSeed = true
                    });

                    buyPQSendInputs.Add(input);
                }
                else
                {
                    returnSuccessList.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = $"【{prInput.BillCode}】暂无需要生成的明细！"
                    });
                }
            }

            // With IsAutoAudit, every prepared bill is marked audited by userId at the current
            // time before GenerateBill sees it.
            if (buyOrderToBuyPQSendParams.IsAutoAudit)
            {
                buyPQSendInputs.ForEach(a =>
                {
                    a.IfAudit = 1;
                    a.Auditor = userId;
                    a.CheckTime = DateTime.Now;
                });
            }

            try
            {
                if (buyPQSendInputs.Any())
                {
                    // A single GenerateBill call saves the whole batch, logged as BatchGenBill.
                    var result = _buyPQSendBillAppService.GenerateBill(buyPQSendInputs, userId, TelriDor.Web.Logger.BillOperationLog.BillOperationType.BatchGenBill);

                    // Success entries are produced only when MetaData is a non-empty List<string>,
                    // one entry per returned code. Any other result adds a single Fail entry
                    // carrying result.Message.
                    if (result.MetaData is List<string> billCodes && billCodes.Count > 0)
                    {
                        returnSuccessList.AddRange(billCodes.Select(a => new GenBillOutputPro
                        {
                            IsOk = true,
                            Result = GenBillOutputStatus.Success,
                            data = "生成的采购送检单单据编号为:" + a
                        }));
                    }
                    else
                    {
                        returnSuccessList.Add(new GenBillOutputPro
                        {
                            Result = GenBillOutputStatus.Fail,
                            data = result.Message,
                        });
                    }

                    return returnSuccessList;
                }
            }
            catch (Exception ex)
            {
                // Logger.Error returns a string, which is appended as an exception ID when
                // non-empty. Failure entries added earlier stay in the list.
                var exceptionMessage = base.Logger.Error("生成采购送检单失败!", ex);

                returnSuccessList.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "生成采购送检单失败！" + (!string.IsNullOrEmpty(exceptionMessage) ? "异常ID：" + exceptionMessage : string.Empty),
                });
            }

            // Reached when no bill was prepared for saving or after a caught exception.
            return returnSuccessList;
        }


        /// <summary>
        /// 从采购拒收单生成【采购订单】
        /// </summary>
        [IgnoreValidation]
        public BuyOrderBillOutput GenBillByBuyQCReject(long billNumberId, BillType billType)
        {
            var sOutDto = this.LoadBuyQCRejectBill(billNumberId, billType);

            // NewBill supplies the date, bill number and maker that replace the loaded bill's own
            // values below.
            var dto = this.appService.NewBill(BillType.BUYORDER_VCHTYPE);

            sOutDto.BillDate = dto.BillDate;
            sOutDto.BillNumberID = dto.BillNumberId;
            sOutDto.Maker = dto.Maker;
            sOutDto.MakerName = dto.MakerName;
            sOutDto.ImportType = -888;

            // NeedUpdateCodeSeed is false here, unlike the true passed by GenerateBuyPQSendBill,
            // and BillnumberId is 0.
            sOutDto.BillCode = this.appService.GetBillCode(new BillCodeDto
            {
                BillType = sOutDto.BillType,
                BillDate = sOutDto.BillDate,
                DealBFullName = sOutDto.DealBName,
                SID = sOutDto.SID,
                DFullName = sOutDto.DFullName,
                BillnumberId = 0,
                MakerName = sOutDto.MakerName,
                NeedUpdateCodeSeed = false,
                EFullName = sOutDto.EFullName,
                EID = sOutDto.EID,
                KFullName = sOutDto.KFullName
            });

            // The receivable/payable figures are looked up with Configuration.BillType, not with
            // the billType argument used to load the bill.
            var ytyfData = appService.GetBtypeArapInfo(sOutDto.BID, sOutDto.SID, sOutDto.CID, Configuration.BillType);

            sOutDto.ARTotal = ytyfData.ARTotal;
            sOutDto.APTotal = ytyfData.APTotal;
            sOutDto.PreARTotal = ytyfData.PreARTotal;
            sOutDto.PreAPTotal = ytyfData.PreAPTotal;
            sOutDto.ArapBalance = ytyfData.ArapBalance;
            sOutDto.AparBalance = ytyfData.AparBalance;

            // The comment is set only when details exist, and it uses the first detail's
            // FromBillCode and FullName.
            if (sOutDto.Details != null && sOutDto.Details.Count > 0)
            {
                sOutDto.Comment =
                    $"从采购拒收单【{sOutDto.Details.First().FromBillCode}】生成【{sOutDto.Details.First().FullName}】采购订单：{sOutDto.MakerName}。";
            }

            return sOutDto;
        }
    }
}
