/*
 * Serves the bank reconciliation page with two grids, journal rows and bank rows, plus web methods
 * that set and clear checks. Initialize publishes currency lookups for the query conditions and
 * grid columns, settlement types, a query scheme keyed by the class name, three permission flags
 * and both grid sources. Both sources start with null parameters and stay empty until a start date
 * is given. Every web method forwards its arguments unchanged to the bank reconciliation list
 * service.
 */
using System;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.IBusiness.Cashier.Business;
using Ac.Model;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using System.Data;
using Ac.Web.Core;
using Ac.Model.Report;

namespace Ac.Web.Ui.Pages.Cashier.Business
{
    /// <summary>
    /// 出纳银行勾对账
    /// </summary>
    public class CashierBankReconciliationList : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context.SetQueryConditionDataSource(SourceType.Currency);

            //币别
            Context.SetGridColumnDataSource(SourceType.Currency);
            //结算方式
            Context.SetSettlementType(true);

            //方案
            Context.SetQuerySchemeDataSource(this.GetType().Name);

            // These flags use the BankReconciliationTotal permission set, not the account
            // reconciliation one used by the neighbouring pages.
            Context["Limit_BankReconciliationTotal_Update"] = UserPermission.Limit_BankReconciliationTotal_Update;
            Context["Limit_BankReconciliationTotal_Print"] = UserPermission.Limit_BankReconciliationTotal_Print;
            Context["Limit_BankReconciliationTotal_Export"] = UserPermission.Limit_BankReconciliationTotal_Export;
            
            // Both sources start with null parameters, so DoQuery returns empty tables until
            // criteria with a start date arrive.
            Context["GridDataSource1"] = new CashierBankReconciliationJournaDataSource(null);
            Context["GridDataSource2"] = new CashierBankReconciliationBankDataSource(null);
        }
        [WebMethod]
        public ObjResult<bool> AutoCheck(CashierBankReconciliationQueryParams par)
        {
            return IocManager.Resolve<ICashierBankReconciliationListService>().AutoCheck(par);
        }
        /// <summary>
        /// Takes three id arrays (iniIds, journaIds, bankIds), passed to the service in that order;
        /// CancelCheck uses the same three-array form.
        /// </summary>
        [WebMethod]
        public ObjResult<bool> HandCheck(long[] iniIds, long[] journaIds, long[] bankIds)
        {
            return IocManager.Resolve<ICashierBankReconciliationListService>().HandCheck(iniIds, journaIds, bankIds);
        }
        /// <summary>
        /// Its parameter type is CashierAccountiTeconciliationItemQueryParams, unlike the
        /// CashierBankReconciliationQueryParams that AutoCheck and the grids use. The client must
        /// send fields of that type.
        /// </summary>
        [WebMethod]
        public ObjResult<bool> CancelAllCheck(CashierAccountiTeconciliationItemQueryParams par)
        {
            return IocManager.Resolve<ICashierBankReconciliationListService>().CancelAllCheck(par);
        }
        [WebMethod]
        public ObjResult<bool> CancelCheck(long[] iniIds, long[] journaIds, long[] bankIds)
        {
            return IocManager.Resolve<ICashierBankReconciliationListService>().CancelCheck(iniIds, journaIds, bankIds);
        }
    }
    [Serializable]
    public class CashierBankReconciliationJournaDataSource : DbPagerDataSource<CashierBankReconciliationQueryParams>
    {
        public CashierBankReconciliationJournaDataSource(CashierBankReconciliationQueryParams par)
        {
            queryParams = par;
        }
        protected override DataTable DoQuery()
        {
            // Returns an empty table when there are no parameters or no start date, so the service
            // is not queried without a date range start.
            if (queryParams == null || queryParams.DateStart == DateTime.MinValue)
            {
                return new DataTable();
            }
            var list = IocManager.Resolve<ICashierBankReconciliationListService>().GetJournaList(queryParams);
            return list.ToDataTable();
        }
    }
    [Serializable]
    public class CashierBankReconciliationBankDataSource : DbPagerDataSource<CashierBankReconciliationQueryParams>
    {
        public CashierBankReconciliationBankDataSource(CashierBankReconciliationQueryParams par)
        {
            queryParams = par;
        }
        protected override DataTable DoQuery()
        {
            if (queryParams == null || queryParams.DateStart == DateTime.MinValue)
            {
                return new DataTable();
            }
            // Same guard as the journal source; only the service call differs, reading bank rows
            // through GetBankList.
            var list = IocManager.Resolve<ICashierBankReconciliationListService>().GetBankList(queryParams);
            return list.ToDataTable();
        }
    }
}
