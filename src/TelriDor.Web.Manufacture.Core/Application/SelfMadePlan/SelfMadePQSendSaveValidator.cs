/*
 * Checks a save request for a quality-inspection send bill and throws a BillHandleResultException
 * on the first rule it breaks, so a normal return means the save may proceed. Execute rejects a
 * null request and then runs CheckStatus. CheckStatus first checks the stored bill header when
 * editing. It then checks the referenced production-task rows and the referenced dispatch rows:
 * their audit state, whether they exist and, for dispatch rows, the quantities. It ends, when
 * editing, with checks against the stored detail lines.
 */
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadePQSend;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Manufacture;
using System;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadePlan
{
    /// <summary>
    /// Holds one database context and one request DTO. A new instance is made per request and
    /// Execute is called once.
    /// </summary>
    public class SelfMadePQSendSaveValidator
    {
        IDbContext db;
        SelfMadePQSendBill_SaveDto args;

        /// <summary>
        /// Stores both values without checking them; a null input is rejected in Execute.
        /// </summary>
        public SelfMadePQSendSaveValidator(IDbContext db, SelfMadePQSendBill_SaveDto input)
        {
            this.db = db;
            this.args = input;
        }
        public void Execute()
        {
            if (args == null)
            {
                BillHandleResultException.ThrowStateError("检查单据状态时，参数异常！");
            }
            //编辑保存单据时
            CheckStatus();
        }
        /// <summary>
        /// 检查单据状态
        /// </summary>
        void CheckStatus()
        {     
            //新增，不检查
            if (args.BillNumberID > 0)
            {
                //新增时，1。单据已审核，则不能保存
                //编辑时，应取原始单据的状态
                var vw = db.Queryable<Bill_SelfMadePQSendBillEntity>().Where(a => a.BillNumberId == args.BillNumberID && a.BillType == args.BillType.ToInt()).First();
                // Editing only: the stored header, matched by bill number and bill type, must
                // exist.
                if (vw == null)
                {
                    BillHandleResultException.ThrowError($"检查单据状态时，该单据不存在！");
                }
                // Audit state is read from the stored bill, not the request, so an already audited
                // bill cannot be overwritten.
                if (vw.IfAudit == (int)IfAuditStatus.AuditedPass)
                {
                    BillHandleResultException.ThrowError($"该单据已审核，请重新调入单据处理！");
                }
            }
            var details = args.Details;
            // This is a deferred query, re-evaluated at each Contains and Except below.
            var ids = details.Select(a => (long)a.TaskBillID);

            // Keeps only task-type rows that are not stopped and whose bill number and id both
            // appear in the details. It joins the order index to get the bill code and audit
            // status. Rows dropped by this filter are reported later as missing.
            var bills = db.Queryable<Bill_SelfMadeTaskBill_Product>()
                .InnerJoin<Bill_SelfMadeOrderIndex>((a, b) => a.BillNumberID == b.BillNumberID && a.BillType == b.BillType)
                .Where((a, b) => details.Select(detail => detail.TaskBillNumberID).Contains(a.BillNumberID) && ids.Contains(a.ID) && a.BillType == (int)BillType.SELFMADE_TASKBILL_VCHTYPE && a.IsStop == 0)
                .Select((a, b) => new
                {
                    a.ID,
                    b.BillCode,
                    b.IfAudit,
                    a.PQType
                }).ToList();
            //1.检查工序单未审核
            if (bills.Any(a => a.IfAudit != (int)IfAuditStatus.AuditedPass && a.IfAudit != 4))
            {
                // Reports the first unaudited row; any audit value other than AuditedPass or 4
                // counts. The row index is shown 1-based, so __RowIndex 0 appears as row 1.
                var val = bills.FirstOrDefault(a => a.IfAudit != (int)IfAuditStatus.AuditedPass && a.IfAudit != 4);
                var detail = details.FirstOrDefault(a => val.ID == a.TaskBillID);
                BillHandleResultException.ThrowStateError(
                        $"单据第【{detail.__RowIndex + 1}】行商品【{detail.FullName}】的引用的任务单【{val.BillCode}】未审核！"
                        );
            }
            //2.检查工序单送检
            if (bills.Any(a => a.PQType != (int)EnumSelfPQType.Must && a.PQType != (int)EnumSelfPQType.HaftCheck))
            {
                // A task row passes only if its PQType is Must or HaftCheck.
                var excptId = bills.FirstOrDefault(a => a.PQType != (int)EnumSelfPQType.Must && a.PQType != (int)EnumSelfPQType.HaftCheck).ID;
                var detail = details.FirstOrDefault(a => a.TaskBillID == excptId);
                BillHandleResultException.ThrowStateError(
                        $"单据第【{detail.__RowIndex + 1}】行商品对应的生产任务明细无需送检！请重新调单处理！"
                        );
            }
            //3.明细行的任务单id在生产任务单中是否存在
            var billids = bills.Select(a => a.ID);
            // Detail task ids with no matching row, for example ids {5,7} against rows {5}, report
            // id 7. This check runs only after the found rows pass the two checks above.
            if (ids.Except(billids).Count() > 0)
            {
                var excptId = ids.Except(billids).FirstOrDefault();
                var detail = details.FirstOrDefault(a => a.TaskBillID == excptId);
                //3.明细行 的任务单不存在或是停用状态
                BillHandleResultException.ThrowStateError(
                        $"单据第【{detail.__RowIndex + 1}】行商品对应的生产任务单明细不存在或是停用状态，请重新引入单据再保存！"
                        );
            }
            //准备再引用
            var disDetails = details.Where(a => a.FromBillType == BillType.SELFMADE_DISPATCHBILL_VCHTYPE.ToInt());
            // From here on, ids holds the FromBillID values of dispatch-sourced lines, so the
            // Except further down compares dispatch ids rather than task ids.
            ids = disDetails.Select(b => (long)b.FromBillID);
            // Loads dispatch rows that are not stopped and whose bill number and id appear in the
            // dispatch-sourced lines, joined to their index for the code and audit status.
            var dispatches = db.Queryable<Bill_SelfMadeDispatchBill>()
                .InnerJoin<Bill_SelfMadeDispatchIndex>((a, b) => a.BillNumberId == b.BillNumberId && a.BillType == b.BillType)
                .Where(a => disDetails.Select(b => b.FromBillNumberID).Contains(a.BillNumberId) && ids.Contains(a.ID) && a.BillType == (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE && a.IsStop == false)
                .Select((a, b) => new
                {
                    a.ID,
                    a.BillType,
                    a.ProcedureType,
                    a.HandOverQty,
                    a.PQReachQty,
                    b.BillCode,
                    b.IfAudit,
                }).ToList();

            if (dispatches.Any(a => a.IfAudit != (int)IfAuditStatus.AuditedPass && a.IfAudit != 4))
            {
                var val = dispatches.FirstOrDefault(a => a.IfAudit != (int)IfAuditStatus.AuditedPass && a.IfAudit != 4);

                // Matches the line by both FromBillID and FromBillType.
                var detail = details.FirstOrDefault(a => val.ID == a.FromBillID && val.BillType == a.FromBillType);

                BillHandleResultException.ThrowStateError(
                    $"单据第【{detail.__RowIndex + 1}】行商品【{detail.FullName}】的引用的任务单【{val.BillCode}】未审核！"
                    );
            }
            //3.明细行的派工单id在派工单中是否存在
            billids = dispatches.Select(a => a.ID);
            // Dispatch ids from the lines that were filtered out or do not exist trigger this
            // error.
            if (ids.Except(billids).Count() > 0)
            {
                var excptId = ids.Except(billids).FirstOrDefault();
                var detail = details.FirstOrDefault(a => a.FromBillID == excptId);
                //3.明细行 的派工单不存在或是停用状态
                BillHandleResultException.ThrowStateError(
                        $"单据第【{detail.__RowIndex + 1}】行商品对应的派工单单明细不存在或是停用状态，请重新引入单据再保存！"
                        );
            }

            // Groups the dispatch-sourced lines by FromBillID and pairs each group with its
            // dispatch row. For ProductionOrder rows, all lines in the group together must fit in
            // HandOverQty minus PQReachQty. For example, 100 - 60 = 40 is less than lines of 30 +
            // 15 = 45, so the group fails. Other procedure types skip this check.
            var excptDetail = dispatches.
                Join(details.Where(a => a.FromBillType == BillType.SELFMADE_DISPATCHBILL_VCHTYPE.ToInt()).GroupBy(a => a.FromBillID),
                    d => d.ID, g => g.Key, (d, g) => new { d, g }).
                Where(a =>
                {
                    if (a.d.ProcedureType == (int)EnumSelfMadeProductType.ProductionOrder)
                    {
                        return (a.d.HandOverQty - a.d.PQReachQty) < a.g.Sum(b => b.Qty);
                    }
                    return false;
                }).Select(a => a.g.FirstOrDefault()).FirstOrDefault();

            // Reports the first line of the first failing group.
            if (excptDetail != null)
            {
                BillHandleResultException.ThrowError(
                    $"单据第【{excptDetail.__RowIndex + 1}】行商品【{excptDetail.FullName}】的送检基本数量不能大于派工单对应的工序交接单最后一次移交数量！"
                    );
            }
            //4.编辑保存时
            if (args.BillNumberID > 0)
            {
                //4.编辑保存时，送检量不能小于质检量，否则重新调入单据再保存
                var pqSendBills = db.Queryable<Bill_SelfMadePQSendBillDetailEntity>().
                    Where(a => a.BillNumberId == args.BillNumberID && a.BillType == args.BillType.ToInt()).ToList();
                //原来存在，现在不存在的行
                var hasReferIds = pqSendBills.Where(a => a.IsBillRefer == true).Select(a => a.ID).ToList();
                // Lines with an ID above zero are existing lines; new lines are left out of this
                // set.
                var pqDetailIds = args.Details.Where(a => a.ID > 0).Select(a => a.ID);
                // Any stored line flagged IsBillRefer that is absent from the request blocks the
                // save, so referenced lines cannot be deleted.
                if (hasReferIds.Any() && hasReferIds.Any(a => !pqDetailIds.Contains(a)))
                {
                    BillHandleResultException.ThrowStateError(
                       $"单据明细已被引用，不能删除明细！"
                       );
                }
                //4.编辑保存，送检量不能小于已质检量，否则重新调入单据再保存
                if (args.Details.Any(a => pqSendBills.Any(b => b.ID == a.ID && b.Qty != a.Qty && a.Qty < b.PQReachQty)))
                {
                    // Only lines whose Qty changed are checked. For example, stored Qty 50 with
                    // PQReachQty 30 fails at a new Qty of 20 and passes at 40.
                    var detail = args.Details.FirstOrDefault(a => pqSendBills.Any(b => b.ID == a.ID && b.Qty != a.Qty && a.Qty < b.PQReachQty));
                    BillHandleResultException.ThrowStateError(
                          $"第{detail.__RowIndex + 1}行，{detail.UserCode}【{detail.FullName}】送检基本数量不能小于已质检基本数量！"
                          );
                }
            }
        }
    }
}
