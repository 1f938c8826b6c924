/*
 * Contract that returns bank deposit balance rows for the given balance table query parameters.
 */
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using System.Collections.Generic;

namespace Ac.IBusiness.Cashier.Report
{
    /// <summary>
    /// 银行存款余额表Service
    /// </summary>
    public interface IBankBalanceTablelService
    {
        List<BankBalanceTableDto> GetList(BankBalanceTablelQueryParams par);
    }
}
