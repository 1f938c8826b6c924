/*
 * Turns an audited self-made task bill into a self-made ticket bill, and checks whether a task
 * bill can produce downstream bills. GenerateSelfMadeTicketBill loads the task bill and stops
 * early if it is missing, unaudited or has no product rows with ProcedureType 1. Otherwise it
 * builds a new ticket from selfMadeTicketAppService.NewBill, copies header fields and the
 * user-defined index, gets a bill code, and creates one detail row per eligible product for its
 * unreported quantity. It then links the user-defined detail rows to the new row indexes, saves
 * the ticket and records an operation log. The five Check methods each call CheckSelfMadeTaskBill
 * first and return its result if it fails, then apply their own row filters and return an error
 * ResultOutput when no row qualifies. Failures come back as result objects: exceptions are caught,
 * logged, and the logger's exception id is added to the message when there is one.
 */
using Galbenia.AutoMappers;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.BillPublicService.UserDefine.Dto;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    /// <summary>
    /// 标题：自制任务单应用服务接口实现 
    /// 说明：自制任务单应用服务接口实现。
    /// </summary>
    public partial class SelfMadeTaskAppService : BillBaseAppProvider, ISelfMadeTaskAppService
    {
        /// <summary>
        /// 生单借口
        /// </summary>
        /// <param name="billnumberID">单据id</param>
        /// <param name="IfReport">是否报表生单</param>
        /// <returns></returns>
        public BillResultOutput GenerateSelfMadeTicketBill(long billnumberID, bool IfReport = false)
        {
            //过程控制;
            try
            {
                // The task bill is loaded with the task bill type; the same input variable is
                // reassigned later to request a new ticket.
                LoadBillInputDto input = new LoadBillInputDto {
                    BillNumberID = billnumberID,
                    BillType = Models.BillType.SELFMADE_TASKBILL_VCHTYPE
                };
                var billDto = LoadBill(input);
                // A loaded DTO whose BillNumberID is 0 counts as a missing bill, and an error
                // result is returned rather than an exception.
                if (billDto.BillNumberID == 0)
                {
                    return new BillResultOutput(new BillHandleResult
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = "单据不存在，无法生单!"
                    });
                }

                // Only audited task bills may generate tickets.
                if (!billDto.IfAudit)
                {
                    return new BillResultOutput(new BillHandleResult
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = "单据未审核，无法生单!"
                    });
                }

                // Only product rows with ProcedureType 1 can become ticket rows. If there are
                // none, generation stops before any ticket is created.
                if (billDto.Products.Where(s => s.ProcedureType == 1).Count() <= 0)
                {
                    return new BillResultOutput(new BillHandleResult
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = "任务单均为启用工序流程管理产成品，无法生成工票，请确认后重试！"
                    });
                }

                // The task header is mapped to a user-defined index. The products are converted
                // through a JSON string into a separate list of user-defined detail DTOs, which
                // the loop after the details is built rewrites.
                var billIndex = billDto.MapTo<UserDefineBillIndexDto>();
                var billDetails = billDto.Products.ToJsonString().ToObject<List<UserDefineBillDetailDto>>();

                input = new LoadBillInputDto
                {
                    BillType = Models.BillType.SELFMADE_TICKET_VCHTYPE
                };

                // NewBill supplies the ticket's default header, including the BillDate used for
                // the bill code. Maker is copied explicitly after the mapping to the save DTO.
                SelfMadeTicketBillIndex_LoadBillDto SelfMadeTicketBillDto = selfMadeTicketAppService.NewBill(input);

                SelfMadeTicketBillIndex_SaveDto SelfMadeTicketBill = SelfMadeTicketBillDto.MapTo<SelfMadeTicketBillIndex_SaveDto>();

                SelfMadeTicketBill.Maker = SelfMadeTicketBillDto.Maker;

                SelfMadeTicketBill.BillType = Models.BillType.SELFMADE_TICKET_VCHTYPE;
                // Stock, employee and department ids and names come from the task bill and replace
                // the defaults from NewBill.
                SelfMadeTicketBill.SID = billDto.SID;
                SelfMadeTicketBill.SFullName = billDto.SFullName;
                SelfMadeTicketBill.EID = billDto.EID;
                SelfMadeTicketBill.EFullName = billDto.EFullName;
                SelfMadeTicketBill.DID = billDto.DID;
                SelfMadeTicketBill.DFullName = billDto.DFullName;

                // A BillNumberId of -1 and the ticket bill type make the copied user-defined index
                // belong to the new ticket instead of the source task bill.
                billIndex.BillNumberId = -1;
                billIndex.BillType = Models.BillType.SELFMADE_TICKET_VCHTYPE;

                SelfMadeTicketBill.UserDefineIndex = billIndex;
                SelfMadeTicketBill.Explain = billDto.Explain;
                SelfMadeTicketBill.ImportType = -593;


                // The code request is built from the task bill, but it carries the ticket type and
                // the ticket's BillDate. A code that turns out to be a duplicate is reported after
                // Save through MsgType.WithRecode.
                var codeInput = billDto.MapTo<BillCodeDto>();

                codeInput.BillType = Models.BillType.SELFMADE_TICKET_VCHTYPE;
                codeInput.BillDate = SelfMadeTicketBill.BillDate;
                SelfMadeTicketBill.BillCode = appService.GetBillCode(codeInput);

                //单据明细列表
                List<SelfMadeTicketBillDetail_SaveDto> details = new List<SelfMadeTicketBillDetail_SaveDto>();

                // The counter advances only when a row is added. This keeps __RowIndex and
                // ShowOrder contiguous from 0 even when products are skipped.
                var __RowIndex = 0;

                //单据关联数据处理列表
                foreach (var item in billDto.Products)
                {
                    // Products with any other ProcedureType are ignored here. They still appear in
                    // billDetails and are handled in the linking loop below.
                    if (item.ProcedureType == 1)
                    {
                        var detail = new SelfMadeTicketBillDetail_SaveDto();
                        // Stopped rows and fully reported rows are skipped. For example, Qty 10
                        // and ReportQty 4 give a row with 6 in every quantity field, while Qty 10
                        // and ReportQty 10 give 0, so the row is skipped.
                        if (!item.IsStop && !(item.Qty - item.ReportQty <= 0))
                        {
                            detail.PID = item.PID;
                            detail.FullName = item.FullName;
                            detail.UserCode = item.UserCode;
                            detail.ItemID = item.ItemID;
                            detail.GoodsNumber = item.GoodsNumber.AsEmptyIfNull();
                            detail.Qty = item.Qty - item.ReportQty;
                            detail.QualifiedQty = item.Qty - item.ReportQty;
                            detail.ReportQty = item.Qty - item.ReportQty;
                            detail.MQty = item.Qty - item.ReportQty;
                            detail.MQualifiedQty = item.Qty - item.ReportQty;
                            detail.MReportQty = item.Qty - item.ReportQty;
                            detail.UID = item.UID;
                            detail.WID = item.WID;
                            detail.EID = item.EID;
                            detail.IsBaseUnitID = item.IsBaseUnitID;
                            // The main unit is the row's own unit with rate 1, so the M-prefixed
                            // quantities equal the base quantities above.
                            detail.MUID = item.UID;
                            detail.MUnitRate = 1;
                            detail.BID = item.ClientBID;
                            // These three source fields (task bill number, type and row id) are
                            // the key the user-defined rows are matched on below.
                            detail.FromBillNumberID = (int)item.BillNumberID;
                            detail.FromBilltype = item.BillType;
                            detail.FromBillID = item.ID;
                            detail.Remarks = item.Remarks;
                            detail.__RowIndex = __RowIndex;
                            detail.ShowOrder = __RowIndex;
                            detail.SID = 2;

                            __RowIndex++;
                            details.Add(detail);
                        }

                    }
                }

                // ProcedureType 1 rows may exist but all be stopped or fully reported, which
                // leaves nothing to save.
                if (details.Count <= 0)
                {
                    return new BillResultOutput(new BillHandleResult
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = "无可生成工票数据，生单失败！"
                    });
                }

                SelfMadeTicketBill.Details = details;

                // Every user-defined row is retyped as a ticket row with ID -1. Rows with InOrOut
                // 0 are also tied to the generated detail that has the same source type, bill
                // number and row id, taking its __RowIndex, or -1 when that product produced no
                // ticket row.
                foreach (UserDefineBillDetailDto item in billDetails)
                {
                    if (item.InOrOut == 0)
                    {
                        //自定义源单要关联行号
                        var fromReleted = details.FirstOrDefault(s =>
                        s.FromBilltype == (int)item.BillType.Value && s.FromBillNumberID == item.BillNumberId
                        && s.FromBillID == item.ID);

                        if (fromReleted != null)
                        {
                            item.__RowIndex = fromReleted.__RowIndex;
                        }
                        else {
                            item.__RowIndex = -1;
                        }
                    }
                    item.BillType = Models.BillType.SELFMADE_TICKET_VCHTYPE;
                    item.ID = -1;
                }

                SelfMadeTicketBill.UserDefineDetail = billDetails.ToList();

                // A TenantId still 0 after NewBill and the mapping is filled from the current
                // session before saving.
                if (SelfMadeTicketBill.TenantId == 0)
                {
                    SelfMadeTicketBill.TenantId = SessionManager.TenantId;
                }

                // The operation log is written whatever Save returns. The operation type depends
                // on IfReport, which distinguishes report-driven generation from generation from a
                // single bill.
                var billResult = selfMadeTicketAppService.Save(SelfMadeTicketBill);

                BillOperationLogHandler.RecordBillOperationLog(billResult.Result.BillNumberid, (int)Models.BillType.SELFMADE_TICKET_VCHTYPE, "dbo.Bill_SelfMadeTicketIndex", true, IfReport ? BillOperationType.TaskReportAutoAdd : BillOperationType.TaskAutoAdd);

                // Only OK and duplicate-code results get their message rewritten to include the
                // bill code; any other result type is returned with Save's own message.
                if (billResult.Result.Type == MsgType.WithOk)
                {
                    billResult.Result.Message = string.Format("已生成工票【{0}】！", SelfMadeTicketBill.BillCode);
                }

                if (billResult.Result.Type == MsgType.WithRecode)
                {
                    billResult.Result.Message = string.Format("本操作将造成【{0}】单据编号重复，此次生单失败！", SelfMadeTicketBill.BillCode);
                }

                return billResult;
            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException already carries a handle result, so that result is
                // returned as it is after logging with the bill id.
                base.Logger.Error("任务单生成工票失败:billnumberid:" + billnumberID.ToString(), ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Any other exception becomes a generic failure, with the logger's exception id
                // appended when it is not empty.
                var exceptionId = base.Logger.Error("单据生成异常", ex);
                return BillResultOutput.Failed("任务单生成派工票失败！" + (string.IsNullOrEmpty(exceptionId) ? string.Empty : "异常ID：" + exceptionId));
            }
        }

        /// <summary>
        /// 检查是否具备生工票条件
        /// </summary>
        /// <param name="billnumberID">单据id</param>
        /// <returns></returns>
        public ResultOutput CheckGenSelfMadeTicketBill(long billnumberID)
        {
            // The same result object is returned untouched when every check passes.
            var result = new ResultOutput();
            try
            {
                SelfMadeTaskOrderIndex_LoadBillDto billDto = null;

                //检查是否具备生工票条件;
                ResultOutput taskResult = CheckSelfMadeTaskBill(billnumberID, Models.BillType.SELFMADE_TASKBILL_VCHTYPE, out billDto);
                // CheckSelfMadeTaskBill fills billDto through its out parameter. On failure its
                // result is returned at once, so billDto is read only after a successful check.
                if (!taskResult.IsSuccess())
                {
                    return taskResult;
                }

                // The ticket checks run in two stages: first whether any ProcedureType 1 row
                // exists, then whether one of them still has work left.
                if (billDto.Products.Where(s => s.ProcedureType == 1).Count() <= 0)
                {
                    result.Error("任务单均为启用工序流程管理产成品，无法生成工票，请确认后重试！");
                    return result;
                }

                // This mirrors the row filter in GenerateSelfMadeTicketBill. A ProcedureType 1 row
                // that is not stopped and has Qty 5 and ReportQty 3 passes, while the same row
                // with ReportQty 5 does not.
                if (billDto.Products.Where(a => a.ProcedureType == 1 && !a.IsStop && a.Qty - a.ReportQty > 0).Count() <= 0)
                {
                    result.Error("已报工完成，无需生单！");
                    return result;
                }
                return result;
            }
            catch (Exception ex)
            {
                var exceptionId = base.Logger.Error("单据生成异常", ex);
                result.Error("任务单生成工票失败！" + (string.IsNullOrEmpty(exceptionId) ? string.Empty : "异常ID：" + exceptionId));
                return result;
            }
        }

        /// <summary>
        /// 检查是否具备生送检单条件
        /// </summary>
        /// <param name="billnumberID">单据id</param>
        /// <returns></returns>
        public ResultOutput CheckGenSelfMadePQSendBill(long billnumberID)
        {
            var result = new ResultOutput();
            try
            {
                SelfMadeTaskOrderIndex_LoadBillDto billDto = null;

                //检查是否具备生送检单条件;
                ResultOutput taskResult = CheckSelfMadeTaskBill(billnumberID, Models.BillType.SELFMADE_TASKBILL_VCHTYPE, out billDto);
                if (!taskResult.IsSuccess())
                {
                    return taskResult;
                }

                // A task bill already marked as send-inspection done at header level is rejected
                // before any rows are looked at.
                if (billDto.IsPQDone)
                {
                    result.Error("任务单已完成送检，无需生单！");
                    return result;
                }

                // Rows eligible for a send-inspection bill are ProcedureType 1, not stopped, not
                // yet inspected, and PQType 1 or 2.
                if (billDto.Products.Where(a => a.ProcedureType == 1 && !a.IsStop && !a.IsPQDone && (a.PQType == 1 || a.PQType == 2)).Count() <= 0)
                {
                    result.Error("无可生成送检单数据，生单失败！");
                    return result;
                }

                // The same eligible rows are grouped by WID. More than one group means several
                // workshops, which generation from a single bill rejects while pointing to
                // generation from the report. For example, eligible rows in workshops 3 and 3
                // pass, but 3 and 4 fail.
                if (billDto.Products.Where(a => a.ProcedureType == 1 && !a.IsStop && !a.IsPQDone && (a.PQType == 1 || a.PQType == 2)).ToLookup(a => a.WID).Count() > 1)
                {
                    result.Error("车间不一致，不能单据生单，请到报表生单！");
                    return result;
                }
                return result;
            }
            catch (Exception ex)
            {
                var exceptionId = base.Logger.Error("单据生成异常", ex);
                result.Error("任务单生成送检失败！" + (string.IsNullOrEmpty(exceptionId) ? string.Empty : "异常ID：" + exceptionId));
                return result;
            }
        }

        /// <summary>
        /// 检查是否具备生领料检单条件
        /// </summary>
        /// <param name="billnumberID">单据id</param>
        /// <returns></returns>
        public ResultOutput CheckGenSelfMadeMaterialBill(long billnumberID)
        {
            var result = new ResultOutput();
            try
            {
                SelfMadeTaskOrderIndex_LoadBillDto billDto = null;

                //检查是否具备生领料单条件;
                ResultOutput taskResult = CheckSelfMadeTaskBill(billnumberID, Models.BillType.SELFMADE_TASKBILL_VCHTYPE, out billDto);
                if (!taskResult.IsSuccess())
                {
                    return taskResult;
                }

                // The material check uses the Details rows, not the products. One unstopped row
                // whose MaterialQty is below Qty is enough; with Qty 5 and MaterialQty 5 the row
                // does not count.
                if (billDto.Details.Where(a => !a.IsStop && a.MaterialQty < a.Qty).Count() <= 0)
                {
                    result.Error("已领料完成，无需生单！");
                    return result;
                }

                return result;
            }
            catch (Exception ex)
            {
                var exceptionId = base.Logger.Error("单据生成异常", ex);
                result.Error("任务单生成领料失败！" + (string.IsNullOrEmpty(exceptionId) ? string.Empty : "异常ID：" + exceptionId));
                return result;
            }
        }

        /// <summary>
        /// 检查是否具备生退料单条件
        /// </summary>
        /// <param name="billnumberID">单据id</param>
        /// <returns></returns>
        public ResultOutput CheckGenSelfMadeMaterialBackBill(long billnumberID)
        {
            var result = new ResultOutput();
            try
            {
                SelfMadeTaskOrderIndex_LoadBillDto billDto = null;

                //检查是否具备生退料单条件;
                ResultOutput taskResult = CheckSelfMadeTaskBill(billnumberID, Models.BillType.SELFMADE_TASKBILL_VCHTYPE, out billDto);
                if (!taskResult.IsSuccess())
                {
                    return taskResult;
                }

                // A return is possible only for unstopped rows flagged IsMaterialRefer that still
                // hold drawn material not yet used. For example, MaterialQty 8 and UseQty 3 leave
                // 5, so the row qualifies.
                if (billDto.Details.Where(a => !a.IsStop && a.IsMaterialRefer && a.MaterialQty - a.UseQty > 0).Count() <= 0)
                {
                    result.Error("没有领料，无需退料！");
                    return result;
                }

                return result;
            }
            catch (Exception ex)
            {
                var exceptionId = base.Logger.Error("单据生成异常", ex);
                result.Error("任务单生成退料失败！" + (string.IsNullOrEmpty(exceptionId) ? string.Empty : "异常ID：" + exceptionId));
                return result;
            }
        }

        /// <summary>
        /// 检查是否具备生完工验收单条件
        /// </summary>
        /// <param name="billnumberID">单据id</param>
        /// <returns></returns>
        public ResultOutput CheckGenSelfMadeReceiveBill(long billnumberID)
        {
            var result = new ResultOutput();
            try
            {
                SelfMadeTaskOrderIndex_LoadBillDto billDto = null;

                //检查是否具备生完工验收单条件;
                ResultOutput taskResult = CheckSelfMadeTaskBill(billnumberID, Models.BillType.SELFMADE_TASKBILL_VCHTYPE, out billDto);
                if (!taskResult.IsSuccess())
                {
                    return taskResult;
                }
                // A task bill already marked as received at header level is rejected before any
                // rows are looked at.
                if (billDto.IsReceive)
                {
                    result.Error("任务单已完工，无需生单！");
                    return result;
                }
                // Rows eligible for completion acceptance are the complement of the
                // send-inspection rows in PQType: the PQType must be neither 1 nor 2. They must
                // also be ProcedureType 1, not stopped and not yet received.
                if (billDto.Products.Where(a => !a.IsReceive && !a.IsStop && a.ProcedureType == 1 && a.PQType != 1
                 && a.PQType != 2).Count() <= 0)
                {
                    result.Error("无可生成完工验收单数据，无需生单！");
                    return result;
                }
                return result;
            }
            catch (Exception ex)
            {
                // As in the other checks, an exception becomes an error result that carries the
                // logger's exception id when there is one.
                var exceptionId = base.Logger.Error("单据生成异常", ex);
                result.Error("任务单生成完工验收单失败！" + (string.IsNullOrEmpty(exceptionId) ? string.Empty : "异常ID：" + exceptionId));
                return result;
            }
        }
    }
}
