/*
 * Contract that returns cashier reconciliation list rows for the given reconciliation list query
 * parameters.
 */
using Ac.Model.Cashier;
using Ac.Model.QueryParams.Cashier;
using Ac.Model.System.Manage.Finance;
using System.Collections.Generic;

namespace Ac.IBusiness.Cashier.Business
{
    /// <summary>
    /// 出纳对账查询
    /// </summary>
    public interface ICashierAccountiTeconciliationListService
    {
        List<Model.Cashier.Report.CashierAccountiTeconciliationListDto> GetList(CashierAccountiTeconciliationListQueryParams par);


    }
}
