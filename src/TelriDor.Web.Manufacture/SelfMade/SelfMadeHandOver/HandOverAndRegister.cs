/*
 * Serves a page that lists either multi-hand-over detail rows or operator quantity registrations
 * for one hand-over bill row, depending on IsHandOver, and exposes three web methods that act on
 * those rows. SaveRegister replaces the per-operator quantity rows of one hand-over record inside
 * a transaction. SaveAndHandOver passes the edited records to SelfMadeHandOverDomainService and
 * turns its exceptions into BillResultOutput failures. HandOverBack withdraws one hand-over
 * record: it checks linked tickets and dispatch-bill quantities, deletes the record, recomputes
 * the bill's totals and the next procedure's received quantity, refreshes task-bill quantities
 * through the domain service, and commits only if every check passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeHandOverIndex;
using TelriDor.Web.Manufacture.Core.Entitys;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeHandOver
{
    /// <summary>
    /// Page controller typed on HandOverAndRegisterPageParams; the pageParams it reads come from
    /// the base class.
    /// </summary>
    public class HandOverAndRegister : ParamsPagerController<HandOverAndRegisterPageParams>
    {
        /// <summary>
        /// 日志对象
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        public override void Initialize()
        {
            // Runs the base setup before pageParams is read and the page context entries are
            // added.
            base.Initialize();
            Context["Title"] = pageParams.IsHandOver ? "多次移交" : "操作工加工数量登记列表";
            Context["IsHandOver"] = pageParams.IsHandOver;
            Context["CanHandOverBack"] = pageParams.CanHandOverBack;

            // The same provider type feeds DataSource in hand-over mode and DataSource1 otherwise;
            // the key that is not used is set to null explicitly.
            if (pageParams.IsHandOver == true)
            {
                Context["DataSource"] = new LoadSelfMadeHandOverBillDetailDataProvider(pageParams);
                Context["DataSource1"] = null;
            }
            else
            {
                Context["DataSource"] = null;
                Context["DataSource1"] = new LoadSelfMadeHandOverBillDetailDataProvider(pageParams);
            }
        }

        [WebMethod]
        public ResultInfo SaveRegister(long billnumberId, BillType billType, long billId, long multiHandOverID,List<Bill_SelfMadeHandOverBill_MultiHandOver_Qty_SaveDto> list)
        {
            ResultInfo resultInfo = new ResultInfo();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dbContext.BeginTransaction();

                try
                {
                    // Deleting the whole key first means rows removed on the page vanish, and
                    // saving the same list twice leaves the same rows.
                    string sql = @"delete from Bill_SelfMadeHandOverBill_MultiHandOver_Qty where BillNumberId=@billNumberID and billType=@billType and BillId=@billId and MultiHandOverID=@multihandoverid;";
                    dbContext.Execute(sql, new 
                    {
                        billNumberID=billnumberId,
                        billType = billType,
                        billId = billId,
                        multihandoverid = multiHandOverID
                    },dbContext.Transaction);

                    sql = @"insert into Bill_SelfMadeHandOverBill_MultiHandOver_Qty (BillNumberId,BillType,BillId,MultiHandOverID,WorkGroupID,EID,QualifiedQty,ConcessionQty,MaterialScrapQty,SelfMadeScrapQty,ShowOrder,Remarks,UsedHours) values (@BillNumberId,@BillType,@BillId,@MultiHandOverID,@WorkGroupID,@EID,@QualifiedQty,@ConcessionQty,@MaterialScrapQty,@SelfMadeScrapQty,@ShowOrder,@Remarks,@UsedHours); ";

                    // Stamps the key onto every row so the inserted rows match what the delete
                    // removes. ShowOrder takes the grid row index, so the row with __RowIndex 2 is
                    // stored with ShowOrder 2. A null list throws here and ends in the catch
                    // block.
                    list.ForEach(u =>
                    {
                        u.BillNumberID = billnumberId;
                        u.BillType = billType.ToInt();
                        u.BillID = billId;
                        u.MultiHandOverID = multiHandOverID;
                        u.ShowOrder = u.__RowIndex;
                    });
                    dbContext.Execute(sql, list, dbContext.Transaction);

                    dbContext.Commit();
                }
                catch (Exception ex)
                {
                    // Rolling back restores the deleted rows, so a failed insert leaves the
                    // previous registration intact.
                    dbContext.Rollback();
                    resultInfo.Code = "ERROR";
                    resultInfo.Msg = "保存登记信息失败，请重试！";
                    IocInstance.Resolve<ILogger>().Error("保存登记信息失败:" + ex.Message);
                }
            }

            return resultInfo;
        }

        [WebMethod]
        public BillResultOutput SaveAndHandOver(List<Bill_SelfMadeHandOverBill_MultiHandOver_Entity> details)
        {
            try
            {
                var service = IocInstance.Resolve<SelfMadeHandOverDomainService>();
                var result = service.SaveAndHandOver(details, false);
                return result;
            }
            catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException billHandleResultException)
            {
                this.Logger.Error("移交或保存异常！明细ID:" + details[0].BillID, billHandleResultException);
                return new BillResultOutput(billHandleResultException.HandleResult);
            }
            catch (Exception ex)
            {
                string logID = this.Logger.Error("移交或保存异常",ex);
                return BillResultOutput.Failed("移交或保存异常！" + (
                        !string.IsNullOrEmpty(logID) ? "异常ID：" + logID : string.Empty
                    ));
            }
        }

        [WebMethod]
        public BillResultOutput HandOverBack(long ID, long BillID, long BillNumberID)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    dbContext.BeginTransaction();

                    var parameters = new SqlDbParameters();
                    parameters.Add("@ID", ID);
                    parameters.Add("@BillID", BillID);
                    parameters.Add("@BillNumberID", BillNumberID);
                    // The procedure type chooses whether the dispatch-bill quantity checks below
                    // apply.
                    var processTypes = dbContext.QueryFirstOrDefault<Int32>(@"select proceduretype from Bill_SelfMadeHandOverBill where ID=@BillID", parameters, dbContext.Transaction);
                    // Finds a ticket created from this exact hand-over record, matched through
                    // FromMultiHandOverID. Any such ticket blocks the withdrawal.
                    var ticketCode = dbContext.QueryFirstOrDefault<string>(@"select Top 1 c.billcode from Bill_SelfMadeHandOverBill_MultiHandOver A 
                           INNER JOIN Bill_SelfMadeTicketBill B on A.BillNumberID = B.FromBillNumberID AND A.BillID = B.FromBillID AND A.BillType = B.FromBillType AND A.ID = B.FromMultiHandOverID
                           INNER JOIN Bill_SelfMadeTicketIndex c on b.BillNumberID = c.BillNumberID AND b.BillType = c.BillType 
                           where A.ID=@ID", parameters, dbContext.Transaction);
                    if (!string.IsNullOrEmpty(ticketCode))
                    {
                        return BillResultOutput.Failed("该移交记录已关联工票【" + ticketCode + "】，请删除后再移交退回！");
                    }

                    // Finds a ticket with ReportType 1 that points at the whole hand-over bill
                    // rather than at one record.
                    var reportTicketCode = dbContext.QueryFirstOrDefault<string>(@"select Top 1 c.billcode from Bill_SelfMadeHandOverBill A 
                           INNER JOIN Bill_SelfMadeTicketBill B on A.BillNumberID = B.FromBillNumberID AND A.ID = B.FromBillID AND A.BillType = B.FromBillType
                           INNER JOIN Bill_SelfMadeTicketIndex c on b.BillNumberID = c.BillNumberID AND b.BillType = c.BillType 
                           where A.ID=@BillID AND B.ReportType = 1", parameters, dbContext.Transaction);

                    var count = dbContext.QueryFirstOrDefault<int>(@"SELECT COUNT(*) FROM Bill_SelfMadeHandOverBill_MultiHandOver WHERE BillID = @BillID AND IsHandOver = 1", parameters, dbContext.Transaction);


                    // That ticket blocks only when at most one handed-over record exists, meaning
                    // this is the last one. With count 3, two records still remain behind the
                    // ticket and the check is passed.
                    if (!string.IsNullOrEmpty(reportTicketCode) && count <= 1)
                    {
                        return BillResultOutput.Failed("该移交记录已关联工票【" + reportTicketCode + "】，请删除后再移交退回！");
                    }

                    // Procedure type 2, or any type when the process-complete check is enabled,
                    // gets extra checks against the dispatch bill's received and inspection quantities.
                    if (processTypes == 2 || UserConfigSetting.alloprocesscompletecheck)
                    {
                        // handinfo carries the dispatch bill's received normal and trash
                        // quantities and its id. Note that handInfo on the next statement is a
                        // different row.
                        var handinfo = dbContext.SelectFirstRow(@"select A.receivenormalqty,A.receivetrashqty,A.id from bill_selfmadedispatchbill A 
                           inner join bill_selfmadedispatchbill_procedureflow B on A.BillNumberID = B.BillNumberID AND A.RelativeProductRowID = B.RelativeProductRowID 
                           inner join bill_selfmadehandoverbill C ON C.FromBillNumberID = B.BillNUmberID AND C.FromBillID = B.ID AND C.FromBillType = B.BillType
                           inner join Bill_SelfMadeHandOverBill_MultiHandOver D ON D.BillID = C.ID AND D.BillNumberID = C.BillNumberID
                           where D.ID = @ID", parameters, dbContext.Transaction);

                        // handInfo holds the procedure flow's HandOverQty minus this record's
                        // HandOverQty, which is the quantity still handed over once this record is
                        // gone.
                        var handInfo = dbContext.SelectFirstRow(@"select (A.HandOverQty - C.HandOverQty) AS HandOverQty
                               From Bill_SelfMadeDispatchBill_ProcedureFlow A 
                               INNER JOIN bill_selfmadehandoverbill B ON B.FromBillNumberID = A.BillNumberID AND B.FromBillID = A.ID AND B.FromBillType = A.BillType
                               INNER JOIN Bill_SelfMadeHandOverBill_MultiHandOver C ON C.BillID = B.ID AND C.BillNumberID = B.BillNumberID 
                               where C.BillID=@BillID and C.ID=@ID and C.BillNumberID=@BillNumberID", parameters, dbContext.Transaction);

                        var productid = handinfo.GetValue<int>("id");

                        // The dispatch bill id is added as @ProductID so the scrap query can
                        // filter on it.
                        parameters.Add("@ProductID", productid);

                        // Sums scrap from the dispatch bill's other handed-over records, leaving
                        // out this one, so the total reflects the state after the withdrawal.
                        // ISNULL yields 0 when none exist.
                        var alltrashqty = dbContext.QueryFirstOrDefault<Decimal>(@"select ISNULL(Sum(D.MaterialScrapQty+D.SelfMadeScrapQty),0) AS alltrashqty from bill_selfmadedispatchbill A 
                           inner join bill_selfmadedispatchbill_procedureflow B on A.BillNumberID = B.BillNumberID AND A.RelativeProductRowID = B.RelativeProductRowID 
                           inner join bill_selfmadehandoverbill C ON C.FromBillNumberID = B.BillNumberID AND C.FromBillID = B.ID AND C.FromBillType = B.BillType
                           inner join Bill_SelfMadeHandOverBill_MultiHandOver D ON D.BillID = C.ID AND D.BillNumberID = C.BillNumberID
                           where A.ID=@ProductID AND D.ID <> @ID AND D.IsHandOver = 1", parameters, dbContext.Transaction);


                        var receivenormalqty = handinfo.GetValue<Decimal>("receivenormalqty");
                        var handoverqty = handInfo.GetValue<Decimal>("handoverqty");
                        var receivetrashqty = handinfo.GetValue<Decimal>("receivetrashqty");
                        if (processTypes == 2 && UserConfigSetting.AllowSelfMadeQC)
                        {
                            var pro_NextProcedureID = dbContext.QueryFirstOrDefault<int>("select NextProcedureID from Bill_SelfMadeHandOverBill where ID=@BillID", parameters, dbContext.Transaction);
                            // A NextProcedureID of 0 marks the bill as having no next procedure,
                            // and only then is the inspection threshold checked.
                            if (pro_NextProcedureID == 0)
                            {
                                var pqreachqty = dbContext.QueryFirstOrDefault<Decimal>(@"Select A.PQReachQty from bill_selfmadedispatchbill A
                                INNER JOIN bill_selfmadedispatchbill_procedureflow B on A.BillNumberID = B.BillNumberID AND A.RelativeProductRowID = B.RelativeProductRowID
                                INNER JOIN bill_selfmadehandoverbill C ON B.BillNumberID = C.FromBillNumberID AND B.ID = C.FromBillID AND B.BillType = C.FromBillType
                                where C.BillNumberID = @BillNumberID AND C.ID = @BillID ", parameters, dbContext.Transaction);
                                // Example: with PQReachQty 50, a flow HandOverQty of 60 and a
                                // record of 20, the remainder is 40, which is below 50, so the
                                // withdrawal is refused.
                                if (handoverqty < pqreachqty)
                                {
                                    return BillResultOutput.Failed("移交退回后不满足产成品送检条件，不允许退回！");
                                }
                            }
                        }

                        if (processTypes == 2||(processTypes !=2 && UserConfigSetting.alloprocesscompletecheck))
                        {
                            // Goods already received as normal must still be covered. Example:
                            // received 80 with a remainder of 70 is refused.
                            if (receivenormalqty > handoverqty)
                            { 
                                return BillResultOutput.Failed("移交退回后不满足产成品完工验收条件，不允许退回！");
                            }

                            // Scrap already received must still be covered by the remaining scrap.
                            // Example: received trash 10 with remaining scrap 6 is refused.
                            if (alltrashqty < receivetrashqty)
                            {
                                return BillResultOutput.Failed("移交退回后不满足产成品完工验收条件，不允许退回！");
                            }
                        }
                    }

                    // Deletes the record and its per-operator quantity rows in one statement
                    // batch, so no orphaned quantity rows remain.
                    dbContext.Execute(@"delete from Bill_SelfMadeHandOverBill_MultiHandOver where ID = @ID;
                                 delete from Bill_SelfMadeHandOverBill_MultiHandOver_Qty where MultiHandOverID = @ID "
                                    , parameters, dbContext.Transaction);

                    // data lists the handed-over records of this bill that are left after the
                    // delete. The overmove == 1 check below reuses it.
                    var data = dbContext.Select(@"select ID from Bill_SelfMadeHandOverBill_MultiHandOver where BillID = @BillID AND IsHandOver = 1", parameters, dbContext.Transaction);

                    if (data == null || data.Count <= 0)
                    { 
                        // Once no handed-over record remains, every other record of the bill is
                        // removed as well, including rows that were only registered.
                        dbContext.Execute(@"delete from Bill_SelfMadeHandOverBill_MultiHandOver where BillID = @BillID;", parameters, dbContext.Transaction);
                    }


                    // Recomputes the bill's totals from its remaining handed-over records. The
                    // LEFT JOIN plus ISNULL sets every total to 0 when none remain.
                    dbContext.Execute(@"Update A Set A.HandOverQty = ISNULL(B.HandOverQty,0),A.QualifiedQty = ISNULL(B.QualifiedQty,0),A.ConcessionQty = ISNULL(B.ConcessionQty,0),A.MaterialScrapQty = ISNULL(B.MaterialScrapQty,0),A.SelfMadeScrapQty = ISNULL(B.SelfMadeScrapQty,0) From bill_selfmadehandoverbill 
                                     A LEFT JOIN(Select Sum(HandOverQty) AS HandOverQty, Sum(QualifiedQty) AS QualifiedQty, Sum(ConcessionQty) AS ConcessionQty, Sum(MaterialScrapQty) AS MaterialScrapQty, Sum(SelfMadeScrapQty) AS SelfMadeScrapQty, BillID
                                     from Bill_SelfMadeHandOverBill_MultiHandOver Where IsHandOver=1 Group By BillID)
                                     B ON A.ID = B.BillID where A.ID = @BillID AND A.BillNumberID = @BillNumberID", parameters, dbContext.Transaction);

                    // Reads allowovermove from the task-bill procedure flow behind the next
                    // procedure's hand-over bill. That bill is the one whose ProcedureID equals
                    // this bill's NextProcedureID within the same bill number and dispatch bill.
                    var overmove = dbContext.QueryFirstOrDefault<Int32>(@"Select A.allowovermove From Bill_SelfMadeTaskBill_ProcedureFlow A  
                                                                                     INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow B ON A.ID = B.FromBillID AND A.BillNumberID = B.FromBillNumberID AND A.BillType = B.FromBillType
                                                                                     INNER JOIN Bill_SelfMadeHandOverBill C ON B.ID = C.FromBillID AND B.BillNumberID = C.FromBillNumberID AND B.BillType = C.FromBillType 
                                                                                     where C.ID=(SELECT TOP 1 A.ID FROM Bill_SelfMadeHandOverBill A 
                                                                                     INNER JOIN Bill_SelfMadeHandOverBill B 
                                                                                     ON A.ProcedureID = B.NextProcedureID AND A.BillNumberID = B.BillNumberID AND A.FromDispatchBillID = B.FromDispatchBillID 
                                                                                     Where B.ID = @BillID) ", parameters, dbContext.Transaction);


                    if (overmove == 0)
                    {
                        // This runs after the totals update, so B.HandOverQty is already the
                        // reduced quantity. Example: this bill at 40 against a next procedure
                        // holding 35 + 3 + 5 = 43 is refused.
                        var data1 = dbContext.Select(@"SELECT 1 from bill_selfmadehandoverbill A 
                                INNER JOIN (Select BillNumberID,ID,NextProcedureID,HandOverQty,fromdispatchbillid From bill_selfmadehandoverbill ) B ON A.ProcedureID = B.NextProcedureID and A.BillNumberID = B.BillNumberID AND A.fromdispatchbillid = B.fromdispatchbillid AND B.ID = @BillID AND B.BillNumberID = @BillNumberID 
                                Where (A.HandOverQty + A.MaterialScrapQty + A.SelfMadeScrapQty) > B.HandOverQty --AND A.AllowOverMove = 0", parameters, dbContext.Transaction);
                        if (data1 != null && data1.Count > 0)
                        {
                            return BillResultOutput.Failed("当前退回数量已被下一道工序占用，无法退回，请确认！");
                        }
                    }

                    if (overmove == 1)
                    {
                        // When over-move is allowed, the only refusal is emptying this bill while
                        // the next procedure still has a handed-over record.
                        if (data == null || data.Count <= 0)
                        { 
                            var data2 = dbContext.Select(@"SELECT 1 from bill_selfmadehandoverbill A INNER JOIN (Select BillNumberID,ID,NextProcedureID,HandOverQty From bill_selfmadehandoverbill ) B ON A.ProcedureID = B.NextProcedureID and A.BillNumberID = B.BillNumberID AND B.ID = @BillID AND B.BillNumberID = @BillNumberID Where EXISTS(SELECT 1 FROM Bill_SelfMadeHandOverBill_MultiHandOver WHERE BillId = A.ID AND IsHandOver = 1) --AND A.AllowOverMove = 1", parameters, dbContext.Transaction);
                            if (data2 != null && data2.Count > 0)
                            {
                                return BillResultOutput.Failed("下一道工序已存在移交记录，当前工序移交记录不允许清空！");
                            }
                        }
                    }

                    // Resets ReceiveQty on the next procedure's bills to the summed HandOverQty of
                    // all bills in this bill number that share this bill's NextProcedureID and
                    // FromDispatchBillID.
                    dbContext.Execute(@"Update A Set A.ReceiveQty = ISNULL(B.HandOverQty,0) from bill_selfmadehandoverbill A 
                                 INNER JOIN(Select BillNumberID, NextProcedureID, FromDispatchBillID, Sum(HandOverQty) AS HandOverQty
                                 From bill_selfmadehandoverbill
                                 where NextProcedureID = (SELECT NextProcedureID From bill_selfmadehandoverbill where ID = @BillID) 
                                 AND FromDispatchBillID = (SELECT FromDispatchBillID From bill_selfmadehandoverbill where ID = @BillID) 
                                 AND BillNumberID = @BillNumberID 
                                 Group By BillNumberID, NextProcedureID, FromDispatchBillID) B ON A.ProcedureID = B.NextProcedureID and A.BillNumberID = B.BillNumberID and A.FromDispatchBillID = B.FromDispatchBillID
                                 WHERE A.BillNumberID = @BillNumberID ", parameters, dbContext.Transaction);

                    //需要刷新任务单中关联计划单的移交数字段的量
                    var lstPlanRowIDs = dbContext.Query<long>(@"select distinct frombillnumberid from bill_selfmadehandoverbill where billnumberid = @BillNumberID", parameters, dbContext.Transaction).ToList();
                    //刷新任务单中关联计划单上的移交数量
                    var service = IocInstance.Resolve<SelfMadeHandOverDomainService>();
                    // Receives this same dbContext together with the distinct FromBillNumberID
                    // values found under this bill number.
                    service.RefreshHandOverQty(BillNumberID, (int)BillType.SELFMADE_TASKBILL_VCHTYPE, dbContext, lstPlanRowIDs);

                    // Reached only after every check has passed, so all the deletes and updates
                    // above are committed together.
                    dbContext.Commit();

                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithOk,
                        State = BillHandleState.Success,
                        Message = "移交退回成功！"
                    });
                }
                catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException billHandleResultException)
                {
                    // Undoes the deletes and updates made so far before the failure is reported.
                    dbContext.Rollback();
                    this.Logger.Error("移交退回异常！明细ID:" + ID, billHandleResultException);
                    return new BillResultOutput(billHandleResultException.HandleResult);
                }
                catch (Exception ex)
                {
                    dbContext.Rollback();
                    string logID = this.Logger.Error("移交退回异常",ex);
                    return BillResultOutput.Failed("移交退回异常！" + (
                            !string.IsNullOrEmpty(logID) ? "异常ID：" + logID : string.Empty
                        ));
                }
            }
        }

    }
}
