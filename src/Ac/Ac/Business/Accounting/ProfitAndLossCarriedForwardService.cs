/*
 * Builds the profit-and-loss carry-forward voucher for the current period and can then close that
 * period. GenerateVoucher sums posted, non-reversed items on leaf accounts of type 6, grouped by
 * account and by the item dimension columns. It turns those rows into voucher lines that offset
 * each balance against the first child of account 4103, in one voucher or, when carrying forward
 * separately, in two. The vouchers and ClosingAccount share one transaction. ClosingAccount moves
 * the IsCurrent flag to the next month; after month 12 it first has CreateNextPeriod copy the
 * year's periods into the next year.
 */
using Ac.Core.Cache;
using Ac.IBusiness.Accounting;
using Ac.IBusiness.BasicSet.BaseInfo;
using Ac.Business.Core.Bill;
using Ac.Model.Accounting;
using Ac.Model.Enum.Bill;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Ac.Business.Accounting
{
    public class ProfitAndLossCarriedForwardService : IProfitAndLossCarriedForwardService
    {
        public ObjResult<bool> GenerateVoucher(ProfitAndLossCarriedForwardDto par)
        {
            //查询当前启用期间
            var period = PeriodService.CurrentPeriod(2);
            // Without a current period there are no dates to query, so nothing is built or closed.
            if (period == null)
            {
                return ObjResult<bool>.Error("没有当前期间信息");
            }
            // total is each row's amount signed by the account's normal direction: for a
            // debit-direction account (0), a row with BorrowTotal 0 and LoanTotal 50 adds -50.
            // Total1 applies the same sign to b.Total. Only posted (BillState 3), non-red vouchers
            // dated inside the period count, and only leaf accounts (SonNum 0) of type 6.
            var strSql = @" SELECT b.Aid, c.Direction, 
                            b.Bid,b.Did,b.Eid,b.Brid,b.PrId,   b.Cid,b.Rate  ,b.UnitId ,
                            SUM(
                            CASE
                                WHEN c.Direction = 0 AND b.BorrowTotal <> 0 THEN b.BorrowTotal
                                WHEN c.Direction = 0 AND b.BorrowTotal = 0 THEN - b.LoanTotal
                                WHEN c.Direction = 1 AND b.LoanTotal <> 0 THEN b.LoanTotal
                                WHEN c.Direction = 1 AND b.LoanTotal = 0 THEN - b.BorrowTotal
                            ELSE 0 END
                            ) AS total,
                            SUM(
                            CASE
                                WHEN c.Direction = 0 AND b.BorrowTotal <> 0 THEN b.Total
                                WHEN c.Direction = 0 AND b.BorrowTotal = 0 THEN - b.Total
                                WHEN c.Direction = 1 AND b.LoanTotal <> 0 THEN b.Total
                                WHEN c.Direction = 1 AND b.LoanTotal = 0 THEN - b.Total
                            ELSE 0 END
                            ) AS Total1,
                            SUM(b.Qty)AS qty

                            FROM dbo.Ac_Bill_Voucher_Index a
                            JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid
                            JOIN dbo.Ac_Bas_Account c ON b.Aid = c.Id
                            WHERE a.Sid = @Sid AND a.BillDate >= @DateStart  AND a.BillDate <= @DateEnd AND a.BillState = 3 AND a.RedState = 0
                            AND c.Sid = @Sid and c.Type = 6  AND c.SonNum = 0
                            GROUP BY b.Aid, c.Direction,
                            b.Bid, b.Did, b.Eid, b.Brid, b.PrId, b.Cid, b.Rate, b.UnitId
                            ORDER BY b.Aid ";
            // The grouped rows are read as voucher item objects so they can be edited and inserted
            // directly as lines of the new voucher.
            var accList = DbManger.Ado.SqlQuery<Ac_Bill_Voucher_Item_Db>(strSql, new
            {
                par.Sid,
                DateStart = period.FbeginData.Format("yyyy-MM-dd"),
                DateEnd = period.FEndData.Format("yyyy-MM-dd")
            });
            // toatlDebit is the net balance of debit-direction accounts (Direction false),
            // toatlLoan that of credit-direction accounts.
            var toatlDebit = accList.Where(p => p.Direction == false).Sum(p => p.Total);
            var toatlLoan = accList.Where(p => p.Direction == true).Sum(p => p.Total);
            // This lookup runs before anything is written, so a missing 4103 child returns an
            // error with no side effects.
            var accModel = IocManager.Resolve<IAccountService>().GetAccountFirstChild("4103", false);
            if (accModel == null) { return ObjResult<bool>.Error(false, "未找到编号为4103的科目！"); }
            var aid = accModel.Id;
            var indexModel = new Ac_Bill_Voucher_Index_Db();
            Ac_Bill_Voucher_Index_Db indexModel_d = null;
            indexModel.AddFill();
            indexModel.CreateId = LoginUserInfo.UserID;
            indexModel.Sid = par.Sid;
            indexModel.BillDate = par.BillDate.ToBillDate();
            // The separate credit voucher takes this number plus one.
            indexModel.VoucherNo = Ac.Business.Core.Bill.BillCodeService.GetNewVocherNo(new Ac.Model.Bill.VocherNoCodeDto() { Sid = indexModel.Sid, BillDate = indexModel.BillDate });
            indexModel.Type = par.Type;
            indexModel.Comment = "由结转损益生成";
            indexModel.FYear = par.FYear;
            indexModel.FMonth = par.FMonth;
            indexModel.SourceType = 2;
            // Posting at once books the voucher, and it is marked reviewed only when the
            // VoucherBeforeAudit setting is on.
            if (par.PostImmediately)
            {
                if (CacheFinancialParameterSetting.Data.VoucherBeforeAudit)
                {
                    indexModel.ReviewedState = BillReviewedState.Reviewe;
                }
                indexModel.BillState = BillState.Book;
                indexModel.BookDate = DateTime.Now;
                indexModel.BookId = indexModel.CreateId;
            }
            var itemListModel = new List<Ac_Bill_Voucher_Item_Db>();
            List<Ac_Bill_Voucher_Item_Db> itemListModel_d = null;
            // First voucher debits 4103 by toatlDebit and credits each debit-direction account;
            // the second credits 4103 by toatlLoan and debits each credit-direction account.
            if (par.CarryForwardSeparately)
            {
                itemListModel.Add(new Ac_Bill_Voucher_Item_Db()
                {
                    Id = IdTools.NextId(),
                    Mid = indexModel.Id,
                    Aid = aid,
                    Total = toatlDebit,
                    BorrowTotal = toatlDebit,
                    Comment = par.Comment,
                    Cid = 1,
                    Rate = 1
                });
                accList.Where(p => p.Direction == false).ToList().ForEach(x =>
                {
                    x.Id = IdTools.NextId();
                    x.Mid = indexModel.Id;
                    // Unit price is amount over quantity, e.g. 300 over 4 gives 75 before ToPrice;
                    // zero quantity gives 0.
                    x.Price = x.Qty == 0 ? 0 : (x.Total / x.Qty).ToPrice();
                    // LoanTotal must read Total before the next line overwrites Total with Total1.
                    x.LoanTotal = x.Total.ToTotal();
                    x.Total = x.Total1.ToTotal();
                    x.Comment = par.Comment;
                    itemListModel.Add(x);
                });
                //如果不结转至一个期间，贷方的生成一张凭证
                indexModel_d = ObjectMapper.Mapping<Ac_Bill_Voucher_Index_Db>(indexModel);
                indexModel_d.Id = IdTools.NextId();
                indexModel_d.VoucherNo += 1;
                itemListModel_d = new List<Ac_Bill_Voucher_Item_Db>();
                accList.Where(p => p.Direction == true).ToList().ForEach(x =>
                {
                    x.Id = IdTools.NextId();
                    x.Mid = indexModel_d.Id;
                    x.Price = x.Qty == 0 ? 0 : (x.Total / x.Qty).ToPrice();
                    x.BorrowTotal = x.Total.ToTotal();
                    x.Total = x.Total1.ToTotal();
                    x.Comment = par.Comment;
                    itemListModel_d.Add(x);
                });
                itemListModel_d.Add(new Ac_Bill_Voucher_Item_Db()
                {
                    Id = IdTools.NextId(),
                    Mid = indexModel_d.Id,
                    Cid = 1,
                    Aid = aid,
                    Total = toatlLoan,
                    LoanTotal = toatlLoan,
                    Comment = par.Comment,
                    Rate = 1
                });
            }
            else
            {
                // Single voucher: 4103 is debited by the net figure, e.g. debit balances 1000 and
                // credit balances 1500 give a debit of -500.
                itemListModel.Add(new Ac_Bill_Voucher_Item_Db()
                {
                    Id = IdTools.NextId(),
                    Mid = indexModel.Id,
                    Cid = 1,
                    Aid = aid,
                    Total = toatlDebit - toatlLoan,
                    BorrowTotal = toatlDebit - toatlLoan,
                    Comment = par.Comment,
                    Rate = 1
                });
                accList.ForEach(x =>
                {
                    x.Id = IdTools.NextId();
                    x.Mid = indexModel.Id;
                    x.Price = x.Qty == 0 ? 0 : (x.Total / x.Qty).ToPrice();
                    // Credit-direction balances go to the debit side and debit-direction balances
                    // to the credit side, reversing each account.
                    x.BorrowTotal = x.Direction == true ? x.Total.ToTotal() : 0;
                    x.LoanTotal = x.Direction == false ? x.Total.ToTotal() : 0;
                    x.Total = x.Total1.ToTotal();
                    x.Comment = par.Comment;
                    itemListModel.Add(x);
                });
            }

            // Only the first voucher's lines are summed here, and zero lines are still included at
            // this point.
            if (itemListModel.Sum(p => p.BorrowTotal) != itemListModel.Sum(p => p.LoanTotal))
            {
                return ObjResult<bool>.Error(false, "借贷不平衡！");
            }
            // Zero lines are dropped; in separate mode the 4103 line survives whenever toatlDebit
            // is nonzero.
            itemListModel = itemListModel.Where(p => p.BorrowTotal != 0 || p.LoanTotal != 0).ToList();
            // When neither voucher has a nonzero line, the period is still closed, outside any
            // transaction.
            if (itemListModel.Count == 0 && !(itemListModel_d?.Any(p => p.BorrowTotal != 0 || p.LoanTotal != 0) ?? false))
            {
                ClosingAccount(par);
                return new ObjResult<bool>(true);
            }
            try
            {
                DbManger.BizDb.Ado.BeginTran();
                // The first header is inserted only if it kept at least one line.
                if (itemListModel.Count > 0)
                {
                    DbManger.Insertable(indexModel);
                    DbManger.InsertableList(itemListModel);
                }
                //如果不结转至一个期间，贷方的生成一张凭证
                if (par.CarryForwardSeparately)
                {
                    // The second list is not zero-filtered, so it is written only when it holds
                    // the 4103 line plus at least one account line.
                    if ((itemListModel_d?.Count ?? 0) >= 2)
                    {
                        DbManger.Insertable(indexModel_d);
                        DbManger.InsertableList(itemListModel_d);
                    }
                }
                // Closing inside the transaction means a failure there also rolls back the
                // inserted vouchers.
                ClosingAccount(par);
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ex)
            {
                // Any exception undoes the vouchers and the closing, and its message is returned.
                DbManger.BizDb.Ado.RollbackTran();
                return new ObjResult<bool>(false)
                {
                    message = $"转接损益失败：{ex.Message}"
                };

            }
            return new ObjResult<bool>(true);
        }


        private void ClosingAccount(ProfitAndLossCarriedForwardDto par)
        {
            // Without the Closing flag only the vouchers are written.
            if (par.Closing)
            {
                //结账
                DbManger.Updateable<Ac_Bas_Period_Db>().SetColumns(p => p.IsCurrent == false).Where(p => p.Sid == par.Sid && p.IsCurrent).ExecuteCommand();
                if (par.FMonth == 12)
                {
                    //生成会计年度
                    CreateNextPeriod(par.FYear, par.FMonth, p => p.Sid == par.Sid);
                    var nextYear = (short)(par.FYear + 1);
                    // Flags the next January explicitly, which also covers a next year that
                    // already existed before this call.
                    DbManger.Updateable<Ac_Bas_Period_Db>().SetColumns(p => p.IsCurrent == true).Where(p => p.Sid == par.Sid && p.FYear == nextYear && p.FMonth == 1).ExecuteCommand();
                    // Drops the cached period for this Sid so later reads such as CachePeriod see
                    // the new current period.
                    CacheManager.InvalidPeriod(par.Sid);
                    return;
                }
                else
                {
                    // The next month in the same year becomes current; if no such row exists, no
                    // period stays current.
                    var fmonth = (byte)(par.FMonth + 1);
                    DbManger.Updateable<Ac_Bas_Period_Db>().SetColumns(p => p.IsCurrent == true).Where(p => p.Sid == par.Sid && p.FYear == par.FYear && p.FMonth == fmonth).ExecuteCommand();
                    CacheManager.InvalidPeriod(par.Sid);

                }
            }
        }

        /// <summary>
        /// 结账时生产下期会计年度期间
        /// </summary>
        public void CreateNextPeriod(short fyear, byte fmonth)
        {
            // With an always-true filter the existence check and the copy cover periods of every
            // Sid.
            CreateNextPeriod(fyear, fmonth, p => true);
        }

        private void CreateNextPeriod(short fyear, byte fmonth, Expression<Func<Ac_Bas_Period_Db, bool>> setFilter)
        {
            // Only the last month of a year triggers creation.
            if (fmonth != 12)
            {
                return;
            }
            // If any period of the next year already matches the filter, nothing is copied.
            var temp = DbManger.Queryable<Ac_Bas_Period_Db>().Where(setFilter).Where(p => p.FYear == fyear + 1).Any();
            if (temp)
            {
                return;
            }
            var oldPeriodList = DbManger.Queryable<Ac_Bas_Period_Db>().Where(setFilter).Where(p => p.FYear == fyear).ToList();
            fyear = (short)(fyear + 1);
            var newPeriodList = new List<Ac_Bas_Period_Db>();
            oldPeriodList.ForEach(x =>
            {
                var p = new Ac_Bas_Period_Db();
                p.Id = IdTools.NextId();
                p.Sid = x.Sid;
                p.FYear = fyear;
                p.FMonth = x.FMonth;
                p.FbeginData = x.FbeginData.AddYears(1);
                // New January rows start out current.
                p.IsCurrent = x.FMonth == 1;
                if (x.FMonth == 2)
                {
                    // A February ending on its last day keeps ending on its last day, so a 28-day
                    // end becomes 29 when the next year is a leap year; other ends just move one
                    // year.
                    if (x.FEndData.Day == DateTime.DaysInMonth(x.FYear, 2))
                    {
                        p.FEndData = new DateTime(fyear, 2, DateTime.DaysInMonth(fyear, 2));
                    }
                    else
                    {
                        p.FEndData = x.FEndData.AddYears(1);
                    }

                }
                else
                {
                    p.FEndData = x.FEndData.AddYears(1);
                }
                newPeriodList.Add(p);
            });
            // Runs without its own transaction; when reached from GenerateVoucher it falls inside
            // that method's transaction.
            DbManger.InsertableList(newPeriodList);

        }
    }
}
