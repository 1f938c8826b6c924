/*
 * Recomputes the dispatched quantities stored on self-made task bills from the dispatch bills that
 * draw on them. WriteBackDispatchQty takes a dispatch bill's number and type and finds the task
 * procedure-flow rows and task product rows that the bill's procedure-flow lines point at. It then
 * overwrites their totals with fresh sums over every audited dispatch line. Both updates run as
 * one batch inside the transaction carried by the given context.
 */
using Galbenia;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger;
using TelriDor.Web.Manufacture.Core.Entitys;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex
{
    /// <summary>
    /// 自制任务单调度
    /// </summary>
    public partial class SelfMadeDispatchDomainService : BillBaseDominService, ISelfMadeDispatchDomainService, ISaveBillDomainProvider<Bill_SelfMadeDispatchIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// Totals are rebuilt, not adjusted: the given bill only chooses which task rows are
        /// touched, while the sums span all audited dispatch bills. For example, if two audited
        /// dispatch bills each send Qty 5 from one task procedure row, that row gets 10. If one of
        /// them is then unaudited and this runs again for it, the row gets 5. Running it twice for
        /// the same bill gives the same result.
        /// </summary>
        public void WriteBackDispatchQty(long billnumberid,int billType,IDbContext db)
        {
            var para = new SqlDbParameters();
            para.Add("@BillNumberID", billnumberid);
            // Both statements reach their target rows only through this bill's procedure-flow
            // lines, so a bill with no such lines updates nothing. The audit and stop filters
            // inside the sums do not use these parameters.
            para.Add("@BillType", billType);
            // The LEFT JOIN with ISNULL sets a touched row to 0 when no counted line remains, e.g.
            // after the only dispatch line is stopped or unaudited. The second statement filters
            // stopped lines only from the sums, so products whose dispatch lines on
            // this bill are all stopped are reset too. The two statements only rely on shared
            // tables, so their order does not matter.
            db.Execute(@"Update A SET A.DispatchQty=ISNULL(B.DispatchQty,0)
                        FROM Bill_SelfMadeTaskBill_ProcedureFlow A LEFT JOIN 
                        (SELECT SUM(A.Qty) AS DispatchQty,A.FromBillID,A.FromBillNumberID,A.FromBillType From bill_SelfMadeDispatchBill_ProcedureFlow A
                        INNER JOIN Bill_SelfMadeDispatchIndex B ON A.BillNumberId=B.BillNumberId AND A.BillType = B.BillType
                        INNER JOIN Bill_SelfMadeDispatchBill C ON C.BillNumberID = A.BillNumberID AND C.RelativeProductRowID = A.RelativeProductRowID
                        WHERE B.IfAudit = 1 AND C.IsStop = 0
                        Group By A.FromBillID,A.FromBillNumberID,A.FromBillType) B
                        ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType
                        INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow C ON C.FromBillNumberID = A.BillNumberID AND C.FromBillType = A.BillType AND C.FromBillID = A.ID
                        Where C.BillNumberID = @BillNumberID AND C.BillType = @BillType;

                        Update A SET A.DispatchQty=ISNULL(B.DispatchQty,0),A.DispatchFloatQty=ISNULL(B.DispatchFloatQty,0)
                        FROM Bill_SelfMadeTaskBill_Product A LEFT JOIN 
                        (SELECT SUM(A.Qty) AS DispatchQty,SUM(A.FloatQty) AS DispatchFloatQty,A.FromBillID,A.FromBillNumberID,A.FromBillType From bill_SelfMadeDispatchBill A
                        INNER JOIN Bill_SelfMadeDispatchIndex B ON A.BillNumberId=B.BillNumberId AND A.BillType = B.BillType
                        WHERE B.IfAudit = 1 AND A.IsStop = 0
                        Group By A.FromBillID,A.FromBillNumberID,A.FromBillType) B
                        ON A.ID=B.FromBillID and A.BillNumberID=B.FromBillNumberID and A.BillType=B.FromBillType
                        INNER JOIN (
                        SELECT A.BillNumberID,A.RelativeProductRowID From Bill_SelfMadeTaskBill_ProcedureFlow A 
                        INNER JOIN Bill_SelfMadeDispatchBill_ProcedureFlow B ON B.FromBillNumberID = A.BillNumberID AND B.FromBillType = A.BillType AND B.FromBillID = A.ID 
                        INNER JOIN Bill_SelfMadeDispatchBill C ON C.BillNumberID = B.BillNumberID AND C.RelativeProductRowID = B.RelativeProductRowID
                        Where B.BillNumberID = @BillNumberID AND B.BillType = @BillType
                        Group By A.BillNumberID,A.RelativeProductRowID) C ON C.BillNumberID = A.BillNumberID AND C.RelativeProductRowID = A.RelativeProductRowID;
                        ", para, db.Transaction, null, null);
        }
    }
}
