/*
 * Builds procedure handover bills from a saved self-made dispatch bill and reports the outcome as
 * a BillResultOutput. The dispatch bill is loaded through ISelfMadeBillManager, and its stopped
 * products and their procedure-flow rows are dropped. Generate types 0 and 1 then build one
 * handover bill covering every remaining flow row, while type 2 builds one bill per product that
 * has no handover yet. Each bill starts as a blank from NewBill and takes its header and
 * user-defined values from the dispatch bill; each detail row joins one flow row to its product
 * row. With IfShowModal the code only reports what could be generated; otherwise it takes a bill
 * code from appService, saves through SaveHandOverBill, writes an operation log and may send a
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;
using Galbenia;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Core;

using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Entitys;
using SqlSugar;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CommonModules.MiniProgram;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex
{
    public partial class SelfMadeDispatchDomainService : TelriDor.Web.Core.Billings.BillBaseDominService, TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex.ISelfMadeDispatchDomainService, TelriDor.Web.Core.Billings.ISaveBillDomainProvider<Bill_SelfMadeDispatchIndex_Entity>, Galbenia.Dependency.ITransientDependency
    {

        /// <summary>
        /// Every path returns a BillResultOutput, and failures are returned as results rather than
        /// thrown. DispatchGenerateType 0 or 1 gives one bill for the whole order and 2 gives one
        /// bill per product; any other value skips both branches. EID becomes the maker of each
        /// saved bill, and TenantId is only passed on to SaveHandOverBill. IfReport chooses the
        /// logged operation type, and IfSendMessage sends a notice after each save whose result has
        /// a positive bill number. IfShowModal turns the call into a check that never reaches
        /// SaveHandOverBill.
        /// </summary>
        public BillResultOutput CreateHandOverBill(long billnumberID, int EID, int TenantId, int DispatchGenerateType = 1, bool IfReport = false, bool IfSendMessage = false,bool IfShowModal = false)
        {
            // The two catch blocks at the end turn any failure in the build or save steps into an
            // error result. A BillHandleResultException keeps its own prepared result; any other
            // exception becomes a generic failure that carries the logged error id.
            try
            {
                
                // The bill manager is resolved from the IoC container on each call and is used
                // both to load the dispatch bill and to create blank handover bills.
                var dispatchbillApplicationService = IocInstance.Resolve<ISelfMadeBillManager>();
                // The mapper asks for this dispatch bill by its number, under the dispatch bill
                // type.
                var loadBillMappr = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = billnumberID, BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE }, BillType.SELFMADE_DISPATCHBILL_VCHTYPE);

                // dispatchbill stays null and Flag drops to false if loading throws.
                SelfMadeDispatchBillIndex_LoadBillDto dispatchbill=null;
                var Flag = true;
                // Load errors are swallowed here on purpose, so a bill that cannot be loaded gives
                // the same "bill does not exist" error as a null result. Without this, the generic
                // exception message would be returned instead.
                try
                {
                    dispatchbill = dispatchbillApplicationService.LoadBill<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>(loadBillMappr);
                }
                catch
                {
                    Flag= false;
                }
                // Both a thrown load and a null result end the call before any database check or
                // bill building.
                if (!Flag || dispatchbill == null)
                {
                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = "单据不存在！"
                    });
                }

                // Any IsStop value above zero counts as stopped. The ForEach only reads Details
                // and changes ProcedureFlows, so it does not modify the list it is iterating.
                dispatchbill.Details.ForEach(item=> {
                    if(item.IsStop > 0)
                    {
                        // Flow rows of a stopped product are removed first, while the product rows
                        // still exist, because they are matched through RelativeProductRowID. Removing
                        // the products first would leave their flow rows behind and they would be
                        // turned into handover lines.
                        dispatchbill.ProcedureFlows.RemoveAll(r => r.RelativeProductRowID == item.RelativeProductRowID);
                    }
                });
                // After this point Details and ProcedureFlows hold only rows of products that are
                // still active, and both generate modes work on these filtered lists.
                dispatchbill.Details.RemoveAll(r => r.IsStop > 0);
                
                
                // ids is only filled in the IfShowModal path of the single-bill mode.
                List<int> ids = new List<int>();

                // Single-bill mode: every remaining flow row becomes one line of a single handover
                // bill with HandOverType 1.
                if (DispatchGenerateType == 1 || DispatchGenerateType == 0) //递进生单
                {
                    // The check below runs before any bill is built, so an order that already has
                    // a handover bill is rejected without touching NewBill.
                    using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        SqlDbParameters cntsqlParameters = new SqlDbParameters();
                        cntsqlParameters.Add("@billnumberid", billnumberID);
                        // The query looks for handover detail rows whose source is this dispatch
                        // bill under the fixed frombilltype 707, joined to their index rows to
                        // fetch the bill code. One match is enough to block the whole order, and
                        // the first code returned is named in the error.
                        List<string> lstbillcode = dbContext.Query<string>(@"select i.billcode from bill_SelfMadeHandOverBill d inner join bill_SelfMadeHandOverIndex i on d.billnumberid=i.billnumberid and d.billtype = i.billtype where d.frombillnumberid=@billnumberid and d.frombilltype=707 ", cntsqlParameters).ToList();
                        if (lstbillcode != null && lstbillcode.Count > 0)
                        {
                            return new BillResultOutput(new BillHandleResult()
                            {
                                Type = MsgType.WithError,
                                State = BillHandleState.Error,
                                Message = "派工单已有下游工序交接单【" + lstbillcode[0] + "】,无法再次生单！"
                            });
                        }
                    }
                    // BillNumberID -1 asks for a new, unsaved handover bill rather than an
                    // existing one.
                    var newBillLoadBillMappr = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = -1, BillType = BillType.SELFMADE_HANDOVERBILL_VCHTYPE }, BillType.SELFMADE_HANDOVERBILL_VCHTYPE);
                    
                    // NewBill returns a bill filled with default values; the mapped save DTO below
                    // keeps those defaults for every field the code does not overwrite, such as
                    // BillDate, SID and BillType.
                    var newBill = dispatchbillApplicationService.NewBill<SelfMadeHandOverBillIndex_LoadBillDto, LoadBillInputDto>(newBillLoadBillMappr);
                    
                    // The blank bill carries no link of its own; the link to this order is set
                    // per row through the From fields.
                    var entity = newBill.MapTo<SelfMadeHandOverBillIndex_LoadBillDto, SelfMadeHandOverBillIndex_SaveDto>();
                    
                    // lstdetail collects the candidate rows before they are ordered into
                    // entity.Details.
                    List<SelfMadeHandOverBillDetail_SaveDto> lstdetail = new List<SelfMadeHandOverBillDetail_SaveDto>();

                    // The WID, EID and DID values and their full names, together with Explain, are
                    // copied from the dispatch bill header.
                    entity.WID = dispatchbill.WID;
                    entity.WFullName = dispatchbill.WFullName;
                    entity.EID = dispatchbill.EID;
                    entity.EFullName = dispatchbill.EFullName;
                    entity.DID = dispatchbill.DID;
                    entity.DFullName = dispatchbill.DFullName;
                    entity.Explain = dispatchbill.Explain;
                    // HandOverType 1 marks the single-bill mode; the per-product branch sets 2.
                    entity.HandOverType = 1;
                 
                    // The header user-defined values are copied one to one: BillDIY 1 to 32,
                    // BillDisplay 33 to 50 and BillDIYFullname 26 to 31.
                    entity.UserDefineIndex = new UserDefineBillIndexDto();
                    entity.UserDefineIndex.BillDIY_Ud1 = dispatchbill.BillDIY_Ud1;
                    entity.UserDefineIndex.BillDIY_Ud2 = dispatchbill.BillDIY_Ud2;
                    entity.UserDefineIndex.BillDIY_Ud3 = dispatchbill.BillDIY_Ud3;
                    entity.UserDefineIndex.BillDIY_Ud4 = dispatchbill.BillDIY_Ud4;
                    entity.UserDefineIndex.BillDIY_Ud5 = dispatchbill.BillDIY_Ud5;
                    entity.UserDefineIndex.BillDIY_Ud6 = dispatchbill.BillDIY_Ud6;
                    entity.UserDefineIndex.BillDIY_Ud7 = dispatchbill.BillDIY_Ud7;
                    entity.UserDefineIndex.BillDIY_Ud8 = dispatchbill.BillDIY_Ud8;
                    entity.UserDefineIndex.BillDIY_Ud9 = dispatchbill.BillDIY_Ud9;
                    entity.UserDefineIndex.BillDIY_Ud10 = dispatchbill.BillDIY_Ud10;
                    entity.UserDefineIndex.BillDIY_Ud11 = dispatchbill.BillDIY_Ud11;
                    entity.UserDefineIndex.BillDIY_Ud12 = dispatchbill.BillDIY_Ud12;
                    entity.UserDefineIndex.BillDIY_Ud13 = dispatchbill.BillDIY_Ud13;
                    entity.UserDefineIndex.BillDIY_Ud14 = dispatchbill.BillDIY_Ud14;
                    entity.UserDefineIndex.BillDIY_Ud15 = dispatchbill.BillDIY_Ud15;
                    entity.UserDefineIndex.BillDIY_Ud16 = dispatchbill.BillDIY_Ud16;
                    entity.UserDefineIndex.BillDIY_Ud17 = dispatchbill.BillDIY_Ud17;
                    entity.UserDefineIndex.BillDIY_Ud18 = dispatchbill.BillDIY_Ud18;
                    entity.UserDefineIndex.BillDIY_Ud19 = dispatchbill.BillDIY_Ud19;
                    entity.UserDefineIndex.BillDIY_Ud20 = dispatchbill.BillDIY_Ud20;
                    entity.UserDefineIndex.BillDIY_Ud21 = dispatchbill.BillDIY_Ud21;
                    entity.UserDefineIndex.BillDIY_Ud22 = dispatchbill.BillDIY_Ud22;
                    entity.UserDefineIndex.BillDIY_Ud23 = dispatchbill.BillDIY_Ud23;
                    entity.UserDefineIndex.BillDIY_Ud24 = dispatchbill.BillDIY_Ud24;
                    entity.UserDefineIndex.BillDIY_Ud25 = dispatchbill.BillDIY_Ud25;
                    entity.UserDefineIndex.BillDIY_Ud26 = dispatchbill.BillDIY_Ud26;
                    entity.UserDefineIndex.BillDIY_Ud27 = dispatchbill.BillDIY_Ud27;
                    entity.UserDefineIndex.BillDIY_Ud28 = dispatchbill.BillDIY_Ud28;
                    entity.UserDefineIndex.BillDIY_Ud29 = dispatchbill.BillDIY_Ud29;
                    entity.UserDefineIndex.BillDIY_Ud30 = dispatchbill.BillDIY_Ud30;
                    entity.UserDefineIndex.BillDIY_Ud31 = dispatchbill.BillDIY_Ud31;
                    entity.UserDefineIndex.BillDIY_Ud32 = dispatchbill.BillDIY_Ud32;
                    entity.UserDefineIndex.BillDisplay_Ud33 = dispatchbill.BillDisplay_Ud33;
                    entity.UserDefineIndex.BillDisplay_Ud34 = dispatchbill.BillDisplay_Ud34;
                    entity.UserDefineIndex.BillDisplay_Ud35 = dispatchbill.BillDisplay_Ud35;
                    entity.UserDefineIndex.BillDisplay_Ud36 = dispatchbill.BillDisplay_Ud36;
                    entity.UserDefineIndex.BillDisplay_Ud37 = dispatchbill.BillDisplay_Ud37;
                    entity.UserDefineIndex.BillDisplay_Ud38 = dispatchbill.BillDisplay_Ud38;
                    entity.UserDefineIndex.BillDisplay_Ud39 = dispatchbill.BillDisplay_Ud39;
                    entity.UserDefineIndex.BillDisplay_Ud40 = dispatchbill.BillDisplay_Ud40;
                    entity.UserDefineIndex.BillDisplay_Ud41 = dispatchbill.BillDisplay_Ud41;
                    entity.UserDefineIndex.BillDisplay_Ud42 = dispatchbill.BillDisplay_Ud42;
                    entity.UserDefineIndex.BillDisplay_Ud43 = dispatchbill.BillDisplay_Ud43;
                    entity.UserDefineIndex.BillDisplay_Ud44 = dispatchbill.BillDisplay_Ud44;
                    entity.UserDefineIndex.BillDisplay_Ud45 = dispatchbill.BillDisplay_Ud45;
                    entity.UserDefineIndex.BillDisplay_Ud46 = dispatchbill.BillDisplay_Ud46;
                    entity.UserDefineIndex.BillDisplay_Ud47 = dispatchbill.BillDisplay_Ud47;
                    entity.UserDefineIndex.BillDisplay_Ud48 = dispatchbill.BillDisplay_Ud48;
                    entity.UserDefineIndex.BillDisplay_Ud49 = dispatchbill.BillDisplay_Ud49;
                    entity.UserDefineIndex.BillDisplay_Ud50 = dispatchbill.BillDisplay_Ud50;
                    entity.UserDefineIndex.BillDIYFullname_Ud26 = dispatchbill.BillDIYFullname_Ud26;
                    entity.UserDefineIndex.BillDIYFullname_Ud27 = dispatchbill.BillDIYFullname_Ud27;
                    entity.UserDefineIndex.BillDIYFullname_Ud28 = dispatchbill.BillDIYFullname_Ud28;
                    entity.UserDefineIndex.BillDIYFullname_Ud29 = dispatchbill.BillDIYFullname_Ud29;
                    entity.UserDefineIndex.BillDIYFullname_Ud30 = dispatchbill.BillDIYFullname_Ud30;
                    entity.UserDefineIndex.BillDIYFullname_Ud31 = dispatchbill.BillDIYFullname_Ud31;

                    // cntrelativeids keeps each RelativeProductRowID once, in the order the flow
                    // rows first show it, and drives the ordering loop below.
                    var cntrelativeids = new List<int>();

                    // Each flow row produces exactly one handover line, so a product with three
                    // procedure steps gives three lines.
                    foreach (var item in dispatchbill.ProcedureFlows)
                    {
                        var saveitem = new SelfMadeHandOverBillDetail_SaveDto();
                        // The product row is the one whose ID equals the flow row's FromBillID. It
                        // supplies ItemID, GoodsNumber, BID, ProcedureType, UID and Qty. If no
                        // product row matches, the reads below throw and the outer catch returns
                        // the generic failure.
                        var dispatchbillinfo = dispatchbill.Details.Find(p=>p.ID == item.FromBillID);
                        // Each line starts with an empty list of multi-handover sub-rows.
                        saveitem.Details = new List<Bill_SelfMadeHandOverBill_MultiHandOver_SaveDto>();
                        saveitem.ProcedureID = item.ProcedureID;
                        saveitem.NextProcedureID = item.NextProcedureID;
                        saveitem.PID = item.PID;
                        saveitem.FullName = item.FullName;
                        saveitem.WID = item.WID;
                        saveitem.WorkGroupID = item.WorkGroupID;
                        saveitem.ItemID = dispatchbillinfo.ItemID;
                        saveitem.GoodsNumber = dispatchbillinfo.GoodsNumber;
                        saveitem.BID = dispatchbillinfo.BID;
                        saveitem.Remarks = item.Remarks;
                        // FromBillID points at the flow row and FromDispatchBillID at the product
                        // row. FromBillNumberID is cast from long to int, so the dispatch bill
                        // number must fit in an int.
                        saveitem.FromBillID = item.ID;
                        saveitem.FromBillNumberID = (int)item.BillNumberID;
                        saveitem.FromBillType = item.BillType;
                        saveitem.ProcedureType = dispatchbillinfo.ProcedureType;
                        saveitem.FromDispatchBillID = dispatchbillinfo.ID;
                        saveitem.UID = dispatchbillinfo.UID;
                        // The employee on the flow row becomes the line's handover employee; other
                        // lines later read it as their receiving employee.
                        saveitem.HandOverEID = item.EID;
                        // A receive quantity is preset only for a product's first step, meaning no
                        // other flow row of the same product has this row's procedure as its next
                        // one. For example, with steps 1→2 and 2→3, step 1 gets ReceiveQty = Qty
                        // and step 2 keeps the default.
                        if (!dispatchbill.ProcedureFlows.Exists(p => p.NextProcedureID == item.ProcedureID && p.RelativeProductRowID == item.RelativeProductRowID))
                        {
                            saveitem.ReceiveQty = dispatchbillinfo.Qty;
                        }
                        // Every line of a product carries the product row's full quantity,
                        // whatever its step.
                        saveitem.Qty = dispatchbillinfo.Qty;
                        
                        // PricingType is kept because lines with value 1 get their receive
                        // quantity forced further down.
                        saveitem.PricingType = item.PricingType;
                        lstdetail.Add(saveitem);
                        // The Contains check keeps each product id once, however many steps the
                        // product has.
                        if (!cntrelativeids.Contains(item.RelativeProductRowID))
                        {
                            cntrelativeids.Add(item.RelativeProductRowID);
                        }
                    }
                
                    // Lines are moved into entity.Details group by group, in cntrelativeids order.
                    // Within a group, rows whose RelativeHOProductRowID is 0 are moved one at a
                    // time. The inner loop ends only once its group is empty, so every row of a
                    // group must have RelativeHOProductRowID 0 when it gets here.
                    foreach (var id in cntrelativeids)
                    {
                        var relativegroup = lstdetail.Where(p => p.RelativeProductRowID == id).ToList();
                        if (relativegroup != null)
                        {
                            while (relativegroup.Count > 0)
                            {
                                var relho = relativegroup.Find(p => p.RelativeHOProductRowID == 0);
                                if (relho != null)
                                {
                                    entity.Details.Add(relho);
                                    relativegroup.Remove(relho);
                                }
                            }
                        }
                    }
                    // ToList takes a snapshot before the loop. PricingType 1 lines receive their
                    // full Qty even when the first-step rule above left ReceiveQty unset.
                    foreach (var detail in entity.Details.Where(p => p.PricingType == 1).ToList())
                    {
                        detail.ReceiveQty = detail.Qty;
                    }
                    // __RowIndex is the line's position in entity.Details; for example the third
                    // line gets 2. The user-defined rows below carry the same index to pair with
                    // their line.
                    foreach (var detail in entity.Details)
                    {
                        detail.__RowIndex = entity.Details.IndexOf(detail);
                        // Looks for the row of the same product that handles this row's next
                        // procedure; when one is found, its handover employee and warehouse become
                        // this row's receiving pair.
                        var procedureflowinfo = entity.Details.Find(p=>p.ProcedureID == detail.NextProcedureID && p.FromDispatchBillID == detail.FromDispatchBillID);
                        // When no line handles the next procedure, as on a product's last step,
                        // ReceiveEID and NextWID keep their defaults.
                        if (procedureflowinfo != null)
                        {
                            detail.ReceiveEID = procedureflowinfo.HandOverEID;
                            detail.NextWID = procedureflowinfo.WID;
                        }
                    }
 
                    // One user-defined detail is built per line, in the same order, and linked by
                    // __RowIndex.
                    entity.UserDefineDetail = new List<UserDefineBillDetailDto>();
                    foreach(var detail in entity.Details)
                    {
                        var userDefineDetail = new UserDefineBillDetailDto();
                        // The source flow row is found by matching its ID with the line's ID. Only
                        // BillDIY 1 to 32 are copied onto the line. If no flow row matches, the
                        // reads below throw and end in the generic failure result.
                        var procedureflow = dispatchbill.ProcedureFlows.Find(p => p.ID == detail.ID);

                        userDefineDetail.__RowIndex = detail.__RowIndex;
                        userDefineDetail.BillDIY_Ud1 = procedureflow.BillDIY_Ud1;
                        userDefineDetail.BillDIY_Ud2 = procedureflow.BillDIY_Ud2;
                        userDefineDetail.BillDIY_Ud3 = procedureflow.BillDIY_Ud3;
                        userDefineDetail.BillDIY_Ud4 = procedureflow.BillDIY_Ud4;
                        userDefineDetail.BillDIY_Ud5 = procedureflow.BillDIY_Ud5;
                        userDefineDetail.BillDIY_Ud6 = procedureflow.BillDIY_Ud6;
                        userDefineDetail.BillDIY_Ud7 = procedureflow.BillDIY_Ud7;
                        userDefineDetail.BillDIY_Ud8 = procedureflow.BillDIY_Ud8;
                        userDefineDetail.BillDIY_Ud9 = procedureflow.BillDIY_Ud9;
                        userDefineDetail.BillDIY_Ud10 = procedureflow.BillDIY_Ud10;
                        userDefineDetail.BillDIY_Ud11 = procedureflow.BillDIY_Ud11;
                        userDefineDetail.BillDIY_Ud12 = procedureflow.BillDIY_Ud12;
                        userDefineDetail.BillDIY_Ud13 = procedureflow.BillDIY_Ud13;
                        userDefineDetail.BillDIY_Ud14 = procedureflow.BillDIY_Ud14;
                        userDefineDetail.BillDIY_Ud15 = procedureflow.BillDIY_Ud15;
                        userDefineDetail.BillDIY_Ud16 = procedureflow.BillDIY_Ud16;
                        userDefineDetail.BillDIY_Ud17 = procedureflow.BillDIY_Ud17;
                        userDefineDetail.BillDIY_Ud18 = procedureflow.BillDIY_Ud18;
                        userDefineDetail.BillDIY_Ud19 = procedureflow.BillDIY_Ud19;
                        userDefineDetail.BillDIY_Ud20 = procedureflow.BillDIY_Ud20;
                        userDefineDetail.BillDIY_Ud21 = procedureflow.BillDIY_Ud21;
                        userDefineDetail.BillDIY_Ud22 = procedureflow.BillDIY_Ud22;
                        userDefineDetail.BillDIY_Ud23 = procedureflow.BillDIY_Ud23;
                        userDefineDetail.BillDIY_Ud24 = procedureflow.BillDIY_Ud24;
                        userDefineDetail.BillDIY_Ud25 = procedureflow.BillDIY_Ud25;
                        userDefineDetail.BillDIY_Ud26 = procedureflow.BillDIY_Ud26;
                        userDefineDetail.BillDIY_Ud27 = procedureflow.BillDIY_Ud27;
                        userDefineDetail.BillDIY_Ud28 = procedureflow.BillDIY_Ud28;
                        userDefineDetail.BillDIY_Ud29 = procedureflow.BillDIY_Ud29;
                        userDefineDetail.BillDIY_Ud30 = procedureflow.BillDIY_Ud30;
                        userDefineDetail.BillDIY_Ud31 = procedureflow.BillDIY_Ud31;
                        userDefineDetail.BillDIY_Ud32 = procedureflow.BillDIY_Ud32;
                        entity.UserDefineDetail.Add(userDefineDetail);
                    }

                    // The same fixed ImportType is set on every bill generated in either mode.
                    entity.ImportType = -592;

                    // Details can be empty here if every product was stopped or the order has no
                    // flow rows; nothing is saved then.
                    if (entity.Details.Count <= 0)
                    {
                        return new BillResultOutput(new BillHandleResult()
                        {
                            Type = MsgType.WithError,
                            State = BillHandleState.Error,
                            Message = "没有可生成的工序交接单！"
                        });
                    }
                    // The check mode returns success without saving. MetaData lists, comma-joined,
                    // the IDs of the original flow rows whose ProcedureID is 2 and whose
                    // NextProcedureID is 3 or more; for example, rows 15 and 18 give "15,18".
                    if (IfShowModal)
                    {
                        ids = dispatchbill.ProcedureFlows.Where(p => p.ProcedureID == 2 && p.NextProcedureID >=3).Select(p => p.ID).ToList();
                        return new BillResultOutput(new BillHandleResult()
                        {
                            Type = 0,
                            State = BillHandleState.Success,
                            Message = "有可生成的工序交接单！",
                            MetaData = string.Join(",",ids)
                        });
                    }
                    else
                    {
                        // The maker name is looked up only for a positive EID, so EID 0 saves the
                        // bill with an empty maker name.
                        var _EmpName = string.Empty;
                        if (EID > 0)
                        {
                            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                            {
                                SqlDbParameters fullnameSqlParameters = new SqlDbParameters();
                                fullnameSqlParameters.Add("@EID", EID);
                                _EmpName = dbContext.QueryFirstOrDefault<string>("Select FullName From bas_employee where EID = @EID ", fullnameSqlParameters);
                            }
                        }
                        // appService comes from this class's members. When it is null, BillCode
                        // keeps whatever value the blank bill carried.
                        if (appService != null)
                        {
                            // The code request reads the header of the built bill. Because it runs
                            // before the maker fields are set below, MakerName still holds the
                            // blank bill's value in this mode.
                            var codeDto = new BillCodeDto();
                            codeDto.BillnumberId = -1;
                            codeDto.BillType = entity.BillType;
                            codeDto.EID = entity.EID;
                            codeDto.EFullName = entity.EFullName;
                            codeDto.DFullName = entity.DFullName;
                            codeDto.SID = entity.SID;
                            codeDto.MakerName = entity.MakerName;
                            codeDto.wfullname = dispatchbill.WFullName;
                            codeDto.BillDate = entity.BillDate;
                            entity.BillCode = appService.GetBillCode(codeDto);
                        }
                       
                        // Maker and MakerName are set after the code is drawn and just before
                        // saving.
                        entity.MakerName = _EmpName;
                        entity.Maker = EID;
                        // SaveHandOverBill is defined elsewhere in this class; a positive
                        // Result.BillNumberid is taken as success.
                        var result = SaveHandOverBill(entity, EID, TenantId);
                        if (result.Result.BillNumberid > 0)
                        {
                            // The log entry points at the new bill in the handover index table.
                            // IfReport chooses DispatchReportAutoAdd, and DispatchAutoAdd
                            // otherwise.
                            BillOperationLogHandler.RecordBillOperationLog(result.Result.BillNumberid, (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, "dbo.Bill_SelfMadeHandOverIndex", true, IfReport ? BillOperationType.DispatchReportAutoAdd : BillOperationType.DispatchAutoAdd);
                            if (IfSendMessage)
                            {
                                // The notice is built from the new bill number and the handover
                                // bill type.
                                SendMessage sendInstance = new SendMessage();
                                sendInstance.PacketData(result.Result.BillNumberid, (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE);
                            }
                            // The reply returns the code drawn above and entity.BillNumberID, not
                            // the number found on the save result.
                            return new BillResultOutput(new BillHandleResult()
                            {
                                Type = 0,
                                State = BillHandleState.Success,
                                Message = "已生成工序交接单【" + entity.BillCode + "】",
                                BillCode = entity.BillCode,
                                BillNumberid = entity.BillNumberID
                            });
                        }
                        else
                        {
                            // A save with no positive bill number returns the save's own result
                            // unchanged, with no log and no message.
                            return result;
                        }
                    }
                    
                }
                else if (DispatchGenerateType == 2)//递独立性质
                {
                    // Per-product mode: each product without an existing handover gets its own
                    // bill, marked HandOverType 2. This one mapper is reused for every NewBill
                    // call in the loop.
                    var newBillLoadBillMapprMany = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = -1, BillType = BillType.SELFMADE_HANDOVERBILL_VCHTYPE }, BillType.SELFMADE_HANDOVERBILL_VCHTYPE);
                    // lstbillcode gathers the bracketed codes of bills that were saved.
                    // hasProcportionIDs collects product ids across all products and is also the
                    // check mode's MetaData. GenerateIsTrue records whether any product passed the
                    // existing-handover check.
                    List<string> lstbillcode = new List<string>();
                    List<int> hasProcportionIDs = new List<int>();
                    var GenerateIsTrue = false;
                    // Products are handled independently: one product being skipped or failing to
                    // save does not stop the loop.
                    foreach (var product in dispatchbill.Details)
                    {
                        #region 判断当前派工单产品是否已存在下游工序交接单，若存在则跳过处理
                        // A database context is opened for each product just for its check and
                        // disposed before the bill is built.
                        using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            SqlDbParameters HoSqlParameters = new SqlDbParameters();
                            HoSqlParameters.Add("@billnumberid", billnumberID);
                            HoSqlParameters.Add("@id", product.ID);

                            // The query finds any handover line whose source flow row belongs to
                            // this dispatch bill and has the same RelativeProductRowID as product
                            // row @id. One hit skips this product.
                            var hasDispatchbill = dbContext.Query<string>(@"select top 1 A.BillNumberID from bill_SelfMadeHandOverBill A 
                                                           inner join Bill_SelfMadeDispatchBill_ProcedureFlow B on B.billnumberid=A.Frombillnumberid and B.billtype = A.Frombilltype AND B.ID = A.FromBillID
                                                           INNER JOIN Bill_SelfMadeDispatchBill C on B.BillNumberID = C.BillNumberID AND B.RelativeProductRowID = C.RelativeProductRowID
                                                           where C.billnumberid=@billnumberid and C.ID = @id ", HoSqlParameters).ToList();
                            if (hasDispatchbill != null && hasDispatchbill.Count > 0)
                            {
                                continue;
                                
                            }

                        }
                        // This is set once any product passes the check, even if that product
                        // later yields no saved bill.
                        GenerateIsTrue = true;
                        #endregion

                        // Each product gets its own blank bill, so header defaults are never
                        // shared between products.
                        var newBillMany = dispatchbillApplicationService.NewBill<SelfMadeHandOverBillIndex_LoadBillDto, LoadBillInputDto>(newBillLoadBillMapprMany);

                        var entitymany = newBillMany.MapTo<SelfMadeHandOverBillIndex_LoadBillDto, SelfMadeHandOverBillIndex_SaveDto>();

                        

                        entitymany.WID = dispatchbill.WID;
                        entitymany.WFullName = dispatchbill.WFullName;
                        entitymany.EID = dispatchbill.EID;
                        entitymany.EFullName = dispatchbill.EFullName;
                        entitymany.DID = dispatchbill.DID;
                        entitymany.DFullName = dispatchbill.DFullName;
                        entitymany.Explain = dispatchbill.Explain;
                        // HandOverType 2 marks bills made one per product.
                        entitymany.HandOverType = 2;
                     
                        entitymany.UserDefineIndex = new UserDefineBillIndexDto();
                        entitymany.UserDefineIndex.BillDIY_Ud1 = dispatchbill.BillDIY_Ud1;
                        entitymany.UserDefineIndex.BillDIY_Ud2 = dispatchbill.BillDIY_Ud2;
                        entitymany.UserDefineIndex.BillDIY_Ud3 = dispatchbill.BillDIY_Ud3;
                        entitymany.UserDefineIndex.BillDIY_Ud4 = dispatchbill.BillDIY_Ud4;
                        entitymany.UserDefineIndex.BillDIY_Ud5 = dispatchbill.BillDIY_Ud5;
                        entitymany.UserDefineIndex.BillDIY_Ud6 = dispatchbill.BillDIY_Ud6;
                        entitymany.UserDefineIndex.BillDIY_Ud7 = dispatchbill.BillDIY_Ud7;
                        entitymany.UserDefineIndex.BillDIY_Ud8 = dispatchbill.BillDIY_Ud8;
                        entitymany.UserDefineIndex.BillDIY_Ud9 = dispatchbill.BillDIY_Ud9;
                        entitymany.UserDefineIndex.BillDIY_Ud10 = dispatchbill.BillDIY_Ud10;
                        entitymany.UserDefineIndex.BillDIY_Ud11 = dispatchbill.BillDIY_Ud11;
                        entitymany.UserDefineIndex.BillDIY_Ud12 = dispatchbill.BillDIY_Ud12;
                        entitymany.UserDefineIndex.BillDIY_Ud13 = dispatchbill.BillDIY_Ud13;
                        entitymany.UserDefineIndex.BillDIY_Ud14 = dispatchbill.BillDIY_Ud14;
                        entitymany.UserDefineIndex.BillDIY_Ud15 = dispatchbill.BillDIY_Ud15;
                        entitymany.UserDefineIndex.BillDIY_Ud16 = dispatchbill.BillDIY_Ud16;
                        entitymany.UserDefineIndex.BillDIY_Ud17 = dispatchbill.BillDIY_Ud17;
                        entitymany.UserDefineIndex.BillDIY_Ud18 = dispatchbill.BillDIY_Ud18;
                        entitymany.UserDefineIndex.BillDIY_Ud19 = dispatchbill.BillDIY_Ud19;
                        entitymany.UserDefineIndex.BillDIY_Ud20 = dispatchbill.BillDIY_Ud20;
                        entitymany.UserDefineIndex.BillDIY_Ud21 = dispatchbill.BillDIY_Ud21;
                        entitymany.UserDefineIndex.BillDIY_Ud22 = dispatchbill.BillDIY_Ud22;
                        entitymany.UserDefineIndex.BillDIY_Ud23 = dispatchbill.BillDIY_Ud23;
                        entitymany.UserDefineIndex.BillDIY_Ud24 = dispatchbill.BillDIY_Ud24;
                        entitymany.UserDefineIndex.BillDIY_Ud25 = dispatchbill.BillDIY_Ud25;
                        entitymany.UserDefineIndex.BillDIY_Ud26 = dispatchbill.BillDIY_Ud26;
                        entitymany.UserDefineIndex.BillDIY_Ud27 = dispatchbill.BillDIY_Ud27;
                        entitymany.UserDefineIndex.BillDIY_Ud28 = dispatchbill.BillDIY_Ud28;
                        entitymany.UserDefineIndex.BillDIY_Ud29 = dispatchbill.BillDIY_Ud29;
                        entitymany.UserDefineIndex.BillDIY_Ud30 = dispatchbill.BillDIY_Ud30;
                        entitymany.UserDefineIndex.BillDIY_Ud31 = dispatchbill.BillDIY_Ud31;
                        entitymany.UserDefineIndex.BillDIY_Ud32 = dispatchbill.BillDIY_Ud32;

                        entitymany.UserDefineIndex.BillDisplay_Ud33 = dispatchbill.BillDisplay_Ud33;
                        entitymany.UserDefineIndex.BillDisplay_Ud34 = dispatchbill.BillDisplay_Ud34;
                        entitymany.UserDefineIndex.BillDisplay_Ud35 = dispatchbill.BillDisplay_Ud35;
                        entitymany.UserDefineIndex.BillDisplay_Ud36 = dispatchbill.BillDisplay_Ud36;
                        entitymany.UserDefineIndex.BillDisplay_Ud37 = dispatchbill.BillDisplay_Ud37;
                        entitymany.UserDefineIndex.BillDisplay_Ud38 = dispatchbill.BillDisplay_Ud38;
                        entitymany.UserDefineIndex.BillDisplay_Ud39 = dispatchbill.BillDisplay_Ud39;
                        entitymany.UserDefineIndex.BillDisplay_Ud40 = dispatchbill.BillDisplay_Ud40;
                        entitymany.UserDefineIndex.BillDisplay_Ud41 = dispatchbill.BillDisplay_Ud41;
                        entitymany.UserDefineIndex.BillDisplay_Ud42 = dispatchbill.BillDisplay_Ud42;
                        entitymany.UserDefineIndex.BillDisplay_Ud43 = dispatchbill.BillDisplay_Ud43;
                        entitymany.UserDefineIndex.BillDisplay_Ud44 = dispatchbill.BillDisplay_Ud44;
                        entitymany.UserDefineIndex.BillDisplay_Ud45 = dispatchbill.BillDisplay_Ud45;
                        entitymany.UserDefineIndex.BillDisplay_Ud46 = dispatchbill.BillDisplay_Ud46;
                        entitymany.UserDefineIndex.BillDisplay_Ud47 = dispatchbill.BillDisplay_Ud47;
                        entitymany.UserDefineIndex.BillDisplay_Ud48 = dispatchbill.BillDisplay_Ud48;
                        entitymany.UserDefineIndex.BillDisplay_Ud49 = dispatchbill.BillDisplay_Ud49;
                        entitymany.UserDefineIndex.BillDisplay_Ud50 = dispatchbill.BillDisplay_Ud50;
                        entitymany.UserDefineIndex.BillDIYFullname_Ud26 = dispatchbill.BillDIYFullname_Ud26;
                        entitymany.UserDefineIndex.BillDIYFullname_Ud27 = dispatchbill.BillDIYFullname_Ud27;
                        entitymany.UserDefineIndex.BillDIYFullname_Ud28 = dispatchbill.BillDIYFullname_Ud28;
                        entitymany.UserDefineIndex.BillDIYFullname_Ud29 = dispatchbill.BillDIYFullname_Ud29;
                        entitymany.UserDefineIndex.BillDIYFullname_Ud30 = dispatchbill.BillDIYFullname_Ud30;
                        entitymany.UserDefineIndex.BillDIYFullname_Ud31 = dispatchbill.BillDIYFullname_Ud31;

                        // Details is reset here so each product's bill starts with no lines.
                        entitymany.Details = new List<SelfMadeHandOverBillDetail_SaveDto>();
                        List<SelfMadeHandOverBillDetail_SaveDto> lstdetailmany = new List<SelfMadeHandOverBillDetail_SaveDto>();

                        // Only this product's flow rows become lines, matched on
                        // RelativeProductRowID.
                        foreach (var item in dispatchbill.ProcedureFlows.Where(p=>p.RelativeProductRowID == product.RelativeProductRowID))
                        {
                            var saveitem = new SelfMadeHandOverBillDetail_SaveDto();
                            // The product row is found the same way as in single-bill mode; a
                            // missing match also ends in the generic failure.
                            var dispatchbillinfo = dispatchbill.Details.Find(p => p.ID == item.FromBillID);
                            saveitem.Details = new List<Bill_SelfMadeHandOverBill_MultiHandOver_SaveDto>();
                            saveitem.ProcedureID = item.ProcedureID;
                            saveitem.NextProcedureID = item.NextProcedureID;
                            saveitem.PID = item.PID;
                            saveitem.FullName = item.FullName;
                            saveitem.WID = item.WID;
                            saveitem.WorkGroupID = item.WorkGroupID;
                            saveitem.ItemID = dispatchbillinfo.ItemID;
                            saveitem.GoodsNumber = dispatchbillinfo.GoodsNumber;
                            saveitem.BID = dispatchbillinfo.BID;
                            saveitem.Remarks = item.Remarks;
                            saveitem.FromBillID = item.ID;
                            saveitem.FromBillNumberID = (int)item.BillNumberID;
                            saveitem.FromBillType = item.BillType;
                            saveitem.FromDispatchBillID = dispatchbillinfo.ID;
                            saveitem.ProcedureType = dispatchbillinfo.ProcedureType;
                            saveitem.UID = dispatchbillinfo.UID;
                            saveitem.HandOverEID = item.EID;
                            // There is no first-step rule in this mode, so ReceiveQty is set only
                            // for PricingType 1 lines below.
                            saveitem.Qty = dispatchbillinfo.Qty;
                            
                            saveitem.PricingType = item.PricingType;
                            lstdetailmany.Add(saveitem);
                            // hasProcportionIDs is declared outside the product loop, so it keeps
                            // the ids of earlier products too.
                            if (!hasProcportionIDs.Contains(item.RelativeProductRowID))
                            {
                                hasProcportionIDs.Add(item.RelativeProductRowID);
                            }
                        }

                        // Because the id list spans all products handled so far while
                        // lstdetailmany holds only this product's lines, earlier ids give empty
                        // groups here. As in single-bill mode, each row must have
                        // RelativeHOProductRowID 0 for the loop to end.
                        foreach (var id in hasProcportionIDs)
                        {
                            var relativegroup = lstdetailmany.Where(p => p.RelativeProductRowID == id).ToList();
                            if (relativegroup != null )
                            {
                                while (relativegroup.Count > 0)
                                {
                                    var relho = relativegroup.Find(p => p.RelativeHOProductRowID == 0);
                                    if (relho != null)
                                    {
                                        entitymany.Details.Add(relho);
                                        relativegroup.Remove(relho);
                                    }
                                }
                            }
                        }
                        // PricingType 1 lines receive their full quantity.
                        foreach (var detail in entitymany.Details.Where(p => p.PricingType == 1).ToList())
                        {
                            detail.ReceiveQty = detail.Qty;
                        }
                        foreach (var detail in entitymany.Details)
                        {
                            // The row index is the line's position in this bill only, starting at
                            // 0 for each product.
                            detail.__RowIndex = entitymany.Details.IndexOf(detail);
                            // The Find matches on the line's own ID, so it returns the first line
                            // sharing that ID, which is the line itself when IDs differ. That
                            // line's HandOverEID and WID become ReceiveEID and NextWID, unlike the
                            // next-procedure lookup of single-bill mode.
                            var procedureflowinfo = entitymany.Details.Find(p => p.ID == detail.ID);
                            if (procedureflowinfo != null)
                            {
                                detail.ReceiveEID = procedureflowinfo.HandOverEID;
                                detail.NextWID = procedureflowinfo.WID;
                            }
                        }


                        // User-defined rows are built exactly as in single-bill mode, paired with
                        // the lines by __RowIndex.
                        entitymany.UserDefineDetail = new List<UserDefineBillDetailDto>();
                        foreach (var detail in entitymany.Details)
                        {
                            var userDefineDetail = new UserDefineBillDetailDto();
                            var procedureflow = dispatchbill.ProcedureFlows.Find(p => p.ID == detail.ID);

                            userDefineDetail.__RowIndex = detail.__RowIndex;
                            userDefineDetail.BillDIY_Ud1 = procedureflow.BillDIY_Ud1;
                            userDefineDetail.BillDIY_Ud2 = procedureflow.BillDIY_Ud2;
                            userDefineDetail.BillDIY_Ud3 = procedureflow.BillDIY_Ud3;
                            userDefineDetail.BillDIY_Ud4 = procedureflow.BillDIY_Ud4;
                            userDefineDetail.BillDIY_Ud5 = procedureflow.BillDIY_Ud5;
                            userDefineDetail.BillDIY_Ud6 = procedureflow.BillDIY_Ud6;
                            userDefineDetail.BillDIY_Ud7 = procedureflow.BillDIY_Ud7;
                            userDefineDetail.BillDIY_Ud8 = procedureflow.BillDIY_Ud8;
                            userDefineDetail.BillDIY_Ud9 = procedureflow.BillDIY_Ud9;
                            userDefineDetail.BillDIY_Ud10 = procedureflow.BillDIY_Ud10;
                            userDefineDetail.BillDIY_Ud11 = procedureflow.BillDIY_Ud11;
                            userDefineDetail.BillDIY_Ud12 = procedureflow.BillDIY_Ud12;
                            userDefineDetail.BillDIY_Ud13 = procedureflow.BillDIY_Ud13;
                            userDefineDetail.BillDIY_Ud14 = procedureflow.BillDIY_Ud14;
                            userDefineDetail.BillDIY_Ud15 = procedureflow.BillDIY_Ud15;
                            userDefineDetail.BillDIY_Ud16 = procedureflow.BillDIY_Ud16;
                            userDefineDetail.BillDIY_Ud17 = procedureflow.BillDIY_Ud17;
                            userDefineDetail.BillDIY_Ud18 = procedureflow.BillDIY_Ud18;
                            userDefineDetail.BillDIY_Ud19 = procedureflow.BillDIY_Ud19;
                            userDefineDetail.BillDIY_Ud20 = procedureflow.BillDIY_Ud20;
                            userDefineDetail.BillDIY_Ud21 = procedureflow.BillDIY_Ud21;
                            userDefineDetail.BillDIY_Ud22 = procedureflow.BillDIY_Ud22;
                            userDefineDetail.BillDIY_Ud23 = procedureflow.BillDIY_Ud23;
                            userDefineDetail.BillDIY_Ud24 = procedureflow.BillDIY_Ud24;
                            userDefineDetail.BillDIY_Ud25 = procedureflow.BillDIY_Ud25;
                            userDefineDetail.BillDIY_Ud26 = procedureflow.BillDIY_Ud26;
                            userDefineDetail.BillDIY_Ud27 = procedureflow.BillDIY_Ud27;
                            userDefineDetail.BillDIY_Ud28 = procedureflow.BillDIY_Ud28;
                            userDefineDetail.BillDIY_Ud29 = procedureflow.BillDIY_Ud29;
                            userDefineDetail.BillDIY_Ud30 = procedureflow.BillDIY_Ud30;
                            userDefineDetail.BillDIY_Ud31 = procedureflow.BillDIY_Ud31;
                            userDefineDetail.BillDIY_Ud32 = procedureflow.BillDIY_Ud32;
                            entitymany.UserDefineDetail.Add(userDefineDetail);
                        }


                        // A product whose flow rows gave no lines is left out without an error.
                        if (entitymany.Details.Count > 0)
                        {
                            // The maker name is looked up again for each product that has lines.
                            var _EmpName = string.Empty;
                            if (EID > 0)
                            {
                                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                                {
                                    SqlDbParameters fullnameSqlParameters = new SqlDbParameters();
                                    fullnameSqlParameters.Add("@EID", EID);
                                    _EmpName = dbContext.QueryFirstOrDefault<string>("Select FullName From bas_employee where EID = @EID ", fullnameSqlParameters);
                                }
                            }
                            // Here the maker fields are set before the code request, so
                            // codeDto.MakerName carries the looked-up name.
                            entitymany.MakerName = _EmpName;
                            entitymany.Maker = EID;

                            // A code is requested even in check mode, before the IfShowModal test.
                            if (appService != null)
                            {
                                var codeDto = new BillCodeDto();
                                codeDto.BillnumberId = -1;
                                codeDto.BillType = entitymany.BillType;
                                codeDto.EID = entitymany.EID;
                                codeDto.EFullName = entitymany.EFullName;
                                codeDto.DFullName = entitymany.DFullName;
                                codeDto.SID = entitymany.SID;
                                codeDto.MakerName = entitymany.MakerName;
                                codeDto.BillDate = entitymany.BillDate;
                                codeDto.wfullname = dispatchbill.WFullName;
                                entitymany.BillCode = appService.GetBillCode(codeDto);
                            }
                            
                            // The same fixed ImportType as in single-bill mode.
                            entitymany.ImportType = -592;

                            // In check mode nothing is saved or logged; only the product ids
                            // gathered above are reported afterwards.
                            if (!IfShowModal)
                            {
                                // Each product's bill is saved on its own call. A save with no
                                // positive bill number adds no code, but the loop moves on to the
                                // next product.
                                var result = SaveHandOverBill(entitymany, EID, TenantId);
                                if (result.Result.BillNumberid > 0)
                                {
                                    if (IfSendMessage)
                                    {
                                        SendMessage sendInstance = new SendMessage();
                                        sendInstance.PacketData(result.Result.BillNumberid, (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE);
                                    }
                                    // The code is wrapped in brackets here so that the final
                                    // message can simply join them.
                                    lstbillcode.Add("【" + entitymany.BillCode + "】");
                                }
                                
                                // The log call runs after every save attempt, whatever its result,
                                // using the bill number found on the save result.
                                BillOperationLogHandler.RecordBillOperationLog(result.Result.BillNumberid, (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, "dbo.Bill_SelfMadeHandOverIndex", true, IfReport ? BillOperationType.DispatchReportAutoAdd : BillOperationType.DispatchAutoAdd);
                            }
                        }
                    }
                    // Every product was skipped because it already has a handover bill.
                    if (!GenerateIsTrue)
                    {
                        return new BillResultOutput(new BillHandleResult()
                        {
                            Type = MsgType.WithError,
                            State = BillHandleState.Error,
                            Message = "派工单产成品均已存在下游工序交接单，无法再次生单！"
                        });
                    }
                    // In check mode MetaData lists the product ids gathered, for example "4,7".
                    if (IfShowModal)
                    {
                        return new BillResultOutput(new BillHandleResult()
                        {
                            Type = 0,
                            State = BillHandleState.Success,
                            Message = "有可生成的工序交接单！",
                            MetaData = string.Join(",", hasProcportionIDs)
                        });
                    }
                    else
                    {
                        // Products passed the check, but no bill was saved; this covers failed
                        // saves and products with no lines.
                        if (lstbillcode.Count <= 0)
                        {
                            return new BillResultOutput(new BillHandleResult()
                            {
                                Type = MsgType.WithError,
                                State = BillHandleState.Error,
                                Message = "没有可生成的工序交接单！"
                            });
                        }
                        // The success message joins the saved codes, for example "【X1】,【X2】".
                        return new BillResultOutput(new BillHandleResult()
                        {
                            Type = 0,
                            State = BillHandleState.Success,
                            Message = "已生成工序交接单" + string.Join(",", lstbillcode)
                        });
                    }
                }
            }
            catch (BillHandleResultException ex)
            {
                // The exception's own handle result is returned after logging it with the dispatch
                // bill number.
                this.Logger.Error("派工单->工序交接单生成失败:billnumberid:" + billnumberID, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an error id, which is added to the message only when it is
                // not empty.
                var errorId = this.Logger.Error("单据生成异常", ex);
                return new BillResultOutput(new BillHandleResult() { Type = (MsgType)BillHandleState.Exception, State = BillHandleState.Exception, Message = "派工单->工序交接单生成失败！" + (!String.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : String.Empty) });
            }

            // Reached only when DispatchGenerateType is not 0, 1 or 2, since every path of both
            // branches returns earlier; the result is empty.
            return new BillResultOutput(new BillHandleResult() { });
        }
    }
}
