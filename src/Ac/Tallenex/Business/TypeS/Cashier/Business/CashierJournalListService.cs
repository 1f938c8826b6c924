/*
 * Builds a cashier journal listing for one cash account and date range: an opening-balance row,
 * the journal rows with a running balance, a subtotal row per business date and a final total row.
 * GetList stores the query parameters in a field and runs DataProcessing. DataProcessing calls
 * GetInitData and GetBillData for the SQL reads, then computes balances, adds the summary rows,
 * formats display strings and fills name columns. A Cid of 9999 drops the Cid filter from the
 * queries and zeroes all Y amounts in the output.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ac.IBusiness.Cashier.Business;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using Ac.Business.Core.Extension;

namespace Tallenex.Business.TypeS.Cashier.Business
{
    public class CashierJournalListService : ICashierJournalListService
    {
        /// <summary>
        /// Both fields are per-call state shared across the methods, so concurrent GetList calls on
        /// one instance would overwrite each other.
        /// </summary>
        private List<CashierJournalLisDto> result;
        private CashierJournalListQueryParams requestParameters;

        public List<CashierJournalLisDto> GetList(CashierJournalListQueryParams par)
        {
            // The parameters must be stored before DataProcessing runs, since both query methods
            // read them from this field.
            this.requestParameters = par;
            this.DataProcessing();
            return result;
        }


        private void DataProcessing()
        {
            // The opening row is fetched first because its Total and TotalY seed the running
            // balance.
            CashierJournalLisDto init = this.GetInitData();
            List<CashierJournalLisDto> billDatas = this.GetBillData();
            //流水账按日期，ID排序
            billDatas = billDatas.OrderBy(p => p.BusinessDate).ThenBy(p => p.Id).ToList();
            // prev holds the row whose balance carries into the next one, starting at the opening
            // row. Example: opening Total 100, then a row with Borrow 50 and Loan 20 gives 130,
            // and a following row with Loan 30 gives 100.
            var prev = init;
            int i = 0;
            // Because billDatas is already sorted, the lookup yields its groups and their rows in
            // list order, so billDatas[i] is the current row; the balance carries across days
            // instead of restarting per date.
            foreach (var days in billDatas.ToLookup(p => p.BusinessDate, p => p))
            {
                foreach (var day in days.ToList())
                {
                    day.Total = prev.Total + day.BorrowTotal - day.LoanTotal;
                    day.TotalY = prev.TotalY + day.BorrowTotalY - day.LoanTotalY;
                    prev = billDatas[i++];
                }
            }
            //每日最后一行
            var first = billDatas.GroupBy(item => new { BusinessDate = item.BusinessDate }, (key, group) => group.OrderByDescending(s => s.Id).Select((x, index) => new CashierJournalLisDto { Id = index == 0 ? x.Id : 0, BusinessDate = x.BusinessDate, Total = x.Total, TotalY = x.TotalY })).SelectMany(p => p).Where(p => p.Id != 0).ToList();
            //每日合计
            var last = (from x in billDatas group x by new { BusinessDate = x.BusinessDate } into x select new CashierJournalLisDto { BusinessDate = x.Key.BusinessDate, BorrowTotal = x.Sum(p => p.BorrowTotal), BorrowTotalY = x.Sum(p => p.BorrowTotalY), LoanTotal = x.Sum(p => p.LoanTotal), LoanTotalY = x.Sum(p => p.LoanTotalY) }).ToList();
            // Each day's sums are joined to that date's last row, so the subtotal shows the day's
            // closing balance. The large sentinel Id sorts it after the day's real rows and keeps
            // it out of the per-row formatting below. In the example, the subtotal has Borrow 50,
            // Loan 50 and Total 100.
            last = (from day in last join g in first on day.BusinessDate equals g.BusinessDate select new CashierJournalLisDto
            {
                BusinessDate = day.BusinessDate,
                Remark = "本日合计",
                Id = 999999999999999L,
                BorrowTotal = day.BorrowTotal,
                BorrowTotalY = day.BorrowTotalY,
                LoanTotal = day.LoanTotal,
                LoanTotalY = day.LoanTotalY,
                Total = g.Total,
                TotalY = g.TotalY
            }).ToList();

            // The grand total sums the daily subtotals; its balance is the last subtotal's, or the
            // opening balance when the range has no rows.
            CashierJournalLisDto totalRow = new CashierJournalLisDto
            {
                Remark = "合计",
                BorrowTotal = last.Sum(p => p.BorrowTotal),
                BorrowTotalY = last.Sum(p => p.BorrowTotalY),
                LoanTotal = last.Sum(p => p.LoanTotal),
                LoanTotalY = last.Sum(p => p.LoanTotalY),
            };
            //最后一行为合计需要特殊处理
            totalRow.TotalY = last.Count == 0 ? init.TotalY : last[last.Count - 1].TotalY;
            totalRow.Total = last.Count == 0 ? init.Total : last[last.Count - 1].Total;

            // Ordering by date then Id places each subtotal after its day; the opening row goes
            // first and the total row last.
            this.result = (new List<CashierJournalLisDto> { init }.Union(billDatas.Union(last).OrderBy(p => p.BusinessDate).ThenBy(p => p.Id)).Union(new List<CashierJournalLisDto> { totalRow })).ToList();


            // The Y amounts are cleared on every row, summary rows included.
            if (this.requestParameters.Cid == 9999)
            {
                result.ForEach(x =>
                {
                    x.BorrowTotalY = 0;
                    x.LoanTotalY = 0;
                    x.TotalY = 0;
                });

            }
            this.result.ForEach(x =>
            {
                // Ids between zero and the sentinel mark real journal rows. The opening and total
                // rows keep the default Id and, like subtotals, get no date, period or voucher
                // text. In the period, the month is padded to two digits, so month 3 becomes 03.
                string[] stype = new string[] { "", "记", "收", "付", "转" };
                if (x.Id > 0 && x.Id < 999999999999999L)
                {
                    x.BusinessDateStr = x.BusinessDate.Format("yyyy-MM-dd");
                    x.CashierPeriod = string.Format("{0}{1}", x.FYear, x.FMonth.ToString().PadLeft(2, '0'));
                    // Type indexes stype and is selected only when the voucher table is joined.
                    // Under the None filter VoucherId is forced to 0, so this text stays empty.
                    x.VoucherNoStr = x.VoucherId <= 0 ? string.Empty : string.Format("{0}_{1}", stype[x.Type], x.VoucherNo);
                }
                if (x.SettlementDate.HasValue)
                {
                    x.SettlementDateStr = x.SettlementDate.Value.Format("yyyy-MM-dd");
                }
            });

            // Name columns are filled after all rows exist, so the summary rows are passed too,
            // with their ids left at defaults.
            this.result.SetFullName(p => p.Did, p => p.Dfullname, BasType.Dtype);
            this.result.SetFullName(p => p.Eid, p => p.Efullname, BasType.Etype);
            this.result.SetFullName(p => p.Bid, p => p.Bfullname, BasType.Batch);
            this.result.SetFullName(p => p.Aid, p => p.Afullname, BasType.Atype);
            this.result.SetFullName(p => p.CreateId, p => p.CreateName, BasType.Etype);
            this.result.SetFullName(p => p.ModifyId, p => p.ModifyName, BasType.Etype);
        }


        /// <summary>
        /// 获取期初余额
        /// </summary>
        /// <returns></returns>
        private CashierJournalLisDto GetInitData()
        {
            // The initial amounts come from the account init table, filtered by Cid unless it is
            // 9999.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendFormat(@"SELECT  SUM(IniTotal) AS Total , SUM(IniTotalY) AS TotalY  
                FROM Ac_Bas_Cashier_Account_Init  WHERE Caid = @Caid {0} ", requestParameters.Cid != 9999 ? " AND Cid = @Cid" : string.Empty);

            // The net of all journal rows dated before the start date is added to the initial
            // amounts to give the opening balance.
            string strSqlBill = string.Format(@"SELECT SUM(BorrowTotal-LoanTotal) AS Total,SUM(BorrowTotalY-LoanTotalY) AS TotalY 
                FROM Ac_Bill_Cashier_Journal  WHERE Caid = @Caid {0} AND BusinessDate < @DateStart", requestParameters.Cid != 9999 ? " AND Cid = @Cid" : string.Empty);

            var par = new { Caid = requestParameters.Caid, Cid = requestParameters.Cid, DateStart = requestParameters.DateStart.Format("yyyy-MM-dd") };
            // Both queries share one parameter object; the second result is added into the first,
            // which becomes the opening row.
            var model = DbManger.Ado.SqlQuerySingle<CashierJournalLisDto>(strSql.ToString(), par);
            var model1 = DbManger.Ado.SqlQuerySingle<CashierJournalLisDto>(strSqlBill, par);
            model.Remark = "期初余额";
            model.Total = model.Total + model1.Total;
            model.TotalY = model.TotalY + model1.TotalY;
            return model;
        }

        private List<CashierJournalLisDto> GetBillData()
        {
            // The voucher Type and number are selected only when the voucher table is joined
            // below.
            StringBuilder fileds = new StringBuilder();
            fileds.AppendFormat(@" a.Id, a.BusinessDate, a.SettlementDate ,a.Remark, a.Comment, a.Cid, a.Rate, a.BorrowTotal,a.LoanTotal,a.BorrowTotalY,a.LoanTotalY,
            a.Comment,a.Eid,a.Did,a.Bid,a.Aid,a.SettlementType,a.SettlementNo,a.SettlementDate,a.SourceType,a.VoucherId,a.CreateId,a.ModifyId,a.CreateDate,a.ModifyDate,
            period.FYear,period.FMonth {0}", requestParameters.VoucherRelation != (int)Common.Cashier.Enum.VoucherRelationFilter.None ? ",voucher.[Type],voucher.VoucherNo" : string.Empty);


            // Adjust matches source types 2 and 3 together, and any other value except All filters
            // on the exact source type. The None voucher filter keeps only rows without a voucher.
            StringBuilder where = new StringBuilder(2048);
            where.Append(" a.Sid = @Sid AND a.Caid = @Caid AND a.BusinessDate >= @DateStart AND a.BusinessDate <= @DateEnd ");
            where.AppendIf(requestParameters.SourceType != (int)Common.Enum.FilterSource.All && requestParameters.SourceType != (int)Common.Cashier.Enum.JournalSourceType.Adjust, " AND a.SourceType = @SourceType ");
            where.AppendIf(requestParameters.SourceType == (int)Common.Cashier.Enum.JournalSourceType.Adjust, " AND a.SourceType IN (2,3) ");
            where.AppendIf(requestParameters.Cid != 9999, " AND a.Cid = @Cid");
            where.AppendIf(!requestParameters.SettlementDate.IsNullOrWhiteSpace(), " AND a.SettlementDate = @SettlementDate");
            where.AppendIf(!requestParameters.SettlementNo.IsNullOrWhiteSpace(), " AND a.SettlementNo Like @SettlementNo");
            where.AppendIf(!requestParameters.Remark.IsNullOrWhiteSpace(), " AND a.Remark Like @Remark");
            where.AppendIf(!requestParameters.Comment.IsNullOrWhiteSpace(), " AND a.Comment Like @Comment");
            where.AppendIf(requestParameters.VoucherRelation == (int)Common.Cashier.Enum.VoucherRelationFilter.None, " AND a.VoucherId = 0");


            // The period is the one whose date range contains BusinessDate; the left join keeps
            // rows that fall outside any period.
            string joinSql = string.Format(" LEFT JOIN Ac_Bas_Period period ON period.FbeginData <= a.BusinessDate and a.BusinessDate <= period.FEndData ");

            // Unassociated uses a LEFT join; the other non-None filters use an inner join, which
            // drops rows with no matching voucher.
            if (requestParameters.VoucherRelation != (int)Common.Cashier.Enum.VoucherRelationFilter.None)
            {
                joinSql += string.Format(" {0} JOIN Ac_Bill_Voucher_Index voucher ON a.VoucherId = voucher.Id ",
                requestParameters.VoucherRelation == (int)Common.Cashier.Enum.VoucherRelationFilter.Unassociated ? " LEFT " : string.Empty);

            }


            string sql = string.Format("SELECT {0} FROM dbo.Ac_Bill_Cashier_Journal a {1} WHERE {2} ", fileds, joinSql, where);

            // A Sid of 0 falls back to the journal-list setting id. The Like values are wrapped in
            // percent signs for substring matching and are bound even when their condition is not
            // added.
            var par = new
            {
                Sid = requestParameters.Sid == 0 ? (int)Tallenex.Common.Enum.SettingId.CashierJournalList : requestParameters.Sid,
                Caid = requestParameters.Caid,
                DateStart = requestParameters.DateStart.Format("yyyy-MM-dd"),
                DateEnd = requestParameters.DateEnd.Format("yyyy-MM-dd"),
                SourceType = requestParameters.SourceType,
                Cid = requestParameters.Cid,
                SettlementDate = requestParameters.SettlementDate,
                SettlementNo = "%" + requestParameters.SettlementNo + "%",
                Remark = "%" + requestParameters.Remark + "%",
                Comment = "%" + requestParameters.Comment + "%",
            };
            return DbManger.Ado.SqlQuery<CashierJournalLisDto>(sql, par);
        }
    }
}
