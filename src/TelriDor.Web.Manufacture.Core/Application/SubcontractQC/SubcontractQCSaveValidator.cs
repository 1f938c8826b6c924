/*
 * Validates a subcontract QC bill before it is saved. Each check throws a
 * BillHandleResultException, so the first failing check stops the save. The checks run in this
 * order: the stored bill's status, then the source inspection-send bills the detail rows point to,
 * then whether detail failure quantities match the failure-handling rows. Last, stored detail rows
 * and failure-handling rows that are already referenced must not be removed or changed in
 * conflicting ways.
 */
using System;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos.Save;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC
{
    public class SubcontractQCSaveValidator
    {
        IDbContext db;

        SubcontractQCBill_SaveDto args;
        /// <summary>
        /// Both the context and the DTO are kept for the single Execute call; the context's
        /// Transaction is reused by the raw SQL query.
        /// </summary>
        public SubcontractQCSaveValidator(IDbContext db,SubcontractQCBill_SaveDto input)
        {
            this.db = db;
            this.args = input;
        }

        public void Execute()
        {
            // Everything in CheckStatus dereferences args, so a missing payload is rejected here
            // first.
            if (args == null)
            {
                BillHandleResultException.ThrowStateError($"检查单据状态时，参数异常！");
            }
            CheckStatus();

           

        }

        private void CheckStatus()
        {

            // Only a bill that has already been saved has a positive BillNumberID; a new bill
            // skips the stored-status check.
            if (args.BillNumberID > 0)

            {

                var entity = db.Queryable<Bill_SubcontractPQIndexEntity>()

                .Where(a => a.BillNumberId == args.BillNumberID && a.BillType == args.BillType.ToInt()).First();



                if (entity == null)

                {

                    BillHandleResultException.ThrowError($"检查单据状态时，该单据不存在！");

                }

                if (entity.IfAudit == 1)

                {

                    BillHandleResultException.ThrowError($"该单据已审核，请重新调入单据处理！");

                }
            }

            // Returns one row per matching send bill of type 827 that belongs to one of the rows'
            // source bill numbers, together with its index audit flag. noqcqty is the quantity
            // still open for inspection, e.g. Qty 100 with PQReachQty 60 gives 40.
            var sql = "select pq.Id,i.ifaudit" +
                ",pq.Qty-pq.PQReachQty noqcqty from Bill_SubcontractPQSendBill pq inner join Bill_SubcontractPQIndex i on pq.billnumberid=i.billnumberid and pq.billtype=i.billtype where pq.billnumberid in (select a from dbo.f_split(@billnumberids,',')) and pq.Id in (select a from dbo.f_split(@ids,',')) and pq.billtype=827;";
            var billNos = this.args.Details.Select(a => a.FromBillID);
            var bills = this.db.Query(sql,
                new
                {
                    billnumberids = string.Join(",", this.args.Details.Select(a => a.FromBillNumberID)),
                    ids = string.Join(",", billNos)
                },
                this.db.Transaction, true);
            var foundIds = bills?.Select(a => (long)a.Id);
            // Every detail row's FromBillID must be among the returned ids; the error reports the
            // first unmatched row, shown 1-based as __RowIndex + 1.
            if (billNos.Except(foundIds).Count() > 0)
            {
                var excptId = billNos.Except(foundIds).FirstOrDefault();
                var data = this.args.Details.FirstOrDefault(a => a.FromBillID == excptId);
                BillHandleResultException.ThrowError($"单据第【{data.__RowIndex + 1}】行商品没有对应的送检单不能保存！");
            }

            // Linked send bills must themselves be audited before a QC bill may reference them.
            if (bills.Any(a => a.ifaudit == 0))

            {

                var data = this.args.Details.FirstOrDefault(a => a.FromBillID == bills.FirstOrDefault(b => b.ifaudit == 0).Id);



                BillHandleResultException.ThrowError($"单据第【{data.__RowIndex+1}】行商品对应的送检单没有审核！");

            }


            if (this.args.IfAudit == 1)
            {

                // Checked only when the save also audits. Rows pointing to the same send bill are
                // summed: with noqcqty 40, rows of 30 and 20 total 50 and fail.
                if (bills.Any(a => a.noqcqty < this.args.Details.Where(b => b.FromBillID == a.Id).Sum(b => b.PQReachQty)))

                {

                    var valData = bills.FirstOrDefault(a => a.noqcqty < this.args.Details.Where(b => b.FromBillID == a.Id).Sum(b => b.PQReachQty));
                    var data = this.args.Details.FirstOrDefault(a => a.FromBillID == valData.Id);

                    BillHandleResultException.ThrowError($"单据第【{data.__RowIndex + 1}】行商品的送检数量超过对应的送检单未送检数量！");

                }

            }
            // A CheckIndex below 1 means the user has not yet confirmed. A row fails when its
            // FailQty differs from the summed Qty of failure rows with the same RelativeRowID. The
            // prompt lists at most three product names, followed by an ellipsis when there are
            // more.
            if (args.CheckIndex < 1 && this.args.Details.Any(a => a.FailQty != this.args.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID).Sum(b => b.Qty)))
            {
                var QualityFailNames = this.args.Details.Where(a => a.FailQty != this.args.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID).Sum(b => b.Qty))
                    .Select(a => a.FullName);
                BillHandleResultException.ThrowConfirmWithSkip(condition: true, message: $"商品[{string.Join(",", QualityFailNames.Take(3))}{(QualityFailNames.Count() > 3 ? "......" : "")}]不合格数量同处理数量不一致，是否继续保存？", type: MsgType.WithBillConfirm, skiporder: -999);


            }

            //以下判断质检单明细是否被引用
            var pqSendBills = db.Queryable<Bill_SubcontractQCBillEntity>().Where(a => a.BillNumberId == args.BillNumberID && a.BillType == args.BillType.ToInt()).ToList();

            //明细ID
            var upBillIds = pqSendBills.Where(a => a.IsBillRefer).Select(a => a.ID).ToList();
            var qcDetailIds = this.args.Details.Where(a => a.ID > 0).Select(a => a.ID);
            // Stored detail rows marked as referenced must still be present among the incoming row
            // IDs. Dropping one would amount to deleting a referenced row.
            if (upBillIds.Any() && upBillIds.Any(a => !qcDetailIds.Contains(a)))
            {
                BillHandleResultException.ThrowError($"单据明细已被引用，不能删除明细！");

            }
            // An edited quantity may not drop below the quantity already inspected
            // (ReachTotalQty); unchanged quantities pass even if lower.
            if (this.args.Details.Any(b => pqSendBills.Any(a => a.ID == b.ID && a.Qty != b.Qty && b.Qty < a.ReachTotalQty)))
            {
                var validDetail = this.args.Details.FirstOrDefault(b => pqSendBills.Any(a => a.ID == b.ID && a.Qty != b.Qty && b.Qty < a.ReachTotalQty));
                BillHandleResultException.ThrowError($"第{validDetail.__RowIndex + 1}行，{validDetail.UserCode}【{validDetail.FullName}】送检基本数量不能小于已质检基本数量！");
            }
            //以下判断质检单不合格处理方案是否被引用和引用状态是否变更
            var qcFailBills = db.Queryable<Bill_SubcontractQCFailBillEntity>().Where(a => a.BillNumberId == args.BillNumberID && a.BillType == args.BillType.ToInt()).ToList();

            //明细ID
            var upFailBillIds = qcFailBills.Where(a => a.IsBillRefer).Select(a => a.ID).ToList();
            var failDetailIds = this.args.QCFailDetails.Where(a => a.ID.HasValue && a.ID > 0).Select(a => a.ID);
            // Same deletion rule as for detail rows, applied to failure-handling rows with a
            // non-null positive ID.
            if (upFailBillIds.Any() && upFailBillIds.Any(a => !failDetailIds.Contains(a)))
            {
                BillHandleResultException.ThrowError($"单据不合格处理方案存在明细已被引用，不能删除明细！");

            }
            // An incoming IsBillRefer that differs from the stored one means the row was
            // referenced or released since loading, so the user must reload.
            if (this.args.QCFailDetails.Any(a => qcFailBills.Any(b => a.ID == b.ID && a.IsBillRefer!=b.IsBillRefer)))
            {
                var cc = this.args.QCFailDetails.FirstOrDefault(a => qcFailBills.Any(b => a.ID == b.ID && a.IsBillRefer != b.IsBillRefer));
                    
                BillHandleResultException.ThrowError($"单据不合格处理方案第{cc.__RowIndex +1}行状态发生变更，请重新调入单据处理！");

            }

        }
    }
}
