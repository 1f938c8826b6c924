/*
 * Checks a subcontract PQ send bill's save input against stored data and rejects it through
 * BillHandleResultException. Execute guards against null input and then runs CheckStatus.
 * CheckStatus checks that an existing bill is not already audited, checks that every row's
 * referenced task-bill row is valid, and for existing bills protects rows that are already
 * referenced or inspected.
 */
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos.Save;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System;
using TelriDor.Repository.Entitys;
using System.Linq.Expressions;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend
{
    public class SubcontractPQSendSaveValidator
    {
        private IDbContext db;
        /// <summary>
        /// Save DTO whose header and Details are checked; it is set once in the constructor.
        /// </summary>
        private SubcontractPQSendBill_SaveDto args;

        public SubcontractPQSendSaveValidator(IDbContext db, SubcontractPQSendBill_SaveDto input)
        {
            this.db = db;
            this.args = input;
        }

        public void Execute()
        {
            // A null argument is reported as a state error before CheckStatus can dereference it.
            if (args == null)
            {
                BillHandleResultException.ThrowStateError("检查单据状态时，参数异常！");
            }
            this.CheckStatus();
        }

        private void CheckStatus()
        {
            //编辑单据就检查单据本身状态是否已审核
            if (this.args.BillNumberID > 0)
            {
                // Loads the stored header with the same number and type to check its audit state.
                var indexEntity = this.db.Queryable<Bill_SubcontractPQIndexEntity>().Where(a => a.BillNumberId == this.args.BillNumberID && a.BillType == this.args.BillType.ToInt()).First();
                if (indexEntity == null)
                {
                    BillHandleResultException.ThrowError(String.Format("检查单据状态时，该单据不存在！"));
                }
                // An IfAudit value of 1 blocks the edit, so the caller must reload the bill.
                if (indexEntity.IfAudit == 1)
                {
                    BillHandleResultException.ThrowError(String.Format("该单据已审核，请重新调入单据处理！"));
                }
            }

            //检查任务单的状态、是否停用，如果单据首次引用任务单保存成功，然后修改任务单为反审核或停用状态，再换行引用该任务单保存判断依据有误
            List<SubcontractPQSendBillDetail_SaveDto> details = this.args.Details;
            // Deferred sequence over details, so it is enumerated again on each later use.
            var ids = details.Select(a => (long)a.TaskBillID);
            // Keeps only task-bill rows that are named by the incoming rows, of the subcontract
            // task-bill type and not stopped (IsStop == 0), and joins each to its header to read
            // BillCode and IfAudit.
            var taskinfo = db.Queryable<Bill_SubcontractTaskBill_Product>().InnerJoin<Bill_SubcontractOrderIndexEntity>((a, b) => a.BillNumberID == b.BillNumberID && a.BillType == b.BillType)
                .Where((a,b)=> details.Select(detail => detail.TaskBillNumberID).Contains(a.BillNumberID) && ids.Contains(a.ID)
                            && a.BillType == (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE && a.IsStop==0)
                .Select((a,b)=>new { a.ID,b.BillCode,b.IfAudit,a.PQType}).ToList();
            // A header whose IfAudit is neither 1 nor 4 blocks the save; only the first such row
            // is reported.
            if (taskinfo.Any(a => a.IfAudit != 1 && a.IfAudit != 4))
            {
                var val = taskinfo.FirstOrDefault(a => a.IfAudit != 1 && a.IfAudit != 4);
                var exceptRp = details.FirstOrDefault(a => val.ID == a.TaskBillID);
                BillHandleResultException.ThrowStateError($"单据第【{exceptRp.__RowIndex + 1}】行商品【{exceptRp.FullName}】的引用的任务单【{val.BillCode}】未审核！");
            }
            // The matched task row's PQType must be 1 or 2.
            if (taskinfo.Any(a => a.PQType != 1 && a.PQType != 2))
            {
                var excptId = taskinfo.FirstOrDefault(a => a.PQType != 1 && a.PQType != 2).ID;
                var exceptRp = details.FirstOrDefault(a => a.FromBillID == excptId);
                BillHandleResultException.ThrowStateError($"单据第【{exceptRp.__RowIndex + 1}】行商品对应的委外任务明细无需送检！请重新调单处理！");
            }
            var taksDetailids = taskinfo.Select(a => a.ID);
            // IDs that were requested but not returned are missing, stopped or of another type.
            // For example, ids {5, 7} with taskinfo IDs {5} reports row 7.
            if (ids.Except(taksDetailids).Count() > 0)
            {
                var excptId = ids.Except(taksDetailids).FirstOrDefault();
                var exceptRp = details.FirstOrDefault(a => a.TaskBillID == excptId);
                BillHandleResultException.ThrowStateError($"单据第【{exceptRp.__RowIndex + 1}】行商品对应的任务单明细不存在或是停用状态，请重新引入单据再保存！");
            }


            //检查已引用关系的保存后基本数量不能小于已质检基本
            if (this.args.BillNumberID > 0)
            {
                var pqSendBills = this.db.Queryable<Bill_SubcontractPQSendBillEntity>().Where(a => a.BillNumberId == this.args.BillNumberID && a.BillType == this.args.BillType.ToInt()).ToList();
                // These saved rows are referenced and so may not be dropped.
                var referIds = pqSendBills.Where(a => a.IsBillRefer).Select(a => a.ID).ToList();
                // Incoming rows with ID > 0 are taken as rows that already exist.
                var pqDetailIds = this.args.Details.Where(a => a.ID > 0).Select(a => a.ID);
                if (referIds.Any() && referIds.Any(a => !pqDetailIds.Contains(a)))
                {
                    BillHandleResultException.ThrowStateError(String.Format("单据明细已被引用，不能删除明细！"));
                }
                // A changed quantity may not fall below PQReachQty. For example, a saved Qty of 10
                // with PQReachQty 6 rejects a new Qty of 5 but accepts 6.
                if (this.args.Details.Any(a => pqSendBills.Any(b => b.ID == a.ID && b.Qty != a.Qty && a.Qty < b.PQReachQty)))
                {
                    var exceptRp = args.Details.FirstOrDefault(b => pqSendBills.Any(a => a.ID == b.ID && a.Qty != b.Qty && b.Qty < a.PQReachQty));
                    BillHandleResultException.ThrowStateError($"第{exceptRp.__RowIndex + 1}行，{exceptRp.UserCode}【{exceptRp.FullName}】送检基本数量不能小于已质检基本数量！");
                }
            }
        }
    }

}
