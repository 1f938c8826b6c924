using System.Collections.Generic;
using System.Data;
using Ac.Model.Accounting;
using Models;
using Ac.Model.Report;

namespace Ac.IBusiness.Accounting.FinalProcessing
{
    /// <summary>
    /// 财务与业务对账表明细
    /// </summary>
    public interface IFinancialBusinessReconciliationDetailsService
    {
        /// <summary>
        /// 列表
        /// </summary>
        /// <returns></returns>
        List<FinancialBusinessReconciliationDetailsDto> GetList(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        #region 系统编号为6 财务销售

        /// <summary>
        /// 弹窗列表
        /// </summary>
        /// <returns></returns>
        List<object> QueryStockDetail(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        /// <summary>
        /// 业务5 和财务对
        /// </summary>
        /// <returns></returns>
        DataTable QueryStockDetail5(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        /// <summary>
        /// 业务6 和财务对
        /// </summary>
        /// <returns></returns>
        DataTable QueryStockDetail6(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        /// <summary>
        /// 业务7 和财务对
        /// </summary>
        /// <returns></returns>
        DataTable  QueryStockDetail7(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        /// <summary>
        /// 业务8 和财务对
        /// </summary>
        /// <returns></returns>
        DataTable QueryStockDetail8(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        #endregion

        #region 系统编号为7 财务收购

        /// <summary>
        /// 弹窗列表
        /// </summary>
        /// <returns></returns>
        List<object> QueryDealDetail(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        /// <summary>
        /// 业务5 和财务对
        /// </summary>
        /// <returns></returns>
        DataTable QueryDealDetail5(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        /// <summary>
        /// 业务6 和财务对
        /// </summary>
        /// <returns></returns>
        DataTable QueryDealDetail6(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        /// <summary>
        /// 业务7 和财务对
        /// </summary>
        /// <returns></returns>
        DataTable QueryDealDetail7(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        /// <summary>
        /// 业务8 和财务对
        /// </summary>
        /// <returns></returns>
        DataTable QueryDealDetail8(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        /// <summary>
        /// 业务9 和财务对
        /// </summary>
        /// <returns></returns>
        DataTable QueryDealDetail9(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        #endregion

        #region 系统编号为8 财务委托

        /// <summary>
        /// 弹窗列表
        /// </summary>
        /// <returns></returns>
        List<object> QueryAccountDetail(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        /// <summary>
        /// 业务5 和财务对
        /// </summary>
        /// <returns></returns>
        DataTable QueryAccountDetail5(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        /// <summary>
        /// 业务6 和财务对
        /// </summary>
        /// <returns></returns>
        DataTable QueryAccountDetail6(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        /// <summary>
        /// 业务7 和财务对
        /// </summary>
        /// <returns></returns>
        DataTable QueryAccountDetail7(Model.QueryParams.Accounting.FinancialBusinessReconciliationDetailsQueryParams par);

        #endregion
    }
}
