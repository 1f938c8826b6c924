/*
 * Contract that returns cash and bank daily report rows for the given daily report query
 * parameters.
 */
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using System.Collections.Generic;

namespace Ac.IBusiness.Cashier.Report
{
    /// <summary>
    /// 现金银行日报表Service
    /// </summary>
    public interface ICashierFundDailyReportService
    {
        List<CashierFundDailyReportDto> GetList(CashierFundDailyReportQueryParams par);
    }
}
