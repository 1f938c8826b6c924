using System.Collections.Generic;
using Ac.Model.Accounting;
using Models;
using Ac.Model.Report;

namespace Ac.IBusiness.Accounting
{
    /// <summary>
    /// 财务与业务对账表
    /// </summary>
    public interface IFinancialBusinessReconciliationService
    {
        /// <summary>
        /// 列表
        /// </summary>
        /// <returns></returns>
        List<FinancialBusinessReconciliationDto> GetPageList(Model.QueryParams.Accounting.FinancialBusinessReconciliationQueryParams par);
    }
}
