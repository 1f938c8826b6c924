/*
 * Creates accounting vouchers and runs batch status operations on the vouchers of a cached period.
 * AddVoucher fills the header, draws a voucher number, filters and normalizes the detail lines,
 * rejects unbalanced input, links the details and relations to the header id, and inserts all
 * three, inside a transaction when asked. After a successful insert it runs
 * FlowAtuoDistributionService on the new voucher id. Batching builds a date-range filter, adds
 * state conditions that depend on the operation, then hands each matching id to VoucherService.
 */
using Ac.IBusiness.Bill;
using Ac.Core.Cache;
using Ac.Business.Core.Bill.Voucher;
using Ac.Business.Core.Bill;
using Ac.IBusiness.BasicSet.BaseInfo;
using Ac.Model.Bill;
using Ac.Model.Cache;
using Ac.Model.Enum.Bill;
using Ac.Model.System.Manage;
using Models;
using SqlSugar;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Ac.Business.Bill.Voucher
{
    public class VoucherBillService : IVoucherBillService
    {
        public void VoucherTypeNoSet(Ac_Bill_Voucher_Index_Db index)
        {
            // The voucher word and number joined as the lists show them, e.g. type Collect and
            // number 15 give "收_15".
            string[] typeWords = { "", "记", "收", "付", "转" };
            // An out-of-range Type value gives an empty word, so value 7 with number 3 yields
            // "_3".
            int type = (int)index.Type;
            index.TypeNo = $"{(type >= 0 && type < typeWords.Length ? typeWords[type] : string.Empty)}_{index.VoucherNo}";
        }

        public ObjResult<bool> AddVoucher(VoucherAddDto voucher)
        {
            try
            {
                voucher.Index.AddFill();
                // The number depends on the header's BillDate and Sid.
                voucher.Index.VoucherNo = BillCodeService.GetNewVocherNo(new VocherNoCodeDto()
                {
                    BillDate = voucher.Index.BillDate,
                    Sid = voucher.Index.Sid,
                });

                var details = voucher.ListDetails;
                // Filtering yields a new list, so only the kept lines are inserted. A line needs
                // Aid above zero and a nonzero BorrowTotal or LoanTotal, and fewer than two kept
                // lines rejects the voucher before anything is written.
                details = details.Where(p => p.Aid > 0 && (p.BorrowTotal != 0 || p.LoanTotal != 0)).ToList();
                if (details.Count < 2)
                {
                    return new ObjResult<bool>(false) { message = "预生成凭证明细行数小于2行" };
                }

                // Each kept line gets a new id and the header id as Mid. A Cid of 0 becomes 1, and
                // a Cid of 1 forces Rate to 1. For example, Total 100 with Qty 4 gives Price 25
                // before ToPrice, while Qty 0 leaves Price unchanged.
                details.ForEach(x =>
                {
                    x.Id = IdTools.NextId();
                    x.Mid = voucher.Index.Id;
                    x.Cid = x.Cid == 0 ? 1 : x.Cid;
                    x.Rate = x.Cid == 1 ? 1 : x.Rate;
                    if (x.Qty != 0) x.Price = (x.Total / x.Qty).ToPrice();
                    x.Total = x.Total != 0 ? x.Total.ToTotal() : 0;
                    x.BorrowTotal = x.BorrowTotal != 0 ? x.BorrowTotal.ToTotal() : 0;
                    x.LoanTotal = x.LoanTotal != 0 ? x.LoanTotal.ToTotal() : 0;
                });

                // The balance is checked on the rounded amounts, so lines whose sums only match
                // before ToTotal are rejected here, with nothing inserted.
                if (details.Sum(p => p.BorrowTotal) != details.Sum(p => p.LoanTotal))
                {
                    return new ObjResult<bool>(false) { message = "借贷不平衡" };
                }

                // When ListRelation is null, no relation rows are stamped or inserted.
                voucher.ListRelation?.ForEach(x =>
                {
                    x.Id = IdTools.NextId();
                    x.VoucherId = voucher.Index.Id;
                });

                // Without UseTransaction the three inserts below are not grouped in a transaction
                // here.
                if (voucher.UseTransaction)
                { DbManger.BizDb.Ado.BeginTran(); }

                DbManger.Insertable(voucher.Index);//主表
                DbManger.InsertableList(details);//明细
                if (voucher.ListRelation?.Count() > 0)
                {
                    DbManger.InsertableList(voucher.ListRelation);//明细
                }

                if (voucher.UseTransaction)
                { DbManger.BizDb.Ado.CommitTran(); }
            }
            catch (Exception ex)
            {
                if (voucher.UseTransaction)
                {
                    DbManger.BizDb.Ado.RollbackTran();
                }
                // Any exception from numbering, id generation or the inserts becomes a failed
                // result carrying its message.
                return new ObjResult<bool>(false) { message = ex.Message };
            }

            // This runs outside the try, so it only runs when the inserts succeeded, and an
            // exception thrown here is not turned into a failed result.
            new FlowAtuoDistributionService()
                    .Execute(new long[] { voucher.Index.Id });

            return new ObjResult<bool>(true);
        }

        public ObjResult<bool> Batching(VoucherOperation operation)
        {
            // Only vouchers whose BillDate falls between FbeginData and FEndData inclusive are
            // selected.
            var period = CachePeriod.GetData(2);
            var whereExp = new SqlSugar.Expressionable<Ac_Bill_Voucher_Index_Db>()
                .And(p => p.BillDate >= period.FbeginData)
                .And(p => p.BillDate <= period.FEndData);

            if (operation == VoucherOperation.Reviewed)
            {
                // Reviewing picks drafts; when AllowCreateId is false, vouchers created by the
                // current user are excluded.
                var isCanCreateMyBill = CacheFinancialParameterSetting.Data.AllowCreateId;
                var userId = LoginUserInfo.UserID;
                whereExp.And(p => p.ReviewedState == BillReviewedState.Draft);
                whereExp.AndIF(!isCanCreateMyBill, p => p.CreateId != userId);
            }
            else if (operation == VoucherOperation.Book)
            {
                // Booking picks unbooked vouchers; when VoucherBeforeAudit is on, they must also
                // be reviewed.
                var vaucherBeforeAudit = CacheFinancialParameterSetting.Data.VoucherBeforeAudit;
                whereExp.And(p => p.BillState == BillState.Draft);
                whereExp.AndIF(vaucherBeforeAudit, p => p.ReviewedState == BillReviewedState.Reviewe);
            }
            else if (operation == VoucherOperation.ReviewedCancel)
            {
                // Unreviewing only touches vouchers that are reviewed but not yet booked.
                whereExp.And(p => p.ReviewedState == BillReviewedState.Reviewe && p.BillState == BillState.Draft);
            }
            else if (operation == VoucherOperation.BookCancel)
            {
                whereExp.And(p => p.BillState == BillState.Book);
            }
            else
            {
                // Any other operation returns an error before the database is queried.
                return ObjResult<bool>.Error("当前操作类型不支持");
            }

            var idList = DbManger.Queryable<Ac_Bill_Voucher_Index_Db>()
                .Where(whereExp.ToExpression())
                .Select(p => p.Id).ToList();

            var service = new VoucherService();

            Func<VoucherOperation, long, string> method;

            // Review and unreview go to UpdateStatus; Book and BookCancel go to BookOrRed.
            if (operation == VoucherOperation.Reviewed || operation == VoucherOperation.ReviewedCancel)
            {
                method = service.UpdateStatus;
            }
            else
            {
                method = service.BookOrRed;
            }


            // The string each call returns is ignored, and the result is true even when no id
            // matched.
            idList.ForEach(voucherId =>
            {
                method(operation, voucherId);
            });

            return new ObjResult<bool>(true);
        }
    }
}
