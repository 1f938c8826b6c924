/*
 * Checks a self-made QC bill save request against the database and stops at the first failed rule
 * by throwing BillHandleResultException. Execute checks that a request was given, then CheckStatus
 * runs its checks in order. A stored bill must not be audited yet. Each detail row must point to
 * an audited send row with enough uninspected quantity. Fail quantities are compared with
 * handling-plan totals, and this check can be confirmed and skipped. Rows already referenced
 * elsewhere may be neither removed nor changed. One instance holds one context and one request.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using System;
using System.Linq;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQC;
using JalviTec.ORM;
using TelriDor.Web.Core.Billings;
using Bill_SelfMadeQCFailBillEntity = TelriDor.Repository.Entitys.SelfMade.Bill_SelfMadeQCFailBillEntity;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQC
{
    public class SelfMadeQCSaveValidator
    {
        private IDbContext db;
        private SelfMadeQCBill_SaveDto args;
        public SelfMadeQCSaveValidator(IDbContext db, SelfMadeQCBill_SaveDto input)
        {
            this.db = db;
            this.args = input;
        }

        public void Execute()
        {
            // A missing request raises a state error here, before CheckStatus reads any field of
            // args.
            if (args == null)
            {
                BillHandleResultException.ThrowStateError("检查单据状态时，参数异常！");
            }
            CheckStatus();
        }

        private void CheckStatus()
        {
            //2.单据是否已经审核
            if (args.BillNumberID > 0)
            {
                // This lookup only runs for a bill number above zero, so a bill that was never
                // saved skips it, and the match also needs the bill type to agree.
                var dbBill = db.Queryable<Bill_SelfMadeQCBillEntity>().Where(a => a.BillNumberId == args.BillNumberID && a.BillType == args.BillType.ToInt()).First();
                if (dbBill == null)
                {
                    BillHandleResultException.ThrowError($"检查单据状态时，该单据不存在！");
                }
                if (dbBill.IfAudit == 1)
                {
                    BillHandleResultException.ThrowError($"该单据已审核，请重新调入单据处理！");
                }

            }
            //3.检查送检单已经审核，送检数量不超过送检基本数量减去已质检的数量
            //数据库中质检数量+单据中本次质检的商品的未质检数量总和≤送检基本数量
            string sql = "select pq.Id,i.ifaudit,pq.Qty-pq.PQReachQty noqcqty from Bill_SelfMadePQSendBill pq inner join Bill_SelfMadePQIndex i on pq.billnumberid=i.billnumberid and pq.billtype=i.billtype where pq.billnumberid in (select a from dbo.f_split(@billnumberids,',')) and pq.Id in (select a from dbo.f_split(@ids,',')) and pq.billtype=727;";
            // The same FromBillID sequence feeds both the SQL parameter and the Except below.
            var cids = args.Details.Select(a => a.FromBillID);
            // Both ID lists are sent as comma-joined strings and split inside the query, which
            // returns each matching send row's audit flag and its Qty minus PQReachQty as noqcqty.
            var bills = db.Query(sql, new { billnumberids = string.Join(",", args.Details.Select(a => a.FromBillNumberID)), ids = string.Join(",", cids) }, this.db.Transaction);

            var billIds = bills?.Select(a => (long)a.Id);
            // Except also drops duplicates; for example, details pointing at 5 and 9 when only 5
            // is returned leave 9, and the error names the first detail with that ID.
            var exceptIds = cids.Except(billIds);
            if (exceptIds.Count() > 0)
            {
                var excptId = exceptIds.FirstOrDefault();
                var o = args.Details.FirstOrDefault(a => a.FromBillID == excptId);
                BillHandleResultException.ThrowError($"单据第【{o.__RowIndex + 1}】行商品没有对应的送检单不能保存！");
            }

            if (bills.Any(a => (int)a.ifaudit == 0))
            {
                var o = args.Details.FirstOrDefault(a => a.FromBillID == (long)bills.FirstOrDefault(b => (int)b.ifaudit == 0).Id);
                BillHandleResultException.ThrowError($"单据第【{o.__RowIndex + 1}】行商品对应的送检单没有审核！");
            }
            // Only when saving with audit are all details sharing a send row summed; for example,
            // noqcqty 10 against two rows of 6 gives 12, which fails.
            if (args.IfAudit == 1 && bills.Any(a => ((decimal)a.noqcqty) < args.Details.Where(b => b.FromBillID == (long)a.Id).Sum(b => b.PQReachQty)))
            {
                var o = bills.FirstOrDefault(a => ((decimal)a.noqcqty) < args.Details.Where(b => b.FromBillID == (long)a.Id).Sum(b => b.PQReachQty));
                var valData = args.Details.FirstOrDefault(a => a.FromBillID == (long)o.Id);
                BillHandleResultException.ThrowError($"单据第【{valData.__RowIndex + 1}】行商品的送检数量超过对应的送检单未送检数量！");
            }

            // This only runs while CheckIndex is below 1, and each FailQty is compared with the
            // summed Qty of handling-plan rows sharing its RelativeRowID, so 4 against plans of 3
            // asks for confirmation.
            if (args.CheckIndex < 1 && args.Details.Any(a =>
            a.FailQty != args.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID).Sum(b => b.Qty)))
            {
                var names = args.Details.Where(a =>
            a.FailQty != args.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID).Sum(b => b.Qty))
                    .Select(a => a.FullName);
                BillHandleResultException.ThrowConfirmWithSkip(true,
                    $"商品[{string.Join(",", names.Take(3))}{(names.Count() > 3 ? "......" : "")}]不合格数量同处理数量不一致，是否继续保存？",
                    MsgType.WithBillConfirm, 1);
            }
            //4.检查送检单是否已经变更
            var pqSendBills = db.Queryable<Bill_SelfMadeQCBillDetailEntity>()
                .Where(a => a.BillNumberId == args.BillNumberID && a.BillType == args.BillType.ToInt()).ToList();
            // A stored row flagged as referenced must still appear among the request's existing
            // IDs; new rows have ID 0 and are left out.
            var dbIds = pqSendBills.Where(a => a.IsBillRefer).Select(a => a.ID).ToList();
            var qcDetailIds = args.Details.Where(a => a.ID > 0).Select(a => a.ID);
            if (dbIds.Any() && dbIds.Any(a => !qcDetailIds.Contains(a)))
            {
                BillHandleResultException.ThrowError($"单据明细已被引用，不能删除明细！");
            }
            // For existing rows whose Qty changed, the new Qty must stay at or above the stored
            // ReachTotalQty; for example, with 8 already reached, 7 fails and 9 passes.
            if (args.Details.Any(b => pqSendBills.Any(a => a.ID == b.ID && a.Qty != b.Qty && b.Qty < a.ReachTotalQty)))
            {
                var o = args.Details.FirstOrDefault(b => pqSendBills.Any(a => a.ID == b.ID && a.Qty != b.Qty && b.Qty < a.ReachTotalQty));
                BillHandleResultException.ThrowError($"第{o.__RowIndex + 1}行，{o.UserCode}【{o.FullName}】送检基本数量不能小于已质检基本数量！");
            }

            //5.检查不合格处理方案子表是否已经变更
            var qcFailBills = db.Queryable<Bill_SelfMadeQCFailBillEntity>()
            .Where(a => a.BillNumberId == args.BillNumberID && a.BillType == args.BillType.ToInt()).ToList();
            // The same deletion rule is applied to the handling-plan rows.
            var dbFailIds = qcFailBills.Where(a => a.IsBillRefer).Select(a => a.ID).ToList();
            var failDetailIds = args.QCFailDetails.Where(a => a.ID > 0).Select(a => a.ID);
            if (dbFailIds.Any() && dbFailIds.Any(a => !failDetailIds.Contains(a)))
            {
                BillHandleResultException.ThrowError($"单据不合格处理方案存在明细已被引用，不能删除明细！");
            }
            // A plan row whose IsBillRefer differs from the stored value counts as changed since
            // loading, and the bill must be reloaded.
            if (args.QCFailDetails.Any(a => qcFailBills.Any(b => a.ID == b.ID && a.IsBillRefer != b.IsBillRefer)))
            {
                BillHandleResultException.ThrowError($"单据不合格处理方案第{args.QCFailDetails.Where(a => qcFailBills.Any(b => a.ID == b.ID && a.IsBillRefer != b.IsBillRefer)).FirstOrDefault().__RowIndex + 1}行状态发生变更，请重新调入单据处理！");
            }
        }
    }
}
