/*
 * Contract that returns cashier fund balance rows for the given balance sheet query parameters.
 */
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using System.Collections.Generic;

namespace Ac.IBusiness.Cashier.Report
{
    /// <summary>
    /// 现金银行日报表_资金余额表Service
    /// </summary>
    public interface ICashierBalanceSheetService
    {
        List<CashierBalanceSheetDto> GetList(CashierBalanceSheetQueryParams par);
    }
}
