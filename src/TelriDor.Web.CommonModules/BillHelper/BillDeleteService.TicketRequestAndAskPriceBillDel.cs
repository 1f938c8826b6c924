/*
 * Keeps upstream link flags and reported quantities consistent when a downstream bill is deleted,
 * by recomputing them from the bills that remain. Each method takes a bill number id and the
 * caller's IDbContext, and passes dbContext.Transaction to every statement. Each method finds the
 * upstream rows to change by joining from the rows of the bill being deleted, so it has to run
 * while those rows still exist. The self-made ticket handler resets reference flags and, for an
 * audited ticket, rebuilds report quantities up the hand-over, dispatch and task chain. The
 * request handler lowers requested quantities on sales order lines and restates their status, and
 * the ask-price handler restates the asked status on request lines and their index.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.BillHelper
{
    public partial class BillDeleteService : WebService
    {
        /// <summary>
        /// Undoes the effect of the self-made ticket billnumberid/billtype on the rows it was
        /// raised from. The statements run in a fixed order because later ones read quantities
        /// written by earlier ones: multi-hand-over lines feed hand-over lines, dispatch flow rows
        /// feed dispatch lines, and task flow rows feed task products.
        /// </summary>
        public void HandleSelfMadeTicketBillDel(long billnumberid, int billtype, IDbContext dbContext)
        {
            // One parameter set is passed to every statement below, including one that references
            // neither name.
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@BillNumberID", billnumberid);
            p.Add("@BillType", billtype);

            // A task product row keeps IsTicketRefer = 1 only if some ticket with a different bill
            // number still points at it, so B matches; otherwise the LEFT JOIN leaves B null and
            // the CASE yields 0. The INNER JOIN to C limits the update to rows this ticket points
            // at. Product rows match on ID, number and type, but order index rows match on number
            // and type only, so any remaining ticket line on that order keeps the index flagged.
            // The exclusion compares billnumberid only, not bill type.
            dbContext.Execute(@"Update A SET A.IsTicketRefer=CASE WHEN B.FromBillID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeTaskBill_Product A 
                         LEFT JOIN (SELECT FromBillID,FromBillNumberID,FromBillType From bill_SelfMadeTicketBill where billnumberid<>@BillNumberID Group By FromBillID,FromBillNumberID,FromBillType) B 
                         ON A.ID = B.FromBillID and A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType
                         INNER JOIN bill_SelfMadeTicketBill C ON C.FromBillNumberID = A.BillNumberID AND C.FromBillID = A.ID AND C.FromBillType = A.BillType
                         Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType;

                         Update A SET A.IsTicketRefer=CASE WHEN B.FromBillNumberID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeOrderIndex A 
                         LEFT JOIN (SELECT FromBillNumberID,FromBillType From bill_SelfMadeTicketBill where billnumberid<>@BillNumberID Group By FromBillNumberID,FromBillType) B 
                         ON A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType 
                         INNER JOIN (SELECT BillNumberID,BillType,FromBillNumberID,FromBillType FROM bill_SelfMadeTicketBill Group By BillNumberID,BillType,FromBillNumberID,FromBillType) C ON C.FromBillNumberID = A.BillNumberID AND C.FromBillType = A.BillType
                         Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType;
                         ", p, dbContext.Transaction);

            // The same flag recomputation one step along the chain: hand-over lines match on ID,
            // bill number and type, and hand-over indexes match on number and type only.
            dbContext.Execute(@"Update A SET A.IsTicketRefer=CASE WHEN B.FromBillID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeHandOverBill A 
                         LEFT JOIN (SELECT FromBillID,FromBillNumberID,FromBillType From bill_SelfMadeTicketBill where billnumberid<>@BillNumberID Group By FromBillID,FromBillNumberID,FromBillType) B 
                         ON A.ID = B.FromBillID and A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType
                         INNER JOIN (SELECT BillNumberID,BillType,FromBillNumberID,FromBillID,FromBillType FROM bill_SelfMadeTicketBill Group By BillNumberID,BillType,FromBillNumberID,FromBillType,FromBillID) C ON C.FromBillNumberID = A.BillNumberID AND C.FromBillID = A.ID AND C.FromBillType = A.BillType
                         Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType;

                        Update A SET A.IsTicketRefer=CASE WHEN B.FromBillNumberID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeHandOverIndex A 
                         LEFT JOIN (SELECT FromBillNumberID,FromBillType From bill_SelfMadeTicketBill where billnumberid<>@BillNumberID Group By FromBillNumberID,FromBillType) B 
                         ON A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType
                         INNER JOIN (SELECT BillNumberID,BillType,FromBillNumberID,FromBillType FROM bill_SelfMadeTicketBill Group By BillNumberID,BillType,FromBillNumberID,FromBillType) C ON C.FromBillNumberID = A.BillNumberID AND C.FromBillType = A.BillType
                         Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType; 
                        ", p, dbContext.Transaction);

            // The same flag recomputation for dispatch procedure flow rows and dispatch indexes,
            // using the same matching rules as the two statements above.
            dbContext.Execute(@"Update A SET A.IsTicketRefer=CASE WHEN B.FromBillID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeDispatchBill_ProcedureFlow A 
                         LEFT JOIN (SELECT FromBillID,FromBillNumberID,FromBillType From bill_SelfMadeTicketBill where billnumberid<>@BillNumberID Group By FromBillID,FromBillNumberID,FromBillType) B 
                         ON A.ID = B.FromBillID and A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType
                         INNER JOIN (SELECT BillNumberID,BillType,FromBillNumberID,FromBillID,FromBillType FROM bill_SelfMadeTicketBill Group By BillNumberID,BillType,FromBillNumberID,FromBillType,FromBillID) C ON C.FromBillNumberID = A.BillNumberID AND C.FromBillID = A.ID AND C.FromBillType = A.BillType
                         Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType;

                        Update A SET A.IsTicketRefer=CASE WHEN B.FromBillNumberID > 0 THEN 1 ELSE 0 END FROM Bill_SelfMadeDispatchIndex A 
                         LEFT JOIN (SELECT FromBillNumberID,FromBillType From bill_SelfMadeTicketBill where billnumberid<>@BillNumberID Group By FromBillNumberID,FromBillType) B 
                         ON A.BillNumberID = B.FromBillNumberID and A.BillType = B.FromBillType 
                         INNER JOIN (SELECT BillNumberID,BillType,FromBillNumberID,FromBillType FROM bill_SelfMadeTicketBill Group By BillNumberID,BillType,FromBillNumberID,FromBillType) C ON C.FromBillNumberID = A.BillNumberID AND C.FromBillType = A.BillType
                         Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType;
                        ", p, dbContext.Transaction);

            // The ticket's IfAudit value decides whether report quantities are rebuilt.
            var ifaudit = dbContext.QueryFirstOrDefault<int>("select ifaudit from bill_selfmadeticketindex where billnumberid=@BillNumberID and BillType = @BillType", p, dbContext.Transaction);
            // Quantities are rebuilt only for IfAudit 1 or 4. These are the same states that the
            // sums below count, so any other value leaves every quantity as it is.
            if (ifaudit == 1 || ifaudit == 4)
            {
                // A hand-over line's WorkGroupReportQty becomes its IniWorkGroupReportQty plus the
                // ReportType 1 quantities of other audited tickets. Example: an initial 5 plus
                // another audited ticket reporting 3 gives 8; with no other ticket, B is null and
                // ISNULL leaves 5. Only lines this ticket reported on with ReportType 1 are
                // touched.
                dbContext.Execute(@"Update A SET A.WorkGroupReportQty=A.IniWorkGroupReportQty+ISNULL(B.ReportQty,0)
                                      FROM Bill_SelfMadeHandOverBill A LEFT JOIN 
                                      (SELECT SUM(A.ReportQty) AS ReportQty,A.FromBillID,A.FromBillNumberID,A.FromBillType From bill_SelfMadeTicketBill A
                                      INNER JOIN Bill_SelfMadeTicketIndex B ON A.BillNumberId=B.BillNumberId AND A.BillType = B.BillType
                                      WHERE B.IfAudit IN (1,4) AND A.ReportType = 1 AND A.billnumberid<>@BillNumberID
                                      Group By A.FromBillID,A.FromBillNumberID,A.FromBillType) B
                                      ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                      INNER JOIN Bill_SelfMadeTicketBill C ON C.ReportType = 1 AND A.BillNumberID = C.FromBillNumberID AND A.BillType = C.FromBillType AND A.ID = C.FromBillID
                                      Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType
                                      ", p, dbContext.Transaction);

                // Each multi-hand-over line's ReportQty becomes its IniReportQty plus the
                // ReportType 2 or 3 quantities that other audited tickets booked against that
                // exact line. The match goes through FromMultiHandOverID as well as the parent
                // hand-over row, which is joined in as C.
                dbContext.Execute(@"Update A SET A.ReportQty=A.IniReportQty+ISNULL(B.ReportQty,0)
                                      FROM Bill_SelfMadeHandOverBill_MultiHandOver A INNER JOIN Bill_SelfMadeHandOverBill C
                                      ON A.BillID = C.ID AND A.BillNumberID = C.BillNumberID AND A.BillType = C.BillType
                                      LEFT JOIN 
                                      (SELECT SUM(A.ReportQty) AS ReportQty,A.FromBillID,A.FromBillNumberID,A.FromBillType,A.FromMultiHandOverID From bill_SelfMadeTicketBill A
                                      INNER JOIN Bill_SelfMadeTicketIndex B ON A.BillNumberId=B.BillNumberId AND A.BillType = B.BillType
                                      WHERE B.IfAudit IN (1,4) AND A.ReportType IN (2,3) AND A.billnumberid<>@BillNumberID
                                      Group By A.FromBillID,A.FromBillNumberID,A.FromBillType,A.FromMultiHandOverID) B
                                      ON C.ID=B.FromBillID and C.BillNumberID=B.FromBillNumberID and C.BillType=B.FromBillType and A.ID = B.FromMultiHandOverID
                                      INNER JOIN Bill_SelfMadeTicketBill D ON D.ReportType IN (2,3) AND A.BillNumberID = D.FromBillNumberID AND A.BillType = D.FromBillType AND A.BillID = D.FromBillID AND A.ID = D.FromMultiHandOverID
                                      Where D.BillNumberID = @BillNumberID AND D.BillType = @BillType
                                      ", p, dbContext.Transaction);

                // This statement must follow the two above. A hand-over line's ReportQty becomes
                // its freshly rebuilt WorkGroupReportQty plus the sum of its multi-hand-over lines
                // flagged IsHandOver = 1. Example: WorkGroupReportQty 8 and flagged lines of 2 and
                // 4 give 14. Here the join to this ticket has no ReportType filter.
                dbContext.Execute(@"Update A SET A.ReportQty=A.WorkGroupReportQty+ISNULL(B.ReportQty,0)
                                      FROM Bill_SelfMadeHandOverBill A LEFT JOIN 
                                      (SELECT SUM(A.ReportQty) AS ReportQty,A.BillID,A.BillNumberID,A.BillType From Bill_SelfMadeHandOverBill_MultiHandOver A
                                      Where A.IsHandOver = 1 
                                      Group By A.BillID,A.BillNumberID,A.BillType) B
                                      ON A.ID=B.BillID and A.BillNumberID=B.BillNumberID and A.BillType=B.BillType 
                                      INNER JOIN Bill_SelfMadeTicketBill C ON A.BillNumberID = C.FromBillNumberID AND A.BillType = C.FromBillType AND A.ID = C.FromBillID
                                      Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType
                                      ", p, dbContext.Transaction);

                // Dispatch flow ReportQty = IniReportQty + quantities of tickets booked directly
                // on the flow row (B) + quantities of tickets booked on hand-over lines raised
                // from it (C). Both sums count other audited tickets only. The statement has no
                // WHERE clause, so every row of the table is recomputed, not only rows linked to
                // this ticket.
                dbContext.Execute(@"Update A SET A.ReportQty=A.IniReportQty+ISNULL(B.ReportQty,0)+ISNULL(C.ReportQty,0)
                                      FROM Bill_SelfMadeDispatchBill_ProcedureFlow A LEFT JOIN 
                                      (SELECT SUM(A.ReportQty) AS ReportQty,A.FromBillID,A.FromBillNumberID,A.FromBillType From bill_SelfMadeTicketBill A
                                      INNER JOIN Bill_SelfMadeTicketIndex B ON A.BillNumberId=B.BillNumberId AND A.BillType = B.BillType
                                      WHERE B.IfAudit IN (1,4) AND A.billnumberid<>@BillNumberID
                                      Group By A.FromBillID,A.FromBillNumberID,A.FromBillType) B
                                      ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType
                                      LEFT JOIN 
                                      (SELECT SUM(B.ReportQty) AS ReportQty,A.FromBillID,A.FromBillNumberID,A.FromBillType From bill_SelfMadeTicketBill B
                                      INNER JOIN bill_SelfMadeHandOverBill A ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType     
                                      INNER JOIN Bill_SelfMadeTicketIndex C ON B.BillNumberId=C.BillNumberId AND B.BillType = C.BillType  
                                      WHERE C.IfAudit IN (1,4) AND B.billnumberid<>@BillNumberID                 
                                      Group By A.FromBillID,A.FromBillNumberID,A.FromBillType) C
                                      ON A.ID=C.FromBillID and A.BillNumberID=C.FromBillNumberID and A.BillType=C.FromBillType", p, dbContext.Transaction);

                // Rolls the flow rows just written up to dispatch bill lines: ReportQty is the sum
                // over all flow rows sharing BillNumberID and RelativeProductRowID, and a line
                // with no flow rows gets 0. The UNION collects lines whose flow rows this ticket
                // reached either through a hand-over line or directly, so lines on both paths are
                // refreshed.
                dbContext.Execute(@"Update A SET A.ReportQty=ISNULL(B.ReportQty,0)
                                      FROM Bill_SelfMadeDispatchBill A LEFT JOIN 
                                      (SELECT BillNumberID,RelativeProductRowID,SUM(ReportQty) AS ReportQty From Bill_SelfMadeDispatchBill_ProcedureFlow
                                      Group By BillNumberID,RelativeProductRowID) B
                                      ON A.RelativeProductRowID = B.RelativeProductRowID AND A.BillNumberID=B.BillNumberID 
                                      INNER JOIN (
                                      SELECT A.BillNumberID,A.RelativeProductRowID FROM Bill_SelfMadeDispatchBill_ProcedureFlow A
                                      INNER JOIN Bill_SelfMadeHandOverBill B ON B.FromBillNumberID = A.BillNumberID AND B.FromBillType = A.BillType AND B.FromBillID = A.ID
                                      INNER JOIN Bill_SelfMadeTicketBill C ON C.FromBillNumberID = B.BillNumberID AND C.FromBillType = B.BillType AND C.FromBillID = B.ID
                                      Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType Group By A.BillNumberID,A.RelativeProductRowID
                                      UNION 
                                      SELECT A.BillNumberID,A.RelativeProductRowID From Bill_SelfMadeDispatchBill_ProcedureFlow A
                                      INNER JOIN Bill_SelfMadeTicketBill B ON B.FromBillNumberID = A.BillNumberID AND B.FromBillType = A.BillType AND B.FromBillID = A.ID
                                      Where B.BillNumberID = @BillNumberID AND B.BillType = @BillType Group By A.BillNumberID,A.RelativeProductRowID
                                      ) C ON C.BillNumberID = A.BillNumberID AND C.RelativeProductRowID = A.RelativeProductRowID", p, dbContext.Transaction);

                // Task flow ReportQty = IniReportQty + quantities of tickets that reached it
                // through a hand-over line and then a dispatch flow row (B) + quantities of
                // tickets booked directly on a dispatch flow row raised from it (C). Only other
                // audited tickets count. Like the dispatch flow update, it has no WHERE clause and
                // rewrites every row.
                dbContext.Execute(@"Update A SET A.ReportQty=A.IniReportQty+ISNULL(B.ReportQty,0)+ISNULL(C.ReportQty,0)
                                      FROM Bill_SelfMadeTaskBill_ProcedureFlow A LEFT JOIN 
                                      (SELECT SUM(A.ReportQty) AS ReportQty,C.FromBillID,C.FromBillNumberID,C.FromBillType From bill_SelfMadeTicketBill A
                                      INNER JOIN bill_SelfMadeHandOverBill B ON A.FromBillNumberID = B.BillNumberID AND A.FromBillID = B.ID AND A.FromBillType = B.BillType
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow C ON B.FromBillNumberID = C.BillNumberID AND B.FromBillID = C.ID AND B.FromBillType = C.BillType
                                      INNER JOIN Bill_SelfMadeTicketIndex D ON A.BillNumberId=D.BillNumberId AND A.BillType = D.BillType
                                      WHERE D.IfAudit IN (1,4) AND A.billnumberid<>@BillNumberID
                                      Group By C.FromBillID,C.FromBillNumberID,C.FromBillType) B
                                      ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType
                                      LEFT JOIN 
                                      (SELECT SUM(B.ReportQty) AS ReportQty,A.FromBillID,A.FromBillNumberID,A.FromBillType From bill_SelfMadeTicketBill B
                                      INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow A ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                      INNER JOIN Bill_SelfMadeTicketIndex C ON C.BillNumberId=B.BillNumberId AND C.BillType = B.BillType 
                                      WHERE C.IfAudit IN (1,4) AND B.billnumberid<>@BillNumberID                       
                                      Group By A.FromBillID,A.FromBillNumberID,A.FromBillType) C
                                      ON A.ID=C.FromBillID and A.BillNumberID=C.FromBillNumberID and A.BillType=C.FromBillType", p, dbContext.Transaction);

                // Task product lines of ProcedureType 2 or 3 take the sum of their task flow rows,
                // which the previous statement just wrote, so this must run after it. It covers
                // every such line in the table and uses neither parameter.
                dbContext.Execute(@"Update A SET A.ReportQty=ISNULL(B.ReportQty,0)
                                      FROM Bill_SelfMadeTaskBill_Product A LEFT JOIN 
                                      (SELECT BillNumberID,RelativeProductRowID,SUM(ReportQty) AS ReportQty From Bill_SelfMadeTaskBill_ProcedureFlow
                                      Group By BillNumberID,RelativeProductRowID) B
                                      ON A.RelativeProductRowID = B.RelativeProductRowID AND A.BillNumberID=B.BillNumberID Where A.ProcedureType in (2,3)", p, dbContext.Transaction);

                // Task product lines of ProcedureType 0 or 1 that this ticket reported on directly
                // get the other audited tickets' quantities plus the ReportQty of the
                // Ini_Bill_SelfMadeTaskBill_Product row with the same ID. A missing initial row
                // counts as 0. Example: 4 from other tickets plus an initial 6 gives 10.
                dbContext.Execute(@"Update A SET A.ReportQty=ISNULL(B.ReportQty,0)+ISNULL(D.ReportQty,0)
                                      FROM Bill_SelfMadeTaskBill_Product A LEFT JOIN 
                                      (SELECT SUM(A.ReportQty) AS ReportQty,A.FromBillID,A.FromBillNumberID,A.FromBillType From bill_SelfMadeTicketBill A
                                      INNER JOIN Bill_SelfMadeTicketIndex B ON A.BillNumberId=B.BillNumberId AND A.BillType = B.BillType
                                      WHERE B.IfAudit IN (1,4) AND A.billnumberid<>@BillNumberID
                                      Group By A.FromBillID,A.FromBillNumberID,A.FromBillType) B
                                      ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType 
                                      INNER JOIN Bill_SelfMadeTicketBill C ON C.FromBillNumberID = A.BillNumberID AND C.FromBillID = A.ID AND C.FromBillType = A.BillType
                                      LEFT JOIN Ini_Bill_SelfMadeTaskBill_Product D ON D.ID = A.ID
                                      Where A.ProcedureType in (0,1) AND C.BillNumberID = @BillNumberID AND C.BillType = @BillType
                                      ", p, dbContext.Transaction);
            }
        }

        /// <summary>
        /// Reverses a request bill (type 204) against the sales order lines (type 300) it was drawn
        /// from. The three statements run in this order: line quantities, then line status from
        /// those quantities, then index status from the line statuses. All three find their orders
        /// through this request's rows, so those rows must still exist.
        /// </summary>
        public void HandleRequestBillDel(long billnumberid, IDbContext dbContext)
        {
            string sql = "";
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@billnumberid", billnumberid);
            //1、改上游单需求订单的关联订货投产的数量 (先执行，否则后面需求关联数量会等于0)            
            sql = @"update A set A.RequestQty = A.RequestQty - (select isnull(sum(qty),0) from Bill_BuyRequestBill where billnumberid = @billnumberid and frombillnumberid = A.billnumberid and frombillid = A.id and frombilltype = 300 and isstop = 0)
                    ,A.RequestFloatQty = A.RequestFloatQty - (select isnull(sum(floatqty),0) from Bill_BuyRequestBill where billnumberid = @billnumberid and frombillnumberid = A.billnumberid and frombillid = A.id and frombilltype = 300 and isstop = 0)
                    FROM dbo.Bill_OrderBill A 
                    where A.billnumberid in (select frombillnumberid from bill_buyrequestbill where billnumberid = @billnumberid and billtype = 204 and ismrp = 0) and A.billtype = 300 ";
            // Subtracts, for each order line, the summed qty and floatqty of this request's
            // non-stopped lines that point at it. Example: an order line with RequestQty 6 and
            // this request holding lines of 2 and 1 on it ends at 3. Only orders referenced by
            // request lines with ismrp = 0 are reduced.
            dbContext.Execute(sql, p, dbContext.Transaction);

            //2、改上游单需求订单的关联订货投产状态
            sql = @"update A set A.IsRequest=CASE WHEN A.RequestQty = 0 THEN 0 WHEN A.RequestQty >= A.Qty THEN 1 ELSE 2 END
                    FROM dbo.Bill_OrderBill A 
                    where A.billnumberid in (select frombillnumberid from bill_buyrequestbill where billnumberid = @billnumberid and billtype = 204) and A.billtype = 300 ";
            // Per order line, IsRequest is 0 when RequestQty is 0, 1 when RequestQty reaches Qty,
            // and 2 otherwise. Continuing the example, Qty 10 with RequestQty 3 gives 2. This
            // selection has no ismrp filter, so it also restates orders whose quantities the
            // previous statement left unchanged.
            dbContext.Execute(sql, p, dbContext.Transaction);
            //3、改上游需求订单索引的关联订货投产状态
            sql = @"update A set A.IsRequest=
                    (select case when SUM(requestqty) = 0 then 0
                                 when count(*)=sum(case when IsRequest=1 then 1 else 0 end) then 1 
                                 ELSE 2 END 
                                 from dbo.Bill_OrderBill 
                                 where billnumberid = A.billnumberid and billtype = A.billtype) 
                    FROM dbo.Bill_OrderIndex A
                    where A.billnumberid in (select frombillnumberid from bill_buyrequestbill where billnumberid = @billnumberid and billtype = 204) and A.billtype=300 ";
            // Index status comes from the line values just written: 0 when the order's RequestQty
            // sums to 0, 1 when every line has IsRequest 1, and 2 otherwise.
            dbContext.Execute(sql, p, dbContext.Transaction);
        }

        /// <summary>
        ///   删除客户询价单的时候,更改客户需求单的关联客户询价单的状态
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="dbContext"></param>
        public void HandleAskPriceBillDel(long billnumberid, IDbContext dbContext)
        {
            string sql = "";
            //1、改上游需求单明细的关联询价状态

            SqlDbParameters p = new SqlDbParameters();
            p.Add("@billnumberid", billnumberid);

            // A request line keeps IsAsk = 1 only if some non-stopped ask-price bill (type 185)
            // with a different bill number still references it; otherwise it drops to 0. Only
            // request bills this ask-price bill was raised from are touched, so its rows must
            // still exist when this runs.
            sql = @"update A set A.IsAsk=(select case when count(*) > 0 then 1 else 0 end from bill_askpricebill where frombillnumberid = A.billnumberid and frombilltype = 204 and frombillid = A.ID and billnumberid <> @billnumberid and billtype = 185 and isstop = 0 )                    
                    FROM dbo.Bill_BuyRequestBill A 
                    where A.billnumberid in (select frombillnumberid from bill_askpricebill where billnumberid = @billnumberid and billtype = 185) and A.billtype = 204";
            dbContext.Execute(sql, p, dbContext.Transaction);

            //2、改上游需求单索引的关联询价状态
            sql = @"update A set A.IsAsk=
                    (select case when count(*)=sum(case when isask>0 then 1 else 0 end) then 1 
                                 when sum(case when isask>0 then 1 else 0 end)=0 then 0 else 2 end 
                                 from dbo.Bill_BuyRequestBill 
                                 where billnumberid = A.BillNumberid and billtype = A.billtype ) 
                    FROM dbo.Bill_RequestIndex A
                    where billnumberid in (select frombillnumberid from bill_askpricebill where billnumberid = @billnumberid and billtype = 185) and billtype=204 ";
            // Index status comes from the lines just updated: 1 when every line has IsAsk above 0,
            // 0 when none has, and 2 when mixed. Example: three lines with one still asked give 2.
            // This must follow the line update above it.
            dbContext.Execute(sql, p, dbContext.Transaction);
        }
    }
}
