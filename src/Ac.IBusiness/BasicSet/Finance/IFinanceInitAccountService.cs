/*
 * Contract that resolves accounts for finance initialization totals: a string-keyed map for btype
 * totals and a single stock account.
 */
using Ac.Model.System.Manage.Finance;
using Models;
using System.Collections.Generic;

namespace Ac.IBusiness.BasicSet.Finance
{
    public interface IFinanceInitAccountService
    {
        Dictionary<string, Ac_Bas_Account_Dto> GetBtypeAccount(FinanceTotalParams par);

        Ac_Bas_Account_Dto GetStockAccount(FinanceTotalParams par);
    }
}
