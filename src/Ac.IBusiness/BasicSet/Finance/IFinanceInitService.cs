/*
 * Contract for finance initialization data: btype totals and their items, stock total items, and
 * the item rows of one init record chosen by id.
 */
using Ac.Model.System.Manage.Finance;
using Models;
using System.Collections.Generic;

namespace Ac.IBusiness.BasicSet.Finance
{
    public interface IFinanceInitService
    {
        FinanceTotalDto GetBtypeTotal(FinanceTotalParams par);

        List<Ac_Bas_Finance_Init_Item_Dto> GetFinanceInitItemListById(long id);

        List<FinanceInitBtypeTotalDb> GetBtypeTotalItem(FinanceTotalParams par);

        List<Ac_Bas_Finance_Init_Item_Db> GetStockTotalItem(FinanceTotalParams par);
    }
}
