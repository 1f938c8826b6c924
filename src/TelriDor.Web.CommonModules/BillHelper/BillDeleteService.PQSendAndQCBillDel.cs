/*
 * Guards deletion of send bills (配料单) and quality-check bills, and undoes their write-backs. Each
 * Handle…Del method first queries for downstream bills whose FromBillNumberID/FromBillType point
 * at the bill being deleted, and calls BillHandleResultException.ThrowError if any exist. All
 * handlers except the purchase send-bill one then concatenate SQL from the Get… builders and run
 * it in one Execute call on dbContext.Transaction. The builders only return StringBuilder text
 * that uses @billnumberid and @billtype, and the anonymous parameter object fills these in. Every
 * statement finds the affected upstream rows by joining through the deleted bill's own detail
 * rows, so the batch has to run while those rows still exist. Quantities are adjusted with a '+'
 * or '-' sign, and the done and referenced flags are recomputed from the remaining rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using System.Text;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys;
using TelriDor.Repository.Entitys.SelfMade;
using System.Timers;
using NPOI.SS.Formula.Functions;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.BillHelper
{
    public partial class BillDeleteService : WebService
    {
        /// <summary>
        /// Blocks deleting a subcontract send bill once a subcontract QC bill has been created from
        /// it. It then rebuilds the reference flags on the subcontract task bill and subtracts this
        /// bill's quantities from it, with isDelete set so IsPQBillRefer is not forced back to 1.
        /// </summary>
        public void HandleSubcontractPQSendBillDel(long billnumberid, int billtype, IDbContext dbContext)
        {
            #region 检测是否已被调用
            var dbParameters = new SqlDbParameters();
            List<Bill_SubcontractQCBillEntity> subcontractQCBillEntity = dbContext.Queryable<Bill_SubcontractQCBillEntity>().Where(QC => QC.FromBillNumberID == billnumberid && QC.FromBillType == billtype).ToList();
            // One QC row whose FromBillNumberID and FromBillType match this bill is enough to
            // block the deletion; the write-back below is never reached in that case.
            if (subcontractQCBillEntity != null && subcontractQCBillEntity.Count > 0)
            {
                BillHandleResultException.ThrowError(true, "已被委外质检单调用，不能删除。");
            }
            #endregion

            #region 回写委外配料单检验状态及已检数量
            var updateOrderBuilder = new StringBuilder();
            // Both builders find their target rows by joining through this bill's detail rows
            // filtered by @billnumberid/@billtype, so this batch must execute before those rows
            // are removed.
            updateOrderBuilder.Append(this.GetSelfMadePQSENDBILLBackRefer(BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE));
            updateOrderBuilder.Append(this.GetSelfMadePQSENDBILLBackQty(BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE, true, true));
            // Both builders' statements share one parameter object and the caller's transaction,
            // so the flag and quantity updates are applied together with the rest of the deletion
            // work in that transaction.
            dbContext.Execute(updateOrderBuilder.ToString(), new { billnumberid, billtype }, dbContext.Transaction);
            #endregion

        }

        /// <summary>
        /// 处理采购配料单删除
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="dbContext"></param>
        public void HandleBuyPQSendBillDel(long billnumberid, int billtype, IDbContext dbContext)
        {
            #region 检测是否已被调用
            var dbParameters = new SqlDbParameters();
            // Only the purchase QC reference is checked here; unlike the self-made and subcontract
            // send-bill handlers, no quantity or flag write-back follows.
            List<Bill_BuyQCBill> buyQCBillEntity = dbContext.Queryable<Bill_BuyQCBill>().Where(QC => QC.FromBillNumberID == billnumberid && QC.FromBillType == billtype).ToList();
            if (buyQCBillEntity != null && buyQCBillEntity.Count > 0)
            {
                BillHandleResultException.ThrowError(true, "已被采购质检单调用，不能删除。");
            }
            #endregion
        }

        /// <summary>
        /// 自制品/任务单质检配料删除
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="dbContext"></param>
        public void HandleSelfMadePQSendBillDel(long billnumberid, int billtype, IDbContext dbContext)
        {
            #region 检测是否已被调用
            var dbParameters = new SqlDbParameters();
            List<Bill_SelfMadeQCBillEntity> selfMadeQCBillEntity = dbContext.Queryable<Bill_SelfMadeQCBillEntity>().Where(QC => QC.FromBillNumberID == billnumberid && QC.FromBillType == billtype).ToList();
            // Any self-made QC row created from this send bill blocks the deletion before any SQL
            // is built.
            if (selfMadeQCBillEntity != null && selfMadeQCBillEntity.Count > 0)
            {
                BillHandleResultException.ThrowError(true, "已被生产质检单调用，不能删除。");
            }
            #endregion

            #region 回写派工单检验状态及已检数量
            var updateOrderBuilder = new StringBuilder();
            // The reference flags are emitted first because the task-bill header update in the
            // quantity batch derives IsNoProcedurePQRefer from each detail row's IsPQBillRefer,
            // which must already exclude this bill.
            updateOrderBuilder.Append(this.GetSelfMadePQSENDBILLBackRefer(BillType.SELFMADE_PQSENDBILL_VCHTYPE));
            // With the self-made type, the quantity builder emits statements for both the task
            // bill and the dispatch bill.
            updateOrderBuilder.Append(this.GetSelfMadePQSENDBILLBackQty(BillType.SELFMADE_PQSENDBILL_VCHTYPE, true, true));
            dbContext.Execute(updateOrderBuilder.ToString(), new { billnumberid, billtype }, dbContext.Transaction);
            #endregion
        }

        #region 回写采购订单/注塑任务单相关代码

        /// <summary>
        /// 回写采购订单/注塑任务单相关代码
        /// </summary>
        /// <param name="isDeduction">是否扣减(正常取消、冲红)</param>
        /// <returns>StringBuilder</returns>
        public StringBuilder GetSelfMadePQSENDBILLBackQty(BillType billType, bool isDeduction = false,bool isDelete=false)
        {
            // The sign is spliced into the PQReachQty and PQReachFloatQty arithmetic: '+' when a
            // send bill adds quantity, '-' when it is cancelled, reversed or deleted.
            var calcSign = "+";
            if (isDeduction)
                calcSign = "-";
            // These are the send bill's own tables; the task or dispatch tables being written back
            // are resolved on each loop round.
            string detailTable = Models.BillTypeOfTable.GetDetailTable(billType);
            string indexTable = Models.BillTypeOfTable.GetIndexTable(billType);
            var field = new StringBuilder();
            #region 回写配料明细表、配料单检验状态
            // On the adding path the send bill's own rows are marked as well. A row is QC-done
            // once PQReachQty reaches Qty (Qty 50, PQReachQty 50 gives 1; a NULL PQReachQty counts
            // as 0). Deduction skips this block entirely.
            if (!isDeduction)
            {
                field.Append($"update {detailTable} set IsQCDone=case when Qty<=ISNULL(PQReachQty,0) then 1 else 0 end ");
                field.Append("where BillnumberId=@billnumberid and Billtype=@billtype; ");
                field.Append("update A set A.IsQCDone=b.IsQCDone ");
                field.Append($"from {indexTable} A ");
                // The header is done only when count(*) equals the number of done rows: with 3
                // rows and two of them done, 2 is not 3, so the header gets 0.
                field.Append($"inner join (select BillNumberID,BillType,case when count(*) = sum(case when IsQCDone=1 then 1 else 0 end) then 1 else 0 end IsQCDone from {detailTable} where BillnumberId=@billnumberid and Billtype=@billtype Group By BillnumberId,Billtype) ");
                field.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");
            }
            #endregion

            /* 不同类型使用不同的明细表展现数据 */
            var billTypeList = new List<BillType>();
            // Self-made send bills feed both task and dispatch bills, so two rounds of statements
            // are emitted. Every other type, not only the subcontract one, gets a single round for
            // the subcontract task bill.
            if (billType == BillType.SELFMADE_PQSENDBILL_VCHTYPE)
            {
                billTypeList.AddRange(new List<BillType> { BillType.SELFMADE_TASKBILL_VCHTYPE, BillType.SELFMADE_DISPATCHBILL_VCHTYPE });
            }
            else
            {
                billTypeList.AddRange(new List<BillType> { BillType.SUBCONTRACT_TASKBILL_VCHTYPE });
            }

            foreach (var currBillType in billTypeList)
            {
                string detailTableDo = "";//需要修改的明细表datable表名称
                string indexTableDo = Models.BillTypeOfTable.GetIndexTable(currBillType);//需要修改的表头table表名
                string frombillBillnumberdo = "";
                string elseCoditionstr = "";
                // Dispatch rows are linked through the From… columns and come from GetDetailTable.
                // Task rows are linked through the Task… columns and come from GetDetailTable2.
                if (BillType.SELFMADE_DISPATCHBILL_VCHTYPE == currBillType)
                {
                    detailTableDo = Models.BillTypeOfTable.GetDetailTable(currBillType);
                    frombillBillnumberdo = "From";
                    // Rows with proceduretype 2 compare handed-over quantity and rows with
                    // proceduretype 3 compare Qty. Any other procedure type never meets the test,
                    // so its IsPQDone becomes 0.
                    elseCoditionstr = "((A.HandOverQty <= A.PQReachQty and A.proceduretype = 2) or((A.Qty <= A.PQReachQty and A.proceduretype = 3)))";
                }
                else
                {
                    detailTableDo = Models.BillTypeOfTable.GetDetailTable2(currBillType);
                    frombillBillnumberdo = "Task";
                    elseCoditionstr = "A.PQReachQty>=A.Qty";
                }
                #region 回写采购订单明细表任务数量和任务质检数量
                /* 回写配料单各明细表检验状态 */
                field.Append("update A set ");
                // Quantities move only when the send bill header has IfAudit=1; otherwise 0 is
                // added or subtracted. Example: a target row with PQReachQty 100 and an audited
                // deleted bill holding two lines of 30 and 10 against it gives 100-40=60.
                field.Append($"A.PQReachQty=A.PQReachQty{ calcSign}(case when C.IfAudit=1 then B.Qty else 0 end),A.PQReachFloatQty=A.PQReachFloatQty{ calcSign}(case when C.IfAudit=1 then B.FloatQty else 0 end) ");
                field.Append($"from dbo.{detailTableDo} A ");
                // Grouping by source row sums all send-bill lines that point at the same target
                // row, so each target row is updated once with the total.
                field.Append($"inner join (select BillnumberId,Billtype,{frombillBillnumberdo}BillnumberId,{frombillBillnumberdo}BillType,{frombillBillnumberdo}BillId,SUM(QTY) QTY,SUM(FloatQty) FloatQty from {detailTable} where BillnumberId=@billnumberid and Billtype=@billtype Group By BillnumberId,Billtype,{frombillBillnumberdo}BillnumberId,{frombillBillnumberdo}BillType,{frombillBillnumberdo}BillId) B ");
                field.Append($"ON A.BillnumberId=B.{frombillBillnumberdo}BillnumberId and A.BillType=B.{frombillBillnumberdo}BillType and A.ID=B.{frombillBillnumberdo}BillId ");
                field.Append($"inner join {indexTable} C ON B.BillnumberId=C.BillnumberId and B.BillType=C.BillType;");
                field.Append(Environment.NewLine);

                #region 更新配料单明细回写状态IsPQDone
                // This must follow the quantity update so the test reads the new PQReachQty.
                // Continuing the example with Qty 100, 60>=100 is false, so IsPQDone drops to 0.
                field.Append($"update A set A.IsPQDone=case when {elseCoditionstr} then 1 else 0 end ");
                // On delete, IsPQBillRefer keeps the value written by
                // GetSelfMadePQSENDBILLBackRefer instead of being set to 1.
                if (isDelete) { }
                else
                {
                    field.Append(",A.IsPQBillRefer=1 ");
                }
                field.Append($"from dbo.{detailTableDo} A ");
                field.Append($"inner join (select {frombillBillnumberdo}BillnumberId,{frombillBillnumberdo}BillType,{frombillBillnumberdo}BillId from {detailTable} where BillnumberId=@billnumberid and Billtype=@billtype Group By {frombillBillnumberdo}BillnumberId,{frombillBillnumberdo}BillType,{frombillBillnumberdo}BillId) C ");
                field.Append($"ON A.BillnumberId=C.{frombillBillnumberdo}BillnumberId and A.BillType=C.{frombillBillnumberdo}BillType and A.ID=C.{frombillBillnumberdo}BillId; ");
                field.Append(Environment.NewLine);
                #endregion

                #region 回写派工单/非工序线边品采购订单主表质检回写单及配料单回写状态
                // Header flags are recomputed from the detail flags just written, so this
                // statement must come after the two detail updates.
                field.Append($"update A set A.IsPQDone = b.IsPQDone,A.IsQCDone = b.IsQCDone ");
                if (isDelete) { }
                else
                {
                    field.Append(",A.IsPQBillRefer=1 ");
                }
                string exSql = "";
                // Only task bills get the no-procedure flags. IsNoProcedurePQDone is 1 when every
                // ProcedureType=1 row is done, which includes having no such rows (0 = 0).
                // IsNoProcedurePQRefer is 1 when at least one such row is referenced.
                if (BillType.SELFMADE_TASKBILL_VCHTYPE == currBillType)
                {
                    field.Append(",A.IsNoProcedurePQDone=b.IsNoProcedurePQDone,A.IsNoProcedurePQRefer=b.IsNoProcedurePQRefer ");
                    exSql += ",case when sum(case when ob.ProcedureType=1 then 1 else 0 end) = sum(case when ob.ProcedureType=1 and ISNULL(ob.IsPQDone,0)=1 then 1 else 0 end) then 1 else 0 end IsNoProcedurePQDone";
                    exSql += ",case when (sum(case when ob.ProcedureType=1 and ISNULL(ob.IsPQBillRefer,0)=1 then 1 else 0 end))>0 then 1 else 0 end IsNoProcedurePQRefer";
                }

                field.Append($"from dbo.{indexTableDo} A ");
                // All detail rows of each affected header are aggregated, not only the rows this
                // send bill touched, and NULL flags count as not done.
                field.Append($"inner join (select ob.BillNumberID,ob.BillType,case when count(*) = sum(ISNULL(ob.IsPQDone,0)) then 1 else 0 end IsPQDone,case when count(*) = sum(ISNULL(ob.IsQCDone,0)) then 1 else 0 end IsQCDone{exSql} from dbo.{detailTableDo} ob ");
                field.Append($"inner join (select {frombillBillnumberdo}BillnumberId,{frombillBillnumberdo}BillType from dbo.{detailTable} ");
                field.Append($"where BillnumberId=@billnumberid and Billtype=@billtype Group By {frombillBillnumberdo}BillnumberId,{frombillBillnumberdo}BillType) b ");
                field.Append($"on ob.BillNumberID = b.{frombillBillnumberdo}BillNumberID and ob.BillType = b.{frombillBillnumberdo}BillType  ");
                // For dispatch bills the PQType filter is read from the linked self-made task
                // product row rather than from the dispatch row.
                if (BillType.SELFMADE_DISPATCHBILL_VCHTYPE == currBillType)
                {
                    field.Append("inner join Bill_SelfMadeTaskBill_Product task on ob.Frombillnumberid=task.BillnumberId and ob.frombilltype=task.billtype and ob.frombillid=task.id ");
                    // If no row of a header passes the PQType filter, the derived table has no row
                    // for it and that header's flags are left unchanged.
                    field.Append(@"where task.PQType in (1, 2) group by ob.BillNumberID,ob.BillType) ");
                }
                else
                {
                    field.Append(@"where ob.PQType in (1, 2) group by ob.BillNumberID,ob.BillType) ");
                }
                field.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");
                #endregion

                #endregion
            }
            // Only SQL text is returned; the caller must execute it with @billnumberid and
            // @billtype bound.
            return field;
        }
        #endregion
        #region 回写是否的引用状态
        /// <summary>
        /// 回写是否的别的主表是否被配料单关联 
        /// </summary>
        /// <returns></returns>
        public StringBuilder GetSelfMadePQSENDBILLBackRefer(BillType billType)
        {
            var field = new StringBuilder();
            string detailTable = Models.BillTypeOfTable.GetDetailTable(billType);//回写细表单

            /* 不同类型使用不同的明细表展现数据 */
            var billTypeList = new List<BillType>();
            // The same type split as in GetSelfMadePQSENDBILLBackQty, so both builders touch the
            // same task and dispatch tables.
            if (billType == BillType.SELFMADE_PQSENDBILL_VCHTYPE)
            {
                billTypeList.AddRange(new List<BillType> { BillType.SELFMADE_TASKBILL_VCHTYPE, BillType.SELFMADE_DISPATCHBILL_VCHTYPE });
            }
            else
            {
                billTypeList.AddRange(new List<BillType> { BillType.SUBCONTRACT_TASKBILL_VCHTYPE });
            }
            foreach (var currBillType in billTypeList)
            {
                // Table choice matches the quantity builder: dispatch uses GetDetailTable, task
                // bills use GetDetailTable2.
                var detailTableDo = BillType.SELFMADE_DISPATCHBILL_VCHTYPE == currBillType ? Models.BillTypeOfTable.GetDetailTable(currBillType) : Models.BillTypeOfTable.GetDetailTable2(currBillType);//需要修改的明细表datable表名称
                string indexTableDo = Models.BillTypeOfTable.GetIndexTable(currBillType);//需要修改的表头table表名

                var frombilltypedo = BillType.SELFMADE_DISPATCHBILL_VCHTYPE == currBillType ? "From" : "Task";//用于查询的条件process

                #region 回写状态
                // A target row keeps IsPQBillRefer=1 only if a different bill of the same
                // send-bill type still points at it, and ISNULL turns "no such row" into 0.
                // Example: a task row used by bills 7 and 9 stays 1 when 7 is deleted, but becomes
                // 0 if only bill 7 used it.
                field.Append($"update A set A.IsPQBillRefer=ISNULL((select top 1 1 from dbo.{detailTable} B where A.BillnumberId = B.{frombilltypedo}BillnumberId and A.Id = B.{frombilltypedo}BillId and A.BillType=B.{frombilltypedo}BillType and B.BillnumberId<>@billnumberid and B.BillType=@billtype),0) ");
                field.Append($"from dbo.{detailTableDo} A ");
                // The join limits the update to rows this bill references, which is why the bill's
                // detail rows must still exist when the batch runs.
                field.Append($"inner join (select {frombilltypedo}BillnumberId,{frombilltypedo}BillType,{frombilltypedo}BillId from dbo.{detailTable} where BillnumberId=@billnumberid and Billtype=@billtype Group By {frombilltypedo}BillnumberId,{frombilltypedo}BillType,{frombilltypedo}BillId) pq ");
                field.Append($"on A.BillnumberId = pq.{frombilltypedo}BillnumberId and A.BillType=pq.{frombilltypedo}BillType and A.Id=pq.{frombilltypedo}BillId; ");

                /* 回写别的主表状态 */
                field.Append($"update A set A.IsPQBillRefer=ISNULL((select top 1 1 from dbo.{detailTable} B where A.BillnumberId = B.{frombilltypedo}BillnumberId and A.BillType=B.{frombilltypedo}BillType and B.BillnumberId<>@billnumberid and B.BillType=@billtype),0) ");
                field.Append($"from dbo.{indexTableDo} A ");
                field.Append($"inner join (select {frombilltypedo}BillnumberId,{frombilltypedo}BillType from dbo.{detailTable} where BillnumberId=@billnumberid and Billtype=@billtype Group By {frombilltypedo}BillnumberId,{frombilltypedo}BillType) pq ");
                field.Append($"on A.BillnumberId = pq.{frombilltypedo}BillnumberId and A.BillType=pq.{frombilltypedo}BillType; ");


                #endregion
            }
            return field;
        }
        #endregion


        /// <summary>
        /// Blocks deleting a purchase QC bill if any purchase bill with RedWord 0 or any purchase
        /// reject notice was created from it. Otherwise it reverses its quantities on the order
        /// side and rebuilds the send-bill and order flags.
        /// </summary>
        public void HandleBuyQCBillDel(long billnumberid, int billtype, IDbContext dbContext)
        {
            #region 检测是否已被调用
            var dbParameters = new SqlDbParameters();
            // Only purchase bills with RedWord = 0 block the delete; rows with any other RedWord
            // value pass this check.
            List<Bill_BuyBill> buyBill = dbContext.Queryable<Bill_BuyBill>().Where(BUYBILL => BUYBILL.FromBillNumberID == billnumberid && BUYBILL.FromBillType == billtype && BUYBILL.RedWord == 0).ToList();
            if (buyBill != null && buyBill.Count > 0)
            {
                BillHandleResultException.ThrowError(true, "已被采购入库单调用，不能删除。");
            }

            // Reject notices are checked without any RedWord condition, so any such row blocks the
            // deletion.
            List<Bill_BuyQCRejectBill> buyQCReject = dbContext.Queryable<Bill_BuyQCRejectBill>().Where(BUYR => BUYR.FromBillNumberID == billnumberid && BUYR.FromBillType == billtype).ToList();
            if (buyQCReject != null && buyQCReject.Count > 0)
            {
                BillHandleResultException.ThrowError(true, "已被采购拒收通知单调用，不能删除。");
            }

            #endregion

            #region 回写订单QC数量及状态
            var updateOrderBuilder = new StringBuilder();
            // Passing true selects the '-' sign, so the quantities this QC bill added are taken
            // back off before the flag statements run.
            updateOrderBuilder.Append(this.GetBuyQCBILLWriteOrderQCQtyStr(true));
            updateOrderBuilder.Append(this.GetBuyQCBILLBackQCBillRefer());
            dbContext.Execute(updateOrderBuilder.ToString(), new { billnumberid, billtype }, dbContext.Transaction);
            #endregion
        }

        /// <summary>
        /// Subcontract counterpart of HandleBuyQCBillDel: it blocks on receive products with
        /// RedWord 0 or on reject notices, then runs the quantity and flag SQL in one batch.
        /// </summary>
        public void HandleSubcontractQCBillDel(long billnumberid, int billtype, IDbContext dbContext)
        {
            #region 检测是否已被调用
            var dbParameters = new SqlDbParameters();
            // As in the purchase path, only receive rows with RedWord = 0 count as downstream use.
            List<Bill_SubcontractReceiveBill_Product> subcontractReceive = dbContext.Queryable<Bill_SubcontractReceiveBill_Product>().Where(ReceiveBill => ReceiveBill.FromBillNumberID == billnumberid && ReceiveBill.FromBillType == billtype && ReceiveBill.RedWord == 0).ToList();
            if (subcontractReceive != null && subcontractReceive.Count > 0)
            {
                BillHandleResultException.ThrowError(true, "已被委外验收单调用，不能删除。");
            }

            List<Bill_SubcontractQCRejectBill> subcontractQCReject = dbContext.Queryable<Bill_SubcontractQCRejectBill>().Where(BUYR => BUYR.FromBillNumberID == billnumberid && BUYR.FromBillType == billtype).ToList();
            if (subcontractQCReject != null && subcontractQCReject.Count > 0)
            {
                BillHandleResultException.ThrowError(true, "已被委外拒收通知单调用，不能删除。");
            }

            #endregion

            #region 回写订单QC数量及状态
            var updateOrderBuilder = new StringBuilder();
            updateOrderBuilder.Append(this.GetSubcontractQCBILLWriteOrderQCQtyStr(true, true));
            updateOrderBuilder.Append(this.GetSubcontractQCBILLBackQCBillRefer());
            dbContext.Execute(updateOrderBuilder.ToString(), new { billnumberid, billtype }, dbContext.Transaction);
            #endregion
        }

        /// <summary>
        /// Self-made counterpart: it blocks on completion receive products with RedWord 0 or on
        /// reject notices, and its flag SQL also covers dispatch headers.
        /// </summary>
        public void HandleSelfMadeQCBillDel(long billnumberid, int billtype, IDbContext dbContext)
        {
            #region 检测是否已被调用
            var dbParameters = new SqlDbParameters();
            List<Bill_SelfMadeReceiveBill_Product> selfMadeReceiveBill_ProductEntity = dbContext.Queryable<Bill_SelfMadeReceiveBill_Product>().Where(ReceiveBill => ReceiveBill.FromBillNumberID == billnumberid && ReceiveBill.FromBillType == billtype && ReceiveBill.RedWord == 0).ToList();
            if (selfMadeReceiveBill_ProductEntity != null && selfMadeReceiveBill_ProductEntity.Count > 0)
            {
                BillHandleResultException.ThrowError(true, "已被完工入库单调用，不能删除。");
            }

            List<Bill_SelfMadeQCRejectBill> buyQCReject = dbContext.Queryable<Bill_SelfMadeQCRejectBill>().Where(BUYR => BUYR.FromBillNumberID == billnumberid && BUYR.FromBillType == billtype).ToList();
            if (buyQCReject != null && buyQCReject.Count > 0)
            {
                BillHandleResultException.ThrowError(true, "已被生产拒收通知单调用，不能删除。");
            }

            #endregion

            #region 回写订单QC数量及状态
            var updateOrderBuilder = new StringBuilder();
            // Quantity text is placed ahead of the flag text in the same batch and runs under the
            // same parameters and transaction.
            updateOrderBuilder.Append(this.GetSelfMadeQCBILLWriteOrderQCQtyStr(true, true));
            updateOrderBuilder.Append(this.GetSelfMadeQCBILLBackQCBillRefer());
            dbContext.Execute(updateOrderBuilder.ToString(), new { billnumberid, billtype }, dbContext.Transaction);
            #endregion
        }

        #region 回写订单QC数量及状态
        /// <summary>
        /// 回写订单QC数量及状态
        /// </summary>
        /// <returns></returns>
        public StringBuilder GetBuyQCBILLBackQCBillRefer()
        {
            var field = new StringBuilder();
            // Purchase wrapper around the shared flag builder; every purchase-specific table
            // choice is made inside GetQCBILLBackQCBillRefer.
            field.Append(this.GetQCBILLBackQCBillRefer(Models.BillType.BUY_QCBILL_VCHTYPE));
            return field;
        }
        #endregion


        #region 回写订单QC数量及状态
        /// <summary>
        /// 回写订单QC数量及状态
        /// </summary>
        /// <returns></returns>
        public StringBuilder GetSubcontractQCBILLBackQCBillRefer()
        {
            var field = new StringBuilder();
            field.Append(this.GetQCBILLBackQCBillRefer(Models.BillType.SUBCONTRACT_QCBILL_VCHTYPE));
            return field;
        }
        #endregion

        #region 回写订单QC数量及状态
        /// <summary>
        /// 回写订单QC数量及状态
        /// </summary>
        /// <returns></returns>
        public StringBuilder GetSelfMadeQCBILLBackQCBillRefer()
        {
            var field = new StringBuilder();
            // After the shared statements, dispatch headers are handled. A self-made QC bill
            // reaches a dispatch only through the send-bill row it was created from, so both joins
            // go QC detail, then send detail, then dispatch header.
            field.Append(this.GetQCBILLBackQCBillRefer(BillType.SELFMADE_QCBILL_VCHTYPE));
            //增加派工单回写被质检关联关系
            field.Append($"update A set A.IsQCBillRefer=ISNULL((select top 1 1 from dbo.Bill_SelfMadeQCBill B JOIN dbo.Bill_SelfMadePQSendBill C on B.FromBillNumberId=C.BillnumberId and B.FromBillType=C.BillType and B.FromBillId=C.Id where A.BillnumberId = C.FromBillnumberId and A.BillType=C.FromBillType and B.BillnumberId<>@billnumberid and B.BillType=@billtype),0) ");
            field.Append("from dbo.Bill_SelfMadeDispatchIndex A ");
            field.Append("inner join (select C.FromBillnumberId,C.FromBillType from dbo.Bill_SelfMadeQCBill B JOIN dbo.Bill_SelfMadePQSendBill C on B.FromBillNumberId=C.BillnumberId and B.FromBillType=C.BillType and B.FromBillId=C.Id where B.BillnumberId=@billnumberid and B.Billtype=@billtype Group By C.FromBillnumberId,C.FromBillType) ");
            field.Append("qc on A.BillnumberId = qc.FromBillnumberId and A.BillType=qc.FromBillType; ");
            return field;
        }
        #endregion

        #region 回写订单QC数量及状态
        /// <summary>
        /// 回写订单QC数量及状态
        /// </summary>
        /// <returns></returns>
        private StringBuilder GetQCBILLBackQCBillRefer(Models.BillType billType)
        {
            var field = new StringBuilder();
            string detailTable = "";//回写细表单
            string detailTableDo = "";//回写细表单
            string indexTable = "";//回写状态表单
            string detailTableQc = "";//需要修改的质检单datable表名称
            string detailTableExistsQc = "";//需要清除质检项状态的下游明细表名称
            string indexTableDo = "";//需要修改的表头table表datable表名称
            string frombilltypedo = "";//用于查询的条件过滤字段前缀
            // Each branch picks the upstream send-bill tables, the QC detail table, the order or
            // task detail and header tables, and the downstream table whose IsExistsQCItems is
            // reset. Purchase links through Order… columns, the others through Task…. Purchase
            // uses GetDetailTable for order and purchase-bill rows, while task and receive use
            // GetDetailTable2.
            if (billType == Models.BillType.BUY_QCBILL_VCHTYPE)//采购质检单反写配料单 
            {
                indexTable = Models.BillTypeOfTable.GetIndexTable(Models.BillType.BUY_PQSENDBILL_VCHTYPE);//回写状态表单
                detailTable = Models.BillTypeOfTable.GetDetailTable(Models.BillType.BUY_PQSENDBILL_VCHTYPE);//回写状态子表单
                detailTableDo = Models.BillTypeOfTable.GetDetailTable(Models.BillType.BUY_QCBILL_VCHTYPE);//回写状态子表单(质检单)
                detailTableQc = Models.BillTypeOfTable.GetDetailTable(Models.BillType.BUYORDER_VCHTYPE);
                detailTableExistsQc = Models.BillTypeOfTable.GetDetailTable(Models.BillType.BUY_VCHTYPE);
                indexTableDo = Models.BillTypeOfTable.GetIndexTable(Models.BillType.BUYORDER_VCHTYPE);
                frombilltypedo = "Order";
            }
            else if (BillType.SELFMADE_QCBILL_VCHTYPE == billType)//自制品/任务单质检单反写配料单
            {
                indexTable = Models.BillTypeOfTable.GetIndexTable(Models.BillType.SELFMADE_PQSENDBILL_VCHTYPE);//回写状态表单
                detailTable = Models.BillTypeOfTable.GetDetailTable(Models.BillType.SELFMADE_PQSENDBILL_VCHTYPE);//回写状态子表单
                detailTableDo = Models.BillTypeOfTable.GetDetailTable(Models.BillType.SELFMADE_QCBILL_VCHTYPE);//回写状态子表单(质检单)
                detailTableQc = Models.BillTypeOfTable.GetDetailTable2(Models.BillType.SELFMADE_TASKBILL_VCHTYPE);
                detailTableExistsQc = Models.BillTypeOfTable.GetDetailTable2(Models.BillType.SELFMADE_RECEIVEBILL_VCHTYPE);
                indexTableDo = Models.BillTypeOfTable.GetIndexTable(Models.BillType.SELFMADE_TASKBILL_VCHTYPE);
                frombilltypedo = "Task";
            }
            else if (BillType.SUBCONTRACT_QCBILL_VCHTYPE == billType)//委外质检单反写配料单
            {
                indexTable = Models.BillTypeOfTable.GetIndexTable(Models.BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE);//回写状态表单
                detailTable = Models.BillTypeOfTable.GetDetailTable(Models.BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE);//回写状态子表单
                detailTableDo = Models.BillTypeOfTable.GetDetailTable(Models.BillType.SUBCONTRACT_QCBILL_VCHTYPE);//回写状态子表单(质检单)
                detailTableQc = Models.BillTypeOfTable.GetDetailTable2(Models.BillType.SUBCONTRACT_TASKBILL_VCHTYPE);
                detailTableExistsQc = Models.BillTypeOfTable.GetDetailTable2(Models.BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE);
                indexTableDo = Models.BillTypeOfTable.GetIndexTable(Models.BillType.SUBCONTRACT_TASKBILL_VCHTYPE);
                frombilltypedo = "Task";
            }

            /* 回写配料单各检验明细表检验状态 */
            field.Append("UPDATE A SET ");
            field.Append(" A.IsQCDone = ");
            // Only the flag is recomputed from the current PQReachQty and Qty, for example 80
            // against 100 gives 0. Rows under send bills whose header is not audited are skipped
            // by IfAudit = 1.
            field.Append("CASE WHEN  A.PQReachQty < A.Qty THEN 0 ELSE 1 END ");
            field.Append($"FROM dbo.{detailTable} A JOIN {detailTableDo} C ON A.BillNumberID=C.FromBillNumberID ");
            field.Append("AND A.BillType=C.FromBillType AND A.ID = C.FromBillID ");
            field.Append($"INNER JOIN dbo.{indexTable} D ON D.BillNumberID=A.BillNumberID AND D.BillType=A.BillType ");
            field.Append("WHERE C.BillNumberId = @BillNumberId AND C.BillType = @BillType AND D.IfAudit = 1; ");
            /* 回写配料单状态 */
            field.Append("update A set A.IsQCDone=b.IsQCDone ");
            field.Append($"from dbo.{indexTable} A ");
            // A send-bill header is QC-done only when every one of its rows is; NULL counts as 0,
            // so 4 rows with one NULL give 3, not 4, and the header gets 0.
            field.Append($"inner join (select pq.BillNumberID,pq.BillType,case when count(*) = sum(ISNULL(pq.IsQCDone,0)) then 1 else 0 end IsQCDone from dbo.{detailTable} pq ");
            field.Append($"inner join (select FromBillnumberId,FromBillType from dbo.{detailTableDo} where BillnumberId=@billnumberid and Billtype=@billtype Group by FromBillnumberId,FromBillType) b on pq.BillNumberID = b.FromBillnumberId and pq.BillType = b.FromBillType group by pq.BillNumberID,pq.BillType) ");
            field.Append("b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");

            /* 回写是否的配料单列表存在状态 */

            field.Append($"update A set A.IsBillRefer= ");
            // A send-bill row stays referenced if any other QC bill of the same type points at
            // that exact row.
            field.Append($"ISNULL((select top 1 1 from dbo.{detailTableDo} B where A.BillnumberId = B.FromBillnumberId AND A.ID = B.FromBillID  and A.BillType=B.FromBillType ");
            field.Append($"and B.BillnumberId<>@billnumberid  and B.BillType=@billtype),0) ");
            field.Append($"from dbo.{detailTable} A ");
            // The join matches on bill number and type only, so every row of each affected send
            // bill is recomputed, not just the rows this QC bill used.
            field.Append($"inner join (select FromBillnumberId,FromBillType from dbo.{detailTableDo}" +
                $" where BillnumberId=@billnumberid and Billtype=@billtype Group By FromBillnumberId,FromBillType) pq");
            field.Append($" on A.BillnumberId = pq.FromBillnumberId and A.BillType=pq.FromBillType;");


            // Header-level reference: it stays 1 while another QC bill of this type has any line
            // sourced from that send bill.
            field.Append($"update A set A.IsBillRefer=ISNULL((select top 1 1 from dbo.{detailTableDo} B where A.BillnumberId = B.FromBillnumberId and A.BillType=B.FromBillType and B.BillnumberId<>@billnumberid and B.BillType=@billtype),0) ");
            field.Append($"from dbo.{indexTable} A ");
            field.Append($"inner join (select FromBillnumberId,FromBillType from dbo.{detailTableDo} where BillnumberId=@billnumberid and Billtype=@billtype Group By FromBillnumberId,FromBillType) ");
            field.Append("qc on A.BillnumberId = qc.FromBillnumberId and A.BillType=qc.FromBillType; ");
            /* 回写订单各主表质检状态 */
            field.Append($"update A set A.IsQCBillRefer=ISNULL((select top 1 1 from dbo.{detailTableDo} B where A.BillnumberId = B.{frombilltypedo}BillnumberId and A.BillType=B.{frombilltypedo}BillType and B.BillnumberId<>@billnumberid and B.BillType=@billtype),0) ");
            field.Append($"from dbo.{indexTableDo} A ");
            field.Append($"inner join (select {frombilltypedo}BillnumberId,{frombilltypedo}BillType from dbo.{detailTableDo} where BillnumberId=@billnumberid and Billtype=@billtype Group By {frombilltypedo}BillnumberId,{frombilltypedo}BillType) ");
            field.Append($"qc on A.BillnumberId = qc.{frombilltypedo}BillnumberId and A.BillType=qc.{frombilltypedo}BillType; ");

            /* 回写订单各明细表检验状态 */
            field.Append($"update A set A.IsQCDone = b.IsQCDone ");
            field.Append($"from dbo.{indexTableDo} A ");
            // For purchase, each order line's done flag is read from its Bill_OrderWriteBack row
            // through a left join, and a line without one counts as not done through ISNULL. Other
            // types read the flag from the task detail row itself.
            field.Append($"inner join (select ob.BillNumberID,ob.BillType,case when count(*) = sum(ISNULL({(BillType.BUY_QCBILL_VCHTYPE == billType ? "a" : "ob")}.IsQCDone,0)) then 1 else 0 end IsQCDone from dbo.{detailTableQc} ob ");
            //回写超领部分不通过的情况：收货单部分不合格，订单全部合格
            if (BillType.BUY_QCBILL_VCHTYPE == billType)
            {
                //回写超收数量
                field.Append("left join Bill_OrderWriteBack a on ob.billnumberid=a.billnumberid and ob.billtype=a.billtype and a.BillId=ob.id ");
            }
            field.Append($"inner join (select {frombilltypedo}BillnumberId,{frombilltypedo}BillType from {detailTableDo} ");
            field.Append($"where BillnumberId=@billnumberid and Billtype=@billtype Group By {frombilltypedo}BillnumberId,{frombilltypedo}BillType) b ");
            // Only order or task lines with PQType 1 or 2 take part, so a header with none of them
            // receives no update.
            field.Append($"on ob.BillNumberID = b.{frombilltypedo}BillnumberId and ob.BillType = b.{frombilltypedo}BillType where ob.PQType in (1,2)");
            field.Append(" group by ob.BillNumberID,ob.BillType) b on A.BillNumberID = b.BillNumberID and A.BillType = b.BillType; ");

            /* 更新明细存在质检状态表头的质检状态 */
            field.Append($"update A set A.IsExistsQCItems=0 from dbo.{detailTableExistsQc} A where a.FromBillNumberID=@billnumberid and a.FromBillType=@billtype and a.IsExistsQCItems=2; ");

            // Returned unexecuted. Its last statement resets IsExistsQCItems from 2 to 0 on
            // downstream rows whose FromBillNumberID and FromBillType point at this QC bill.
            return field;
        }
        #endregion

        #region 回写订单QC数量及状态
        /// <summary>
        /// 回写订单QC数量及状态
        /// </summary>
        /// <param name="isDeduction">是否扣减(正常取消、冲红)</param>
        /// <returns>StringBuilder</returns>
        public StringBuilder GetBuyQCBILLWriteOrderQCQtyStr(bool isDeduction = false)
        {
            // isDeduction true becomes '-'. GetQCBILLWriteOrderQCQtyStr splices this sign string
            // into the SQL it builds.
            var calcSign = "+";
            if (isDeduction)
                calcSign = "-";
            var field = new StringBuilder();
            field.Append(this.GetQCBILLWriteOrderQCQtyStr(Models.BillType.BUY_QCBILL_VCHTYPE, calcSign));
            return field;
        }
        #endregion
    }
}
