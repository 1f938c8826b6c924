/*
 * Builds and saves a completion-acceptance (receive) bill from an audited dispatch bill,
 * optionally narrowed by a handover bill. The dispatch bill is loaded and its lines are filtered.
 * Receivable product rows are then built only to decide whether anything can be generated and
 * which dispatch bills to pass on. receiveappService.LoadDispatchBill then supplies the real
 * product and material rows. Those rows get their quantities adjusted, are regrouped by task bill,
 * have material cost shared out, and receive a maker and bill code before SaveReceiveBill stores
 * them and an operation log is written. Every failure path returns a BillResultOutput instead of
 * throwing.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Manufacture.Core.Enumeration;
using TelriDor.Web.BillPublicService.ProductType;
using TelriDor.Web.Manufacture.Core.Entitys;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Config;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex
{
    public partial class SelfMadeDispatchDomainService : BillBaseDominService, ISelfMadeDispatchDomainService, ISaveBillDomainProvider<Bill_SelfMadeDispatchIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// 生成完工验收单
        /// </summary>
        /// <param name="billNumberID">生成依据单ID</param>
        /// <param name="EID">制单人Eid</param>
        public BillResultOutput CreateReceiveBill(long billnumberID, int EID, long HandOverBillnumberID, bool IfReport = false, List<int> billids = null, bool IfShowModal = false)
        {
            // Both catch blocks at the end turn any exception into a BillResultOutput, so callers
            // read the outcome from the result and never catch exceptions from this method.
            try
            {
                // The save DTO is assembled step by step below and finally handed to
                // SaveReceiveBill.
                SelfMadeReceiveBillIndex_SaveDto entity = null;

                #region 查询数据

                /////////依据单数据
                var appService = IocInstance.Resolve<ISelfMadeBillManager>("");
                // This service is used only once, to reload the chosen dispatch lines as
                // receive-bill products and materials.
                var receiveappService = IocInstance.Resolve<ISelfMadeReceiveAppService>("");

                // Loads the existing dispatch bill that billnumberID points to, so it becomes the
                // source of every row generated below.
                var _mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                  new LoadBillInputDto()
                  {
                      BillNumberID = billnumberID,
                      BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE,
                  }, BillType.SELFMADE_DISPATCHBILL_VCHTYPE);

                SelfMadeDispatchBillIndex_LoadBillDto order = null;

                // Records whether LoadBill threw. The exception is swallowed, so a failing load
                // and a missing bill produce the same error result.
                bool tempflag = true;

                try
                {
                    order = appService.LoadBill<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>(_mapper);
                }
                catch
                {
                    tempflag = false;
                    // ignored
                }
               

                if (!tempflag || order == null)
                {
                    return new BillResultOutput(new BillHandleResult()
                    { Type = MsgType.WithError, State = BillHandleState.Error, Message = "单据不存在！" });
                }

                // Only a dispatch bill with a nonzero IfAudit may produce a receive bill;
                // otherwise an error result is returned before anything is built.
                if (order.IfAudit == 0)
                {
                    return new BillResultOutput(new BillHandleResult()
                    { Type = MsgType.WithError, State = BillHandleState.Error, Message = "派工单未审核,无法生单！" });
                }

                // A null billids keeps every line. A list keeps only lines whose FromBillID is in
                // it. An empty list removes all lines, which later leads to the
                // nothing-to-generate result.
                if (billids != null)
                {
                    order.Details.RemoveAll(delegate (SelfMadeDispatchBillDetail_LoadBillDto c)
                    {
                        return !billids.Contains(c.FromBillID);
                    });
                }


                // Removes the dispatch lines whose source task-bill product row has PQType 1 or 2,
                // so such lines never reach the receive bill.
                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("@billnumberid", billnumberID);

                    // The join matches each dispatch row to its task-bill product row on bill
                    // number, bill type and row ID. It returns the dispatch row ids to exclude.
                    var qcids = db.Query<int>(@"select A.id from bill_selfmadedispatchbill A 
                                            inner join bill_selfmadetaskbill_product B ON A.FromBillNumberID = B.BillNumberID AND A.FromBillType = B.BillType AND A.FromBillID = B.ID
                                            where A.BillNumberID = @billnumberid AND (B.PQType = 1 OR B.PQType = 2) ", sqlParameters).ToList();

                    // The query's ids are matched against each line's own ID, not its FromBillID.
                    order.Details.RemoveAll(delegate (SelfMadeDispatchBillDetail_LoadBillDto c)
                    {
                        return qcids.Contains(c.ID);
                    });
                }

                // A stopped line (IsStop > 0) or a finished line (IsDone == 1) loses every
                // procedure flow that shares its RelativeProductRowID, while the detail line
                // itself stays in Details. For example, a done line with row ID 3 removes all
                // flows with row ID 3.
                foreach (var item in order.Details)
                {
                    if (item.IsStop > 0 || item.IsDone == 1)
                    {
                        order.ProcedureFlows.RemoveAll(delegate (SelfMadeDispatchBillProcedureFlow_LoadBillDto c)
                        {
                            return c.RelativeProductRowID == item.RelativeProductRowID;
                        });
                    }
                }

                // When a handover bill is given, the lines are narrowed further to those that the
                // handover bill's own lines came from.
                if (HandOverBillnumberID > 0)
                {

                    var _mapperHandleOver = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                  new LoadBillInputDto()
                  {
                      BillNumberID = HandOverBillnumberID,
                      BillType = BillType.SELFMADE_HANDOVERBILL_VCHTYPE,
                  }, BillType.SELFMADE_HANDOVERBILL_VCHTYPE);

                    // This load has no try of its own, so a failure here goes to the outer catch
                    // blocks rather than to the bill-does-not-exist result.
                    var singleBill = appService.LoadBill<SelfMadeHandOverBillIndex_LoadBillDto, LoadBillInputDto>(_mapperHandleOver);
                    if (singleBill != null)
                    {
                        // Only handover lines sourced from a dispatch bill count. The bill numbers
                        // and the line IDs are gathered into two separate lists.
                        var fromdispatchbillids = singleBill.Details.Where(c=>c.FromBillType == (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE).Select(c => c.FromBillNumberID).ToList();
                        var frombillids = singleBill.Details.Where(c => c.FromBillType == (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE).Select(c => c.FromBillID).ToList();
                        // A dispatch line survives only when its BillNumberID is in the first list
                        // and its ID is in the second list. Each condition is tested on its own.
                        order.Details.RemoveAll(delegate (SelfMadeDispatchBillDetail_LoadBillDto c){ return !fromdispatchbillids.Contains(c.BillNumberID) || !frombillids.Contains(c.ID); });

                        // A flow is kept only if its bill number is referenced and some remaining
                        // detail shares its RelativeProductRowID, so the flows follow the detail
                        // filter just above.
                        order.ProcedureFlows.RemoveAll(delegate (SelfMadeDispatchBillProcedureFlow_LoadBillDto c) { return !fromdispatchbillids.Contains(c.BillNumberID) || !order.Details.Exists(d => d.RelativeProductRowID == c.RelativeProductRowID); });
                    }
                }

                // Drops lines whose Qty and HandOverQty are both at or below 0.0000001, so tiny
                // decimal remainders count as zero.
                order.Details.RemoveAll(delegate (SelfMadeDispatchBillDetail_LoadBillDto c) { return c.Qty <= 0.0000001M && c.HandOverQty <= 0.0000001M; });

                /////新增单
                var newReceive_mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                  new LoadBillInputDto()
                  {
                      BillNumberID = -1L,
                      BillType = BillType.SELFMADE_RECEIVEBILL_VCHTYPE,
                  }, BillType.SELFMADE_RECEIVEBILL_VCHTYPE);

                 // A BillNumberID of -1 asks for a blank receive bill. Its fields seed entity
                 // through MapTo below.
                 SelfMadeReceiveBillIndex_LoadBillDto fod = appService.NewBill<SelfMadeReceiveBillIndex_LoadBillDto, LoadBillInputDto>(newReceive_mapper);

                #endregion
                // Holds a warning that replaces the normal success text. It never stops
                // generation.
                string tempmsg = "";

                // Looks for the first line that needs a handover but has HandOverQty <= 0. A line
                // needs one when it has ProcedureType 2, and every line needs one when
                // alloprocesscompletecheck is on. The break keeps only that first product's name
                // in the warning.
                foreach (var item in order.Details)
                {
                    if (item.ProcedureType == 2 || UserConfigSetting.alloprocesscompletecheck)
                    {
                        if (item.HandOverQty <= 0)
                        {
                            tempmsg = "该单据产成品【" + item.FullName + "】等未完成工序交接，其他产成品已生成完工验收单";
                            break;
                        }
                    }
                }
                /////新建实体
                entity = fod.MapTo<SelfMadeReceiveBillIndex_SaveDto>(new MapperconfigExpression(NoneNullOrEmptyCheck));
                //赋值新建实体

                /////***部门员工数据
                entity.EID = order.EID;
                // Employee and department come from the dispatch bill. The EID parameter only sets
                // Maker and MakerName further down.
                entity.EFullName = order.EFullName;
                entity.DID = order.DID;
                entity.DFullName = order.DFullName;

                entity.Explain = order.Explain;

                /////***自定义数据
                entity.UserDefineIndex = new UserDefineBillIndexDto();

                // Header user-defined fields 1 to 32 are copied one to one from the dispatch bill.
                entity.UserDefineIndex.BillDIY_Ud1 = order.BillDIY_Ud1;
                entity.UserDefineIndex.BillDIY_Ud2 = order.BillDIY_Ud2;
                entity.UserDefineIndex.BillDIY_Ud3 = order.BillDIY_Ud3;
                entity.UserDefineIndex.BillDIY_Ud4 = order.BillDIY_Ud4;
                entity.UserDefineIndex.BillDIY_Ud5 = order.BillDIY_Ud5;
                entity.UserDefineIndex.BillDIY_Ud6 = order.BillDIY_Ud6;
                entity.UserDefineIndex.BillDIY_Ud7 = order.BillDIY_Ud7;
                entity.UserDefineIndex.BillDIY_Ud8 = order.BillDIY_Ud8;
                entity.UserDefineIndex.BillDIY_Ud9 = order.BillDIY_Ud9;
                entity.UserDefineIndex.BillDIY_Ud10 = order.BillDIY_Ud10;
                entity.UserDefineIndex.BillDIY_Ud11 = order.BillDIY_Ud11;
                entity.UserDefineIndex.BillDIY_Ud12 = order.BillDIY_Ud12;
                entity.UserDefineIndex.BillDIY_Ud13 = order.BillDIY_Ud13;
                entity.UserDefineIndex.BillDIY_Ud14 = order.BillDIY_Ud14;
                entity.UserDefineIndex.BillDIY_Ud15 = order.BillDIY_Ud15;
                entity.UserDefineIndex.BillDIY_Ud16 = order.BillDIY_Ud16;
                entity.UserDefineIndex.BillDIY_Ud17 = order.BillDIY_Ud17;
                entity.UserDefineIndex.BillDIY_Ud18 = order.BillDIY_Ud18;
                entity.UserDefineIndex.BillDIY_Ud19 = order.BillDIY_Ud19;
                entity.UserDefineIndex.BillDIY_Ud20 = order.BillDIY_Ud20;
                entity.UserDefineIndex.BillDIY_Ud21 = order.BillDIY_Ud21;
                entity.UserDefineIndex.BillDIY_Ud22 = order.BillDIY_Ud22;
                entity.UserDefineIndex.BillDIY_Ud23 = order.BillDIY_Ud23;
                entity.UserDefineIndex.BillDIY_Ud24 = order.BillDIY_Ud24;
                entity.UserDefineIndex.BillDIY_Ud25 = order.BillDIY_Ud25;
                entity.UserDefineIndex.BillDIY_Ud26 = order.BillDIY_Ud26;
                entity.UserDefineIndex.BillDIY_Ud27 = order.BillDIY_Ud27;
                entity.UserDefineIndex.BillDIY_Ud28 = order.BillDIY_Ud28;
                entity.UserDefineIndex.BillDIY_Ud29 = order.BillDIY_Ud29;
                entity.UserDefineIndex.BillDIY_Ud30 = order.BillDIY_Ud30;
                entity.UserDefineIndex.BillDIY_Ud31 = order.BillDIY_Ud31;
                entity.UserDefineIndex.BillDIY_Ud32 = order.BillDIY_Ud32;

                // Display fields 33 to 50 are copied the same way.
                entity.UserDefineIndex.BillDisplay_Ud33 = order.BillDisplay_Ud33;
                entity.UserDefineIndex.BillDisplay_Ud34 = order.BillDisplay_Ud34;
                entity.UserDefineIndex.BillDisplay_Ud35 = order.BillDisplay_Ud35;
                entity.UserDefineIndex.BillDisplay_Ud36 = order.BillDisplay_Ud36;
                entity.UserDefineIndex.BillDisplay_Ud37 = order.BillDisplay_Ud37;
                entity.UserDefineIndex.BillDisplay_Ud38 = order.BillDisplay_Ud38;
                entity.UserDefineIndex.BillDisplay_Ud39 = order.BillDisplay_Ud39;
                entity.UserDefineIndex.BillDisplay_Ud40 = order.BillDisplay_Ud40;
                entity.UserDefineIndex.BillDisplay_Ud41 = order.BillDisplay_Ud41;
                entity.UserDefineIndex.BillDisplay_Ud42 = order.BillDisplay_Ud42;
                entity.UserDefineIndex.BillDisplay_Ud43 = order.BillDisplay_Ud43;
                entity.UserDefineIndex.BillDisplay_Ud44 = order.BillDisplay_Ud44;
                entity.UserDefineIndex.BillDisplay_Ud45 = order.BillDisplay_Ud45;
                entity.UserDefineIndex.BillDisplay_Ud46 = order.BillDisplay_Ud46;
                entity.UserDefineIndex.BillDisplay_Ud47 = order.BillDisplay_Ud47;
                entity.UserDefineIndex.BillDisplay_Ud48 = order.BillDisplay_Ud48;
                entity.UserDefineIndex.BillDisplay_Ud49 = order.BillDisplay_Ud49;
                entity.UserDefineIndex.BillDisplay_Ud50 = order.BillDisplay_Ud50;

                // Only the Fullname variants 26 to 31 are carried over.
                entity.UserDefineIndex.BillDIYFullname_Ud26 = order.BillDIYFullname_Ud26;
                entity.UserDefineIndex.BillDIYFullname_Ud27 = order.BillDIYFullname_Ud27;
                entity.UserDefineIndex.BillDIYFullname_Ud28 = order.BillDIYFullname_Ud28;
                entity.UserDefineIndex.BillDIYFullname_Ud29 = order.BillDIYFullname_Ud29;
                entity.UserDefineIndex.BillDIYFullname_Ud30 = order.BillDIYFullname_Ud30;
                entity.UserDefineIndex.BillDIYFullname_Ud31 = order.BillDIYFullname_Ud31;

                // These rows decide two things: whether anything is receivable, and which dispatch
                // bill numbers are sent to the reload below. The reload then replaces the list.
                entity.Products = new List<SelfMadeReceiveBill_Product_SaveDto>();

                foreach (var item in order.Details)
                {
                    // Setting flag to false suppresses only the normal-output row for this line.
                    // The scrap row further down is judged separately.
                    bool flag = true;
                    // For lines other than ProcedureType 2, the remainder is Qty, or HandOverQty
                    // in handover mode, minus ReceiveNormalQty. For example, Qty 10 and
                    // ReceiveNormalQty 4 without a handover bill give a row of 6.
                    if (item.ProcedureType != 2)
                    {
                        if (((item.Qty - item.ReceiveNormalQty > 0 && HandOverBillnumberID <= 0) || (item.HandOverQty - item.ReceiveNormalQty > 0 && HandOverBillnumberID > 0)))
                        {
                            // When alloprocesscompletecheck is on, a line with no handover
                            // quantity is skipped even though dispatch quantity remains.
                            if (UserConfigSetting.alloprocesscompletecheck && item.HandOverQty <= 0)
                            {
                                flag = false;
                            }
                            if (flag)
                            {
                                entity.Products.Add(new SelfMadeReceiveBill_Product_SaveDto
                                {
                                    PID = item.PID,
                                    ItemID = item.ItemID,
                                    FullName = item.FullName,
                                    GoodsNumber = item.GoodsNumber,
                                    UID = item.UID,
                                    WID = item.WID,
                                    WFullname = item.WFullName,
                                    RelativeProductRowID = item.RelativeProductRowID,
                                    Remarks = item.Remarks,

                                    TaskBillID = item.FromBillID,
                                    TaskBillNumberID = item.FromBillNumberID,
                                    TaskBillType = item.FromBillType,
                                    TaskBillCode = item.TaskBillCode,

                                    FromBillID = item.ID,
                                    FromBillNumberID = (int)item.BillNumberID,
                                    FromBillType = item.BillType,

                                    Qty = (HandOverBillnumberID > 0 ? item.HandOverQty : item.Qty) - item.ReceiveNormalQty,
                                    FloatQty = (HandOverBillnumberID > 0 ? item.HandOverFloatQty : item.FloatQty) - item.ReceiveNormalFloatQty,
                                    FloatUID = item.FloatUID,
                                    FloatUnitRate = item.FloatUnitRate,
                                    MainProductPID = item.PID,
                                    ProductType = 1,
                                });
                            }
                        }
                    }
                    // ProcedureType 2 lines always use handover figures, whether or not a handover
                    // bill was given. They need HandOverQty above zero and above ReceiveNormalQty;
                    // for example, HandOverQty 8 with 8 already received adds nothing.
                    if (item.ProcedureType == 2)
                    {
                        {
                            if (item.HandOverQty <= 0)
                            {
                                flag = false;
                            }
                            if (flag)
                            {
                                if (item.HandOverQty - item.ReceiveNormalQty > 0)
                                {
                                    entity.Products.Add(new SelfMadeReceiveBill_Product_SaveDto
                                    {
                                        PID = item.PID,
                                        ItemID = item.ItemID,
                                        FullName = item.FullName,
                                        GoodsNumber = item.GoodsNumber,
                                        UID = item.UID,
                                        WID = item.WID,
                                        WFullname = item.WFullName,
                                        RelativeProductRowID = item.RelativeProductRowID,
                                        Remarks = item.Remarks,

                                        TaskBillID = item.FromBillID,
                                        TaskBillNumberID = item.FromBillNumberID,
                                        TaskBillType = item.FromBillType,
                                        TaskBillCode = item.TaskBillCode,

                                        FromBillID = item.ID,
                                        FromBillNumberID = (int)item.BillNumberID,
                                        FromBillType = item.BillType,

                                        Qty = item.HandOverQty - item.ReceiveNormalQty,
                                        FloatQty = item.HandOverFloatQty - item.ReceiveNormalFloatQty,
                                        FloatUID = item.FloatUID,
                                        FloatUnitRate = item.FloatUnitRate,
                                        MainProductPID = item.PID,
                                        ProductType = 1,
                                    });
                                }

                            }
                        }
                    }


                    // The scrap remainder becomes its own product row, added even when the normal
                    // row was skipped. For example, SumScrapQty 2 and ReceiveTrashQty 0.5 add a
                    // row of 1.5 with the same FromBillID.
                    if (item.SumScrapQty - item.ReceiveTrashQty > 0)
                    {
                        entity.Products.Add(new SelfMadeReceiveBill_Product_SaveDto
                        {
                            PID = item.PID,
                            ItemID = item.ItemID,
                            FullName = item.FullName,
                            GoodsNumber = item.GoodsNumber,
                            UID = item.UID,
                            WID = item.WID,
                            WFullname = item.WFullName,
                            RelativeProductRowID = item.RelativeProductRowID,
                            Remarks = item.Remarks,

                            TaskBillID = item.FromBillID,
                            TaskBillNumberID = item.FromBillNumberID,
                            TaskBillType = item.FromBillType,
                            TaskBillCode = item.TaskBillCode,

                            FromBillID = item.ID,
                            FromBillNumberID = (int)item.BillNumberID,
                            FromBillType = item.BillType,

                            Qty = item.SumScrapQty - item.ReceiveTrashQty,
                            FloatQty = item.SumScrapFloatQty - item.ReceiveTrashFloatQty,
                            FloatUID = item.FloatUID,
                            FloatUnitRate = item.FloatUnitRate,
                            MainProductPID = item.PID,
                            ProductType = 1,
                        });
                    }

                }

                // With no receivable row, an error result is returned before the receive service
                // is called.
                if (entity.Products.Count <= 0)
                {
                    return new BillResultOutput(new BillHandleResult()
                    { Type = MsgType.WithError, State = BillHandleState.Error, Message = "没有可生成的完工验收单！" });
                }

                // Passes billnumberID as a string together with the comma-joined distinct
                // FromBillNumberID values. The returned products and materials replace the rows
                // built above.
                var receiverKeepPrice= receiveappService.LoadDispatchBill(billnumberID.ToString(), string.Join(",", entity.Products.Select(c => c.FromBillNumberID).Distinct()));
                // The load result is mapped into save-DTO shape. The unmapped receiverKeepPrice is
                // still read below for user-defined values, by list position.
                var receiverKeepPrice09 = receiverKeepPrice.MapTo<SelfMadeReceiveBillIndex_SaveDto>(new MapperconfigExpression(NoneNullOrEmptyCheck));

                entity.Products = receiverKeepPrice09.Products;
                entity.Details = receiverKeepPrice09.Details;

                #region 生产单操作

                #region 自定义数据

                // Product and material user-defined rows are collected here, keyed by __RowIndex.
                entity.UserDefineDetail = new List<UserDefineBillDetailDto>();
                /////***物品自定义数据
                foreach (var detail in entity.Products)
                {
                    // Each product's __RowIndex is its position in the list.
                    detail.__RowIndex = entity.Products.IndexOf(detail);
                    // In handover mode the quantity is recomputed from the first dispatch line
                    // with the same PID. FinishType "2" rows take the scrap remainder and the
                    // others take the handover remainder; for example, HandOverQty 5 with 1
                    // received gives 4.
                    if (detail.ProductType == 1 && HandOverBillnumberID > 0)
                    {
                        var ff = order.Details.Find(delegate (SelfMadeDispatchBillDetail_LoadBillDto c)
                        {
                            return c.PID == detail.PID;
                        });
                        if (ff != null)
                        {
                            if (detail.FinishType != "2")
                            {
                                detail.Qty = ff.HandOverQty - ff.ReceiveNormalQty;
                                detail.FloatQty = ff.HandOverFloatQty - ff.ReceiveNormalFloatQty;
                            }
                            else
                            {
                                detail.Qty = ff.SumScrapQty - ff.ReceiveTrashQty;
                                detail.FloatQty = ff.SumScrapFloatQty - ff.ReceiveTrashFloatQty;
                            }

                        }

                    }
                }


                /////***材料自定义数据
                foreach (var detail in entity.Details)
                {
                    // Materials get their list position as __RowIndex.
                    detail.__RowIndex = entity.Details.IndexOf(detail);
                }

                /////***物品自定义数据
                foreach (var detail in receiverKeepPrice.products)
                {
                    var ud = new UserDefineBillDetailDto();
                    ud.__RowIndex = receiverKeepPrice.products.IndexOf(detail);
                    ud.BillDIY_Ud1 = detail.BillDIY_Ud1;
                    ud.BillDIY_Ud2 = detail.BillDIY_Ud2;
                    ud.BillDIY_Ud3 = detail.BillDIY_Ud3;
                    ud.BillDIY_Ud4 = detail.BillDIY_Ud4;
                    ud.BillDIY_Ud5 = detail.BillDIY_Ud5;
                    ud.BillDIY_Ud6 = detail.BillDIY_Ud6;
                    ud.BillDIY_Ud7 = detail.BillDIY_Ud7;
                    ud.BillDIY_Ud8 = detail.BillDIY_Ud8;
                    ud.BillDIY_Ud9 = detail.BillDIY_Ud9;
                    ud.BillDIY_Ud10 = detail.BillDIY_Ud10;
                    ud.BillDIY_Ud11 = detail.BillDIY_Ud11;
                    ud.BillDIY_Ud12 = detail.BillDIY_Ud12;
                    ud.BillDIY_Ud13 = detail.BillDIY_Ud13;
                    ud.BillDIY_Ud14 = detail.BillDIY_Ud14;
                    ud.BillDIY_Ud15 = detail.BillDIY_Ud15;
                    ud.BillDIY_Ud16 = detail.BillDIY_Ud16;
                    ud.BillDIY_Ud17 = detail.BillDIY_Ud17;
                    ud.BillDIY_Ud18 = detail.BillDIY_Ud18;
                    ud.BillDIY_Ud19 = detail.BillDIY_Ud19;
                    ud.BillDIY_Ud20 = detail.BillDIY_Ud20;
                    ud.BillDIY_Ud21 = detail.BillDIY_Ud21;
                    ud.BillDIY_Ud22 = detail.BillDIY_Ud22;
                    ud.BillDIY_Ud23 = detail.BillDIY_Ud23;
                    ud.BillDIY_Ud24 = detail.BillDIY_Ud24;
                    ud.BillDIY_Ud25 = detail.BillDIY_Ud25;
                    ud.BillDIY_Ud26 = detail.BillDIY_Ud26;
                    ud.BillDIY_Ud27 = detail.BillDIY_Ud27;
                    ud.BillDIY_Ud28 = detail.BillDIY_Ud28;
                    ud.BillDIY_Ud29 = detail.BillDIY_Ud29;
                    ud.BillDIY_Ud30 = detail.BillDIY_Ud30;
                    ud.BillDIY_Ud31 = detail.BillDIY_Ud31;
                    ud.BillDIY_Ud32 = detail.BillDIY_Ud32;

                    entity.UserDefineDetail.Add(ud);
                }

                /////***材料自定义数据
                foreach (var detail in receiverKeepPrice.details)
                {
                    var ud = new UserDefineBillDetailDto();
                    ud.__RowIndex = receiverKeepPrice.details.IndexOf(detail);
                    // Material rows are flagged OutIndex. This separates them from product rows
                    // that carry the same __RowIndex values.
                    ud.InOrOut = (int)UserDefineInOrOut.OutIndex;
                    ud.BillDIY_Ud1 = detail.BillDIY_Ud1;
                    ud.BillDIY_Ud2 = detail.BillDIY_Ud2;
                    ud.BillDIY_Ud3 = detail.BillDIY_Ud3;
                    ud.BillDIY_Ud4 = detail.BillDIY_Ud4;
                    ud.BillDIY_Ud5 = detail.BillDIY_Ud5;
                    ud.BillDIY_Ud6 = detail.BillDIY_Ud6;
                    ud.BillDIY_Ud7 = detail.BillDIY_Ud7;
                    ud.BillDIY_Ud8 = detail.BillDIY_Ud8;
                    ud.BillDIY_Ud9 = detail.BillDIY_Ud9;
                    ud.BillDIY_Ud10 = detail.BillDIY_Ud10;
                    ud.BillDIY_Ud11 = detail.BillDIY_Ud11;
                    ud.BillDIY_Ud12 = detail.BillDIY_Ud12;
                    ud.BillDIY_Ud13 = detail.BillDIY_Ud13;
                    ud.BillDIY_Ud14 = detail.BillDIY_Ud14;
                    ud.BillDIY_Ud15 = detail.BillDIY_Ud15;
                    ud.BillDIY_Ud16 = detail.BillDIY_Ud16;
                    ud.BillDIY_Ud17 = detail.BillDIY_Ud17;
                    ud.BillDIY_Ud18 = detail.BillDIY_Ud18;
                    ud.BillDIY_Ud19 = detail.BillDIY_Ud19;
                    ud.BillDIY_Ud20 = detail.BillDIY_Ud20;
                    ud.BillDIY_Ud21 = detail.BillDIY_Ud21;
                    ud.BillDIY_Ud22 = detail.BillDIY_Ud22;
                    ud.BillDIY_Ud23 = detail.BillDIY_Ud23;
                    ud.BillDIY_Ud24 = detail.BillDIY_Ud24;
                    ud.BillDIY_Ud25 = detail.BillDIY_Ud25;
                    ud.BillDIY_Ud26 = detail.BillDIY_Ud26;
                    ud.BillDIY_Ud27 = detail.BillDIY_Ud27;
                    ud.BillDIY_Ud28 = detail.BillDIY_Ud28;
                    ud.BillDIY_Ud29 = detail.BillDIY_Ud29;
                    ud.BillDIY_Ud30 = detail.BillDIY_Ud30;
                    ud.BillDIY_Ud31 = detail.BillDIY_Ud31;
                    ud.BillDIY_Ud32 = detail.BillDIY_Ud32;

                    entity.UserDefineDetail.Add(ud);
                }

                #endregion

                // Records whether the bill was generated from a handover bill or straight from the
                // dispatch bill.
                entity.ImportType = HandOverBillnumberID > 0 ? (int)ImportTypeEnum.SelfMadeHandOverBill : (int)ImportTypeEnum.SelfMadeDispatchBill;

                //循环调整BaseRowID
                var productTaskbillid = entity.Products.Select(c => c.TaskBillID).Distinct();
                // Each distinct TaskBillID gets a consecutive RelativeProductRowID starting at 0,
                // in order of first appearance. For example, TaskBillIDs 7, 7, 9 become rows 0, 0,
                // 1. The material loop below copies these numbers.
                var line = 0;
                foreach (var item in productTaskbillid)
                {
                    foreach (var tempProduct in entity.Products.Where(c => c.TaskBillID == item).ToList())
                    {
                        tempProduct.RelativeProductRowID = line;
                    }
                    line++;
                }

                // Each material row triggers its own task-bill load, and its quantity is scaled to
                // the share of the task product being received now.
                foreach (var item in entity.Details)
                {
                    var toprocessbillpid = appService.LoadBill<SelfMadeTaskOrderIndex_LoadBillDto, LoadBillInputDto>(
                               new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                        new LoadBillInputDto()
                        {
                            BillNumberID = item.TaskBillNumberID,
                            BillType = BillType.SELFMADE_TASKBILL_VCHTYPE,
                        }, BillType.SELFMADE_TASKBILL_VCHTYPE));

                    // This finds the task order's product line and then the dispatch line with
                    // that same ID. The material takes its row group from the receive product that
                    // came from that dispatch line. When no such product exists, the material
                    // keeps its own row group.
                    var productid = toprocessbillpid.Products.FirstOrDefault(c => c.BillNumberID == item.TaskBillNumberID)?.ID;

                    var disp = order.Details.FirstOrDefault(c => c.ID == productid);
                    var tempProduct = disp == null ? null : entity.Products.Find(c => c.FromBillID == disp.ID);

                    if (tempProduct != null)
                        item.RelativeProductRowID = tempProduct.RelativeProductRowID;

                    // Collects every receive product row, normal and scrap, from the matched
                    // dispatch line. If no line matched, the list is empty and producttotal is 0.
                    var productentitys = entity.Products.FindAll(c => disp != null && c.FromBillID == disp.ID);
                    
                    var producttotal = productentitys.Sum(c => c.Qty);

                    if (disp != null)
                    {
                        var disp_productid = toprocessbillpid.Products.Find(c => c.ID == productid);

                        // The material is scaled by received product quantity over task product
                        // quantity. For example, material 20, task product 100 and 25 received
                        // give 20 × 0.25 = 5. When the task product is missing or its Qty is 0,
                        // the quantity stays, but the cost is still recomputed.
                        if (disp_productid != null && disp_productid.Qty != 0)
                        {
                            item.Qty = (item.Qty * (producttotal / disp_productid.Qty)).ToQty();
                        }

                        // CostTotal follows the new quantity. MQty is Qty divided by MUnitRate,
                        // and a zero rate leaves MQty unchanged.
                        item.CostTotal = (item.CostPrice * item.Qty).ToTotal();
                            if (item.MUnitRate != 0)
                            {
                                item.MQty = (item.Qty / item.MUnitRate).ToQty();
                            }
                    }

                    // FloatQty is not scaled, so the rate absorbs the change. For example, Qty 5
                    // over FloatQty 2 gives 2.5. This runs even when no dispatch line matched.
                    if (item.FloatQty > 0)
                    {
                        item.FloatUnitRate = (item.Qty / item.FloatQty).ToTranslateRateDecimal();
                    }
                }

                // Product FloatQty is derived from Qty and the rate. For example, Qty 12 at rate 3
                // gives 4, and a zero rate keeps the existing FloatQty.
                foreach (var item in entity.Products)
                {
                    if (item.FloatUnitRate != 0)
                    {
                        item.FloatQty = (item.Qty / item.FloatUnitRate).ToQty();
                    }
                }

                // Products with Qty <= 0 are dropped unless they are in row group 0. Materials are
                // dropped only when their Qty is exactly zero.
                entity.Products = entity.Products.Where(c => c.Qty > 0 || c.RelativeProductRowID==0).ToList();
                entity.Details.RemoveAll(delegate (SelfMadeReceiveBill_Material_SaveDto c) { return c.Qty == 0; });

                // The filtering can empty the product list, so the nothing-to-generate check runs
                // again.
                if (entity.Products.Count <= 0)
                {
                    return new BillResultOutput(new BillHandleResult()
                    { Type = MsgType.WithError, State = BillHandleState.Error, Message = "没有可生成的完工验收单！" });
                }

                // In preview mode, success is returned with the comma-joined MainProductPID
                // values. Nothing is costed, coded or saved.
                if (IfShowModal)
                {
                    var productid01 = entity.Products.Select(c => c.MainProductPID);
                    return new BillResultOutput(new BillHandleResult()
                    { Type = MsgType.WithOk, State = BillHandleState.Success, Message = "有可生成的完工验收单！" , MetaData = String.Join(",", productid01)});
                }

                // The first costing pass covers task bills that have any row whose FinishType
                // equals QtyType.完工验收 as a string. Every row of such a task bill is then costed,
                // whatever its own FinishType.
                var completefishids = entity.Products.Where(c => c.FinishType == ((int)QtyType.完工验收).ToString()).Select(c => c.TaskBillID).Distinct().ToList();

                Dictionary<int, decimal> persetdic = new Dictionary<int, decimal>();
                foreach (var completefishid in completefishids)
                {
                    var tempproduct = entity.Products.Where(c => c.TaskBillID == completefishid).ToList();
                    // Only material rows with TaskBillType 272 feed the cost pool.
                    var templ272 = entity.Details.Where(c => c.TaskBillID == completefishid && c.TaskBillType == 272).ToList();
                    var totalpercent = tempproduct.Sum(c => c.ShareRate);
                    // The pool is material CostTotal times the summed ShareRate over 100. For
                    // example, 1000 with rates 30 and 20 gives 500.
                    var total = (templ272.Sum(c => c.CostTotal) * (totalpercent / 100)).ToTotal();

                    // Stores the percentage used by each task bill, so the second pass can give
                    // out only the remainder.
                    if (!persetdic.Keys.Contains(completefishid))
                    {
                        persetdic.Add(completefishid, totalpercent);
                    }

                    // The pool is split by quantity share. For example, 500 over quantities 3 and
                    // 2 gives 300 and 200, a price of 100 each.
                    var totalRate = tempproduct.Sum(c => c.Qty);

                    foreach (var item in tempproduct)
                    {
                        item.ProcedureType = (int)BillChooseProductType.Product;

                        if (totalRate != 0)
                        {
                            item.Total=(total * (item.Qty / totalRate)).ToTotal();
                        }
                        if (item.Qty != 0)
                        {
                            if (item.Total.HasValue)
                            {
                                item.Price = (item.Total.Value / item.Qty).ToPrice();
                            }
                        }

                        // MainProductPID and WID are taken from a product whose FromBillID equals
                        // this row's TaskBillID. With no such product they keep their values,
                        // while GoodsNumber is always cleared.
                        var maintaskbillproductentity = entity.Products.Find(c => c.FromBillID == item.TaskBillID);
                        if (maintaskbillproductentity != null)
                        {
                            item.MainProductPID = maintaskbillproductentity.PID;
                            item.WID = maintaskbillproductentity.WID;
                        }

                        item.GoodsNumber = "";

                    }
                }


                // The second pass covers task bills that have any row whose FinishType is not
                // 完工验收. A task bill with both kinds is processed again here, and its Total, Price
                // and ShareRate are rewritten.
                var completepin01shids = entity.Products.Where(c => c.FinishType != ((int)QtyType.完工验收).ToString()).Select(c => c.TaskBillID).Distinct().ToList();

                foreach (var completefishid01 in completepin01shids)
                {
                    var tempproduct01 = entity.Products.Where(c => c.TaskBillID == completefishid01).ToList();
                    var templ272 = entity.Details.Where(c => c.TaskBillID == completefishid01 && c.TaskBillType == 272).ToList();

                    // The remaining percentage is 100 minus what the first pass used. For example,
                    // 50 used leaves 50, and a task bill absent from the first pass gets the full
                    // 100.
                    var totalpercent = new decimal(100) - (persetdic.Keys.Contains(completefishid01) ? persetdic[completefishid01] : 0);

                    var total = (templ272.Sum(c => c.CostTotal) * (totalpercent / 100)).ToTotal();

                    var totalRate = tempproduct01.Sum(c => c.Qty);

                    foreach (var item in tempproduct01)
                    {
                        if (totalRate != 0)
                        {
                            // ShareRate is spread by quantity. For example, 50 percent with 6 of
                            // 10 units gives 30.
                            item.ShareRate = (totalpercent * (item.Qty / totalRate)).ToPercentage();
                        }
                        item.MainProductPID = item.PID;

                        // With IfTrashInStock set, FinishType "2" rows are zeroed. Their quantity
                        // still counts in totalRate, so with quantities 8 and 2 and a pool of
                        // 1000, the other row gets 800 and 200 is left unassigned.
                        if (entity.IfTrashInStock && item.FinishType == "2")
                        {
                            item.Total = new decimal();
                            item.Price = new decimal();
                            item.ShareRate = decimal.Zero;
                        }
                        else
                        {

                        if (totalRate != 0)
                        {
                                item.Total = (total * (item.Qty / totalRate)).ToTotal();
                        }
                        if (item.Qty != 0)
                        {
                            if (item.Total.HasValue)
                            {
                                    item.Price = (item.Total.Value / item.Qty).ToPrice();
                                }
                            }

                        }
                    }

                }

                var tt = "";

                // The maker name is looked up only for a positive EID. It is empty when EID is not
                // positive, and null when no employee row matches.
                if (EID > 0)
                {
                    using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                    {
                        var sqlParameters = new SqlDbParameters();
                        sqlParameters.Add("@EID", EID);

                        tt = db.QueryFirstOrDefault<string>(@"Select FullName From bas_employee where EID = @EID ", sqlParameters);
                    }
                }

                entity.MakerName = tt;
                // Maker is set to EID even when it is zero or negative.
                entity.Maker = EID;

                //生成编码
                if (this.appService != null)
                {
                    // The bill code request reuses the entity's header values and the dispatch
                    // bill's warehouse name. With no app service, BillCode keeps the value from
                    // the blank bill.
                    var dto = new BillCodeDto()
                    {
                        BillnumberId = -1,
                        BillType = entity.BillType,
                        EID = entity.EID,
                        EFullName = entity.EFullName,
                        DFullName = entity.DFullName,
                        SID = entity.SID,
                        MakerName = entity.MakerName,
                        BillDate=entity.BillDate,
                        wfullname = order.WFullName
                    };
                    entity.BillCode = this.appService.GetBillCode(dto);
                }

                #endregion

                #region 保存数据
                // A positive BillNumberid from the save means the bill was stored. Only then is an
                // operation log written: HandOverAutoAdd when a handover bill was given, otherwise
                // DispatchReportAutoAdd when IfReport is set, otherwise DispatchAutoAdd.
                var result = SaveReceiveBill(entity);
                if (result.Result.BillNumberid > 0)
                {
                    BillOperationLogHandler.RecordBillOperationLog(result.Result.BillNumberid, (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE, "dbo.Bill_SelfMadeIndex", true, HandOverBillnumberID > 0 ? BillOperationType.HandOverAutoAdd : (IfReport ? BillOperationType.DispatchReportAutoAdd : BillOperationType.DispatchAutoAdd));

                    // When a handover warning was collected, it replaces the standard success text
                    // and the new code is appended.
                    return new BillResultOutput(new BillHandleResult(){ Type = MsgType.WithOk, State = BillHandleState.Success, Message = string.IsNullOrEmpty(tempmsg) ? ("已生成完工验收单【" + entity.BillCode + "】"): tempmsg + "【" + entity.BillCode + "】", BillCode = entity.BillCode ,BillNumberid=entity.BillNumberID});
                }
                else
                {
                    // A failed save is returned unchanged and no log is written.
                    return result;
                }
                #endregion

            }
            catch (BillHandleResultException ex)
            {
                // The exception already carries its own handle result, which is returned after
                // logging it with the dispatch bill number.
                this.Logger.Error("派工单->完工验收单生成失败:billnumberid:" + billnumberID, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // The logger returns an error id, which is appended to the message when it is not
                // empty.
                var expId = this.Logger.Error("单据生成异常", ex);
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.Exception,
                    State = BillHandleState.Exception,
                    Message = "派工单->完工验收单生成失败！" + (!string.IsNullOrEmpty(expId) ? "异常ID：" + expId : string.Empty)
                });
            }
        }
    }
}
