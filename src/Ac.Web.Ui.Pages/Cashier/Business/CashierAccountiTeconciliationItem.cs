/*
 * Serves a reconciliation detail page with two grids, journal rows and voucher rows, and web
 * methods that set or clear checks between them. Initialize publishes currency and settlement-type
 * lookups, three permission flags and both grid sources. Both sources are built from the same page
 * parameters and call the item service only once a start date is set. The four web methods pass
 * their arguments unchanged to the same item service and return its result as is.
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
using Ac.IBusiness.Report;
using Ac.IBusiness.Cashier.Report;

namespace Ac.Web.Ui.Pages.Cashier.Business
{
    /// <summary>
    /// 出纳核对明细账
    /// </summary>
    public class CashierAccountiTeconciliationItem : PageController<CashierAccountiTeconciliationItemQueryParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            //币别
            Context.SetGridColumnDataSource(SourceType.Currency);
            //结算方式
            Context.SetSettlementType(true);

            Context["Limit_CashierAccountiTeconciliation_Update"] = UserPermission.Limit_CashierAccountiTeconciliation_Update;
            Context["Limit_CashierAccountiTeconciliation_Print"] = UserPermission.Limit_CashierAccountiTeconciliation_Print;
            Context["Limit_CashierAccountiTeconciliation_Export"] = UserPermission.Limit_CashierAccountiTeconciliation_Export;

            // Both grid sources receive the same pageParams instance, so the journal grid and the
            // voucher grid are filtered by the same criteria.
            Context["GridDataSource1"] = new CashierAccountiTeconciliationItemJournaDataSource(this.pageParams);
            Context["GridDataSource2"] = new CashierAccountiTeconciliationVoucherJournaDataSource(this.pageParams);
        }
        /// <summary>
        /// Works from the query criteria as a whole, while HandCheck and CancelCheck work on
        /// explicit id arrays.
        /// </summary>
        [WebMethod]
        public ObjResult<bool> AutoCheck(CashierAccountiTeconciliationItemQueryParams par)
        {
            return IocManager.Resolve<ICashierAccountiTeconciliationItemService>().AutoCheck(par);
        }
        /// <summary>
        /// Journal ids and voucher item ids arrive as two separate arrays, and the service decides
        /// how they relate; nothing is validated here.
        /// </summary>
        [WebMethod]
        public ObjResult<bool> HandCheck(long[] journaIds, long[] voucherItemIds)
        {
            return IocManager.Resolve<ICashierAccountiTeconciliationItemService>().HandCheck(journaIds, voucherItemIds);
        }
        [WebMethod]
        public ObjResult<bool> CancelAllCheck(CashierAccountiTeconciliationItemQueryParams par)
        {
            return IocManager.Resolve<ICashierAccountiTeconciliationItemService>().CancelAllCheck(par);
        }
        [WebMethod]
        public ObjResult<bool> CancelCheck(long[] journaIds, long[] voucherItemIds)
        {
            return IocManager.Resolve<ICashierAccountiTeconciliationItemService>().CancelCheck(journaIds, voucherItemIds);
        }
    }
    [Serializable]
    public class CashierAccountiTeconciliationItemJournaDataSource : DbPagerDataSource<CashierAccountiTeconciliationItemQueryParams>
    {
        public CashierAccountiTeconciliationItemJournaDataSource(CashierAccountiTeconciliationItemQueryParams par)
        {
            queryParams = par;
        }
        protected override DataTable DoQuery()
        {
            // A null parameter object or a DateStart still at DateTime.MinValue means no criteria
            // have been submitted. An empty table is returned so the service is never called
            // without a start date.
            if (queryParams == null || queryParams.DateStart == DateTime.MinValue)
            {
                return new DataTable();
            }
            var list = IocManager.Resolve<ICashierAccountiTeconciliationItemService>().GetJournaList(queryParams);
            return list.ToDataTable();
        }
    }
    [Serializable]
    public class CashierAccountiTeconciliationVoucherJournaDataSource : DbPagerDataSource<CashierAccountiTeconciliationItemQueryParams>
    {
        public CashierAccountiTeconciliationVoucherJournaDataSource(CashierAccountiTeconciliationItemQueryParams par)
        {
            queryParams = par;
        }
        protected override DataTable DoQuery()
        {
            // Same guard as the journal source, so both grids stay empty until a start date is
            // set.
            if (queryParams == null || queryParams.DateStart == DateTime.MinValue)
            {
                return new DataTable();
            }
            var list = IocManager.Resolve<ICashierAccountiTeconciliationItemService>().GetVoucherList(queryParams);
            return list.ToDataTable();
        }
    }
}
