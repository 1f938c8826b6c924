/*
 * Contract for the general ledger: ledger rows and the account list, both built from the same
 * query parameters.
 */
using Models;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using System.Collections.Generic;

namespace Ac.IBusiness.Report.Ledger
{
    public interface IGeneralLedgerService
    {
        List<GeneralLedgerListDto> GetPageList(GeneralLedgerQueryParams par);
        List<Ac_Bas_Account_Dto> GetAccountList(GeneralLedgerQueryParams par);
    }
}
