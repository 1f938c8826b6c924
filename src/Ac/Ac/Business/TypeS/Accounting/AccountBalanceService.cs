/*
 * Computes one balance row (opening, period movement, year-to-date movement and closing) for one
 * account in one set, using the set's cached current period and optionally narrowed by five
 * dimension filters. GetBalance stores the parameters, the period and a same-year flag in instance
 * fields, and the private helpers read those fields, so GetBalance must set them first. The
 * opening figure comes from the finance init totals plus the net voucher movement dated before the
 * period. Period and year-to-date movement come from two more voucher queries over different date
 * windows. The closing figure is the opening figure plus the net period movement.
 */
using Ac.Business.Core.Bill;
using Ac.Core.Cache;
using Ac.IBusiness.Accounting;
using Ac.Model.Cache;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using System;

namespace Ac.Business.TypeS.Accounting
{

    public class AccountBalanceService : IAccountBalanceService
    {
        /// <summary>
        /// Overwritten on every GetBalance call and read by every helper, so calls on one instance
        /// share this state.
        /// </summary>
        private AccountingVoucherItemParsms par;

        private Ac_Bas_Period_Cache currentPeriod;

        /// <summary>
        /// True when the current period's fiscal year equals the year of the start-using period; it
        /// decides whether init year totals count and how the year-to-date window starts.
        /// </summary>
        private bool isSameYearQuery;

        public SupplementaryAccountingBalanceTableListDto GetBalance(AccountingVoucherItemParsms par)
        {
            this.par = par;
            currentPeriod = CachePeriod.GetData(par.Sid);
            // Without a cached period there is no date range, so an empty result is returned and
            // no query runs.
            if (currentPeriod == null)
            {
                return new SupplementaryAccountingBalanceTableListDto();
            }
            isSameYearQuery = currentPeriod.FYear == PeriodService.GetStartUsingPeroidInfo(par.Sid).FYear;
            return DataProcessing();
        }

        private SupplementaryAccountingBalanceTableListDto DataProcessing()
        {
            SupplementaryAccountingBalanceTableListDto financeInitData = GetFinanceInitData();
            // The argument picks the date window: 0 is before the period, 1 is the period, 2 is
            // year-to-date.
            SupplementaryAccountingBalanceTableListDto billData = GetBillData(0);
            SupplementaryAccountingBalanceTableListDto billData2 = GetBillData(1);
            SupplementaryAccountingBalanceTableListDto billData3 = GetBillData(2);
            // The same direction is used for both opening and closing, and it sets the sign
            // applied to loan minus borrow.
            var direction = par.Direction ? 1 : 0;
            // Example IniTotal: init 100, earlier loan 30 and borrow 10 give 100 + 20 = 120 for
            // direction 1, and 100 - 20 = 80 for direction 0. Init YearBorrow and YearLoan are
            // added only for a same-year query; otherwise only voucher sums count.
            SupplementaryAccountingBalanceTableListDto result = new SupplementaryAccountingBalanceTableListDto
            {
                IniDirection = direction,
                IniTotal = financeInitData.IniTotal + ((decimal)(direction == 1 ? 1 : -1) * (billData.CurrentLoanTotal - billData.CurrentBorrowTotal)),
                CurrentBorrowTotal = billData2.CurrentBorrowTotal,
                CurrentLoanTotal = billData2.CurrentLoanTotal,
                YearBorrowTotal = (isSameYearQuery ? financeInitData.YearBorrow : decimal.Zero) + billData3.CurrentBorrowTotal,
                YearLoanTotal = (isSameYearQuery ? financeInitData.YearLoan : decimal.Zero) + billData3.CurrentLoanTotal,
                EndDirection = direction
            };
            // Example: IniTotal 120, direction 1, period loan 5 and borrow 15 give 120 + (5 - 15)
            // = 110.
            result.EndTotal = result.IniTotal + ((decimal)((result.EndDirection == 1) ? 1 : -1) * (result.CurrentLoanTotal - result.CurrentBorrowTotal));
            return result;
        }

        private SupplementaryAccountingBalanceTableListDto GetFinanceInitData()
        {
            string selectColumns = string.Empty;
            string itemJoin = string.Empty;
            string whereSql = string.Empty;
            whereSql = string.Format(" a.Sid = {0}  AND a.Cid = 1  AND a.Aid = {1}", par.Sid, par.Aid);
            if (par.Bid > 0)
            {
                whereSql += string.Format(" AND b.Bid = {0}", par.Bid);
            }
            if (par.Pid > 0)
            {
                whereSql += string.Format(" AND b.Pid = {0}", par.Pid);
            }
            if (par.Did > 0)
            {
                whereSql += string.Format(" AND b.Did = {0}", par.Did);
            }
            if (par.Eid > 0)
            {
                whereSql += string.Format(" AND b.Eid = {0}", par.Eid);
            }
            if (par.Brid > 0)
            {
                whereSql += string.Format(" AND b.Brid = {0}", par.Brid);
            }
            // Item rows are joined and summed only when a dimension filter is set, because the b
            // filters need that join; otherwise header totals are summed directly.
            if (par.Bid > 0 || par.Pid > 0 || par.Did > 0 || par.Eid > 0 || par.Brid > 0)
            {
                selectColumns = " SUM(b.IniTotal) IniTotal ,SUM(b.YearBorrow )YearBorrow, SUM(b.YearLoan )YearLoan ";
                itemJoin += "JOIN dbo.Ac_Bas_Finance_Init_Item b ON a.id = b.Mid  ";
            }
            else
            {
                selectColumns = " SUM(a.IniTotal) IniTotal ,SUM(a.YearBorrow )YearBorrow, SUM(a.YearLoan )YearLoan ";
            }
            // The account join keeps only init rows whose Aid matches an account row. A null query
            // result falls back to an empty DTO.
            return DbManger.SqlQueryable<SupplementaryAccountingBalanceTableListDto>(string.Format(" SELECT {0} \r\n                FROM dbo.Ac_Bas_Finance_Init a \r\n                {1}\r\n                JOIN dbo.Ac_Bas_Account d ON a.Aid = d.Id\r\n                WHERE {2} ", selectColumns, itemJoin, whereSql)).Single() ?? new SupplementaryAccountingBalanceTableListDto();
        }

        private SupplementaryAccountingBalanceTableListDto GetBillData(int type)
        {
            string whereSql = string.Empty;
            whereSql = string.Format(" a.Sid = {0} ", par.Sid);
            if (type == 0)
            {
                whereSql += string.Format(" AND a.BillDate <  '{0}' ", currentPeriod.FbeginData.Format("yyyy-MM-dd"));
            }
            else if (type == 1)
            {
                whereSql += string.Format(" AND a.BillDate BETWEEN  '{0}' AND  '{1}' ", currentPeriod.FbeginData.Format("yyyy-MM-dd"), currentPeriod.FEndData.Format("yyyy-MM-dd"));
            }
            else if (type == 2)
            {
                if (isSameYearQuery)
                {
                    // There is no lower bound here, because the init row's year totals already
                    // cover the start of the year.
                    whereSql += string.Format(" AND a.BillDate <=  '{0}' ", currentPeriod.FEndData.Format("yyyy-MM-dd"));
                }
                else
                {
                    // For another year, the window starts at the begin date of month 1 of the
                    // current fiscal year, read from the period table.
                    DateTime dateTime = DbManger.Ado.GetDateTime(string.Format("SELECT FbeginData FROM dbo.Ac_Bas_Period WHERE Sid = {0}  AND FYear = {1} AND  FMonth = 1", par.Sid, currentPeriod.FYear));
                    whereSql += string.Format(" AND a.BillDate BETWEEN  '{0}' AND  '{1}' ", dateTime.Format("yyyy-MM-dd"), currentPeriod.FEndData.Format("yyyy-MM-dd"));
                }
            }
            // Red vouchers are left out. IncludeUnbookkeptVouchers widens BillState from 3 alone
            // to 0 or 3, and only item rows with Cid 0 or 1 for the account are counted.
            whereSql += string.Format(" AND {0} AND a.RedState = 0  AND b.Aid = {1} AND b.Cid In (0,1) ", par.IncludeUnbookkeptVouchers ? "a.BillState in (0,3) " : " a.BillState  = 3 ", par.Aid);
            if (par.Bid > 0)
            {
                whereSql += string.Format(" AND b.Bid = {0}", par.Bid);
            }
            if (par.Pid > 0)
            {
                whereSql += string.Format(" AND b.Pid = {0}", par.Pid);
            }
            if (par.Did > 0)
            {
                whereSql += string.Format(" AND b.Did = {0}", par.Did);
            }
            if (par.Eid > 0)
            {
                whereSql += string.Format(" AND b.Eid = {0}", par.Eid);
            }
            if (par.Brid > 0)
            {
                whereSql += string.Format(" AND b.Brid = {0}", par.Brid);
            }
            // Whatever the window, the sums land in CurrentBorrowTotal and CurrentLoanTotal.
            // DataProcessing maps them to the opening, period or year fields.
            return DbManger.SqlQueryable<SupplementaryAccountingBalanceTableListDto>(string.Format(" SELECT SUM(b.BorrowTotal) AS CurrentBorrowTotal,  SUM(b.LoanTotal) AS CurrentLoanTotal\r\n\t                        FROM dbo.Ac_Bill_Voucher_Index a \r\n\t                        JOIN dbo.Ac_Bill_Voucher_Item b ON a.Id = b.Mid \r\n\t                        WHERE {0} ", whereSql)).Single() ?? new SupplementaryAccountingBalanceTableListDto();
        }
    }
}
