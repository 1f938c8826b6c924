/*
 * Builds the bank statement ledger for one account (Caid) and date range. The ledger has an
 * opening balance row, the statement rows ordered by date and Id with a running balance, a
 * subtotal row after each day and a grand total row. GetList stores the query in a field;
 * DataProcessing then reads it through GetInitData and GetBillData, which run raw SQL, and writes
 * the finished list to the result field. When Cid is 9999 the amounts come from the base columns
 * across all Cid values; otherwise the Y columns of that Cid are used.
 */
using Ac.Business.Core.Extension;
using Ac.Core;
using Ac.IBusiness.Cashier.Business;
using Ac.Model;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using SqlSugar;

namespace Ac.Business.TypeS.Cashier.Business
{
    public class CashierAccountBillListQueryService : ICashierAccountBillListQueryService
    {
        /// <summary>
        /// DataProcessing fills this and GetList returns it; requestParameters must be set first
        /// because both query helpers read it.
        /// </summary>
        private List<CashierAccountBillListDto> result;
        private CashierAccountBillListQueryParams requestParameters;



        public List<CashierAccountBillListDto> GetList(CashierAccountBillListQueryParams par)
        {
            requestParameters = par;

            DataProcessing();

            return result;
        }

        private void DataProcessing()
        {
            var initData = GetInitData();
            var billData = GetBillData();

            // Ordering by date and then Id fixes the order in which the running balance is built
            // and decides which row closes each day.
            billData = billData.OrderBy(p => p.BusinessDate)
                .ThenBy(p => p.Id)
                .ToList();

            // Each row's balance is the previous balance minus BorrowTotal plus LoanTotal,
            // starting from the opening balance. Example: from an opening 100, a row with
            // BorrowTotal 30 gives 70, and a next row with LoanTotal 50 gives 120. The lookup
            // keeps billData's order, so billData[index++] is the row just computed and becomes
            // the previous balance for the next row.
            var total = initData;
            int index = 0;
            foreach (var list in billData.ToLookup(p => p.BusinessDate, p => p))
            {
                list.ToList().ForEach(p =>
                {
                    p.Total = total.Total - p.BorrowTotal + p.LoanTotal;
                    total = billData[index++];
                });
            }

            // Within each day, sorting by descending Id puts the day's last row at index 0; every
            // other row gets Id 0 and is dropped, leaving one closing balance per date.
            var lastData = billData.GroupBy(item => new { item.BusinessDate }, (key, group) => group.OrderByDescending(s => s.Id).Select((x, i) => new CashierAccountBillListDto()
                {
                    Id = (i == 0 ? x.Id : 0),
                    BusinessDate = x.BusinessDate,
                    Total = x.Total
                })).SelectMany(p => p).Where(p => p.Id != 0).ToList();

            // Sums BorrowTotal and LoanTotal per day; the join below adds that day's closing
            // balance.
            var dayTotal = billData.GroupBy(x => new { x.BusinessDate })
                .Select(s => new CashierAccountBillListDto()
                {
                    BusinessDate = s.Key.BusinessDate,
                    BorrowTotal = s.Sum(p => p.BorrowTotal),
                    LoanTotal = s.Sum(p => p.LoanTotal)
                }).ToList();


            // Id 999999999999999 sorts each subtotal after all statement rows of its day and marks
            // it as a summary row in the post-processing below.
            dayTotal = dayTotal.Join(lastData, day => day.BusinessDate, last => last.BusinessDate, (day, last) => new CashierAccountBillListDto()
            {
                BusinessDate = day.BusinessDate,
                Comment = "本日合计",
                Id = 999999999999999,
                BorrowTotal = day.BorrowTotal,
                LoanTotal = day.LoanTotal,
                Total = last.Total
            }).ToList();


            var sumTotal = new CashierAccountBillListDto()
            {
                Comment = "合计",
                BorrowTotal = dayTotal.Sum(p => p.BorrowTotal),
                LoanTotal = dayTotal.Sum(p => p.LoanTotal),
            };

            // dayTotal keeps billData's date order, so its last entry holds the closing balance of
            // the latest day; with no rows the grand total keeps the opening balance.
            sumTotal.Total = dayTotal.Count == 0
                ? initData.Total
                : dayTotal[dayTotal.Count - 1].Total;

            // The opening row comes first, then statement rows and subtotals interleaved by date
            // and Id, then the grand total last.
            result = new List<CashierAccountBillListDto>() { initData }
                .Union(billData.Union(dayTotal).OrderBy(p => p.BusinessDate).ThenBy(p => p.Id))
                .Union(new List<CashierAccountBillListDto>() { sumTotal }).ToList();

            //后续处理
            result.ForEach(x =>
            {
                // Only real statement rows get a date string and a period label, with the month
                // padded to two digits (FMonth 3 becomes "03" after the year). The opening row,
                // subtotals and grand total have Id 0 or the sentinel Id, so they get
                // AccountCheckState -1 instead.
                if (x.Id > 0 && x.Id < 999999999999999)
                {
                    x.BusinessDateStr = x.BusinessDate.Format("yyyy-MM-dd");
                    x.CashierPeriod = $"{x.FYear}{x.FMonth.ToString().PadLeft(2, '0')}";
                }
                else
                {
                    x.AccountCheckState = -1;
                }
                if (x.AccountCheckDate != null)
                {
                    x.AccountCheckDateStr = x.AccountCheckDate.Value.Format("yyyy-MM-dd");
                }

            });

            // Efullname, Bfullname, CreateName and ModifyName are filled from the matching ids,
            // and Bid is looked up as BasType.UserS.
            result.SetFullName(p => p.Eid, p => p.Efullname);
            result.SetFullName(p => p.Bid, p => p.Bfullname, BasType.UserS);

            result.SetFullName(p => p.CreateId, p => p.CreateName);
            result.SetFullName(p => p.ModifyId, p => p.ModifyName);
        }

        private CashierAccountBillListDto GetInitData()
        {
            //期初余额
            string sqlBankInitData = $@"SELECT  SUM(BankIniTotal{(requestParameters.Cid == 9999 ? "" : "Y")}) AS Total 
                FROM Ac_Bas_Cashier_Bank_Init  WHERE Caid = @Caid {(requestParameters.Cid == 9999 ? string.Empty : " AND Cid = @Cid")} ";
            string sqlBillData = $@"SELECT SUM(LoanTotal{(requestParameters.Cid == 9999 ? "" : "Y")}-BorrowTotal{(requestParameters.Cid == 9999 ? "" : "Y")}) AS Total
                FROM Ac_Bill_Cashier_Account  WHERE Caid = @Caid {(requestParameters.Cid == 9999 ? string.Empty : " AND Cid = @Cid")} AND BusinessDate < @DateStart";

            var pars = new
            {
                Caid = requestParameters.Caid,
                Cid = requestParameters.Cid,
                DateStart = requestParameters.DateStart.Format("yyyy-MM-dd")
            };
            var initResult = DbManger.Ado.SqlQuerySingle<CashierAccountBillListDto>(sqlBankInitData, pars);
            var billInitTotal = DbManger.Ado.SqlQuerySingle<CashierAccountBillListDto>(sqlBillData, pars);
            initResult.Comment = "期初余额";
            // Example: an initial amount of 500 and earlier rows netting -200 give an opening
            // Total of 300.
            initResult.Total = initResult.Total + billInitTotal.Total;

            return initResult;
        }

        private List<CashierAccountBillListDto> GetBillData()
        {
            // The chosen amount columns are always aliased to BorrowTotal and LoanTotal, so
            // DataProcessing reads the same properties for either variant.
            string sqlColort = $@" a.Id , a.BusinessDate , a.Eid , a.SettlementType , a.SettlementNo , a.Cid , a.Rate , a.Bid , 
                a.BorrowTotal{(requestParameters.Cid == 9999 ? "" : "Y")} as BorrowTotal, a.LoanTotal{(requestParameters.Cid == 9999 ? "" : "Y")} as LoanTotal , a.Comment , a.SourceType  , a.AccountCheckState , a.AccountCheckDate, a.CreateId,a.ModifyId,a.CreateDate,a.ModifyDate,
                period.FYear,period.FMonth ";

            StringBuilder sbWhere = new StringBuilder(2048);
            sbWhere.Append($" a.Caid = @Caid AND a.BusinessDate >= @DateStart AND a.BusinessDate <= @DateEnd ");
            sbWhere.AppendIf(requestParameters.SourceType != -1, " AND a.SourceType = @SourceType ");
            sbWhere.AppendIf(requestParameters.Cid != 9999, " AND a.Cid = @Cid ");

            sbWhere.AppendIf(requestParameters.SettlementType != -1, " AND a.SettlementType = @SettlementType ");
            // SettlementNo and Comment match anywhere in the text, because their parameters are
            // wrapped in % below.
            sbWhere.AppendIf(!requestParameters.SettlementNo.IsNullOrWhiteSpace(), " AND a.SettlementNo Like @SettlementNo");

            sbWhere.AppendIf(!requestParameters.Comment.IsNullOrWhiteSpace(), " AND a.Comment Like @Comment ");

            // The LEFT JOIN adds FYear and FMonth from the period whose begin and end dates
            // enclose the row's BusinessDate; a row with no matching period still appears, with
            // NULL period columns.
            var sql = $@"SELECT {sqlColort} FROM dbo.Ac_Bill_Cashier_Account a 
                LEFT JOIN Ac_Bas_Period period ON period.FbeginData <= a.BusinessDate and a.BusinessDate <= period.FEndData  WHERE {sbWhere} ";

            // Every parameter is passed even when its clause was not appended to the WHERE text.
            var pars = new
            {
                Caid = requestParameters.Caid,
                DateStart = requestParameters.DateStart.Format("yyyy-MM-dd"),
                DateEnd = requestParameters.DateEnd.Format("yyyy-MM-dd"),
                SourceType = requestParameters.SourceType,
                Cid = requestParameters.Cid,
                SettlementType = requestParameters.SettlementType,
                SettlementNo = "%" + requestParameters.SettlementNo + "%",
                Comment = "%" + requestParameters.Comment + "%",
            };

            var result = DbManger.Ado.SqlQuery<CashierAccountBillListDto>(sql, pars);

            return result;
        }

    }
}
