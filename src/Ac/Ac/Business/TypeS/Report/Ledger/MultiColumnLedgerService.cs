/*
 * Builds the multi-column ledger for an account and its descendants: an opening row, then each
 * entry in date and number order with a running balance. Subclasses decide the columns and which
 * column each entry falls in. The base class adds one decimal column per column, or a debit and
 * credit pair when direction is requested. The result pairs the DataTable with a caption for each
 * added column name.
 */
using Ac.Business.Core.Extension;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Business.TypeS.Report.Ledger
{
    /// <summary>
    /// 多栏账：科目 Aid（含其末级科目）期间内的凭证分录逐行列出，带期初行和余额，
    /// 每行的金额再按栏目（子类给出）分列；区分方向时每栏分借、贷两列
    /// </summary>
    public abstract class MultiColumnLedgerBase
    {
        /// <summary>
        /// Indexed by voucher Type, so Type 3 with VoucherNo 12 is shown as 付_12; a Type outside 0
        /// to 4 throws.
        /// </summary>
        private readonly string[] VoucherType = new string[] { "", "记", "收", "付", "转" };

        protected MultiColumnLedgerQueryParams par;

        /// <summary>
        /// 所选科目
        /// </summary>
        protected Ac_Bas_Account_Dto Atype;

        /// <summary>
        /// 所选科目及其全部下级科目
        /// </summary>
        protected List<Ac_Bas_Account_Dto> Accounts;

        /// <summary>
        /// 分录的栏目：栏目 Id 与栏目名称
        /// </summary>
        protected abstract List<KeyValuePair<int, string>> GetColumns(List<MultiColumnLedgerListDto> rows);

        /// <summary>
        /// 分录所在栏目的 Id
        /// </summary>
        protected abstract int GetColumnId(MultiColumnLedgerListDto row);

        public object GetData(MultiColumnLedgerQueryParams par)
        {
            this.par = par;
            // Takes every account in the same account set whose TypeId starts with the selected
            // one's TypeId, the selected account included; an unknown Aid gives an empty list.
            this.Accounts = DbManger.Ado.SqlQuery<Ac_Bas_Account_Dto>(@"SELECT c.Id, c.TypeId, c.ParId, c.SonNum, c.UserCode, c.FullName, c.Direction
                FROM dbo.Ac_Bas_Account c JOIN dbo.Ac_Bas_Account t ON t.Id = @aid AND c.Sid = t.Sid AND left(c.TypeId, LEN(t.TypeId)) = t.TypeId
                ORDER BY c.UserCode", new { aid = par.Aid });
            this.Atype = Accounts.FirstOrDefault(p => p.Id == par.Aid);
            if (Atype == null)
            {
                throw new Exception("科目不存在");
            }

            var rows = GetBillCurrentData();
            var init = new MultiColumnLedgerListDto { Comment = "期初", Direction = Atype.Direction, BalanceTotal = GetInitTotal() };
            var previous = init;
            for (int i = 0; i < rows.Count; i++)
            {
                var current = rows[i];
                current.SortId = i + 1;
                current.VoucherNoStr = $"{VoucherType[current.Type]}_{current.VoucherNo}";
                current.Direction = Atype.Direction;
                // Each balance builds on the previous row, starting from the opening row. For a
                // debit account with an opening balance of 1000, a debit of 200 gives 1200, and a
                // following credit of 50 gives 1150.
                current.BalanceTotal = previous.BalanceTotal + NormalTotal(current.DetailBorrowTotal, current.DetailLoanTotal);
                previous = current;
            }

            // GetColumns runs before any GetColumnId call, which MultiColumnLedgerService needs
            // because GetColumns fills its sons list.
            var columns = GetColumns(rows);
            // The code relies on the opening row being row 0, so rows[i] sits at data row i + 1,
            // and the added amount columns stay DBNull on the opening row.
            var data = new[] { init }.Concat(rows).ToDataTable();
            var captions = new Dictionary<string, string>();
            foreach (var column in columns)
            {
                foreach (var side in par.Direction ? new[] { "_Borrow", "_Loan" } : new[] { string.Empty })
                {
                    // With direction, column Key 15 gives C15_Borrow captioned (借) and C15_Loan
                    // captioned (贷); without direction, it gives just C15.
                    string name = "C" + column.Key + side;
                    data.Columns.Add(name, typeof(decimal));
                    captions[name] = column.Value + (side == "_Borrow" ? "(借)" : side == "_Loan" ? "(贷)" : string.Empty);
                }
            }
            for (int i = 0; i < rows.Count; i++)
            {
                var row = data.Rows[i + 1];
                foreach (var column in columns)
                {
                    // An entry fills only the column its GetColumnId returns and gets 0 in all
                    // others; an Id that matches no column leaves it at 0 everywhere.
                    bool inColumn = GetColumnId(rows[i]) == column.Key;
                    if (par.Direction)
                    {
                        row["C" + column.Key + "_Borrow"] = inColumn ? rows[i].DetailBorrowTotal : 0;
                        row["C" + column.Key + "_Loan"] = inColumn ? rows[i].DetailLoanTotal : 0;
                    }
                    else
                    {
                        row["C" + column.Key] = inColumn ? NormalTotal(rows[i].DetailBorrowTotal, rows[i].DetailLoanTotal) : 0;
                    }
                }
            }
            return new MultiColumnLedgerResultDto { Columns = captions, Data = data };
        }

        /// <summary>
        /// 按科目方向的发生额：借方科目为借减贷，贷方科目为贷减借
        /// </summary>
        private decimal NormalTotal(decimal borrow, decimal loan)
        {
            // Direction false computes debit minus credit, the same sign rule GetInitTotal uses
            // when @direction is 0.
            return Atype.Direction ? loan - borrow : borrow - loan;
        }

        private string BillStateWhere()
        {
            // BillState 3 is always included, and 0 is added when IncludeUnbookkeptVouchers is
            // set; the opening query and the period query share this filter.
            return par.IncludeUnbookkeptVouchers ? " a.BillState IN (0,3) " : " a.BillState = 3 ";
        }

        /// <summary>
        /// 期初余额：末级科目的期初数加上开始日期前的凭证发生额
        /// </summary>
        private decimal GetInitTotal()
        {
            // Only leaf accounts (SonNum 0) under the TypeId prefix are summed, for both initial
            // amounts and earlier vouchers, and ISNULL turns an empty sum into 0.
            return DbManger.Ado.GetDecimal($@"
                SELECT ISNULL((SELECT SUM(i.IniTotal) FROM dbo.Ac_Bas_Finance_Init i JOIN dbo.Ac_Bas_Account d ON d.Id = i.Aid
                    WHERE d.Sid = @sid AND left(d.TypeId, LEN(@typeId)) = @typeId AND d.SonNum = 0), 0)
                + ISNULL((SELECT SUM(CASE WHEN @direction = 0 THEN b.BorrowTotal - b.LoanTotal ELSE b.LoanTotal - b.BorrowTotal END)
                    FROM dbo.Ac_Bill_Voucher_Index a JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid JOIN dbo.Ac_Bas_Account d ON d.Id = b.Aid
                    WHERE a.Sid = @sid AND a.BillDate < @billDateStart AND {BillStateWhere()} AND a.RedState = 0
                    AND left(d.TypeId, LEN(@typeId)) = @typeId AND d.SonNum = 0), 0)",
                new { sid = par.Sid, typeId = Atype.TypeId, direction = Atype.Direction, billDateStart = par.BillDateStart.Date });
        }

        /// <summary>
        /// 期间内的凭证分录
        /// </summary>
        private List<MultiColumnLedgerListDto> GetBillCurrentData()
        {
            // The inner join to Ac_Bas_Period drops entries whose date falls in no period; both
            // date bounds are inclusive, and BillDate comes back as a yyyy-mm-dd string.
            var rows = DbManger.Ado.SqlQuery<MultiColumnLedgerListDto>($@"
                SELECT c.FYear, c.FMonth, a.Id AS VoucherId, CONVERT(VARCHAR(10), a.BillDate, 120) BillDate, a.VoucherNo, a.[Type], b.Comment,
                    b.Aid, b.Bid, b.Did, b.Eid, b.Brid, b.Pid, b.Cid, b.Rate, b.Qty AS DetailQty, b.Total AS DetailTotal,
                    b.BorrowTotal AS DetailBorrowTotal, b.LoanTotal AS DetailLoanTotal
                FROM dbo.Ac_Bill_Voucher_Index a
                JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid
                JOIN dbo.Ac_Bas_Period c ON a.BillDate BETWEEN c.FbeginData AND c.FEndData AND c.Sid = a.Sid
                JOIN dbo.Ac_Bas_Account d ON d.Id = b.Aid
                WHERE a.Sid = @sid AND a.BillDate BETWEEN @billDateStart AND @billDateEnd AND {BillStateWhere()} AND a.RedState = 0
                    AND left(d.TypeId, LEN(@typeId)) = @typeId AND d.SonNum = 0
                ORDER BY a.BillDate ASC, a.VoucherNo ASC",
                new { sid = par.Sid, billDateStart = par.BillDateStart.Date, billDateEnd = par.BillDateEnd.Date, typeId = Atype.TypeId });
            rows.SetFullName(p => p.Bid, p => p.bfullname, BasType.Btype);
            rows.SetFullName(p => p.Did, p => p.dfullname, BasType.Dtype);
            rows.SetFullName(p => p.Eid, p => p.efullname, BasType.Etype);
            rows.SetFullName(p => p.Brid, p => p.brfullname, BasType.Ptype);
            return rows;
        }
    }

    /// <summary>
    /// 多栏账（按科目账簿级次）：每个直接下级科目一栏，末级科目的分录记入其所属的下级科目栏；科目无下级时只有它自己一栏
    /// </summary>
    public class MultiColumnLedgerService : MultiColumnLedgerBase, IMultiColumnLedgerService
    {
        private List<Ac_Bas_Account_Dto> sons;

        protected override List<KeyValuePair<int, string>> GetColumns(List<MultiColumnLedgerListDto> rows)
        {
            // Child accounts are those whose ParId equals the selected account's TypeId; a leaf
            // selection gets itself as the only column.
            sons = Accounts.Where(p => p.ParId == Atype.TypeId).ToList();
            if (sons.Count == 0)
            {
                sons.Add(Atype);
            }
            return sons.Select(p => new KeyValuePair<int, string>(p.Id, p.UserCode + " " + p.FullName)).ToList();
        }

        protected override int GetColumnId(MultiColumnLedgerListDto row)
        {
            string typeId = Accounts.First(p => p.Id == row.Aid).TypeId;
            // The entry's account TypeId is matched by prefix, so an entry on a grandchild account
            // lands in the column of the child it descends from; the result is 0 when no child
            // matches.
            return sons.FirstOrDefault(p => typeId.StartsWith(p.TypeId))?.Id ?? 0;
        }
    }
}
