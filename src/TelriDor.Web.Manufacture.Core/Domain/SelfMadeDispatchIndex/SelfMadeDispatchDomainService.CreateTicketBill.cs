/*
 * Turns an audited self-made dispatch bill into a new self-made ticket bill and saves it.
 * CreateTicketBill loads the dispatch bill, keeps only the chosen and unfrozen product rows with
 * their procedure flows, and builds one ticket row per flow, or one per employee when the flow
 * names a work group. It then fills pay totals, drops rows with no remaining quantity and copies
 * user-define fields. With IfShowModal it stops there and returns the source flow IDs; otherwise
 * it sets the maker and bill code, saves through SaveTicketBill and records an operation log.
 * Failures, both thrown and returned, come back as a BillResultOutput rather than as exceptions.
 */
using System; 
using System.Collections.Generic;
using System.Linq; 
using Galbenia;
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.Languages;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using static TelriDor.Web.Core.Billings.BillResultOutput;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Repository;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.LoadBill;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex
{
    public partial class SelfMadeDispatchDomainService : BillBaseDominService, ISelfMadeDispatchDomainService, ISaveBillDomainProvider<Bill_SelfMadeDispatchIndex_Entity>, ITransientDependency
    {

        public  BillResultOutput CreateTicketBill(long billnumberID, int EID, int TenantId, bool IfReport = false, List<int> billids = null, bool IfShowModal=false)
        {
            // Every path through the try and both catch blocks assigns this before the single
            // return at the end.
            BillResultOutput result;
            try
            {
                // The bill manager is resolved from the container on each call. It both loads the
                // dispatch bill and creates the blank ticket bill below.
                var bmanager = TelriDor.Web.FrameWorks.IocInstance.Resolve<ISelfMadeBillManager>();
                // The request names the existing dispatch bill by billnumberID and the dispatch
                // bill type.
                var aReqBill = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
                {
                    BillNumberID = billnumberID,
                    BillType = TelriDor.Web.Models.BillType.SELFMADE_DISPATCHBILL_VCHTYPE
                }, TelriDor.Web.Models.BillType.SELFMADE_DISPATCHBILL_VCHTYPE);
                var reqBill = default(SelfMadeDispatchBillIndex_LoadBillDto);
                var reqLoad = true;
                // Any exception thrown while loading is swallowed here. A load failure and a bill
                // that does not exist both end in the same error result below.
                try
                {
                    reqBill = bmanager.LoadBill<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>(aReqBill);
                }
                catch
                {
                    reqLoad = false;

                }

                if (!reqLoad || reqBill == null)
                {
                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = "单据不存在！"
                    });
                }

                // A dispatch bill with IfAudit equal to 0 is rejected before any row is touched.
                if (reqBill.IfAudit == 0)
                {
                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = "派工单未审核,无法生票！"
                    });
                }

                // A null billids keeps every detail row. An empty list removes them all. Procedure
                // flows of removed detail rows are dropped with them.
                if (billids != null)
                {
                    reqBill.Details.RemoveAll(t => !billids.Contains(t.ID));
                    reqBill.ProcedureFlows.RemoveAll(f => !reqBill.Details.Exists(d => d.RelativeProductRowID == f.RelativeProductRowID));

                }

                //处理后续工序
                foreach (var item in reqBill.Details)
                {
                    // The flows of a frozen product row (IsStop > 0) are removed here. The row
                    // itself is removed only after the loop, because removing from Details while
                    // iterating over it would throw.
                    if (item.IsStop > 0)
                    {
                        reqBill.ProcedureFlows.RemoveAll(t => t.RelativeProductRowID == item.RelativeProductRowID);

                    }

                }

                // After this line Details holds only unfrozen rows, and ProcedureFlows holds only
                // flows whose product row was kept and is unfrozen.
                reqBill.Details.RemoveAll(t => t.IsStop > 0);//过滤掉冻结的数据

                // BillNumberID -1 asks NewBill for a blank ticket bill, not an existing one.
                var aBill = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
                {
                    BillNumberID = -1,
                    BillType = TelriDor.Web.Models.BillType.SELFMADE_TICKET_VCHTYPE
                }, TelriDor.Web.Models.BillType.SELFMADE_TICKET_VCHTYPE);
                // The blank ticket is mapped into the save DTO, so Bill carries whatever defaults
                // NewBill set, such as BillType, BillDate and SID, which are read later for the
                // bill code.
                var Bill = bmanager.NewBill<SelfMadeTicketBillIndex_LoadBillDto, LoadBillInputDto>(aBill).MapTo<SelfMadeTicketBillIndex_LoadBillDto, SelfMadeTicketBillIndex_SaveDto>(cfg =>
                {
                    cfg.CreateMap<SelfMadeTicketBillIndex_LoadBillDto, SelfMadeTicketBillIndex_SaveDto>();
                });

                // Header fields come from the dispatch bill. Below, the user-define header is a
                // new object, so its fields hold only the values copied from the dispatch bill.
                // Only full-name fields 26 to 31 are copied.
                Bill.EID = reqBill.EID;
                Bill.EFullName = reqBill.EFullName;
                Bill.DID = reqBill.DID;
                Bill.DFullName = reqBill.DFullName;
                Bill.Explain = reqBill.Explain;
                Bill.UserDefineIndex = new UserDefineBillIndexDto();
                Bill.UserDefineIndex.BillDIY_Ud1 = reqBill.BillDIY_Ud1;
                Bill.UserDefineIndex.BillDIY_Ud2 = reqBill.BillDIY_Ud2;
                Bill.UserDefineIndex.BillDIY_Ud3 = reqBill.BillDIY_Ud3;
                Bill.UserDefineIndex.BillDIY_Ud4 = reqBill.BillDIY_Ud4;
                Bill.UserDefineIndex.BillDIY_Ud5 = reqBill.BillDIY_Ud5;
                Bill.UserDefineIndex.BillDIY_Ud6 = reqBill.BillDIY_Ud6;
                Bill.UserDefineIndex.BillDIY_Ud7 = reqBill.BillDIY_Ud7;
                Bill.UserDefineIndex.BillDIY_Ud8 = reqBill.BillDIY_Ud8;
                Bill.UserDefineIndex.BillDIY_Ud9 = reqBill.BillDIY_Ud9;
                Bill.UserDefineIndex.BillDIY_Ud10 = reqBill.BillDIY_Ud10;
                Bill.UserDefineIndex.BillDIY_Ud11 = reqBill.BillDIY_Ud11;
                Bill.UserDefineIndex.BillDIY_Ud12 = reqBill.BillDIY_Ud12;
                Bill.UserDefineIndex.BillDIY_Ud13 = reqBill.BillDIY_Ud13;
                Bill.UserDefineIndex.BillDIY_Ud14 = reqBill.BillDIY_Ud14;
                Bill.UserDefineIndex.BillDIY_Ud15 = reqBill.BillDIY_Ud15;
                Bill.UserDefineIndex.BillDIY_Ud16 = reqBill.BillDIY_Ud16;
                Bill.UserDefineIndex.BillDIY_Ud17 = reqBill.BillDIY_Ud17;
                Bill.UserDefineIndex.BillDIY_Ud18 = reqBill.BillDIY_Ud18;
                Bill.UserDefineIndex.BillDIY_Ud19 = reqBill.BillDIY_Ud19;
                Bill.UserDefineIndex.BillDIY_Ud20 = reqBill.BillDIY_Ud20;
                Bill.UserDefineIndex.BillDIY_Ud21 = reqBill.BillDIY_Ud21;
                Bill.UserDefineIndex.BillDIY_Ud22 = reqBill.BillDIY_Ud22;
                Bill.UserDefineIndex.BillDIY_Ud23 = reqBill.BillDIY_Ud23;
                Bill.UserDefineIndex.BillDIY_Ud24 = reqBill.BillDIY_Ud24;
                Bill.UserDefineIndex.BillDIY_Ud25 = reqBill.BillDIY_Ud25;
                Bill.UserDefineIndex.BillDIY_Ud26 = reqBill.BillDIY_Ud26;
                Bill.UserDefineIndex.BillDIY_Ud27 = reqBill.BillDIY_Ud27;
                Bill.UserDefineIndex.BillDIY_Ud28 = reqBill.BillDIY_Ud28;
                Bill.UserDefineIndex.BillDIY_Ud29 = reqBill.BillDIY_Ud29;
                Bill.UserDefineIndex.BillDIY_Ud30 = reqBill.BillDIY_Ud30;
                Bill.UserDefineIndex.BillDIY_Ud31 = reqBill.BillDIY_Ud31;
                Bill.UserDefineIndex.BillDIY_Ud32 = reqBill.BillDIY_Ud32;
                Bill.UserDefineIndex.BillDisplay_Ud33 = reqBill.BillDisplay_Ud33;
                Bill.UserDefineIndex.BillDisplay_Ud34 = reqBill.BillDisplay_Ud34;
                Bill.UserDefineIndex.BillDisplay_Ud35 = reqBill.BillDisplay_Ud35;
                Bill.UserDefineIndex.BillDisplay_Ud36 = reqBill.BillDisplay_Ud36;
                Bill.UserDefineIndex.BillDisplay_Ud37 = reqBill.BillDisplay_Ud37;
                Bill.UserDefineIndex.BillDisplay_Ud38 = reqBill.BillDisplay_Ud38;
                Bill.UserDefineIndex.BillDisplay_Ud39 = reqBill.BillDisplay_Ud39;
                Bill.UserDefineIndex.BillDisplay_Ud40 = reqBill.BillDisplay_Ud40;
                Bill.UserDefineIndex.BillDisplay_Ud41 = reqBill.BillDisplay_Ud41;
                Bill.UserDefineIndex.BillDisplay_Ud42 = reqBill.BillDisplay_Ud42;
                Bill.UserDefineIndex.BillDisplay_Ud43 = reqBill.BillDisplay_Ud43;
                Bill.UserDefineIndex.BillDisplay_Ud44 = reqBill.BillDisplay_Ud44;
                Bill.UserDefineIndex.BillDisplay_Ud45 = reqBill.BillDisplay_Ud45;
                Bill.UserDefineIndex.BillDisplay_Ud46 = reqBill.BillDisplay_Ud46;
                Bill.UserDefineIndex.BillDisplay_Ud47 = reqBill.BillDisplay_Ud47;
                Bill.UserDefineIndex.BillDisplay_Ud48 = reqBill.BillDisplay_Ud48;
                Bill.UserDefineIndex.BillDisplay_Ud49 = reqBill.BillDisplay_Ud49;
                Bill.UserDefineIndex.BillDisplay_Ud50 = reqBill.BillDisplay_Ud50;
                Bill.UserDefineIndex.BillDIYFullname_Ud26 = reqBill.BillDIYFullname_Ud26;
                Bill.UserDefineIndex.BillDIYFullname_Ud27 = reqBill.BillDIYFullname_Ud27;
                Bill.UserDefineIndex.BillDIYFullname_Ud28 = reqBill.BillDIYFullname_Ud28;
                Bill.UserDefineIndex.BillDIYFullname_Ud29 = reqBill.BillDIYFullname_Ud29;
                Bill.UserDefineIndex.BillDIYFullname_Ud30 = reqBill.BillDIYFullname_Ud30;
                Bill.UserDefineIndex.BillDIYFullname_Ud31 = reqBill.BillDIYFullname_Ud31;

                // Each remaining flow yields one or more ticket rows. A database context is
                // created per flow and disposed at the end of that iteration.
                foreach (var item in reqBill.ProcedureFlows)
                {
                    using (var conn = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        // A flow with a work group becomes one row per employee in that group. If
                        // the group has no employees, control falls through and the flow becomes a
                        // single row with no EID, the same as a flow without a group.
                        if (item.WorkGroupID > 0) //如果是工作组，查出组下所有人
                        {
                            var parameters = new SqlDbParameters();
                            parameters.Add("@workgroupdid", item.WorkGroupID);
                            var eidResult = conn.Query<int>("select eid from Bas_WorkGroup_Employee where workgroupid = @workgroupdid", parameters).ToList();
                            if (eidResult != null && eidResult.Count > 0)
                            {
                                foreach (var eid in eidResult)
                                {
                                    var detail = new SelfMadeTicketBillDetail_SaveDto();

                                    // The flow's product row, matched by RelativeProductRowID,
                                    // supplies ItemID, GoodsNumber, BID and UID.
                                    var bd = reqBill.Details.Find(t => t.RelativeProductRowID == item.RelativeProductRowID);
                                    detail.ProcedureID = item.ProcedureID;
                                    detail.PID = item.PID;
                                    detail.FullName = item.PFullName;
                                    detail.WID = item.WID;
                                    detail.WorkGroupID = item.WorkGroupID;
                                    detail.ItemID = bd.ItemID;
                                    detail.GoodsNumber = bd.GoodsNumber;
                                    detail.BID = bd.BID;
                                    detail.Remarks = item.Remarks;
                                    detail.FromBillID = item.ID;
                                    detail.FromBillNumberID = (int)item.BillNumberID;
                                    detail.FromBilltype = item.BillType;
                                    detail.Salary = item.Salary;
                                    detail.SalaryHor = item.SalaryHor;
                                    detail.UID = bd.UID;
                                    detail.EID = eid;
                                    // The ticket takes only the quantity not yet reported. For
                                    // example, Qty 10 with ReportQty 4 gives 6. A group of three
                                    // employees gets three rows of 6 each, not 2 each.
                                    detail.Qty = item.Qty - item.ReportQty;
                                    detail.PricingType = item.PricingType;
                                    Bill.Details.Add(detail);
                                }
                                // This skips the single-row path below, so a group that has
                                // employees never also gets a row without an EID.
                                continue;
                            }
                        }

                        var detail1 = new SelfMadeTicketBillDetail_SaveDto();
                        // This builds the same row as the group branch, minus EID.
                        var bd1 = reqBill.Details.Find(t => t.RelativeProductRowID == item.RelativeProductRowID);
                        detail1.ProcedureID = item.ProcedureID;
                        detail1.PID = item.PID;
                        detail1.FullName = item.PFullName;
                        detail1.WID = item.WID;
                        detail1.WorkGroupID = item.WorkGroupID;
                        detail1.ItemID = bd1.ItemID;
                        detail1.GoodsNumber = bd1.GoodsNumber;
                        detail1.BID = bd1.BID;
                        detail1.Remarks = item.Remarks;
                        detail1.FromBillID = item.ID;
                        detail1.FromBillNumberID = (int)item.BillNumberID;
                        detail1.FromBilltype = item.BillType;
                        detail1.Salary = item.Salary;
                        detail1.SalaryHor = item.SalaryHor;
                        detail1.UID = bd1.UID;
                        detail1.PricingType = item.PricingType;
                        detail1.Qty = item.Qty - item.ReportQty;
                        Bill.Details.Add(detail1);
                    }

                }


                // The M-prefixed fields mirror the base fields at unit rate 1, so with Qty 6 they
                // become MQty 6, MReportQty 6 and MQualifiedQty 6. Reported and qualified quantity
                // start equal to the remaining quantity.
                foreach (var item in Bill.Details)
                {
                    //处理相关计时计件数据
                    item.MSalary = item.Salary;
                    item.ReportQty = item.Qty;
                    item.QualifiedQty = item.Qty;
                    item.MUnitRate = 1;
                    item.MUID = item.UID;
                    item.MQty = item.Qty;
                    item.MQualifiedQty = item.QualifiedQty;
                    item.MReportQty = item.ReportQty;
                    item.MConcessionQty = item.ConcessionQty;
                    // __RowIndex is the row's position at this point. It is copied into the
                    // matching user-define row below (ud.__RowIndex), which keeps the pairing intact
                    // even after the rows of no quantity are removed and leave gaps.
                    item.__RowIndex = Bill.Details.IndexOf(item);
                    // PricingType 1 pays by hours: the piece-rate salary is cleared and
                    // SumSalaryHor is ReportHour times SalaryHor, passed through ToTotal.
                    if (item.PricingType == 1)
                    {
                        item.Salary = 0;
                        item.MSalary = 0;
                        item.SumSalaryNum = 0;
                        item.SumSalaryHor = (
                             item.ReportHour *
                   item.SalaryHor).ToTotal();
                    }
                    else
                    {
                        // Every other pricing type pays by quantity. The hour fields are zeroed,
                        // and SumSalaryNum is set only when MSalary has a value. For example,
                        // MReportQty 6 with MSalary 2.5 gives 15 before ToTotal.
                        item.SalaryHor = 0;
                        item.ReportHour = 0;
                        if (item.MSalary.HasValue)
                        {
                            item.SumSalaryNum = (item.MReportQty * item.MSalary.Value).ToTotal();
                        }
                    }
                    // SumSalary adds the hour part, the piece part and OtherSalary. In the
                    // quantity branch SumSalaryHor is not reset here, so it keeps whatever value
                    // the row already held.
                    item.SumSalary = item.SumSalaryHor + item.SumSalaryNum + item.OtherSalary;

                }

                // The error is returned only when no row has a positive quantity, for example when
                // every flow is already fully reported (Qty 10, ReportQty 10 gives 0).
                if (!Bill.Details.Exists(t => t.Qty > 0))
                {
                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = "无可生成工票单据工序，请确认！"
                    });
                }

                // Rows whose remaining quantity is zero or negative are dropped. The __RowIndex
                // values of the rows left keep the gaps.
                Bill.Details.RemoveAll(t => t.Qty <= 0);//过滤掉数量小于0的数据

                // The user-define detail list is set here, before the early return below, although
                // it is filled only on the save path.
                Bill.UserDefineDetail = new List<UserDefineBillDetailDto>();

                // This is a preview path. Nothing is saved, and the success result carries the
                // FromBillID of every remaining row, joined with commas. A flow expanded for a
                // work group repeats its ID, as in "12,15,15".
                if (IfShowModal)
                {

                    var dids = from t in Bill.Details select t.FromBillID;

                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithOk,
                        State = BillHandleState.Success,
                        Message = "有可生成的工票！"
                        ,
                        MetaData = string.Join(",",dids)
                    });
                }

                // Each kept ticket row gets one user-define row, with fields 1 to 32 copied from
                // the flow it was built from.
                foreach (var detail in Bill.Details)
                {
                    var ud = new UserDefineBillDetailDto();

                    // The flow is found by the three source keys copied into the row when it was
                    // created: ID, BillType and BillNumberID.
                    var refprocess = reqBill.ProcedureFlows.Find(f => f.ID == detail.FromBillID && f.BillType == detail.FromBilltype && f.BillNumberID == detail.FromBillNumberID);
                    ud.__RowIndex = detail.__RowIndex;
                    ud.BillDIY_Ud1 = refprocess.BillDIY_Ud1;
                    ud.BillDIY_Ud2 = refprocess.BillDIY_Ud2;
                    ud.BillDIY_Ud3 = refprocess.BillDIY_Ud3;
                    ud.BillDIY_Ud4 = refprocess.BillDIY_Ud4;
                    ud.BillDIY_Ud5 = refprocess.BillDIY_Ud5;
                    ud.BillDIY_Ud6 = refprocess.BillDIY_Ud6;
                    ud.BillDIY_Ud7 = refprocess.BillDIY_Ud7;
                    ud.BillDIY_Ud8 = refprocess.BillDIY_Ud8;
                    ud.BillDIY_Ud9 = refprocess.BillDIY_Ud9;
                    ud.BillDIY_Ud10 = refprocess.BillDIY_Ud10;
                    ud.BillDIY_Ud11 = refprocess.BillDIY_Ud11;
                    ud.BillDIY_Ud12 = refprocess.BillDIY_Ud12;
                    ud.BillDIY_Ud13 = refprocess.BillDIY_Ud13;
                    ud.BillDIY_Ud14 = refprocess.BillDIY_Ud14;
                    ud.BillDIY_Ud15 = refprocess.BillDIY_Ud15;
                    ud.BillDIY_Ud16 = refprocess.BillDIY_Ud16;
                    ud.BillDIY_Ud17 = refprocess.BillDIY_Ud17;
                    ud.BillDIY_Ud18 = refprocess.BillDIY_Ud18;
                    ud.BillDIY_Ud19 = refprocess.BillDIY_Ud19;
                    ud.BillDIY_Ud20 = refprocess.BillDIY_Ud20;
                    ud.BillDIY_Ud21 = refprocess.BillDIY_Ud21;
                    ud.BillDIY_Ud22 = refprocess.BillDIY_Ud22;
                    ud.BillDIY_Ud23 = refprocess.BillDIY_Ud23;
                    ud.BillDIY_Ud24 = refprocess.BillDIY_Ud24;
                    ud.BillDIY_Ud25 = refprocess.BillDIY_Ud25;
                    ud.BillDIY_Ud26 = refprocess.BillDIY_Ud26;
                    ud.BillDIY_Ud27 = refprocess.BillDIY_Ud27;
                    ud.BillDIY_Ud28 = refprocess.BillDIY_Ud28;
                    ud.BillDIY_Ud29 = refprocess.BillDIY_Ud29;
                    ud.BillDIY_Ud30 = refprocess.BillDIY_Ud30;
                    ud.BillDIY_Ud31 = refprocess.BillDIY_Ud31;
                    ud.BillDIY_Ud32 = refprocess.BillDIY_Ud32;

                    Bill.UserDefineDetail.Add(ud);
                }


                #region 委外导入
                // ImportType is set on every generated ticket, whatever the value of EID.
                Bill.ImportType = -590;
                var moname = "";
                // When EID is positive, the maker's full name is read from bas_employee. Otherwise
                // MakerName stays an empty string. Maker is set to EID in both cases.
                if (EID > 0)
                {
                    using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        SqlDbParameters sqlDbParameters = new SqlDbParameters();
                        sqlDbParameters.Add("@EID", EID);
                        moname = dbContext.QueryFirstOrDefault<string>("Select FullName From bas_employee where EID = @EID ", sqlDbParameters);
                    }
                }
                Bill.MakerName = moname;
                Bill.Maker = EID;
                #endregion
                // 生成单据编号
                if (appService != null)
                {
                    var billCodeDto = new BillCodeDto();
                    billCodeDto.BillnumberId = -1;
                    billCodeDto.BillType = Bill.BillType;
                    billCodeDto.EID = Bill.EID;
                    billCodeDto.EFullName = Bill.EFullName;
                    billCodeDto.DFullName = Bill.DFullName;
                    billCodeDto.SID = Bill.SID;
                    billCodeDto.MakerName = Bill.MakerName;
                    billCodeDto.BillDate = Bill.BillDate;
                    billCodeDto.wfullname = reqBill.WFullName;


                    Bill.BillCode = appService.GetBillCode(billCodeDto);
                }


                // The save result decides the outcome. A positive BillNumberid counts as success,
                // and any other result from SaveTicketBill is passed back to the caller unchanged.
                var res = this.SaveTicketBill(Bill, EID, TenantId);
                if (res.Result.BillNumberid > 0)
                {

                    // The operation log records the new ticket's bill number. IfReport chooses
                    // between the report-driven and the plain automatic-add operation type.
                    BillOperationLogHandler.RecordBillOperationLog(res.Result.BillNumberid, (int)BillType.SELFMADE_TICKET_VCHTYPE, "dbo.Bill_SelfMadeTicketIndex", true, IfReport ? BillOperationType.DispatchReportAutoAdd : BillOperationType.DispatchAutoAdd);
                    result = new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithOk,
                        State = BillHandleState.Success,
                        Message = "已生成工票【" + Bill.BillCode + "】",
                        BillCode = Bill.BillCode,
                        BillNumberid = res.Result.BillNumberid
                    });
                }
                else
                {
                    result = res;
                }
            }
            catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException ex)
            {
                // Handled bill errors are logged with the dispatch billnumberID, and their own
                // HandleResult is returned as is.
                this.Logger.Error("派工单->工票生成失败:billnumberid:" + billnumberID, ex);
                result = new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Any other exception is logged. The id the logger returns is added to the message
                // only when it is not empty.
                string errorId = this.Logger.Error("单据生成异常", ex);
                result = new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.Exception,
                    State = BillHandleState.Exception,
                    Message = "派工单->工票生成失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty)
                });
            }


            return result;
        }

    }
}
