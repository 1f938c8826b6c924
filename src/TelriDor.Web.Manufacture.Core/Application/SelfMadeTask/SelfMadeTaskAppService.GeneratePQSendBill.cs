/*
 * Turns selected lines of self-made task bills into production inspection send bills, and returns
 * one result entry for each failure and for each generated bill. Each distinct task is loaded,
 * rejected unless audited, and cut down to lines that need inspection and still have uninspected
 * quantity. The kept lines are grouped either per task or merged across tasks, by warehouse and
 * return warehouse, and merged groups are split into batches of CollectCount rows. Each group
 * becomes a save DTO with a fresh bill code. All of them go to the send bill service in a single
 * batch call, as drafts unless auto audit is set.
 */
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Languages;
using TelriDor.Web.Logger;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    /// <summary>
    /// 自制任务单表 实现
    /// </summary>
    public partial class SelfMadeTaskAppService : BillBaseAppProvider, ISelfMadeTaskAppService
    {
        /// <summary>
        /// 生成生产送检单
        /// </summary>
        /// <param name="toPQSendParams"></param>
        /// <returns></returns>
        public List<GenBillOutputPro> GenerateSelfMadePQSendBill(SelfMadeTaskToSelfMadePQSendParams toPQSendParams)
        {
            // Failures from every stage and the successes of the final batch call are gathered
            // here, so the caller gets mixed entries in one list.
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();//生成单据返回的结果
            // A null parameter object or an empty detail list ends the call with one failure entry
            // and nothing loaded.
            if (toPQSendParams == null)
            {
                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = "参数错误。" });
                return result;
            }
            if (toPQSendParams.Details == null || !toPQSendParams.Details.Any())
            {
                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = $"数据不能为空" });
                return result;
            }

            List<SelfMadePQSendBill_SaveDto> addSaveDtos = new List<SelfMadePQSendBill_SaveDto>();
            List<SelfMadeTaskOrderIndex_LoadBillDto> billDatas = new List<SelfMadeTaskOrderIndex_LoadBillDto>();
            List<SelfMadeTaskOrderIndex_LoadBillDto> billGroupDatas = new List<SelfMadeTaskOrderIndex_LoadBillDto>();

            //查询单据
            var taskIds = toPQSendParams.Details.Select(d => d.BillNumberID).Distinct();
            // Each task is loaded once, even when several selected details share its BillNumberID.
            foreach (var id in taskIds)
            {
                var billData = LoadBill(new LoadBillInputDto { BillNumberID = id, BillType = BillType.SELFMADE_TASKBILL_VCHTYPE });
                // An unaudited task adds a failure naming its code and is skipped, while the
                // remaining tasks are still processed.
                if (!billData.IfAudit) { result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotAudit, billData.BillCode) }); continue; }

                //过滤需要生成检验单的行
                billData.Products = billData.Products.Where(d => d.TaskIsNeedProdInspection && d.ReachQty - d.QPQty > 0).ToList();
                // With ShowType "0", lines whose SID appears among this task's selected details
                // are removed, so only the task's other eligible lines are kept.
                if (toPQSendParams.ShowType == "0") { var ids = toPQSendParams.Details.Where(d => d.BillNumberID == id).Select(d => d.SID); billData.Products = billData.Products.Where(d => !ids.Contains(d.SID)).ToList(); }
                //验证过滤了以后是否存在明细可以生成检验单
                if (billData.Products.Any())
                {
                    // GeneratedQuantity keeps the full arrived quantity, and ReachQty becomes
                    // what is still uninspected, e.g. arrived 10 with 4 inspected gives
                    // GeneratedQuantity 10 and ReachQty 6. That remainder becomes each
                    // detail's Qty.
                    billData.Products.ForEach(d =>
                    {
                        d.GeneratedQuantity = d.ReachQty;
                        d.ReachQty = d.ReachQty - d.QPQty;
                    });
                    // Only tasks with at least one line left reach grouping; the others add a
                    // NotGenData failure.
                    billDatas.Add(billData);
                }
                else result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, billData.BillCode) });
            }

            // If no task survived the filters, the call ends with just the failures gathered so
            // far.
            if (!billDatas.Any()) { return result; };

            //分组信息
            if (toPQSendParams.GenBillType == GenBillType.OneByOne)
            {
                foreach (var data in billDatas)
                {
                    // In this mode each task yields one bill per distinct pair of WHID and return
                    // warehouse, and a null return warehouse is grouped together with zero.
                    foreach (var groupData in data.Products.GroupBy(d => new { d.WHID, taskRebackWHID = d.TaskRebackWHID ?? 0 }))
                    {
                        List<SelfMadeTaskBill_Product_LoadBillDto> group = groupData.ToList().Select(d => d).ToList();
                        // The clone keeps the task's own header, including its EID and DID. It
                        // then gets only this group's lines and the first line's WID, or 0 when
                        // the group has no line.
                        SelfMadeTaskOrderIndex_LoadBillDto groupBillData = ObjectClone.Clone(data);
                        SelfMadeTaskBill_Product_LoadBillDto groupBillDataProduct = group.FirstOrDefault();
                        groupBillData.WID = groupBillDataProduct?.WID ?? 0;
                        groupBillData.WFullName = groupBillDataProduct?.WFullname;
                        groupBillData.Products = group;
                        billGroupDatas.Add(groupBillData);
                    }
                }
            }
            else
            {
                // The other mode merges lines from all tasks by warehouse and return warehouse,
                // then cuts each group into batches of CollectCount.
                // A CollectCount of zero means the caller left it unset, so the user's configured
                // maximum row count is used, as the dispatch bill's generate does.
                if (toPQSendParams.CollectCount == 0)
                {
                    toPQSendParams.CollectCount = TelriDor.Web.Config.UserConfigSetting.BillMaxCount;
                }
                // Lines from all loaded tasks are pooled here, so one bill can hold lines from
                // different tasks that share the same warehouse pair.
                foreach (var item in billDatas.SelectMany(d => d.Products).GroupBy(d => new { d.WHID, TaskRebackWHID = d.TaskRebackWHID ?? 0 }))
                {
                    SelfMadeTaskBill_Product_LoadBillDto loadBillDataProduct = item.FirstOrDefault();
                    // The header comes from the first loaded task whose WHID matches the group's
                    // first line, or else the line's own task, and is changed in place. Later
                    // groups that match the same task overwrite those fields, so each batch is
                    // cloned right after they are set.
                    var groupBillData = billDatas.FirstOrDefault(d => d.WHID == loadBillDataProduct.WHID) ?? billDatas.First(d => d.BillNumberID == loadBillDataProduct.BillNumberID);
                    groupBillData.WID = loadBillDataProduct.WID; groupBillData.WFullName = loadBillDataProduct.WFullname;
                    // A positive EID or DID in the parameters overrides the header for every
                    // group; otherwise the values come from the group's first line.
                    if (toPQSendParams.EID > 0) { groupBillData.EID = toPQSendParams.EID; groupBillData.EFullName = toPQSendParams.EFullName; } else { groupBillData.EID = loadBillDataProduct.EID; groupBillData.EFullName = loadBillDataProduct.EFullName; }
                    if (toPQSendParams.DID > 0) { groupBillData.DID = toPQSendParams.DID; groupBillData.DFullName = toPQSendParams.DFullName; } else { groupBillData.DID = loadBillDataProduct.DID; groupBillData.DFullName = loadBillDataProduct.DFullName; }

                    //采集数量分单
                    var groupDatas= item.Select(d => d).ToList();
                    // A group with fewer rows than CollectCount goes into a single bill; for
                    // example, 7 rows with a CollectCount of 10 give one bill of 7 rows.
                    if (groupDatas.Count() < toPQSendParams.CollectCount) //数量小于采集数量,不分单返回
                    {
                        SelfMadeTaskOrderIndex_LoadBillDto model = ObjectClone.Clone(groupBillData);
                        model.Products = groupDatas;
                        billGroupDatas.Add(model);
                        continue;
                    }


                    //大于采集数量,根据采集数量进行分单
                    var pageNum = (int)Math.Ceiling(((double)groupDatas.Count() / toPQSendParams.CollectCount));
                    // The page count rounds up, so 25 rows with a CollectCount of 10 give three
                    // pages of 10, 10 and 5 rows, and exactly 10 rows give one page.
                    for (int i = 0; i < pageNum; i++)
                    {
                        // Each page gets its own clone of the header, and its own slice of rows as
                        // Products.
                        SelfMadeTaskOrderIndex_LoadBillDto model = ObjectClone.Clone(groupBillData);
                        model.Products = groupDatas.Skip(i * toPQSendParams.CollectCount).Take(toPQSendParams.CollectCount).ToList();
                        billGroupDatas.Add(model);
                    }
                }
            }
            billDatas = null;

            //生产保存单据
            foreach (var dtData in billGroupDatas)
            {
                // A group without a WID cannot become a send bill, so it adds a NotWID failure
                // naming the task code and is skipped.
                if (dtData.WID == 0) { result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotWID, dtData.BillCode) }); continue; }

                // BillDate, SID and MakerName come from the task header, Maker comes from the
                // caller's id, and Draft starts true. The Comment names the task code, the first
                // line's product name and the user. Each detail's Qty is the uninspected remainder
                // set earlier, and ShowOrder steps by 5, giving 0, 5 and 10 for three lines.
                SelfMadePQSendBill_SaveDto saveDto = new SelfMadePQSendBill_SaveDto()
                {
                    BillType = BillType.SELFMADE_PQSENDBILL_VCHTYPE,
                    BillDate = dtData.BillDate,
                    SID = dtData.SID,
                    WID = dtData.WID,
                    WFullName = dtData.WFullName,
                    EID = dtData.EID,
                    EFullName = dtData.EFullName,
                    DID = dtData.DID,
                    DFullName = dtData.DFullName,
                    ImportType = -888,//导入标志
                    MakerName = dtData.MakerName,
                    Comment = string.Format(App_Lang.Applocation_Bill_Generate_Comment, BillTypeOfTable.GetBillName(BillType.SELFMADE_TASKBILL_VCHTYPE), dtData.BillCode, dtData.Products.FirstOrDefault().FullName, BillTypeOfTable.GetBillName(BillType.SELFMADE_PQSENDBILL_VCHTYPE), toPQSendParams.UserName),
                    Explain = "",
                    Maker = (int)toPQSendParams.UserId,
                    Draft = true,
                    //生成数量取到货数量
                    Details = dtData.Products.Select((problem, index) => new SelfMadePQSendBillDetail_SaveDto
                    {
                        STID = problem.STID,
                        SID = problem.SID,
                        WSID = problem.WSID,
                        PID = problem.PID,
                        WHID = problem.WHID,
                        TaskRebackWHID = problem.TaskRebackWHID,
                        Remarks = problem.Remarks,
                        GenerateType = (int)toPQSendParams.GenBillType,
                        Qty = problem.ReachQty,
                        ShowOrder = index * 5,
                    }).ToList()
                };

                if (saveDto.Details.Any())
                {
                    // A bill code is requested only for bills that have details. It is based on
                    // the current time, not on the task's BillDate.
                    saveDto.BillCode = billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity
                    {
                        BillType = BillType.SELFMADE_PQSENDBILL_VCHTYPE,
                        BillDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        WFullName = dtData.WFullName,
                        DFullName = dtData.DFullName,
                        EFullName = dtData.EFullName,
                        KFullName = "",
                        SID = dtData.SID,
                        MakerName = dtData.MakerName,
                        NeedUpdateCodeSeed = true
                    });
                    addSaveDtos.Add(saveDto);
                    continue;
                }
                // A group whose detail list came out empty adds a NotGenData failure instead of a
                // save DTO.
                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, dtData.BillCode) });
            }

            if (toPQSendParams.IsAutoAudit)
            {
                // Auto audit clears Draft on every prepared bill before the batch call.
                addSaveDtos.ForEach(d => d.Draft = false);
            }

            try
            {
                //批量生成生产送检单
                if (addSaveDtos.Any())
                {
                    // All prepared bills go through one GenerateBill call under the caller's user
                    // id, logged as an add operation.
                    BillBatchHandleResult handleResult = this.selfMadePQSendBillAppService.GenerateBill(addSaveDtos, (int)toPQSendParams.UserId, BillOperationLog.BillOperationType.Add);

                    // Each string in MetaData becomes a success entry. When MetaData is not a
                    // non-empty list of strings, the handler's Message is added as a single
                    // failure.
                    var metaData = handleResult.MetaData as List<string>;
                    if (metaData != null && metaData.Count > 0)
                    {
                        result.AddRange(metaData.Select(d => new GenBillOutputPro { Result = GenBillOutputStatus.Success, data = d }));
                    }
                    else
                    {
                        result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = handleResult.Message });
                    }

                    return result;
                }
            }
            catch (Exception e)
            {
                // An exception from the batch call is logged, and the failure entry carries the
                // returned error id when the logger gives one.
                string errorId = Logger.Error($"生成生产送检单失败!", e);
                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SELFMADE_PQSENDBILL_VCHTYPE)) + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty) });
            }

            // Reached when nothing was prepared for saving or after an exception, returning only
            // the failures collected.
            return result;
        }




    }
}
