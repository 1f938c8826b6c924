/*
 * Builds and saves a dispatch bill from an audited self-made task bill. The task bill is loaded
 * and rejected if it is missing, unaudited, or has no products with ProcedureType 2 or 3. Its
 * header fields, a new bill code, the undispatched product quantities and their matching procedure
 * rows are then copied into a dispatch save DTO. User-defined index and detail records are
 * re-pointed at the new rows through __RowIndex, and the bill is saved through
 * selfMadeDispatchAppService. The save is logged; on success a mini-program message is sent and,
 * when configured and pre-audited, a hand-over bill is created, while failures return as
 * BillResultOutput instead of propagating.
 */
using System;
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.CommonModules.MiniProgram;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using UserDefine = TelriDor.Web.BillPublicService.UserDefine;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    public partial class SelfMadeTaskAppService : BillBaseAppProvider, ISelfMadeTaskAppService
    {
        /// <summary>
        /// 生成派工单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        public BillResultOutput GenerateSelfMadeDispatchBill(long billnumberID,int IfAudit=0,bool IfReport=false)
        {
            try
            {
                // Loads the source task bill by number and type; a result whose BillNumberID is 0
                // is treated as not found below.
                LoadBillInputDto ComdditiLoadBillInputDto = new LoadBillInputDto();
                ComdditiLoadBillInputDto.BillNumberID = billnumberID;
                ComdditiLoadBillInputDto.BillType = BillType.SELFMADE_TASKBILL_VCHTYPE;
                SelfMadeTaskOrderIndex_LoadBillDto jageorder = LoadBill(ComdditiLoadBillInputDto);
                if (jageorder.BillNumberID == 0)
                {
                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = "单据不存在，无法生单!",
                    });
                }
                if (!jageorder.IfAudit)
                {
                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = "单据未审核，无法生单!",
                    });
                }
                // Only products with ProcedureType 2 or 3 can become dispatch rows, matching the
                // filter in the product loop further down.
                if(jageorder.Products.Where(s=>s.ProcedureType==2||s.ProcedureType==3).Count()<=0)
                {
                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = "任务单无启用工序流程管理产成品，无法生成派工单，请确认后重试！",
                    });
                }
                // The user-defined header is mapped from the task header. Detail records are built
                // by round-tripping products and then procedures through JSON into
                // UserDefineBillDetailDto, so product records come first in the sequence.
                var userdefineDto = jageorder.MapTo<SelfMadeTaskOrderIndex_LoadBillDto, UserDefine.Dto.UserDefineBillIndexDto>();
                IEnumerable<UserDefine.Dto.UserDefineBillDetailDto> userdefineDetails = new List<UserDefine.Dto.UserDefineBillDetailDto>();
                // ToObject yields concrete lists, so edits made to these items in the loop near
                // the end are still present when ToList enumerates the concatenation again.
                userdefineDetails = userdefineDetails.Concat(jageorder.Products.ToJsonString().ToObject<List<UserDefine.Dto.UserDefineBillDetailDto>>());
                userdefineDetails = userdefineDetails.Concat(jageorder.Procedure.ToJsonString().ToObject<List<UserDefine.Dto.UserDefineBillDetailDto>>());

                LoadBillInputDto Comddi = new LoadBillInputDto();
                Comddi.BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE;
                // NewBill supplies the dispatch bill defaults, such as maker and bill date; they
                // are mapped into the save DTO before the task header values overwrite the source
                // fields.
                var dto = selfMadeDispatchAppService.NewBill(Comddi);
                var bill = dto.MapTo<SelfMadeDispatchBillIndex_LoadBillDto, SelfMadeDispatchBillIndex_SaveDto>();
                bill.Maker = dto.Maker;
                bill.BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE;
                bill.SID = jageorder.SID;//单据来源
                bill.SFullName = jageorder.SFullName;
                bill.WID = jageorder.WID;
                bill.WFullName = jageorder.WFullName;
                bill.EID = jageorder.EID;
                bill.EFullName = jageorder.EFullName;
                bill.DID = jageorder.DID;
                bill.DFullName = jageorder.DFullName;
                // The copied user-defined header gets BillNumberId -1 and the dispatch bill type,
                // the same values later applied to every detail record, so it no longer refers to
                // the task bill.
                userdefineDto.BillNumberId = -1;
                userdefineDto.BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE;
                bill.UserDefineIndex = userdefineDto;
                bill.Explain = jageorder.Explain;
                bill.ImportType = -594;
                bill.CurrentEID = SessionManager.EID;

                // The code is requested with the task header's mapped fields but the dispatch bill
                // type and the new bill's date.
                BillCodeDto codeDto = jageorder.MapTo<SelfMadeTaskOrderIndex_LoadBillDto, BillCodeDto>();
                codeDto.BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE;
                codeDto.BillDate = bill.BillDate;
                bill.BillCode = appService.GetBillCode(codeDto);

                // The bill is saved pre-audited only when the caller passes IfAudit 1 and
                // IfBillCode is on; otherwise the audit fields keep their NewBill defaults.
                if (IfAudit == 1 && UserConfigSetting.IfBillCode)
                {
                    bill.IfAudit = IfAudit;
                    bill.AuditTime = DateTime.Now;
                    bill.Auditor = SessionManager.EID;
                }
                // One counter feeds both ShowOrder and __RowIndex; the user-defined records are
                // later matched to rows through __RowIndex.
                int RowIndex = 0;
                var Details = new List<SelfMadeDispatchBillDetail_SaveDto>();
                foreach (var item in jageorder.Products)
                {
                    if (item.ProcedureType == 2 || item.ProcedureType == 3)
                    {
                        var d = new SelfMadeDispatchBillDetail_SaveDto();
                        // Rows with nothing left to dispatch or that are stopped are skipped
                        // before RowIndex advances, so indexes stay contiguous. For example, Qty
                        // 10 with DispatchQty 10 is skipped, while Qty 10 with DispatchQty 4 gives
                        // a row with Qty 6.
                        if (item.Qty - item.DispatchQty <= 0 || item.IsStop) continue;
                        d.PID = item.PID;
                        d.FullName = item.FullName;
                        d.UserCode = item.UserCode;
                        d.ItemID = item.ItemID;
                        d.ItemName = item.ItemName;
                        d.GoodsNumber = item.GoodsNumber;
                        d.UID = item.UID;
                        d.ProcedureFlowID = item.ProcedureFlowID;
                        d.ProcedureType = item.ProcedureType;
                        d.Qty = item.Qty - item.DispatchQty;
                        d.FloatUID = item.FloatUID;
                        d.FloatUnitRate = item.FloatUnitRate;
                        // A rate of 0 would divide by zero, so the task's FloatQty is copied as
                        // is. Otherwise the remaining quantity is divided by the rate and rounded:
                        // 6 remaining at rate 2 gives 3.
                        d.FloatQty = item.FloatUnitRate == 0 ? item.FloatQty : RountDigit((item.Qty - item.DispatchQty) / item.FloatUnitRate, DigitType.Qty);//计量数量
                        d.SelfMadeType = item.SelfMadeType;
                        d.StartDate = item.StartDate;
                        d.EndDate = item.EndDate;
                        d.EID = item.EID;
                        d.BID = item.ClientBID;
                        d.UsedDays = item.TaskTime;
                        d.WID = item.WID;
                        // The three FromBill fields point back to the task product row; the
                        // user-defined detail loop matches on exactly these values.
                        d.FromBillNumberID = (int)item.BillNumberID;
                        d.FromBilltype = item.BillType;
                        d.FromBillID = item.ID;
                        d.Remarks = item.Remarks;
                        d.RelativeProductRowID = item.RelativeProductRowID;
                        d.ShowOrder = RowIndex;
                        d.__RowIndex = RowIndex;
                        d.StopReason = "";
                        d.SID = 2;
                        RowIndex++;
                        Details.Add(d);
                    }
                }
                // This check can still fail after the ProcedureType check above, when every
                // eligible product is fully dispatched or stopped.
                if (Details.Count <= 0)
                {
                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = "无可生成派工单产成品！",
                    });
                }
                bill.Details = Details; 
                RowIndex = 0;
                var ProcedureFlows = new List<SelfMadeDispatchBillProcedureFlow_SaveDto>();
                // A procedure row is kept only if its RelativeProductRowID matches a detail
                // created above, so procedures of skipped products are dropped. RowIndex restarts
                // at 0 for this list.
                foreach (var item in jageorder.Procedure)
                {
                    var p = new SelfMadeDispatchBillProcedureFlow_SaveDto();
                    var orderdetail = Details.FirstOrDefault(s => s.RelativeProductRowID == item.RelativeProductRowID);
                    if (orderdetail == null || orderdetail.ProcedureType == 1) continue;
                    p.PID = item.PID;
                    p.FullName = item.FullName;
                    p.UserCode = item.UserCode;
                    p.ProcedureID = item.ProcedureID;
                    p.NextProcedureID = item.NextProcedureID;
                    p.ProcedureSource = item.ProcedureSource;
                    p.WorkGroupID = item.WorkGroupID;
                    p.WID = item.WID;
                    // The procedure quantity comes from the procedure row's own Productqty minus
                    // DispatchQty, not from the product detail's remaining quantity.
                    p.Qty = item.Productqty - item.DispatchQty;
                    p.StartDate = item.StartDate;
                    p.EndDate = item.EndDate;
                    p.PricingType = item.PricingType;
                    p.Salary = item.Salary;
                    p.SalaryHor = item.SalaryHor;
                    p.AllowOverMove = item.AllowOverMove == 1 ? true : false;
                    p.EID = item.EID;
                    p.EquipmentID = item.EquipmentID;
                    p.Remarks = item.Remarks;
                    p.RelativeProductRowID = item.RelativeProductRowID;
                    p.ShowOrder = RowIndex;
                    p.__RowIndex = RowIndex;
                    p.FromBillType = item.BillType;
                    p.FromBillNumberID = (int)item.BillNumberID;
                    p.FromBillID = item.ID;
                    p.SID = 2;
                    RowIndex++;
                    ProcedureFlows.Add(p);
                }
                bill.ProcedureFlows = ProcedureFlows;
                // Records with InOrOut 0 are matched to Details, and records with InOrOut 2 to
                // ProcedureFlows, by source bill type, number and row ID. Each match takes over
                // the new row's __RowIndex, and records without a match get -1.
                foreach (var item in userdefineDetails)
                {
                    if (item.InOrOut == 0)
                    {
                        var userdetail = Details.FirstOrDefault(s => s.FromBilltype == (int)item.BillType && s.FromBillNumberID == item.BillNumberId && s.FromBillID == item.ID);
                        if (userdetail != null)
                            item.__RowIndex = userdetail.__RowIndex;
                        else
                            item.__RowIndex = -1;
                    }
                    if (item.InOrOut == 2)
                    {
                        var procedureflow = ProcedureFlows.FirstOrDefault(s => s.FromBillType == (int)item.BillType && s.FromBillNumberID == item.BillNumberId && s.FromBillID == item.ID);
                        if (procedureflow != null)
                            item.__RowIndex = procedureflow.__RowIndex;
                        else
                            item.__RowIndex = -1;
                        // Once matched, procedure-side records are stored on the dispatch bill
                        // with InOrOut 1 instead of 2.
                        item.InOrOut = 1;
                    }
                    // Every record, matched or not, is retyped to the dispatch bill, and its
                    // number and ID are set to -1 so it is not tied to task bill rows.
                    item.BillNumberId = -1;
                    item.BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE;
                    item.ID = -1;
                }
                bill.UserDefineDetail = userdefineDetails.ToList();

                // Falls back to the session tenant when the mapped defaults left TenantId at 0.
                if (bill.TenantId == 0)
                {
                    bill.TenantId = SessionManager.TenantId;
                }
                var billOutput = selfMadeDispatchAppService.Save(bill);
                // The log entry is written before the result type is checked, so it is recorded
                // whatever the save outcome. IfReport chooses between the report and the plain
                // automatic-add operation types.
                BillOperationLogHandler.RecordBillOperationLog(billOutput.Result.BillNumberid, (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE, "dbo.Bill_SelfMadeDispatchIndex", true,IfReport?BillOperationType.DispatchReportAutoAdd: BillOperationType.DispatchAutoAdd);
                if (billOutput.Result.Type == MsgType.WithOk)
                {
                    // On success the save message is replaced by one naming the generated bill
                    // code.
                    billOutput.Result.Message = string.Format("已生成派工单【{0}】！", bill.BillCode);
                    //派工发小程序消息
                    new SendMessage().PacketData(billOutput.Result.BillNumberid, (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
                    //生单自动转交
                    if(UserConfigSetting.AutoGenerateHandOverBill == 1 && IfAudit==1 && UserConfigSetting.IfBillCode)
                    {
                        // Uses the same audit condition as the pre-audit block plus the
                        // AutoGenerateHandOverBill flag. The service is resolved from the
                        // container, and its message is appended on a new line.
                        var resultdp = IocInstance.Resolve<SelfMadeDispatchDomainService>().CreateHandOverBill(billOutput.Result.BillNumberid,bill.SID,SessionManager.TenantId);
                        billOutput.Result.Message = $"{billOutput.Result.Message}\n{resultdp.Result.Message}";
                    }
                }
                if (billOutput.Result.Type == MsgType.WithRecode)
                {
                    // WithRecode means the bill code would be duplicated, and the returned message
                    // is replaced to say the generation failed.
                    billOutput.Result.Message = String.Format("本操作将造成【{0}】单据编号重复，此次生单失败！", bill.BillCode);
                }
                return billOutput;
            }
            catch (BillHandleResultException bex)
            {
                // A BillHandleResultException already carries a handle result, which is logged
                // with the bill number and returned unchanged.
                Logger.Error("任务单生成派工单失败:billnumberid:" + billnumberID,bex);
                return new BillResultOutput(bex.HandleResult);
            }
            catch (Exception ex)
            {
                string exceptionid = Logger.Error("单据生成异常", ex);
                // Any other exception becomes a generic failure, with the logger's exception ID
                // appended only when one was returned.
                return BillResultOutput.Failed("任务单生成派工单失败！"+(!string.IsNullOrEmpty(exceptionid) ? "异常ID：" + exceptionid : string.Empty));
            }
        }
    }
}
