/*
 * Produces an account summary report: debit and credit totals per account and voucher counts per
 * type over a date range. GetReportData stores the parameters in a field and calls GetAccountInfo.
 * That method loads the accounts in range, indents names by level, links parents to their leaf
 * accounts and builds sonAid, the comma-separated id list both SQL statements filter on. Totals
 * are read per leaf, parents are summed in memory, and rows are matched to the account list,
 * filtered, sorted by code and closed with a total row. State passes between the methods through
 * fields, so one instance serves one call at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.Enum.Bill;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Model.Report.FormulaReport;

namespace Ac.Business.TypeS.Report.Ledger
{
    /// <summary>
    /// 科目汇总表
    /// </summary>
    public class VoucherSummaryListService : IVoucherSummaryListService
    {
        /// <summary>
        /// 参数类
        /// </summary>
        private VoucherSummaryListQueryParams par;
        /// <summary>
        /// 子集科目Id
        /// </summary>
        private string sonAid = string.Empty;
        /// <summary>
        /// 明细科目信息
        /// </summary>
        private Dictionary<int, AccountInfo> dicAllAtype;

        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="par">参数</param>
        /// <returns></returns>
        public VoucherSummaryReportDto GetReportData(VoucherSummaryListQueryParams par)
        {
            // Set before GetAccountInfo, which reads it.
            this.par = par;
            // This must run before the SQL is built, which takes its IN list from sonAid, or NULL
            // when that is empty so no line matches. The first statement counts distinct vouchers
            // and attachments per type, and the second sums debit and credit per account. Both
            // keep RedState 0 and BillState 3, or 0 and 3 when IncludeUnbookkeptVouchers is set,
            // and they drop SourceType 2 unless IncludingProfitVoucher is set. For Cid, -1 applies
            // no filter, a value above 1 matches itself, and any other value matches 0 or 1.
            this.GetAccountInfo();
            //统计凭证数量
            string countSql = string.Format(@"select a.[Type] as VoucherType,COUNT(1) CountVoucher, 
                                        SUM(AttachCount) CountAttach from Ac_Bill_Voucher_Index a join(
                                        select DISTINCT b.Id
                                        from Ac_Bill_Voucher_Index b join Ac_Bill_Voucher_Item c on b.Id = c.Mid
                                        where b.BillDate between @startDate and @endDate and b.BillState {0} AND b.RedState = 0 {1} {2} and c.Aid in ({3})) t
                                        on a.Id = t.Id group by a.[Type];
                select c.Aid,SUM(c.BorrowTotal)BorrowTotal,SUM(c.LoanTotal)LoanTotal 
                from Ac_Bill_Voucher_Index b join Ac_Bill_Voucher_Item c on b.Id = c.Mid
                where b.BillDate between @startDate and @endDate and b.BillState {0} AND b.RedState = 0 {1} {2} and c.Aid in ({3})
                group by c.Aid",
                par.IncludeUnbookkeptVouchers ? " in (0, 3)" : " = 3 ",
                par.IncludingProfitVoucher ? string.Empty : " AND b.SourceType != 2 ",
                par.Cid != -1 ? (par.Cid > 1) ? " AND c.Cid = " + par.Cid.ToString() : " AND c.Cid In (0,1) " : string.Empty,
                string.IsNullOrEmpty(sonAid) ? "NULL" : sonAid);
            //执行SQL
            var result = DbManger.Ado.SqlQuery<VoucherSummaryReportDto, VoucherSummaryListDto>(countSql, new
            {
                startDate = par.BillDateStart.Format("yyyy-MM-dd"),
                endDate = par.BillDateEnd.Format("yyyy-MM-dd"),
            });

            // Item1 holds the per-type counts from the first statement, and Item2 holds the
            // per-account sums from the second.
            var countInduceWorks = result.Item1;

            var dto = new VoucherSummaryReportDto();
            foreach (var item in countInduceWorks)
            {
                // Types outside these four get no separate count but still add to CountVoucher
                // below.
                if (item.VoucherType == BillVoucherType.Remember)
                {
                    dto.CountJi = item.CountVoucher;
                }
                else if (item.VoucherType == BillVoucherType.Collect)
                {
                    dto.CountShou = item.CountVoucher;
                }
                else if (item.VoucherType == BillVoucherType.Pay)
                {
                    dto.CountFu = item.CountVoucher;
                }
                else if (item.VoucherType == BillVoucherType.Turn)
                {
                    dto.CountZhuan = item.CountVoucher;
                }
            }
            dto.CountVoucher = countInduceWorks.Sum(p => p.CountVoucher);
            dto.CountAttach = countInduceWorks.Sum(p => p.CountAttach);

            var list_index = result.Item2;

            // The grand total is taken before parent roll-ups are appended, and the SQL rows cover
            // leaf accounts only, so no amount is counted twice.
            VoucherSummaryListDto dto_sum = new VoucherSummaryListDto
            {
                UserCode = "合计",
                BorrowTotal = list_index.Sum(p => p.BorrowTotal),
                LoanTotal = list_index.Sum(p => p.LoanTotal)
            };

            //不显示末级科目时，取得所有子集科目并汇总
            if (par.DisplayEndLevelAccount == false)
            {
                // Each parent gets one extra row summing its ChildNodeIds; for example, leaves 11
                // and 12 with debits of 100 and 50 give the parent a BorrowTotal of 150.
                List<VoucherSummaryListDto> list_add = new List<VoucherSummaryListDto>();
                foreach (AccountInfo item in dicAllAtype.Values.Where(p => p.SonNum > 0))
                {
                    var addItem = new VoucherSummaryListDto
                    {
                        Aid = item.Id,
                        UserCode = item.UserCode,
                        FullName = item.FullName,
                        SonNum = item.SonNum,
                        BorrowTotal = list_index.Where(p => item.ChildNodeIds.Contains(p.Aid)).Sum(p => p.BorrowTotal),
                        LoanTotal = list_index.Where(p => item.ChildNodeIds.Contains(p.Aid)).Sum(p => p.LoanTotal)
                    };
                    // SonHasData is also true when a child had lines that net to zero, so such
                    // parents survive the zero filter below.
                    if (addItem.BorrowTotal != decimal.Zero || addItem.LoanTotal != decimal.Zero)
                    {
                        addItem.SonHasData = true;
                    }
                    else
                    {
                        addItem.SonHasData = list_index.Any(p => item.ChildNodeIds.Contains(p.Aid));
                    }

                    list_add.Add(addItem);
                }
                list_index = list_index.Concat(list_add).ToList();
            }

            // This is a left join of the account list to the data rows: accounts without data pair
            // with a blank DTO that has zero totals. Shown accounts are the leaves when
            // DisplayEndLevelAccount is set, and otherwise any account up to ATypeGradeEnd.
            dto.ReportData = dicAllAtype.Values.GroupJoin(list_index, item => item.Id, data => data.Aid,
                     (item, table1) => new { item, table1 })
                .SelectMany(a => a.table1.DefaultIfEmpty(new VoucherSummaryListDto()), (a, data) => new { a, data })
                .Where(a => this.par.DisplayEndLevelAccount ? a.a.item.SonNum == 0 : a.a.item.Leveal <= this.par.ATypeGradeEnd)
                .OrderBy(a => a.a.item.UserCode)
                .Select(a => new VoucherSummaryListDto
                {
                    Aid = a.a.item.Id,
                    UserCode = a.a.item.UserCode,
                    FullName = a.a.item.FullName,
                    SonNum = a.a.item.SonNum,
                    BorrowTotal = a.data.BorrowTotal,
                    LoanTotal = a.data.LoanTotal,
                    SonHasData = a.data.SonHasData
                }).ToList();

            // Accounts with no lines and zero totals are removed unless the caller asked to see
            // them.
            if (par.ShowAccountsWithTotalData == false)
            {
                dto.ReportData = dto.ReportData.Where(p => p.SonHasData == true || p.BorrowTotal != decimal.Zero || p.LoanTotal != decimal.Zero).ToList();
            }

            // Added after filtering and sorting, so the total row is always last and is kept even
            // when it is zero.
            dto.ReportData.Add(dto_sum);

            return dto;
        }

        /// <summary>
        /// 取得科目信息
        /// </summary>
        private void GetAccountInfo()
        {
            StringBuilder sqlBuilder = new StringBuilder(2048);
            // Only accounts with Sid 2 and a non-empty UserCode are loaded.
            sqlBuilder.Append("SELECT Id ,FullName ,TypeId ,UserCode ,SonNum ,Leveal FROM dbo.Ac_Bas_Account WHERE Sid = 2 AND UserCode !=''");

            // An AccountType of 0 applies no type filter.
            sqlBuilder.AppendIf(this.par.AccountType != 0, $" AND [Type] = {(int)this.par.AccountType}");
            // 显示上级科目时，结束级次以下的末级科目也要取出，用于汇总上级科目；结束级次在显示时再过滤
            sqlBuilder.Append($"{(this.par.DisplayEndLevelAccount ? $" AND SonNum = 0 AND Leveal <= {this.par.ATypeGradeEnd} " : string.Empty)} AND Leveal >= {this.par.ATypeGradeStart} ");
            sqlBuilder.AppendIf(!StringExtension.IsNullOrEmpty(this.par.UserCodeStart), " AND UserCode >= @UserCodeStart");
            sqlBuilder.AppendIf(!StringExtension.IsNullOrEmpty(this.par.UserCodeEnd), " AND UserCode < @UserCodeEnd");

            // Both code parameters are bound even when their clause is absent; a null start
            // becomes an empty string.
            List<AccountInfo> list = DbManger.SqlQueryable<AccountInfo>(sqlBuilder.ToString())
                .AddParameters(new
                {
                    UserCodeStart = this.par.UserCodeStart ?? string.Empty,
                    UserCodeEnd = StringExtension.IsNullOrEmpty(this.par.UserCodeEnd) ? string.Empty : this.par.UserCodeEnd.EndAddOne()
                }).ToList();

            if (this.par.DisplayEndLevelAccount == false)
            {
                // ChildNodeIds is filled only in this mode, which is the only mode that reads it;
                // for example, a parent with TypeId 01 collects leaves 0101 and 010203.
                foreach (AccountInfo item in list.Where(p => p.SonNum > 0))
                {
                    // Leaves are matched to a parent by a TypeId prefix. Only leaves that were
                    // loaded by the same start level and code filters are included, at any depth.
                    item.ChildNodeIds = list.Where(p => p.SonNum == 0  && p.TypeId.StartsWith(item.TypeId)).Select(p => p.Id).ToArray();
                }
            }

            // Names are indented only when more than one level is shown. The start level gets no
            // prefix, the next level 3 spaces, and each further level 4 more.
            if (this.par.ATypeGradeStart != this.par.ATypeGradeEnd)
            {
                string[] spacelist = this.GetSpaceArray();

                list.Fill(x =>
                {
                    // In roll-up mode, leaves loaded below ATypeGradeEnd fall outside this range
                    // and keep their names unindented, which also keeps the index inside
                    // spacelist.
                    if (x.Leveal >= this.par.ATypeGradeStart && x.Leveal <= this.par.ATypeGradeEnd)
                    {
                        x.FullName = spacelist[x.Leveal - this.par.ATypeGradeStart] + x.FullName;
                    }
                });
            }

            this.dicAllAtype = list.ToDictionary(p => p.Id, p => p);
            // Only leaves go into the SQL filter. In end-level mode every loaded account already
            // has SonNum 0, so parent lines are never summed directly.
            this.sonAid = string.Join(",", (this.par.DisplayEndLevelAccount ? list : list.Where(p => p.SonNum == 0)).Select(p => p.Id));
        }

        /// <summary>
        /// 取得级次空格数组
        /// </summary>
        /// <returns></returns>
        private string[] GetSpaceArray()
        {
            // GetAccountInfo calls this only when start and end differ, so this branch is not
            // reached from there.
            if (this.par.ATypeGradeStart == this.par.ATypeGradeEnd)
            {
                return new string[] { string.Empty };
            }

            // The table covers nine levels counted from the start level, so ATypeGradeEnd minus
            // ATypeGradeStart must be at most 8.
            string[] block_comment = new string[]
            {
                       string.Empty,
                        "   ",             //3
                        "       ",         //7
                        "           ",     //11
                        "               ", //15
                        "                   ",//19
                        "                       ", //23
                        "                           ", //27
                        "                               " //31
            };

            // Entry k is block_comment[k], so the result is the first end - start + 1 entries of
            // the table; for example, start 2 and end 4 give "", 3 spaces and 7 spaces.
            List<string> s_List = new List<string>(this.par.ATypeGradeEnd - this.par.ATypeGradeStart + 1);
            for (int i = this.par.ATypeGradeStart; i <= this.par.ATypeGradeEnd; i++)
            {
                s_List.Add(block_comment[i - this.par.ATypeGradeStart]);
            }
            return s_List.ToArray();
        }

    }



}
