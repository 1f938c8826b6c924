/*
 * Decides which rows of an audited dispatch bill can go into a PQ send bill, and saves a ticket
 * bill. CreatePQSendBill loads the dispatch bill through the resolved bill manager and trims its
 * rows in memory. It drops paused rows and their procedure flows, rows already PQ-done, and PQType
 * 0 or 3. It then keeps outsourced rows only when something has been handed over. A single
 * workshop and at least one row are required, and success carries the kept detail IDs in MetaData.
 * SaveTicketBill stamps tenant, operator and the generate flag on the DTO before saving through
 * the same manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JalviTec.ORM;

using Galbenia;
using System.Linq.Expressions;
using Galbenia.Dependency;
using System.Data;
using TelriDor;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Caches;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex
{
    public partial class SelfMadeDispatchDomainService : BillBaseDominService, ISelfMadeDispatchDomainService
    {
        public BillResultOutput CreatePQSendBill(long billnumberID)
        {
            try
            {
                // The manager is resolved by an empty key, as SaveTicketBill also does.
                var _thisBillManager = IocInstance.Resolve<ISelfMadeBillManager>("");


                var billinput = new LoadBillInputDto() { BillNumberID = billnumberID, BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE };
                var billMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(billinput, BillType.SELFMADE_DISPATCHBILL_VCHTYPE);

                SelfMadeDispatchBillIndex_LoadBillDto dispatchbill = null;

                // Any exception from LoadBill is swallowed here, so a failed load and a null
                // result both return the same "bill does not exist" error.
                bool _succ = true;
                try
                {
                    dispatchbill = _thisBillManager.LoadBill<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>(billMapper);
                }
                catch
                {
                    _succ = false;
                }

                if (!_succ || dispatchbill == null)
                {
                    return new BillResultOutput(
                        new BillHandleResult() { Type = MsgType.WithError, State = BillHandleState.Error, Message = "单据不存在！" });
                }

                // Only IfAudit equal to 0 is treated as unaudited; any other value passes.
                if (dispatchbill.IfAudit == 0)
                {
                    return new BillResultOutput(
                        new BillHandleResult() { Type = MsgType.WithError, State = BillHandleState.Error, Message = "派工单未审核,无法生单！" });
                }
                else
                {
                    // Procedure flows of paused rows are removed first, matched by
                    // RelativeProductRowID, because the paused rows themselves are deleted just
                    // after and could no longer be looked up.
                    foreach (var item in dispatchbill.Details.Where(t => t.IsStop > 0))
                    {
                        //移除暂停的
                        dispatchbill.ProcedureFlows.RemoveAll(t => t.RelativeProductRowID == item.RelativeProductRowID);
                    }
                    dispatchbill.Details.RemoveAll(t => t.IsStop > 0);

                    // The dispatch bill is filtered in place, so later steps only see rows that
                    // survived these removals.
                    dispatchbill.Details.RemoveAll(t => t.IsPQDone == true);
                    dispatchbill.Details.RemoveAll(t => t.PQType == 0 || t.PQType == 3);


                    List<int> DetailIDs = new List<int>();
                    // Only outsourced rows (ProcedureType 2) depend on HandOverQty. For example,
                    // one with HandOverQty 0 is skipped, while any other type is kept regardless
                    // of quantity.
                    foreach (var item in dispatchbill.Details)
                    {
                        //外发工序只生成已外发数量大于零的
                        if (item.ProcedureType == 2)
                        {
                            if (item.HandOverQty > 0)
                            {
                                DetailIDs.Add(item.ID);
                            }
                        }
                        else
                        {
                            DetailIDs.Add(item.ID);
                        }
                    }

                    //按车间归组
                    if (dispatchbill.Details.Where(t => DetailIDs.Contains(t.ID)).ToList().ToLookup(t => t.WID).Count() > 1)
                    {
                        // Reached when the kept rows span more than one WID, e.g. rows from WID 1
                        // and WID 2 give two lookup groups. An empty ID list gives zero groups and
                        // falls through to the count check below.
                        return new BillResultOutput(
                        new BillHandleResult() { Type = MsgType.WithError, State = BillHandleState.Error, Message = "车间不一致，不能单据生单，请到报表生单！" });
                    }


                    if (DetailIDs.Count <= 0)
                    {
                        return new BillResultOutput(
                        new BillHandleResult() { Type = MsgType.WithError, State = BillHandleState.Error, Message = "无产品可生成送检，请确认！" });
                    }

                    // Success is signalled with Type WithOk but State ValidatorError; MetaData is
                    // the comma-joined ID list, e.g. "5,8,13".
                    return new BillResultOutput(
                        new BillHandleResult() { Type = MsgType.WithOk, State = BillHandleState.ValidatorError, Message = "有可生成的送检单！", MetaData = string.Join(",", DetailIDs) });
                }
            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException already carries the result to return, so it is
                // logged and passed back unchanged.
                this.Logger.Error("派工单->工票生成失败:billnumberid:" + billnumberID, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // The log ID returned by the logger is appended to the message only when it is
                // non-empty.
                var logid = this.Logger.Error("单据生成异常", ex);
                return new BillResultOutput(
                    new BillHandleResult()
                    {
                        Type = MsgType.Exception,
                        State = BillHandleState.Exception,
                        Message = "派工单->工票生成失败！" +
                        (!string.IsNullOrEmpty(logid) ? ("异常ID：" + logid) : string.Empty)
                    });
            }
        }






        /// <summary>
        /// 保存工票
        /// </summary>
        /// <param name="dto">工票单</param>
        /// <param name="EID">当前操作员</param>
        /// <param name="TenantId">帐套</param>
        public BillResultOutput SaveTicketBill(SelfMadeTicketBillIndex_SaveDto dto, int EID, int TenantId)
        {
            var _thisBillManager = IocInstance.Resolve<ISelfMadeBillManager>("");

            // The caller's DTO is modified directly, so these values remain on it after the call.
            dto.TenantId = TenantId;
            dto.CurrentEID = EID;
            dto.IfGenerate = true;

            var billMapper = new DefaultBillObjectMapper<SelfMadeTicketBillIndex_SaveDto>(dto,
                          BillType.SELFMADE_TICKET_VCHTYPE);

            // Saves through the manager's no-validation path and returns its result as is, without
            // catching exceptions.
            return _thisBillManager.SaveWithNoValidate(billMapper);
        }


    }
}
