/*
 * Undoes, on the upstream self-made production bills, the effects of a hand-over bill that is
 * about to be deleted. It first refuses the deletion when a work ticket, a send-for-inspection
 * bill (only when self-made QC is enabled), or the upstream completion-acceptance rule still
 * depends on the bill. It then rewrites reference flags, quantities and states on dispatch
 * procedure-flow rows, dispatch product rows, the dispatch index and the task rows, in an order
 * where each re-sum reads values reset by earlier steps. Every upstream row is found by joining on
 * this bill's own hand-over rows, so those rows must still exist when the method runs, and all
 * statements share the caller's transaction.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using System.Data;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// 单据服务
    /// </summary>
    public partial class BillDeleteService : WebService
    {
        /// <summary>
        /// Runs the checks before any write, then the updates in a fixed order: reference flags,
        /// zeroing of dispatch quantities, re-summing into task rows, scrap and state
        /// recomputation, and finally the dispatch index totals. Moving a re-sum above the zeroing
        /// it reads would count this bill's old quantities again. Nothing here opens or commits the
        /// transaction; the caller owns dbContext.Transaction.
        /// </summary>
        public void HandleSelfMadeHandOverBillDel(long billnumberid, int billtype,IDbContext dbContext) {
            #region 单据任务执行信息反写
            {
                // One parameter set is reused by every statement below, so every query must use
                // exactly the names @BillNumberID and @BillType.
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@BillNumberID", billnumberid);
                param.Add("@BillType", billtype);
                string sql = "";
                //是否已被工票调用，若是则不能删除
                sql = @"select top 1 billnumberid from bill_selfmadeticketbill where FromBillNumberID = @BillNumberID AND FromBillType = @BillType ";
                // Only existence matters, so "top 1" returns at most one row; a null result or an
                // empty one both mean no work ticket was made from this bill.
                var checkTicket = dbContext.Select(sql, param, dbContext.Transaction);
                if (checkTicket != null && checkTicket.Count > 0)
                {
                    // Passes true with the message "bill already used by a work ticket, cannot
                    // delete", reached before any update has run.
                    BillHandleResultException.ThrowError(true, "单据已被工票调用，无法删除！");
                }
                // The send-for-inspection check runs only when AllowSelfMadeQC is on; with it off,
                // a hand-over whose dispatch rows feed an inspection bill passes this step.
                if (UserConfigSetting.AllowSelfMadeQC)
                {
                    //是否已被送检单调用，若是则不能删除
                    sql = @"select top 1 A.billnumberid from Bill_SelfMadePQSendBill A 
                        inner join bill_SelfMadeDispatchBill B ON A.FromBillNumberID = B.BillNumberID AND A.FromBillID = B.ID AND A.FromBillType = B.BillType 
                        inner join bill_SelfMadeHandOverBill C ON C.FromBillNumberID = B.BillNumberID AND C.FromBillType = B.BillType AND C.FromDispatchBillID = B.ID AND C.ProcedureType = 2
                        where C.BillNumberID = @BillNumberID AND C.BillType = @BillType ";
                    // The query walks from send-for-inspection bill to the dispatch row it came
                    // from, then to this hand-over's lines on that dispatch row with ProcedureType
                    // 2.
                    var checkSendBill = dbContext.Select(sql, param, dbContext.Transaction);
                    if (checkSendBill != null && checkSendBill.Count > 0)
                    {
                        // Message reads "bill already used by a send-for-inspection bill, cannot
                        // delete".
                        BillHandleResultException.ThrowError(true, "单据已被送检单调用，无法删除！");
                    }
                }
                // Looks for a line of this bill with HandOverQty above 0 whose dispatch row has
                // ReceiveQty above 0 and a matching procedure type. The IN list is chosen from a
                // setting, not from input: with alloprocesscompletecheck true the text ends "IN
                // (2,3)", otherwise "IN (2)".
                sql = @"select top 1 A.billnumberid from bill_selfmadehandoverbill A INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow B ON A.FromBillID = B.ID AND A.FromBillType = B.BillType AND A.FromBillNumberID = B.BillNumberID
                                                                                 INNER JOIN Bill_SelfMadeDispatchBill C ON B.BillNumberID = C.BillNumberID AND B.RelativeProductRowID = C.RelativeProductRowID 
                                                                                 Where A.BillNumberID = @BillNumberID AND C.ReceiveQty > 0 AND A.HandOverQty > 0 AND C.ProcedureType IN " + (UserConfigSetting.alloprocesscompletecheck ? "(2,3)" : "(2)");
                // A match means the upstream completion-acceptance condition would no longer hold
                // once this bill is gone.
                var checkhandoverbill = dbContext.Select(sql, param, dbContext.Transaction);
                if (checkhandoverbill != null && checkhandoverbill.Count > 0)
                {
                    // Message reads "after deletion the upstream completion-acceptance condition
                    // is not met, cannot delete".
                    BillHandleResultException.ThrowError(true, "删除后不满足上游完工验收条件，无法删除！");
                }
                // Three updates in one batch, each computing its flag as if this bill were already
                // gone by excluding BillNumberID = @BillNumberID. IsRefer on a procedure-flow row
                // and IsHandOverRefer on its dispatch product row stay 1 only while another
                // hand-over still points at that flow row. On the dispatch index, HandOverType is
                // copied from some other hand-over index that still refers to it, and ISNULL gives
                // 0 when none is left.
                sql = @"Update A SET A.IsRefer=CASE WHEN EXISTS(select 1 from bill_selfmadehandoverbill where FromBillID = A.ID AND FromBillNumberID = A.BillNumberID AND FromBillType = A.BillType and BillNumberID <> @BillNumberID) THEN 1 ELSE 0 END 
                         FROM Bill_SelfMadeDispatchBill_ProcedureFlow A 
                         INNER JOIN bill_SelfMadeHandOverBill B ON A.ID = B.FromBillID and A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType 
                         where B.BillNumberID = @BillNumberID and B.BillType = @BillType;
                         Update A SET A.IsHandOverRefer=CASE WHEN EXISTS(select 1 from bill_selfmadehandoverbill where FromBillID = B.ID AND FromBillNumberID = B.BillNumberID AND FromBillType = B.BillType and BillNumberID <> @BillNumberID) THEN 1 ELSE 0 END  
                         FROM Bill_SelfMadeDispatchBill A 
                         INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow B ON A.BillNumberID = B.BillNumberID and A.RelativeProductRowID = B.RelativeProductRowID
                         INNER JOIN bill_SelfMadeHandOverBill C ON B.ID = C.FromBillID and B.BillNumberID = C.FromBillNumberID and B.BillType = C.FromBillType 
                         where C.BillNumberID = @BillNumberID and C.BillType = @BillType;
                         Update A SET A.IsHandOverRefer=CASE WHEN EXISTS(select 1 from bill_selfmadehandoverbill where FromBillNumberID = A.BillNumberID AND FromBillType = A.BillType and BillNumberID <> @BillNumberID) THEN 1 ELSE 0 END,
                         A.HandOverType=ISNULL((select TOP 1 C.HandOverType from Bill_SelfMadeHandOverIndex C inner join Bill_SelfMadeHandOverBill D on C.BillNumberId = D.BillNumberId AND C.BillType = D.BillType where C.BillNumberId <> @BillNumberID AND D.FromBillNumberID = A.BillNumberId AND D.FromBillType = A.BillType),0)     
                         FROM Bill_SelfMadeDispatchIndex A 
                         INNER JOIN bill_SelfMadeHandOverBill B ON A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType 
                         where B.BillNumberID = @BillNumberID and B.BillType = @BillType";
                // Runs with the caller's transaction, so a later failure can roll these flag
                // changes back together with the rest.
                dbContext.Execute(sql, param, dbContext.Transaction);
                // A task procedure-flow row keeps IsHandOverRefer = 1 while any other hand-over
                // refers to any dispatch procedure-flow row made from it; the path goes task flow,
                // dispatch flow, hand-over.
                sql = @"Update A SET A.IsHandOverRefer=(CASE WHEN EXISTS(
                         SELECT 1 FROM Bill_SelfMadeHandOverBill B INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow C ON B.FromBillNumberID = C.BillNumberID AND B.FromBillID = C.ID AND B.FromBillType = C.BillType Where C.FromBillNumberID = A.BillNumberID AND C.FromBillID = A.ID AND C.FromBillType = A.BillType AND B.BillNumberID <> @BillNumberID) 
                         THEN 1 ELSE 0 END) FROM Bill_SelfMadeTaskBill_ProcedureFlow A 
                         INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow D ON A.ID = D.FromBillID AND A.BillType = D.FromBillType AND A.BillNumberID = D.FromBillNumberID
                         INNER JOIN bill_SelfMadeHandOverBill E ON D.BillNumberID = E.FromBillNumberID and D.BillType = E.FromBillType and D.ID = E.FromBillID
                         where E.BillNumberID = @BillNumberID and E.BillType = @BillType";
                // Must run before the deleted bill's hand-over rows are removed, since the update
                // finds its task rows only through them.
                dbContext.Execute(sql, param, dbContext.Transaction);
                // Sets the quantities to 0 on each procedure-flow row this bill was made from,
                // rather than subtracting this bill's amounts. The task procedure-flow re-sum
                // further down reads these zeros.
                dbContext.Execute(@"Update A SET A.HandOverQty=0,
                                    A.QualifiedQty=0,
                                    A.ConcessionQty=0,
                                    A.MaterialScrapQty=0,
                                    A.SelfMadeScrapQty=0
                                    FROM Bill_SelfMadeDispatchBill_ProcedureFlow A INNER JOIN bill_SelfMadeHandOverBill B ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType                                    
                                    where B.BillNumberID=@BillNumberID and B.BillType=@BillType ", param, dbContext.Transaction);

                // Same reset for the dispatch product rows, base and float quantities alike,
                // reached through RelativeProductRowID on the procedure-flow rows. The task
                // product re-sum further down depends on these rows already being 0.
                dbContext.Execute(@"Update A SET A.HandOverQty=0,
                                    A.HandOverFloatQty=0,
                                    A.QualifiedQty=0,
                                    A.ConcessionQty=0,
                                    A.MaterialScrapQty=0,
                                    A.SelfMadeScrapQty=0,
                                    A.QualifiedFloatQty=0,
                                    A.ConcessionFloatQty=0,
                                    A.MaterialScrapFloatQty=0,
                                    A.SelfMadeScrapFloatQty=0
                                    FROM Bill_SelfMadeDispatchBill A 
                                    INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow C ON C.RelativeProductRowID = A.RelativeProductRowID AND C.BillNumberID = A.BillNumberID
                                    INNER JOIN bill_SelfMadeHandOverBill B ON C.ID=B.FromBillID and C.BillNumberID=B.FromBillNumberID and C.BillType=B.FromBillType 
                                    where B.BillNumberID=@BillNumberID AND B.BillType=@BillType ", param, dbContext.Transaction);

                // Task procedure-flow quantities are re-summed over all dispatch procedure-flow
                // rows that came from the same task line. This must follow the zeroing of the procedure-flow
                // rows above so the zeroed rows add nothing. ISNULL turns a missing group into 0.
                dbContext.Execute(@"Update D SET D.HandOverQty=ISNULL(C.HandOverQty,0),
                                      D.QualifiedQty=ISNULL(C.QualifiedQty,0),
                                      D.ConcessionQty=ISNULL(C.ConcessionQty,0),
                                      D.MaterialScrapQty=ISNULL(C.MaterialScrapQty,0),
                                      D.SelfMadeScrapQty=ISNULL(C.SelfMadeScrapQty,0)
                                      FROM Bill_SelfMadeTaskBill_ProcedureFlow D 
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow A ON D.ID = A.FromBillID AND D.BillNumberID = A.FromBillNumberID AND D.BillType = A.FromBillType
                                      INNER JOIN bill_SelfMadeHandOverBill B ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                      LEFT JOIN (SELECT FromBillNumberID,FromBillID,FromBillType,
                                                        SUM(HandOverQty) AS HandOverQty,SUM(QualifiedQty) AS QualifiedQty,
                                                        SUM(ConcessionQty) AS ConcessionQty,SUM(MaterialScrapQty) AS MaterialScrapQty,
                                                        SUM(SelfMadeScrapQty) AS SelfMadeScrapQty FROM Bill_SelfMadeDispatchBill_ProcedureFlow 
                                                        Group By FromBillNumberID,FromBillID,FromBillType) 
                                      C ON D.BillNumberID = C.FromBillNumberID and D.BillType = C.FromBillType and D.ID = C.FromBillID
                                      where B.BillNumberID=@BillNumberID and B.BillType=@BillType", param, dbContext.Transaction);

                // Task product quantities are re-summed over every dispatch row that came from the
                // task line, so they depend on the dispatch product rows already zeroed above. Float
                // quantities are derived as quantity divided by FloatUnitRate, for example 120 /
                // 12 = 10 before F_RoundQty. A zero rate keeps the old float value to avoid
                // dividing by zero.
                dbContext.Execute(@"Update D SET D.HandOverQty=ISNULL(C.HandOverQty,0),
                                      D.QualifiedQty=ISNULL(C.QualifiedQty,0),
                                      D.ConcessionQty=ISNULL(C.ConcessionQty,0),
                                      D.MaterialScrapQty=ISNULL(C.MaterialScrapQty,0),
                                      D.SelfMadeScrapQty=ISNULL(C.SelfMadeScrapQty,0),
                                      D.HandOverFloatQty=CASE WHEN D.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(C.HandOverQty,0)/D.FloatUnitRate) ELSE D.HandOverFloatQty END,
                                      D.QualifiedFloatQty=CASE WHEN D.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(C.QualifiedQty,0)/D.FloatUnitRate) ELSE D.QualifiedFloatQty END,
                                      D.ConcessionFloatQty=CASE WHEN D.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(C.ConcessionQty,0)/D.FloatUnitRate) ELSE D.ConcessionFloatQty END,
                                      D.MaterialScrapFloatQty=CASE WHEN D.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(C.MaterialScrapQty,0)/D.FloatUnitRate) ELSE D.MaterialScrapFloatQty END,
                                      D.SelfMadeScrapFloatQty=CASE WHEN D.FloatUnitRate <> 0 THEN dbo.F_RoundQty(ISNULL(C.SelfMadeScrapQty,0)/D.FloatUnitRate) ELSE D.SelfMadeScrapFloatQty END
                                      FROM Bill_SelfMadeTaskBill_Product D
                                      INNER JOIN Bill_SelfMadeDispatchBill A ON D.ID = A.FromBillID AND D.BillNumberID = A.FromBillNumberID AND D.BillType = A.FromBillType
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow E ON E.BillNumberID = A.BillNumberID AND E.RelativeProductRowID = A.RelativeProductRowID
                                      INNER JOIN bill_SelfMadeHandOverBill B ON E.ID=B.FromBillID and E.BillNumberID=B.FromBillNumberID and E.BillType=B.FromBillType 
                                      LEFT JOIN (SELECT FromBillNumberID,FromBillID,FromBillType,
                                                        SUM(HandOverQty) AS HandOverQty,SUM(QualifiedQty) AS QualifiedQty,
                                                        SUM(ConcessionQty) AS ConcessionQty,SUM(MaterialScrapQty) AS MaterialScrapQty,
                                                        SUM(SelfMadeScrapQty) AS SelfMadeScrapQty FROM Bill_SelfMadeDispatchBill
                                                        Group By FromBillNumberID,FromBillID,FromBillType) 
                                      C ON D.BillNumberID = C.FromBillNumberID and D.BillType = C.FromBillType and D.ID = C.FromBillID
                                      where B.BillNumberID=@BillNumberID and B.BillType=@BillType", param, dbContext.Transaction);

                // Recomputes SumScrapQty from the two scrap columns zeroed above, so for these
                // procedure-flow rows it becomes 0 + 0 = 0.
                dbContext.Execute(@"Update A SET A.SumScrapQty=A.SelfMadeScrapQty+A.MaterialScrapQty
                                      FROM Bill_SelfMadeDispatchBill_ProcedureFlow A 
                                      INNER JOIN bill_SelfMadeHandOverBill B ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                      where B.BillNumberID=@BillNumberID and B.BillType=@BillType", param, dbContext.Transaction);

                // HandOverState becomes 1 only when qualified + concession + both scraps reach the
                // ReceiveQty summed over the other hand-over bills on the same flow row, and that
                // sum is above 0. For example 8 + 1 + 1 = 10 against another bill's ReceiveQty of
                // 10 gives 1. With no other bill the LEFT JOIN yields NULL, the comparison is not
                // true, and the state is 0.
                dbContext.Execute(@"Update A SET A.HandOverState=CASE WHEN (A.QualifiedQty+A.ConcessionQty+A.MaterialScrapQty+A.SelfMadeScrapQty) >= B.ReceiveQty AND B.ReceiveQty > 0 THEN 1
                                      ELSE 0 END
                                      FROM Bill_SelfMadeDispatchBill_ProcedureFlow A LEFT JOIN 
                                        (SELECT SUM(B.ReceiveQty) as ReceiveQty,B.FromBillID,B.FromBillNumberID,B.FromBillType
                                        FROM bill_SelfMadeHandOverBill B WHERE B.BillNumberID <> @BillNumberID
                                        GROUP BY B.FromBillID,B.FromBillNumberID,B.FromBillType) B ON A.BillNumberID=B.FromBillNumberID and A.ID=B.FromBillID and A.BillType = B.FromBillType
                                      INNER JOIN bill_SelfMadeHandOverBill C ON A.ID=c.FromBillID and A.BillNumberID=c.FromBillNumberID and A.BillType=c.FromBillType 
                                      WHERE C.BillNumberID=@BillNumberID and C.BillType=@BillType 
                                      ", param, dbContext.Transaction);

                // Dispatch rows touched by this bill are forced to HandOverState 0 whatever other
                // hand-overs remain. Their scrap totals come from the dispatch product quantities
                // zeroed above. Grouping the subquery keeps each dispatch row from being matched once per
                // hand-over line.
                dbContext.Execute(@"Update A SET A.SumScrapQty=A.SelfMadeScrapQty+A.MaterialScrapQty,
                                      A.SumScrapFloatQty=A.MaterialScrapFloatQty+A.SelfMadeScrapFloatQty,
                                      A.HandOverState=0
                                      FROM Bill_SelfMadeDispatchBill A INNER JOIN 
                                        (SELECT A.BillNumberID,A.RelativeProductRowID 
                                        FROM Bill_SelfMadeDispatchBill_ProcedureFlow A 
                                        INNER JOIN bill_SelfMadeHandOverBill B ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                        where B.BillNumberID=@BillNumberID and B.BillType=@BillType
                                        GROUP BY A.BillNumberID,A.RelativeProductRowID) B ON A.BillNumberID=B.BillNumberID and A.RelativeProductRowID=B.RelativeProductRowID
                                      ", param, dbContext.Transaction);

                // The dispatch index is set to 0 when no other hand-over bill refers to it, to 2
                // when any of its rows is still in state 0 or 2, and to 1 otherwise. This must run
                // after the dispatch rows' HandOverState is reset above so it reads the new row states.
                dbContext.Execute(@"update A SET A.IsHandOver=(CASE 
                         WHEN NOT EXISTS(SELECT 1 FROM Bill_SelfMadeHandOverBill WHERE FromBillNumberID = A.BillNumberId AND FromBillType = A.BillType AND BillNumberID<>@BillNumberID) THEN 0
                         WHEN EXISTS(SELECT 1 FROM Bill_SelfMadeDispatchBill WHERE BillNumberID = A.BillNumberId AND BillType = A.BillType AND HandOverState IN (0,2)) THEN 2 ELSE 1 END) 
                         FROM Bill_SelfMadeDispatchIndex A 
                         INNER JOIN bill_SelfMadeHandOverBill B ON A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType 
                         where B.BillNumberID = @BillNumberID and B.BillType = @BillType
                         ", param, dbContext.Transaction);

                // Dispatch index totals are re-summed over all of its dispatch product rows; for
                // example HandOverQty values 5, 0 and 3 give 8. An index with no product rows gets
                // NULL from the LEFT JOIN, which ISNULL turns into 0. This must come last because
                // it reads the SumScrapQty values written on the dispatch rows above.
                dbContext.Execute(@"Update A SET A.HandOverQty = ISNULL(B.HandOverQty,0),A.SumScrapQty = ISNULL(B.SumScrapQty,0)
                                      From Bill_SelfMadeDispatchIndex A LEFT JOIN 
                                      (SELECT SUM(SumScrapQty) AS SumScrapQty,SUM(HandOverQty) AS HandOverQty,BillNumberID,BillType FROM Bill_SelfMadeDispatchBill Group By BillNumberID,BillType) B ON A.BillNumberID = B.BillNumberID AND A.BillType = B.BillType
                                      INNER JOIN bill_SelfMadeHandOverBill C ON A.BillNumberID = C.FromBillNumberID AND A.BillType = C.FromBillType
                                      where C.BillNumberID=@BillNumberID and C.BillType=@BillType
                                      ", param, dbContext.Transaction);
            }
            #endregion
        }
    }
}
