/*
 * Turns accounting voucher lines that post to active cashier accounts into cashier journal rows.
 * GetList joins voucher headers, their lines and non-stopped cashier accounts for a date range,
 * can keep only lines whose voucher is or is not yet in the journal for that account, then fills
 * display names and a voucher number label. UsingVoucherItem writes the chosen lines as journal
 * rows under one shared batch id, giving each row the opposite side's account found by
 * GetOppositeAccount. SignatureProcessing runs on voucher sign or sign-cancel and, depending on
 * cached financial settings, creates journal rows through UsingVoucherItem or deletes them,
 * marking and finding auto-created rows by SourceType 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.IBusiness.Cashier.Business;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using Ac.Model.Cashier.Bill;
using Ac.Model.Enum.Bill;
using Ac.Model.Enum.Bill;
using Models;
using Ac.Core.Cache;
using Ac.Business.Core.Bill;
using Ac.Business.Core.Extension;
using Ac.Model.Cashier;
using SqlSugar;

namespace Ac.Business.TypeS.Cashier.Business
{
    public class CashierJournalUsingVoucherService : ICashierJournalUsingVoucherService
    {
        /// <summary>
        /// 凭证列表: the voucher lines on the accounts of the chosen cashier accounts in the date
        /// range. VoucherState, as the journal's link state of the join page (0 未关联, 1 已关联), keeps
        /// the lines whose voucher the cashier account's journal has not yet taken, or has; any
        /// other value keeps all.
        /// </summary>
        public List<CashierJournalUsingVoucherListDto> GetList(CashierJournalUsingVoucherQueryParams par)
        {
            // A null account filter becomes empty, and WhereIF below then skips the account
            // condition, so every active cashier account is searched.
            var caids = par.Caids ?? new long[0];
            // Inner joins drop voucher lines whose account is not linked to a non-stopped cashier
            // account; discarded vouchers are excluded.
            var list = DbManger
                .BizDb
                .Queryable<Ac_Bill_Voucher_Index_Db, Ac_Bill_Voucher_Item_Db, Ac_Bas_Cashier_Account_Db>((index, item, cashier) =>
                    new JoinQueryInfos(JoinType.Inner, index.Id == item.Mid, JoinType.Inner, item.Aid == cashier.Aid && cashier.IsStop == false))
                .Where((index, item, cashier) => index.BillDate >= par.DateStart && index.BillDate <= par.DateEnd && index.BillState != BillState.Discard)
                .WhereIF(caids.Length > 0, (index, item, cashier) => caids.Contains(cashier.Id))
                .Select((index, item, cashier) => new CashierJournalUsingVoucherListDto
                {
                    VoucherId = index.Id,
                    VoucherItemId = item.Id,
                    BillDate = index.BillDate,
                    VoucherNo = index.VoucherNo,
                    Type = index.Type,
                    Aid = item.Aid,
                    Cid = item.Cid,
                    Rate = item.Rate,
                    BorrowTotal = item.BorrowTotal,
                    LoanTotal = item.LoanTotal,
                    Total = item.Total,
                    Eid = item.Eid,
                    Bid = item.Bid,
                    Did = item.Did,
                    Comment = item.Comment,
                    Sid = cashier.Sid,
                    Caid = cashier.Id,
                    Acfullname = cashier.FullName
                }).ToList();
            // Returning early also skips the journal lookup, which would otherwise run with an
            // empty id list.
            if (list.Count == 0) return list;
            if (par.VoucherState == 0 || par.VoucherState == 1)
            {
                var voucherIds = list.Select(p => p.VoucherId).Distinct().ToArray();
                // Keys pair voucher and cashier account, so voucher 7 taken into account 3 counts
                // as used only for rows with Caid 3, not for the same voucher under account 4.
                var used = new HashSet<string>(DbManger.Queryable<Ac_Bill_Cashier_Journal_Db>().Where(p => voucherIds.Contains(p.VoucherId))
                    .Select(p => new Ac_Bill_Cashier_Journal_Db { VoucherId = p.VoucherId, Caid = p.Caid }).ToList()
                    .Select(p => $"{p.VoucherId}_{p.Caid}"));
                list = list.Where(p => used.Contains($"{p.VoucherId}_{p.Caid}") == (par.VoucherState == 1)).ToList();
            }
            // Type is used directly as an index into this five-entry array, so only values 0 to 4
            // map to a prefix.
            string[] voucherType = { "", "记", "收", "付", "转" };
            list.ForEach(x => x.VoucherNoStr = $"{voucherType[(int)x.Type]}_{x.VoucherNo}");
            // Names are filled after filtering so lookups run only for rows that are returned.
            list.SetFullName(p => p.Aid, p => p.Afullname, BasType.Atype);
            list.SetFullName(p => p.Bid, p => p.Bfullname, BasType.Btype);
            list.SetFullName(p => p.Did, p => p.Dfullname, BasType.Dtype);
            list.SetFullName(p => p.Eid, p => p.Efullname, BasType.Etype);
            // Sorting happens last because the filter above rebuilds the list.
            return list.OrderBy(p => p.BillDate).ThenBy(p => p.VoucherNo).ToList();
        }

        /// <summary>
        /// 凭证转出纳日记账
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public ObjResult<bool> UsingVoucherItem(CashierJournalUsingVoucherItemDto par)
        {
            var userId = LoginUserInfo.UserID;
            // One Mid and one CreateDate are shared by every row of this call, tying them into a
            // single batch; each row still gets its own Id.
            var mid = IdTools.NextId();
            var createDate = DateTime.Now;
            var dbList = new List<Ac_Bill_Cashier_Journal_Db>(par.Details.Count);          
            //当前凭证对应账号
            var voucherIds = par.Details.Select(p => p.VoucherId).Distinct().ToArray();            
            // Fetched once for all distinct vouchers rather than per line.
            Dictionary<long, VoucherAtypeDto> dicAtype = GetOppositeAccount(voucherIds);
            par.Details.ForEach(x =>
            {
                // Currency 0 is stored as 1, and any currency of 1 or less forces rate 1: Cid 0
                // gives Cid 1, Rate 1; Cid 3 keeps the line's rate. The Y totals take the line's
                // Total only on the side whose amount is nonzero. Unless the caller sets one,
                // SourceType is 3.
                var b = new Ac_Bill_Cashier_Journal_Db()
                {
                    Id = IdTools.NextId(),
                    Mid = mid,
                    Sid = x.Sid,
                    Caid = x.Caid,
                    Cid = x.Cid==0? 1: x.Cid,
                    Rate =x.Cid<=1   ? 1: x.Rate,
                    BusinessDate = par.CreateDateType == 1 ? x.BillDate : par.CreateDate,
                    CreateDate = createDate,
                    CreateId = userId,
                    Bid = x.Bid,
                    Did = x.Did,  
                    Eid = x.Eid,
                    SettlementNo = string.Empty,
                    Comment= string.Empty,
                    Remark = x.Comment,
                    SourceType = par.SourceType == 0 ? 3 : par.SourceType,
                    VoucherId = x.VoucherId,
                    BorrowTotal = x.BorrowTotal,
                    BorrowTotalY = x.BorrowTotal != 0 ? x.Total : 0,
                    LoanTotal = x.LoanTotal,
                    LoanTotalY = x.LoanTotal != 0 ? x.Total : 0,
                }; 

                // A journal row takes the account from the opposite side of the voucher: a debit
                // line gets the voucher's single credit account, a credit line its single debit
                // account.
                if (b.BorrowTotal != 0) 
                {
                    // A voucher missing from the dictionary has no single-account side at all, so
                    // the row's account stays 0.
                    b.Aid = dicAtype.ContainsKey(x.VoucherId) ? dicAtype[x.VoucherId].LoanAid : 0; 
                }
                else
                {
                    b.Aid = dicAtype.ContainsKey(x.VoucherId) ? dicAtype[x.VoucherId].BorrowAid : 0;
                }
                dbList.Add(b);
            });

            // All rows go in one insert call; true is returned once that call comes back.
            DbManger.InsertableList(dbList);
            return new ObjResult<bool>(true);
        }
        /// <summary>
        /// 凭证id对应的所有分录的科目id
        /// </summary>
        /// <param name="voucherIds"></param>
        /// <returns></returns>
        private Dictionary<long, VoucherAtypeDto> GetOppositeAccount(params long[] voucherIds)
        {
            // For each voucher, a side contributes its account only when all nonzero lines on that
            // side share one Aid. Each inner branch yields one row with the account in its own
            // column and 0 in the other, and summing per mid merges them. Example: voucher 5 with
            // debits on 1001 and 1001 and credits on 2001 and 2002 yields BorrowAid 1001, LoanAid
            // 0.
            string sql = string.Format(
             @" select Mid as VoucherId,SUM(borrowAid)as BorrowAid ,SUM(LoanAid)as LoanAid from (	
	                select mid ,aid as borrowAid , 0 as LoanAid  from ac_bill_voucher_item where mid in  (
		                select t.Mid from (
			                select a.Mid 
			                from ac_bill_voucher_item a
			                where a.Mid {0} AND  a.borrowTotal <> 0
			                group by a.Mid , a.Aid
		                ) t
		                group by t.Mid
		                having COUNT(t.Mid )=1 
	                )  and borrowTotal != 0
	                group by mid ,aid
	                union 
	                select mid ,0 as borrowAid ,aid as LoanAid from ac_bill_voucher_item where mid in  (
		                select t.Mid from (
			                select a.Mid 
			                from ac_bill_voucher_item a
			                where a.Mid {0} AND  a.LoanTotal <> 0
			                group by a.Mid , a.Aid
		                ) t
		                group by t.Mid
		                having COUNT(t.Mid )=1 
	                )  and LoanTotal != 0
	                group by mid ,aid
                )tr group by mid ",
            voucherIds.Length == 1 ? $" = {voucherIds[0]}" : $" IN ({ string.Join(",", voucherIds)})");
            // The ids are formatted into the SQL text, using = for one id and IN for several.
            return DbManger.Ado.SqlQuery<VoucherAtypeDto>(sql).ToDictionary(p => p.VoucherId, p => p);

        }
        /// <summary>
        /// 凭证签字审核处理
        /// </summary>
        /// <param name="voucherId"></param>
        /// <param name="signState"></param>
        /// <returns></returns>
        public ObjResult<bool> SignatureProcessing(long voucherId, VoucherOperation signState)
        {
            if (signState == VoucherOperation.Sign)
            {
                // With automatic journaling off, signing creates nothing.
                if (!CacheFinancialParameterSetting.Data.VoucherAutoDiary) return new ObjResult<bool>();
                // A voucher already present in the journal, added by any source, is not added
                // again.
                if (DbManger.Queryable<Ac_Bill_Cashier_Journal_Db>().Any(p => p.VoucherId == voucherId)) return new ObjResult<bool>();
                // Only vouchers that are not cancel-signed, not cancel-audited and not
                // red-reversed, dated on or after the current cashier period start, qualify; lines
                // are limited to active cashier accounts as in GetList.
                var list = DbManger
                .BizDb
                .Queryable<Ac_Bill_Voucher_Index_Db, Ac_Bill_Voucher_Item_Db, Ac_Bas_Cashier_Account_Db>((index, item, cashier) =>
                    new JoinQueryInfos(JoinType.Inner, index.Id == item.Mid, JoinType.Inner, item.Aid == cashier.Aid && cashier.IsStop == false))
                 .Where((index, item, cashier) => index.Id == voucherId && BillState.CancelSigned != index.BillState && BillState.CancelAudit != index.BillState && index.RedState == BillRedState.None)
                .Where((index, item, cashier) => index.BillDate >= PeriodService.CurrentCashierStartDate())
                 .Select((index, item, cashier) => new CashierJournalUsingVoucherListDto
                 {
                     VoucherId = index.Id,
                     BillDate = index.BillDate,
                     Aid = item.Aid,
                     Cid = item.Cid,
                     Rate = item.Rate,
                     BorrowTotal = item.BorrowTotal,
                     LoanTotal = item.LoanTotal,
                     Total = item.Total,
                     Eid = item.Eid,
                     Bid = item.Bid,
                     Did = item.Did,
                     Comment = item.Comment,
                     Sid = cashier.Sid,
                     Caid = cashier.Id
                 }).ToList();
                // A voucher with no cashier-account lines still reports true, though nothing is
                // written.
                if (!list.Any()) return new ObjResult<bool>(true);
                // CreateDateType 1 makes each row's business date the voucher's bill date;
                // SourceType 2 marks the rows as created by signing, which the cancel branch
                // checks.
                var model = new CashierJournalUsingVoucherItemDto
                {
                    CreateDateType = 1,
                    SourceType = 2,
                    Details = list
                };
                return UsingVoucherItem(model);
            }

            if (signState == VoucherOperation.SignCancel)
            {
                //签字取消，删除出纳日记账数据
                if (!CacheFinancialParameterSetting.Data.VoucherCancelSignDeleteCashierDiary) return new ObjResult<bool>();
                // Deletion happens only if at least one sign-created row for this voucher lies in
                // the current cashier period.
                if (DbManger.Queryable<Ac_Bill_Cashier_Journal_Db>().Any(p => p.VoucherId == voucherId && p.BusinessDate >= PeriodService.CurrentCashierStartDate() && p.SourceType == 2))
                {
                    // Once that check passes, every journal row with this voucher id is removed,
                    // whatever its SourceType or date.
                    DbManger.Deleteable<Ac_Bill_Cashier_Journal_Db>().Where(p => p.VoucherId == voucherId).ExecuteCommand();
                }
            }
            // Operations other than Sign and SignCancel, and a SignCancel with nothing to delete,
            // end here with a default result.
            return new ObjResult<bool>();
        }
    }
}
