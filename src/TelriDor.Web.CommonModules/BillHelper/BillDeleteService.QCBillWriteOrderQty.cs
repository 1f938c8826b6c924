/*
 * Builds T-SQL batches that add or subtract a quality-check bill's summed quantities into the
 * production records it came from, then refreshes the completion flags that depend on those
 * quantities; it also refuses to delete a purchase return bill that an order bill references. The
 * in-house and outsourced builders each start with the shared statements from
 * GetQCBILLWriteOrderQCQtyStr, which update the PQ detail lines and the write-back lines. Each
 * then appends its own flag updates, which roll line flags up to the index tables. Statement order
 * matters, because each flag compares quantities written earlier in the same batch. Every
 * statement reads @billnumberid and @billtype, which whoever runs the returned text must bind.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Repository;
using TelriDor.Repository.Entitys;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Core;
using TelriDor.Web.Config;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using TelriDor.Web.Logger;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// 单据删除服务
    /// </summary>
    public partial class BillDeleteService : WebService
    {
        #region 删除计算质检计数
        /// <summary>
        /// 获取自制生产质检单对写PQ单和计件单的质检计数
        /// </summary>
        /// <param name="isDeduction">是否为扣除数量</param>
        /// <param name="isDelete">是否为删除单据</param>
        /// <returns></returns>
        public StringBuilder GetSelfMadeQCBILLWriteOrderQCQtyStr(bool isDeduction = false, bool isDelete = false)
        {
            // The sign is spliced directly between each stored column and its increment, so
            // passing true for isDeduction turns every A.X=A.X+(...) into A.X=A.X-(...), which
            // reverses an earlier addition of the same amounts.
            string symbol = "+";
            if (isDeduction)
            {
                symbol = "-";
            }
            StringBuilder sbSql = new StringBuilder();
            // The shared statements go first so that PQReachQty and the write-back quantities are
            // already adjusted when the flag updates further down read them.
            sbSql.Append(this.GetQCBILLWriteOrderQCQtyStr(BillType.SELFMADE_QCBILL_VCHTYPE, symbol));
            // Dispatch lines are two hops away: the QC lines join the PQ send lines by the QC's
            // From keys, and the PQ line's own From keys point at the dispatch line, so the totals
            // land per dispatch line.
            sbSql.Append("update A set ");
            sbSql.Append(string.Format("A.QCReachQty=A.QCReachQty{0}(case when C.IfAudit=1 then B.QCReachQty else 0 end),A.QCReachFloatQty=A.QCReachFloatQty{1}(case when C.IfAudit=1 then B.QCReachFloatQty else 0 end), ", symbol, symbol));
            sbSql.Append(string.Format("A.PQQualifiedQty=A.PQQualifiedQty{0}(case when C.IfAudit=1 then B.QualifiedQty else 0 end),A.PQQualifiedFloatQty=A.PQQualifiedFloatQty{1}(case when C.IfAudit=1 then B.QualifiedFloatQty else 0 end) ", symbol, symbol));
            sbSql.Append(string.Format(",A.PQConcessionQty=A.PQConcessionQty{0}(case when C.IfAudit=1 then B.ConcessionQty else 0 end),A.PQConcessionFloatQty=A.PQConcessionFloatQty{1}(case when C.IfAudit=1 then B.ConcessionFloatQty else 0 end) ", symbol, symbol));
            sbSql.Append(string.Format(",A.PQRejectQty=A.PQRejectQty{0}(case when C.IfAudit=1 then B.RejectQty else 0 end),A.PQRejectFloatQty=A.PQRejectFloatQty{1}(case when C.IfAudit=1 then B.RejectFloatQty else 0 end) ", symbol, symbol));
            sbSql.Append(string.Format(",A.PQTrashQty=A.PQTrashQty{0}(case when C.IfAudit=1 then B.TrashQty else 0 end),A.PQTrashFloatQty=A.PQTrashFloatQty{1}(case when C.IfAudit=1 then B.TrashFloatQty else 0 end) ", symbol, symbol));
            sbSql.Append("from dbo.Bill_SelfMadeDispatchBill A ");
            // Grouping by the PQ line's From keys sums all QC lines that lead to the same dispatch
            // line into one row. A dispatch line fed by QC lines reaching 3 and 4 therefore gets a
            // single +7.
            sbSql.Append("inner join (select qc.BillnumberId,qc.BillType,pq.FromBillnumberId,pq.FromBillType,pq.FromBillId,SUM(qc.PQReachQty) QCReachQty,SUM(qc.PQReachFloatQty) QCReachFloatQty,SUM(qc.QualifiedQty) QualifiedQty,SUM(qc.QualifiedFloatQty) QualifiedFloatQty,SUM(qc.ConcessionQty) ConcessionQty,SUM(qc.ConcessionFloatQty) ConcessionFloatQty,SUM(qc.RejectQty) RejectQty,SUM(qc.RejectFloatQty) RejectFloatQty,SUM(qc.TrashQty) TrashQty,SUM(qc.TrashFloatQty) TrashFloatQty from dbo.Bill_SelfMadeQCBill qc JOIN dbo.Bill_SelfMadePQSendBill pq on qc.FromBillnumberId=pq.BillnumberId and qc.FromBillType=pq.BillType and qc.FromBillId=pq.Id where qc.BillnumberId=@billnumberid and qc.Billtype=@billtype Group by qc.BillnumberId,qc.BillType,pq.FromBillnumberId,pq.FromBillType,pq.FromBillId) B ON A.BillnumberId=B.FromBillnumberId and A.BillType=B.FromBillType and A.ID=B.FromBillId ");
            // Every amount is applied only when the joined C row has IfAudit = 1; otherwise each
            // CASE yields 0 and the row keeps its values.
            sbSql.Append("inner join dbo.Bill_SelfMadePQIndex C ON B.BillnumberId=C.BillnumberId and B.BillType=C.BillType; ");
            // A dispatch line counts as checked only when QCReachQty is nonzero and covers
            // HandOverQty for procedure type 2, or Qty for type 3; any other procedure type yields
            // 0. Example: type 2, HandOverQty 10 and QCReachQty 10 give 1; after a deduction to 0
            // the flag falls back to 0.
            sbSql.Append(
                "update A set A.IsQCDone=Case when A.QCReachQty<>0 and ((A.HandOverQty<=A.QCReachQty and A.proceduretype=2) or ((A.Qty<=A.QCReachQty and A.proceduretype=3))) then 1 else 0 end ");
            sbSql.Append("from dbo.Bill_SelfMadeDispatchBill A ");
            sbSql.Append("inner join (select pq.FromBillnumberId,pq.FromBillType,pq.FromBillId from Bill_SelfMadeQCBill qc JOIN dbo.Bill_SelfMadePQSendBill pq on qc.FromBillnumberId=pq.BillnumberId and qc.FromBillType=pq.BillType and qc.FromBillId=pq.Id where qc.BillnumberId=@billnumberid and qc.Billtype=@billtype Group by pq.FromBillnumberId,pq.FromBillType,pq.FromBillId) C ON A.BillnumberId=C.FromBillnumberId and A.BillType=C.FromBillType and A.ID=C.FromBillId; ");

            // Unlike the dispatch check, this rule has no nonzero guard, so a PQ line whose Qty is
            // 0 is marked done. Qty 5 with PQReachQty 4 gives 0; with PQReachQty 5 it gives 1.
            sbSql.Append("update A set A.IsQCDone=case when A.Qty<=PQReachQty then 1 else 0 end ");
            // When isDelete is true the referenced flag is left as it was, while the done flag is
            // still recalculated.
            if (!isDelete)
            {
                sbSql.Append(",A.IsBillRefer = 1 ");
            }
            sbSql.Append(
                "from Bill_SelfMadePQSendBill A ");
            sbSql.Append("inner join (select FromBillnumberId,FromBillType,FromBillId from Bill_SelfMadeQCBill where BillnumberId=@billnumberid and Billtype=@billtype Group by FromBillnumberId,FromBillType,FromBillId) C ON A.BillnumberId=C.FromBillnumberId and A.BillType=C.FromBillType and A.ID=C.FromBillId; ");

            // This runs after the line update so that the roll-up below reads the fresh line
            // flags.
            sbSql.Append("update A set A.IsQCDone=b.IsQCDone  ");
            if (!isDelete)
            {
                sbSql.Append(",A.IsBillRefer = 1 ");
            }
            sbSql.Append(
                "from Bill_SelfMadePQIndex A ");
            // A PQ bill is done only when every one of its lines is done: count(*) must equal the
            // sum of the flags, with NULL counted as 0. Three lines flagged 1, 1 and NULL sum to
            // 2, not 3, so the index gets 0.
            sbSql.Append("inner join (select pq.BillNumberID,pq.BillType,case when count(*) = sum(ISNULL(pq.IsQCDone,0)) then 1 else 0 end IsQCDone from Bill_SelfMadePQSendBill pq ");
            sbSql.Append("inner join (select FromBillnumberId,FromBillType from Bill_SelfMadeQCBill where BillnumberId=@billnumberid and Billtype=@billtype Group by FromBillnumberId,FromBillType) b on pq.BillNumberID = b.FromBillnumberId and pq.BillType = b.FromBillType group by pq.BillNumberID,pq.BillType) ");
            sbSql.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");

            sbSql.Append("update A set A.IsQCDone = b.IsQCDone ");
            if (!isDelete)
            {
                sbSql.Append(",A.IsQCBillRefer=1 ");
            }
            sbSql.Append(
                "from dbo.Bill_SelfMadeDispatchIndex A ");
            // The same all-lines rule is applied per dispatch bill, using the dispatch line flags
            // set two statements earlier.
            sbSql.Append("inner join (select dis.BillNumberID,dis.BillType,case when count(*) = sum(ISNULL(dis.IsQCDone,0)) then 1 else 0 end IsQCDone from Bill_SelfMadeDispatchBill dis ");
            sbSql.Append("inner join Bill_SelfMadeTaskBill_Product task on dis.FromBillnumberId=task.BillnumberId and dis.FromBillType=task.BillType and dis.FromBillId=task.Id ");
            // Only dispatch lines whose source task line has PQType 1 or 2 take part, so lines of
            // other types neither count toward the total nor hold the result back. The dispatch
            // bills are reached through the PQ lines this QC bill refers to.
            sbSql.Append("inner join (select pq.FromBillnumberId,pq.FromBillType from Bill_SelfMadeQCBill qc JOIN Bill_SelfMadePQSendBill pq on qc.FromBillnumberId=pq.BillnumberId and qc.FromBillType=pq.BillType and qc.FromBillId=pq.Id where qc.BillnumberId=@billnumberid and qc.Billtype=@billtype Group By pq.FromBillnumberId,pq.FromBillType) b on dis.BillNumberID = b.FromBillnumberId and dis.BillType = b.FromBillType where task.PQType in (1,2) group by dis.BillNumberID,dis.BillType) ");
            sbSql.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");

            sbSql.Append("update A set A.IsQCDone = b.IsQCDone ");
            if (!isDelete)
            {
                sbSql.Append(",A.IsQCBillRefer=1 ");
            }
            sbSql.Append(
                "from dbo.Bill_SelfMadeOrderIndex A ");
            // The order index roll-up uses the task product lines' IsQCDone flags, again only for
            // PQType 1 or 2. The task bills are located through the QC lines' TaskBillnumberId and
            // TaskBillType.
            sbSql.Append("inner join (select task.BillNumberID,task.BillType,case when count(*) = sum(ISNULL(task.IsQCDone,0)) then 1 else 0 end IsQCDone from Bill_SelfMadeTaskBill_Product task ");
            sbSql.Append("inner join (select TaskBillnumberId,TaskBillType from Bill_SelfMadeQCBill where BillnumberId=@billnumberid and Billtype=@billtype Group By TaskBillnumberId,TaskBillType) b on task.BillNumberID = b.TaskBillnumberId and task.BillType = b.TaskBillType where task.PQType in (1,2) group by task.BillNumberID,task.BillType) ");
            sbSql.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");
            // The batch is returned without being run, so the caller still has to bind the two
            // parameters and execute it.
            return sbSql;
        }
        /// <summary>
        /// 获取委外质检单对写PQ单和计件单的质检计数
        /// </summary>
        /// <param name="isDeduction">是否为扣除数量</param>
        /// <param name="isDelete">是否为删除单据</param>
        /// <returns></returns>
        public StringBuilder GetSubcontractQCBILLWriteOrderQCQtyStr(bool isDeduction = false, bool isDelete = false)
        {
            // The sign is handled the same way as in the in-house builder: true for isDeduction
            // subtracts the amounts.
            string symbol = "+";
            if (isDeduction)
            {
                symbol = "-";
            }
            StringBuilder sbSql = new StringBuilder();
            // The outsourced path has no dispatch-bill step, so after the shared statements it
            // goes straight to the PQ line, PQ index and order index flags.
            sbSql.Append(this.GetQCBILLWriteOrderQCQtyStr(BillType.SUBCONTRACT_QCBILL_VCHTYPE, symbol));

            // This uses the same rule as the in-house PQ line flag: Qty not above PQReachQty means
            // done, with no nonzero guard.
            sbSql.Append("update A set A.IsQCDone=case when A.Qty<=PQReachQty then 1 else 0 end ");
            if (!isDelete)
            {
                sbSql.Append(",A.IsBillRefer = 1 ");
            }
            sbSql.Append("from Bill_SubcontractPQSendBill A ");
            sbSql.Append("inner join (select FromBillnumberId,FromBillType,FromBillId from Bill_SubcontractQCBill where BillnumberId=@billnumberid and Billtype=@billtype Group by FromBillnumberId,FromBillType,FromBillId) C ON A.BillnumberId=C.FromBillnumberId and A.BillType=C.FromBillType and A.ID=C.FromBillId; ");

            sbSql.Append("update A set A.IsQCDone=b.IsQCDone  ");
            if (!isDelete)
            {
                sbSql.Append(",A.IsBillRefer = 1 ");
            }
            sbSql.Append(
                "from Bill_SubcontractPQIndex A ");
            // A PQ bill is done only when the count of its lines equals the sum of their flags,
            // with NULL treated as 0.
            sbSql.Append("inner join (select pq.BillNumberID,pq.BillType,case when count(*) = sum(ISNULL(pq.IsQCDone,0)) then 1 else 0 end IsQCDone from Bill_SubcontractPQSendBill pq ");
            sbSql.Append("inner join (select FromBillnumberId,FromBillType from Bill_SubcontractQCBill where BillnumberId=@billnumberid and Billtype=@billtype Group by FromBillnumberId,FromBillType) b on pq.BillNumberID = b.FromBillnumberId and pq.BillType = b.FromBillType group by pq.BillNumberID,pq.BillType) ");
            sbSql.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");

            sbSql.Append("update A set A.IsQCDone = b.IsQCDone ");
            if (!isDelete)
            {
                sbSql.Append(",A.IsQCBillRefer=1 ");
            }
            sbSql.Append(
                "from dbo.Bill_SubcontractOrderIndex A ");
            // The roll-up covers task product lines with PQType 1 or 2, located through the QC
            // lines' task keys, as in the in-house version.
            sbSql.Append("inner join (select task.BillNumberID,task.BillType,case when count(*) = sum(ISNULL(task.IsQCDone,0)) then 1 else 0 end IsQCDone from Bill_SubcontractTaskBill_Product task ");
            sbSql.Append("inner join (select TaskBillnumberId,TaskBillType from Bill_SubcontractQCBill where BillnumberId=@billnumberid and Billtype=@billtype Group By TaskBillnumberId,TaskBillType) b on task.BillNumberID = b.TaskBillnumberId and task.BillType = b.TaskBillType where task.PQType in (1,2) group by task.BillNumberID,task.BillType) ");
            sbSql.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");
            // The batch is returned unexecuted; @billnumberid and @billtype must be bound by the
            // caller.
            return sbSql;
        }

        /// <summary>
        /// 获取质检单写入对应计件单和PQ单质检记数的执行语句
        /// </summary>
        /// <param name="billType">质检单类型</param>
        /// <param name="symbol">加法还是减法，“+”加法 ”-“减法</param>
        /// <returns></returns>
        private StringBuilder GetQCBILLWriteOrderQCQtyStr(BillType billType, string symbol)
        {
            StringBuilder sbSql = new StringBuilder();
            string olderTable = "";//计件单表
            string QDIndexTableName = "";
            string QCDetailTableName = "";
            string BillOrderWriteBack = "";//质检写回表名字
            // Billprefix is spliced into column names: "Task" yields TaskBillnumberId,
            // TaskBillType and TaskBillId on the QC lines, and "Order" yields OrderBillnumberId,
            // OrderBillType and OrderBillId.
            string Billprefix = "";//单据前缀
            // Only the purchase, in-house and outsourced QC types fill these names; any other type
            // leaves every name and the prefix empty.
            if (billType == BillType.BUY_QCBILL_VCHTYPE)
            {
                QDIndexTableName = BillTypeOfTable.GetIndexTable(BillType.BUY_PQSENDBILL_VCHTYPE);
                olderTable = BillTypeOfTable.GetDetailTable(BillType.BUY_PQSENDBILL_VCHTYPE);
                QCDetailTableName = BillTypeOfTable.GetDetailTable(BillType.BUY_QCBILL_VCHTYPE);
                // The purchase path writes back to a fixed table name rather than one looked up by
                // bill type.
                BillOrderWriteBack = "Bill_OrderWriteBack";
                Billprefix = "Order";
            }
            else if (billType == BillType.SELFMADE_QCBILL_VCHTYPE)
            {
                QDIndexTableName = BillTypeOfTable.GetIndexTable(BillType.SELFMADE_PQSENDBILL_VCHTYPE);
                olderTable = BillTypeOfTable.GetDetailTable(BillType.SELFMADE_PQSENDBILL_VCHTYPE);
                QCDetailTableName = BillTypeOfTable.GetDetailTable(BillType.SELFMADE_QCBILL_VCHTYPE);
                BillOrderWriteBack = BillTypeOfTable.GetDetailTable2(BillType.SELFMADE_TASKBILL_VCHTYPE);
                Billprefix = "Task";
            }
            else if (billType == BillType.SUBCONTRACT_QCBILL_VCHTYPE)
            {
                QDIndexTableName = BillTypeOfTable.GetIndexTable(BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE);
                olderTable = BillTypeOfTable.GetDetailTable(BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE);
                QCDetailTableName = BillTypeOfTable.GetDetailTable(BillType.SUBCONTRACT_QCBILL_VCHTYPE);
                BillOrderWriteBack = BillTypeOfTable.GetDetailTable2(BillType.SUBCONTRACT_TASKBILL_VCHTYPE);
                Billprefix = "Task";
            }
            // The first statement adds or subtracts the QC totals into the PQ send lines that the
            // QC lines came from, matched by FromBillnumberId, FromBillType and FromBillId.
            sbSql.Append(" update A set ");
            sbSql.Append(string.Format("A.PQReachQty=A.PQReachQty{0}(case when C.IfAudit=1 then B.PQReachQty else 0 end),A.PQReachFloatQty=A.PQReachFloatQty{1}(case when C.IfAudit=1 then B.PQReachFloatQty else 0 end) ", symbol, symbol));
            sbSql.Append(string.Format(",A.PQQualifiedQty=A.PQQualifiedQty{0}(case when C.IfAudit=1 then B.QualifiedQty else 0 end),A.PQQualifiedFloatQty=A.PQQualifiedFloatQty{1}(case when C.IfAudit=1 then B.QualifiedFloatQty else 0 end) ", symbol, symbol));
            sbSql.Append(string.Format(",A.PQConcessionQty=A.PQConcessionQty{0}(case when C.IfAudit=1 then B.ConcessionQty else 0 end),A.PQConcessionFloatQty=A.PQConcessionFloatQty{1}(case when C.IfAudit=1 then B.ConcessionFloatQty else 0 end) ", symbol, symbol));
            sbSql.Append(string.Format(",A.PQRejectQty=A.PQRejectQty{0}(case when C.IfAudit=1 then B.RejectQty else 0 end),A.PQRejectFloatQty=A.PQRejectFloatQty{1}(case when C.IfAudit=1 then B.RejectFloatQty else 0 end) ", symbol, symbol));
            // Trash quantities are used only for in-house and outsourced QC, and the same test
            // decides whether the inner select sums TrashQty and TrashFloatQty.
            if (billType == BillType.SELFMADE_QCBILL_VCHTYPE || billType == BillType.SUBCONTRACT_QCBILL_VCHTYPE)
            {
                sbSql.Append(string.Format(",A.PQTrashQty=A.PQTrashQty{0}(case when C.IfAudit=1 then B.TrashQty else 0 end),A.PQTrashFloatQty=A.PQTrashFloatQty{1}(case when C.IfAudit=1 then B.TrashFloatQty else 0 end) ", symbol, symbol));
                // The fail quantity is reject plus concession plus trash. Reject 2, concession 1
                // and trash 3 add 6 to PQFailQty, or subtract 6 when deducting.
                sbSql.Append(string.Format(",A.PQFailQty=A.PQFailQty{0}(case when C.IfAudit=1 then B.RejectQty+B.ConcessionQty+B.TrashQty else 0 end),A.PQFailFloatQty=A.PQFailFloatQty{1}(case when C.IfAudit=1 then B.RejectFloatQty+B.ConcessionFloatQty+B.TrashFloatQty else 0 end) ", symbol, symbol));
            }
            else
            {
                // Purchase QC sums no trash, so reject 2 and concession 1 move PQFailQty by 3.
                sbSql.Append(string.Format(",A.PQFailQty=A.PQFailQty{0}(case when C.IfAudit=1 then B.RejectQty+B.ConcessionQty else 0 end),A.PQFailFloatQty=A.PQFailFloatQty{1}(case when C.IfAudit=1 then B.RejectFloatQty+B.ConcessionFloatQty else 0 end) ", symbol, symbol));
            }

            sbSql.Append(string.Format("from dbo.{0} A ", olderTable));
            // The inner select collapses this QC bill's lines per source PQ line, so each PQ line
            // is updated once with the combined totals.
            sbSql.Append(string.Format("inner join (select BillnumberId,BillType,FromBillnumberId,FromBillType,FromBillId,SUM(PQReachQty) PQReachQty,SUM(PQReachFloatQty) PQReachFloatQty,SUM(QualifiedQty) QualifiedQty,SUM(QualifiedFloatQty) QualifiedFloatQty,SUM(ConcessionQty) ConcessionQty,SUM(ConcessionFloatQty) ConcessionFloatQty,SUM(RejectQty) RejectQty,SUM(RejectFloatQty) RejectFloatQty{0} from dbo.{1} where BillnumberId=@billnumberid and Billtype=@billtype Group by BillnumberId,BillType,FromBillnumberId,FromBillType,FromBillId) B ON A.BillnumberId=B.FromBillnumberId and A.BillType=B.FromBillType and A.ID=B.FromBillId ", billType == BillType.SELFMADE_QCBILL_VCHTYPE || billType == BillType.SUBCONTRACT_QCBILL_VCHTYPE ? ",SUM(TrashQty) TrashQty,SUM(TrashFloatQty) TrashFloatQty" : "", QCDetailTableName));
            sbSql.Append(string.Format("inner join dbo.{0} C ON B.BillnumberId=C.BillnumberId and B.BillType=C.BillType; ", QDIndexTableName));

            // The second statement applies the same totals to the write-back lines, where the QC
            // lines' PQReachQty sum is stored as QCReachQty.
            sbSql.Append("update A set ");
            sbSql.Append(string.Format("A.QCReachQty=A.QCReachQty{0}(case when C.IfAudit=1 then B.QCReachQty else 0 end),A.QCReachFloatQty=A.QCReachFloatQty{1}(case when C.IfAudit=1 then B.QCReachFloatQty else 0 end), ", symbol, symbol));
            sbSql.Append(string.Format("A.PQQualifiedQty=A.PQQualifiedQty{0}(case when C.IfAudit=1 then B.QualifiedQty else 0 end),A.PQQualifiedFloatQty=A.PQQualifiedFloatQty{1}(case when C.IfAudit=1 then B.QualifiedFloatQty else 0 end) ", symbol, symbol));
            sbSql.Append(string.Format(",A.PQConcessionQty=A.PQConcessionQty{0}(case when C.IfAudit=1 then B.ConcessionQty else 0 end),A.PQConcessionFloatQty=A.PQConcessionFloatQty{1}(case when C.IfAudit=1 then B.ConcessionFloatQty else 0 end) ", symbol, symbol));
            sbSql.Append(string.Format(",A.PQRejectQty=A.PQRejectQty{0}(case when C.IfAudit=1 then B.RejectQty else 0 end),A.PQRejectFloatQty=A.PQRejectFloatQty{1}(case when C.IfAudit=1 then B.RejectFloatQty else 0 end) ", symbol, symbol));
            if (billType == BillType.SELFMADE_QCBILL_VCHTYPE || billType == BillType.SUBCONTRACT_QCBILL_VCHTYPE)
            {
                sbSql.Append(string.Format(",A.PQTrashQty=A.PQTrashQty{0}(case when C.IfAudit=1 then B.TrashQty else 0 end),A.PQTrashFloatQty=A.PQTrashFloatQty{1}(case when C.IfAudit=1 then B.TrashFloatQty else 0 end) ", symbol, symbol));
            }
            sbSql.Append(string.Format("from dbo.{0} A ", BillOrderWriteBack));
            // Placeholders 0 to 2, 5 to 9 and 11 all take Billprefix, while placeholder 10 is
            // "Bill" only for purchase QC. With "Task" the join reads A.ID = B.TaskBillId; for
            // purchase it reads A.BillID = B.OrderBillId, so purchase write-back rows are matched
            // on their BillID column instead of their own ID.
            sbSql.Append(string.Format("inner join (select BillnumberId,BillType,{0}BillnumberId,{1}BillType,{2}BillId,SUM(PQReachQty) QCReachQty,SUM(PQReachFloatQty) QCReachFloatQty,SUM(QualifiedQty) QualifiedQty,SUM(QualifiedFloatQty) QualifiedFloatQty,SUM(ConcessionQty) ConcessionQty,SUM(ConcessionFloatQty) ConcessionFloatQty,SUM(RejectQty) RejectQty,SUM(RejectFloatQty) RejectFloatQty{3} from dbo.{4} where BillnumberId=@billnumberid and Billtype=@billtype Group by BillnumberId,BillType,{5}BillnumberId,{6}BillType,{7}BillId) B ON A.BillnumberId=B.{8}BillnumberId and A.BillType=B.{9}BillType and A.{10}ID=B.{11}BillId ", Billprefix, Billprefix, Billprefix, billType == BillType.SELFMADE_QCBILL_VCHTYPE || billType == BillType.SUBCONTRACT_QCBILL_VCHTYPE ? ",SUM(TrashQty) TrashQty,SUM(TrashFloatQty) TrashFloatQty" : "", QCDetailTableName, Billprefix, Billprefix, Billprefix, Billprefix, Billprefix, billType == BillType.BUY_QCBILL_VCHTYPE ? "Bill" : "", Billprefix));
            sbSql.Append(string.Format("inner join dbo.{0} C ON B.BillnumberId=C.BillnumberId and B.BillType=C.BillType; ", QDIndexTableName));

            // A line is done when QCReachQty is nonzero and covers Qty. For purchase QC, Qty comes
            // from the joined Bill_OrderBill row B; otherwise it comes from the write-back line
            // itself. Qty 8 with QCReachQty 8 gives 1; with QCReachQty 0 it gives 0.
            sbSql.Append(string.Format("update A set A.IsQCDone=Case when A.QCReachQty<>0 and {0}.Qty<=A.QCReachQty then 1 else 0 end ", billType == BillType.BUY_QCBILL_VCHTYPE ? "B" : "A"));
            sbSql.Append(string.Format("from dbo.{0} A ", BillOrderWriteBack));
            // This join supplies the Qty read as B.Qty above and is added only for purchase QC,
            // matching the order line by BillnumberId, BillType and BillId.
            if (billType == BillType.BUY_QCBILL_VCHTYPE)
            {
                sbSql.Append("inner join Bill_OrderBill B ON A.BillnumberId=B.BillnumberId and A.BillType=B.BillType and A.BillId=B.Id ");
            }
            // The flag update is limited to write-back lines this QC bill touches, using the same
            // prefix-built key columns as the quantity statement.
            sbSql.Append(string.Format("inner join (select {0}BillnumberId,{1}BillType,{2}BillId from {3} where BillnumberId=@billnumberid and Billtype=@billtype Group by {4}BillnumberId,{5}BillType,{6}BillId) C ON A.BillnumberId=C.{7}BillnumberId and A.BillType=C.{8}BillType and A.{9}ID=C.{10}BillId; ", Billprefix, Billprefix, Billprefix, QCDetailTableName, Billprefix, Billprefix, Billprefix, Billprefix, Billprefix, billType == BillType.BUY_QCBILL_VCHTYPE ? "Bill" : "", Billprefix));
            return sbSql;
        }

        #endregion

        #region 购进退出
        /// <summary>
        /// 删除购进退出单前验证是否已被采购订单调用
        /// </summary>
        /// <param name="billnumberid">单据编号</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="dbContext">数据库上下文</param>
        public void HandleBuyRejectBillDel(long billnumberid, int billtype, IDbContext dbContext)
        {
            // Any Bill_OrderBill row whose From keys point at this bill counts as a reference; the
            // matching rows are loaded in full only to test whether one exists.
            List<Bill_OrderBill> itemList = ((IORMContext)dbContext).Queryable<Bill_OrderBill>().Where(QC => QC.FromBillNumberID == billnumberid && QC.FromBillType == billtype).ToList();
            if (itemList != null && itemList.Count > 0)
            {
                // A single referencing order line is enough to reach this error, whose message
                // says the bill has been used by a purchase order and cannot be deleted.
                BillHandleResultException.ThrowError(true, "已被采购订单调用，不能删除。");
            }
        }

        #endregion
    }
}
