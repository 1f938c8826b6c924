/*
 * Turns selected cashier journal entries into balanced accounting vouchers.
 * JournalBatchCreateVoucher loads the entries that are not yet linked to a voucher, then loads the
 * accounting periods that cover their business dates. It then picks a grouping method by summary
 * type. Each grouping method calls VoucherDataProcess to open a voucher for a group and fills
 * voucherDetails, either two lines per entry through JournalRowToVoucherRow or as merged lines
 * through JournalRowMerge and GetJournalGroupRow. It then calls DbSaveVoucher, which writes the
 * voucher, its lines and the journal links in one transaction. voucherIndex and voucherDetails are
 * instance state shared by every voucher, so VoucherDataProcess must run before lines are added
 * for each group.
 */
using Ac.Business.Core.Bill;
using Ac.Core.Extension;
using Ac.Model.Bill;
using Ac.Model.Cashier;
using Ac.Model.Cashier.Bill;
using Ac.Model.Cashier.Report;
using Ac.Model.Enum.Bill;
using Ac.Model.Enum.Voucher;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Linq.Expressions;

namespace Ac.Business.TypeS.Cashier.Business
{
    /// <summary>
    /// 日记账批量生成记账凭证服务
    /// </summary>
    public class JournalBatchCreateVoucherService
    {
        /// <summary>
        /// 日记账数据
        /// </summary>
        List<JournalBatchCreateVoucherBillDto> _journaList = null;
        /// <summary>
        /// 当前生成凭证索引
        /// </summary>
        Ac_Bill_Voucher_Index_Db voucherIndex = null;
        /// <summary>
        /// 当前生成凭证行
        /// </summary>
        List<Ac_Bill_Voucher_Item_Db> voucherDetails = null;
        /// <summary>
        /// 当前日期
        /// </summary>
        DateTime _sysDate = DateTime.Now.Date;
        /// <summary>
        /// 期间集合
        /// </summary>
        List<Ac_Bas_Period_Db> _periodList = null;
        /// <summary>
        /// 当天期间
        /// </summary>
        Ac_Bas_Period_Db _currentDatePeriod = null;
        /// <summary>
        /// 日记账生成凭证
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="summaryType"></param>
        /// <returns></returns>
        public ObjResult<bool> JournalBatchCreateVoucher(long[] ids, JournalCreateVoucherSummaryType summaryType)
        {
            // summaryType arrives as a cast value, so an undefined enum value is rejected here
            // before any query runs; the switch below therefore has no default branch.
            if (!EnumExtension.HasValue<JournalCreateVoucherSummaryType>((int)summaryType))
            {
                return ObjResult<bool>.Error("汇总方式错误");
            }
            //查询出日记账
            QueryBillList(ids);
            // QueryBillList keeps only entries that have no voucher yet and have a counter
            // account, so ids that are all linked already or not found end here with an error.
            if (_journaList.Count == 0)
            {
                return ObjResult<bool>.Error("没有满足生成会计凭证的数据行");
            }
            //查询日记账期间
            QueryPeriod(_journaList.Min(p => p.BusinessDate), _journaList.Max(p => p.BusinessDate));

            // One index object is built once and reused for the whole batch. VoucherDataProcess
            // gives it a new Id, bill date and period for each voucher, and DbSaveVoucher sets its
            // numbers, so the fields set here are shared by every voucher from this call.
            voucherIndex = new Ac_Bill_Voucher_Index_Db()
            {
                Type = BillVoucherType.Remember,
                Comment = "出纳日记账生成",
                SourceType = (byte)BillType.出纳日记账,
                CreateDate = DateTime.Now,
                CreateId = LoginUserInfo.UserID,
                Sid = 2
            };

            switch (summaryType)
            {
                // One voucher per journal entry, dated on that entry's business date.
                case JournalCreateVoucherSummaryType.按单生成:
                    GroupBillId();
                    break;
                // One voucher per business date and cash account, with two unmerged lines per
                // entry.
                case JournalCreateVoucherSummaryType.每单每科目按业务日期合并:
                    GroupDateAndAccount();
                    break;
                // Same grouping by business date and cash account, but JournalRowMerge sums
                // entries with matching accounts, currency, rate and auxiliary ids into single
                // lines.
                case JournalCreateVoucherSummaryType.每单每科目合并:
                    GroupDateAndAccountMerge();
                    break;
                // Groups only by cash account and dates every voucher today, using the period that
                // contains today.
                case JournalCreateVoucherSummaryType.每日每科目合并:
                    GroupAccountMerge();
                    break;
                // Same grouping by cash account and dated today, with merged lines.
                case JournalCreateVoucherSummaryType.每日每科目下所有辅助核算项合并:
                    GroupAccountAndAtypeMerge();
                    break;
                // One voucher per business date covering all cash accounts, with two lines per
                // entry.
                case JournalCreateVoucherSummaryType.每日所有科目合并:
                    GroupDate();
                    break;
                // One voucher per business date with merged lines.
                case JournalCreateVoucherSummaryType.每日的所有科目下所有辅助核算项合并:
                    GroupDateAndAtypeMerge();
                    break;
            }
            // The result only reports that the batch ran; the outcome of each VoucherDataProcess
            // and DbSaveVoucher call is not collected here.
            return new ObjResult<bool>(true);
        }
        /// <summary>
        /// 按单生成
        /// </summary>
        void GroupBillId()
        {
            foreach (var item in _journaList)
            {
                // Returns false when no loaded period contains the business date; the entry then
                // stays unlinked and no voucher is made for it.
                if (VoucherDataProcess(item.BusinessDate))
                {
                    JournalRowToVoucherRow(item);
                    // Only this entry's id is passed, so DbSaveVoucher expects exactly one journal
                    // row to be updated.
                    DbSaveVoucher(item.JournalId);
                }
            }
        }
        /// <summary>
        /// 每单每科目按业务日期合并
        /// </summary>
        void GroupDateAndAccount()
        {
            // Entries come from the query ordered by business date and cash account code, and
            // GroupBy keeps the order of first occurrence, so vouchers are made in that order.
            foreach (var group in _journaList.GroupBy(p => new { p.BusinessDate, p.Caid }))
            {
                if (VoucherDataProcess(group.Key.BusinessDate))
                {
                    foreach (var item in group)
                    {
                        JournalRowToVoucherRow(item);
                    }
                    // Every entry in the group is linked to this voucher; if any of them was
                    // linked elsewhere in the meantime, the whole voucher is rolled back.
                    DbSaveVoucher(group.Select(p => p.JournalId).ToArray());
                }
            }
        }
        /// <summary>
        /// 每日每科目合并
        /// </summary>
        void GroupAccountMerge()
        {
            foreach (var group in _journaList.GroupBy(p => new { p.Caid }))
            {
                // Type 1 ignores the date and uses today's period; if today falls in no period,
                // every group is skipped.
                if (VoucherDataProcess(null, 1))
                {
                    foreach (var item in group)
                    {
                        JournalRowToVoucherRow(item);
                    }
                    DbSaveVoucher(group.Select(p => p.JournalId).ToArray());
                }
            }
        }
        /// <summary>
        /// 每日所有科目合并
        /// </summary>
        void GroupDate()
        {
            foreach (var group in _journaList.GroupBy(p => new { p.BusinessDate }))
            {
                if (VoucherDataProcess(group.Key.BusinessDate))
                {
                    foreach (var item in group)
                    {
                        JournalRowToVoucherRow(item);
                    }
                    DbSaveVoucher(group.Select(p => p.JournalId).ToArray());
                }
            }
        }
        /// <summary>
        /// 每单每科目合并
        /// </summary>
        void GroupDateAndAccountMerge()
        {
            // ToLookup groups here the same way GroupBy would; each group becomes one voucher
            // whose lines are merged.
            foreach (var group in _journaList.ToLookup(p => new { p.BusinessDate, p.Caid }))
            {
                if (VoucherDataProcess(group.Key.BusinessDate))
                {
                    JournalRowMerge(group);
                    DbSaveVoucher(group.Select(p => p.JournalId).ToArray());
                }
            }
        }
        /// <summary>
        /// 每日每科目下所有辅助核算项合并
        /// </summary>
        void GroupAccountAndAtypeMerge()
        {
            foreach (var group in _journaList.ToLookup(p => new { p.Caid }))
            {
                if (VoucherDataProcess(null, 1))
                {
                    JournalRowMerge(group);
                    DbSaveVoucher(group.Select(p => p.JournalId).ToArray());
                }
            }
        }
        /// <summary>
        /// 每日的所有科目下所有辅助核算项合并
        /// </summary>
        void GroupDateAndAtypeMerge()
        {
            foreach (var group in _journaList.ToLookup(p => new { p.BusinessDate }))
            {
                if (VoucherDataProcess(group.Key.BusinessDate))
                {
                    JournalRowMerge(group);
                    DbSaveVoucher(group.Select(p => p.JournalId).ToArray());
                }
            }
        }

        /// <summary>
        /// 将日记账生成凭证行
        /// </summary>
        /// <param name="row"></param>
        void JournalRowToVoucherRow(JournalBatchCreateVoucherBillDto row)
        {
            //出纳科目行
            Ac_Bill_Voucher_Item_Db cnRow = new Ac_Bill_Voucher_Item_Db()
            {
                Id = IdTools.NextId(),
                Mid = voucherIndex.Id,
                Cid = row.Cid,
                Rate = row.Rate,
                Aid = row.CnAid,
                Bid = row.CnCheckBtype ? row.Bid : 0,
                Eid = row.CnCheckEmployee ? row.Eid : 0,
                Did = row.CnCheckDepartment ? row.Did : 0,
                Comment = row.Remark,
                BorrowTotal = row.BorrowTotal,
                LoanTotal = row.LoanTotal,
                Total = row.BorrowTotalY != 0 ? row.BorrowTotalY : row.LoanTotalY
            };
            //对方科目行
            Ac_Bill_Voucher_Item_Db dfRow = new Ac_Bill_Voucher_Item_Db()
            {
                Id = IdTools.NextId(),
                Mid = voucherIndex.Id,
                Aid = row.DfAid,
                Bid = row.DfCheckBtype ? row.Bid : 0,
                Eid = row.DfCheckEmployee ? row.Eid : 0,
                Did = row.DfCheckDepartment ? row.Did : 0,
                Comment = row.Remark,
                BorrowTotal = row.LoanTotal,
                LoanTotal = row.BorrowTotal
            };
            //如果是多币种，特殊处理
            if (row.DfValidCid == 9999 || row.DfValidCid == row.Cid)
            {
                // The counter account accepts the entry's currency (DfValidCid is 9999 or equals
                // the entry's Cid), so the counter line copies the cash line's currency, rate and
                // foreign amount.
                dfRow.Cid = row.Cid;
                dfRow.Rate = row.Rate;
                dfRow.Total = row.BorrowTotalY != 0 ? row.BorrowTotalY : row.LoanTotalY;
            }
            else
            {
                // Otherwise the counter line is booked with Cid 1 and rate 1, and its Total is the
                // local amount. For example, BorrowTotal 700 with BorrowTotalY 100 gives Total 700
                // on the counter line and 100 on the cash line.
                dfRow.Cid = 1;
                dfRow.Rate = 1;
                dfRow.Total = row.BorrowTotal != 0 ? row.BorrowTotal : row.LoanTotal;
            }
            // The cash and counter lines swap debit and credit, so each entry adds the same amount
            // to both sides and the balance check in DbSaveVoucher passes for unmerged vouchers.
            voucherDetails.Add(cnRow);
            voucherDetails.Add(dfRow);
        }
        /// <summary>
        /// 将日记账行合并成凭证行
        /// </summary>
        /// <param name="group"></param>
        void JournalRowMerge(IGrouping<dynamic, JournalBatchCreateVoucherBillDto> group)
        {
            // The entries are split again by cash account. For each side, debit first and then
            // credit, the same entries are summed twice: once keyed by cash account to build cash
            // lines and once keyed by counter account to build counter lines, so both sides get
            // equal totals. Example: debit entries of 30 and 70 on one cash account, with the same
            // currency, rate and ids but counter accounts A and B, give one cash debit of 100 and
            // credits of 30 to A and 70 to B.
            foreach (var caidGroup in group.ToList().GroupBy(p => new { p.Caid }))
            {
                #region 借方
                if (caidGroup.Any(p => p.BorrowTotal != 0))
                {
                    // Only entries with a nonzero debit are taken; an entry with both amounts
                    // nonzero would feed both the debit and credit blocks.
                    var borrowData = caidGroup.Where(p => p.BorrowTotal != 0);
                    //通过cid, rate, bid, eid, did分组
                    foreach (var borrowGroup in borrowData.GroupBy(
                        p => new { p.Caid, p.Cid, p.Rate, p.Bid, p.Eid, p.Did })
                    )
                    {
                        // Sums the debit amounts and posts them as a debit on the cash account.
                        GetJournalGroupRow(borrowGroup, true, true, true);
                    }
                    //通过cid, rate, bid, eid, did分组
                    foreach (var borrowGroup in borrowData.GroupBy(
                        p => new { p.DfAid, p.Cid, p.Rate, p.Bid, p.Eid, p.Did })
                    )
                    {
                        // The counter lines take the same debit amounts but post them as credits,
                        // which keeps the voucher balanced.
                        GetJournalGroupRow(borrowGroup, true, false, false);
                    }
                }
                #endregion

                #region 贷方
                //再找出项目贷方金额，同上
                if (caidGroup.Any(p => p.LoanTotal != 0))
                {
                    var loanData = caidGroup.Where(p => p.LoanTotal != 0);
                    //通过cid, rate, bid, eid, did分组
                    foreach (var loanGroup in loanData.GroupBy(
                        p => new { p.Caid, p.Cid, p.Rate, p.Bid, p.Eid, p.Did })
                    )
                    {
                        // Sums the credit amounts and posts them as a credit on the cash account.
                        GetJournalGroupRow(loanGroup, false, false, true);
                    }
                    //通过cid, rate, bid, eid, did分组
                    foreach (var borrowGroup in loanData.GroupBy(
                        p => new { p.DfAid, p.Cid, p.Rate, p.Bid, p.Eid, p.Did })
                    )
                    {
                        // The counter lines for credit entries are posted as debits.
                        GetJournalGroupRow(borrowGroup, false, true, false);
                    }
                }
                #endregion
            }
        }
        /// <summary>
        /// 获取日记账行合并成凭证行
        /// </summary>
        /// <param name="group"></param>
        /// <param name="isValueBorrow"></param>
        /// <param name="isBorrow"></param>
        /// <param name="isCnRow"></param>
        void GetJournalGroupRow(IGrouping<dynamic, JournalBatchCreateVoucherBillDto> group, bool isValueBorrow, bool isBorrow, bool isCnRow)
        {
            // The grouping key fixes the account this line uses, so the account id and check flags
            // read from the first entry hold for the whole group.
            JournalBatchCreateVoucherBillDto row = group.First().Mapping<JournalBatchCreateVoucherBillDto>();
            //本币合计
            decimal total = isValueBorrow ? group.Sum(p => p.BorrowTotal) : group.Sum(p => p.LoanTotal);
            // isValueBorrow chooses which side's amounts are summed, both local and foreign, while
            // isBorrow below decides which side of the new line receives them.
            decimal totalY = isValueBorrow ? group.Sum(p => p.BorrowTotalY) : group.Sum(p => p.LoanTotalY);
            // Remarks of all grouped entries are joined with a full-width semicolon; a null remark
            // becomes empty, so two null remarks give just the separator.
            row.Remark = String.Join("；", group.Select(p => p.Remark ?? String.Empty));

            #region 生成凭证行
            Ac_Bill_Voucher_Item_Db dfRow = new Ac_Bill_Voucher_Item_Db()
            {
                Id = IdTools.NextId(),
                Mid = voucherIndex.Id,
                Cid = row.Cid,
                Rate = row.Rate,
                Comment = row.Remark,
                Total = totalY
            };
            if (isBorrow)
            {
                dfRow.BorrowTotal = total;
            }
            else
            {
                dfRow.LoanTotal = total;
            }
            // Cash lines keep the entry's currency and the summed foreign Total; counter lines may
            // fall back to local currency below.
            if (isCnRow)
            {
                dfRow.Aid = row.CnAid;
                dfRow.Bid = row.CnCheckBtype ? row.Bid : 0;
                dfRow.Eid = row.CnCheckEmployee ? row.Eid : 0;
                dfRow.Did = row.CnCheckDepartment ? row.Did : 0;
            }
            else
            {
                dfRow.Aid = row.DfAid;
                dfRow.Bid = row.DfCheckBtype ? row.Bid : 0;
                dfRow.Eid = row.DfCheckEmployee ? row.Eid : 0;
                dfRow.Did = row.DfCheckDepartment ? row.Did : 0;
                //对方科目不支持该币种时，按本币记账
                if (!(row.DfValidCid == 9999 || row.DfValidCid == row.Cid))
                {
                    // Same fallback as in JournalRowToVoucherRow: Cid 1, rate 1, and the summed
                    // local amount as Total.
                    dfRow.Cid = 1;
                    dfRow.Rate = 1;
                    dfRow.Total = total;
                }
            }
            voucherDetails.Add(dfRow);
            #endregion
        }
        /// <summary>
        /// 日记账生成凭证保存
        /// </summary>
        bool DbSaveVoucher(params long[] journalIds)
        {
            // An unbalanced voucher returns false before any number is taken or anything is
            // written, and nothing is logged.
            if (voucherDetails.Sum(p => p.BorrowTotal) != voucherDetails.Sum(p => p.LoanTotal))
            {
                return false;
            }
            try
            {
                //生成凭证号
                voucherIndex.VoucherNo = BillCodeService.GetNewVocherNo(new VocherNoCodeDto { BillDate = voucherIndex.BillDate, Sid = voucherIndex.Sid });
                //生成类型号
                voucherIndex.TypeNo = $"记_{voucherIndex.VoucherNo}";
                // The index row, its lines and the journal links are written inside one
                // transaction, so they are saved together or not at all.
                DbManger.BizDb.Ado.BeginTran();
                DbManger.Insertable(voucherIndex);
                DbManger.InsertableList(voucherDetails);
                // Only entries still at VoucherId 0 are linked. If any entry gained a voucher
                // since it was queried, this voucher is rolled back and not saved.
                var linkedCount = DbManger.Updateable<Ac_Bill_Cashier_Journal_Db>()
                    .SetColumns(p => p.VoucherId == voucherIndex.Id)
                    .Where(p => journalIds.Contains(p.Id) && p.VoucherId == 0)
                    .ExecuteCommand();
                // Fewer updated rows than ids means some entry was already linked or no longer
                // matched, for example 3 ids but only 2 rows updated.
                if (linkedCount != journalIds.Length)
                {
                    DbManger.BizDb.Ado.RollbackTran();
                    return false;
                }
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                // Any failure during the writes is logged and rolled back, and the group's entries
                // stay unlinked.
                LogTools.Error(ex, "日记账生成凭证失败");
                DbManger.BizDb.Ado.RollbackTran();
                return false;
            }
            return true;
        }
        /// <summary>
        /// 记录生成行处理
        /// </summary>
        /// <returns></returns>
        bool VoucherDataProcess(DateTime? billDate, int type = 2)
        {
            // Type 1 dates the voucher today, in the period found once by QueryPeriod; any other
            // type uses billDate, which must then be non-null.
            if (type == 1)
            {
                if (_currentDatePeriod == null)
                {
                    return false;
                }
                voucherIndex.BillDate = _sysDate;
                voucherIndex.FYear = _currentDatePeriod.FYear;
                voucherIndex.FMonth = _currentDatePeriod.FMonth;
            }
            else
            {
                // Searches only the periods kept by QueryPeriod; a date that falls in no period
                // skips the group.
                var period = _periodList.FirstOrDefault(p => p.FbeginData <= billDate.Value && billDate.Value <= p.FEndData);
                if (period == null)
                {
                    return false;
                }
                voucherIndex.BillDate = billDate.Value;
                voucherIndex.FYear = period.FYear;
                voucherIndex.FMonth = period.FMonth;
            }
            // A fresh Id and an empty line list are set for each voucher. The line builders read
            // both, so this must run before them for every group.
            voucherIndex.Id = IdTools.NextId();
            this.voucherDetails = new List<Ac_Bill_Voucher_Item_Db>();
            return true;
        }
        /// <summary>
        /// 查询期间
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        void QueryPeriod(DateTime startDate, DateTime endDate)
        {
            // All periods are loaded and then narrowed by Id, from the period that contains the
            // earliest business date to the one that contains the latest.
            _periodList = DbManger.GetList<Ac_Bas_Period_Db>();
            var startId = _periodList.FirstOrDefault(p => p.FbeginData <= startDate && startDate <= p.FEndData)?.Id ?? 0;
            var endId = _periodList.FirstOrDefault(p => p.FbeginData <= endDate && endDate <= p.FEndData)?.Id ?? 0;
            Expression<Func<Ac_Bas_Period_Db, bool>> expression = PredicateBuilder.True<Ac_Bas_Period_Db>();
            // A date that falls in no period leaves its bound open. For example, a start in period
            // Id 5 and an end in no period keeps every period with Id 5 or more.
            if (startId != 0)
            {
                expression = expression.And(s => s.Id >= startId);
            }
            if (endId != 0)
            {
                expression = expression.And(s => s.Id <= endId);
            }
            // The period for today is looked up separately in the database below, so it does not
            // depend on this filtering.
            _periodList = _periodList.Where(expression.Compile()).ToList();
            //查询当前日期所属期间
            _currentDatePeriod = DbManger.GetFirst<Ac_Bas_Period_Db>(p => p.FbeginData <= _sysDate && _sysDate <= p.FEndData);
        }
        /// <summary>
        /// 查询日记账集合
        /// </summary>
        void QueryBillList(long[] ids)
        {
            // Joins each entry to its cash account's ledger account (the Cn columns) and to its
            // own counter account (the Df columns). Entries already linked to a voucher or without
            // a counter account are excluded, and rows come ordered by business date and then by
            // cash account code.
            String sql = String.Format(
                @"
            SELECT a.Caid, a1.id as CnAid , a1.CheckBtype as CnCheckBtype, a1.CheckEmployee as CnCheckEmployee,a1.CheckDepartment as CnCheckDepartment,
            a2.id as DfAid , a2.CheckBtype as DfCheckBtype, a2.CheckEmployee as DfCheckEmployee,a2.CheckDepartment as DfCheckDepartment, a2.ValidCid as DfValidCid,
	        a.Id as JournalId,a.Cid , a.Rate , a.BusinessDate , a.Bid , a.Did , a.Eid , 
	        a.BorrowTotal , a.LoanTotal , a.BorrowTotalY , a.LoanTotalY , a.Remark 
            FROM ac_bill_cashier_journal a
            INNER JOIN ac_bas_cashier_account b ON a.caid = b.id
            INNER JOIN Ac_Bas_Account a1 on b.Aid = a1.Id
            INNER JOIN Ac_Bas_Account a2 on a.Aid = a2.Id
            WHERE a.Id IN({0}) AND a.VoucherId = 0 AND a.Aid > 0
            ORDER BY a.BusinessDate , b.UserCode", String.Join(",", ids));
            // An empty result leaves _journaList empty, which JournalBatchCreateVoucher reports as
            // an error.
            _journaList = DbManger.Ado.SqlQuery<JournalBatchCreateVoucherBillDto>(sql);
        }
    }
}
